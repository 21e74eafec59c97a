// Stands in for the engine's UnityEngine.Input, Touch, TouchPhase, KeyCode and Screen: the touches,
// keys and tilt the host feeds (EngineHost.SetTouch/ReleaseTouch/SetKey/SetAcceleration), reported
// frame by frame as the engine does.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public enum KeyCode
	{
		Escape = 27,
	}

	public struct Touch
	{
		private int m_fingerId;
		private Vector2 m_position;
		private Vector2 m_deltaPosition;
		private float m_deltaTime;
		private int m_tapCount;
		private TouchPhase m_phase;

		internal Touch(int fingerId, Vector2 position, Vector2 deltaPosition, float deltaTime, int tapCount, TouchPhase phase)
		{
			m_fingerId = fingerId;
			m_position = position;
			m_deltaPosition = deltaPosition;
			m_deltaTime = deltaTime;
			m_tapCount = tapCount;
			m_phase = phase;
		}

		public int fingerId { get { return m_fingerId; } }
		public Vector2 position { get { return m_position; } }
		public Vector2 deltaPosition { get { return m_deltaPosition; } }
		public float deltaTime { get { return m_deltaTime; } }
		public int tapCount { get { return m_tapCount; } }
		public TouchPhase phase { get { return m_phase; } }
	}

	public static class Input
	{
		private sealed class Finger
		{
			public int id;
			public Vector2 position;
			public Vector2 reportedPosition;
			public bool reported;
			public bool released;
			public float lastChangeTime;
		}

		private static readonly List<Finger> s_fingers = new List<Finger>();
		private static Touch[] s_touches = new Touch[0];
		private static readonly HashSet<KeyCode> s_hostHeld = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_pressEvents = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		private static Vector3 s_acceleration = new Vector3(0f, 0f, -1f);

		internal static void Reset()
		{
			s_fingers.Clear();
			s_touches = new Touch[0];
			s_hostHeld.Clear();
			s_pressEvents.Clear();
			s_down.Clear();
			s_acceleration = new Vector3(0f, 0f, -1f);
		}

		internal static void SetTouch(int fingerId, Vector2 position)
		{
			Finger f = s_fingers.Find(x => x.id == fingerId && !x.released);
			if (f == null)
			{
				f = new Finger { id = fingerId, position = position, reportedPosition = position };
				s_fingers.Add(f);
			}
			f.position = position;
		}

		internal static void ReleaseTouch(int fingerId)
		{
			Finger f = s_fingers.Find(x => x.id == fingerId && !x.released);
			if (f != null) f.released = true;
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				if (s_hostHeld.Add(key)) s_pressEvents.Add(key);
			}
			else s_hostHeld.Remove(key);
		}

		internal static void SetAcceleration(Vector3 acceleration) { s_acceleration = acceleration; }

		/// <summary>Turns what the host fed since the last frame into this frame's touches and keys.</summary>
		internal static void BeginFrame()
		{
			List<Touch> touches = new List<Touch>();
			List<Finger> gone = new List<Finger>();
			foreach (Finger f in s_fingers)
			{
				TouchPhase phase;
				Vector2 delta = Vector2.zero;
				if (!f.reported)
				{
					phase = TouchPhase.Began;
					f.reported = true;
				}
				else if (f.released)
				{
					phase = TouchPhase.Ended;
					delta = f.position - f.reportedPosition;
					gone.Add(f);
				}
				else if (f.position != f.reportedPosition)
				{
					phase = TouchPhase.Moved;
					delta = f.position - f.reportedPosition;
				}
				else
				{
					phase = TouchPhase.Stationary;
				}
				float dt = phase == TouchPhase.Began ? 0f : Time.realtimeSinceStartup - f.lastChangeTime;
				if (phase != TouchPhase.Stationary) f.lastChangeTime = Time.realtimeSinceStartup;
				// The tap count is fixed at 1 here, whereas Unity counts quick successive taps of
				// the same finger.
				touches.Add(new Touch(f.id, f.position, delta, dt, 1, phase));
				f.reportedPosition = f.position;
			}
			foreach (Finger f in gone) s_fingers.Remove(f);
			s_touches = touches.ToArray();

			// a key pressed and released between two frames is down for this frame
			s_down.Clear();
			foreach (KeyCode k in s_pressEvents) s_down.Add(k);
			s_pressEvents.Clear();
		}

		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static Vector3 acceleration { get { return s_acceleration; } }

		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
	}

	/// <summary>The 800 x 480 screen of the device played on.</summary>
	public static class Screen
	{
		/// <summary>
		/// Unity reports the current window or device resolution, while this stub returns these
		/// fixed values whatever the host does.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
	}
}
