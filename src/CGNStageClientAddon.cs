using System;
using System.Collections.Generic;
using TALDELOR;

/// <summary>
/// The stage's link to its match when the match is played on this device: the player's team
/// against a computer opponent, with m_VirtualServer doing the game server's part.
/// </summary>
public class CGNStageClientAddonSingle : CGNStageClient.CStageAddon
{
	/// <summary>
	/// The server's part of a match, played here: it makes the computer opponent, decides who
	/// kicks first, runs the rounds, takes each side's kick and defence (the computer's from its
	/// AI), computes each kick and gives the stage the results and the total result, with the same
	/// calls CGNTeamManagerBase makes from the real server's packets.
	/// </summary>
	public class CVirtualServer
	{
		public enum EState
		{
			STATE_NONE,
			STATE_MATCHING,
			STATE_READY,
			STATE_WAITKICK,
			STATE_KICKED,
			STATE_ROUNDRESULT,
			STATE_TOTALRESULT,
		}

		// Seconds the server waits in each state (a multiplay match shows its matching and VS
		// screens; training starts at once).
		public const float c_MatchingTime = 1.5f;
		public const float c_ReadyTime = 3.0f;
		public const float c_TrainingReadyTime = 1.0f;
		public const float c_AIKickDelay = 2.5f;
		public const float c_KickTimeout = 30.0f;
		public const float c_ComputeTimeout = 8.0f;
		public const float c_RoundResultTime = 3.0f;

		public CGNStageClientAddonSingle m_Addon;
		public CGNStageClient m_Stage;
		public EState m_State = EState.STATE_NONE;
		public float m_StateTime;
		/// <summary>The server's own record of the match: results, scores and rewards.</summary>
		public CGNStageBase m_Rules;
		public CGNComputing m_Computing = new CGNComputing();
		public CGNTeam m_FirstTeam;
		public CGNTeam m_LastTeam;
		public int m_Round;
		public int m_InRoundIndex;
		public bool m_DefenceSet;
		public bool m_Rematch;
		public bool m_EXPBoosted;
		public bool m_RankBoosted;
		public System.Random m_Random = new System.Random();

		/// <summary>The keepers the server computes with (without 3D characters), one per team.</summary>
		private Dictionary<CGNTeam, CGNKeeper> m_Keepers = new Dictionary<CGNTeam, CGNKeeper>();

		public CVirtualServer(CGNStageClientAddonSingle addon)
		{
			m_Addon = addon;
			m_Stage = addon.m_Owner;
		}

		public CGNTeam GetKickTeam()
		{
			return (m_InRoundIndex == 0) ? m_FirstTeam : m_LastTeam;
		}

		public CGNTeam GetKeeperTeam()
		{
			return (m_InRoundIndex == 0) ? m_LastTeam : m_FirstTeam;
		}

		private void ChangeState(EState state)
		{
			m_State = state;
			m_StateTime = 0.0f;
		}

		public void Start()
		{
			m_Rematch = false;
			ChangeState(EState.STATE_MATCHING);
		}

		public void Dispose()
		{
			m_Keepers.Clear();
			m_State = EState.STATE_NONE;
		}

		public void Update(float deltatime)
		{
			m_StateTime += deltatime;
			switch (m_State)
			{
				case EState.STATE_MATCHING:
					if (!m_Stage.IsMultiPlay() || m_StateTime >= c_MatchingTime)
					{
						SetupMatch();
					}
					break;

				case EState.STATE_READY:
					if (m_StateTime >= (m_Stage.IsMultiPlay() ? c_ReadyTime : c_TrainingReadyTime))
					{
						StartKick(1, 0);
					}
					break;

				case EState.STATE_WAITKICK:
					{
						CGNTeam kicker = GetKickTeam();
						if (kicker.m_AIEnabled && m_StateTime >= c_AIKickDelay)
						{
							AIKick(kicker);
						}
						else if (m_StateTime >= c_KickTimeout)
						{
							// A player who does not kick in time kicks where he aims now.
							m_Stage.KickStart(kicker);
						}
					}
					break;

				case EState.STATE_KICKED:
					if (m_StateTime >= c_ComputeTimeout)
					{
						EndKick();
					}
					break;

				case EState.STATE_ROUNDRESULT:
					if (m_StateTime >= c_RoundResultTime)
					{
						NextKick();
					}
					break;
			}
		}

