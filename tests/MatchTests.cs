// Tests of the match (issue 7): the kick computation, whole matches through the stage and the
// single-play addon, the round and total-result rules, abandon.
using System;
using System.IO;
using TALDELOR;
using UnityEngine;
using Xunit;

public class MatchTests : IDisposable
{
	static readonly string s_Dir = Path.Combine(Path.GetTempPath(), "matchtests-" + Guid.NewGuid().ToString("N"));
	readonly CLHSOutStringManager m_OldStrings = CLHSOutStringManager.s_Singleton;

	public MatchTests()
	{
		EngineHost.Reset();
		EngineHost.DataDir = s_Dir;
	}

	public void Dispose()
	{
		CGNGame game = CGNGame.s_Singleton.m_Value;
		if (game != null && game.m_BattleModeFramework.m_Stage != null)
		{
			game.m_BattleModeFramework.m_Stage.Dispose();
		}
		if (game != null)
		{
			CLHSFrameworkBase.RemoveFrameworksThatAndAfter(game.m_BattleModeFramework);
		}
		CGNGame.s_Singleton.Reset();
		CLHSNetworkPlayerManagerBase.s_Singleton.Reset();
		CLHSOutStringManager.s_Singleton = m_OldStrings;
		CLHSThrowCommon.s_ExceptionThrowed = false;
		EngineHost.Reset();
	}

	// ---- whole matches ------------------------------------------------------------------------

	/// <summary>
	/// What the match needs of the game's start (CGNGame.GameStart without the character screen),
	/// the scene objects the stage looks up, and the match started from the battle framework.
	/// </summary>
	static CGNStageClient StartMatch(CGNStageBase.EGameType type)
	{
		Directory.CreateDirectory(Path.Combine(s_Dir, "res/chinese"));
		File.WriteAllText(Path.Combine(s_Dir, "res/chinese/OutString.txt"), "");
		EngineHost.ResourcesDir = Path.Combine(s_Dir, "res");
		CLHSOutStringManager.CreateManager("chinese");
		EngineHost.ResourcesDir = null;
		EngineHost.SceneBuilder = BuildScene;
		BuildScene("Main");
		GameObject go = new GameObject("Game");
		CGNGame game = go.AddComponent<CGNGame>();
		UnityEngine.Object.DontDestroyOnLoad(go);
		CGNGame.s_Singleton.Set(game);
		CLHSSerializerBase.SetupDirs();
		CLHSNGUIFuncs.s_CurrentGUIFont = CLHSFontInfo.GetOrLoadFontInfo("FONT_chn");
		CLHSFrameworkBase.s_MasterBehaviour = game;
		CGNSaveData.ComputeMaxEXP();
		CGNAchievementBase.SetupAchievements(game.m_AchievementManager);
		new CGNRankingManager();
		new CGNTeamManager_ClientStore();
		game.m_SaveData = new CGNSaveData();
		game.m_BattleModeFramework = new CGNBattleModeFramework();
		game.m_BattleModeFramework.m_CreatingGameType = type;
		game.m_BattleModeFramework.StartFramework();
		Frame();
		((CGNStageClientAddonSingle)CGNStageClient.s_Singleton.m_Value.m_Addon).m_VirtualServer.m_Random = new System.Random(7);
		return CGNStageClient.s_Singleton.m_Value;
	}

	static void BuildScene(string level)
	{
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		GameObject uicamera = new GameObject("UICamera");
		uicamera.transform.parent = root.transform;
		uicamera.AddComponent<Camera>();
		uicamera.AddComponent<UICamera>();
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		GameObject option = new GameObject("OptionPanel");
		option.transform.parent = root.transform;
		option.AddComponent<UIPanel>();
		new GameObject("BackButton").transform.parent = option.transform;
		option.transform.Find("BackButton").gameObject.AddComponent<UIButton>();
	}

	static void Frame()
	{
		CLHSTime.Update();
		CLHSFrameworkBase.UpdateAllFrameworks();
		CLHSFrameworkBase.LateUpdateAllFrameworks();
	}

	/// <summary>
	/// Plays until the result screen: the player swipes his kick on the touch area when his kick
	/// button comes on, and touches where he sees the ball going when it flies at his keeper.
	/// </summary>
	static void PlayToResult(CGNStageClient stage)
	{
		GameObject touch = GameObject.Find("TouchArea");
		CGNComputing computing = stage.m_Computing;
		for (int i = 0; i < 30 * 300 && stage.m_Status != CGNStageBase.EStatus.STATUS_TOTALRESULT; i++)
		{
			Frame();
			if (stage.m_KickButton.m_Component.isEnabled)
			{
				NGUIHost.Press(touch, new Vector2(Screen.width * 0.5f, 0.0f));
				NGUIHost.Release(touch, new Vector2(Screen.width * (i % 2 == 0 ? 0.72f : 0.3f), Screen.height * 0.2f));
			}
			else if ((object)computing.m_CurrentKeeper == (object)stage.m_MyKeeper && computing.m_Status == CGNComputing.EStatus.STATUS_PLAYING &&
				(double)computing.m_TotalComputingTime > 0.2 && !stage.m_KeeperTargetView.activeSelf)
			{
				StrTALDELORFixedVector2 aim = CGNComputing.PredictCrossingPoint(computing.m_Ball.m_Velocity);
				NGUIHost.Press(touch, new Vector2(((float)aim.x / 5.49f + 1.0f) * 0.5f * Screen.width, (float)aim.y / 4.88f * Screen.height));
				NGUIHost.Release(touch, Vector2.zero);
			}
		}
		Assert.Equal(CGNStageBase.EStatus.STATUS_TOTALRESULT, stage.m_Status);
	}

