/*
 * Shows or hides an effect by toggling its renderer, and keeps a playing flag even when no
 * renderer is assigned.
 */
using UnityEngine;

public class CEAspirationFX : MonoBehaviour 
{
	#region Exposed member 
	[SerializeField]
	private Renderer m_renderer;
	#endregion

	#region Member
	public bool m_isPlaying;
	#endregion

	void OnDestroy()
	{
		m_renderer = null;
	}
	#region CEAspirationFX
	public void Play()
	{
		m_isPlaying = true;
		if(m_renderer != null)
		{
			m_renderer.enabled = true;
		}
	}
	
	public void Stop()
	{
		// The renderer is disabled only after a Play.
		if(m_isPlaying && m_renderer != null)
		{
			m_renderer.enabled = false;
		}
		m_isPlaying = false;
	}
	#endregion
}
