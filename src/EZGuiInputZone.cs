/*
 * Button whose hit test is a screen-space rectangle derived from the sprite mesh of the UIButton
 * on the same GameObject. InitScreenRect takes mesh vertices 1 and 3 as corner offsets from the
 * transform, stretches them by m_additionalDetectionZone, scales the size by m_sizeMultiplier
 * around the centre, and projects both corners through the button's RenderCamera. The rectangle is
 * built one frame after Start, or one frame after InitButton, and only InitScreenRect rebuilds it.
 * Moving the button with SetViewportPosition therefore needs a later InitButton to keep taps
 * aligned. A click can optionally swap the local scale.
 */
using System;
using UnityEngine;
using System.Collections;

/* ************************************
* CLASS EZGuiInputZone                *
* *********************************** *
* IHM buton based on UIButton class
* ************************************ */

public class EZGuiInputZone : IButton
{	
	/// <summary>
	/// Applied as an absolute localScale on click. OnClickEndSpecific sets Vector3.one back, not
	/// whatever scale the object had before.
	/// </summary>
	[SerializeField] private Vector3 m_scaleOnClick = Vector3.one * 1.1f;
	[SerializeField] private float m_sizeMultiplier = 1.2f;

	[SerializeField] private bool m_scaleWhenClicked;
	/// <summary>
	/// Extends the detection rectangle in world units, and each axis grows on one side only. A
	/// negative x or y moves the bottom-left corner out, and a positive one moves the top-right
	/// corner out; for example, x = -0.5 widens it by 0.5 to the left only.
	/// </summary>
	[SerializeField] private Vector2 m_additionalDetectionZone ;
	
	private Rect m_screenRect;
	private Transform m_transform;
	private UIButton m_ezGuiButton;
	/// <summary>
	/// Set by InitScreenRect so that the delayed build started in Start is skipped when
	/// InitScreenRect has already run.
	/// </summary>
	private bool m_wasRectInit;	
	
	private void Start()
	{
		base.Start();
		m_transform = gameObject.transform;
		// The coroutine waits a frame, so fetching m_ezGuiButton after starting it is fine.
		// InitScreenRect also fetches the button itself if it is still null.
		StartCoroutine(InitInputZone());
		
		if(m_ezGuiButton == null)
		{
			m_ezGuiButton = GetComponent<UIButton>();
		}
	}
	
	void OnDestroy()
	{
		m_transform = null;
		m_ezGuiButton = null;
	}

	private IEnumerator InitInputZone()
	{
		yield return null;
		if (!m_wasRectInit)
		{
			InitScreenRect();
		}
	}
	
	public void InitScreenRect()
	{
		m_wasRectInit = true;
		if (m_ezGuiButton == null)
		{
			m_ezGuiButton = GetComponent<UIButton>();
		}
		
		if (m_transform == null)
		{
			m_transform = transform;
		}
		
		Camera guiCamera = m_ezGuiButton.RenderCamera;
		
		ISpriteMesh spriteMesh = m_ezGuiButton.spriteMesh;
		
		Vector3 worldVertexOffset = m_transform.position;
				
		// Vertices 1 and 3 are read as bottom-left and top-right and treated as offsets from the
		// transform position. The transform's rotation and scale are not applied to them.
		Vector3 spriteMeshWorldPositionBottomLeft = spriteMesh.vertices[1];
		Vector3 spriteMeshWorldPositionTopRight = spriteMesh.vertices[3];

		if (m_additionalDetectionZone.x < 0)
		{
			spriteMeshWorldPositionBottomLeft.x += m_additionalDetectionZone.x;
		}

		if (m_additionalDetectionZone.y < 0)
		{
			spriteMeshWorldPositionBottomLeft.y += m_additionalDetectionZone.y;
		}

		if (m_additionalDetectionZone.x > 0)
		{
			spriteMeshWorldPositionTopRight.x += m_additionalDetectionZone.x;
		}
		
		if (m_additionalDetectionZone.y > 0)
		{
			spriteMeshWorldPositionTopRight.y += m_additionalDetectionZone.y;
		}
		
		// For example, corners (-1,-1) and (1,1), a transform at (10,0) and m_sizeMultiplier 1.2
		// give centre (10,0) and size (2.4,2.4), so min (8.8,-1.2) and max (11.2,1.2). The
		// detection zone is added before the multiplier, so it is scaled as well.
		Bounds worldBounds = new Bounds(spriteMeshWorldPositionBottomLeft + (spriteMeshWorldPositionTopRight - spriteMeshWorldPositionBottomLeft) * 0.5f + worldVertexOffset,
										(spriteMeshWorldPositionTopRight - spriteMeshWorldPositionBottomLeft) * m_sizeMultiplier);
		
		Vector3 bottomLeftScreenPosition = worldBounds.min;
		// Each corner's z is forced to the camera's near clip plane before projection, so only its
		// x and y decide the screen position.
		bottomLeftScreenPosition.z = guiCamera.nearClipPlane;
		bottomLeftScreenPosition = guiCamera.WorldToScreenPoint(bottomLeftScreenPosition);
		
		Vector3 topRightScreenPosition = worldBounds.max;
		topRightScreenPosition.z = guiCamera.nearClipPlane;
		topRightScreenPosition = guiCamera.WorldToScreenPoint(topRightScreenPosition);

		m_screenRect = new Rect(bottomLeftScreenPosition.x, 
								bottomLeftScreenPosition.y, 
								topRightScreenPosition.x - bottomLeftScreenPosition.x,
								topRightScreenPosition.y - bottomLeftScreenPosition.y);
	}

