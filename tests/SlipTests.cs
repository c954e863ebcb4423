// Tests of single rules through the started game (return to login, stat limits, item use label, back key, ranking
// lists, rewards), and of the character screen's screens opened from their buttons.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using TALDELOR;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so every test gets its own temporary folder, and
/// Dispose runs after each one to undo the static game state that the test changed.
/// </summary>
public class SlipTests : IDisposable
{
	/// <summary>
	/// The "N" format gives 32 hex digits without hyphens, so parallel or repeated runs never share
	/// a folder.
	/// </summary>
	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "sliptests-" + Guid.NewGuid().ToString("N"));
	CGameServer m_Server;

	string Data
	{
		get { return Path.Combine(m_Dir, "data"); }
	}

	public void Dispose()
	{
		// The game is ended before m_Dir is deleted, because the game was given the data folder
		// inside it.
		GameBoot.End();
		// m_Server is set only by tests that called StartServer, so only those stop a server and
		// clear the server setting variable.
		if (m_Server != null)
		{
			m_Server.Stop();
			Environment.SetEnvironmentVariable(CLHSNetwork.c_ServerSetting, null);
		}
		// s_SocialProfileAllow is static and one test sets it to false, so it is put back to true
		// here so that later tests are not affected.
		CGNSaveData.s_SocialProfileAllow = true;
		Directory.Delete(m_Dir, true);
	}

	static CGNCharUI UI
	{
		get { return CGNCharUI.s_Singleton.m_Value; }
	}

	static CGNSaveData Save
	{
		get { return CGNGame.s_Singleton.m_Value.m_SaveData; }
	}

	/// <summary>
	/// Transform.Find follows the slash-separated path below CharPanel(Clone), and reading
	/// .gameObject from a missing result makes the test fail with an exception.
	/// </summary>
	static GameObject Child(string path)
	{
		return GameObject.Find("UI Root").transform.Find("CharPanel(Clone)/" + path).gameObject;
	}

	void StartServer()
	{
		m_Server = GameBoot.StartServer(Path.Combine(m_Dir, "server"));
	}

	[Fact]
	public void ComingBackAfterADayAndAHalfReturnsToTheLoginScreen()
	{
		GameBoot.ToCharScreen(Data);
		// TimeSpan(1, 0, 30, 0) is one day and thirty minutes, so on resume the game sees 24.5
		// hours since the last entry.
		CGNGame.s_LastEnterTime = CLHSTime.GetCurrentDateTime() - new TimeSpan(1, 0, 30, 0);

		CGNGame.s_Singleton.m_Value.OnApplicationPause(false);

		// Frames are run until the login panel's touch panel exists, and the assert below fails if
		// it never appeared.
		GameBoot.Frames(() => GameObject.Find("LoginPanel(Clone)/TouchPanel") != null);
		Assert.NotNull(GameObject.Find("LoginPanel(Clone)/TouchPanel"));
	}

	[Fact]
	public void AMalePlayerKeepsHisPartsAtTheCharacterScreen()
	{
		GameBoot.ToCharScreen(Data);
		Save.m_aPartItemIndices[0] = 2;

		// The check is on UI.m_CurrentSaveData, the character screen's own copy of the save, after
		// the change has been reported in character view mode.
		UI.MySaveDataChanged(CGNTeamManagerBase.EMode.MODE_CHARVIEW);

		Assert.Equal(CGNSaveData.ESex.SEX_MALE, UI.m_CurrentSaveData.m_Sex);
		Assert.Equal(2, UI.m_CurrentSaveData.m_aPartItemIndices[0]);
	}

	[Fact]
	public void ItemUseLabelFollowsTheLevelAtEachShow()
	{
		GameBoot.ToCharScreen(Data);
		Save.m_Level = 7;
		UI.Show();
		Save.m_Level = 17;
		// At level 7 the same formula gives 2 + 10 / 10 = 3, so a label left over from the first
		// Show would not match the level 17 text.
		UI.Show();

		// Level 17: 2 + (17 + 3) / 10 items a match, 1 + 17 / 1000 free.
		string text = CLHSOutStringManager.s_Singleton.GetOutString("special_itemuse").Replace("2", "4");
		Assert.Equal(text, Child("CharSpecialPanel(Clone)/ItemUseLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void StatRaisesStopAtLevelTwentyWhilePointsRemain()
	{
		GameBoot.ToCharScreen(Data);
		Save.m_AddStatPoint = 30;
		Save.m_PowerLevel = 20;
		UI.MySaveDataChanged(CGNTeamManagerBase.EMode.MODE_CHARVIEW);

		NGUIHost.Toggle(GameObject.Find("UpgradeCheck"));
		// Three frames let the upgrade panel open and set its buttons.
		GameBoot.Frames(3);

		// Power is at 20 and is blocked even with 30 points left, while agility can still be
		// raised, so the limit applies to each stat on its own.
		Assert.False(Child("CharUpgradePanel(Clone)").transform.Find("PowerPlusButton").GetComponent<UIButton>().isEnabled);
		Assert.True(Child("CharUpgradePanel(Clone)").transform.Find("AgilityPlusButton").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void BackKeyClosesAnOpenPaymentDiscountPanel()
	{
		GameBoot.ToCharScreen(Data);
		GameObject panel = Child("PaymentDiscountPanel(Clone)");
		panel.SetActive(true);
		// Closed without asking (as after a purchase); billing is off in this edition, so the panel is opened here.
		typeof(CGNCharUI).GetField("m_DontQueryDiscountClosing", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(UI, true);

		// Escape acts as the back key, and five frames give the UI time to handle it and hide the
		// panel.
		EngineHost.PressKey(KeyCode.Escape);
		GameBoot.Frames(5);

		Assert.False(panel.activeSelf);
	}

	[Fact]
	public void FriendsAndWorldRankingListsAreSavedApartAndEachLoadsItsOwn()
	{
		GameBoot.ToCharScreen(Data);
		CGNRankingManager ranking = CGNRankingManager.s_Singleton.m_Value;
		CGNRankingManager.CRankingList friends = ranking.m_FriendsRankingList;
		friends.AddPlayer(new CGNRankingPlayer(friends, 7, "friend"));
		friends.CheckRankChanges();
		// The players are added and the score is reset before both lists reload, so each list
		// shows only what it saved.
		ranking.ResetMyScore();

		friends.Load();
		ranking.m_GlobalTopRankingList.Load();

		// Sequence equality means the friends list holds exactly one key, 7.
		Assert.Equal(new long[] { 7 }, friends.m_RankingInfos.Keys);
		Assert.DoesNotContain(7L, ranking.m_GlobalTopRankingList.m_RankingInfos.Keys);
	}

	[Fact]
	public void MyRankSentWithAHiddenProfileCarriesTheExportedFontAndPortrait()
	{
		StartServer();
		GameBoot.ToCharScreen(Data);
		// The server has to be running before ToCharScreen so that the client gets its basic info
		// from it.
		Assert.True(CGNTeamManager_ClientStore.s_BasicInfoReceivedFromServer);
		Save.m_PortraitCode = 5;
		Save.m_NickFont = "MyFont";
		CGNSaveData.s_SocialProfileAllow = false;

		GameBoot.Run(CGNRankingManager.s_Singleton.m_Value.SendMyRank(false, false));

		// The server keeps each user as users/<user index>.json under its folder, and the sent
		// rank is read back from there.
		string kept = Path.Combine(m_Dir, "server", "users", CLHSNetworkPlayerManagerBase.s_MyUserIndex + ".json");
		JsonNode rank = JsonNode.Parse(File.ReadAllText(kept))["rank"];
		// With the profile hidden, the portrait goes out as 0 instead of 5, and the font goes out
		// as the current GUI font's name instead of MyFont.
		Assert.Equal(0, (int)rank["pr"]);
		Assert.Equal(CLHSNGUIFuncs.s_CurrentGUIFont.m_Name.ToString(), (string)rank["nnfont"]);
	}

	[Fact]
	public void RewardWithNoOneTimeItemsShowsNoAllItemsRow()
	{
		GameBoot.ToCharScreen(Data);

		UI.ShowReward(500, 0, null, new int[4]);

		Assert.DoesNotContain(CLHSOutStringManager.s_Singleton.GetOutString("alloneitems"), NGUIHost.Screen());
	}

	[Fact]
	public void EachScreenOfTheCharacterScreenOpensFromItsButtonWithNoMissingObject()
	{
		// The server stand-in gives the notices; the notice button waits for them.
		StartServer();
		GameBoot.ToCharScreen(Data);
		// Button or tab toggle, then the panel it shows; popups are closed again by the back key's CheckPopupClosed,
		// but for the settings, whose coupon and question buttons come next.
		string[,] screens =
		{
			{ "EquipCheck", "CharItemsPanel(Clone)/ItemRevertButton" },
			{ "UpgradeCheck", "CharUpgradePanel(Clone)" },
			{ "StoreCheck", "CharItemsPanel(Clone)/BuyGuideLabel" },
			{ "SpecialCheck", "CharSpecialPanel(Clone)" },
			{ "ProfileButton", "MyProfilePanel2(Clone)" },
			{ "ExchangeGoldButton", "GoldChargePanel(Clone)" },
			{ "NoticeButton", "NoticePanel(Clone)" },
			{ "MailButton", "SocialMessagePanel(Clone)" },
			{ "AchievementButton", "AchievePanel(Clone)" },
			{ "SettingButton", "SettingPanel(Clone)" },
			{ "CouponButton", "CouponPanel(Clone)" },
			{ "SettingButton", "SettingPanel(Clone)" },
			{ "AskButton", "AskinfoPanel(Clone)" },
			{ "PointButton", "CharUpgradePanel(Clone)" },
			{ "SkillSystemCheck", "CharSkillPanel(Clone)" },
			{ "LotteryButton", "SkillLotteryPanel(Clone)" },
			{ "WorldRankButton", "WorldRankPanel(Clone)" },
		};
		for (int i = 0; i < screens.GetLength(0); i++)
		{
			// GameObject.Find returns only active objects, so each button must be visible at that
			// moment.
			GameObject button = GameObject.Find(screens[i, 0]);
			Assert.True(button != null, screens[i, 0] + " not shown");
			// Tab toggles are switched on, and plain buttons are clicked.
			if (button.GetComponent<UIToggle>() != null)
			{
				NGUIHost.Toggle(button);
			}
			else
			{
				NGUIHost.Click(button);
			}
			string panel = "CharPanel(Clone)/" + screens[i, 1];
			// Frames are run until the panel exists, and the assert below reports which button
			// failed.
			GameBoot.Frames(() => GameObject.Find(panel) != null);
			Assert.True(GameObject.Find(panel) != null, screens[i, 0] + " did not show " + panel);
			// SettingButton is listed twice so that AskButton is looked for after the settings
			// panel has been opened again.
			if (screens[i, 0] != "SettingButton")
			{
				// Three frames let the popup close before the next button is looked for.
				UI.CheckPopupClosed();
				GameBoot.Frames(3);
			}
		}
	}
}
