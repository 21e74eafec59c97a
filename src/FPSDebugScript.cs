//
//	Frames per Second Counter
//
//	This script works as an Frame Counter, 
//	Dependency:
//
//	Add this script to a gameObject that has a GUIText Component.
//	Starts after the interval set in m_fUpdateInterval.

using UnityEngine;

public class FPSDebugScript : FlashReadyMonoBehaviour
{
	// Attach this to a GUIText to make a frames/second indicator.
	//
	// It calculates frames/second over each updateInterval,
	// so the display does not keep changing wildly.
	//
	// It is also fairly accurate at very low FPS counts (<10).
	// We do this not by simply counting frames per interval, but
	// by accumulating FPS for each frame. This way we end up with
	// correct overall FPS even if the interval renders something like
	// 5.5 frames.
	public float m_fUpdateInterval = 0.5f;
	
	private float m_fAccum = 0; // FPS accumulated over the interval	
	private int m_iFrames = 0; // Frames drawn over the interval	
	private float m_fTimeleft; // Left time for current interval


	/// <summary>
	/// Without a GUIText the script disables itself, so Update never runs.
	/// </summary>
	public override void InitializeComponent()
	{
		if( !guiText )
		{	
			Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		
		m_fTimeleft = m_fUpdateInterval;
	}
	
	void Update()
	{
		m_fTimeleft -= Time.deltaTime;
		// Each frame adds its own rate, scaled by timeScale. Frames of 0.02 s and 0.04 s average
		// (50+25)/2 = 37.5. A paused game (timeScale 0) reads 0.
		m_fAccum += Time.deltaTime > 0.0f ? Time.timeScale / Time.deltaTime : 0.0f;
		++m_iFrames;
		
		// Interval ended - update GUI text and start new interval
		if( m_fTimeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			float fFPS = m_fAccum / m_iFrames;
			string sFPS = string.Format( "{0:F2} FPS",fFPS);
			guiText.text = sFPS;	
						
			// Below 10 is red, 10 to under 30 is yellow, 30 and up is green.
			if(fFPS < 10)
			{
				guiText.material.color = Color.red;
			}
			else 
			{
				if(fFPS < 30)
				{
					guiText.material.color = Color.yellow;
				}
				else
				{
					guiText.material.color = Color.green;
				}
			}					
						
			m_fTimeleft = m_fUpdateInterval;
			m_fAccum = 0.0f;
			m_iFrames = 0;
		}
	}
}