		/// <summary>
		/// The match's settings (the factors of the day and of the player's boosters, the entry
		/// gold of a random match), the entry gold taken, the kick order decided.
		/// </summary>
		private void SetupMatch()
		{
			CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
			CGNGameSetting setting = m_Stage.m_GameSetting;
			CGNTeam myteam = m_Addon.GetMyTeam();

			setting.Init();
			setting.m_CurrentDailyEvent = CGNGameSetting.GetCurrentDailyEvent();
			switch (setting.m_CurrentDailyEvent)
			{
				case CGNGameSetting.EDailyEvent.EVENT_EXP2X:		setting.m_EXPFactor *= 2;		break;
				case CGNGameSetting.EDailyEvent.EVENT_GOLD2X:		setting.m_GoldFactor *= 2;		break;
				case CGNGameSetting.EDailyEvent.EVENT_EMBLEM2X:		setting.m_EmblemBonus *= 2;		break;
				case CGNGameSetting.EDailyEvent.EVENT_NUMITEM:		setting.m_NumMaxItems += 1;		break;
			}
			m_EXPBoosted = (int)savedata.m_EXPBoostCounter > 0;
			if (m_EXPBoosted)
			{
				setting.m_EXPFactor *= (int)savedata.m_EXPBoostValue / 100.0;
			}
			m_RankBoosted = m_Stage.IsMultiPlay() && (int)savedata.m_RankBoostCounter > 0;
			if (m_RankBoosted)
			{
				setting.m_WinRankFactor *= (int)savedata.m_RankBoostValue / 100.0;
			}
			// The player's skills, as the server had them (EQUIP_LIST); the item-up skill is in the
			// team's stats (CGNTeam.SetupStats).
			setting.m_EXPFactor *= savedata.m_SkillSystem.GetSkill(CGNSkillBase.ESkillType.SKILL_EXPUP).GetMySkillBonus(savedata);
			setting.m_WinRankFactor *= savedata.m_SkillSystem.GetSkill(CGNSkillBase.ESkillType.SKILL_RANKUP).GetMySkillBonus(savedata);
			if (m_Stage.m_GameType == CGNStageBase.EGameType.GAME_RANDOM)
			{
				setting.m_GameGold = (int)CGNGameSetting.s_GameGold;
				if (m_Rematch)
				{
					setting.m_GameGold += (int)CGNGameSetting.s_GameGoldAddByRematch;
				}
			}

			m_Rules = new CGNStageBase(m_Stage.m_GameType);
			m_Rules.m_GameSetting.CopyDataFrom(setting);
			m_Rules.m_GameSetting.m_CurrentDailyEvent = setting.m_CurrentDailyEvent;

			for (int i = 0; i < m_Addon.GetNumTeams(); i++)
			{
				CGNTeam team = m_Addon.GetTeamWithIndex(i);
				team.m_Stat.Revert();
				team.m_Stat.m_UsedItems.Clear();
				team.m_Stat.m_AddFreeOneItemUses = CGNTeamStat.GetAddFreeOneItems(team.m_Level);
				team.m_RematchSent = team.m_RematchReceived = false;
				CGNKeeper keeper = new CGNKeeper(team);
				keeper.InitScaleWithTeamData();
				keeper.InitPhysics();
				m_Keepers[team] = keeper;
			}

			if (setting.m_GameGold > 0)
			{
				m_Stage.GameGoldExtracted(setting.m_GameGold);
			}

			if (m_Random.Next(2) == 0)
			{
				m_FirstTeam = myteam;
				m_LastTeam = m_Addon.GetTeamWithIndex(1);
			}
			else
			{
				m_FirstTeam = m_Addon.GetTeamWithIndex(1);
				m_LastTeam = myteam;
			}
			m_Stage.SetFirstAndLastKickTeam(m_FirstTeam.m_UserIndex, m_LastTeam.m_UserIndex);
			ChangeState(EState.STATE_READY);
		}

		private void StartKick(int round, int inroundindex)
		{
			m_Round = round;
			m_InRoundIndex = inroundindex;
			m_DefenceSet = false;
			m_FirstTeam.InitControl();
			m_LastTeam.InitControl();
			m_Stage.SetRoundAndIndex(round, inroundindex);
			ChangeState(EState.STATE_WAITKICK);
		}

