/*
 * Handles server messages for a penalty-kick match stage on the client: it re-runs the local kick
 * simulation with received parameters, applies the final match result to scores and save data,
 * checks achievements, and drives rematch requests, emoticons, one-time item use and billing
 * callbacks. Most entry points first drop the message when either keeper is missing, and the
 * per-kick ones also drop it when its round and in-round index differ from m_CurrentInfo. Per-kick
 * results sit in m_aResults, read as [m_CurrentRound - 1][index] during play but as [r][index]
 * with r counting from zero in SetStageInfoData. A rematch moves through SendRematch,
 * RematchReceived or RematchTimeout, then RematchStart, and PurchaseDirectBilling sets
 * m_InPurchase, which CMMBillingSuccess and CMMBillingFailed clear.
 */
using System;
using System.Collections.Generic;
using TALDELOR;
using UnityEngine;

public partial class CGNStageClient : CGNStageBase, IDisposable
{
	/// <summary>
	/// Stores the received kick parameters in the current kick's result, re-initialises m_Computing
	/// with the same kicker and keeper owners, loads those parameters into ball and keeper, and
	/// simulates again, passing the total computing time the previous run had reached.
	/// </summary>
	public void Recompute(int round, int inroundindex, StrTALDELORFixedVector3 kickvel, StrTALDELORFixedPoint nonbuffspeed,
	                      StrTALDELORFixedPoint defencetime, StrTALDELORFixedVector2 defencetarget, StrTALDELORFixedVector3 predictedballvel)
	{
		// Messages meant for a different kick are ignored, so a late packet cannot overwrite the
		// current kick's parameters.
		if (round != m_CurrentInfo.m_CurrentRound || inroundindex != m_CurrentInfo.m_InRoundIndex)
		{
			return;
		}
		
		if (m_FirstKeeper == null || m_LastKeeper == null)
		{
			return;
		}

		// The round is one-based here: round 1, index 0 reads m_aResults[0][0].
		CGNStageBase.CRoundResult roundResult = m_aResults[m_CurrentInfo.m_CurrentRound - 1][m_CurrentInfo.m_InRoundIndex];
		roundResult.m_StartKickVelocity = kickvel;
		roundResult.m_NonBuffKickSpeed = nonbuffspeed;
		roundResult.m_DefenceTime = defencetime;
		roundResult.m_DefenceTarget = defencetarget;
		roundResult.m_PredictedKickVelocity = predictedballvel;
		
		// Read before Init so that Simulate receives the time from the run in progress rather than
		// whatever Init leaves behind.
		StrTALDELORFixedPoint prevTime = m_Computing.m_TotalComputingTime;
		m_Computing.Init(m_Computing.m_CurrentKicker.m_Owner, m_Computing.m_CurrentKeeper.m_Owner, false);
		m_Computing.m_Ball.m_Velocity = roundResult.m_StartKickVelocity;
		m_Computing.m_NonBuffKickSpeed = roundResult.m_NonBuffKickSpeed;
		m_Computing.m_CurrentKeeper.m_DefenceTarget = roundResult.m_DefenceTarget;
		m_Computing.m_CurrentKeeper.m_PredictedBallVelocity = roundResult.m_PredictedKickVelocity;
		m_Computing.m_CurrentKeeper.m_DefenceStartTime = roundResult.m_DefenceTime;
		// Cleared so the re-run starts with no automatic defence already under way.
		m_Computing.m_CurrentKeeper.m_AutoDefenceStarted = false;
		
		ComputeIsStarted();
		
		m_Computing.Simulate(prevTime, true);
	}

	/// <summary>
	/// Applies the server's final match result: the score is recomputed locally and compared, then
	/// the server's scores and rewards are written and added to the save data, and either a last
	/// replay or the total result screen follows.
	/// </summary>
	public void SetTotalResult(long firstuser, long lastuser, int firstscore, int lastscore,
	                           int basicexp, int touchgoalgold, int catchgold,
	                           int bonusexp, int bonusgold,
	                           int totalexp, int totalemblem, int totalgold,
	                           int rankpoint, int numserwins, int nummultgames, int numserloses,
	                           int numlottery, int lotterygold, int gamecount, int gamegold, int rematchgold)
	{
		if (m_FirstKeeper == null || m_LastKeeper == null)
		{
			return;
		}
		
		m_NextMatchFullPower = false;

		BackupAndResetLastConnectedInfos();

		// Added rather than assigned, so lotteries from several results accumulate.
		m_NumLotteriesAfterTotalResult += numlottery;

		m_RematchGold = rematchgold;
		
		ComputeScore();
		ComputePoint(m_FirstKickTeam.m_Stat, m_LastKickTeam.m_Stat);
		
		// A mismatch is only reported when both server scores are non-negative; for example local
		// 3/2 against server 2/2 shows the message, while a server score of -1 does not.
		if (m_TotalFirstScore.m_TotalScore != firstscore ||
		    m_TotalLastScore.m_TotalScore != lastscore)
		{
			if (firstscore >= 0 && lastscore >= 0)
			{
				CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Score is mismatch: my: {0}/{1}, server: {2}/{3}",
				                             m_TotalFirstScore.m_TotalScore, m_TotalLastScore.m_TotalScore, firstscore, lastscore);
			}
		}