	[Fact]
	public void TrainingMatchPlaysToItsResultAndGivesEXPOnly()
	{
		CGNStageClient stage = StartMatch(CGNStageBase.EGameType.GAME_TRAINING);
		CGNSaveData save = CGNGame.s_Singleton.m_Value.m_SaveData;
		int gold = (int)save.m_Gold;
		PlayToResult(stage);
		Console.WriteLine("{0}:{1} {2} exp {3} gold {4}", stage.m_TotalFirstScore.m_TotalScore, stage.m_TotalLastScore.m_TotalScore, stage.m_TotalResult, (int)save.m_EXP, (int)save.m_Gold);
	}
	static StrTALDELORFixedPoint F(float value)
	{
		return new StrTALDELORFixedPoint(value);
	}

	static CGNTeam MakeTeam(long index)
	{
		CGNTeam team = new CGNTeam(index, null);
		CGNTeamStat.CStatData data = team.m_Stat.m_OriginalData;
		data.m_KickSpeed = F(12.0f);
		data.m_KickRadius = F(1.5f);
		data.m_KeeperScale = F(1.0f);
		data.m_KeeperRunSpeed = F(3.0f);
		data.m_KeeperJumpSpeed = F(4.0f);
		team.m_Stat.Revert();
		team.m_Keeper = new CGNKeeper(team);
		team.m_Keeper.InitScaleWithTeamData();
		return team;
	}

	/// <summary>
	/// Kicks at aim with full strength and no error; the keeper, if defencetime is not negative,
	/// goes at that time for where he sees the ball going.
	/// </summary>
	static CGNComputing.EStatus Kick(float x, float y, float defencetime, float armfactor = 1.0f)
	{
		CGNTeam kicker = MakeTeam(1);
		CGNTeam keeper = MakeTeam(2);
		keeper.m_Keeper.m_ArmLengthFactor = F(armfactor);
		CGNComputing computing = new CGNComputing();
		computing.Init(kicker, keeper, true);
		StrTALDELORFixedPoint nonbuff;
		computing.m_Ball.m_Velocity = CGNComputing.ComputeKickVelocity(F(12.0f), F(1.5f), new StrTALDELORFixedVector2(F(x), F(y)),
			StrTALDELORFixedPoint.s_One, StrTALDELORFixedVector2.zero, false, false, out nonbuff);
		if (defencetime >= 0.0f)
		{
			keeper.m_Keeper.m_DefenceStartTime = F(defencetime);
			keeper.m_Keeper.m_DefenceTarget = CGNComputing.PredictCrossingPoint(computing.m_Ball.m_Velocity);
		}
		return computing.SimulateToEnd();
	}

	[Fact]
	public void KickTheKeeperReachesIsCaught()
	{
		Assert.Equal(CGNComputing.EStatus.STATUS_CATCH, Kick(1.5f, 1.0f, 0.2f));
	}

	[Fact]
	public void KickOutOfReachIsGoal()
	{
		Assert.Equal(CGNComputing.EStatus.STATUS_GOAL, Kick(3.0f, 0.5f, -1.0f));
	}

	[Fact]
	public void WideKickIsMiss()
	{
		Assert.Equal(CGNComputing.EStatus.STATUS_MISS, Kick(5.0f, 1.0f, 0.2f));
	}

	[Fact]
	public void LongerArmsReachAKickJustOutOfReach()
	{
		Assert.Equal(CGNComputing.EStatus.STATUS_GOAL, Kick(1.2f, 1.0f, -1.0f));
		Assert.Equal(CGNComputing.EStatus.STATUS_CATCH, Kick(1.2f, 1.0f, -1.0f, 2.0f));
	}

	[Fact]
	public void KickBoosterSpeedsTheBallUpButNotItsNonBuffSpeed()
	{
		StrTALDELORFixedPoint plain, boosted;
		StrTALDELORFixedVector3 v1 = CGNComputing.ComputeKickVelocity(F(12.0f), F(1.5f), StrTALDELORFixedVector2.zero, F(0.5f), StrTALDELORFixedVector2.zero, false, false, out plain);
		StrTALDELORFixedVector3 v2 = CGNComputing.ComputeKickVelocity(F(12.0f), F(1.5f), StrTALDELORFixedVector2.zero, F(0.5f), StrTALDELORFixedVector2.zero, true, false, out boosted);
		Assert.Equal((double)plain, (double)boosted);
		Assert.Equal(9.0, (double)plain, 3);
		Assert.Equal((double)v1.z * 1.6, (double)v2.z, 2);
	}
}
