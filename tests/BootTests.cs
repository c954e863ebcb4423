// Tests of the start: the game boots from the first scene to the character screen, and a view
// missing an object the code looks up is reported by that object's name.
using System;
using System.IO;
using System.Linq;
using TALDELOR;
using UnityEngine;
using Xunit;

public class BootTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own temporary directory,
	/// which Dispose deletes.
	/// </summary>
	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "boottests-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		GameBoot.End();
		if (Directory.Exists(m_Dir))
		{
			Directory.Delete(m_Dir, true);
		}
	}

	[Fact]
	public void GameBootsThroughLogoAndLoadingToTheLoginPanel()
	{
		GameBoot.ToLogin(Path.Combine(m_Dir, "data"));

		Assert.Equal("Touch to start", GameObject.Find("LoginPanel(Clone)/TouchPanel/Label").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ViewMissingAnObjectIsReportedByItsName()
	{
		GameBoot.End();
		string resources = Path.Combine(m_Dir, "Resources");
		// Copies the whole resource tree so the view below can be edited without touching the
		// shared files.
		foreach (string file in Directory.GetFiles(EngineHost.ResourcesDir, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(resources, Path.GetRelativePath(EngineHost.ResourcesDir, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		string view = Path.Combine(resources, "GUI", "LoginPanel.prefab");
		// Drops the line for the MessageLabel object from the login view, so the code's lookup of
		// that object fails.
		File.WriteAllLines(view, File.ReadAllLines(view).Where(l => l.Trim() != "MessageLabel UILabel"));
		EngineHost.ResourcesDir = resources;
		EngineHost.DataDir = Path.Combine(m_Dir, "data");
		EngineHost.SceneBuilder = Program.BuildScene;

		Application.LoadLevel("Main");
		// Runs at most 600 frames and stops as soon as the exception flag is set.
		for (int i = 0; i < 600 && !CLHSThrowCommon.s_ExceptionThrowed; i++)
		{
			EngineHost.RunFrame();
		}

		Assert.Contains("MessageLabel", CLHSThrowCommon.s_ExceptionMessage);
		// The error must also be shown on screen and name the missing object.
		Assert.Contains(EngineHost.GUITexts, t => t.Contains("CRITICAL ERROR") && t.Contains("MessageLabel"));
	}
}
