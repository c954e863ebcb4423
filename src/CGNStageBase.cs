using TALDELOR;

/// <summary>
/// The rules of a match that the client stage and a server share: game types, status, the
/// round results, the scores and rewards computed from them, and the total result.
/// </summary>
public class CGNStageBase
{
	public enum EGameType
	{
		GAME_TRAINING,
		GAME_RANDOM,
		GAME_FRIENDMATCH,
		GAME_STORY,
	}

	/// <summary>
	/// READY: waiting for the teams. START: the teams are known and kicks are played.
	/// RESULT: the result of a kick is shown. TOTALRESULT: the result screen.
	/// WAITFORIN: a friend match waits for the friend to come in.
	/// </summary>
	public enum EStatus
	{
		STATUS_READY,
		STATUS_START,
		STATUS_RESULT,
		STATUS_TOTALRESULT,
		STATUS_WAITFORIN,
	}

	public enum ETotalResult
	{
		NONE,
		DRAW,
		FIRSTWIN,
		LASTWIN,
	}

	/// <summary>
	/// The inputs of one kick and the results the server gave for it. Index 0 of a round is the
	/// first kick team's kick, index 1 the last kick team's.
	/// </summary>
	public class CRoundResult
	{
		public StrTALDELORFixedVector3 m_StartKickVelocity;
		public StrTALDELORFixedPoint m_NonBuffKickSpeed;
		public StrTALDELORFixedPoint m_DefenceTime;
		public StrTALDELORFixedVector2 m_DefenceTarget;
		public StrTALDELORFixedVector3 m_PredictedKickVelocity;
		public CGNComputing.EStatus m_ServerResult1 = CGNComputing.EStatus.STATUS_PLAYING;
		public CGNComputing.EStatus m_ServerResult2 = CGNComputing.EStatus.STATUS_PLAYING;

		public void Init()
		{
			m_StartKickVelocity = StrTALDELORFixedVector3.zero;
			m_NonBuffKickSpeed = StrTALDELORFixedPoint.s_Zero;
			m_DefenceTime = StrTALDELORFixedPoint.s_Zero;
			m_DefenceTarget = StrTALDELORFixedVector2.zero;
			m_PredictedKickVelocity = StrTALDELORFixedVector3.zero;
			m_ServerResult1 = m_ServerResult2 = CGNComputing.EStatus.STATUS_PLAYING;
		}

		/// <summary>
		/// STATUS_PLAYING means the server has not given this kick's result yet.
		/// </summary>
		public bool IsDecided()
		{
			return m_ServerResult1 != CGNComputing.EStatus.STATUS_PLAYING;
		}
	}

	/// <summary>
	/// A team's score and rewards. A negative m_TotalScore means no score (an abandon).
	/// </summary>
	public struct StrScore
	{
		public int m_TotalScore;
		public int m_NumTouchGoals;
		public int m_NumCatches;
		public int m_BaseEXP;
		public int m_TouchGoalGold;
		public int m_CatchGold;
		public int m_BonusEXP;
		public int m_BonusGold;
		public int m_TotalEXP;
		public int m_TotalEmblem;
		public int m_TotalGold;
		public int m_RankingPoint;
		public int m_GameGold;

		public void Init()
		{
			m_TotalScore = m_NumTouchGoals = m_NumCatches = 0;
			m_BaseEXP = m_TouchGoalGold = m_CatchGold = m_BonusEXP = m_BonusGold = 0;
			m_TotalEXP = m_TotalEmblem = m_TotalGold = m_RankingPoint = m_GameGold = 0;
		}
	}

	/// <summary>
	/// The kick being played: m_CurrentRound is 1-based (0 before the first kick), m_InRoundIndex
	/// is 0 for the first kick team and 1 for the last.
	/// </summary>
	public struct StrCurrentInfo
	{
		public int m_CurrentRound;
		public int m_InRoundIndex;
	}

	// Rounds every team kicks at least; a tie after them goes on, one round at a time, up to
	// s_MaxRounds.
	public static int s_MinRounds = 5;
	public static int s_MaxRounds = 10;

	// Gold for each goal and each catch, EXP for each of them and for playing, before the
	// game setting's factors.
	public const int c_TouchGoalGold = 10;
	public const int c_CatchGold = 10;
	public const int c_PointEXP = 10;
	public const int c_PlayEXP = 20;
	public const int c_WinBonusEXP = 30;
	public const int c_WinRankPoint = 10;
	public const int c_LoseRankPoint = 5;

