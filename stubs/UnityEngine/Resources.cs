// Stands in for the engine's UnityEngine.Resources: the assets the host registered under a path
// (EngineHost.RegisterResource), as the engine's Resources folders would hold them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path)
		{
			Object asset;
			return s_assets.TryGetValue(path, out asset) ? asset : null;
		}

		/// <summary>The asset at path if it is of systemTypeInstance.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = Load(path);
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}
	}
}
