// Stands in for the engine's UnityEngine.Object: the base of every engine object, with the engine's
// null semantics (a destroyed object equals null), Instantiate, Destroy and the FindObjectsOfType
// look-ups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextInstanceId;

		[NonSerialized] internal int m_instanceId;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] internal bool m_destroying;
		[NonSerialized] private string m_name = "";

		public Object()
		{
			m_instanceId = ++s_nextInstanceId;
		}

		public string name
		{
			get
			{
				GameObject g = this as GameObject;
				if ((object)g != null) return g.m_name;
				Component c = this as Component;
				if ((object)c != null && (object)c.m_gameObject != null) return c.m_gameObject.m_name;
				return m_name;
			}
			set
			{
				GameObject g = this as GameObject;
				Component c = this as Component;
				if ((object)g != null) g.m_name = value ?? "";
				else if ((object)c != null && (object)c.m_gameObject != null) c.m_gameObject.m_name = value ?? "";
				else m_name = value ?? "";
			}
		}

		public int GetInstanceID() { return m_instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override int GetHashCode() { return m_instanceId; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && (object)o == null) return false;
			return CompareBaseObjects(this, o);
		}

		private static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lNull = (object)lhs == null;
			bool rNull = (object)rhs == null;
			if (lNull && rNull) return true;
			if (rNull) return lhs.m_destroyed;
			if (lNull) return rhs.m_destroyed;
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return !CompareBaseObjects(exists, null); }

		#region Instantiate / Destroy

		/// <summary>Clones a GameObject with its hierarchy.</summary>
		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>Destroys the object after t seconds of scaled time (at the end of that frame).</summary>
		public static void Destroy(Object obj, float t)
		{
			EngineHost.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineHost.DestroyNow(obj);
		}

		/// <summary>Keeps the root object of the GameObject (and its hierarchy) through level loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject)target).transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		#endregion

		#region Find

		/// <summary>Every live object of the type on active scene objects, in creation order.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			EngineHost.CollectSceneObjects(type, result, false);
			return result.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> result = new List<Object>();
			EngineHost.CollectSceneObjects(typeof(T), result, false);
			T[] arr = new T[result.Count];
			for (int i = 0; i < arr.Length; i++) arr[i] = (T)result[i];
			return arr;
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> result = new List<Object>();
			EngineHost.CollectSceneObjects(type, result, true);
			return result.Count > 0 ? result[0] : null;
		}

		#endregion
	}
}