	public EGameType m_GameType;
	public EStatus m_Status = EStatus.STATUS_READY;
	public StrCurrentInfo m_CurrentInfo;
	public CRoundResult[][] m_aResults;
	public StrScore m_TotalFirstScore;
	public StrScore m_TotalLastScore;
	public ETotalResult m_TotalResult = ETotalResult.NONE;
	public CGNGameSetting m_GameSetting = new CGNGameSetting();

	public CGNStageBase(EGameType gametype)
	{
		m_GameType = gametype;
		InitResults();
	}

	/// <summary>
	/// Clears the kick results, the scores and the total result for a new match.
	/// </summary>
	public void InitResults()
	{
		m_aResults = new CRoundResult[s_MaxRounds][];
		for (int r = 0; r < s_MaxRounds; r++)
		{
			m_aResults[r] = new CRoundResult[2];
			for (int i = 0; i < 2; i++)
			{
				m_aResults[r][i] = new CRoundResult();
			}
		}

		m_CurrentInfo.m_CurrentRound = 0;
		m_CurrentInfo.m_InRoundIndex = 0;
		m_TotalFirstScore.Init();
		m_TotalLastScore.Init();
		m_TotalResult = ETotalResult.NONE;
	}

	/// <summary>
	/// Random and friend matches are played against another player; training and story are not.
	/// </summary>
	public bool IsMultiPlay()
	{
		return m_GameType == EGameType.GAME_RANDOM || m_GameType == EGameType.GAME_FRIENDMATCH;
	}

	public static bool IsGoal(CGNComputing.EStatus status)
	{
		return status == CGNComputing.EStatus.STATUS_GOAL;
	}

	public static bool IsCatch(CGNComputing.EStatus status)
	{
		return status == CGNComputing.EStatus.STATUS_CATCH;
	}

	/// <summary>
	/// Counts each team's goals (its kicks) and catches (its keeper against the other's kicks)
	/// from the server's results. Abandoned (negative) totals stay as they are.
	/// </summary>
	public void ComputeScore()
	{
		int firstgoals = 0, lastgoals = 0, firstcatches = 0, lastcatches = 0;
		for (int r = 0; r < s_MaxRounds; r++)
		{
			CGNComputing.EStatus first = m_aResults[r][0].m_ServerResult1;
			CGNComputing.EStatus last = m_aResults[r][1].m_ServerResult1;
			if (IsGoal(first)) firstgoals++;
			if (IsCatch(first)) lastcatches++;
			if (IsGoal(last)) lastgoals++;
			if (IsCatch(last)) firstcatches++;
		}

		m_TotalFirstScore.m_NumTouchGoals = firstgoals;
		m_TotalFirstScore.m_NumCatches = firstcatches;
		m_TotalLastScore.m_NumTouchGoals = lastgoals;
		m_TotalLastScore.m_NumCatches = lastcatches;
		if (m_TotalFirstScore.m_TotalScore >= 0)
		{
			m_TotalFirstScore.m_TotalScore = firstgoals;
		}
		if (m_TotalLastScore.m_TotalScore >= 0)
		{
			m_TotalLastScore.m_TotalScore = lastgoals;
		}
	}

	/// <summary>
	/// Computes both sides' rewards from the scores and m_GameSetting's factors: gold for goals
	/// and catches, EXP for playing and for each point, a win bonus, the emblem bonus and the
	/// game gold for the winner (the half back on a draw), and ranking points in a multiplay
	/// match. Training and story matches give EXP only.
	/// </summary>
	public void ComputePoint(CGNTeamStat firststat, CGNTeamStat laststat)
	{
		ComputeOnePoint(ref m_TotalFirstScore, m_TotalLastScore.m_TotalScore);
		ComputeOnePoint(ref m_TotalLastScore, m_TotalFirstScore.m_TotalScore);
	}