		/// <summary>
		/// The kicker is ready for his kick: the wait for it starts now.
		/// </summary>
		public void KickWaitStarted(CGNTeam team)
		{
			if (m_State == EState.STATE_WAITKICK && team == GetKickTeam())
			{
				m_StateTime = 0.0f;
			}
		}

		/// <summary>
		/// The computer's kick: a random strength from half to full and a random point of the goal,
		/// kept far enough inside it that most of its kicks' error stays in the goal. It kicks through
		/// the stage as the player does (the stage takes it once its kick is set up; until then the
		/// server tries again).
		/// </summary>
		private void AIKick(CGNTeam team)
		{
			StrTALDELORFixedPoint strength = new StrTALDELORFixedPoint(0.5f) + RandomFP() / CGNComputing.FromInt(2);
			StrTALDELORFixedPoint margin = team.m_Stat.m_CurrentData.m_KickRadius * strength * new StrTALDELORFixedPoint(0.75f);
			StrTALDELORFixedPoint low = new StrTALDELORFixedPoint(0.3f);
			StrTALDELORFixedPoint width = CGNComputing.c_GoalHalfWidth - margin;
			StrTALDELORFixedPoint height = CGNComputing.c_GoalHeight - margin - low;
			if (width < StrTALDELORFixedPoint.s_Zero)
			{
				width = StrTALDELORFixedPoint.s_Zero;
			}
			if (height < StrTALDELORFixedPoint.s_Zero)
			{
				height = StrTALDELORFixedPoint.s_Zero;
			}
			team.m_KickAim.x = width * RandomFP() * CGNComputing.FromInt(2) - width;
			team.m_KickAim.y = low + height * RandomFP();
			team.m_KickStrength = strength;
			m_Stage.KickStart(team);
		}

		/// <summary>
		/// The kicker's kick from his aim and strength: its velocity (with the random error of his
		/// kick radius and the buffs of his items), sent to the stage; the server starts computing it,
		/// and the computer keeper, if the keeper is one, chooses his defence.
		/// </summary>
		public void Kick(CGNTeam team)
		{
			if (m_State != EState.STATE_WAITKICK || team != GetKickTeam())
			{
				return;
			}

			CGNTeam keeperteam = GetKeeperTeam();
			CGNTeamStat stat = team.m_Stat;
			bool booster = stat.m_BuffManager.IsBuffOn(CGNBuffBase.EType.BUFF_KICKBOOSTER);
			bool sharp = stat.m_BuffManager.IsBuffOn(CGNBuffBase.EType.BUFF_KICKACCURACY);
			StrTALDELORFixedPoint nonbuffspeed;
			StrTALDELORFixedVector3 velocity = CGNComputing.ComputeKickVelocity(stat.m_CurrentData.m_KickSpeed, stat.m_CurrentData.m_KickRadius,
				team.m_KickAim, team.m_KickStrength, RandomInUnitDisk(), booster, sharp, out nonbuffspeed);

			m_Computing.Init(m_Keepers[team], m_Keepers[keeperteam], true);
			m_Computing.m_Ball.m_Velocity = velocity;

			CGNStageBase.CRoundResult result = m_Rules.m_aResults[m_Round - 1][m_InRoundIndex];
			result.Init();
			result.m_StartKickVelocity = velocity;
			result.m_NonBuffKickSpeed = nonbuffspeed;

			ChangeState(EState.STATE_KICKED);
			m_Stage.StartRound(velocity, nonbuffspeed, team.m_KickStrength);

			if (keeperteam.m_AIEnabled)
			{
				AIDefence(keeperteam, velocity);
			}
		}

		/// <summary>
		/// The computer keeper reacts after a short time and goes for where he sees the ball
		/// going, seen with an error that grows with the kick's speed.
		/// </summary>
		private void AIDefence(CGNTeam team, StrTALDELORFixedVector3 velocity)
		{
			StrTALDELORFixedPoint reaction = new StrTALDELORFixedPoint(0.2f) + RandomFP() / CGNComputing.FromInt(4);
			StrTALDELORFixedPoint error = new StrTALDELORFixedPoint(m_Stage.IsMultiPlay() ? 0.08f : 0.12f);
			StrTALDELORFixedVector2 noise = RandomInUnitDisk();
			StrTALDELORFixedVector3 predicted = velocity;
			predicted.x = predicted.x + noise.x * velocity.z * error;
			predicted.y = predicted.y + noise.y * velocity.z * error;
			SetDefence(team, reaction, CGNComputing.PredictCrossingPoint(predicted), predicted);
		}

