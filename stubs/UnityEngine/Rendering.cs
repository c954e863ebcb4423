// Stand-in for UnityEngine's rendering types (Unity engine): Texture/Texture2D, Material, Shader, Renderers, Camera and Light. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public int width { get { return m_Width; } }

		public int height { get { return m_Height; } }
	}

	/// <summary>A texture holding its pixels in memory (blank when loaded as art).</summary>
	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		internal Texture2D() : this(64, 64)
		{
		}

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height)
				{
					m_Pixels = new Color[m_Width * m_Height];
				}
				return m_Pixels;
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
			{
				Pixels[y * m_Width + x] = color;
			}
		}

		/// <summary>
		/// Does nothing in this stub; Unity's Apply uploads the pixels set so far to the GPU.
		/// </summary>
		public void Apply() { }

		/// <summary>Takes the size from a PNG header; the pixels stay blank.</summary>
		internal void LoadImage(byte[] data)
		{
			// Unity's LoadImage decodes the whole PNG or JPG into the pixels and returns whether
			// it worked; this one returns nothing and reads only the width and height from the
			// header.
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
			{
				m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				m_Pixels = null;
			}
		}
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		/// <summary>The shader of that name (made on first request).</summary>
		public static Shader Find(string name)
		{
			Shader s;
			// Any name gets a shader here, made and cached on first request, while Unity's
			// Shader.Find returns null for a shader it cannot find.
			if (!s_Shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Shader shader;
		public int renderQueue = 2000;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			m_Properties = new Dictionary<string, object>(source.m_Properties);
		}

		internal Material() : this(Shader.Find("Diffuse"))
		{
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		Color GetColor(string propertyName) { object v; return m_Properties.TryGetValue(propertyName, out v) ? (Color)v : Color.white; }

		void SetColor(string propertyName, Color color) { m_Properties[propertyName] = color; }

		Texture GetTexture(string propertyName) { object v; return m_Properties.TryGetValue(propertyName, out v) ? (Texture)v : null; }

		void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }
	}

	/// <summary>
	/// Holds materials; reading material gives this renderer its own copy of the shared one (as Unity does).
	/// </summary>
	public class Renderer : Component
	{
		Material[] m_SharedMaterials = new Material[] { new Material() };
		[NonSerialized]
		bool m_Instanced;

		public bool enabled = true;

		Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
		}

		public Material material
		{
			get
			{
				InstantiateMaterials();
				return sharedMaterial;
			}
		}

		void InstantiateMaterials()
		{
			if (m_Instanced)
			{
				return;
			}
			m_Instanced = true;
			for (int i = 0; i < m_SharedMaterials.Length; i++)
			{
				if (m_SharedMaterials[i] != null)
				{
					Material copy = new Material(m_SharedMaterials[i]);
					copy.name = m_SharedMaterials[i].name + " (Instance)";
					m_SharedMaterials[i] = copy;
				}
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	/// <summary>A camera's projection between world, viewport and screen points (full screen, looking along +z).</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;
		public bool orthographic;
		public float nearClipPlane = 0.3f;
		public float depth;

		float aspect { get { return (float)Screen.width / Screen.height; } }

		int pixelWidth { get { return Screen.width; } }

		int pixelHeight { get { return Screen.height; } }

		float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeightAt(local.z);
			if (h == 0f)
			{
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}

		Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeightAt(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z); }
	}

	public class Light : Behaviour
	{
	}
}
