// Stands in for the engine's physics types: Rigidbody, Collider, BoxCollider, SphereCollider,
// WheelCollider, PhysicMaterial, Physics, RaycastHit, Collision, WheelHit, JointSpring,
// WheelFrictionCurve, ForceMode, RigidbodyConstraints. Bodies hold their state and the forces added
// to them; Physics.Step (run by EngineHost after FixedUpdate in each fixed step) moves them: wheel
// colliders push their bodies, bodies are integrated with gravity, then overlapping colliders send
// trigger and collision messages and solid ones are pushed apart. Plain shapes only: oriented boxes
// and spheres; no friction between colliders, no sleeping.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		VelocityChange = 2,
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionY = 4,
		FreezeRotationX = 16,
		FreezeRotationZ = 64,
	}

	/// <summary>A surface's material, known by its name.</summary>
	public class PhysicMaterial : Object
	{
		public PhysicMaterial(string name) { this.name = name; }
	}

	public sealed class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		internal Vector3 m_centerOfMass;

		[NonSerialized] internal Vector3 m_velocity;
		[NonSerialized] internal Vector3 m_angularVelocity;

		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; } }

		// what was added since the last physics step: linear accelerations (m/s²) applied over the
		// step and velocity changes (m/s) applied at once; torques (N·m) and angular impulses
		// (N·m·s), which the step turns into angular velocity through the inertia
		[NonSerialized] internal Vector3 m_accumAcceleration;
		[NonSerialized] internal Vector3 m_accumVelocityChange;
		[NonSerialized] internal Vector3 m_accumTorque;
		[NonSerialized] internal Vector3 m_accumAngularImpulse;

		// worked out by each physics step: the wheel colliders under the body and the bounds of its
		// other colliders in its own space (for the inertia)
		[NonSerialized] internal int m_wheelCount;
		[NonSerialized] internal bool m_hasBounds;
		[NonSerialized] internal Bounds m_localBounds;

		/// <summary>The centre of mass in local space (the origin unless set).</summary>
		public Vector3 centerOfMass
		{
			get { return m_centerOfMass; }
			set { m_centerOfMass = value; }
		}

		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(m_centerOfMass); } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (mode == ForceMode.Force) m_accumAcceleration += force / mass;
			else m_accumVelocityChange += force;
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }

		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }

		/// <summary>A force at a world point: the force plus the torque it makes about the centre of
		/// mass (for VelocityChange, the angular impulse of the force times the mass).</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			Vector3 arm = position - worldCenterOfMass;
			if (mode == ForceMode.Force) m_accumTorque += Vector3.Cross(arm, force);
			else m_accumAngularImpulse += Vector3.Cross(arm, force * mass);
		}

		/// <summary>The velocity of a world point of the body.</summary>
		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
		}

		internal override void OnEngineEnable() { Physics.s_bodies.Add(this); }
		internal override void OnEngineDisable() { Physics.s_bodies.Remove(this); }
	}

	public class Collider : Component
	{
		public bool isTrigger;
		internal PhysicMaterial m_sharedMaterial;
		[NonSerialized] internal PhysicMaterial m_instancedMaterial;
		// set while the collider is on an active object, in Physics' list
		[NonSerialized] internal bool m_registered;
		// the rigidbody it moves with, found by each physics step
		[NonSerialized] internal Rigidbody m_body;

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
				if ((object)m_instancedMaterial == null)
				{
					m_instancedMaterial = new PhysicMaterial(m_sharedMaterial.name + " (Instance)");
					m_sharedMaterial = m_instancedMaterial;
				}
				return m_instancedMaterial;
			}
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

		internal float MaxScale()
		{
			Vector3 s = transform.lossyScale;
			return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}

		// the collider takes part in the physics while its object is active
		internal override void OnEngineEnable()
		{
			m_registered = true;
			Physics.s_colliders.Add(this);
		}

		internal override void OnEngineDisable()
		{
			m_registered = false;
			Physics.s_colliders.Remove(this);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>World-space axis-aligned bounds of the box.</summary>
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 h = size * 0.5f;
				Bounds b = new Bounds(t.TransformPoint(center - h), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
				return b;
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public struct JointSpring
	{
		public float spring;
		public float damper;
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
		public float force;
	}

	/// <summary>
	/// A wheel: a suspension ray of suspensionDistance + radius from its centre down its -up; on the
	/// ground, a spring and damper push the body up at the contact, the motor torque drives and the
	/// brake torque holds it along the wheel's forward (turned by steerAngle about its up), and the
	/// sideways friction takes away the share of the sideways slip given by its stiffness; together
	/// they hold no more than the wheel's load.
	/// </summary>
	public sealed class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public float suspensionDistance = 0.3f;
		public JointSpring suspensionSpring = new JointSpring { spring = 5500f, damper = 1000f };
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, asymptoteValue = 10000f, stiffness = 1f };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, asymptoteValue = 10000f, stiffness = 1f };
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
			hit = m_hit;
			return m_isGrounded;
		}

		internal void Simulate(float dt)
		{
			Rigidbody body = m_body;
			Transform t = transform;
			Vector3 up = t.up;
			float r = radius * MaxScale();
			float length = suspensionDistance + r;
			RaycastHit hit;
			if (!Physics.Cast(t.position, -up, length, Physics.DefaultRaycastLayers, body, false, out hit))
			{
				m_isGrounded = false;
				m_hit = new WheelHit();
				return;
			}

			Rigidbody ground = hit.m_collider.m_body;
			Vector3 velocity = body.GetPointVelocity(hit.m_point);
			if ((object)ground != null) velocity -= ground.GetPointVelocity(hit.m_point);
			float load = suspensionSpring.spring * (length - hit.m_distance) - suspensionSpring.damper * Vector3.Dot(velocity, up);
			if (load < 0f) load = 0f;

			Quaternion steer = Quaternion.AngleAxis(steerAngle, up);
			Vector3 forward = OnPlane(steer * t.forward, hit.m_normal);
			Vector3 sideways = OnPlane(steer * t.right, hit.m_normal);
			float forwardSpeed = Vector3.Dot(velocity, forward);
			float sidewaysSpeed = Vector3.Dot(velocity, sideways);
			float massShare = body.mass / body.m_wheelCount;

			// the brake stops the wheel's forward speed at most, never pushes it back
			float brake = Math.Min(Math.Abs(brakeTorque) / r, Math.Abs(forwardSpeed) * massShare / dt);
			float forwardForce = motorTorque / r - Math.Sign(forwardSpeed) * brake;
			float sidewaysForce = -sidewaysSpeed * massShare / dt * sidewaysFriction.stiffness;
			float grip = (float)Math.Sqrt(forwardForce * forwardForce + sidewaysForce * sidewaysForce);
			if (grip > load)
			{
				forwardForce *= load / grip;
				sidewaysForce *= load / grip;
			}
			body.AddForceAtPosition(up * load + forward * forwardForce + sideways * sidewaysForce, hit.m_point);

			m_isGrounded = true;
			m_hit = new WheelHit
			{
				collider = hit.m_collider,
				point = hit.m_point,
				normal = hit.m_normal,
				force = load,
			};
			m_rpm = forwardSpeed / (2f * Mathf.PI * r) * 60f;
		}

		private static Vector3 OnPlane(Vector3 direction, Vector3 normal)
		{
			return (direction - normal * Vector3.Dot(direction, normal)).normalized;
		}
	}

	public struct RaycastHit
	{
		internal Collider m_collider;
		internal Vector3 m_point;
		internal Vector3 m_normal;
		internal float m_distance;

		public Collider collider { get { return m_collider; } }
		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
		public float distance { get { return m_distance; } }
	}

	public class Collision
	{
		internal Rigidbody m_rigidbody;
		internal Collider m_collider;

		public Collider collider { get { return m_collider; } }
		public Rigidbody rigidbody { get { return m_rigidbody; } }
		public Transform transform { get { return (object)m_rigidbody != null ? m_rigidbody.transform : m_collider.transform; } }
		public GameObject gameObject { get { return (object)m_rigidbody != null ? m_rigidbody.gameObject : m_collider.gameObject; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		private static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);
		// the engine's limit on a body's angular velocity (rad/s)
		private const float MaxAngularVelocity = 7f;

		// colliders are in contact up to this far apart, so that resting ones do not flicker
		private const float ContactMargin = 0.01f;

		// a collider as the step and the queries see it: an oriented box (center, axes, half
		// sizes) or a sphere (center, radius), with its world bounds
		private struct Shape
		{
			public Collider collider;
			public Rigidbody body;
			public int layer;
			public bool isBox;
			public Vector3 center;
			public Vector3 x, y, z;
			public Vector3 half;
			public float radius;
			public Vector3 min, max;
		}

		private struct Contact
		{
			public Collider a, b;
			public bool isTrigger;
		}

		private struct Message
		{
			public GameObject target;
			public EngineHost.PhysicsMessage kind;
			public object argument;
		}

		internal static readonly List<Collider> s_colliders = new List<Collider>();
		internal static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
		// per layer, the layers it does not collide with
		private static readonly int[] s_ignoredLayers = new int[32];
		private static readonly Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();
		private static readonly HashSet<long> s_touching = new HashSet<long>();
		private static readonly List<long> s_ended = new List<long>();
		private static readonly List<Shape> s_shapes = new List<Shape>();
		private static readonly List<Message> s_messages = new List<Message>();

		internal static void Reset()
		{
			s_colliders.Clear();
			s_bodies.Clear();
			s_contacts.Clear();
			Array.Clear(s_ignoredLayers, 0, s_ignoredLayers.Length);
		}

		/// <summary>Makes the two layers collide (and trigger) with each other or not, as the
		/// project's layer collision matrix does.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (ignore)
			{
				s_ignoredLayers[layer1] |= 1 << layer2;
				s_ignoredLayers[layer2] |= 1 << layer1;
			}
			else
			{
				s_ignoredLayers[layer1] &= ~(1 << layer2);
				s_ignoredLayers[layer2] &= ~(1 << layer1);
			}
		}

		#region Step

		/// <summary>One physics step of dt seconds, run after FixedUpdate in each fixed step: wheels,
		/// then bodies, then contacts and their messages.</summary>
		internal static void Step(float dt)
		{
			Collider[] colliders = s_colliders.ToArray();
			foreach (Rigidbody body in s_bodies)
			{
				body.m_wheelCount = 0;
				body.m_hasBounds = false;
			}
			foreach (Collider c in colliders)
			{
				c.m_body = c.attachedRigidbody;
				if ((object)c.m_body == null) continue;
				if (c is WheelCollider) c.m_body.m_wheelCount++;
				else if (!c.isTrigger) AddToLocalBounds(c);
			}
			foreach (Collider c in colliders)
			{
				WheelCollider wheel = c as WheelCollider;
				if ((object)wheel != null && (object)wheel.m_body != null) wheel.Simulate(dt);
			}
			foreach (Rigidbody body in s_bodies.ToArray())
				Integrate(body, dt);
			Contacts();
		}

		// the body-space bounds of its colliders, for a plain box inertia
		private static void AddToLocalBounds(Collider c)
		{
			Shape s;
			if (!GetShape(c, out s)) return;
			Transform bt = c.m_body.transform;
			Vector3 hx = s.isBox ? s.x * s.half.x : Vector3.right * s.radius;
			Vector3 hy = s.isBox ? s.y * s.half.y : Vector3.up * s.radius;
			Vector3 hz = s.isBox ? s.z * s.half.z : Vector3.forward * s.radius;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = s.center + ((i & 1) != 0 ? hx : -hx) + ((i & 2) != 0 ? hy : -hy) + ((i & 4) != 0 ? hz : -hz);
				Vector3 local = bt.InverseTransformPoint(corner);
				if (c.m_body.m_hasBounds) c.m_body.m_localBounds.Encapsulate(local);
				else
				{
					c.m_body.m_localBounds = new Bounds(local, Vector3.zero);
					c.m_body.m_hasBounds = true;
				}
			}
		}

		private static void Integrate(Rigidbody body, float dt)
		{
			Transform t = body.transform;
			Quaternion rotation = t.rotation;
			Vector3 v = body.m_velocity + body.m_accumAcceleration * dt + body.m_accumVelocityChange;
			if (body.useGravity) v += Gravity * dt;
			Vector3 w = body.m_angularVelocity + InverseInertia(body, rotation, body.m_accumTorque * dt + body.m_accumAngularImpulse);
			v *= Mathf.Clamp01(1f - body.drag * dt);
			w *= Mathf.Clamp01(1f - body.angularDrag * dt);
			float spin = w.magnitude;
			if (spin > MaxAngularVelocity) w *= MaxAngularVelocity / spin;
			body.m_velocity = ConstrainPosition(body, v);
			body.m_angularVelocity = ConstrainRotation(body, w);

			Vector3 center = t.TransformPoint(body.m_centerOfMass) + body.m_velocity * dt;
			spin = body.m_angularVelocity.magnitude * dt;
			if (spin > 1E-09f) t.rotation = Quaternion.AngleAxis(spin * Mathf.Rad2Deg, body.m_angularVelocity) * rotation;
			t.position += center - t.TransformPoint(body.m_centerOfMass);

			body.m_accumAcceleration = Vector3.zero;
			body.m_accumVelocityChange = Vector3.zero;
			body.m_accumTorque = Vector3.zero;
			body.m_accumAngularImpulse = Vector3.zero;
		}

		// the angular velocity change an angular impulse gives, through the inertia of a solid box
		// of the body's collider bounds (a unit box without colliders)
		private static Vector3 InverseInertia(Rigidbody body, Quaternion rotation, Vector3 impulse)
		{
			if (impulse == Vector3.zero) return Vector3.zero;
			Vector3 size = body.m_hasBounds ? body.m_localBounds.size : Vector3.one;
			float k = body.mass / 12f;
			Vector3 local = Quaternion.Inverse(rotation) * impulse;
			local.x /= Math.Max(k * (size.y * size.y + size.z * size.z), 1E-04f);
			local.y /= Math.Max(k * (size.x * size.x + size.z * size.z), 1E-04f);
			local.z /= Math.Max(k * (size.x * size.x + size.y * size.y), 1E-04f);
			return rotation * local;
		}

		private static Vector3 ConstrainPosition(Rigidbody body, Vector3 v)
		{
			if ((body.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			return v;
		}

		private static Vector3 ConstrainRotation(Rigidbody body, Vector3 w)
		{
			RigidbodyConstraints c = body.constraints;
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
			return w;
		}

		#endregion

		#region Contacts

		// every pair of overlapping colliders (one of them on a body, their layers not ignoring each
		// other): triggers are entered, solid ones collide (enter and exit) and are pushed apart
		private static void Contacts()
		{
			s_shapes.Clear();
			foreach (Collider c in s_colliders)
			{
				Shape s;
				if (!(c is WheelCollider) && GetShape(c, out s)) s_shapes.Add(s);
			}
			s_touching.Clear();
			for (int i = 0; i < s_shapes.Count; i++)
			{
				for (int j = i + 1; j < s_shapes.Count; j++)
				{
					Shape a = s_shapes[i], b = s_shapes[j];
					if ((object)a.body == (object)b.body) continue;
					if ((s_ignoredLayers[a.layer] & (1 << b.layer)) != 0) continue;
					if (a.min.x > b.max.x + ContactMargin || b.min.x > a.max.x + ContactMargin
						|| a.min.y > b.max.y + ContactMargin || b.min.y > a.max.y + ContactMargin
						|| a.min.z > b.max.z + ContactMargin || b.min.z > a.max.z + ContactMargin) continue;
					bool isTrigger = a.collider.isTrigger || b.collider.isTrigger;
					if (!isTrigger && (object)a.body == null && (object)b.body == null) continue;
					Vector3 normal;
					float depth;
					if (!Overlap(a, b, out normal, out depth) || (isTrigger && depth < 0f)) continue;

					long key = Key(a.collider, b.collider);
					s_touching.Add(key);
					if (!isTrigger) Resolve(a, b, normal, depth);
					if (s_contacts.ContainsKey(key)) continue;
					s_contacts[key] = new Contact { a = a.collider, b = b.collider, isTrigger = isTrigger };
					Notify(a.collider, b.collider, isTrigger, true);
				}
			}
			s_ended.Clear();
			foreach (KeyValuePair<long, Contact> pair in s_contacts)
				if (!s_touching.Contains(pair.Key)) s_ended.Add(pair.Key);
			foreach (long key in s_ended)
			{
				Contact contact = s_contacts[key];
				s_contacts.Remove(key);
				if (!contact.isTrigger && IsLive(contact.a) && IsLive(contact.b)) Notify(contact.a, contact.b, false, false);
			}

			Message[] messages = s_messages.ToArray();
			s_messages.Clear();
			foreach (Message m in messages) EngineHost.SendPhysicsMessage(m.target, m.kind, m.argument);
		}

		private static bool IsLive(Collider c)
		{
			return !c.m_destroyed && !c.m_destroying && c.m_registered;
		}

		private static long Key(Collider a, Collider b)
		{
			int i = a.GetInstanceID(), j = b.GetInstanceID();
			return i < j ? ((long)i << 32) | (uint)j : ((long)j << 32) | (uint)i;
		}

		// a's and b's messages: each side's object, and its body's object when that is another one
		private static void Notify(Collider a, Collider b, bool isTrigger, bool enter)
		{
			Queue(a, b, isTrigger, enter);
			Queue(b, a, isTrigger, enter);
		}

		private static void Queue(Collider self, Collider other, bool isTrigger, bool enter)
		{
			EngineHost.PhysicsMessage kind = isTrigger ? EngineHost.PhysicsMessage.TriggerEnter
				: enter ? EngineHost.PhysicsMessage.CollisionEnter : EngineHost.PhysicsMessage.CollisionExit;
			object argument = isTrigger ? other : new Collision { m_collider = other, m_rigidbody = other.m_body };
			s_messages.Add(new Message { target = self.gameObject, kind = kind, argument = argument });
			if ((object)self.m_body != null && (object)self.m_body.gameObject != (object)self.gameObject)
				s_messages.Add(new Message { target = self.m_body.gameObject, kind = kind, argument = argument });
		}

		// pushes the bodies apart along the normal (from b to a) by the depth, shared by their
		// inverse masses, and takes away their approaching speed
		private static void Resolve(Shape a, Shape b, Vector3 normal, float depth)
		{
			float inverseA = (object)a.body != null ? 1f / a.body.mass : 0f;
			float inverseB = (object)b.body != null ? 1f / b.body.mass : 0f;
			float inverse = inverseA + inverseB;
			if (depth > 0f)
			{
				if (inverseA > 0f) a.body.transform.position += ConstrainPosition(a.body, normal * (depth * inverseA / inverse));
				if (inverseB > 0f) b.body.transform.position -= ConstrainPosition(b.body, normal * (depth * inverseB / inverse));
			}
			Vector3 va = inverseA > 0f ? a.body.m_velocity : Vector3.zero;
			Vector3 vb = inverseB > 0f ? b.body.m_velocity : Vector3.zero;
			float approach = Vector3.Dot(va - vb, normal);
			if (approach >= 0f) return;
			float impulse = -approach / inverse;
			if (inverseA > 0f) a.body.m_velocity = ConstrainPosition(a.body, va + normal * (impulse * inverseA));
			if (inverseB > 0f) b.body.m_velocity = ConstrainPosition(b.body, vb - normal * (impulse * inverseB));
		}

		#endregion

		#region Shapes

		private static bool GetShape(Collider c, out Shape s)
		{
			s = new Shape { collider = c, body = c.m_body, layer = c.gameObject.layer };
			Transform t = c.transform;
			BoxCollider box = c as BoxCollider;
			if ((object)box != null)
			{
				Quaternion rotation = t.rotation;
				Vector3 scale = t.lossyScale;
				s.isBox = true;
				s.center = t.TransformPoint(box.center);
				s.x = rotation * Vector3.right;
				s.y = rotation * Vector3.up;
				s.z = rotation * Vector3.forward;
				s.half = new Vector3(Math.Abs(scale.x * box.size.x), Math.Abs(scale.y * box.size.y), Math.Abs(scale.z * box.size.z)) * 0.5f;
				Vector3 extent = new Vector3(
					Math.Abs(s.x.x) * s.half.x + Math.Abs(s.y.x) * s.half.y + Math.Abs(s.z.x) * s.half.z,
					Math.Abs(s.x.y) * s.half.x + Math.Abs(s.y.y) * s.half.y + Math.Abs(s.z.y) * s.half.z,
					Math.Abs(s.x.z) * s.half.x + Math.Abs(s.y.z) * s.half.y + Math.Abs(s.z.z) * s.half.z);
				s.min = s.center - extent;
				s.max = s.center + extent;
				return true;
			}
			SphereCollider sphere = c as SphereCollider;
			if ((object)sphere != null)
			{
				s.center = t.TransformPoint(sphere.center);
				s.radius = sphere.radius * c.MaxScale();
				s.min = s.center - Vector3.one * s.radius;
				s.max = s.center + Vector3.one * s.radius;
				return true;
			}
			return false;
		}

		// whether the shapes touch (within the contact margin); normal points from b to a, depth is
		// how far they overlap (below 0: how far apart)
		private static bool Overlap(Shape a, Shape b, out Vector3 normal, out float depth)
		{
			if (a.isBox && b.isBox) return BoxBox(a, b, out normal, out depth);
			if (!a.isBox && !b.isBox)
			{
				Vector3 d = a.center - b.center;
				float distance = d.magnitude;
				normal = distance > 1E-06f ? d / distance : Vector3.up;
				depth = a.radius + b.radius - distance;
				return depth > -ContactMargin;
			}
			bool touching = a.isBox ? SphereBox(b, a, out normal, out depth) : SphereBox(a, b, out normal, out depth);
			if (a.isBox) normal = -normal;
			return touching;
		}

		private static bool BoxBox(Shape a, Shape b, out Vector3 normal, out float depth)
		{
			normal = Vector3.up;
			depth = float.MaxValue;
			Vector3 d = a.center - b.center;
			for (int i = 0; i < 15; i++)
			{
				Vector3 axis;
				if (i < 3) axis = Axis(a, i);
				else if (i < 6) axis = Axis(b, i - 3);
				else
				{
					axis = Vector3.Cross(Axis(a, (i - 6) / 3), Axis(b, (i - 6) % 3));
					float length = axis.magnitude;
					if (length < 1E-04f) continue;
					axis /= length;
				}
				float distance = Vector3.Dot(d, axis);
				float overlap = Reach(a, axis) + Reach(b, axis) - Math.Abs(distance);
				if (overlap < -ContactMargin) return false;
				// edge axes win only when clearly shallower, so that resting boxes keep face normals
				if (i >= 6 && overlap * 1.05f + 1E-03f >= depth) continue;
				if (overlap < depth)
				{
					depth = overlap;
					normal = distance >= 0f ? axis : -axis;
				}
			}
			return true;
		}

		private static Vector3 Axis(Shape s, int i)
		{
			return i == 0 ? s.x : i == 1 ? s.y : s.z;
		}

		private static float Reach(Shape s, Vector3 axis)
		{
			return s.half.x * Math.Abs(Vector3.Dot(s.x, axis)) + s.half.y * Math.Abs(Vector3.Dot(s.y, axis)) + s.half.z * Math.Abs(Vector3.Dot(s.z, axis));
		}

		// normal points from the box to the sphere
		private static bool SphereBox(Shape sphere, Shape box, out Vector3 normal, out float depth)
		{
			Vector3 d = sphere.center - box.center;
			Vector3 local = new Vector3(Vector3.Dot(d, box.x), Vector3.Dot(d, box.y), Vector3.Dot(d, box.z));
			Vector3 clamped = new Vector3(
				Mathf.Clamp(local.x, -box.half.x, box.half.x),
				Mathf.Clamp(local.y, -box.half.y, box.half.y),
				Mathf.Clamp(local.z, -box.half.z, box.half.z));
			Vector3 closest = box.center + box.x * clamped.x + box.y * clamped.y + box.z * clamped.z;
			Vector3 outward = sphere.center - closest;
			float distance = outward.magnitude;
			if (distance > 1E-06f)
			{
				normal = outward / distance;
				depth = sphere.radius - distance;
				return depth > -ContactMargin;
			}
			// the centre is inside the box: out through the nearest face
			float gx = box.half.x - Math.Abs(local.x), gy = box.half.y - Math.Abs(local.y), gz = box.half.z - Math.Abs(local.z);
			if (gx <= gy && gx <= gz)
			{
				normal = box.x * Mathf.Sign(local.x);
				depth = sphere.radius + gx;
			}
			else if (gy <= gz)
			{
				normal = box.y * Mathf.Sign(local.y);
				depth = sphere.radius + gy;
			}
			else
			{
				normal = box.z * Mathf.Sign(local.z);
				depth = sphere.radius + gz;
			}
			return true;
		}

		// the distance along the ray (unit direction) to where it enters the shape; a ray that starts
		// inside does not hit it
		private static bool RayShape(Vector3 origin, Vector3 direction, Shape s, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 d = origin - s.center;
			if (!s.isBox)
			{
				float b = Vector3.Dot(d, direction);
				float c = Vector3.Dot(d, d) - s.radius * s.radius;
				if (c <= 0f) return false;
				float discriminant = b * b - c;
				if (b > 0f || discriminant < 0f) return false;
				distance = -b - (float)Math.Sqrt(discriminant);
				normal = (origin + direction * distance - s.center).normalized;
				return true;
			}
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = Axis(s, i);
				float half = i == 0 ? s.half.x : i == 1 ? s.half.y : s.half.z;
				float o = Vector3.Dot(d, axis);
				float v = Vector3.Dot(direction, axis);
				if (Math.Abs(v) < 1E-09f)
				{
					if (o < -half || o > half) return false;
					continue;
				}
				float t1 = (-half - o) / v, t2 = (half - o) / v;
				Vector3 n = -axis;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
					n = axis;
				}
				if (t1 > enter)
				{
					enter = t1;
					normal = n;
				}
				if (t2 < exit) exit = t2;
				if (enter > exit) return false;
			}
			if (enter < 0f) return false;
			distance = enter;
			return true;
		}

		// the nearest hit within maxDistance among the enabled colliders of the layers in layerMask
		// (wheel colliders aside), leaving out those of ignoredBody and, unless asked, the triggers
		internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Rigidbody ignoredBody, bool hitTriggers, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			bool found = false;
			float best = maxDistance;
			foreach (Collider c in s_colliders)
			{
				if (c is WheelCollider || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.isTrigger && !hitTriggers) continue;
				if ((object)ignoredBody != null && (object)c.m_body == (object)ignoredBody) continue;
				Shape s;
				float distance;
				Vector3 normal;
				if (!GetShape(c, out s) || !RayShape(origin, direction, s, out distance, out normal) || distance > best) continue;
				best = distance;
				found = true;
				hitInfo.m_collider = c;
				hitInfo.m_distance = distance;
				hitInfo.m_point = origin + direction * distance;
				hitInfo.m_normal = normal;
			}
			return found;
		}

		#endregion

		#region Raycast

		/// <summary>The nearest collider the ray meets within maxDistance among the layers of
		/// layerMask; triggers are hit, wheel colliders are not, nor a collider the ray starts in.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, direction, maxDistance, layerMask, null, true, out hitInfo);
		}

		#endregion
	}
}
