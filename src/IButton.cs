/*
 * Abstract button base implementing the click state machine that InputsManager drives through
 * CheckPosition for every touch each frame. An idle, enabled button starts a click when
 * CheckIfClickOnButton accepts the position and either the touch is a Began touch with a null
 * clickedButton or its ClickType is Always. Once clicked, it follows only the finger id that
 * started the click, and ends the click when that finger lifts or leaves the zone.
 */
using UnityEngine;

public abstract class IButton : FlashReadyMonoBehaviour, IClickableObject 
{
	public delegate void OnClickDelegate(IButton clickedButton);

	public enum ClickType
	{
		OnTouchBegin,
		Always
	}	
	
	public enum AxisSizeFit
	{
		X, Y, XY, None
	}
	
	public enum AlignType
	{
		World, Viewport
	}
	
	[SerializeField] protected Transform m_alignXWith;
	[SerializeField] protected AlignType m_xAlignType;
	[SerializeField] protected Transform m_alignYWith;
	[SerializeField] protected AlignType m_yAlignType;
	[SerializeField] protected ClickType m_clickType;
	
	[SerializeField] protected AudioSource m_onClickAudio;
	
	[SerializeField] protected bool m_isEnabled = true;
	/// <summary>
	/// Once InputsManager has sorted its list, buttons with lower values are tested first.
	/// </summary>
	[SerializeField] private int m_clickPriority = 1;
	
	protected InputInfo	m_currentInputInfo;
	
	protected bool m_bIsClicked;
	protected bool m_bIsClickUp;
	protected OnClickDelegate m_dOnClickDelegate;
	
	protected bool m_bIsDisplayed; // Display or not
	
	public abstract bool CheckIfClickOnButton(Vector3 v3ScreenPosition);
	public abstract void Display(bool displayButton);
	protected abstract void OnClickBeginSpecific(InputInfo inputInfo);
	protected abstract void OnClickEndSpecific();
	
	public abstract void InitButton();
	public abstract void SetViewportPosition(Vector3 viewportPosition, bool keepZ);
	
	public override void InitializeComponent()
	{	
		Reset ();
	}
	
	public void Reset()
	{
		m_bIsClicked = false;
		m_bIsDisplayed = true;
	}
	
	void OnDestroy() 
	{
		m_alignXWith = null;
		m_alignYWith = null;
		m_onClickAudio = null;
		m_dOnClickDelegate = null;
	}

	#region IClickableObject
	public ClickType GetClickType()
	{
		return m_clickType;
	}
	
	public bool IsClicked()
	{
		return m_bIsClicked;
	}
	
	/// <summary>
	/// The stored input and the clicked flag are set before the delegate runs, so a delegate
	/// calling IsClicked sees true. The audio and the subclass hook follow.
	/// </summary>
	public void OnClickBegin(InputInfo inputInfo)
	{	
		m_currentInputInfo.Set(inputInfo);
		
		m_bIsClicked = true;
		
		if (m_dOnClickDelegate != null)
		{
			m_dOnClickDelegate(this);
		}
		
		if (m_onClickAudio != null)
		{
			m_onClickAudio.Play();
		}
		
		OnClickBeginSpecific(inputInfo);
	}

	public void OnClickEnd()
	{
		m_bIsClicked = false;
		m_bIsClickUp = true;
		OnClickEndSpecific();
	}

 	public int GetClickPriority()
	{
		return m_clickPriority;
	}

	
	/// <summary>
	/// Always returns true, so the tracked finger is always consumed. A release inside the zone or
	/// any position outside it ends the click; otherwise the stored input is refreshed.
	/// </summary>
	protected virtual bool UpdateWhenClicked(InputInfo inputInfo, bool onEndClick, bool onBeginClick)
	{
		if (CheckIfClickOnButton(InputsManager.TouchPositionToVector3(inputInfo.position)))
		{
			if (onEndClick)
			{
				OnClickEnd();
				return true;
			}
			
			m_currentInputInfo.Set(inputInfo);
			
			return true;
		}
		else
		{
			OnClickEnd();
			return true;
		}
	}
	
	public bool CheckPosition(InputInfo inputInfo, bool bOnEnd, bool bOnBegin)
	{
		// Cleared on every check, so m_bIsClickUp stays true only from OnClickEnd until the next
		// CheckPosition call.
		m_bIsClickUp = false;
		if (!m_isEnabled)
			return false;
		
		if (m_bIsClicked)
		{
			if(m_currentInputInfo.id == inputInfo.id)
			{
				return UpdateWhenClicked(inputInfo, bOnEnd, bOnBegin);
			}
		}
		else if((bOnBegin && inputInfo.clickedButton == null)
			|| m_clickType == ClickType.Always)
		{
			if (CheckIfClickOnButton(InputsManager.TouchPositionToVector3(inputInfo.position)))
			{
				OnClickBegin(inputInfo);
				
				return true; // If true, the position keeped by is gone (not processed anymore by the IClickableManager).
			}
		}
		
		return false;
	}
	#endregion
	public bool IsEnabled()
	{
		return m_isEnabled;
	}
	
	public void SetEnabled(bool bIsEnabled)	
	{	
		m_isEnabled = bIsEnabled; 	
	}
	
	public bool IsDisplayed()
	{
		return m_bIsDisplayed;
	}
	
	/// <summary>
	/// Only the first delegate is kept; later registrations are ignored while one is set.
	/// </summary>
	public void RegisterDelegate(OnClickDelegate onClickDelegate)
	{
		if (m_dOnClickDelegate == null)
		{
			m_dOnClickDelegate = onClickDelegate;
		}
	}
}
