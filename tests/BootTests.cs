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
		GameBoot.End();
		EngineHost.DataDir = Path.Combine(m_Dir, "data");
	}

	public void Dispose()
	{
		GameBoot.End();
		if (Directory.Exists(m_Dir))
		{
			Directory.Delete(m_Dir, true);
		}
	}

	/// <summary>
	/// Loads the first scene and runs frames until until() holds or the game fails; at most 20 s of game time.
	/// </summary>
	static void Boot(Func<bool> until)
	{
		EngineHost.SceneBuilder = Program.BuildScene;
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