		/// <summary>
		/// The player's keeper has set his defence (the stage's keeper holds it): the server takes it.
		/// </summary>
		public void Defence(CGNTeam team)
		{
			if (m_State != EState.STATE_KICKED || m_DefenceSet || team != GetKeeperTeam() || team.m_Keeper == null)
			{
				return;
			}
			CGNKeeper keeper = team.m_Keeper;
			if (keeper.m_DefenceStartTime < StrTALDELORFixedPoint.s_Zero)
			{
				return;
			}
			SetDefence(team, keeper.m_DefenceStartTime, keeper.m_DefenceTarget, keeper.m_PredictedBallVelocity);
		}

		private void SetDefence(CGNTeam team, StrTALDELORFixedPoint time, StrTALDELORFixedVector2 target, StrTALDELORFixedVector3 predicted)
		{
			m_DefenceSet = true;
			CGNKeeper keeper = m_Keepers[team];
			keeper.m_DefenceStartTime = time;
			keeper.m_DefenceTarget = target;
			keeper.m_PredictedBallVelocity = predicted;

			CGNStageBase.CRoundResult result = m_Rules.m_aResults[m_Round - 1][m_InRoundIndex];
			result.m_DefenceTime = time;
			result.m_DefenceTarget = target;
			result.m_PredictedKickVelocity = predicted;

			m_Stage.DefenceReceived(time, target, predicted);
		}

		/// <summary>
		/// The stage has played the kick to its end.
		/// </summary>
		public void ComputeEnded(CGNTeam team, CGNComputing.EStatus status)
		{
			if (m_State == EState.STATE_KICKED)
			{
				EndKick();
			}
		}

		/// <summary>
		/// The kick's result: the server computes it to the end (with the player keeper's defence,
		/// if he set one on this device), gives it to the stage, and the one-time buffs of the kick
		/// end.
		/// </summary>
		private void EndKick()
		{
			CGNTeam keeperteam = GetKeeperTeam();
			if (!m_DefenceSet && !keeperteam.m_AIEnabled)
			{
				Defence(keeperteam);
			}

			CGNComputing.EStatus status = m_Computing.SimulateToEnd();
			CGNStageBase.CRoundResult result = m_Rules.m_aResults[m_Round - 1][m_InRoundIndex];
			result.m_ServerResult1 = result.m_ServerResult2 = status;

			EndBuffs(GetKickTeam(), keeperteam);
			ChangeState(EState.STATE_ROUNDRESULT);
			m_Stage.SetRoundResult(m_Round, m_InRoundIndex, status);
		}

		private void EndBuffs(CGNTeam kicker, CGNTeam keeper)
		{
			kicker.m_Stat.m_BuffManager.m_Buffs.Remove(CGNBuffBase.EType.BUFF_KICKBOOSTER);
			kicker.m_Stat.m_BuffManager.m_Buffs.Remove(CGNBuffBase.EType.BUFF_KICKACCURACY);
			keeper.m_Stat.m_BuffManager.m_Buffs.Remove(CGNBuffBase.EType.BUFF_CATCHBOOSTER);
			if (keeper.m_Stat.m_BuffManager.m_Buffs.Remove(CGNBuffBase.EType.BUFF_CATCHBIGHAND))
			{
				SetArmAndHand(keeper, StrTALDELORFixedPoint.s_One, StrTALDELORFixedPoint.s_One);
			}
		}

		private void SetArmAndHand(CGNTeam team, StrTALDELORFixedPoint armfactor, StrTALDELORFixedPoint handfactor)
		{
			CGNKeeper keeper = m_Keepers[team];
			keeper.m_ArmLengthFactor = armfactor;
			keeper.m_HandRadFactor = handfactor;
			keeper.InitPhysics();
			m_Stage.ChangeKeeperArmAndHand(team.m_Stat, armfactor, handfactor);
		}

