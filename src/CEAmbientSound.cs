/*
 * Plays a one-shot ambient clip at random intervals and lets race code pause or resume all such
 * sounds together. Each instance adds itself to a static list in Start, then loops forever: it
 * waits a random silence, plays the clip unless paused, and polls until it ends. The static
 * methods act on every registered instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CEAmbientSound : MonoBehaviour
{
	//****************************************************************************//
	//							 PUBLIC MEMBERS									  //
	//****************************************************************************//
	public static List<CEAmbientSound> s_ambientSounds;



	[System.NonSerialized] public AudioSource m_audioSource;

	[System.NonSerialized] public bool m_isPaused = false;

	public float m_soundSilentDuration = 1.0f;
	public float m_frequencyMaxVariation = 4.0f;

	private IEnumerator Start()
	{
		m_audioSource = audio;
		CEAmbientSound.AddAmbientSound(this);
		while (true)
		{
			// A silence of 1.0 with variation 4 waits between 1 and 4 seconds.
			yield return new WaitForSeconds(m_soundSilentDuration * Random.Range(1.0f, m_frequencyMaxVariation));
			if (!m_isPaused)
			{
				m_audioSource.Play();
				while (m_audioSource.isPlaying)
				{
					// Polls every 1.5 clip lengths until the source stops.
					yield return new WaitForSeconds(m_audioSource.clip.length * 1.5f);
				}
			}
		}
	}

    private void OnDestroy()
    {
    	m_audioSource = null;
    	if (CEAmbientSound.s_ambientSounds != null)
    	{
    		CEAmbientSound.s_ambientSounds.Remove(this);
    	}
    }

	/// <summary>
	/// Pauses, then empties the list, so a later ResumeAmbientSounds no longer reaches these
	/// sources.
	/// </summary>
	public static void OnTrackEnd()
	{
		if (CEAmbientSound.s_ambientSounds != null)
		{
			CEAmbientSound.StopAmbientSounds();
			CEAmbientSound.s_ambientSounds.Clear();
		}
	}

	public static void AddAmbientSound(CEAmbientSound newSound)
	{
		if (CEAmbientSound.s_ambientSounds == null)
		{
			CEAmbientSound.s_ambientSounds = new List<CEAmbientSound>();
		}
		CEAmbientSound.s_ambientSounds.Add(newSound);
	}

	public static void StopAmbientSounds()
	{
		if (CEAmbientSound.s_ambientSounds == null)
		{
			return;
		}
		for (int i = 0, count = CEAmbientSound.s_ambientSounds.Count; i < count; ++i)
		{
			// The flag makes the coroutine skip Play on its next cycle.
			CEAmbientSound.s_ambientSounds[i].m_audioSource.Pause();
			CEAmbientSound.s_ambientSounds[i].m_isPaused = true;
		}
	}

	public static void ResumeAmbientSounds()
	{
		if (CEAmbientSound.s_ambientSounds == null)
		{
			return;
		}
		for (int i = 0, count = CEAmbientSound.s_ambientSounds.Count; i < count; ++i)
		{
			// Starts every registered source at once, outside the coroutine's own timing.
			CEAmbientSound.s_ambientSounds[i].m_audioSource.Play();
			CEAmbientSound.s_ambientSounds[i].m_isPaused = false;
		}
	}
}