		// The server's scores replace the locally computed ones whether or not they matched.
		m_TotalFirstScore.m_TotalScore = firstscore;
		m_TotalLastScore.m_TotalScore = lastscore;

		// Rewards go only into the score block of the side the local keeper plays; the other
		// side's block keeps its earlier values.
		if (m_FirstKeeper == m_MyKeeper)
		{
			m_TotalFirstScore.m_BaseEXP = basicexp;
			m_TotalFirstScore.m_TouchGoalGold = touchgoalgold;
			m_TotalFirstScore.m_CatchGold = catchgold;
			m_TotalFirstScore.m_BonusEXP = bonusexp;
			m_TotalFirstScore.m_BonusGold = bonusgold;
			m_TotalFirstScore.m_TotalEXP = totalexp;
			m_TotalFirstScore.m_TotalEmblem = totalemblem;
			m_TotalFirstScore.m_TotalGold = totalgold;
			m_TotalFirstScore.m_RankingPoint = rankpoint;
			m_TotalFirstScore.m_GameGold = gamegold;
		}
		else
		{
			m_TotalLastScore.m_BaseEXP = basicexp;
			m_TotalLastScore.m_TouchGoalGold = touchgoalgold;
			m_TotalLastScore.m_CatchGold = catchgold;
			m_TotalLastScore.m_BonusEXP = bonusexp;
			m_TotalLastScore.m_BonusGold = bonusgold;
			m_TotalLastScore.m_TotalEXP = totalexp;
			m_TotalLastScore.m_TotalEmblem = totalemblem;
			m_TotalLastScore.m_TotalGold = totalgold;
			m_TotalLastScore.m_RankingPoint = rankpoint;
			m_TotalLastScore.m_GameGold = gamegold;
		}

		CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;
		
		// Old and current EXP both hold the pre-reward value and m_NewEXP the post-reward one;
		// with EXP 100 and totalexp 30 they become 100 and 130, and the level is derived from 130.
		m_OldEXP = m_CurrentEXP = (int)saveData.m_EXP;
		saveData.m_Emblem = (StrTALDELOREncryptedInt)((int)saveData.m_Emblem + totalemblem);
		// Gold grows by three amounts together, for example totalgold 50, gamegold 20 and
		// lotterygold 10 add 80.
		saveData.m_Gold = (StrTALDELOREncryptedInt)((int)saveData.m_Gold + (totalgold + gamegold + lotterygold));
		saveData.m_EXP = (StrTALDELOREncryptedInt)((int)saveData.m_EXP + totalexp);
		m_NewEXP = (int)saveData.m_EXP;
		saveData.m_Level = (StrTALDELOREncryptedInt)CGNSaveData.GetLevelFromEXP((int)saveData.m_EXP);
		// These counters are set to the server's absolute values, not incremented.
		saveData.m_NumSerialWins = (StrTALDELOREncryptedInt)numserwins;
		saveData.m_NumMultiplayGames = (StrTALDELOREncryptedInt)nummultgames;
		saveData.m_NumSerialLoses = (StrTALDELOREncryptedInt)numserloses;
		saveData.m_GameCounter = (StrTALDELOREncryptedInt)gamecount;

		if (m_FirstKeeper != null)
		{
			m_FirstKeeper.InitScaleWithTeamData();
		}
		if (m_LastKeeper != null)
		{
			m_LastKeeper.InitScaleWithTeamData();
		}

		DetermineTotalResult();
		
