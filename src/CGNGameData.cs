using System.Collections.Generic;
using TALDELOR;

public class CGNBuffBase
{
	/// <summary>
	/// Buffs of the one-time items 30000 to 30003 (CGNShopItem.GetOneTimeItemBuffType), from 1.
	/// </summary>
	public enum EType
	{
		NONE = 0,
		BUFF_KICKBOOSTER = 1,
		BUFF_KICKACCURACY = 2,
		BUFF_CATCHBOOSTER = 3,
		BUFF_CATCHBIGHAND = 4,
	}
}

/// <summary>
/// The buffs running on a team in a match.
/// </summary>
public class CGNBuffManager
{
	public List<CGNBuffBase.EType> m_Buffs = new List<CGNBuffBase.EType>();

	public void AddBuff(CGNBuffBase.EType type)
	{
		if (type != CGNBuffBase.EType.NONE && !m_Buffs.Contains(type))
		{
			m_Buffs.Add(type);
		}
	}

	public bool IsBuffOn(CGNBuffBase.EType type)
	{
		return m_Buffs.Contains(type);
	}

	public void ClearAllBuffs()
	{
		m_Buffs.Clear();
	}
}

/// <summary>
/// A team's match stats: the original values (from the save data or the server) and the
/// current ones the match plays with, the buffs, the items used and the emoticon shown.
/// </summary>
public class CGNTeamStat
{
	public class CStatData
	{
		public StrTALDELORFixedPoint m_KickSpeed;
		public StrTALDELORFixedPoint m_KickRadius;
		public StrTALDELORFixedPoint m_KeeperScale;
		public StrTALDELORFixedPoint m_KeeperRunSpeed;
		public StrTALDELORFixedPoint m_KeeperJumpSpeed;
		public int m_Offence;
		public int m_Defence;

		/// <summary>
		/// Values shown on the stat bars (CGNCommon.SetupStatValueLabel): the base and what the
		/// items add.
		/// </summary>
		public float m_KickPowerVData;
		public int m_KickPowerVDataAdd;
		public float m_KickAccuracyVData;
		public int m_KickAccuracyVDataAdd;
		public float m_KeeperElasticityVData;
		public int m_KeeperElasticityVDataAdd;
		public float m_KeeperSpeedVData;
		public int m_KeeperSpeedVDataAdd;

		public void CopyDataFrom(CStatData other)
		{
			m_KickSpeed = other.m_KickSpeed;
			m_KickRadius = other.m_KickRadius;
			m_KeeperScale = other.m_KeeperScale;
			m_KeeperRunSpeed = other.m_KeeperRunSpeed;
			m_KeeperJumpSpeed = other.m_KeeperJumpSpeed;
			m_Offence = other.m_Offence;
			m_Defence = other.m_Defence;
			m_KickPowerVData = other.m_KickPowerVData;
			m_KickPowerVDataAdd = other.m_KickPowerVDataAdd;
			m_KickAccuracyVData = other.m_KickAccuracyVData;
			m_KickAccuracyVDataAdd = other.m_KickAccuracyVDataAdd;
			m_KeeperElasticityVData = other.m_KeeperElasticityVData;
			m_KeeperElasticityVDataAdd = other.m_KeeperElasticityVDataAdd;
			m_KeeperSpeedVData = other.m_KeeperSpeedVData;
			m_KeeperSpeedVDataAdd = other.m_KeeperSpeedVDataAdd;
		}
	}

	public CStatData m_OriginalData = new CStatData();
	public CStatData m_CurrentData = new CStatData();
	public CGNBuffManager m_BuffManager = new CGNBuffManager();
	/// <summary>
	/// IDs (30000 + slot) of the one-time items used in this match.
	/// </summary>
	public List<int> m_UsedItems = new List<int>();
	public int m_AddFreeOneItemUses = 0;
	public int m_CurrentEmoticon = 0;
	public bool m_EmoticonSent = false;

	/// <summary>
	/// Back to the original stats, without buffs.
	/// </summary>
	public void Revert()
	{
		m_CurrentData.CopyDataFrom(m_OriginalData);
		m_BuffManager.ClearAllBuffs();
	}

