// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): views (.prefab, built by ViewFormat), texts (.txt) and blank art from ResourcesDir.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];

		/// <summary>The file as UTF-8 (without a byte order mark).</summary>
		public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }
	}

	/// <summary>
	/// Load(path): a GameObject from ResourcesDir/path.prefab (the view format, built as an asset: not in
	/// the scene), a TextAsset from ResourcesDir/path.txt, and for any other type (textures, sounds,
	/// materials, fonts, clips...) a blank object of that type named after the path. Loads are cached.
	/// </summary>
	public static class Resources
	{
		static Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		internal static void Reset() { s_Cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				return null;
			}
			string key = systemTypeInstance.FullName + "|" + path;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && cached != null)
			{
				return cached;
			}
			Object result = LoadFresh(path, systemTypeInstance);
			if (result != null)
			{
				s_Cache[key] = result;
			}
			return result;
		}

		static Object LoadFresh(string path, Type type)
		{
			string baseName = Path.Combine(EngineHost.ResourcesDir, path.Replace('\\', '/'));
			bool untyped = type == typeof(Object);
			if (untyped || type == typeof(GameObject))
			{
				if (File.Exists(baseName + ".prefab"))
				{
					string text = File.ReadAllText(baseName + ".prefab");
					bool building = EngineHost.s_BuildingAsset;
					EngineHost.s_BuildingAsset = true;
					try
					{
						GameObject go = ViewFormat.Build(text);
						go.name = Path.GetFileName(path);
						return go;
					}
					finally
					{
						EngineHost.s_BuildingAsset = building;
					}
				}
				if (!untyped)
				{
					return null;
				}
			}
			if (untyped || type == typeof(TextAsset))
			{
				if (File.Exists(baseName + ".txt"))
				{
					TextAsset asset = new TextAsset();
					asset.m_Bytes = File.ReadAllBytes(baseName + ".txt");
					asset.name = Path.GetFileName(path);
					return asset;
				}
				if (!untyped)
				{
					return null;
				}
				// untyped art is most often a texture
				type = typeof(Texture2D);
			}
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || typeof(Component).IsAssignableFrom(type))
			{
				return null;
			}
			Object blank = (Object)Activator.CreateInstance(type, true);
			blank.name = Path.GetFileName(path);
			return blank;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_Done = true;
			return op;
		}
	}
}
