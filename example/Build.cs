using System.Runtime.CompilerServices;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// Short forms for building the objects that the engine would load from the scene and prefab
  /// files.
  /// </summary>
  public static class Build
  {
    /// <summary>
    /// A new object, under the parent when one is given.
    /// </summary>
    public static GameObject Object(string name, Transform parent = null)
    {
      GameObject go = new GameObject(name);
      if (parent != null)
      {
        go.transform.parent = parent;
      }
      return go;
    }

    /// <summary>
    /// Adds the component, then sets its serialized fields by name, pairwise.
    /// </summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
      T component = go.AddComponent<T>();
      Set(component, fields);
      return component;
    }

    /// <summary>
    /// Sets serialized fields by name, pairwise: name, value, name, value...
    /// </summary>
    public static void Set(object target, params object[] fields)
    {
      for (int i = 0; i < fields.Length; i += 2)
      {
        EngineHost.SetField(target, (string)fields[i], fields[i + 1]);
      }
    }

    /// <summary>
    /// A new button, under the parent.
    /// </summary>
    public static UIButton Button(string name, Transform parent)
    {
      return Add<UIButton>(Object(name, parent));
    }

    /// <summary>
    /// A blank clip of that length.
    /// </summary>
    public static AudioClip Clip(string name, float seconds)
    {
      return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    /// <summary>
    /// A serialized class as the engine's serializer makes it: no constructor, fields set by name.
    /// </summary>
    public static T Data<T>(params object[] fields) where T : class
    {
      T data = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
      Set(data, fields);
      return data;
    }
  }
}