		/// <summary>
		/// After a round's last kick the match ends when it is decided (CGNStageBase's rules);
		/// otherwise the next kick starts.
		/// </summary>
		private void NextKick()
		{
			if (m_InRoundIndex == 0)
			{
				StartKick(m_Round, 1);
				return;
			}
			m_Rules.ComputeScore();
			if (CGNStageBase.IsMatchDecided(m_Round, m_Rules.m_TotalFirstScore.m_TotalScore, m_Rules.m_TotalLastScore.m_TotalScore))
			{
				ProcessTotalResult(false);
				return;
			}
			StartKick(m_Round + 1, 0);
		}

		/// <summary>
		/// One-time items may be used while a kick is awaited, up to the match's limit: the kick
		/// items (booster, accuracy) by its kicker, the catch items (booster, big hand) by its
		/// keeper, as they last for this kick only. The stage charges and records the item (a
		/// multiplay item beyond the free ones costs stock, then gold); an item it could not pay is
		/// not used. The catch items change the keeper's body at once.
		/// </summary>
		public void UseOneTimeItem(CGNTeam team, short itemid)
		{
			if (m_State != EState.STATE_WAITKICK)
			{
				return;
			}
			CGNTeamStat stat = team.m_Stat;
			CGNBuffBase.EType btype = CGNShopItem.GetOneTimeItemBuffType(itemid);
			if (btype == CGNBuffBase.EType.NONE || stat.m_BuffManager.IsBuffOn(btype))
			{
				return;
			}
			bool kickitem = (btype == CGNBuffBase.EType.BUFF_KICKBOOSTER || btype == CGNBuffBase.EType.BUFF_KICKACCURACY);
			if (team != (kickitem ? GetKickTeam() : GetKeeperTeam()))
			{
				return;
			}
			if (stat.m_UsedItems.Count >= m_Stage.m_GameSetting.m_NumMaxItems + CGNTeamStat.GetAddMaxOneItems(team.m_Level))
			{
				return;
			}

			int used = stat.m_UsedItems.Count;
			m_Stage.UseOneTimeItem(stat, itemid, m_Round, m_InRoundIndex);
			if (stat.m_UsedItems.Count == used)
			{
				return;
			}
			// The keeper's body is built again with the new buff (the catch booster's speed, the big
			// hand's arm and hand), here and on the stage.
			CGNKeeper keeper = m_Keepers[team];
			if (btype == CGNBuffBase.EType.BUFF_CATCHBIGHAND)
			{
				StrTALDELORFixedPoint factor = CGNComputing.FromInt(CGNGameSetting.s_BuffMagicHandMul) / CGNComputing.FromInt(CGNGameSetting.s_BuffMagicHandDiv);
				SetArmAndHand(team, factor, factor);
			}
			else if (btype == CGNBuffBase.EType.BUFF_CATCHBOOSTER)
			{
				SetArmAndHand(team, keeper.m_ArmLengthFactor, keeper.m_HandRadFactor);
			}
		}

