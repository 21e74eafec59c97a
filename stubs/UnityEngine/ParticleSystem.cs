// Stands in for the engine's UnityEngine.ParticleSystem (Unity 4 API): no particles are drawn; it
// keeps its settings and whether it is emitting (a system that does not loop ends after its
// duration plus the particles' lifetime, in scaled time).
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public bool loop = true;
		public bool playOnAwake = true;
		public float duration = 5f;
		public float startLifetime = 5f;
		public float startSize = 1f;
		public float startSpeed = 5f;
		public int maxParticles = 1000;

		[NonSerialized] private bool m_playing;
		[NonSerialized] private double m_startTime;

		public bool isPlaying
		{
			get
			{
				if (!m_playing || !m_gameObject.activeInHierarchy) return false;
				return loop || Time.s_time - m_startTime < duration + startLifetime;
			}
		}

		public void Play() { Play(true); }

		/// <summary>Starts emitting, unless it already is.</summary>
		public void Play(bool withChildren)
		{
			if (!isPlaying)
			{
				m_startTime = Time.s_time;
				m_playing = true;
			}
			if (withChildren) ForChildren(p => p.Play(false));
		}

		public void Stop()
		{
			m_playing = false;
			ForChildren(p => p.m_playing = false);
		}

		/// <summary>Removes the particles alive; there are none here.</summary>
		public void Clear()
		{
		}

		private void ForChildren(Action<ParticleSystem> action)
		{
			foreach (ParticleSystem p in m_gameObject.GetComponentsInChildren<ParticleSystem>(true))
				if (!ReferenceEquals(p, this)) action(p);
		}

		internal override void OnEngineEnable()
		{
			if (playOnAwake) Play(false);
		}
	}
}
