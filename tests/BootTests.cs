// Tests of the start (issue 9): the game boots from the first scene to the character screen, and a view
// missing an object the code looks up is reported by that object's name.
using System;
using System.IO;
using System.Linq;
using TALDELOR;
using UnityEngine;
using Xunit;

public class BootTests : IDisposable
{
	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "boottests-" + Guid.NewGuid().ToString("N"));

	public BootTests()
	{
		EndGame();
		EngineHost.DataDir = Path.Combine(m_Dir, "data");
	}

	public void Dispose()
	{
		EndGame();
		if (Directory.Exists(m_Dir))
		{
			Directory.Delete(m_Dir, true);
		}
	}

	/// <summary>
	/// Ends a game started in this process as on quit (it saves and stops its frameworks; a failed game
	/// skips that, so its frameworks are dropped here), then the engine's objects and statics.
	/// </summary>
	static void EndGame()
	{
		if (CGNGame.s_Singleton.m_Value != null)
		{
			Application.Quit();
			EngineHost.RunFrame();
			CGNGame.s_Singleton.Reset();
		}
		for (CLHSFrameworkBase last; (last = CLHSFrameworkBase.GetLastFramework()) != null; )
		{
			CLHSFrameworkBase.RemoveFrameworksThatAndAfter(last);
		}
		EngineHost.Reset();
		CLHSThrowCommon.s_ExceptionThrowed = false;
	}

	/// <summary>
	/// The scene objects the start (play/Program.cs) builds for the first scene and SCENE/Ground.
	/// </summary>
	static void BuildScene(string level)
	{
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		GameObject uicamera = new GameObject("UICamera");
		uicamera.transform.parent = root.transform;
		uicamera.AddComponent<Camera>().orthographic = true;
		uicamera.AddComponent<UICamera>();
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		main.AddComponent<Animation>().AddClip(new AnimationClip(), "Login");
		if (level == "Main")
		{
			GameObject game = new GameObject("Game");
			game.AddComponent<CGNGame>();
			game.AddComponent<CGNWebView>();
			game.AddComponent<GNFivePackBilling>();
			return;
		}
		GameObject option = new GameObject("OptionPanel");
		option.transform.parent = root.transform;
		option.AddComponent<UIPanel>();
		GNOptionNGUIEvent events = option.AddComponent<GNOptionNGUIEvent>();
		foreach (string name in new[] { "BackButton", "CameraButton" })
		{
			GameObject button = new GameObject(name);
			button.transform.parent = option.transform;
			button.AddComponent<UIButton>().onClick.Add(new EventDelegate(events, name == "BackButton" ? "OnBackClick" : "OnCameraClick"));
		}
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

	/// <summary>
	/// Loads the first scene and runs frames until until() holds or the game fails; at most 20 s of game time.
	/// </summary>
	static void Boot(Func<bool> until)
	{
		EngineHost.SceneBuilder = BuildScene;
		Application.LoadLevel("Main");
		for (int i = 0; i < 600 && !until(); i++)
		{
			EngineHost.RunFrame();
		}
	}

	[Fact]
	public void GameBootsThroughLogoAndLoadingToTheLoginPanel()
	{
		Boot(() => CLHSThrowCommon.s_ExceptionThrowed || GameObject.Find("LoginPanel(Clone)/TouchPanel") != null);

		Assert.False(CLHSThrowCommon.s_ExceptionThrowed, CLHSThrowCommon.s_ExceptionMessage);
		Assert.Equal("Touch to start", GameObject.Find("LoginPanel(Clone)/TouchPanel/Label").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ViewMissingAnObjectIsReportedByItsName()
	{
		string resources = Path.Combine(m_Dir, "Resources");
		foreach (string file in Directory.GetFiles(EngineHost.ResourcesDir, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(resources, Path.GetRelativePath(EngineHost.ResourcesDir, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		string view = Path.Combine(resources, "GUI", "LoginPanel.prefab");
		string[] lines = File.ReadAllLines(view);
		File.WriteAllLines(view, lines.Where(l => l.Trim() != "MessageLabel UILabel"));
		Assert.Equal(lines.Length - 1, File.ReadAllLines(view).Length);
		EngineHost.ResourcesDir = resources;

		Boot(() => CLHSThrowCommon.s_ExceptionThrowed);

		Assert.Contains("MessageLabel", CLHSThrowCommon.s_ExceptionMessage);
		Assert.Contains(EngineHost.GUITexts, t => t.Contains("CRITICAL ERROR") && t.Contains("MessageLabel"));
	}
}
