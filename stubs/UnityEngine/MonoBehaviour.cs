// Stands in for the engine's UnityEngine.MonoBehaviour (the scripts' base class) and its coroutine
// types: Coroutine, WaitForSeconds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_started;
		[NonSerialized] internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
		[NonSerialized] internal readonly ScriptInfo m_info;

		public MonoBehaviour()
		{
			m_info = ScriptInfo.Get(GetType());
		}

		/// <summary>Runs the routine now up to its first yield, then resumes it each frame after Update.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (m_destroyed || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			m_coroutines.Add(co);
			EngineHost.s_coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			routine.Stop();
			m_coroutines.Remove(routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_coroutines) co.Stop();
			m_coroutines.Clear();
		}
	}

	/// <summary>Waits that many seconds of scaled time.</summary>
	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_owner;
		private readonly IEnumerator m_routine;
		private object m_wait;
		private int m_waitFrame;
		private double m_resumeTime;
		internal bool m_done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
		}

		internal void Stop()
		{
			m_done = true;
		}

		/// <summary>Whether what the routine waits on is over (checked once a frame, after Update).</summary>
		internal bool IsReady()
		{
			if (Time.frameCount <= m_waitFrame) return false;
			if (m_wait is WaitForSeconds) return Time.s_time >= m_resumeTime - 1E-06;
			if (m_wait is WWW www) return www.isDone;
			return true;
		}

		/// <summary>Runs the routine until its next yield or its end.</summary>
		internal void Advance()
		{
			bool moved;
			try
			{
				moved = m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				moved = false;
			}
			if (moved && !m_done)
			{
				m_wait = m_routine.Current;
				m_waitFrame = Time.frameCount;
				if (m_wait is WaitForSeconds ws) m_resumeTime = Time.s_time + ws.m_seconds;
				return;
			}
			m_done = true;
			m_owner.m_coroutines.Remove(this);
		}
	}
}
