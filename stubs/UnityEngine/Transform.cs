// Stands in for the engine's UnityEngine.Transform: the position, rotation and scale of a
// GameObject in a parent/child hierarchy, with local/world conversions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Vector3 m_localPosition = Vector3.zero;
		[NonSerialized] internal Quaternion m_localRotation = Quaternion.identity;
		[NonSerialized] internal Vector3 m_localScale = Vector3.one;
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();

		internal Transform() { }

		#region Hierarchy

		/// <summary>Setting it moves the transform under the parent, keeping its world pose.</summary>
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if (ReferenceEquals(value, m_parent)) return;
				Vector3 worldPos = position;
				Quaternion worldRot = rotation;
				Vector3 worldScale = lossyScale;
				bool wasActive = m_gameObject.activeInHierarchy;
				if ((object)m_parent != null) m_parent.m_children.Remove(this);
				m_parent = value;
				if ((object)value != null)
				{
					value.m_children.Add(this);
					if (value.m_gameObject.m_isAsset) EngineHost.MarkAsset(m_gameObject);
				}
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = (object)value != null ? value.lossyScale : Vector3.one;
				m_localScale = new Vector3(worldScale.x / ps.x, worldScale.y / ps.y, worldScale.z / ps.z);
				bool isActive = m_gameObject.activeInHierarchy;
				if (wasActive != isActive) EngineHost.OnActiveChanged(m_gameObject, isActive);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		/// <summary>
		/// An index outside 0..childCount-1 throws the list's ArgumentOutOfRangeException here,
		/// where Unity throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_children[index]; }

		/// <summary>The child with that name.</summary>
		public Transform Find(string name)
		{
			// Only the direct children's own names are compared, so a path such as "Arm/Hand"
			// finds nothing here, whereas Unity's Transform.Find follows slash-separated paths
			// down the hierarchy.
			foreach (Transform child in m_children)
				if (child.m_gameObject.m_name == name) return child;
			return null;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		#endregion

		#region Pose

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = Normalize(value); } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
			set { m_localPosition = (object)m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = Normalize((object)m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return (object)m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		private static Quaternion Normalize(Quaternion q)
		{
			float n = Mathf.Sqrt(Quaternion.Dot(q, q));
			if (n < 1E-12f) return Quaternion.identity;
			if (Math.Abs(n - 1f) < 1E-06f) return q;
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		#endregion

		#region Conversions

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, position);
			return (object)m_parent != null ? m_parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)m_parent != null ? m_parent.InverseTransformPoint(position) : position;
			p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(p.x / m_localScale.x, p.y / m_localScale.y, p.z / m_localScale.z);
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		#endregion

		#region Moves

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1E-12f) return;
			rotation = Quaternion.LookRotation(dir, worldUp);
		}

		/// <summary>Turns by the Euler angles about the transform's own axes.</summary>
		public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }

		#endregion
	}
}
