// Stands in for the engine's rendering types: Renderer, MeshRenderer, Material, Shader, Texture,
// Texture2D, TextureFormat, TextAsset, GUIText, RenderSettings and FogMode. Nothing is drawn; they
// hold what would be shown (enabled state, colours, textures, text) for the host and tests to read.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal bool m_enabled = true;
		internal Material[] m_sharedMaterials = new Material[0];
		[NonSerialized] internal bool m_materialsInstanced;
		[NonSerialized] internal bool m_isVisible;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		internal override bool EngineEnabled { get { return m_enabled; } }

		/// <summary>Whether an enabled camera sees it (updated once a frame).</summary>
		public bool isVisible { get { return m_isVisible; } }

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

		/// <summary>This renderer's own copy of its first material (made on first use, as the engine does).</summary>
		public Material material
		{
			get { InstanceMaterials(); return sharedMaterial; }
			set { sharedMaterial = value; m_materialsInstanced = true; }
		}

		public Material[] materials
		{
			get { InstanceMaterials(); return sharedMaterials; }
			set { sharedMaterials = value; m_materialsInstanced = true; }
		}

		private void InstanceMaterials()
		{
			if (m_materialsInstanced) return;
			m_materialsInstanced = true;
			if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[] { new Material((Shader)null) };
			Material[] copy = new Material[m_sharedMaterials.Length];
			for (int i = 0; i < copy.Length; i++)
			{
				Material m = m_sharedMaterials[i];
				if ((object)m == null) continue;
				copy[i] = new Material(m);
				copy[i].name = m.name + " (Instance)";
			}
			m_sharedMaterials = copy;
		}

		/// <summary>A unit box scaled and placed by the transform (axis aligned, world space).</summary>
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Bounds b = new Bounds(t.TransformPoint(new Vector3(-0.5f, -0.5f, -0.5f)), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? 0.5f : -0.5f, (i & 2) != 0 ? 0.5f : -0.5f, (i & 4) != 0 ? 0.5f : -0.5f)));
				return b;
			}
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
			if (name == null) return null;
			lock (s_shaders)
			{
				Shader s;
				if (!s_shaders.TryGetValue(name, out s) || s.m_destroyed)
				{
					s = new Shader(name);
					s_shaders[name] = s;
				}
				return s;
			}
		}
	}

	public class Material : Object
	{
		private Shader m_shader;
		private Color m_color = Color.white;
		private Texture m_mainTexture;
		private Vector2 m_mainTextureOffset = Vector2.zero;
		private Vector2 m_mainTextureScale = Vector2.one;

		public Material(Shader shader) { m_shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			m_shader = source.m_shader;
			m_color = source.m_color;
			m_mainTexture = source.m_mainTexture;
			m_mainTextureOffset = source.m_mainTextureOffset;
			m_mainTextureScale = source.m_mainTextureScale;
		}

		public Shader shader { get { return m_shader; } set { m_shader = value; } }
		public Color color { get { return m_color; } set { m_color = value; } }
		public Texture mainTexture { get { return m_mainTexture; } set { m_mainTexture = value; } }
		public Vector2 mainTextureOffset { get { return m_mainTextureOffset; } set { m_mainTextureOffset = value; } }
		public Vector2 mainTextureScale { get { return m_mainTextureScale; } set { m_mainTextureScale = value; } }
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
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
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
		}

		/// <summary>Takes the size from PNG or JPEG data; false for any other data.</summary>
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
			// JPEG: walk the segments to a start-of-frame marker
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 3 < d.Length)
				{
					if (d[i] != 0xFF) return false;
					byte marker = d[i + 1];
					if (marker == 0xFF) { i++; continue; }
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
					int len = (d[i + 2] << 8) | d[i + 3];
					bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
					if (sof)
					{
						if (i + 8 >= d.Length) return false;
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return width > 0 && height > 0;
					}
					if (marker == 0xD9 || len < 2) return false;
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class TextAsset : Object
	{
		private readonly string m_text;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_text = text ?? ""; }

		public string text { get { return m_text; } }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_text); } }
		public override string ToString() { return m_text; }
	}

	public sealed class GUIText : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
		private Material m_material;

		/// <summary>The font material (a white placeholder until one is set).</summary>
		public Material material
		{
			get
			{
				if ((object)m_material == null) m_material = new Material((Shader)null) { name = "Font Material" };
				return m_material;
			}
			set { m_material = value; }
		}
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3,
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color fogColor = Color.gray;
		public static float fogDensity = 0.01f;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;

		internal static void Reset()
		{
			fog = false;
			fogMode = FogMode.ExponentialSquared;
			fogColor = Color.gray;
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
		}
	}
}
