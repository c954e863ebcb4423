// Tests of the TALDELOR UI layer over NGUI: finding view objects, message boxes, list views, string-table labels.
using System;
using System.Collections.Generic;
using System.IO;
using TALDELOR;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test resets the engine host and the modal window, then loads a four-key string table, and
/// Dispose puts back the string manager that was there before.
/// </summary>
public class UILayerTests : IDisposable
{
	/// <summary>
	/// This is the smallest possible list entry: one GameObject that the list view positions.
	/// </summary>
	class CRow : CLHSNGUIListContentBase
	{
		GameObject m_Object = new GameObject("Row");

		public override GameObject GetContentGameObject()
		{
			return m_Object;
		}
	}

	/// <summary>
	/// Field initializers run before the constructor body, so this keeps the manager from before
	/// CreateManager.
	/// </summary>
	readonly CLHSOutStringManager m_OldStrings = CLHSOutStringManager.s_Singleton;

	public UILayerTests()
	{
		EngineHost.Reset();
		CLHSNGUIModalWindowBase.s_CurrentModalWindow = null;
		string dir = Path.Combine(Path.GetTempPath(), "uilayertests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "uitest"));
		File.WriteAllText(Path.Combine(dir, "uitest", "OutString.txt"), "title=The Final Duel\nyes=Accept\nno=Refuse\nconnectfailed=No connection\n");
		string resources = EngineHost.ResourcesDir;
		// ResourcesDir is swapped only while CreateManager reads the table, and the folder is
		// deleted right after, so the strings must already be in memory by then.
		EngineHost.ResourcesDir = dir;
		CLHSOutStringManager.CreateManager("uitest");
		EngineHost.ResourcesDir = resources;
		Directory.Delete(dir, true);
	}

	public void Dispose()
	{
		CLHSOutStringManager.s_Singleton = m_OldStrings;
		CLHSNGUIModalWindowBase.s_CurrentModalWindow = null;
		EngineHost.Reset();
	}

	[Fact]
	public void CreateUIComponentFindsNestedObjectsAndNamesMissingOnes()
	{
		GameObject view = ViewFormat.Build("Panel UIPanel\n  Group\n    -Title UILabel(title)\n");

		CLHSUIComponent<UILabel> title = CLHSUIComponent<UILabel>.CreateUIComponent(view, "Title");
		// Title is found two levels down and without its leading dash, so the dash is not part of
		// the name.
		Assert.Equal("title", title.m_Component.text);
		// With a null parent, the object is found by name at the top level.
		Assert.Same(view, CLHSUIComponent<UIPanel>.CreateUIComponent(null, "Panel").m_GameObject);
		// Passing true returns null for a missing object, and leaving it out throws with the
		// missing name in the message.
		Assert.Null(CLHSUIComponent<UILabel>.CreateUIComponent(view, "Subtitle", true));
		CLHSThrowCommon e = Assert.Throws<CLHSThrowCommon>(() => CLHSUIComponent<UILabel>.CreateUIComponent(view, "Subtitle"));
		Assert.Contains("Subtitle", e.Message);
	}

	[Fact]
	public void LabelsWithStringTableKeysGetTheirText()
	{
		GameObject view = ViewFormat.Build("Panel\n  Title UILabel(title)\n  -Score UILabel(120)\n");

		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(view);

		Assert.Equal("The Final Duel", view.transform.FindTransformRecursively("Title").GetComponent<UILabel>().text);
		// Score keeps 120, which is not one of the table's keys.
		Assert.Equal("120", view.transform.FindTransformRecursively("Score").GetComponent<UILabel>().text);
	}

	[Fact]
	public void MessageBoxButtonGivesItsResultAndClosesTheBox()
	{
		GameObject camera = new GameObject("UICamera");
		CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
		param.Init();
		param.m_UICamera = camera.AddComponent<UICamera>();
		param.m_YesButton = true;
		param.m_NoButton = true;
		param.m_Modal = true;
		List<CLHSUIDialog.EModalResult> results = new List<CLHSUIDialog.EModalResult>();

		CLHSNGUIMessageBox box = CLHSNGUIMessageBox.ShowMessage("connectfailed", param, results.Add);

		// Because the box is modal, it is registered as the current modal window while it is open.
		Assert.Same(box, CLHSNGUIModalWindowBase.s_CurrentModalWindow);
		Assert.Equal("No connection", box.m_MessageLabel.m_Component.text);
		// The confirm button stays hidden because Yes and No were asked for.
		Assert.False(camera.transform.FindTransformRecursively("ConfirmButton").gameObject.activeSelf);
		GameObject no = camera.transform.FindTransformRecursively("NoButton").gameObject;
		Assert.Equal("Refuse", no.GetComponentInChildren<UILabel>().text);
		NGUIHost.Click(no);
		// One frame handles the click, which reports MR_NO once, clears the modal window and
		// removes the box's objects.
		EngineHost.RunFrame();
		Assert.Equal(new[] { CLHSUIDialog.EModalResult.MR_NO }, results);
		Assert.Null(CLHSNGUIModalWindowBase.s_CurrentModalWindow);
		Assert.Null(camera.transform.FindTransformRecursively("NoButton"));

		box.CloseImmediately(CLHSUIDialog.EModalResult.MR_CANCEL);
		// Closing an already closed box adds no second result.
		Assert.Single(results);
	}

	[Fact]
	public void ListViewLaysOutContentsAndBoundsGetContent()
	{
		CLHSNGUIListView.CParam param = new CLHSNGUIListView.CParam();
		param.m_ParentObject = new GameObject("Lists");
		param.m_ContentsPerLine = 2;
		param.m_GridOffset = new Vector3(0.0f, 100.0f, 0.0f);
		param.m_ContentSize = new Vector2(200.0f, 40.0f);
		CLHSNGUIListView list = new CLHSNGUIListView("Items", null, param);
		for (int i = 0; i < 3; i++)
		{
			list.AddContent(new CRow());
		}
		list.AddContentsEnded();

		// Only indices 0 through 2 exist, so -1 and 3 give null.
		Assert.Null(list.GetContent(-1));
		Assert.Null(list.GetContent(3));
		// With two per line, index 1 sits at x = 1 * 200 on the first row at y = 100, and index 2
		// starts the second row at y = 100 - 40 = 60.
		Assert.Equal(new Vector3(200.0f, 100.0f, 0.0f), list.GetContent(1).GetContentGameObject().transform.localPosition);
		Assert.Equal(new Vector3(0.0f, 60.0f, 0.0f), list.GetContent(2).GetContentGameObject().transform.localPosition);
		list.ChangeSelectedIndex(2);
		list.ClearContents();
		// ClearContents keeps the selected index even though the content at that index is gone.
		Assert.Equal(2, list.m_SelectedIndex);
		Assert.Null(list.GetContent(2));
	}
	[Fact]
	public void ParticleLifetimeEmitsAfterItsDelayThenPauses()
	{
		GameObject effect = new GameObject("Effect");
		ParticleEmitter emitter = effect.AddComponent<ParticleEmitter>();
		CLHSSubComponentManager manager = effect.AddComponent<CLHSSubComponentManager>();
		CLHSNGUISubComponent_ParticleLifetime lifetime = (CLHSNGUISubComponent_ParticleLifetime)manager.GetOrAddSubComponent("ParticleLifetime");
		lifetime.m_PreDelayTime = 0.1f;
		lifetime.m_Lifetime = 0.2f;
		lifetime.Pause();

		// The show command starts emission even after Pause, and emission begins only once the 0.1
		// s delay has passed.
		manager.RunCommand(CLHSSubComponentManager.s_CommandShow);
		Assert.False(emitter.emit);
		for (int i = 0; i < 4; i++)
		{
			EngineHost.RunFrame();
		}
		Assert.True(emitter.emit);
		for (int i = 0; i < 6; i++)
		{
			EngineHost.RunFrame();
		}
		// After the 0.2 s lifetime, emission stops and the sub component is paused again.
		Assert.False(emitter.emit);
		Assert.True(manager.GetSubComponent("ParticleLifetime").m_Paused);
	}
}