		/// <summary>
		/// The match's total result: scores from the server's results (an abandoning player has
		/// none), rewards from CGNStageBase's rules with this match's factors, the player's record
		/// and counters updated as the server would, and all of it given to the stage.
		/// </summary>
		public void ProcessTotalResult(bool abandon)
		{
			if (m_State == EState.STATE_TOTALRESULT || m_State == EState.STATE_NONE)
			{
				return;
			}
			if (m_State == EState.STATE_MATCHING)
			{
				SetupMatch();
			}

			CGNTeam myteam = m_Addon.GetMyTeam();
			bool myfirst = myteam == m_FirstTeam;
			m_Rules.m_TotalFirstScore.m_TotalScore = 0;
			m_Rules.m_TotalLastScore.m_TotalScore = 0;
			if (abandon)
			{
				if (myfirst)
				{
					m_Rules.m_TotalFirstScore.m_TotalScore = -1;
				}
				else
				{
					m_Rules.m_TotalLastScore.m_TotalScore = -1;
				}
			}
			m_Rules.ComputeScore();
			m_Rules.ComputePoint(m_FirstTeam.m_Stat, m_LastTeam.m_Stat);
			m_Rules.DetermineTotalResult();

			CGNStageBase.StrScore myscore = myfirst ? m_Rules.m_TotalFirstScore : m_Rules.m_TotalLastScore;
			bool win = (myfirst && m_Rules.m_TotalResult == CGNStageBase.ETotalResult.FIRSTWIN) ||
				(!myfirst && m_Rules.m_TotalResult == CGNStageBase.ETotalResult.LASTWIN);
			bool draw = m_Rules.m_TotalResult == CGNStageBase.ETotalResult.DRAW;

			CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
			int serialwins = (int)savedata.m_NumSerialWins;
			int serialloses = (int)savedata.m_NumSerialLoses;
			int multigames = (int)savedata.m_NumMultiplayGames;
			if (m_Stage.IsMultiPlay())
			{
				multigames++;
				if (abandon)
				{
					savedata.m_NumAbandon = (int)savedata.m_NumAbandon + 1;
				}
				if (win)
				{
					savedata.m_NumWin = (int)savedata.m_NumWin + 1;
					serialwins++;
					serialloses = 0;
				}
				else if (draw)
				{
					savedata.m_NumDraw = (int)savedata.m_NumDraw + 1;
					serialwins = serialloses = 0;
				}
				else
				{
					savedata.m_NumLose = (int)savedata.m_NumLose + 1;
					serialloses++;
					serialwins = 0;
				}
				savedata.m_LastGameTime = CLHSTime.GetCurrentDateTime();
			}
			if (m_EXPBoosted)
			{
				savedata.m_EXPBoostCounter = (int)savedata.m_EXPBoostCounter - 1;
			}
			if (m_RankBoosted)
			{
				savedata.m_RankBoostCounter = (int)savedata.m_RankBoostCounter - 1;
			}

			int rematchgold = 0;
			if (m_Stage.m_GameType == CGNStageBase.EGameType.GAME_RANDOM)
			{
				rematchgold = (int)CGNGameSetting.s_GameGold + (int)CGNGameSetting.s_GameGoldAddByRematch;
				// Each random match tires the player by one; the alert comes when the level changes.
				int fatigue = (int)savedata.m_Fatigue + 1;
				if (CGNSaveData.GetFatigueLevel((int)savedata.m_Fatigue) != CGNSaveData.GetFatigueLevel(fatigue) && CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.SetFatigueAlert();
				}
				savedata.m_Fatigue = fatigue;
			}

			ChangeState(EState.STATE_TOTALRESULT);
			m_Stage.SetTotalResult(m_FirstTeam.m_UserIndex, m_LastTeam.m_UserIndex,
				m_Rules.m_TotalFirstScore.m_TotalScore, m_Rules.m_TotalLastScore.m_TotalScore,
				myscore.m_BaseEXP, myscore.m_TouchGoalGold, myscore.m_CatchGold,
				myscore.m_BonusEXP, myscore.m_BonusGold,
				myscore.m_TotalEXP, myscore.m_TotalEmblem, myscore.m_TotalGold,
				myscore.m_RankingPoint, serialwins, multigames, serialloses,
				0, 0, (int)savedata.m_GameCounter, myscore.m_GameGold, rematchgold);
		}

		/// <summary>
		/// The player's taunt goes to the computer, which answers with its own when it has won
		/// (an empty one otherwise).
		/// </summary>
		public void SendRidicule(CGNTeam team)
		{
			if (m_State != EState.STATE_TOTALRESULT)
			{
				return;
			}
			CGNTeam other = m_Addon.GetOtherTeam(team);
			bool otherfirst = other == m_FirstTeam;
			bool otherwon = (otherfirst && m_Rules.m_TotalResult == CGNStageBase.ETotalResult.FIRSTWIN) ||
				(!otherfirst && m_Rules.m_TotalResult == CGNStageBase.ETotalResult.LASTWIN);
			string message = string.Empty;
			if (otherwon)
			{
				message = other.m_RidiculeMessage;
				if (string.IsNullOrEmpty(message) && CGNRidicule.s_Ridicules.Count > 0)
				{
					message = CGNRidicule.s_Ridicules[m_Random.Next(CGNRidicule.s_Ridicules.Count)];
				}
			}
			m_Stage.SetRidicule(other, message, other.m_NickFont);
		}

		/// <summary>
		/// The computer answers the player's emoticon with the same one.
		/// </summary>
		public void SendEmoticon(CGNTeam team, int code)
		{
			CGNTeam other = m_Addon.GetOtherTeam(team);
			if (other != null && other.m_AIEnabled)
			{
				m_Stage.SetEmoticon(other, code);
			}
		}

