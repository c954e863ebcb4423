// Stand-in for UnityEngine's Application, Time, Screen, Input, PlayerPrefs, SystemInfo, QualitySettings, Debug and AsyncOperation (Unity engine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		LinuxPlayer = 13,
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		Korean = 23,
		Vietnamese = 39,
	}

	/// <summary>A level load in progress; done at the end of the frame that asked for it.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;

		public bool isDone { get { return m_Done; } }

		public float progress { get { return m_Done ? 1f : 0f; } }
	}

	public static class Application
	{
		public static bool runInBackground;

		/// <summary>This stand-in runs as a desktop Linux player.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static string loadedLevelName { get { return EngineHost.s_LoadedLevelName; } }

		public static string persistentDataPath { get { return EnsureDir(EngineHost.DataDir); } }

		public static string temporaryCachePath { get { return EnsureDir(Path.Combine(EngineHost.DataDir, "cache")); } }

		/// <summary>Files shipped with the program: ResourcesDir/StreamingAssets.</summary>
		public static string streamingAssetsPath { get { return Path.Combine(EngineHost.ResourcesDir, "StreamingAssets"); } }

		static string EnsureDir(string dir)
		{
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>Drops the objects not kept by DontDestroyOnLoad and builds the level, at the end of this frame.</summary>
		public static void LoadLevel(string name) { EngineHost.RequestLevel(name, null); }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			EngineHost.RequestLevel(name, op);
			return op;
		}

		/// <summary>Asks the host to end the program (EngineHost.QuitRequested).</summary>
		public static void Quit() { EngineHost.RequestQuit(); }

		/// <summary>No browser here: the URL is logged.</summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
	}

	/// <summary>Frame time: a fixed 1/30 s per frame; FixedUpdate steps by fixedDeltaTime.</summary>
	public static class Time
	{
		internal const float c_FrameTime = 1f / 30f;

		public static float deltaTime { get { return c_FrameTime; } }

		public static float fixedDeltaTime = c_FrameTime;

		public static float time { get { return (float)EngineHost.s_Time; } }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }

		public static int height { get { return 720; } }
	}

	public enum KeyCode
	{
		Escape = 27,
		Menu = 319,
	}

	/// <summary>Keys as the host sets them (EngineHost.PressKey); no mouse or touches.</summary>
	public static class Input
	{
		static HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Releasing = new HashSet<KeyCode>();

		internal static void PressKey(KeyCode key) { s_Pending.Add(key); }

		/// <summary>Keys pressed last frame go up, pending keys go down.</summary>
		internal static void BeginFrame()
		{
			s_Up.Clear();
			foreach (KeyCode k in s_Releasing)
			{
				s_Held.Remove(k);
				s_Up.Add(k);
			}
			s_Releasing.Clear();
			foreach (KeyCode k in s_Pending)
			{
				s_Held.Add(k);
				s_Releasing.Add(k);
			}
			s_Pending.Clear();
		}

		internal static void Reset()
		{
			s_Pending.Clear();
			s_Held.Clear();
			s_Up.Clear();
			s_Releasing.Clear();
		}

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
	}

	/// <summary>String settings kept in DataDir/playerprefs.txt (escaped key, tab, escaped value a line), written at each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;

		static string FilePath { get { return Path.Combine(EngineHost.DataDir, "playerprefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] parts = line.Split('\t');
							if (parts.Length == 2)
							{
								s_Values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
							}
						}
					}
				}
				return s_Values;
			}
		}

		internal static void Reset() { s_Values = null; }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> p in Values)
			{
				sb.Append(Uri.EscapeDataString(p.Key)).Append('\t').Append(Uri.EscapeDataString(p.Value)).Append('\n');
			}
			Directory.CreateDirectory(EngineHost.DataDir);
			File.WriteAllText(FilePath, sb.ToString());
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
			Save();
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}
	}

	public static class SystemInfo
	{
		/// <summary>This machine's memory in MB.</summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

		/// <summary>This device's ID: made once (a GUID's hex digits) and kept in DataDir/deviceid.txt.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(EngineHost.DataDir, "deviceid.txt");
				if (File.Exists(file))
				{
					return File.ReadAllText(file).Trim();
				}
				string id = Guid.NewGuid().ToString("N");
				Directory.CreateDirectory(EngineHost.DataDir);
				File.WriteAllText(file, id);
				return id;
			}
		}
	}

	public static class QualitySettings
	{
		static int s_Level = 2;

		public static void SetQualityLevel(int index) { s_Level = index; }

		internal static void Reset() { s_Level = 2; }
	}

	/// <summary>Log output goes to standard error.</summary>
	public static class Debug
	{
		/// <summary>This stand-in is a release player.</summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.Error.WriteLine(message); }

		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }

		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}
}
