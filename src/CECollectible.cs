/*
 * Marks a pickup as collected when the registered player vehicle enters its trigger. It notifies
 * the track manager, hides the mesh and borrows a pooled effect from CECollectiblesManager, which
 * later returns that effect and deactivates the object. InitVehicle must run first; before that,
 * or after StopCollection, no collider matches.
 */
using UnityEngine;

public class CECollectible : MonoBehaviour
{
	private const int C_SOUND_ID = 0;

	[SerializeField]
	public Transform m_meshTransform;
	public bool m_wasCollected = false;
	public bool m_wasDeactivated = false;
	public bool m_isVisible = false;

	public ParticleSystem m_collectedFX;

	private static GameObject s_playerVehicle = null;

	void OnDestroy()
	{
		m_meshTransform = null;
		m_collectedFX = null;
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject == s_playerVehicle)
		{
			// The flag makes any later entry do nothing.
			if(!m_wasCollected)
			{
				CETrackManager.Instance.OnCollectibleCollected();
				m_meshTransform.renderer.enabled = false;

				m_wasCollected = true;

				CECollectiblesManager collectiblesManager = CECollectiblesManager.Instance;
				m_collectedFX = collectiblesManager.GetCollectedFx();

				// With no effect returned, the collectible stays hidden with no effect or sound.
				if(m_collectedFX != null)
				{
					Transform fxTransform = m_collectedFX.transform;

					fxTransform.parent = m_meshTransform;
					fxTransform.localPosition = collectiblesManager.m_fxOffset;
					fxTransform.localRotation = Quaternion.identity;

					m_collectedFX.Play(true);

					CESoundManager.Instance.PlaySound(C_SOUND_ID);
				}
			}
		}
	}

	public static void StopCollection()
	{
		s_playerVehicle = null;
	}

	public static void InitVehicle(GameObject playerVehicle)
	{
		s_playerVehicle = playerVehicle;
	}
}
