// Stands in for the engine's script message dispatch: finds a script's Awake, Start, Update...
// by name (the most derived declaration, any access level) once per type, and calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>One engine message a script type implements.</summary>
	internal sealed class Message
	{
		private readonly MethodInvoker m_invoker;
		private readonly bool m_takesArgument;

		internal Message(MethodInfo method)
		{
			m_invoker = MethodInvoker.Create(method);
			m_takesArgument = method.GetParameters().Length == 1;
		}

		/// <summary>Calls the message; an exception is logged as the engine does, and the frame goes on.</summary>
		internal object Invoke(object target, object argument)
		{
			try
			{
				return m_takesArgument ? m_invoker.Invoke(target, argument) : m_invoker.Invoke(target);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}
	}

	/// <summary>The messages of one script type, looked up once.</summary>
	internal sealed class ScriptInfo
	{
		private static readonly Dictionary<Type, ScriptInfo> s_cache = new Dictionary<Type, ScriptInfo>();

		internal readonly Message Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDestroy;
		internal readonly Message OnLevelWasLoaded, OnTriggerEnter, OnCollisionEnter, OnCollisionExit;
		internal readonly Message OnBecameVisible, OnBecameInvisible;

		private ScriptInfo(Type type)
		{
			Awake = Find(type, "Awake", null);
			OnEnable = Find(type, "OnEnable", null);
			Start = Find(type, "Start", null);
			Update = Find(type, "Update", null);
			LateUpdate = Find(type, "LateUpdate", null);
			FixedUpdate = Find(type, "FixedUpdate", null);
			OnDestroy = Find(type, "OnDestroy", null);
			OnLevelWasLoaded = Find(type, "OnLevelWasLoaded", typeof(int));
			OnTriggerEnter = Find(type, "OnTriggerEnter", typeof(Collider));
			OnCollisionEnter = Find(type, "OnCollisionEnter", typeof(Collision));
			OnCollisionExit = Find(type, "OnCollisionExit", typeof(Collision));
			OnBecameVisible = Find(type, "OnBecameVisible", null);
			OnBecameInvisible = Find(type, "OnBecameInvisible", null);
		}

		internal static ScriptInfo Get(Type type)
		{
			ScriptInfo info;
			if (!s_cache.TryGetValue(type, out info))
			{
				info = new ScriptInfo(type);
				s_cache[type] = info;
			}
			return info;
		}

		/// <summary>The named method declared lowest in the type chain (above MonoBehaviour), taking
		/// nothing or the given argument.</summary>
		private static Message Find(Type type, string name, Type argument)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo withArg = null, without = null;
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) without = m;
					else if (ps.Length == 1 && argument != null && ps[0].ParameterType.IsAssignableFrom(argument)) withArg = m;
				}
				MethodInfo found = withArg ?? without;
				if (found != null) return new Message(found);
			}
			return null;
		}
	}
}
