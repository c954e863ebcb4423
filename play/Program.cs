// The start: the host's part (scene objects, frame loop, commands from standard input).
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Builds the objects each scene holds that the code looks up, runs the frame loop and reads one
/// command a line from standard input until quit, end of input or Application.Quit.
/// </summary>
public static class Program
{
	private const string c_FirstScene = "Main";

	public static int Main(string[] args)
	{
		EngineHost.SceneBuilder = BuildScene;
		Application.LoadLevel(c_FirstScene);
		EngineHost.RunFrame();
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			if (line == "quit")
			{
				break;
			}
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(line + ": " + e.Message);
			}
		}
		// The player closes the program: the game gets OnApplicationQuit (and saves) as in Unity.
		Application.Quit();
		return 0;
	}

	private static void Run(string line)
	{
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (command)
		{
		case "frames":
			Frames(int.Parse(rest, CultureInfo.InvariantCulture));
			break;
		case "seconds":
			Frames((int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / Time.deltaTime));
			break;
		case "click":
			NGUIHost.Click(Find(rest));
			break;
		case "toggle":
			NGUIHost.Toggle(Find(rest));
			break;
		case "press":
		case "release":
			Vector2 pos = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
			string path = rest;
			if (words.Length >= 3 && IsNumber(words[words.Length - 1]) && IsNumber(words[words.Length - 2]))
			{
				pos = new Vector2(Number(words[words.Length - 2]), Number(words[words.Length - 1]));
				path = string.Join(" ", words, 0, words.Length - 2);
			}
			if (command == "press")
			{
				NGUIHost.Press(Find(path), pos);
			}
			else
			{
				NGUIHost.Release(Find(path), pos);
			}
			break;
		case "drag":
			NGUIHost.Drag(Find(string.Join(" ", words, 0, words.Length - 2)), new Vector2(Number(words[words.Length - 2]), Number(words[words.Length - 1])));
			break;
		case "slider":
			NGUIHost.Slider(Find(string.Join(" ", words, 0, words.Length - 1)), Number(words[words.Length - 1]));
			break;
		case "input":
			// input PATH TEXT: a path with spaces is written in double quotes.
			string target;
			string text;
			if (rest.StartsWith("\""))
			{
				int end = rest.IndexOf('"', 1);
				target = rest.Substring(1, end - 1);
				text = rest.Substring(end + 1).TrimStart();
			}
			else
			{
				target = words[0];
				text = rest.Substring(words[0].Length).TrimStart();
			}
			NGUIHost.Input(Find(target), text);
			break;
		case "key":
			if (rest != "escape")
			{
				throw new ArgumentException("only key escape");
			}
			EngineHost.PressKey(KeyCode.Escape);
			break;
		case "screen":
			Console.Write(NGUIHost.Screen());
			Console.WriteLine("--");
			break;
		default:
			throw new ArgumentException("unknown command");
		}
	}

	private static void Frames(int n)
	{
		for (int i = 0; i < n && !EngineHost.QuitRequested; i++)
		{
			EngineHost.RunFrame();
		}
	}

	private static GameObject Find(string path)
	{
		GameObject go = GameObject.Find(path);
		if (go == null)
		{
			throw new ArgumentException("no active object " + path);
		}
		// A touch outside the open modal message box lands on the box's cover, as on a device.
		TALDELOR.CLHSNGUIModalWindowBase modal = TALDELOR.CLHSNGUIModalWindowBase.s_CurrentModalWindow;
		if (modal != null && modal.m_WindowObject != null && modal.m_WindowObject.activeInHierarchy)
		{
			for (Transform t = go.transform; t != modal.m_WindowObject.transform; t = t.parent)
			{
				if (t == null)
				{
					throw new ArgumentException("an open message box covers " + path);
				}
			}
		}
		return go;
	}

	private static bool IsNumber(string s)
	{
		float f;
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
	}

	private static float Number(string s)
	{
		return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	// ========================================================================
	//  Scenes
	// ========================================================================

	/// <summary>
	/// Called by Application.LoadLevel with the level name ("SCENE/Ground" or the first scene).
	/// </summary>
	public static void BuildScene(string level)
	{
		string name = level.Substring(level.LastIndexOf('/') + 1);
		BuildUI();
		if (name == c_FirstScene)
		{
			GameObject game = new GameObject("Game");
			game.AddComponent<CGNGame>();
			game.AddComponent<CGNWebView>();
			game.AddComponent<GNFivePackBilling>();
		}
		else if (name == "Ground")
		{
			GameObject option = new GameObject("OptionPanel");
			option.transform.parent = GameObject.Find("UI Root").transform;
			option.AddComponent<UIPanel>();
			MonoBehaviour events = option.AddComponent<GNOptionNGUIEvent>();
			Button(option, "BackButton", events, "OnBackClick");
			Button(option, "CameraButton", events, "OnCameraClick");
			new GameObject("GoalLight").AddComponent<Light>();
			new GameObject("KickerLight").AddComponent<Light>();
			GameObject dance = new GameObject("DanceEffect");
			for (int i = 0; i < 2; i++)
			{
				GameObject effect = new GameObject("DanceEffect" + i);
				effect.transform.parent = dance.transform;
				effect.AddComponent<ParticleEmitter>();
			}
		}
		else
		{
			Console.Error.WriteLine("scene " + level + " has no objects of its own here");
		}
	}

	/// <summary>
	/// What every scene has: "UI Root" with the "UICamera", and the main camera with its "Login" animation.
	/// </summary>
	private static void BuildUI()
	{
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		GameObject uicamera = new GameObject("UICamera");
		uicamera.transform.parent = root.transform;
		Camera camera = uicamera.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		uicamera.AddComponent<UICamera>();
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		Animation animation = main.AddComponent<Animation>();
		animation.AddClip(new AnimationClip(), "Login");
	}

	private static void Button(GameObject parent, string name, MonoBehaviour receiver, string method)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.AddComponent<UIButton>().onClick.Add(new EventDelegate(receiver, method));
	}
}
