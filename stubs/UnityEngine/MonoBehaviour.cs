// Stands in for the engine's UnityEngine.MonoBehaviour (the scripts' base class) and its coroutine
// types: Coroutine, YieldInstruction, WaitForSeconds.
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
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null");
				return null;
			}
			if (m_destroyed || (object)m_gameObject == null || !m_gameObject.activeInHierarchy)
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
			if (routine == null) return;
			routine.Stop();
			m_coroutines.Remove(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in m_coroutines.ToArray())
			{
				if (co.m_routine == routine)
				{
					co.Stop();
					m_coroutines.Remove(co);
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_coroutines) co.Stop();
			m_coroutines.Clear();
		}
	}

	public class YieldInstruction
	{
	}

	/// <summary>Waits that many seconds of scaled time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		private object m_wait;
		private int m_waitFrame;
		private double m_resumeTime;
		private List<Coroutine> m_waiters;
		internal bool m_done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
			m_stack.Push(routine);
		}

		internal void Stop()
		{
			m_done = true;
			m_stack.Clear();
			m_wait = null;
		}

		/// <summary>Whether what the routine waits on is over (checked once a frame, after Update).</summary>
		internal bool IsReady()
		{
			if (Time.frameCount <= m_waitFrame) return false;
			if (m_wait == null) return true;
			if (m_wait is WaitForSeconds) return Time.s_time >= m_resumeTime - 1E-06;
			if (m_wait is WWW www) return www.isDone;
			if (m_wait is Coroutine co) return co.m_done;
			return true;
		}

		/// <summary>Runs the routine until its next yield (entering nested routines) or its end.</summary>
		internal void Advance()
		{
			while (!m_done && m_stack.Count > 0)
			{
				IEnumerator top = m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					break;
				}
				if (m_done) break;
				if (!moved)
				{
					m_stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					m_stack.Push(nested);
					continue;
				}
				m_wait = current;
				m_waitFrame = Time.frameCount;
				if (current is WaitForSeconds ws) m_resumeTime = Time.s_time + ws.m_seconds;
				if (current is Coroutine awaited && !awaited.m_done)
				{
					if (awaited.m_waiters == null) awaited.m_waiters = new List<Coroutine>();
					awaited.m_waiters.Add(this);
				}
				return;
			}
			m_done = true;
			m_owner.m_coroutines.Remove(this);
			// a routine waiting on this one goes on at once
			if (m_waiters != null)
			{
				List<Coroutine> waiters = m_waiters;
				m_waiters = null;
				foreach (Coroutine w in waiters)
					if (!w.m_done && ReferenceEquals(w.m_wait, this)) w.Advance();
			}
		}
	}
}
