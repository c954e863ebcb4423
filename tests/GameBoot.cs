// Boot helper for the tests: starts the game with the start's scenes (play/Program.cs), up to the login panel or the character screen.
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using TALDELOR;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game in a fresh engine with its data in a temp folder, runs frames, and ends it again.
/// </summary>
public static class GameBoot
{
	/// <summary>
	/// Runs frames until until() holds or the game records a failure; at most 20 s of game time.
	/// </summary>
	public static void Frames(Func<bool> until)
	{
		for (int i = 0; i < 600 && !until() && !CLHSThrowCommon.s_ExceptionThrowed; i++)
		{
			EngineHost.RunFrame();
		}
		Assert.False(CLHSThrowCommon.s_ExceptionThrowed, CLHSThrowCommon.s_ExceptionMessage);
	}

	public static void Frames(int n)
	{
		int count = 0;
		Frames(() => count++ >= n);
	}

	public static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>
	/// Starts the server stand-in on a free loopback port with its data in dir and points the game at it.
	/// </summary>
	public static CGameServer StartServer(string dir)
	{
		int port = FreePort();
		CGameServer server = new CGameServer(port, dir);
		server.Start();
		Environment.SetEnvironmentVariable(CLHSNetwork.c_ServerSetting, "http://127.0.0.1:" + port);
		return server;
	}

	/// <summary>
	/// Runs a coroutine of the game as its callers start it (on the master behaviour) to its end.
	/// </summary>
	public static void Run(IEnumerator coroutine)
	{
		bool done = false;
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(Track(coroutine, () => done = true));
		Frames(() => done);
	}

	static IEnumerator Track(IEnumerator coroutine, Action ended)
	{
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(coroutine));
		ended();
	}

	/// <summary>
	/// Starts the game in a fresh engine with its data in dataDir, up to the login panel.
	/// </summary>
	public static void ToLogin(string dataDir)
	{
		End();
		EngineHost.DataDir = dataDir;
		EngineHost.SceneBuilder = Program.BuildScene;
		Application.LoadLevel("Main");
		Frames(() => GameObject.Find("LoginPanel(Clone)/TouchPanel") != null);
	}

	/// <summary>
	/// Touches the login panel; a new player confirms the first settings; ends on the character screen's tabs.
	/// </summary>
	public static void ToCharScreen(string dataDir)
	{
		ToLogin(dataDir);
		NGUIHost.Click(GameObject.Find("LoginPanel(Clone)/TouchPanel"));
		Frames(() => GameObject.Find("CharInitSettingPanel(Clone)/ConfirmButton") != null || GameObject.Find("TabPanel") != null);
		GameObject confirm = GameObject.Find("CharInitSettingPanel(Clone)/ConfirmButton");
		if (confirm != null)
		{
			NGUIHost.Click(confirm);
		}
		Frames(() => GameObject.Find("TabPanel") != null && GameObject.Find("CharInitSettingPanel(Clone)") == null);
		Frames(10);
	}

	/// <summary>
	/// Ends a started game as on quit (it saves), drops the engine's objects and resets the statics a new run starts without.
	/// </summary>
	public static void End()
	{
		if (CGNGame.s_Singleton.m_Value != null)
		{
			Application.Quit();
			EngineHost.RunFrame();
			CGNGame.s_Singleton.Reset();
		}
		// A failed game skips its quit, so its frameworks are dropped here.
		for (CLHSFrameworkBase last; (last = CLHSFrameworkBase.GetLastFramework()) != null; )
		{
			CLHSFrameworkBase.RemoveFrameworksThatAndAfter(last);
		}
		EngineHost.Reset();
		CGNTeamManager_ClientStore.s_BasicInfoSended = false;
		CGNTeamManager_ClientStore.s_BasicInfoReceivedFromServer = false;
		CGNSaveData.s_SaveCounter = 0;
		CGNGame.s_LastEnterTime = DateTime.MinValue;
		CLHSNGUIModalWindowBase.s_CurrentModalWindow = null;
		CLHSThrowCommon.s_ExceptionThrowed = false;
		CLHSThrowCommon.s_ExceptionMessage = string.Empty;
	}
}