		/// <summary>
		/// The computer takes every rematch the player asks for when he has the rematch's entry
		/// gold: the match starts again, with that entry gold.
		/// </summary>
		public void SendRematch(CGNTeam team, int code)
		{
			if (m_State != EState.STATE_TOTALRESULT || code != 1)
			{
				return;
			}
			// The rematch's entry gold must be there.
			CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
			if (m_Stage.m_GameType == CGNStageBase.EGameType.GAME_RANDOM &&
			    (int)savedata.m_Gold < (int)CGNGameSetting.s_GameGold + (int)CGNGameSetting.s_GameGoldAddByRematch)
			{
				m_Stage.RematchStart(-1);
				return;
			}
			m_Rematch = true;
			m_Stage.RematchStart(1);
			ChangeState(EState.STATE_MATCHING);
		}

		private StrTALDELORFixedPoint RandomFP()
		{
			return new StrTALDELORFixedPoint((float)m_Random.NextDouble());
		}

		private StrTALDELORFixedVector2 RandomInUnitDisk()
		{
			double angle = m_Random.NextDouble() * Math.PI * 2.0;
			double radius = Math.Sqrt(m_Random.NextDouble());
			StrTALDELORFixedVector2 point = StrTALDELORFixedVector2.zero;
			point.x = new StrTALDELORFixedPoint((float)(Math.Cos(angle) * radius));
			point.y = new StrTALDELORFixedPoint((float)(Math.Sin(angle) * radius));
			return point;
		}
	}

	public CVirtualServer m_VirtualServer;
	/// <summary>The player's team (index 0) and the computer's (index 1).</summary>
	public List<CGNTeam> m_Teams = new List<CGNTeam>();

	public CGNStageClientAddonSingle(CGNStageClient owner) : base(owner)
	{
		m_VirtualServer = new CVirtualServer(this);
	}

	public override void Start()
	{
		m_Teams.Clear();
		CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
		long myindex = CLHSNetworkPlayerManagerBase.s_MyUserIndex;

		CGNTeam myteam = new CGNTeam(myindex, m_Owner);
		myteam.m_NetworkID = 1;
		myteam.SetupWithSaveData(savedata);
		myteam.AIOff();
		m_Teams.Add(myteam);

		// The computer's index differs from the player's whatever it is.
		CGNTeam mob = new CGNTeam(-(myindex + 1), m_Owner);
		mob.m_NetworkID = 2;
		MakeMob(mob, savedata);
		m_Teams.Add(mob);

		m_VirtualServer.Start();
	}

	/// <summary>
	/// The computer opponent: a dummy user's nickname, a random look and portrait, wearing random
	/// items that fit it. In a multiplay match it has the player's level and stats; in training it
	/// is weaker.
	/// </summary>
	private void MakeMob(CGNTeam mob, CGNSaveData mydata)
	{
		System.Random random = m_VirtualServer.m_Random;
		CGNSaveData mobdata = new CGNSaveData();
		bool training = !m_Owner.IsMultiPlay();
		int level = (int)mydata.m_Level;
		mobdata.m_Level = training ? Math.Max(1, level - 2) : level;
		mobdata.m_PowerLevel = training ? 1 : (int)mydata.m_PowerLevel;
		mobdata.m_AgilityLevel = training ? 1 : (int)mydata.m_AgilityLevel;
		mobdata.m_BackNumber = random.Next(1, 100);
		int chartype = random.Next(2);
		mobdata.m_Sex = (chartype == 0) ? CGNSaveData.ESex.SEX_MALE : CGNSaveData.ESex.SEX_FEMALE;
		int iconindex = random.Next(1, 31);

		if (CGNShopItemManager.s_Singleton.m_Value != null)
		{
			int[] equips = new int[CGNShopItem.c_NumParts];
			int tier = Math.Min(5, 1 + (int)mobdata.m_Level / 10);
			CGNCharacter.WearRandomEquips(equips, mobdata.m_Sex, (int)mobdata.m_Level, (int)mobdata.m_PowerLevel, (int)mobdata.m_AgilityLevel, tier);
			for (int i = 0; i < equips.Length; i++)
			{
				CGNShopItem.DecodePartEquip(out mobdata.m_aPartItemIndices[i], out mobdata.m_aPartItemVariations[i], equips[i]);
			}
		}

		string nickname = "CPU";
		string[] names = CGNStageServerCommon.s_DummyRankUsers;
		if (names != null && names.Length > 0)
		{
			nickname = names[random.Next(names.Length)];
		}
		mobdata.m_NickName = nickname;
		mob.SetupMob(nickname, mobdata, iconindex, chartype, 0);
	}

