// Stands in for the engine's audio: AudioSource, AudioClip and AudioListener. Nothing is heard; a
// source keeps whether and what it plays (a clip plays for its length in real time unless looping).
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int m_samples;
		private int m_frequency;

		private AudioClip() { }

		/// <summary>A silent clip of lengthSamples samples at frequency Hz.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_samples = lengthSamples;
			clip.m_frequency = frequency;
			return clip;
		}

		public float length { get { return (float)m_samples / m_frequency; } }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;

		[NonSerialized] private bool m_playing;
		[NonSerialized] private bool m_paused;
		[NonSerialized] private double m_startTime;

		/// <summary>Whether the clip is still sounding (a clip that does not loop lasts its length over the pitch).</summary>
		public bool isPlaying
		{
			get
			{
				if (!m_playing || m_paused || (object)clip == null) return false;
				if (loop) return true;
				float p = Math.Abs(pitch);
				return p > 0f && Time.s_unscaledTime - m_startTime < clip.length / p;
			}
		}

		/// <summary>Plays the clip from its start (nothing on a disabled or inactive source).</summary>
		public void Play()
		{
			if ((object)clip == null || !m_enabled || !m_gameObject.activeInHierarchy) return;
			m_playing = true;
			m_paused = false;
			m_startTime = Time.s_unscaledTime;
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
		}

		public void Pause()
		{
			if (m_playing) m_paused = true;
		}

		internal override void OnEngineEnable()
		{
			if (playOnAwake) Play();
		}

		internal override void OnEngineDisable()
		{
			Stop();
		}
	}
}
