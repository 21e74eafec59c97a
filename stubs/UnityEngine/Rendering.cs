// Stands in for the engine's rendering types: Renderer, MeshRenderer, Material, Shader, Texture,
// Texture2D, TextureFormat, TextAsset, GUIText, RenderSettings and FogMode. Nothing is drawn; they
// hold what would be shown (enabled state, colours, textures, text) for the host and tests to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal bool m_enabled = true;
		internal Material[] m_sharedMaterials = new Material[0];
		[NonSerialized] internal bool m_isVisible;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		internal override bool EngineEnabled { get { return m_enabled; } }

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set
			{
				if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[1];
				else m_sharedMaterials = (Material[])m_sharedMaterials.Clone();
				m_sharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_sharedMaterials.Clone(); }
			set { m_sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		internal Shader(string name) { this.name = name; }

		/// <summary>The built-in shader of that name (every name is taken as present).</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_shaders.TryGetValue(name, out s))
			{
				s = new Shader(name);
				s_shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		private Color m_color = Color.white;
		private Texture m_mainTexture;
		private Vector2 m_mainTextureOffset = Vector2.zero;

		public Material(Shader shader) { }

		public Color color { get { return m_color; } set { m_color = value; } }
		public Texture mainTexture { get { return m_mainTexture; } set { m_mainTexture = value; } }
		public Vector2 mainTextureOffset { get { return m_mainTextureOffset; } set { m_mainTextureOffset = value; } }
	}

	public enum TextureFormat
	{
		RGB24 = 3,
	}

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>Takes the size from PNG data; false for any other data.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ReadImageSize(data, out w, out h)) return false;
			m_width = w;
			m_height = h;
			return true;
		}

		private static bool ReadImageSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null) return false;
			// PNG: signature, then the IHDR chunk with big-endian width and height
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47 && d[4] == 0x0D && d[5] == 0x0A && d[6] == 0x1A && d[7] == 0x0A
				&& d[12] == (byte)'I' && d[13] == (byte)'H' && d[14] == (byte)'D' && d[15] == (byte)'R')
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return width > 0 && height > 0;
			}
			return false;
		}
	}

	public class TextAsset : Object
	{
		private readonly string m_text;

		public TextAsset(string text) { m_text = text ?? ""; }

		public string text { get { return m_text; } }
	}

	public sealed class GUIText : Behaviour
	{
		public string text = "";
		private Material m_material;

		/// <summary>The font material (a white placeholder until one is set).</summary>
		public Material material
		{
			get
			{
				if ((object)m_material == null) m_material = new Material((Shader)null) { name = "Font Material" };
				return m_material;
			}
		}
	}

	public enum FogMode
	{
		Linear = 1,
		ExponentialSquared = 3,
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;

		internal static void Reset()
		{
			fog = false;
			fogMode = FogMode.ExponentialSquared;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
		}
	}
}
