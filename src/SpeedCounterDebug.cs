/*
 * Shows a rigidbody's speed in a GUIText each frame, converted from metres per second to km/h; for
 * example, 10 m/s shows 36.
 */
using UnityEngine;


public class SpeedCounterDebug : Singleton<SpeedCounterDebug>
{
	#region variables

	
	public Rigidbody m_rigidBody;
	private GUIText m_guiText;
	#endregion


	public override void InitializeComponent ()
	{
		m_guiText = guiText;	
	}

	void Update()
	{
		m_guiText.text = (m_rigidBody.velocity.magnitude * 3.6f).ToString();
	}
}