		// In result status with both scores valid, a last replay of the current kick is started
		// instead of the total result screen, and the method returns before StartTotalResult.
		if (m_Status == CGNStageBase.EStatus.STATUS_RESULT && m_TotalFirstScore.m_TotalScore >= 0 && m_TotalLastScore.m_TotalScore >= 0)
		{
			m_LastReplaying = true;
			// Random.value lies in [0, 1], so the product lies in [0, 2.9] and truncation yields
			// camera mode 0, 1 or 2, the three cases SetupLastReplayCamera handles; 0.7 gives 2.03
			// and mode 2.
			m_LastReplayCameraMode = (int)(UnityEngine.Random.value * 2.9f);
			m_LastReplayTime = 0.0f;

			if (m_SuccessMusic != null)
			{
				m_SuccessMusic.Pause();
			}
			if (m_FailMusic != null)
			{
				m_FailMusic.Pause();
			}
			if (m_FanSound != null)
			{
				m_FanSound.Pause();
			}

			m_CheerUpPanel.SetActive(false);
			m_FailPanel.SetActive(false);

			m_GoalSign.Hide();
			m_NoGoalSign.Hide();

			CGNStageBase.CRoundResult roundResult = m_aResults[m_CurrentInfo.m_CurrentRound - 1][m_CurrentInfo.m_InRoundIndex];
			// The current round and index are passed, so Recompute's own round check always
			// accepts this call and replays the stored parameters.
			Recompute(m_CurrentInfo.m_CurrentRound, m_CurrentInfo.m_InRoundIndex,
			          roundResult.m_StartKickVelocity, roundResult.m_NonBuffKickSpeed,
			          roundResult.m_DefenceTime, roundResult.m_DefenceTarget, roundResult.m_PredictedKickVelocity);

			return;
		}
		
