// Stands in for the engine's player loop and asset loading: the host side of the engine (what
// the real engine does from its main loop, scene files and asset files). Only the start program
// (example/) and the tests call its public members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>
		/// Only these three physics messages exist in this stub; Unity also sends OnTriggerExit,
		/// OnTriggerStay and OnCollisionStay.
		/// </summary>
		internal enum PhysicsMessage
		{
			TriggerEnter,
			CollisionEnter,
			CollisionExit,
		}

		// every GameObject and component, in creation order (destroyed ones are dropped at the end of a frame)
		private static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		private static readonly List<Component> s_components = new List<Component>();
		private static readonly List<Renderer> s_renderers = new List<Renderer>();
		private static readonly List<Camera> s_cameras = new List<Camera>();
		private static readonly List<Animation> s_animations = new List<Animation>();
		// awoken scripts, in the order they woke
		private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static List<Component> s_pendingAwake = new List<Component>();
		private static int s_buildDepth;
		private static readonly List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
		internal static int s_pendingLevel = -1;
		private static bool s_dirty;

		/// <summary>Every line printed by Debug.*, Application.OpenURL/ExternalEval/Quit.</summary>
		public static List<string> Log = new List<string>();

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		// the unscaled duration of one frame
		private const double FrameSeconds = 0.02;

		#region Setup

		/// <summary>Forgets every object, scene, resource and input; clocks, random seed and outputs start over.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_gameObjects) go.m_destroyed = true;
			foreach (Component c in s_components) c.m_destroyed = true;
			foreach (Object o in Resources.s_assets.Values) o.m_destroyed = true;
			foreach (Coroutine co in s_coroutines) co.Stop();
			s_gameObjects.Clear();
			s_components.Clear();
			s_renderers.Clear();
			s_cameras.Clear();
			s_animations.Clear();
			s_behaviours.Clear();
			s_startQueue = new List<MonoBehaviour>();
			s_coroutines.Clear();
			s_pendingAwake = new List<Component>();
			s_buildDepth = 0;
			s_destroyQueue.Clear();
			s_scenes.Clear();
			s_pendingLevel = -1;
			s_dirty = false;
			Resources.s_assets.Clear();
			Time.Reset();
			Input.Reset();
			Application.s_loadedLevel = 0;
			Log = new List<string>();
			QuitRequested = false;
			Random.Reseed();
			AudioListener.volume = 1f;
			RenderSettings.Reset();
			Physics.Reset();
			PlayerPrefs.Forget();
		}

		/// <summary>Application.persistentDataPath (the folder is created when set).</summary>
		public static string DataPath
		{
			get { return Application.persistentDataPath; }
			set
			{
				Directory.CreateDirectory(value);
				Application.s_persistentDataPath = value;
				PlayerPrefs.Forget();
			}
		}

		/// <summary>The builder that creates the objects of scene index (run by LoadLevel).</summary>
		public static void RegisterScene(int index, Action builder)
		{
			s_scenes[index] = builder;
		}

		/// <summary>Makes asset loadable with Resources.Load(path); a GameObject becomes a prefab asset.</summary>
		public static void RegisterResource(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if ((object)go != null && !go.m_isAsset) MarkAsset(go);
			Resources.s_assets[path] = asset;
		}

		/// <summary>Runs action; the objects it creates get Awake/OnEnable after it returns, as a loaded scene's do.</summary>
		public static void Build(Action action)
		{
			BeginBuild();
			try
			{
				action();
			}
			finally
			{
				EndBuild();
			}
		}

		/// <summary>A prefab asset: it and every object then parented under it never get messages and are never found.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			MarkAsset(go);
			return go;
		}

		/// <summary>Sets a field by name as the engine's serializer does: any access level, searched up the base chain.</summary>
		public static void SetField(object target, string fieldName, object value)
		{
			FindField(target, fieldName).SetValue(target, value);
		}

		public static object GetField(object target, string fieldName)
		{
			return FindField(target, fieldName).GetValue(target);
		}

		private static FieldInfo FindField(object target, string fieldName)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(fieldName, flags);
				if (f != null) return f;
			}
			throw new MissingFieldException(target.GetType().FullName, fieldName);
		}

		#endregion

		#region Frames

		/// <summary>Loads scene index now: the same steps as Application.LoadLevel at the end of a frame.</summary>
		public static void LoadLevel(int index)
		{
			DoLoadLevel(index);
		}

		/// <summary>One frame: input, time, Start, fixed steps (FixedUpdate then physics), Update, coroutines,
		/// animations, LateUpdate, visibility, then the end of frame (destroys, level load).</summary>
		public static void Step()
		{
			// Every frame lasts the same FrameSeconds of unscaled time here, whereas in Unity a
			// frame's length is measured from the real clock and varies.
			Time.BeginFrame(FrameSeconds);
			Input.BeginFrame();
			RunStarts();

			double fixedStep = Time.FixedDeltaTime;
			while (Time.s_fixedTime + fixedStep <= Time.s_time + 1E-7)
			{
				Time.s_fixedTime += fixedStep;
				Time.s_inFixedStep = true;
				try
				{
					Call(m => m.FixedUpdate);
					Physics.Step((float)fixedStep);
				}
				finally
				{
					Time.s_inFixedStep = false;
				}
			}

			RunStarts();
			Call(m => m.Update);
			ResumeCoroutines();
			TickAnimations();
			Call(m => m.LateUpdate);
			UpdateVisibility();
			EndOfFrame();
		}

		/// <summary>Steps frames for that many unscaled seconds.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameSeconds);
			for (int i = 0; i < frames; i++) Step();
		}

		private static void RunStarts()
		{
			bool progressed = true;
			while (progressed && s_startQueue.Count > 0)
			{
				progressed = false;
				List<MonoBehaviour> queue = s_startQueue;
				s_startQueue = new List<MonoBehaviour>();
				foreach (MonoBehaviour mb in queue)
				{
					if (mb.m_destroyed || mb.m_started) continue;
					if (!mb.m_enabled || mb.m_gameObject.m_isAsset || !mb.m_gameObject.activeInHierarchy)
					{
						s_startQueue.Add(mb);
						continue;
					}
					mb.m_started = true;
					progressed = true;
					Message start = mb.m_info.Start;
					if (start == null) continue;
					object result = start.Invoke(mb, null);
					if (result is System.Collections.IEnumerator routine && !mb.m_destroyed)
						mb.StartCoroutine(routine);
				}
			}
		}

		// calls a per-frame message on every started, enabled script of an active object
		private static void Call(Func<ScriptInfo, Message> select)
		{
			// Scripts get each message in the order they woke; Unity promises no order among
			// scripts beyond its script execution order settings, and this stub has no such
			// settings.
			int count = s_behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_behaviours[i];
				Message m = select(mb.m_info);
				if (m == null || mb.m_destroyed || !mb.m_started || !mb.m_enabled) continue;
				GameObject go = mb.m_gameObject;
				if (go.m_isAsset || !go.activeInHierarchy) continue;
				m.Invoke(mb, null);
			}
		}

		private static void ResumeCoroutines()
		{
			int count = s_coroutines.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine co = s_coroutines[i];
				if (co.m_done) continue;
				MonoBehaviour owner = co.m_owner;
				if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
				{
					owner.StopCoroutine(co);
					continue;
				}
				if (co.IsReady()) co.Advance();
			}
		}

		private static void TickAnimations()
		{
			float dt = Time.deltaTime;
			int count = s_animations.Count;
			for (int i = 0; i < count; i++)
			{
				Animation a = s_animations[i];
				if (a.m_destroyed || !a.m_enabled || a.m_gameObject.m_isAsset || !a.m_gameObject.activeInHierarchy) continue;
				a.Tick(dt);
			}
		}

		// a renderer is visible while its position is in the view of an enabled camera
		private static void UpdateVisibility()
		{
			List<Camera> cameras = new List<Camera>();
			foreach (Camera c in LiveCameras()) if (c.m_enabled) cameras.Add(c);
			int count = s_renderers.Count;
			for (int i = 0; i < count; i++)
			{
				Renderer r = s_renderers[i];
				if (r.m_destroyed || r.m_gameObject.m_isAsset) continue;
				bool active = r.m_gameObject.activeInHierarchy;
				bool visible = false;
				if (r.m_enabled && active && cameras.Count > 0)
				{
					// Only the object's pivot is tested against each camera here, whereas Unity
					// decides visibility from the renderer's bounds and also counts the editor's
					// Scene view camera.
					Vector3 p = r.m_gameObject.m_transform.position;
					foreach (Camera c in cameras)
					{
						if (c.Sees(p))
						{
							visible = true;
							break;
						}
					}
				}
				if (visible == r.m_isVisible) continue;
				r.m_isVisible = visible;
				if (!active) continue;
				foreach (Component c in r.m_gameObject.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || !mb.m_awoken || mb.m_destroyed) continue;
					Message m = visible ? mb.m_info.OnBecameVisible : mb.m_info.OnBecameInvisible;
					if (m != null) m.Invoke(mb, null);
				}
			}
		}

		private static void EndOfFrame()
		{
			ProcessDestroyQueue();
			if (s_pendingLevel >= 0)
			{
				int level = s_pendingLevel;
				s_pendingLevel = -1;
				DoLoadLevel(level);
			}
			Compact();
		}

		private static void ProcessDestroyQueue()
		{
			while (true)
			{
				List<Object> due = null;
				for (int i = 0; i < s_destroyQueue.Count; i++)
				{
					if (s_destroyQueue[i].Value <= Time.s_time + 1E-06)
					{
						if (due == null) due = new List<Object>();
						due.Add(s_destroyQueue[i].Key);
						s_destroyQueue.RemoveAt(i);
						i--;
					}
				}
				if (due == null) return;
				foreach (Object o in due) DestroyNow(o);
			}
		}

		private static void DoLoadLevel(int index)
		{
			Action builder;
			if (!s_scenes.TryGetValue(index, out builder))
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been registered");
				return;
			}
			foreach (GameObject root in new List<GameObject>(SceneRoots))
				if (!root.m_dontDestroyOnLoad) DestroyNow(root);
			Build(builder);
			// During the builder and the Awake and OnEnable calls it triggers,
			// Application.loadedLevel still gives the previous index in this stub, whereas in
			// Unity the new scene's scripts already see their own index.
			Application.s_loadedLevel = index;
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_destroyed || !mb.m_enabled || mb.m_gameObject.m_isAsset || !mb.m_gameObject.activeInHierarchy) continue;
				Message m = mb.m_info.OnLevelWasLoaded;
				if (m != null) m.Invoke(mb, index);
			}
			Compact();
		}

		private static void Compact()
		{
			s_coroutines.RemoveAll(co => co.m_done);
			if (!s_dirty) return;
			s_dirty = false;
			s_gameObjects.RemoveAll(o => o.m_destroyed);
			s_components.RemoveAll(o => o.m_destroyed);
			s_renderers.RemoveAll(o => o.m_destroyed);
			s_cameras.RemoveAll(o => o.m_destroyed);
			s_animations.RemoveAll(o => o.m_destroyed);
			s_behaviours.RemoveAll(o => o.m_destroyed);
			s_startQueue.RemoveAll(o => o.m_destroyed);
		}

		#endregion

		#region Input and output

		/// <summary>Puts finger fingerId down at (or moves it to) a screen position: Began next frame, then Moved/Stationary.</summary>
		public static void SetTouch(int fingerId, Vector2 screenPosition) { Input.SetTouch(fingerId, screenPosition); }

		/// <summary>Lifts the finger: Ended next frame, then gone.</summary>
		public static void ReleaseTouch(int fingerId) { Input.ReleaseTouch(fingerId); }

		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void SetAcceleration(Vector3 acceleration) { Input.SetAcceleration(acceleration); }

		/// <summary>The live root objects of the scene (kept ones included), in creation order.</summary>
		public static IEnumerable<GameObject> SceneRoots
		{
			get
			{
				foreach (GameObject go in s_gameObjects.ToArray())
					if (!go.m_destroyed && !go.m_isAsset && (object)go.m_transform.m_parent == null) yield return go;
			}
		}

		internal static void Output(string line)
		{
			Console.WriteLine(line);
			Log.Add(line);
		}

		#endregion

		#region Objects (called by the engine types)

		internal static void RegisterGameObject(GameObject go)
		{
			s_gameObjects.Add(go);
			s_components.Add(go.m_transform);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in s_gameObjects)
				if (!go.m_destroyed && !go.m_isAsset) yield return go;
		}

		internal static IEnumerable<Camera> LiveCameras()
		{
			foreach (Camera c in s_cameras)
				if (!c.m_destroyed && !c.m_gameObject.m_isAsset && c.m_gameObject.activeInHierarchy) yield return c;
		}

		internal static void CollectSceneObjects(Type type, List<Object> result, bool firstOnly)
		{
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				foreach (GameObject go in s_gameObjects)
				{
					if (go.m_destroyed || go.m_isAsset || !go.activeInHierarchy) continue;
					result.Add(go);
					if (firstOnly) return;
				}
			}
			if (type == typeof(GameObject)) return;
			foreach (Component c in s_components)
			{
				if (c.m_destroyed || !type.IsInstanceOfType(c) || c.m_gameObject.m_isAsset || !c.m_gameObject.activeInHierarchy) continue;
				result.Add(c);
				if (firstOnly) return;
			}
		}

		internal static void MarkAsset(GameObject go)
		{
			go.m_isAsset = true;
			foreach (Component c in go.m_components) Disable(c);
			foreach (Transform child in go.m_transform.m_children) MarkAsset(child.m_gameObject);
		}

		internal static void BeginBuild()
		{
			s_buildDepth++;
		}

		internal static void EndBuild()
		{
			if (--s_buildDepth > 0) return;
			s_buildDepth = 0;
			while (s_pendingAwake.Count > 0)
			{
				List<Component> pending = s_pendingAwake;
				s_pendingAwake = new List<Component>();
				foreach (Component c in pending) c.m_pendingAwake = false;
				foreach (Component c in pending)
				{
					if (c.m_destroyed || c.m_destroying || c.m_gameObject.m_isAsset || !c.m_gameObject.activeInHierarchy) continue;
					AwakeAndEnable(c);
				}
			}
		}

		internal static void AttachComponent(GameObject go, Component c)
		{
			c.m_gameObject = go;
			go.m_components.Add(c);
			s_components.Add(c);
			if (c is Renderer r) s_renderers.Add(r);
			else if (c is Camera cam) s_cameras.Add(cam);
			else if (c is Animation a) s_animations.Add(a);
			if (go.m_isAsset) return;
			if (s_buildDepth > 0)
			{
				c.m_pendingAwake = true;
				s_pendingAwake.Add(c);
			}
			else if (go.activeInHierarchy)
			{
				AwakeAndEnable(c);
			}
		}

		// Awake once (scripts), then OnEnable if enabled
		private static void AwakeAndEnable(Component c)
		{
			if (c is Transform) return;
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null)
				{
					s_behaviours.Add(mb);
					s_startQueue.Add(mb);
					if (mb.m_info.Awake != null) mb.m_info.Awake.Invoke(mb, null);
				}
			}
			if (c.m_destroyed || c.m_destroying || !c.m_gameObject.activeInHierarchy) return;
			Enable(c);
		}

		private static void Enable(Component c)
		{
			if (c.m_enabledSent || !c.EngineEnabled) return;
			c.m_enabledSent = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				if (mb.m_info.OnEnable != null) mb.m_info.OnEnable.Invoke(mb, null);
			}
			else c.OnEngineEnable();
		}

		private static void Disable(Component c)
		{
			if (!c.m_enabledSent) return;
			c.m_enabledSent = false;
			c.OnEngineDisable();
		}

		internal static void OnBehaviourEnabledChanged(Behaviour b)
		{
			if (b.m_destroyed || !b.m_awoken || b.m_gameObject.m_isAsset) return;
			if (b.m_enabled)
			{
				if (b.m_gameObject.activeInHierarchy) Enable(b);
			}
			else Disable(b);
		}

		/// <summary>go's activeInHierarchy changed: Awake/OnEnable or disable down its active subtree.</summary>
		internal static void OnActiveChanged(GameObject go, bool active)
		{
			if (go.m_isAsset) return;
			if (active) ActivateTree(go);
			else DeactivateTree(go);
		}

		private static void ActivateTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (!go.activeInHierarchy || go.m_destroyed) return;
				if (c.m_destroyed || c.m_pendingAwake) continue;
				AwakeAndEnable(c);
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
				if (child.m_gameObject.m_activeSelf && !child.m_destroyed) ActivateTree(child.m_gameObject);
		}

		private static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				Disable(c);
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
				if (child.m_gameObject.m_activeSelf) DeactivateTree(child.m_gameObject);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, double>(obj, delay > 0f ? Time.s_time + delay : double.NegativeInfinity));
		}

		/// <summary>Destroys now: disables, then OnDestroy for the scripts, then the object counts as null.</summary>
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_destroyed || obj.m_destroying) return;
			GameObject owner = obj is Component comp ? comp.m_gameObject : obj as GameObject;
			if ((object)owner != null && owner.m_isAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			s_dirty = true;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.m_destroyed = true;
		}

		private static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			CollectTree(go, all);
			foreach (GameObject g in all)
			{
				g.m_destroying = true;
				foreach (Component c in g.m_components) c.m_destroying = true;
			}
			foreach (GameObject g in all)
				foreach (Component c in g.m_components.ToArray()) Disable(c);
			foreach (GameObject g in all)
				foreach (Component c in g.m_components.ToArray()) SendOnDestroy(c);
			Transform parent = go.m_transform.m_parent;
			if ((object)parent != null) parent.m_children.Remove(go.m_transform);
			foreach (GameObject g in all)
			{
				g.m_destroyed = true;
				foreach (Component c in g.m_components)
				{
					c.m_destroyed = true;
					if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				}
			}
		}

		private static void CollectTree(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.m_transform.m_children) CollectTree(child.m_gameObject, all);
		}

		private static void DestroyComponent(Component c)
		{
			c.m_destroying = true;
			Disable(c);
			SendOnDestroy(c);
			c.m_gameObject.m_components.Remove(c);
			c.m_destroyed = true;
			if (c is MonoBehaviour script) script.StopAllCoroutines();
		}

		private static void SendOnDestroy(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && mb.m_awoken && mb.m_info.OnDestroy != null) mb.m_info.OnDestroy.Invoke(mb, null);
		}

		/// <summary>Sends a trigger/collision message to the scripts of an active object (the physics step's dispatch).</summary>
		internal static void SendPhysicsMessage(GameObject go, PhysicsMessage kind, object argument)
		{
			if ((object)go == null || go.m_destroyed || go.m_isAsset || !go.activeInHierarchy) return;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || !mb.m_awoken || mb.m_destroyed) continue;
				Message m;
				switch (kind)
				{
					case PhysicsMessage.TriggerEnter: m = mb.m_info.OnTriggerEnter; break;
					case PhysicsMessage.CollisionEnter: m = mb.m_info.OnCollisionEnter; break;
					default: m = mb.m_info.OnCollisionExit; break;
				}
				if (m != null) m.Invoke(mb, argument);
			}
		}

		#endregion
	}
}
