// Stands in for the engine's script attributes: SerializeField, ContextMenu, Range.
using System;

namespace UnityEngine
{
	/// <summary>A private field the engine serializes (set by the scene/prefab data, copied by Instantiate).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	/// <summary>An editor menu entry for a method; the game ignores it.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string name) { }
	}

	/// <summary>The editor's slider range for a field; the game ignores it.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}
}
