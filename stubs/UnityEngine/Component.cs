// Stands in for the engine's UnityEngine.Component and UnityEngine.Behaviour: a part of a GameObject,
// with the component look-ups and the Unity 4 shortcut properties.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;
		// lifecycle state kept by EngineHost
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_enabledSent;
		[NonSerialized] internal bool m_pendingAwake;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return (object)m_gameObject != null ? m_gameObject.m_transform : null; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		/// <summary>Whether the component counts as enabled for the enable/disable cycle.</summary>
		internal virtual bool EngineEnabled { get { return true; } }

		/// <summary>What an engine component does when it becomes enabled on an active object.</summary>
		internal virtual void OnEngineEnable() { }

		/// <summary>What an engine component does when it is disabled, deactivated or destroyed.</summary>
		internal virtual void OnEngineDisable() { }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				EngineHost.OnBehaviourEnabledChanged(this);
			}
		}

		internal override bool EngineEnabled { get { return m_enabled; } }
	}
}
