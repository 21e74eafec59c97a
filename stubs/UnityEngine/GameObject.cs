// Stands in for the engine's UnityEngine.GameObject: name, tag, layer, active state and the
// component list, with the static Find look-ups over the active scene objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		/// <summary>
		/// Any name is taken as given; Unity keeps names as strings too, so this matches, and Find
		/// below compares against this field alone.
		/// </summary>
		[NonSerialized] internal string m_name;
		/// <summary>
		/// Unity accepts only tags defined in its tag manager and throws for others, while this
		/// setter stores any string and maps null to "Untagged".
		/// </summary>
		[NonSerialized] internal string m_tag = "Untagged";
		[NonSerialized] internal int m_layer;
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal bool m_isAsset;
		[NonSerialized] internal bool m_dontDestroyOnLoad;
		[NonSerialized] internal Transform m_transform;
		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();

		public GameObject(string name)
		{
			m_name = name ?? "";
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			EngineHost.RegisterGameObject(this);
		}

		public Transform transform { get { return m_transform; } }

		/// <summary>
		/// Unity reports an error for layers outside 0 to 31, while this setter stores any int
		/// unchecked.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; (object)t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_destroyed || m_activeSelf == value) return;
			bool before = activeInHierarchy;
			m_activeSelf = value;
			bool after = activeInHierarchy;
			if (before != after) EngineHost.OnActiveChanged(this, after);
		}

		#region Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			EngineHost.AttachComponent(this, c);
			return c;
		}

		public T GetComponent<T>()
		{
			for (int i = 0; i < m_components.Count; i++)
				if (m_components[i] is T t) return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			for (int i = 0; i < m_components.Count; i++)
				if (m_components[i] is T t) result.Add(t);
			return result.ToArray();
		}

		/// <summary>The first T on this object or a descendant, depth first, active objects only.</summary>
		public T GetComponentInChildren<T>()
		{
			List<T> result = new List<T>();
			CollectInChildren(this, false, result, true);
			return result.Count > 0 ? result[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			CollectInChildren(this, includeInactive, result, false);
			return result.ToArray();
		}

		private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result, bool firstOnly)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			Walk(go, includeInactive, result, firstOnly);
		}

		private static bool Walk<T>(GameObject go, bool includeInactive, List<T> result, bool firstOnly)
		{
			if (!includeInactive && !go.m_activeSelf) return false;
			foreach (Component c in go.m_components)
			{
				if (c is T t)
				{
					result.Add(t);
					if (firstOnly) return true;
				}
			}
			foreach (Transform child in go.m_transform.m_children)
				if (Walk(child.m_gameObject, includeInactive, result, firstOnly)) return true;
			return false;
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		#endregion

		#region Find

		/// <summary>The first active scene object with that name.</summary>
		public static GameObject Find(string name)
		{
			// The name is matched whole against m_name, so a path such as "Parent/Child", which
			// Unity resolves through the hierarchy, finds nothing here.
			foreach (GameObject go in EngineHost.LiveGameObjects())
				if (go.m_name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			foreach (GameObject go in EngineHost.LiveGameObjects())
				if (go.m_tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		#endregion
	}
}