	public override void Dispose()
	{
		m_VirtualServer.Dispose();
		for (int i = 0; i < m_Teams.Count; i++)
		{
			if (m_Teams[i].m_Keeper != null)
			{
				m_Teams[i].m_Keeper.Dispose();
				m_Teams[i].m_Keeper = null;
			}
		}
		m_Teams.Clear();
	}

	public override void Update()
	{
		m_VirtualServer.Update(CLHSTime.s_DeltaTime);
	}

	public override void ComputeIsEnded(CGNTeam team, CGNComputing.EStatus status)
	{
		m_VirtualServer.ComputeEnded(team, status);
	}

	public override void WaitKickStarted(CGNTeam team)
	{
		m_VirtualServer.KickWaitStarted(team);
	}

	public override void KickStart(CGNTeam team)
	{
		m_VirtualServer.Kick(team);
	}

	public override void KeeperReady(CGNTeam team)
	{
		m_VirtualServer.Defence(team);
	}

	public override int GetNumTeams()
	{
		return m_Teams.Count;
	}

	public override CGNTeam GetTeam(long userindex)
	{
		for (int i = 0; i < m_Teams.Count; i++)
		{
			if (m_Teams[i].m_UserIndex == userindex)
			{
				return m_Teams[i];
			}
		}
		return null;
	}

	public override CGNTeam GetTeamWithIndex(int index)
	{
		return (index >= 0 && index < m_Teams.Count) ? m_Teams[index] : null;
	}

	public override CGNTeam GetMyTeam()
	{
		return GetTeamWithIndex(0);
	}

	public CGNTeam GetOtherTeam(CGNTeam team)
	{
		for (int i = 0; i < m_Teams.Count; i++)
		{
			if (m_Teams[i] != team)
			{
				return m_Teams[i];
			}
		}
		return null;
	}

	public override void SendRidicule(CGNTeam team)
	{
		m_VirtualServer.SendRidicule(team);
	}

	public override void ProcessCommand_UseOneTimeItem(CGNTeam team, Int16 itemid)
	{
		m_VirtualServer.UseOneTimeItem(team, itemid);
	}

	public override void SendEmoticon(CGNTeam team, int code)
	{
		m_VirtualServer.SendEmoticon(team, code);
	}

	public override void SendRematch(CGNTeam team, int code)
	{
		m_VirtualServer.SendRematch(team, code);
	}
}

/// <summary>
/// The stage's link to a match on the game server. This program starts no network match; only
/// what CGNTeamManagerBase uses is here: the kick result this client sent, resent when the server
/// rejects it.
/// </summary>
public abstract class CGNStageClientAddonNetwork : CGNStageClient.CStageAddon
{
	public CGNComputing.EStatus m_SendingComputeResult = CGNComputing.EStatus.STATUS_NONE;

	public CGNStageClientAddonNetwork(CGNStageClient owner) : base(owner)
	{
	}

	/// <summary>
	/// Sends the result of the current kick, as this client computed it, to the server.
	/// </summary>
	public void SendResultPacket(CGNTeam team, CGNComputing.EStatus result)
	{
		m_SendingComputeResult = result;
		Dictionary<byte, object> packet = new Dictionary<byte, object>();
		packet[(byte)CGNPacket.EPacketParam.PARAM_INT1] = m_Owner.m_CurrentInfo.m_CurrentRound;
		packet[(byte)CGNPacket.EPacketParam.PARAM_INT2] = m_Owner.m_CurrentInfo.m_InRoundIndex;
		packet[(byte)CGNPacket.EPacketParam.PARAM_INT3] = (int)result;
		CLHSNetworkPlayerManagerBase.SendPacket(team, (int)CGNPacket.EC2SPacket.PACKET_ROUNDRESULT, packet);
	}
}