	/// <summary>
	/// One-time items a match allows above the base, by level: (level + add) / div of
	/// CGNGameSetting's item factors.
	/// </summary>
	public static int GetAddMaxOneItems(int level)
	{
		return (level + CGNGameSetting.s_AddMaxItemAdd) / CGNGameSetting.s_AddMaxItemDiv;
	}

	/// <summary>
	/// Free one-time item uses above the base, by level, as GetAddMaxOneItems.
	/// </summary>
	public static int GetAddFreeOneItems(int level)
	{
		return (level + CGNGameSetting.s_AddFreeItemAdd) / CGNGameSetting.s_AddFreeItemDiv;
	}
}

public class CGNSerialDateData
{
	/// <summary>
	/// Entry-gold slots of the serial (consecutive-day) login, one per day of a week.
	/// </summary>
	public enum EEnterGoldSlot
	{
		SLOT_NUM = 7,
	}
}

/// <summary>
/// The stock taunts (ridicules) a computer opponent sends at the end of a match, in the
/// language of the string table.
/// </summary>
public class CGNRidicule
{
	public static string[] s_aRidiculeKeys = { "ridicule_1", "ridicule_2", "ridicule_3", "ridicule_4", "ridicule_5" };
	public static List<string> s_Ridicules = new List<string>();

	public static void SetupRidicules()
	{
		s_Ridicules.Clear();
		for (int i = 0; i < s_aRidiculeKeys.Length; i++)
		{
			s_Ridicules.Add(CLHSOutStringManager.s_Singleton.GetOutString(s_aRidiculeKeys[i]));
		}
	}
}

/// <summary>
/// Data the game's server side (here the local virtual server) shares with the client: the
/// nicknames of the dummy ranking users and computer opponents, per country.
/// </summary>
public class CGNStageServerCommon
{
	public static string[] s_DummyRankUsers = null;

	private static readonly string[] s_aNickHeads_CHN = { "飞翔", "闪电", "铁壁", "旋风", "神奇", "黄金", "无敌", "幸运", "快乐", "勇敢" };
	private static readonly string[] s_aNickTails_CHN = { "门将", "射手", "球王", "前锋", "小子" };
	private static readonly string[] s_aNickHeads = { "Swift", "Iron", "Golden", "Lucky", "Mighty", "Flying", "Rapid", "Brave", "Silent", "Happy" };
	private static readonly string[] s_aNickTails = { "Keeper", "Striker", "Kicker", "Wall", "Hands" };

	/// <summary>
	/// Makes the 50 dummy nicknames of the country (KOR, CHN, TWN): head x tail of the country's
	/// word lists (Chinese for CHN and TWN).
	/// </summary>
	public static void MakeDummyNicknames(string country)
	{
		bool chinese = (country == "CHN" || country == "TWN");
		string[] heads = chinese ? s_aNickHeads_CHN : s_aNickHeads;
		string[] tails = chinese ? s_aNickTails_CHN : s_aNickTails;

		s_DummyRankUsers = new string[heads.Length * tails.Length];
		for (int i = 0; i < s_DummyRankUsers.Length; i++)
		{
			s_DummyRankUsers[i] = heads[i % heads.Length] + tails[i / heads.Length];
		}
	}
}

/// <summary>
/// The game's per-frame input, before the frameworks update. The back key and the touches are
/// read by the frameworks (CLHSFrameworkBase.UpdateAllFrameworks) and the NGUI event receivers,
/// so there is nothing left for the game to read or release here.
/// </summary>
public class CGNInput
{
	public void Update()
	{
	}

	public void Dispose()
	{
	}
}

/// <summary>
/// A bot client (PF_DUMMYBOT user) that plays by itself. Nothing in this build creates one;
/// CGNGame updates it only when present.
/// </summary>
public class CGNDummyClient
{
	public void Update()
	{
	}
}

/// <summary>
/// Makes the prototype data of the original's development build once at start. No line of the
/// game reads such data, so there is nothing to make here.
/// </summary>
public class CGNMakeProtoData
{
	public static void CreateData()
	{
	}
}
