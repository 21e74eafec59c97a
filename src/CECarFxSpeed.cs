/*
 * Speed-line particles attached to the main camera. Their particle cap rises in a straight line
 * from 0 at the minimum speed to m_maxParticles at the car's top speed, and they stay off while
 * the rear view is active.
 */
using UnityEngine;

public class CECarFxSpeed : MonoBehaviour 
{
	#region Esposed member
	[SerializeField]
	private ParticleSystem m_particles;
	
	[SerializeField]
	private float m_minSpeedToPlay = 60.0f;
	[SerializeField]
	private int m_maxParticles = 100;
	#endregion
	
	#region Member
	private float m_speedCoef;
	
	private bool m_isInRearView;
	#endregion

	void OnDestroy()
	{
		m_particles = null;
	}
	
	#region CECarFxSpeed
	public void InitFx(float maxSpeed)
	{
		m_speedCoef = 1.0f / (maxSpeed - m_minSpeedToPlay);
		
		// Parent the particle system to the camera
		transform.parent = Camera.main.transform;
		transform.localPosition = Vector3.forward * 20f;
		transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		
		Singleton<CEGameCamera>.Instance.AddCarFx(this);
	}
	
	public void UpdateFX(float speed)
	{
		if(speed > m_minSpeedToPlay && !m_isInRearView )
		{
			if(!m_particles.isPlaying)
			{
				m_particles.Play();
			}
			// For example, top speed 200, minimum 60 and speed 130 give 70 * (1/140) * 100 = 50
			// particles.
			m_particles.maxParticles = Mathf.RoundToInt((speed - m_minSpeedToPlay) * m_speedCoef * m_maxParticles);
		}
		else
		{
			if(m_particles.isPlaying)
			{
				m_particles.Stop();
			}
		}
	}

	public void OnRearViewEvent(bool isEnabled)
	{
		m_isInRearView = isEnabled;
		
		if(isEnabled)
		{
			// Visible particles are cleared at once, and UpdateFX stops the system on its next
			// call.
			m_particles.Clear();
		}
	}
	#endregion
}