	private void ComputeOnePoint(ref StrScore score, int otherscore)
	{
		bool multi = IsMultiPlay();
		// A side that abandoned (negative score) gets nothing; the other side wins.
		bool abandoned = score.m_TotalScore < 0;
		bool win = !abandoned && score.m_TotalScore > otherscore;
		bool draw = !abandoned && score.m_TotalScore == otherscore;

		score.m_BaseEXP = score.m_TouchGoalGold = score.m_CatchGold = 0;
		score.m_BonusEXP = score.m_BonusGold = score.m_TotalEmblem = 0;
		score.m_RankingPoint = score.m_GameGold = 0;

		if (!abandoned)
		{
			score.m_BaseEXP = (int)((c_PlayEXP + (score.m_NumTouchGoals + score.m_NumCatches) * c_PointEXP) * m_GameSetting.m_EXPFactor);
			if (win)
			{
				score.m_BonusEXP = (int)(c_WinBonusEXP * m_GameSetting.m_EXPFactor);
			}

			if (multi)
			{
				score.m_TouchGoalGold = (int)(score.m_NumTouchGoals * c_TouchGoalGold * m_GameSetting.m_GoldFactor);
				score.m_CatchGold = (int)(score.m_NumCatches * c_CatchGold * m_GameSetting.m_GoldFactor);
				if (win)
				{
					score.m_BonusGold = (int)((int)CGNGameSetting.s_BasicWinGameGold * m_GameSetting.m_GoldFactor);
					score.m_TotalEmblem = m_GameSetting.m_EmblemBonus;
					score.m_RankingPoint = (int)(c_WinRankPoint * m_GameSetting.m_WinRankFactor);
					// The winner takes both entry fees; a draw gives each side its own back.
					score.m_GameGold = m_GameSetting.m_GameGold * 2;
				}
				else if (draw)
				{
					score.m_GameGold = m_GameSetting.m_GameGold;
				}
				else
				{
					score.m_RankingPoint = -(int)(c_LoseRankPoint * m_GameSetting.m_LoseRankFactor);
				}
			}
		}

		score.m_TotalEXP = score.m_BaseEXP + score.m_BonusEXP;
		score.m_TotalGold = score.m_TouchGoalGold + score.m_CatchGold + score.m_BonusGold;
	}

	/// <summary>
	/// No score on both sides gives NONE; a side without a score (abandon) loses; otherwise the
	/// higher score wins and equal scores draw.
	/// </summary>
	public void DetermineTotalResult()
	{
		int first = m_TotalFirstScore.m_TotalScore;
		int last = m_TotalLastScore.m_TotalScore;

		if (first < 0 && last < 0)
		{
			m_TotalResult = ETotalResult.NONE;
		}
		else if (first < 0)
		{
			m_TotalResult = ETotalResult.LASTWIN;
		}
		else if (last < 0)
		{
			m_TotalResult = ETotalResult.FIRSTWIN;
		}
		else if (first == last)
		{
			m_TotalResult = ETotalResult.DRAW;
		}
		else
		{
			m_TotalResult = first > last ? ETotalResult.FIRSTWIN : ETotalResult.LASTWIN;
		}
	}

	/// <summary>
	/// True when the match is over after the given number of full rounds with these goals:
	/// within s_MinRounds, when one side can no longer catch up with the kicks left; after
	/// them, at the end of any round with different scores, or at s_MaxRounds.
	/// </summary>
	public static bool IsMatchDecided(int playedrounds, int firstgoals, int lastgoals)
	{
		if (playedrounds >= s_MaxRounds)
		{
			return true;
		}
		if (playedrounds >= s_MinRounds)
		{
			return firstgoals != lastgoals;
		}
		int left = s_MinRounds - playedrounds;
		return firstgoals + left < lastgoals || lastgoals + left < firstgoals;
	}

	/// <summary>
	/// Records that a team used a one-time item: it joins the team's used items and its buff
	/// starts.
	/// </summary>
	public virtual void UseOneTimeItem(CGNTeamStat teamstat, short itemid, int round, int inroundindex)
	{
		teamstat.m_UsedItems.Add(itemid);

		CGNBuffBase.EType btype = CGNShopItem.GetOneTimeItemBuffType(itemid);
		if (btype != CGNBuffBase.EType.NONE)
		{
			teamstat.m_BuffManager.AddBuff(btype);
		}
	}

	/// <summary>
	/// A keeper's arm length and hand radius factors change (a buff). The stage that holds the
	/// keepers applies them.
	/// </summary>
	public virtual void ChangeKeeperArmAndHand(CGNTeamStat teamstat, StrTALDELORFixedPoint armfactor, StrTALDELORFixedPoint handfactor)
	{
	}
}
