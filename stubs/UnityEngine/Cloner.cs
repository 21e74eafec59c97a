// Stands in for the engine's Object.Instantiate: clones a GameObject hierarchy as the engine's
// serializer would (serialized fields copied, arrays/lists/[Serializable] classes deep-copied,
// references into the cloned hierarchy pointed at the clones).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

// the engine's serializer rules are the [Serializable]/[NonSerialized] markers
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	internal static class Cloner
	{
		private static readonly Assembly s_engine = typeof(Object).Assembly;
		private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject can be cloned in this stub, since any other Object fails this
			// cast; Unity also instantiates a component, copying its whole GameObject and
			// returning the copied component, and other assets.
			GameObject source = (GameObject)original;

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			EngineHost.BeginBuild();
			try
			{
				GameObject root = CloneTree(source, null, map, pairs);
				root.m_name = source.m_name + "(Clone)";
				Transform rt = root.m_transform;
				rt.m_localPosition = placed ? position : source.m_transform.position;
				rt.m_localRotation = placed ? rotation : source.m_transform.rotation;
				foreach (KeyValuePair<Component, Component> pair in pairs)
					CopyFields(pair.Key, pair.Value, map);
			}
			finally
			{
				EngineHost.EndBuild();
			}
			return (Object)map[original];
		}

		private static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.m_name);
			go.m_tag = src.m_tag;
			go.m_layer = src.m_layer;
			go.m_activeSelf = src.m_activeSelf;
			map[src] = go;
			map[src.m_transform] = go.m_transform;
			Transform t = go.m_transform, st = src.m_transform;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			if ((object)parent != null)
			{
				t.m_parent = parent.m_transform;
				parent.m_transform.m_children.Add(t);
			}
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
				EngineHost.AttachComponent(go, copy);
			}
			foreach (Transform child in st.m_children)
				if (!child.m_destroyed) CloneTree(child.m_gameObject, go, map, pairs);
			return go;
		}

		/// <summary>Copies the serialized fields of src (up to Component) onto dst.</summary>
		private static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CloneValue(f.GetValue(src), map));
		}

		private static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (s_fields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == s_engine;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					if (engine)
					{
						list.Add(f);
						continue;
					}
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (IsSerializable(f.FieldType)) list.Add(f);
				}
			}
			fields = list.ToArray();
			s_fields[type] = fields;
			return fields;
		}

		/// <summary>Whether the engine's serializer keeps a field of this type.</summary>
		private static bool IsSerializable(Type type)
		{
			if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(type.GetGenericArguments()[0]);
			return IsSerializableElement(type);
		}

		private static bool IsSerializableElement(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(type)) return true;
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))) return false;
			if (type.IsValueType) return type.Assembly == s_engine || (type.Attributes & TypeAttributes.Serializable) != 0;
			return type.IsClass && !type.IsAbstract && (type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(type);
		}

		private static object CloneValue(object value, Dictionary<object, object> map)
		{
			// A null array, list or [Serializable] class field stays null in the clone here,
			// whereas Unity's serializer gives the clone an empty array or list or a new default
			// instance.
			if (value == null) return null;
			Object obj = value as Object;
			if ((object)obj != null)
			{
				object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type type = value.GetType();
			if (type.IsValueType || type == typeof(string)) return value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(CloneValue(item, map));
				return list;
			}
			if ((type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(type))
			{
				object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
