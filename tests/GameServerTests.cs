// Tests of the game's HTTP side: login save sync, world ranking and global mail, from the started game
// against the server stand-in (stubs/GameServer) on loopback.
using System;
using System.IO;
using TALDELOR;
using UnityEngine;
using Xunit;

public class GameServerTests : IDisposable
{
	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "gameservertests-" + Guid.NewGuid().ToString("N"));
	CGameServer m_Server;

	public void Dispose()
	{
		m_Server.Stop();
		Environment.SetEnvironmentVariable(CLHSNetwork.c_ServerSetting, null);
		GameBoot.End();
		Directory.Delete(m_Dir, true);
	}

	/// <summary>Starts the server with the data file beside it, its minimum client version changed when given.</summary>
	void StartServer(int minversion = 0)
	{
		string dir = Path.Combine(m_Dir, "server");
		Directory.CreateDirectory(dir);
		if (minversion != 0)
		{
			string setting = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "serverdata.json"));
			File.WriteAllText(Path.Combine(dir, "serverdata.json"), setting.Replace("\"MinVersion\": 16777217", "\"MinVersion\": " + minversion));
		}
		m_Server = GameBoot.StartServer(dir);
	}

	/// <summary>Starts the game on the device whose data is in folder device, up to its login panel.</summary>
	void Boot(string device)
	{
		GameBoot.ToLogin(Path.Combine(m_Dir, device));
	}

	/// <summary>Touches the login panel; the character screen enters the store (login save sync) and sends my rank.</summary>
	static void Login()
	{
		NGUIHost.Click(GameObject.Find("LoginPanel(Clone)/TouchPanel"));
		GameBoot.Frames(() => CGNTeamManager_ClientStore.s_BasicInfoSended && CLHSNetwork.s_NumWWWCalls == 0);
		GameBoot.Frames(30);
	}

	static CGNSaveData Save
	{
		get { return CGNGame.s_Singleton.m_Value.m_SaveData; }
	}

	[Fact]
	public void SaveSentAtOneLoginComesBackAtTheNext()
	{
		StartServer();
		Boot("device");
		Save.m_Gold = 4321;
		// Entered today already: no daily entry gold at login.
		Save.m_LastEnterTime = CLHSTime.GetCurrentDateTime();
		CGNGame.SaveUserData();
		Login();
		Assert.True(CGNTeamManager_ClientStore.s_BasicInfoReceivedFromServer);

		// The device's save is broken: the next login sends none and takes the server's.
		File.WriteAllText(Path.Combine(m_Dir, "device", "SAVE", "UserData.dat"), "broken");
		CGNTeamManager_ClientStore.s_BasicInfoSended = false;
		GameBoot.Run(((CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value).EnterStore());

		Assert.Equal(4321, (int)Save.m_Gold);
	}

	[Fact]
	public void LoginOfAnOutdatedClientShowsTheInvalidVersionError()
	{
		StartServer(0x01000002);
		Boot("device");
		Login();

		Assert.False(CGNTeamManager_ClientStore.s_BasicInfoReceivedFromServer);
		Assert.Contains(CLHSOutStringManager.s_Singleton.GetOutString("err_invalid_version"), NGUIHost.Screen());
	}

	[Fact]
	public void WorldRankingListsTheUsersHeardFromByPointsWithTheDummiesAndMyRankAmongThem()
	{
		StartServer();
		Boot("leader");
		Login();
		CGNRankingManager ranking = CGNRankingManager.s_Singleton.m_Value;
		ranking.m_GlobalTopRankingList.SetMyRankPoint(70000);
		GameBoot.Run(ranking.SendMyRank(false, false));
		long leader = CLHSNetworkPlayerManagerBase.s_MyUserIndex;

		Boot("newcomer");
		Login();
		ranking = CGNRankingManager.s_Singleton.m_Value;
		GameBoot.Run(ranking.AddMyScore(5200, Save.GetLevel()));
		GameBoot.Run(ranking.SendMyRank(true, false));

		Assert.Equal(leader, ranking.m_GlobalTopRankingList.m_RankingPlayers[0].m_Index);
		// Below the leader and the 20 dummy users with more than 5200 points.
		Assert.Equal(22, ranking.m_GlobalTopRankingList.m_MyPlayer.m_CurrentRanking);
	}

	[Fact]
	public void NoticesAndGlobalMailArriveAtLoginAndTheMailsRewardIsGivenOnce()
	{
		StartServer();
		Boot("device");
		Login();
		Assert.Single(CGNCharUI.s_Singleton.m_Value.m_Notices);
		Assert.NotNull(CLHSMail.GetMail(1));
		CGNTeamManagerBase store = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		int gold = (int)Save.m_Gold;

		GameBoot.Run(store.SendGlobalMailConfirm(1, false));
		GameBoot.Run(store.SendGlobalMailConfirm(1, false));

		Assert.Equal(gold + 100, (int)Save.m_Gold);
	}
}
