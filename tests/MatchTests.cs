// Tests of the match: the kick computation, whole matches through the stage and the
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
	readonly int m_OldGameGold = (int)CGNGameSetting.s_GameGold;

	public MatchTests()
	{
		EngineHost.Reset();
		EngineHost.DataDir = s_Dir;
	}

	public void Dispose()
	{
		CGNGame game = CGNGame.s_Singleton.m_Value;
		if (game != null)
		{
			if (game.m_BattleModeFramework.m_Stage != null)
			{
				game.m_BattleModeFramework.m_Stage.Dispose();
			}
			CLHSFrameworkBase.RemoveFrameworksThatAndAfter(game.m_BattleModeFramework);
		}
		CGNGame.s_Singleton.Reset();
		CGNRankingManager.s_Singleton.Reset();
		CLHSNetworkPlayerManagerBase.s_Singleton.Reset();
		CLHSOutStringManager.s_Singleton = m_OldStrings;
		CGNGameSetting.s_GameGold = m_OldGameGold;
		CLHSThrowCommon.s_ExceptionThrowed = false;
		EngineHost.Reset();
		if (Directory.Exists(s_Dir))
		{
			Directory.Delete(s_Dir, true);
		}
	}

	// ---- whole matches ------------------------------------------------------------------------

	/// <summary>
	/// What the match needs of CGNGame.GameStart (not the character screen), the scene objects the
	/// stage looks up, the match started from the battle framework (random: entry gold 30).
	/// </summary>
	static CGNStageClient StartMatch(CGNStageBase.EGameType type)
	{
		CGNGameSetting.s_GameGold = 30;
		CLHSOutStringManager.CreateManager("chinese");
		EngineHost.SceneBuilder = Program.BuildScene;
		GameObject go = new GameObject("Game");
		CGNGame game = go.AddComponent<CGNGame>();
		UnityEngine.Object.DontDestroyOnLoad(go);
		CGNGame.s_Singleton.Set(game);
		CLHSFrameworkBase.s_MasterBehaviour = game;
		CGNAchievementBase.SetupAchievements(game.m_AchievementManager);
		new CGNRankingManager();
		new CGNTeamManager_ClientStore();
		game.m_SaveData = new CGNSaveData();
		game.m_BattleModeFramework = new CGNBattleModeFramework();
		game.m_BattleModeFramework.m_CreatingGameType = type;
		game.m_BattleModeFramework.StartFramework();
		Frame();
		((CGNStageClientAddonSingle)CGNStageClient.s_Singleton.m_Value.m_Addon).m_VirtualServer.m_Random = new System.Random(3);
		return CGNStageClient.s_Singleton.m_Value;
	}

	static void Frame()
	{
		CLHSTime.Update();
		CLHSFrameworkBase.UpdateAllFrameworks();
		CLHSFrameworkBase.LateUpdateAllFrameworks();
	}

	/// <summary>
	/// Plays as the player: a swipe on the touch area when his kick button comes on, a touch where
	/// the ball goes (mirrored every second round) when it flies at his keeper. His kicks come at
	/// once, so the match ends within 150 s (not with the server's 30 s wait for each); then the
	/// result screen counts up to its way out. With seed 3 the training match is won in 5 rounds,
	/// the random match lost in 7.
	/// </summary>
	static void PlayToResult(CGNStageClient stage)
	{
		GameObject touch = stage.m_BattlePanel.transform.Find("TouchArea").gameObject;
		CGNComputing computing = stage.m_Computing;
		int i;
		for (i = 0; i < 30 * 150 && stage.m_Status != CGNStageBase.EStatus.STATUS_TOTALRESULT; i++)
		{
			Frame();
			if (stage.m_KickButton.m_Component.isEnabled)
			{
				NGUIHost.Press(touch, new Vector2(Screen.width * 0.5f, 0.0f));
				NGUIHost.Release(touch, new Vector2(Screen.width * (stage.m_CurrentInfo.m_CurrentRound % 2 == 0 ? 0.72f : 0.3f), Screen.height * 0.2f));
			}
			else if (computing.m_CurrentKeeper == stage.m_MyKeeper && computing.m_Status == CGNComputing.EStatus.STATUS_PLAYING &&
				(double)computing.m_TotalComputingTime > 0.2 && !stage.m_KeeperTargetView.activeSelf)
			{
				// The screen spans 1.5 goal widths and twice the goal's height.
				StrTALDELORFixedVector2 aim = CGNComputing.PredictCrossingPoint(computing.m_Ball.m_Velocity);
				float x = stage.m_CurrentInfo.m_CurrentRound % 2 == 0 ? (float)aim.x : -(float)aim.x;
				NGUIHost.Press(touch, new Vector2((x / 5.49f + 1.0f) * 0.5f * Screen.width, (float)aim.y / 4.88f * Screen.height));
				NGUIHost.Release(touch, Vector2.zero);
			}
		}
		Assert.Equal(CGNStageBase.EStatus.STATUS_TOTALRESULT, stage.m_Status);
		for (i = 0; i < 30 * 30 && !(stage.m_TotalResultPanel.activeInHierarchy && stage.m_QuitButton.m_Component.isEnabled); i++)
		{
			Frame();
		}
		Assert.True(stage.m_TotalResultPanel.activeInHierarchy && stage.m_QuitButton.m_Component.isEnabled);
	}

	/// <summary>
	/// Checks the match's end against its kicks: the server had the player's defences, the score is
	/// his goals, the match was decided at its last round and not before, the result follows the
	/// scores, and the save data got the EXP with his level-3 EXP-up skill (x1.5) for his goals and
	/// catches, in a random match also the gold (entry gold 30), the win/draw/loss and one fatigue.
	/// </summary>
	static void CheckResultAndRewards(CGNStageClient stage, int exp, int gold)
	{
		bool myfirst = stage.m_MyKeeper == stage.m_FirstKeeper;
		int mine = myfirst ? 0 : 1, goals = 0, catches = 0, othergoals = 0, goal = 0, othergoal = 0;
		int rounds = stage.m_CurrentInfo.m_CurrentRound;
		for (int r = 0; r < rounds; r++)
		{
			goals += goal = CGNStageBase.IsGoal(stage.m_aResults[r][mine].m_ServerResult1) ? 1 : 0;
			othergoals += othergoal = CGNStageBase.IsGoal(stage.m_aResults[r][1 - mine].m_ServerResult1) ? 1 : 0;
			catches += CGNStageBase.IsCatch(stage.m_aResults[r][1 - mine].m_ServerResult1) ? 1 : 0;
			Assert.True((double)stage.m_aResults[r][1 - mine].m_DefenceTime > 0.2);
		}
		Assert.Equal(goals, (myfirst ? stage.m_TotalFirstScore : stage.m_TotalLastScore).m_TotalScore);
		Assert.True(CGNStageBase.IsMatchDecided(rounds, goals, othergoals));
		Assert.False(CGNStageBase.IsMatchDecided(rounds - 1, goals - goal, othergoals - othergoal));
		bool win = goals > othergoals, draw = goals == othergoals;
		Assert.Equal(draw ? CGNStageBase.ETotalResult.DRAW : (win == myfirst ? CGNStageBase.ETotalResult.FIRSTWIN : CGNStageBase.ETotalResult.LASTWIN), stage.m_TotalResult);

		CGNSaveData save = CGNGame.s_Singleton.m_Value.m_SaveData;
		double expfactor = (stage.m_GameSetting.m_CurrentDailyEvent == CGNGameSetting.EDailyEvent.EVENT_EXP2X ? 2 : 1) * 1.5;
		double goldfactor = stage.m_GameSetting.m_GoldFactor;
		exp += (int)((20 + 10 * (goals + catches)) * expfactor) + (win ? (int)(30 * expfactor) : 0);
		Assert.Equal(exp, (int)save.m_EXP);
		Assert.Equal(CGNSaveData.GetLevelFromEXP(exp), (int)save.m_Level);
		if (stage.IsMultiPlay())
		{
			gold += (int)(10 * goals * goldfactor) + (int)(10 * catches * goldfactor) + (win ? (int)(20 * goldfactor) + 30 : (draw ? 0 : -30));
			Assert.Equal(new[] { win ? 1 : 0, draw ? 1 : 0, win || draw ? 0 : 1, 1, 1 }, new[] { (int)save.m_NumWin, (int)save.m_NumDraw, (int)save.m_NumLose, (int)save.m_NumMultiplayGames, (int)save.m_Fatigue });
		}
		Assert.Equal(gold, (int)save.m_Gold);
	}

	[Theory]
	[InlineData(CGNStageBase.EGameType.GAME_TRAINING)]
	[InlineData(CGNStageBase.EGameType.GAME_RANDOM)]
	public void WholeMatchEndsWithItsResultAndRewardsInTheSaveData(CGNStageBase.EGameType type)
	{
		CGNStageClient stage = StartMatch(type);
		CGNSaveData save = CGNGame.s_Singleton.m_Value.m_SaveData;
		int exp = (int)save.m_EXP, gold = (int)save.m_Gold;
		save.m_SkillSystem.GetSkill(CGNSkillBase.ESkillType.SKILL_EXPUP).m_CurrentSkillLevel = 3;
		PlayToResult(stage);
		CheckResultAndRewards(stage, exp, gold);
	}

	[Fact]
	public void AbandonEndsTheMatchAsALossWithoutScore()
	{
		CGNStageClient stage = StartMatch(CGNStageBase.EGameType.GAME_RANDOM);
		CGNSaveData save = CGNGame.s_Singleton.m_Value.m_SaveData;
		int exp = (int)save.m_EXP, gold = (int)save.m_Gold;
		for (int i = 0; i < 300 && stage.m_MyKeeper == null; i++)
		{
			Frame();
		}
		((CGNStageClientAddonSingle)stage.m_Addon).m_VirtualServer.ProcessTotalResult(true);
		bool myfirst = stage.m_MyKeeper == stage.m_FirstKeeper;
		Assert.Equal(-1, (myfirst ? stage.m_TotalFirstScore : stage.m_TotalLastScore).m_TotalScore);
		Assert.Equal(myfirst ? CGNStageBase.ETotalResult.LASTWIN : CGNStageBase.ETotalResult.FIRSTWIN, stage.m_TotalResult);
		Assert.Equal(CGNStageBase.EStatus.STATUS_TOTALRESULT, stage.m_Status);
		Assert.Equal(new[] { 1, 1, 0, exp, gold - 30 }, new[] { (int)save.m_NumLose, (int)save.m_NumAbandon, (int)save.m_NumWin, (int)save.m_EXP, (int)save.m_Gold });
	}

	// ---- round and total-result rules ---------------------------------------------------------

	[Fact]
	public void MatchEndsWhenASideCannotCatchUpThenOnADifferenceAndAtTheMaximumRoundsOnATie()
	{
		// Within the minimum rounds only a side that cannot catch up ends it.
		Assert.False(CGNStageBase.IsMatchDecided(3, 2, 0));
		Assert.True(CGNStageBase.IsMatchDecided(3, 0, 3));
		// After them a tie goes on and a difference ends it.
		Assert.False(CGNStageBase.IsMatchDecided(5, 3, 3));
		Assert.True(CGNStageBase.IsMatchDecided(6, 4, 5));
		Assert.True(CGNStageBase.IsMatchDecided(CGNStageBase.s_MaxRounds, 6, 6));
	}

	[Theory]
	[InlineData(-1, -1, CGNStageBase.ETotalResult.NONE)]
	[InlineData(-1, 0, CGNStageBase.ETotalResult.LASTWIN)]
	[InlineData(0, -1, CGNStageBase.ETotalResult.FIRSTWIN)]
	[InlineData(2, 2, CGNStageBase.ETotalResult.DRAW)]
	[InlineData(4, 3, CGNStageBase.ETotalResult.FIRSTWIN)]
	[InlineData(1, 3, CGNStageBase.ETotalResult.LASTWIN)]
	public void TotalResultFollowsTheScoresAndASideWithoutScoreLoses(int first, int last, CGNStageBase.ETotalResult expected)
	{
		CGNStageBase stage = new CGNStageBase(CGNStageBase.EGameType.GAME_RANDOM);
		stage.m_TotalFirstScore.m_TotalScore = first;
		stage.m_TotalLastScore.m_TotalScore = last;
		stage.DetermineTotalResult();
		Assert.Equal(expected, stage.m_TotalResult);
	}

	/// <summary>
	/// Both sides' rewards: the first side scored first with 1 catch, the last side last with 2;
	/// EXP factor 2, gold 1.5, entry gold 50, emblem bonus 3, win rank factor 2, lose rank 3.
	/// </summary>
	static CGNStageBase.StrScore[] Points(CGNStageBase.EGameType type, int first, int last)
	{
		CGNStageBase stage = new CGNStageBase(type);
		CGNGameSetting setting = stage.m_GameSetting;
		setting.m_EXPFactor = 2;
		setting.m_GoldFactor = 1.5;
		setting.m_GameGold = 50;
		setting.m_EmblemBonus = 3;
		setting.m_WinRankFactor = 2;
		setting.m_LoseRankFactor = 3;
		stage.m_TotalFirstScore.m_TotalScore = first;
		stage.m_TotalFirstScore.m_NumTouchGoals = Math.Max(first, 0);
		stage.m_TotalFirstScore.m_NumCatches = 1;
		stage.m_TotalLastScore.m_TotalScore = stage.m_TotalLastScore.m_NumTouchGoals = last;
		stage.m_TotalLastScore.m_NumCatches = 2;
		stage.ComputePoint(null, null);
		return new[] { stage.m_TotalFirstScore, stage.m_TotalLastScore };
	}

	static int[] Rewards(CGNStageBase.StrScore s)
	{
		return new[] { s.m_BaseEXP, s.m_BonusEXP, s.m_TotalEXP, s.m_TouchGoalGold, s.m_CatchGold, s.m_BonusGold, s.m_TotalGold, s.m_TotalEmblem, s.m_RankingPoint, s.m_GameGold };
	}

	[Fact]
	public void RewardsFollowPlayModeWinDrawLossAndAbandon()
	{
		// Single play: EXP only, with the win bonus.
		CGNStageBase.StrScore[] s = Points(CGNStageBase.EGameType.GAME_TRAINING, 3, 2);
		Assert.Equal(new[] { 120, 60, 180, 0, 0, 0, 0, 0, 0, 0 }, Rewards(s[0]));
		Assert.Equal(new[] { 120, 0, 120, 0, 0, 0, 0, 0, 0, 0 }, Rewards(s[1]));
		// Multiplay: the winner takes bonus, emblem, rank and both fees; the loser loses rank points.
		s = Points(CGNStageBase.EGameType.GAME_RANDOM, 3, 2);
		Assert.Equal(new[] { 120, 60, 180, 45, 15, 30, 90, 3, 20, 100 }, Rewards(s[0]));
		Assert.Equal(new[] { 120, 0, 120, 30, 30, 0, 60, 0, -15, 0 }, Rewards(s[1]));
		// A draw gives each side its fee back; an abandoned side gets nothing.
		Assert.Equal(new[] { 100, 0, 100, 30, 15, 0, 45, 0, 0, 50 }, Rewards(Points(CGNStageBase.EGameType.GAME_RANDOM, 2, 2)[0]));
		Assert.Equal(new int[10], Rewards(Points(CGNStageBase.EGameType.GAME_RANDOM, -1, 0)[0]));
	}

	// ---- the kick computation -----------------------------------------------------------------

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
		computing.m_Ball.m_Velocity = CGNComputing.ComputeKickVelocity(F(12.0f), F(1.5f), new StrTALDELORFixedVector2 { x = F(x), y = F(y) },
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
	public void WideKickIsMiss()
	{
		Assert.Equal(CGNComputing.EStatus.STATUS_MISS, Kick(5.0f, 1.0f, 0.2f));
	}

	[Fact]
	public void KickOutOfReachIsGoalUntilLongerArmsReachIt()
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
