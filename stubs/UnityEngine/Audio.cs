// Stands in for the engine's audio: AudioSource, AudioClip and AudioListener. Nothing is heard; a
// source keeps whether and what it plays (a clip plays for its length in real time unless looping).
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int m_samples;
		private int m_channels;
		private int m_frequency;

		private AudioClip() { }

		/// <summary>A silent clip of lengthSamples samples at frequency Hz.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_samples = lengthSamples;
			clip.m_channels = channels;
			clip.m_frequency = frequency;
			return clip;
		}

		public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; } }
		public int samples { get { return m_samples; } }
		public int channels { get { return m_channels; } }
		public int frequency { get { return m_frequency; } }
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
		public bool mute;
		public bool playOnAwake = true;

		[NonSerialized] private bool m_playing;
		[NonSerialized] private bool m_paused;
		[NonSerialized] private double m_startTime;
		[NonSerialized] private double m_pausedAt;
		[NonSerialized] private double m_oneShotEnd = -1;
		[NonSerialized] private int m_oneShotCount;

		/// <summary>Whether the clip (or a one-shot) is still sounding.</summary>
		public bool isPlaying
		{
			get
			{
				if (!m_enabled || !m_gameObject.activeInHierarchy) return false;
				if (Time.s_unscaledTime < m_oneShotEnd) return true;
				if (!m_playing || m_paused || (object)clip == null) return false;
				if (loop) return true;
				float p = Math.Abs(pitch);
				return p > 0f && Time.s_unscaledTime - m_startTime < clip.length / p;
			}
		}

		/// <summary>How many one-shots were played.</summary>
		internal int oneShotCount { get { return m_oneShotCount; } }

		public void Play()
		{
			if ((object)clip == null) return;
			m_playing = true;
			m_paused = false;
			m_startTime = Time.s_unscaledTime;
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			m_oneShotEnd = -1;
		}

		public void Pause()
		{
			if (!m_playing || m_paused) return;
			m_paused = true;
			m_pausedAt = Time.s_unscaledTime;
		}

		public void UnPause()
		{
			if (!m_paused) return;
			m_paused = false;
			m_startTime += Time.s_unscaledTime - m_pausedAt;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if ((object)clip == null) return;
			m_oneShotCount++;
			float p = Math.Abs(pitch);
			double end = Time.s_unscaledTime + (p > 0f ? clip.length / p : 0f);
			if (end > m_oneShotEnd) m_oneShotEnd = end;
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
