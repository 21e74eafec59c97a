// Stands in for the engine's physics types: Rigidbody, Collider, BoxCollider, SphereCollider,
// WheelCollider, PhysicMaterial, Physics, RaycastHit, Collision, WheelHit, JointSpring,
// WheelFrictionCurve, ForceMode, RigidbodyConstraints. Bodies hold their state and the forces added
// to them; Physics.Step (run by EngineHost after FixedUpdate in each fixed step) is where they move.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5,
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126,
	}

	public enum PhysicMaterialCombine
	{
		Average = 0,
		Minimum = 2,
		Multiply = 1,
		Maximum = 3,
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
		public float staticFriction = 0.6f;
		public float bounciness;
		public PhysicMaterialCombine frictionCombine;
		public PhysicMaterialCombine bounceCombine;

		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public sealed class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		public float maxAngularVelocity = 7f;
		internal Vector3 m_centerOfMass;
		internal bool m_centerOfMassSet;

		[NonSerialized] internal Vector3 m_velocity;
		[NonSerialized] internal Vector3 m_angularVelocity;

		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; } }

		// what was added since the last physics step: accelerations (m/s², rad/s²) applied over the
		// step, and velocity changes (m/s, rad/s) applied at once
		[NonSerialized] internal Vector3 m_accumAcceleration;
		[NonSerialized] internal Vector3 m_accumVelocityChange;
		[NonSerialized] internal Vector3 m_accumTorque;
		[NonSerialized] internal Vector3 m_accumAngularImpulse;

		/// <summary>The centre of mass in local space (the origin unless set).</summary>
		public Vector3 centerOfMass
		{
			get { return m_centerOfMass; }
			set { m_centerOfMass = value; m_centerOfMassSet = true; }
		}

		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(m_centerOfMass); } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_accumAcceleration += force / Mass; break;
				case ForceMode.Acceleration: m_accumAcceleration += force; break;
				case ForceMode.Impulse: m_accumVelocityChange += force / Mass; break;
				case ForceMode.VelocityChange: m_accumVelocityChange += force; break;
			}
		}

		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force), ForceMode.Force); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }

		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

		/// <summary>Torque in world space; force modes divide by the mass (a unit inertia per kilogram).</summary>
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_accumTorque += torque / Mass; break;
				case ForceMode.Acceleration: m_accumTorque += torque; break;
				case ForceMode.Impulse: m_accumAngularImpulse += torque / Mass; break;
				case ForceMode.VelocityChange: m_accumAngularImpulse += torque; break;
			}
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }

		/// <summary>A force at a world point: the force plus the torque it makes about the centre of mass.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		/// <summary>The velocity of a world point of the body.</summary>
		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
		}

		private float Mass { get { return mass > 0f ? mass : 1f; } }
	}

	public class Collider : Component
	{
		internal bool m_enabled = true;
		public bool isTrigger;
		internal PhysicMaterial m_sharedMaterial;
		[NonSerialized] internal PhysicMaterial m_instancedMaterial;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		internal override bool EngineEnabled { get { return m_enabled; } }

		public PhysicMaterial sharedMaterial
		{
			get { return m_sharedMaterial; }
			set { m_sharedMaterial = value; m_instancedMaterial = null; }
		}

		/// <summary>This collider's own copy of its material (made on first use, as the engine does); null without one.</summary>
		public PhysicMaterial material
		{
			get
			{
				if ((object)m_sharedMaterial == null) return null;
				if ((object)m_instancedMaterial == null || !ReferenceEquals(m_instancedMaterial, m_sharedMaterial))
				{
					PhysicMaterial src = m_sharedMaterial;
					PhysicMaterial m = new PhysicMaterial(src.name + " (Instance)")
					{
						dynamicFriction = src.dynamicFriction,
						staticFriction = src.staticFriction,
						bounciness = src.bounciness,
						frictionCombine = src.frictionCombine,
						bounceCombine = src.bounceCombine,
					};
					m_sharedMaterial = m;
					m_instancedMaterial = m;
				}
				return m_instancedMaterial;
			}
			set { m_sharedMaterial = value; m_instancedMaterial = value; }
		}

		/// <summary>The rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.m_parent)
				{
					Rigidbody rb = t.m_gameObject.GetComponent<Rigidbody>();
					if ((object)rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>World-space axis-aligned bounds.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// axis-aligned bounds of a local box transformed to world space
		internal Bounds BoxBounds(Vector3 center, Vector3 size)
		{
			Transform t = transform;
			Vector3 h = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center - h), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
			return b;
		}

		internal float MaxScale()
		{
			Vector3 s = transform.lossyScale;
			return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return BoxBounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				float r = radius * MaxScale();
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}
	}

	public struct JointSpring
	{
		public float spring;
		public float damper;
		public float targetPosition;
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip;
		public float extremumValue;
		public float asymptoteSlip;
		public float asymptoteValue;
		public float stiffness;
	}

	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public Vector3 forwardDir;
		public Vector3 sidewaysDir;
		public float force;
		public float forwardSlip;
		public float sidewaysSlip;
	}

	public sealed class WheelCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float suspensionDistance = 0.3f;
		public JointSpring suspensionSpring = new JointSpring { spring = 5500f, damper = 1000f, targetPosition = 0.5f };
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, asymptoteValue = 10000f, stiffness = 1f };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, asymptoteValue = 10000f, stiffness = 1f };
		public float mass = 1f;
		public float motorTorque;
		public float brakeTorque;
		public float steerAngle;

		// set by the physics step
		[NonSerialized] internal bool m_isGrounded;
		[NonSerialized] internal WheelHit m_hit;
		[NonSerialized] internal float m_rpm;

		public bool isGrounded { get { return m_isGrounded; } }
		public float rpm { get { return m_rpm; } }

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = m_isGrounded ? m_hit : new WheelHit();
			return m_isGrounded;
		}

		public override Bounds bounds
		{
			get
			{
				float r = radius * MaxScale();
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}
	}

	public struct RaycastHit
	{
		internal Collider m_collider;
		internal Vector3 m_point;
		internal Vector3 m_normal;
		internal float m_distance;

		public Collider collider { get { return m_collider; } }
		public Vector3 point { get { return m_point; } set { m_point = value; } }
		public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }
		public Transform transform { get { return (object)m_collider != null ? m_collider.transform : null; } }
		public Rigidbody rigidbody { get { return (object)m_collider != null ? m_collider.attachedRigidbody : null; } }
	}

	public class Collision
	{
		internal Rigidbody m_rigidbody;
		internal Collider m_collider;
		internal Vector3 m_relativeVelocity;

		public Collider collider { get { return m_collider; } }
		public Rigidbody rigidbody { get { return m_rigidbody; } }
		public Transform transform { get { return (object)m_rigidbody != null ? m_rigidbody.transform : (object)m_collider != null ? m_collider.transform : null; } }
		public GameObject gameObject { get { return (object)m_rigidbody != null ? m_rigidbody.gameObject : (object)m_collider != null ? m_collider.gameObject : null; } }
		public Vector3 relativeVelocity { get { return m_relativeVelocity; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		internal static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
		}

		/// <summary>One physics step of dt seconds, run after FixedUpdate in each fixed step.</summary>
		internal static void Step(float dt)
		{
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}
	}
}