		StartTotalResult();
	}

	/// <summary>
	/// Whatever button closes the dialog, the player is sent back to the character view.
	/// </summary>
	private void TotalResultDroppedResultFunc(CLHSUIDialog.EModalResult result)
	{
		m_Owner.ReturnToCharView(true);
	}

	/// <summary>
	/// Shows a modal, confirm-only box whose text is looked up from the "totalresultdropped" key
	/// because m_ConvertToOutString is set.
	/// </summary>
	public void TotalResultIsDropped()
	{
		CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
		param.Init();
		param.m_UICamera = m_UICamera.GetComponent<UICamera>();
		param.m_ConfirmButton = true;
		param.m_X = param.m_Y = 0.0f;
		param.m_Color = Color.red;
		param.m_Width = 300.0f;
		param.m_Height = 200.0f;
		param.m_Modal = true;
		param.m_ConvertToOutString = true;
		CLHSNGUIMessageBox.ShowMessage("totalresultdropped", param, TotalResultDroppedResultFunc, null);
	}

	/// <summary>
	/// Forwards an ignored defence to both teams, but only for the kick currently in play.
	/// </summary>
	public void DefenceIgnored(int round, int inroundindex)
	{
		if (m_CurrentInfo.m_CurrentRound != round || m_CurrentInfo.m_InRoundIndex != inroundindex)
		{
			return;
		}
		
		if (m_FirstKeeper == null || m_LastKeeper == null)
		{
			return;
		}
		
		m_FirstKickTeam.DefenceIgnored();
		m_LastKickTeam.DefenceIgnored();
	}

	public void ProcessResponse_UseOneTimeItem(CGNPacket.EReturnCode errcode, Int16 itemid)
	{
	}

	/// <summary>
	/// Runs the post-game achievement and ranking updates once per game; single play and friend
	/// matches return before the flag is set.
	/// </summary>
	public void ProcessGameResult()
	{
		if (m_GameResultProcessed)
		{
			return;
		}

		if (!IsMultiPlay() || m_GameType == EGameType.GAME_FRIENDMATCH)
		{
			return;
		}
		
		m_NewAchievement = null;
		
		// The score blocks are chosen by which side the local keeper plays, so myscore always
		// holds the local player's rewards.
		CGNStageBase.StrScore myscore, yourscore;
		
		if (m_FirstKeeper == m_MyKeeper)
		{
			myscore = m_TotalFirstScore;
			yourscore = m_TotalLastScore;
		}
		else
		{
			myscore = m_TotalLastScore;
			yourscore = m_TotalFirstScore;
		}
		
		CLHSAchievementManager achievement = CGNGame.s_Singleton.m_Value.m_AchievementManager;
		CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;
		
		// Each achievement's reached state is reset before the outcome check, so the growth check
		// further down sees only what this game added.
		for (int i = 0; i < achievement.m_Achievements.Count; i++)
		{
			CGNAchievementBase one = (CGNAchievementBase)achievement.m_Achievements[i];
			one.CheckResetReached();
		}
		
		// A win needs the local side to score more; for example, playing the last side and losing
		// 2 to 3 on the first side's count is a win here. Equal scores and losses fall to the else
		// branch.
		if ((m_FirstKeeper == m_MyKeeper && m_TotalFirstScore.m_TotalScore > m_TotalLastScore.m_TotalScore) ||
		    (m_LastKeeper == m_MyKeeper && m_TotalFirstScore.m_TotalScore < m_TotalLastScore.m_TotalScore))
		{
			CLHSAchievementBase achievementBase = achievement.GetAchievement("randperfgame");
			// Whether this achievement was already reached is sampled before the check so that
			// only its first reach in this call opens the payment discount UI.
			bool alreadyreached = !(achievementBase.m_CurrentData.m_TargetReachedCount == 0);
			
			achievement.CheckAchievement((int)CGNAchievementBase.ECode.CODE_WIN, this,
				(int)saveData.m_NumMultiplayGames, (int)saveData.m_NumSerialWins);
			
			if (!alreadyreached && achievementBase.m_CurrentData.m_TargetReachedCount != 0)
			{
				if (CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.m_ShowPaymentDiscountUI = true;
				}
			}
		}
		else
		{
			if (m_TotalFirstScore.m_TotalScore == m_TotalLastScore.m_TotalScore)
			{
				achievement.CheckAchievement((int)CGNAchievementBase.ECode.CODE_DRAW, this,
					(int)saveData.m_NumMultiplayGames, (int)saveData.m_NumSerialWins);
			}
			else
			{
				achievement.CheckAchievement((int)CGNAchievementBase.ECode.CODE_LOSE, this,
					(int)saveData.m_NumMultiplayGames, (int)saveData.m_NumSerialWins);
				
				// Uses the serial-lose count written from the server in SetTotalResult; the potion
				// discount UI opens only at exactly 3.
				if ((int)saveData.m_NumSerialLoses == 3 && CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.m_ShowPotionDiscountUI = true;
				}
			}
		}
		
		for (int i = 0; i < achievement.m_Achievements.Count; i++)
		{
			CGNAchievementBase one = (CGNAchievementBase)achievement.m_Achievements[i];
			// Any achievement whose remaining award count grew is logged; when several grew, the
			// last one in the list is kept in m_NewAchievement.
			if (one.m_CurrentData.m_RemainedAwardCount > one.m_OldData.m_RemainedAwardCount)
			{
				Debug.Log(string.Format("Achievement {0}: {1}", one.m_Name, one.m_CurrentData.m_RemainedAwardCount));
				m_NewAchievement = one;
			}
		}

		CGNTeamManagerBase manager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

		// A ranking point of zero submits nothing.
		if (myscore.m_RankingPoint != 0)
		{
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
				CLHSFrameworkBase.FrameworkCoroutine(
					CGNRankingManager.s_Singleton.m_Value.AddMyScore(myscore.m_RankingPoint, saveData.GetLevel())));
		}

		// Set before the achievement upload is started, so a repeated call returns early even
		// while that coroutine runs.
		m_GameResultProcessed = true;
		
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
			CLHSFrameworkBase.FrameworkCoroutine(
			manager.SendChangedAchievements()));
	}
	
	/// <summary>
	/// Receives the server's per-kick results for every round; stageinfodata needs two entries per
	/// round, [r*2] for index 0 and [r*2+1] for index 1, so round r = 2 reads entries 4 and 5.
	/// </summary>
	public void SetStageInfoData(int round, int inroundindex, int[] stageinfodata)
	{
		if (m_FirstKeeper == null || m_LastKeeper == null)
		{
			return;
		}
		
		m_FirstKeeper.m_Owner.InitControl();
		m_LastKeeper.m_Owner.InitControl();
		
		SetRoundAndIndex(round, inroundindex);
		
		for (int r = 0; r < CGNStageBase.s_MaxRounds; r++)
		{
			CGNStageBase.CRoundResult firstResult = m_aResults[r][0];
			CGNStageBase.CRoundResult secondResult = m_aResults[r][0];
			CGNComputing.EStatus status1 = (CGNComputing.EStatus)stageinfodata[r * 2];
			// Both local variables refer to slot [r][0], so that one slot gets status1 in both
			// ServerResult1 and ServerResult2.
			secondResult.m_ServerResult2 = firstResult.m_ServerResult1 = status1;
			
			CGNStageBase.CRoundResult lastfirstResult = m_aResults[r][1];
			CGNStageBase.CRoundResult lastsecondResult = m_aResults[r][1];
			CGNComputing.EStatus status2 = (CGNComputing.EStatus)stageinfodata[r * 2 + 1];
			lastsecondResult.m_ServerResult2 = lastfirstResult.m_ServerResult1 = status2;
		}
		
		m_CurrentInfo.m_CurrentRound = 0;
		CheckRoundProceeded();
	}

	/// <summary>
	/// Handles the answer to the power-up query: no result is ignored, Yes starts the full-power
	/// purchase and the rematch is then sent from CMMBillingSuccess, and every other result sends a
	/// normal rematch request.
	/// </summary>
	private void OneFullPowerupResultFunc(CLHSUIDialog.EModalResult result)
	{
		if (result == CLHSUIDialog.EModalResult.MR_NONE)
		{
			return;
		}
		
		if (result == CLHSUIDialog.EModalResult.MR_YES)
		{
			PurchaseDirectBilling(GNFivePackBilling.s_DBillCode_FullPower);
			return;
		}

		m_NextMatchFullPower = false;

		m_RematchRequestGroup.SetActive(true);
		
		// Button and label are left alone when rematch was disabled for lack of gold; the request
		// still goes out.
		if (!m_RematchDisabledByLackOfGold)
		{
			m_RematchButton.m_Component.isEnabled = false;
			m_RematchRequestLabel.m_Component.text =
				CLHSOutStringManager.s_Singleton.GetOutString("rematch_sent");
		}

		m_Addon.SendRematch(m_MyKeeper.m_Owner, 1);
	}

	/// <summary>
	/// Marks the team as having sent a rematch code; code 1 is a request and any other code hides
	/// the local request group, and the code is then forwarded through m_Addon.
	/// </summary>
	public void SendRematch(CGNTeam team, int code)
	{
		if (!IsMultiPlay())
		{
			return;
		}
		
		team.m_RematchSent = true;

		if (code == 1)
		{
			if (team == m_MyKeeper.m_Owner)
			{
				// Only a local player whose side won skips the power-up offer; any other total
				// result shows the query and returns, leaving the dialog callback to send the
				// request.
				bool bypass = (m_TotalResult == ETotalResult.FIRSTWIN && m_MyKeeper == m_FirstKeeper) ||
					(m_TotalResult == ETotalResult.LASTWIN && m_MyKeeper == m_LastKeeper);
				if (!bypass)
				{
					CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
					param.Init();
					param.m_UICamera = m_UICamera.GetComponent<UICamera>();
					param.m_YesButton = true;
					param.m_YesButtonText = CLHSOutStringManager.s_Singleton.GetOutString("rematch_powerup");
					param.m_NoButton = true;
					param.m_NoButtonText = CLHSOutStringManager.s_Singleton.GetOutString("rematch_normal");
					param.m_CancelButton = true;
					param.m_X = param.m_Y = 0.0f;
					param.m_Width = 400.0f;
					param.m_Height = 200.0f;
					param.m_Modal = true;
					CLHSNGUIMessageBox.ShowMessage("query_onepowerup", param, this.OneFullPowerupResultFunc, null);
					return;
				}

				m_RematchRequestGroup.SetActive(true);
				
				if (!m_RematchDisabledByLackOfGold)
				{
					m_RematchButton.m_Component.isEnabled = false;
					m_RematchRequestLabel.m_Component.text =
						CLHSOutStringManager.s_Singleton.GetOutString("rematch_sent");
				}
			}
		}
		else
		{
			if (team == m_MyKeeper.m_Owner)
			{
				m_RematchRequestGroup.SetActive(false);
			}
		}
		
		m_Addon.SendRematch(team, code);
	}

	public void SendRidiculeComplaint()
	{
		if (m_MyKeeper == null || m_MyKeeper.m_Owner == null)
		{
			return;
		}
		
		// The complaint always targets the other kick team from the local player's.
		CGNTeam ridiculeteam = (m_MyKeeper.m_Owner == m_FirstKickTeam) ? m_LastKickTeam : m_FirstKickTeam;
		if (ridiculeteam == null)
		{
			return;
		}
		
		Dictionary<byte, object> sendPacket = new Dictionary<byte, object>();
		// The first int parameter carries the index of the opponent's user.
		sendPacket[(byte)CGNPacket.EPacketParam.PARAM_INT1] = ridiculeteam.m_UserIndex;
		
		// Disabled as the packet goes out, so a repeated tap cannot send a second complaint.
		m_RidiculeComplaintButton.m_Component.isEnabled = false;
		
		CLHSNetworkPlayerManagerBase.SendPacket(m_MyKeeper.m_Owner, (int)CGNPacket.EC2SPacket.PACKET_RIDICULE_COMPLAINT, sendPacket);
	}

	/// <summary>
	/// Rematch flags and a timer of 10 are placed on the team opposite the sender; code 1 from the
	/// opponent enables accepting, code 1 from the local team changes no UI, and any other code is
	/// handled as a rejection.
	/// </summary>
	public void RematchReceived(CGNTeam sentteam, int code)
	{
		CGNTeam oppositeteam = (sentteam == m_FirstKickTeam) ? m_LastKickTeam : m_FirstKickTeam;
		
		oppositeteam.m_RematchReceived = true;
		oppositeteam.m_RematchTimer = 10.0f;
		
		if (code == 1)
		{
			if (sentteam != m_MyKeeper.m_Owner)
			{
				m_RematchRequestGroup.SetActive(true);
				
				if (!m_RematchDisabledByLackOfGold)
				{
					m_RematchButton.m_Component.isEnabled = true;
					m_RematchRequestLabel.m_Component.text =
						CLHSOutStringManager.s_Singleton.GetOutString("rematch_received");
				}
			}
		}
		else
		{
			RematchStart(-1);
		}
	}
	
	/// <summary>
	/// Disconnects whichever team timed out; only the local team's timeout updates the rematch UI.
	/// </summary>
	public void RematchTimeout(CGNTeam team)
	{
		if (team == m_MyKeeper.m_Owner)
		{
			if (!m_RematchDisabledByLackOfGold)
			{
				m_RematchButton.m_Component.isEnabled = false;
				m_RematchRequestLabel.m_Component.text =
					CLHSOutStringManager.s_Singleton.GetOutString("rematch_timeout");
			}
		}
		
		CLHSNetworkPlayerManagerBase.Disconnect();
	}

	/// <summary>
	/// Stops buffs and body and ball effects on both keepers; both keepers must be non-null. Ball
	/// effects are nulled after stopping so a later call skips them.
	/// </summary>
	private void ClearAllBuffAndEffects()
	{
		m_FirstKeeper.m_Owner.m_Stat.m_BuffManager.ClearAllBuffs();
		m_FirstKeeper.ClearBodyEffects();
		
		m_LastKeeper.m_Owner.m_Stat.m_BuffManager.ClearAllBuffs();
		m_LastKeeper.ClearBodyEffects();
		
		if (m_BallPowerupEffect != null)
		{
			m_BallPowerupEffect.Stop();
		}
		m_BallPowerupEffect = null;
		if (m_BallAccuracyEffect != null)
		{
			m_BallAccuracyEffect.Stop();
		}
		m_BallAccuracyEffect = null;
		
		m_TimerSound.Pause();
	}

	/// <summary>
	/// Destroys the first child found under the character's master object named c_WinEffectName;
	/// nothing happens when none exists.
	/// </summary>
	private void RemoveCharEffects(CGNCharacter ch)
	{
		if (ch == null || ch.m_MasterGameObject == null)
		{
			return;
		}
		
		Transform transform = CLHSUtilFuncs.FindTransformRecursively(ch.m_MasterGameObject.transform, c_WinEffectName);
		if (transform != null)
		{
			GameObject one = transform.gameObject;
			transform = null;
			CLHSUtilFuncs.DestroyGameObject(ref one);
		}
	}
	
	/// <summary>
	/// Code 1 resets the stage for a new match; any other code only shows the rejection text.
	/// </summary>
	public void RematchStart(int code)
	{
		if (code != 1)
		{
			m_RematchRequestGroup.SetActive(true);
			if (!m_RematchDisabledByLackOfGold)
			{
				m_RematchButton.m_Component.isEnabled = false;
				m_RematchRequestLabel.m_Component.text =
					CLHSOutStringManager.s_Singleton.GetOutString("rematch_rejected");
			}
		}
		else
		{
			InitCommon();
	
			// The m_Backuped values are copied back into the static last-connected fields for the
			// next match.
			CLHSNetworkPlayerManagerBase.s_LastConnectedMasterServerIP = m_BackupedMasterServerIP;
			CLHSNetworkPlayerManagerBase.s_LastConnectedGameServerIPPort = m_BackupedGameServerIPPort;
			CLHSNetworkPlayerManagerBase.s_LastConnectedRoomName = m_BackupedRoomName;
			
			m_FirstKeeper.m_Owner.InitControl();
			m_LastKeeper.m_Owner.InitControl();
			
			m_Owner.m_MainCamera.animation.Stop();
			
			InitCamera();
			
			m_TotalResultPanel.SetActive(false);
			m_WinLosePanel.m_GameObject.SetActive(false);
			
			m_FirstKeeper.SetActiveVisualOnly(false);
			m_LastKeeper.SetActiveVisualOnly(false);
			
			// Clearing used items restarts the free item allowance counted in UseOneTimeItem.
			ClearAllBuffAndEffects();
			m_FirstKeeper.m_Owner.m_Stat.m_UsedItems.Clear();
			m_LastKeeper.m_Owner.m_Stat.m_UsedItems.Clear();

			// Win effects are destroyed before body effects are rebuilt for the new match.
			RemoveCharEffects(m_FirstKeeper);
			RemoveCharEffects(m_LastKeeper);

			m_FirstKeeper.InitBodyEffects();
			m_LastKeeper.InitBodyEffects();

			InitBallEffects();

			if (m_BattleMusic != null)
			{
				m_BattleMusic.Play();
			}
			
			if (m_FanLoopSound != null)
			{
				m_FanLoopSound.Play();
			}
			
			ShowWaitingUI();
		}
	}

	/// <summary>
	/// Records the emoticon and shows it on the sender's side; the sound pans -0.5 for the first
	/// team, 0.5 for the last and 0 for any other team.
	/// </summary>
	public void SetEmoticon(CGNTeam team, int code)
	{
		team.m_Stat.m_CurrentEmoticon = code;
		team.m_Stat.m_EmoticonSent = true;

		float panvalue = 0.0f;
		if (team == m_FirstKickTeam)
		{
			panvalue = -0.5f;
			m_FirstTeamEmoticonUI.SetEmoticon(code);
		}
		else if (team == m_LastKickTeam)
		{
			panvalue = 0.5f;
			m_LastTeamEmoticonUI.SetEmoticon(code);
		}

		CGNEmoticon emoticon = CGNShopItemManager.s_Singleton.m_Value.GetEmoticon(code);
		// An unknown emoticon code still updates the stat and UI but plays no sound.
		if (emoticon != null)
		{
			CLHSSoundObject soundobj = null;
			CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, emoticon.m_SoundName,
			                          CGNSaveData.s_EffectVolume, false, false, 0.0f, panvalue);		
		}
	}
	
	/// <summary>
	/// Starts a direct purchase for the given code; when the billing system or its info is missing,
	/// the failure callback runs at once with null info, and m_InPurchase is only set when a
	/// purchase is actually started.
	/// </summary>
	private void PurchaseDirectBilling(string indexcode)
	{
		CLHSFivePackBillingBase billingsystem = CLHSFivePackBillingBase.s_Singleton.m_Value;
		if (billingsystem == null)
		{
			CMMBillingFailed(null, string.Empty);
			return;
		}

		CLHSFivePackBillingBase.CBillingInfo info = billingsystem.GetBillingInfo(indexcode);
		if (info == null)
		{
			CMMBillingFailed(null, string.Empty);
			return;
		}
		
		m_InPurchase = true;
		
		billingsystem.PurchaseItem(info);
	}

	public void CMMBillingSuccess(CLHSFivePackBillingBase.CBillingInfo billinfo)
	{
		m_InPurchase = false;
		
		CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;
		
		// Billing results are told apart by the info's name against the bill code strings; other
		// names only clear m_InPurchase.
		if (billinfo.m_Name == GNFivePackBilling.s_DBillCode_200Gold)
		{
			saveData.m_Gold = (StrTALDELOREncryptedInt)((int)saveData.m_Gold + 200);
			
			SetupNumItemsUI();
			
			CLHSSoundObject soundobj = null;
			CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/game/charge",
			                          CGNSaveData.s_EffectVolume, false, false, 0.0f, 0.0f);
		}
		else if (billinfo.m_Name == GNFivePackBilling.s_DBillCode_FullPower)
		{
			// Sets the full-power flag and sends the rematch request, completing the Yes path of
			// the power-up query.
			m_NextMatchFullPower = true;
			
			m_RematchRequestGroup.SetActive(true);
			
			m_RematchButton.m_Component.isEnabled = false;
			m_RematchRequestLabel.m_Component.text =
				CLHSOutStringManager.s_Singleton.GetOutString("rematch_sent");

			m_Addon.SendRematch(m_MyKeeper.m_Owner, 1);
		}
	}

	public void CMMBillingFailed(CLHSFivePackBillingBase.CBillingInfo billinfo, string detail)
	{
		m_InPurchase = false;
	}
	
	/// <summary>
	/// Charges the local player for one-time items beyond the free allowance before applying the
	/// item, then updates the guide text, sound, scoreboard buff flags and item counts.
	/// </summary>
	public override void UseOneTimeItem(CGNTeamStat teamstat, short itemid, int round, int inroundindex)
	{
		if (m_FirstKeeper == null || m_LastKeeper == null)
		{
			return;
		}

		CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;
		
		CGNTeam myteam = m_MyKeeper.m_Owner;
		// Charging applies in multiplayer once the already used count reaches the allowance; with
		// m_NumFreeItems 2 and m_AddFreeOneItemUses 1, the use made at a count of 3 is charged.
		if (teamstat == myteam.m_Stat &&
		    IsMultiPlay() &&
		    teamstat.m_UsedItems.Count >= m_GameSetting.m_NumFreeItems + teamstat.m_AddFreeOneItemUses)
		{
			// An owned item of this kind is spent first; only with none left is gold taken, and
			// without enough gold a 200-gold purchase starts and the item is not used.
			if ((int)saveData.m_aOneTimeItems[itemid - CGNShopItem.c_OneTimeItemBase] <= 0)
			{
				if ((int)saveData.m_Gold >= CGNGame.s_Cost_OnetimeItemGold)
				{
					saveData.m_Gold = (StrTALDELOREncryptedInt)((int)saveData.m_Gold - CGNGame.s_Cost_OnetimeItemGold);
					
					CLHSSoundObject soundobj = null;
					CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/game/button/maket_buy",
					                          CGNSaveData.s_EffectVolume, false, false, 0.1f, 0.0f);
				}
				else
				{
					PurchaseDirectBilling(GNFivePackBilling.s_DBillCode_200Gold);
					
					return;
				}
			}
			else
			{
				saveData.m_aOneTimeItems[itemid - CGNShopItem.c_OneTimeItemBase]--;
			}
		}
		
		base.UseOneTimeItem(teamstat, itemid, round, inroundindex);

		if (teamstat == myteam.m_Stat)
		{
			string str = null;
			// Checked after the base call; with an allowance of 3, a count of 3 still shows the
			// free-item message.
			if (m_GameSetting.m_NumMaxItems > 0 && IsReachedMaxUsableItems(teamstat))
			{
				str = m_GuideMessageLabel_MaxItemReached;
			}
			else if (teamstat.m_UsedItems.Count <= m_GameSetting.m_NumFreeItems + teamstat.m_AddFreeOneItemUses)
			{
				str = m_GuideMessageLabel_FreeItem;
			}
			else
			{
				str = m_GuideMessageLabel_ItemUsed;
			}
			
			m_GuideMessageLabel.m_Component.text = str;
		}

		// The item sound plays only when the opponent used the item.
		if (teamstat != m_MyKeeper.m_Owner.m_Stat)
		{
			CLHSSoundObject soundobj = null;
			CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/game/button/main_item",
									  CGNSaveData.s_EffectVolume, false, false, 0.0f, 0.0f);
		}

		CGNBuffBase.EType btype = CGNShopItem.GetOneTimeItemBuffType(itemid);
		if (btype != CGNBuffBase.EType.NONE)
		{
			if (teamstat == m_FirstKickTeam.m_Stat)
			{
				// The buff type value less one is the slot, so a type of value 1 sets slot 0 on
				// the using team's scoreboard.
				m_FirstScoreBoard.m_aBuffJustStarted[(int)btype - 1] = true;
			}
			else if (teamstat == m_LastKickTeam.m_Stat)
			{
				m_LastScoreBoard.m_aBuffJustStarted[(int)btype - 1] = true;
			}
		}
		
		SetupNumItemsUI();
	}

	/// <summary>
	/// Applies arm and hand factors to the keeper of the team owning teamstat; a stat from neither
	/// team is ignored. Physics is rebuilt and the body updated with zero time so the new shape
	/// applies at once.
	/// </summary>
	public override void ChangeKeeperArmAndHand(CGNTeamStat teamstat, TALDELOR.StrTALDELORFixedPoint armfactor, TALDELOR.StrTALDELORFixedPoint handfactor)
	{
		if (m_FirstKeeper == null || m_LastKeeper == null)
		{
			return;
		}

		CGNTeam teamptr = null;
		
		if (m_FirstKickTeam.m_Stat == teamstat)
		{
			teamptr = m_FirstKickTeam;
		}
		else if (m_LastKickTeam.m_Stat == teamstat)
		{
			teamptr = m_LastKickTeam;
		}
		else
		{
			return;
		}
		
		teamptr.m_Keeper.m_ArmLengthFactor = armfactor;
		teamptr.m_Keeper.m_HandRadFactor = handfactor;
		teamptr.m_Keeper.InitPhysics();
		teamptr.m_Keeper.m_KeeperBody.Update(TALDELOR.StrTALDELORFixedPoint.s_Zero, true);
	}

	/// <summary>
	/// Puts the main camera at a fixed pose at the maximum zoom depth, then lets UpdateCamera work
	/// from there.
	/// </summary>
	public void InitCamera()
	{
		m_Owner.m_MainCamera.transform.localPosition = new Vector3(0.0f, 1.0f, s_CameraMaxZoomZ);
		m_Owner.m_MainCamera.transform.localRotation = Quaternion.identity;
		m_Owner.m_MainCamera.nearClipPlane = 2.0f;
		m_Owner.m_MainCamera.fieldOfView = 35.0f;
		UpdateCamera();
	}

	/// <summary>
	/// Chooses one of three fixed replay poses by m_LastReplayCameraMode; any other mode leaves
	/// position, rotation and field of view untouched. Each call also adds one frame's delta time
	/// to m_LastReplayTime.
	/// </summary>
	private void SetupLastReplayCamera(ref Vector3 camerapos, ref Quaternion camerarot, ref float fov, ref bool defaultcamera)
	{
		switch (m_LastReplayCameraMode)
		{
		case 0:
			camerapos.Set(-20.0f, 1.0f, -15.0f);
			camerarot = Quaternion.Euler(0.0f, 52.0f, 0.0f);
			fov = 13.0f;
			break;
		case 1:
			camerapos.Set(12.0f, 4.0f, 8.0f);
			camerarot = Quaternion.Euler(13.0f, 235.0f, 0.0f);
			fov = 20.0f;
			break;
		case 2:
			camerapos.Set(0.0f, 11.0f, -5.0f);
			camerarot = Quaternion.Euler(70.0f, 0.0f, 0.0f);
			fov = 35.0f;
			break;
		}

		defaultcamera = false;
		
		m_LastReplayTime += CLHSTime.s_DeltaTime;
		
	}
}
