// Stands in for the engine's legacy animation: Animation, AnimationState, AnimationClip,
// AnimationPlayMode, and the Animator type. Clips move nothing here; their states keep time
// (advanced each frame by the scaled delta time) so playing/finished is as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimationPlayMode
	{
		Stop = 0,
	}

	public sealed class AnimationClip : Object
	{
		private readonly List<AnimationCurve> m_curves = new List<AnimationCurve>();

		/// <summary>Adds a curve; the clip lasts until the last key of its curves.</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve != null) m_curves.Add(curve);
		}

		public float length
		{
			get
			{
				float len = 0f;
				foreach (AnimationCurve c in m_curves)
					if (c.length > 0) len = Math.Max(len, c[c.length - 1].time);
				return len;
			}
		}
	}

	[Serializable]
	public sealed class AnimationState
	{
		internal AnimationClip m_clip;
		internal string m_name;
		[NonSerialized] internal bool m_enabled;
		[NonSerialized] internal float m_time;

		public float speed = 1f;

		public float length { get { return m_clip.length; } }
		public bool enabled { get { return m_enabled; } }

		public float normalizedTime
		{
			get { float len = length; return len > 0f ? m_time / len : 0f; }
			set { m_time = value * length; }
		}
	}

	public sealed class Animation : Behaviour
	{
		private List<AnimationState> m_states = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_states) if (s.m_name == name) return s;
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null)
			{
				s = new AnimationState { m_name = newName };
				m_states.Add(s);
			}
			s.m_clip = clip;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_states) if (s.m_enabled) return true;
				return false;
			}
		}

		/// <summary>Plays the named state from its current time, stopping the others; false when absent.</summary>
		public bool Play(string animation, AnimationPlayMode mode)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in m_states)
			{
				if (s != target && s.m_enabled)
				{
					s.m_enabled = false;
					s.m_time = 0f;
				}
			}
			target.m_enabled = true;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_states)
			{
				s.m_enabled = false;
				s.m_time = 0f;
			}
		}

		/// <summary>Moves the playing states on by dt; a state stops at its end (its start when played backwards).</summary>
		internal void Tick(float dt)
		{
			foreach (AnimationState s in m_states)
			{
				if (!s.m_enabled) continue;
				s.m_time += dt * s.speed;
				if ((s.speed >= 0f && s.m_time >= s.length) || (s.speed < 0f && s.m_time <= 0f))
				{
					s.m_enabled = false;
					s.m_time = 0f;
				}
			}
		}

		internal override void OnEngineDisable() { Stop(); }
	}

	public sealed class Animator : Behaviour
	{
	}
}