	/// <summary>
	/// In this collider-based variant the bounds are scaled first and the detection zone is added
	/// afterwards, so the zone is not multiplied, unlike in the sprite-mesh version.
	/// </summary>
	private void InitScreenRect(BoxCollider currentCollider, Camera guiCamera)
	{
		Bounds bounds = currentCollider.bounds;
		bounds.size = bounds.size * m_sizeMultiplier;
		
		Vector3 bottomLeftScreenPosition = bounds.min;

		if (m_additionalDetectionZone.x < 0)
		{
			bottomLeftScreenPosition.x += m_additionalDetectionZone.x;
		}

		if (m_additionalDetectionZone.y < 0)
		{
			bottomLeftScreenPosition.y += m_additionalDetectionZone.y;
		}

		bottomLeftScreenPosition.z = guiCamera.nearClipPlane;
		bottomLeftScreenPosition = guiCamera.WorldToScreenPoint(bottomLeftScreenPosition);
		
		Vector3 topRightScreenPosition = bounds.max;

		if (m_additionalDetectionZone.x > 0)
		{
			topRightScreenPosition.x += m_additionalDetectionZone.x;
		}

		if (m_additionalDetectionZone.y > 0)
		{
			topRightScreenPosition.y += m_additionalDetectionZone.y;
		}

		topRightScreenPosition.z = guiCamera.nearClipPlane;
		topRightScreenPosition = guiCamera.WorldToScreenPoint(topRightScreenPosition);
		
		m_screenRect = new Rect(bottomLeftScreenPosition.x, 
		                        bottomLeftScreenPosition.y, 
		                        topRightScreenPosition.x - bottomLeftScreenPosition.x,
		                        topRightScreenPosition.y - bottomLeftScreenPosition.y);
	}

	protected override void OnClickBeginSpecific(InputInfo inputInfo)
	{
		if (m_scaleWhenClicked)
		{
			m_transform.localScale = m_scaleOnClick;
		}
	}
	
	protected override void OnClickEndSpecific()
	{
		if (m_scaleWhenClicked)
		{
			m_transform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Check if the current point is inside the current button (the OnClickDown must be called for be processed and be recognize by the manager)
	/// </summary>
	/// <param name="v3ScreenPosition">
	/// A <see cref="Vector3"/> the position to check (position of the last touch)
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/> if the input was inside the current button's zone (the origin of the button can be inside or outsite)
	/// </returns>
	public override bool CheckIfClickOnButton(Vector3 v3ScreenPosition)
	{
		// Tests only x and y of the screen position against m_screenRect, so a rectangle built
		// before a move gives results for the old place.
		return m_screenRect.Contains(v3ScreenPosition);
	}
	
	/// <summary>
	/// Only records the flag; nothing here shows or hides renderers.
	/// </summary>
	public override void Display(bool displayButton)	
	{	
		if(displayButton)
		{
			m_bIsDisplayed = true;
		}
		else
		{
			m_bIsDisplayed = false;
		}		
	}
	
	public void SetText(string text)
	{
		if(m_ezGuiButton == null)
		{
			m_ezGuiButton = GetComponent<UIButton>();
		}
		
		m_ezGuiButton.Text = text;
	}
	
	public SpriteText GetSpriteText()
	{
		if(m_ezGuiButton == null)
		{
			m_ezGuiButton = GetComponent<UIButton>();
		}
		
		return m_ezGuiButton.spriteText;
	}
	
	public override void SetViewportPosition(Vector3 viewportPosition, bool keepZ)
	{
		if (m_transform == null)
		{
			m_transform = gameObject.transform;
		}
		
		if(m_ezGuiButton == null)
		{
			m_ezGuiButton = GetComponent<UIButton>();
		}
		
		// The transform's current world z is kept in every case, and the viewport point only
		// supplies x and y. m_screenRect is not rebuilt here.
		float zToKeep = m_transform.position.z;

		Vector3 targetPositionFromCamera = m_ezGuiButton.renderCamera.ViewportToWorldPoint(viewportPosition);
		targetPositionFromCamera.z = zToKeep;

		m_transform.position = targetPositionFromCamera;
	}
	
	public void SetColor(Color color)
	{
		if(m_ezGuiButton == null)
		{
			m_ezGuiButton = GetComponent<UIButton>();
		}
		
		m_ezGuiButton.SetColor(color);
		// The sprite text is tinted too when the button has one.
		if (m_ezGuiButton.spriteText != null)
		{
			m_ezGuiButton.spriteText.SetColor(color);
		}
	}

	/// <summary>
	/// Unlike the path from Start, this always rebuilds the rectangle after one frame, whatever
	/// m_wasRectInit holds.
	/// </summary>
	public override void InitButton()
	{
		StartCoroutine(InitButtonDelayed());
	}

	private IEnumerator InitButtonDelayed()
	{
		yield return null;
		InitScreenRect();
	}
}
