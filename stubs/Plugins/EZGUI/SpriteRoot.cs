// Stand-in for the UI package's (EZ GUI) SpriteRoot: the base of every sprite-drawn control.
using UnityEngine;

/// <summary>
/// A sprite: a quad of width x height, with a colour and a texture, hidden or shown, drawn by a
/// camera.
/// </summary>
public class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public Color color = Color.white;
	public Texture2D texture;

	/// <summary>Camera drawing the sprite; the main camera when none is set.</summary>
	public Camera renderCamera;

	[SerializeField]
	protected bool m_hidden;

	SpriteMesh m_spriteMesh;

	public Camera RenderCamera
	{
		get
		{
			if (renderCamera == null)
			{
				renderCamera = Camera.main;
			}
			return renderCamera;
		}
	}

	public ISpriteMesh spriteMesh
	{
		get
		{
			if (m_spriteMesh == null)
			{
				m_spriteMesh = new SpriteMesh(this);
			}
			return m_spriteMesh;
		}
	}

	protected virtual void Awake()
	{
		// A sprite is drawn by a renderer on its own object.
		if (GetComponent<Renderer>() == null)
		{
			gameObject.AddComponent<Renderer>();
		}
	}

	protected virtual void Start()
	{
		if (renderCamera == null)
		{
			renderCamera = Camera.main;
		}
	}

	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	/// <summary>Which part of the texture is drawn; nothing is drawn here.</summary>
	public void SetUVs(Rect uv)
	{
	}

	public void SetTexture(Texture2D tex)
	{
		texture = tex;
	}
}
