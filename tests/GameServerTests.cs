// Tests of the game's HTTP side (issue 10): the client store's login and global mail, against the server stand-in on loopback.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using TALDELOR;
using UnityEngine;
using Xunit;

public class GameServerTests : IDisposable
{
	public class CHost : MonoBehaviour
	{
	}

	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "gameservertests-" + Guid.NewGuid().ToString("N")) + "/";
	readonly string m_OldUserDir = CLHSSerializerBase.s_UserDataDir;
	readonly CLHSOutStringManager m_OldStrings = CLHSOutStringManager.s_Singleton;
	CGameServer m_Server;
	CGNTeamManager_ClientStore m_Store;
	CGNSaveData m_Save;

	public GameServerTests()
	{
		EngineHost.Reset();
		Directory.CreateDirectory(m_Dir + "user");
		CLHSSerializerBase.s_UserDataDir = m_Dir + "user/";
		CLHSThrowCommon.s_ExceptionThrowed = false;
		// An empty string table: each text shows as its key.
		Directory.CreateDirectory(m_Dir + "res/lang");
		File.WriteAllText(m_Dir + "res/lang/OutString.txt", string.Empty);
		EngineHost.ResourcesDir = m_Dir + "res";
		CLHSOutStringManager.CreateManager("lang");
		EngineHost.ResourcesDir = null;
		CLHSCommonDatum.s_UID = "uid-" + Guid.NewGuid().ToString("N");
		CLHSNetworkPlayerManagerBase.s_MyUserIndex = 0;
		CGNSaveData.s_SaveCounter = 0;
		CGNTeamManager_ClientStore.s_BasicInfoSended = false;
		CGNTeamManager_ClientStore.s_BasicInfoReceivedFromServer = false;
		CLHSFrameworkBase.s_MasterBehaviour = new GameObject("Host").AddComponent<CHost>();
		GameObject gameobject = new GameObject("Game");
		gameobject.SetActive(false);
		CGNGame game = gameobject.AddComponent<CGNGame>();
		CGNGame.s_Singleton.Set(game);
		game.m_SaveData = m_Save = new CGNSaveData();
		m_Save.m_UserID = CLHSCommonDatum.s_UID;
		m_Store = new CGNTeamManager_ClientStore();
		new GameObject("UICamera").AddComponent<UICamera>();
	}

	public void Dispose()
	{
		if (m_Server != null)
		{
			m_Server.Stop();
		}
		Environment.SetEnvironmentVariable(CLHSNetwork.c_ServerSetting, null);
		CGNCharUI.s_Singleton.Reset();
		CGNGame.s_Singleton.Reset();
		CLHSNetworkPlayerManagerBase.s_Singleton.Reset();
		CLHSFrameworkBase.s_MasterBehaviour = null;
		CLHSSerializerBase.s_UserDataDir = m_OldUserDir;
		CLHSOutStringManager.s_Singleton = m_OldStrings;
		CGNTeamManager_ClientStore.s_BasicInfoSended = false;
		CGNTeamManager_ClientStore.s_BasicInfoReceivedFromServer = false;
		CLHSThrowCommon.s_ExceptionThrowed = false;
		EngineHost.Reset();
		Directory.Delete(m_Dir, true);
	}

	/// <summary>Starts the server with its data file beside it, or with the one given (minimum version changed).</summary>
	void StartServer(int minversion = 0)
	{
		Directory.CreateDirectory(m_Dir + "server");
		if (minversion != 0)
		{
			string setting = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "serverdata.json"));
			File.WriteAllText(m_Dir + "server/serverdata.json", setting.Replace("\"MinVersion\": 16777217", "\"MinVersion\": " + minversion));
		}
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		m_Server = new CGameServer(port, m_Dir + "server");
		m_Server.Start();
		Environment.SetEnvironmentVariable(CLHSNetwork.c_ServerSetting, "http://127.0.0.1:" + port);
	}

	/// <summary>Runs the coroutine on the master behaviour, frame by frame, to its end.</summary>
	static void Run(IEnumerator coroutine)
	{
		bool done = false;
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(Track(coroutine, () => done = true));
		for (int i = 0; i < 100 && !done; i++)
		{
			EngineHost.RunFrame();
		}
		Assert.True(done);
	}

	static IEnumerator Track(IEnumerator coroutine, Action ended)
	{
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(coroutine));
		ended();
	}

	[Fact]
	public void LoginOfAnOutdatedClientShowsTheInvalidVersionError()
	{
		StartServer(0x01000002);
		new CGNCharUI(null);

		Run(m_Store.EnterStore());

		Assert.Contains("err_invalid_version", NGUIHost.Screen());
		Assert.False(CGNTeamManager_ClientStore.s_BasicInfoReceivedFromServer);
	}

	[Fact]
	public void GlobalMailRewardIsGivenOnce()
	{
		StartServer();
		// As after a login: the mail requests go out only once the server's data has been received.
		CGNTeamManager_ClientStore.s_BasicInfoReceivedFromServer = true;
		CLHSNetworkPlayerManagerBase.s_MyUserIndex = 7;
		m_Save.m_Gold = 1000;
		int potions = (int)m_Save.m_aOneTimeItems[0];

		Run(m_Store.SendGlobalMailConfirm(1, false));
		Run(m_Store.SendGlobalMailConfirm(1, false));

		Assert.Equal(1100, (int)m_Save.m_Gold);
		Assert.Equal(5, (int)m_Save.m_Emblem);
		Assert.Equal(potions + 1, (int)m_Save.m_aOneTimeItems[0]);
	}
}
