using UnityEngine;
using System;
using System.Collections.Generic;

using TALDELOR;
/*************************************************************************
 * 서버에서 행해지는 처리가 변경 될 때는 원칙적으로는 클라이언트 쪽의 동기화 처리도 맞춰서 변경해야 함
 * 당장 변경하기가 곤란한 상황이라면, 현재 시점에서 변경해야 하는 이유를 주석으로 명기해두기
 */
public class CGNSaveData : TALDELOR.ILHSSerializable, IDisposable
{
    public const int c_InitialEXP = 500;
    public const int c_ReqEXPsAddPerLevel = 100;
    public const int c_MaxLevel = 39;
    public const int c_MaxStatDiff = 20;
    public const int c_MaxPower = 20;
    public const int c_MaxAgility = 20;
	public const int c_MinYear = 2010;


    public long m_UserIndex;
    public string m_UserID;
    public enum ESex {SEX_NONE,SEX_MALE,SEX_FEMALE};
	public string m_NickName = string.Empty;
	public string m_NickFont = string.Empty;
	public int m_PortraitCode;
	public string m_PortraitURL = string.Empty;
	public ESex m_Sex = ESex.SEX_MALE;
    public int m_BackNumber = 99;
    public DateTime m_LastGameTime;
    //장비아이템
    public int[] m_aPartItemIndices = new int[CGNShopItem.c_NumParts];
    public int[] m_aPartItemVariations = new int[CGNShopItem.c_NumParts];

    //기본정보
	public StrTALDELOREncryptedInt m_Emblem = (StrTALDELOREncryptedInt)0;		//엠블렘
	public StrTALDELOREncryptedInt m_Gold = (StrTALDELOREncryptedInt)0;     	//골드
	public StrTALDELOREncryptedInt m_Level = (StrTALDELOREncryptedInt)0;      //레벨
	public StrTALDELOREncryptedInt m_EXP = (StrTALDELOREncryptedInt)0;     	//경험치
	public StrTALDELOREncryptedInt m_AddStatPoint = (StrTALDELOREncryptedInt)0;	//추가 능력치 포인트
	public StrTALDELOREncryptedInt m_PowerLevel = (StrTALDELOREncryptedInt)1;
	public StrTALDELOREncryptedInt m_AgilityLevel = (StrTALDELOREncryptedInt)1;

    //무료게임
	public StrTALDELOREncryptedInt m_Class = (StrTALDELOREncryptedInt)0;
	public StrTALDELOREncryptedInt m_NumWin = (StrTALDELOREncryptedInt)0;
	public StrTALDELOREncryptedInt m_NumLose = (StrTALDELOREncryptedInt)0;
	public StrTALDELOREncryptedInt m_NumDraw = (StrTALDELOREncryptedInt)0;
	public StrTALDELOREncryptedInt m_NumAbandon = (StrTALDELOREncryptedInt)0;
	public StrTALDELOREncryptedInt m_NumMultiplayGames;
    
    public List<uint> m_MyItems = new List<uint>();

    //one time items
    public const int c_EXPBoostFlag = 0;
	public const int c_RankBoostFlag = 1;
	public const int c_InviteRewardedFlag = 2;
    public StrTALDELOREncryptedInt[] m_aOneTimeItems = new StrTALDELOREncryptedInt[CGNShopItem.c_NumOneTimeItems];

	public StrTALDELOREncryptedInt m_NumSerialWins;
	public StrTALDELOREncryptedInt m_NumSerialLoses;
    public CGNSkillSystem m_SkillSystem = new CGNSkillSystem();
    public List<short> m_UnequippedItems = new List<short>();

    public string m_CustomRidiculeMessage = string.Empty;
	public StrTALDELOREncryptedInt m_EXPBoostCounter = (StrTALDELOREncryptedInt)0;
	public StrTALDELOREncryptedInt m_EXPBoostValue = (StrTALDELOREncryptedInt)c_ReqEXPsAddPerLevel;
    public DateTime m_EXPBoostBuyTime = DateTime.MinValue;
	public StrTALDELOREncryptedInt m_RankBoostCounter = (StrTALDELOREncryptedInt)0;
	public StrTALDELOREncryptedInt m_RankBoostValue = (StrTALDELOREncryptedInt)c_ReqEXPsAddPerLevel;
    public DateTime m_RankBoostBuyTime = DateTime.MinValue;
    public enum EGameCounterCode { NONE, BOSS1, BOSS2, BOSS3 };
	public StrTALDELOREncryptedInt m_GameCounter = (StrTALDELOREncryptedInt)0;
	public StrTALDELOREncryptedInt m_Fatigue = (StrTALDELOREncryptedInt)0;
	public StrTALDELOREncryptedInt m_NumCharges = (StrTALDELOREncryptedInt)0;
    public DateTime m_LastDailyBonusGoldChargeTime = DateTime.MinValue;
	public StrTALDELOREncryptedInt m_SerialEnterCount = (StrTALDELOREncryptedInt)0;
	public DateTime m_LastEnterTime;

    private int m_EncryptSequence;

    public static int s_MaxEXP { get; private set; }

    public static int s_SaveCounter = 0;
    public static string s_SaveDataAESKey = "SAVE_DATA_AES_KEY_PLACEHOLDER_32";
	public static float s_MusicVolume = 0.5f;
	public static float s_EffectVolume = 1f;
	public static float s_VoiceVolume = 1f;
	public static bool s_ShowStatViewWithBar = true;
	public static bool s_PolicyConfirmed = false;
	public static bool s_TrainingPlayed = false;
    public static bool s_Tutorial_UpgradeShown = false;
    public static bool s_Tutorial_SkillShown = false;
	public static bool s_SocialProfileAllow = true;
	public static string s_InquiryEmail = string.Empty;
    public static DateTime s_StaticRidiculeMessageTime = DateTime.MinValue;
    public static StrTALDELOREncryptedInt[] s_LotteryRandomNumbers = { 28, 27, 26, 25, 24, 23 };
    public static StrTALDELOREncryptedInt[] s_LotteryRatio_1 = { 100, 120, 145, 180, 230, 300 };
    public static StrTALDELOREncryptedInt[] s_LotteryRatio_2 = { 100, 115, 130, 150, 180, 220 };
    public static StrTALDELOREncryptedInt[] s_LotteryRatio_3 = { 100, 110, 120, 135, 150, 170 };

    public CGNSaveData()
    {
        Reset();
    }
    public static void ComputeMaxEXP()
    {
        s_MaxEXP = GetTotalEXP(c_MaxLevel);
    }
    public static int GetNextEXPCost(int level)
    {
        if (level < 1)
        {
            level = 1;
        }
        if (level >= c_MaxLevel)
        {
            return -1;
        }
        return c_InitialEXP + (level - 1) * c_ReqEXPsAddPerLevel;
    }
    public static int GetTotalEXP(int level)
    {
        return c_InitialEXP * (level - 1) + c_ReqEXPsAddPerLevel * (level - 2) * (level - 1) / 2;
    }
    public static int GetLevelFromEXP(int exp)
    {
        double a = c_ReqEXPsAddPerLevel;
        double b = 2 * c_InitialEXP - 3 * c_ReqEXPsAddPerLevel;
        double c = -2 * c_InitialEXP + 2 * c_ReqEXPsAddPerLevel - 2 * exp;

        int level = (int)((-b + Math.Sqrt(b * b - 4 * a * c)) / (2 * a));
        if (level < 1)
        {
            level = 1;
        }
        if (level > c_MaxLevel)
        {
            level = c_MaxLevel;
        }
        return level;
    }
    public static void MakeRandomStat(out int level, out int power, out int agility, System.Random random, int minlevel, int maxlevel)
    {
        if (minlevel < 1)
        {
            minlevel = 1;
        }
        if (minlevel > c_MaxLevel)
        {
            minlevel = c_MaxLevel;
        }
        if (maxlevel < 1)
        {
            maxlevel = 1;
        }
        if (maxlevel > c_MaxLevel)
        {
            maxlevel = c_MaxLevel;
        }

        level = random.Next(0, maxlevel - minlevel + 1) + minlevel;
        power = random.Next(level / 2 - CGNSaveData.c_MaxStatDiff / 2 + 1, level / 2 + (CGNSaveData.c_MaxStatDiff / 2 + 1));
        if (power < 1)
        {
            power = 1;
        }
        if (power > level)
        {
            power = level;
        }
        agility = level - power + 1;
    }
    public static void MakeBalancedStat(out int power, out int agility, int level)
    {
        if (level < 1)
        {
            level = 1;
        }
        if (level > c_MaxLevel)
        {
            level = c_MaxLevel;
        }
        agility = level / 2 + level % 2;
        if (agility < 1)
        {
            agility = 1;
        }
        if (agility > level)
        {
            agility = level;
        }
        power = level - agility + 1;
    }

    public string GetFullFileName(string name)
    {
        return string.Format("SAVE/{0}.dat", name);
    }


    public static void DecodeMyItem(out ushort itemcode, out short duration, uint encodedData)
    {
        itemcode = (ushort)(encodedData & 0xffff);
		duration = (short)(encodedData >> 16);
    }
    public static uint EncodeMyItem(ushort itemcode, short duration)
    {
        return (uint)(itemcode + (duration << 16));
    }

    static public float GetVisualValueOfStat(int val)
    {
        return (float)(Math.Pow(1.0717734625, val - 10) * 10);
    }
	public bool _Serialize_DontCall_(CLHSSerializerBase ser)
	{
		ser.Add(ref s_SaveCounter);
		ser.Add(ref s_MusicVolume).Add(ref s_EffectVolume).Add(ref s_VoiceVolume);
		ser.Add(ref CLHSNetworkPlayerManagerBase.s_LastConnectedGameServerIPPort).Add(ref CLHSNetworkPlayerManagerBase.s_LastConnectedRoomName).Add(ref CLHSNetworkPlayerManagerBase.s_LastConnectedMasterServerIP);
		ser.Add(ref s_ShowStatViewWithBar).Add(ref s_PolicyConfirmed).Add(ref s_TrainingPlayed);
		ser.Add(ref s_SocialProfileAllow);
		ser.Add(ref s_InquiryEmail);

        ser.Add(ref CGNGame.s_Cost_OnetimeItemGold).Add(ref CGNGame.s_Cost_Hot7Gold_Default).Add(ref CGNGame.s_Cost_Hot7Gold_Event);
        int tmpi = CGNGame.s_Cost_EXPBoostEmblem.Length;
        ser.AddFixedArray(CGNGame.s_Cost_EXPBoostEmblem, ref tmpi);
        tmpi = CGNGame.s_Cost_RankBoostEmblem.Length;
        ser.AddFixedArray(CGNGame.s_Cost_RankBoostEmblem, ref tmpi);
        tmpi = CGNGame.s_SerialEnterGolds.Length;
        ser.AddFixedArray(CGNGame.s_SerialEnterGolds, ref tmpi);

        ser.Add(ref CGNGameSetting.s_AddFreeItemDiv).Add(ref CGNGameSetting.s_AddFreeItemAdd).Add(ref CGNGameSetting.s_AddMaxItemDiv).Add(ref CGNGameSetting.s_AddMaxItemAdd);
        ser.Add(ref CGNGameSetting.s_KickSpeedBase).Add(ref CGNGameSetting.s_KickSpeedPow).Add(ref CGNGameSetting.s_KickRadiusBase).Add(ref CGNGameSetting.s_KickRadiusPow)
            .Add(ref CGNGameSetting.s_KeeperScaleBase).Add(ref CGNGameSetting.s_KeeperScalePow).Add(ref CGNGameSetting.s_KeeperRunSpeedBase).Add(ref CGNGameSetting.s_KeeperRunSpeedPow)
            .Add(ref CGNGameSetting.s_KeeperJumpSpeedBase).Add(ref CGNGameSetting.s_KeeperJumpSpeedPow).Add(ref CGNGameSetting.s_KickSpeedPowerFactor);
        ser.Add(ref CGNGameSetting.s_ComputingSlowHawkEyeMaxZ).Add(ref CGNGameSetting.s_ComputingSlowHawkEyeSpeed)
            .Add(ref CGNGameSetting.s_ComputingSlowNormalMaxZ).Add(ref CGNGameSetting.s_ComputingSlowNormalDOffDiv).Add(ref CGNGameSetting.s_ComputingSlowNormalMinDPos)
            .Add(ref CGNGameSetting.s_ComputingSlowNormalMaxDPos).Add(ref CGNGameSetting.s_ComputingSlowNormalSpeedAdd).Add(ref CGNGameSetting.s_ComputingSlowNormalMinSpeed);
        ser.Add(ref CGNGameSetting.s_BuffKickBoosterMul).Add(ref CGNGameSetting.s_BuffKickBoosterDiv).Add(ref CGNGameSetting.s_BuffSharpKickMul).Add(ref CGNGameSetting.s_BuffSharpKickDiv).Add(ref CGNGameSetting.s_BuffMagicHandMul).Add(ref CGNGameSetting.s_BuffMagicHandDiv);
        ser.Add(ref CGNGameSetting.s_GameGold).Add(ref CGNGameSetting.s_BasicWinGameGold).Add(ref CGNGameSetting.s_GameGoldAddByRematch).Add(ref CGNGameSetting.s_SerialWinMultiplier);

        for (int i = 0; i < s_LotteryRandomNumbers.Length; ++i)
        {
            ser.Add(ref s_LotteryRandomNumbers[i]);
        }
        for (int i = 0; i < s_LotteryRatio_1.Length; ++i)
        {
            ser.Add(ref s_LotteryRatio_1[i]);
        }
        for (int i = 0; i < s_LotteryRatio_2.Length; ++i)
        {
            ser.Add(ref s_LotteryRatio_2[i]);
        }
        for (int i = 0; i < s_LotteryRatio_3.Length; ++i)
        {
            ser.Add(ref s_LotteryRatio_3[i]);
        }

		//서버상에서의 UserIndex;
        ser.Add(ref m_UserIndex).Add(ref m_UserID);

		//기본 정보 추가
		ser.Add(ref m_NickName).Add(ref m_NickFont).Add(ref m_PortraitCode).Add(ref m_PortraitURL);
		var tmpsex = (int)m_Sex;
		ser.Add(ref tmpsex);
		m_Sex = (ESex)tmpsex;
		ser.Add(ref m_BackNumber);
        ser.SerialDateTimeFast(ref m_LastGameTime);
        tmpi = 5;
        ser.AddFixedArray(m_aPartItemIndices, ref tmpi);
        tmpi = 5;
        ser.AddFixedArray(m_aPartItemVariations, ref tmpi);
        ser.Add(ref m_Emblem).Add(ref m_Gold).Add(ref m_Level).Add(ref m_EXP).Add(ref m_AddStatPoint).Add(ref m_PowerLevel).Add(ref m_AgilityLevel).Add(ref m_Class).Add(ref m_NumWin).Add(ref m_NumLose).Add(ref m_NumDraw).Add(ref m_NumAbandon);
		for (int i = 0; i < 4; ++i)
		{
			var s = (int)m_aOneTimeItems[i];
			ser.Add(ref s);
			m_aOneTimeItems[i] = s;
		}
		ser.Add(ref m_NumMultiplayGames).Add(ref m_NumSerialWins).Add(ref m_NumSerialLoses);
		ser.Add(ref m_CustomRidiculeMessage);
        ser.Add(ref m_EXPBoostCounter).Add(ref m_EXPBoostValue);
        ser.SerialDateTimeFast(ref m_EXPBoostBuyTime);
        ser.Add(ref m_RankBoostCounter).Add(ref m_RankBoostValue);
        ser.SerialDateTimeFast(ref m_RankBoostBuyTime);
        ser.Add(ref m_GameCounter).Add(ref m_Fatigue);
        for (int i = 0; i < m_SkillSystem.m_aSkills.Length; ++i)
        {
            ser.Add(ref m_SkillSystem.m_aSkills[i].m_CurrentSkillLevel);
        }
		ser.Add(ref m_NumCharges);
		ser.SerialDateTimeFast(ref m_LastDailyBonusGoldChargeTime);
		ser.Add(ref m_SerialEnterCount);
		ser.SerialDateTimeFast(ref m_LastEnterTime);

		var achievementManager = CGNGame.s_Singleton.m_Value.m_AchievementManager;

		//리스트 저장
		if (ser.m_IsLoading)
		{
			m_MyItems.Clear();
			int tmpEntryCount = 0;

			ser.Add(ref tmpEntryCount);
			for (int i = 0; i < tmpEntryCount; ++i)
			{
				uint tmpE = 0;
				ser.Add(ref tmpE);
				m_MyItems.Add(tmpE);
			}

			int[] tmpAchievementIDs = new int[5];
			tmpi = tmpAchievementIDs.Length;

			int tmpAchievementCount = 0;
			ser.Add(ref tmpAchievementCount);
			for (int i = 0; i < tmpAchievementCount; i++)
			{
				string tmpAname = string.Empty;
				ser.Add(ref tmpAname);

				var achievementBase = achievementManager.GetAchievement(tmpAname);

				ser.AddFixedArray(tmpAchievementIDs, ref tmpi);

				if (achievementBase == null) continue;
				achievementBase.ImportFromIntArray(tmpAchievementIDs);
				achievementBase.ApplyChanges();
			}

			CLHSSocialBase.s_FriendInviteRequests.Clear();
			tmpEntryCount = 0;
			ser.Add(ref tmpEntryCount);
			for (int i = 0; i < tmpEntryCount; ++i)
			{
				string fid = null;
				ser.Add(ref fid);
				DateTime last = DateTime.MinValue;
				ser.SerializeYMD(ref last);
				CLHSSocialBase.s_FriendInviteRequests[fid] = last;

			}
			CLHSSocialBase.s_FriendGiftRequests.Clear();
			tmpEntryCount = 0;
			ser.Add(ref tmpEntryCount);
			for (int i = 0; i < tmpEntryCount; ++i)
			{
				string fid = string.Empty;
				ser.Add(ref fid);
				DateTime last = DateTime.MinValue;
				ser.SerializeYMD(ref last);
				CLHSSocialBase.s_FriendGiftRequests[fid] = last;
			}

			CLHSMail.s_RewardedGlobalMails.Clear();
			tmpEntryCount = 0;
			ser.Add(ref tmpEntryCount);
			for (int i = 0; i < tmpEntryCount; ++i)
			{
				int tmpE = 0;
				ser.Add(ref tmpE);
				CLHSMail.AddRewarded(tmpE);
			}

			CGNCharUI.CNotice.s_ReadNotices.Clear();
			tmpEntryCount = 0;
			ser.Add(ref tmpEntryCount);
			for (int i = 0; i < tmpEntryCount; ++i)
			{
				int tmpE = 0;
				ser.Add(ref tmpE);
				CGNCharUI.CNotice.s_ReadNotices.Add(tmpE);
			}
		}
		else
		{
			int cnt = m_MyItems.Count;
			ser.Add(ref cnt);
			for (int i = 0; i < cnt; ++i)
			{
				uint tmpE = m_MyItems[i];
				ser.Add(ref tmpE);
			}

			int[] tmpAchievementIDs = new int[5];
			tmpi = tmpAchievementIDs.Length;

			cnt = achievementManager.m_Achievements.Count;
			ser.Add(ref cnt);
			for (int i = 0; i < cnt; i++)
			{
				var theAchievement = achievementManager.m_Achievements[i];
				var tmpAname = theAchievement.m_Name;
				ser.Add(ref tmpAname);
				theAchievement.ExportToIntArray(tmpAchievementIDs);
				ser.AddFixedArray(tmpAchievementIDs, ref tmpi);
			}

			cnt = CLHSSocialBase.s_FriendInviteRequests.Count;
			ser.Add(ref cnt);
			foreach (var it in CLHSSocialBase.s_FriendInviteRequests)
			{
				string fid = it.Key;
				ser.Add(ref fid);
				DateTime last = it.Value;
				ser.SerializeYMD(ref last);
			}
			cnt = CLHSSocialBase.s_FriendGiftRequests.Count;
			ser.Add(ref cnt);
			foreach (var it in CLHSSocialBase.s_FriendGiftRequests)
			{
				string fid = it.Key;
				ser.Add(ref fid);
				DateTime last = it.Value;
				ser.SerializeYMD(ref last);
			}

			cnt = CLHSMail.s_RewardedGlobalMails.Count;
			ser.Add(ref cnt);
			for (int i = 0; i < cnt; ++i)
			{
				int tmpE = CLHSMail.s_RewardedGlobalMails[i];
				ser.Add(ref tmpE);
			}

			cnt = CGNCharUI.CNotice.s_ReadNotices.Count;
			ser.Add(ref cnt);
			for (int i = 0; i < cnt; ++i)
			{
				int tmpE = CGNCharUI.CNotice.s_ReadNotices[i];
				ser.Add(ref tmpE);
			}
		}
		return true;
	}
    public bool Load(string name)
    {
#if !VELTATIA_PREPARE_NETWORK_DUMMYOPERATIONS && UNITY_EDITOR
#else
        try
#endif
        {
            if (!CLHSLoadProcessor.Load(s_FileHeader, name, this, true, s_SaveDataAESKey))
            {
                Reset();
                if (!CLHSLoadProcessor.s_FileNotExists)
                {
                    throw new CLHSThrowCommon(string.Format("Savedata {0} load failed.", name));
                }
                return false;
            }
        }
#if !VELTATIA_PREPARE_NETWORK_DUMMYOPERATIONS && UNITY_EDITOR
#else
        catch (Exception e)
        {   //심각한 오류
            Reset();
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Savedata load failed: {0}", e.ToString());
            s_SaveCounter = -1;
            CLHSThrowCommon.s_ExceptionThrowed = false;
            return false;
        }
#endif
        CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "UserData Loading Finished");
        return true;
    }
    public bool Save(string name)
    {
#if !VELTATIA_PREPARE_NETWORK_DUMMYOPERATIONS && UNITY_EDITOR
#else
        try
#endif
        {
            if (!CLHSSaveProcessor.Save(s_FileHeader, 0x01, name, this, true, s_SaveDataAESKey))
            {
                return false;
            }
        }
#if !VELTATIA_PREPARE_NETWORK_DUMMYOPERATIONS && UNITY_EDITOR
#else
        catch (Exception e)
        {
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "UserData save failed: {0}", e.ToString());
            CLHSThrowCommon.s_ExceptionThrowed = false;
            return false;
        }
#endif
        CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "UserData Saving Finished");
        return true;
    }
	public void Dispose() { }

    private static byte[] s_FileHeader = { 0x55, 0x44, 0x41, 0x54 };	//"UDAT"

    public void Reset()
    {
		m_NickName = string.Format("<{0}>", CLHSOutStringManager.s_Singleton.GetOutString("newbie"));
		m_Sex = ESex.SEX_NONE;
        m_BackNumber = 99;

        m_Emblem = 0;
        m_Gold = 1000;
        m_EXP = 0;
        m_Level = 1;
        m_AddStatPoint = 0;
		m_PowerLevel = 1;
		m_AgilityLevel = 1;
        //장비시스템
        for (int i = 0; i < CGNShopItem.c_NumParts; ++i)
        {
			m_aPartItemIndices[i] = 0;
			m_aPartItemVariations[i] = (i == 1) ? 1 : 0; ;
        }

        //아이템시스템
        m_MyItems.Clear();
        m_MyItems.Add(EncodeMyItem(1, -1));
        for (int i = 0; i < CGNShopItem.c_NumOneTimeItems; ++i)
        {
			m_aOneTimeItems[i] = 2;
        }
        m_SkillSystem.Init();

		m_EXPBoostCounter = 0;
		m_EXPBoostValue = c_ReqEXPsAddPerLevel;
        m_EXPBoostBuyTime = DateTime.MinValue;
		m_RankBoostCounter = 0;
		m_RankBoostValue = c_ReqEXPsAddPerLevel;
        m_RankBoostBuyTime = DateTime.MinValue;
        m_LastGameTime = CLHSTime.GetCurrentDateTime();

		m_NumCharges = 0;
        m_LastDailyBonusGoldChargeTime = DateTime.MinValue;
		m_SerialEnterCount = 0;
        m_LastEnterTime = DateTime.MinValue;
    }

    public int GetTotalStatPoint()
    {
        return m_Level - 1 + m_AddStatPoint;
    }

    public void GetProfileForExport(out string nickname, out string nickfont, out int portraitcode, out string portraiturl)
    {
        if (s_SocialProfileAllow)
        {
            nickname = m_NickName;
            nickfont = m_NickFont;
            portraitcode = m_PortraitCode;
            portraiturl = m_PortraitURL;
        }
        else
        {
            nickname = string.Format("<Player>{0}", CLHSNetworkPlayerManagerBase.s_MyUserIndex);
            nickfont = CLHSNGUIFuncs.s_CurrentGUIFont.m_Name.ToString();
            portraitcode = 0;
            portraiturl = string.Empty;
        }
    }

    public void AdjustFatigueAndWinLose()
    {
        bool bNotSaveTime = false;
		if (!CLHSUtilFuncs.IsSameWeek(m_LastGameTime.AddDays(-1), CLHSTime.GetCurrentDateTime().AddDays(-1)))
        {
#if _QA_TEST_PLAY_TIME_ACCEL
            if (CGNGame.s_PlayTimeAccelRatio == 1)
            {
#endif //_QA_TEST_PLAY_TIME_ACCEL
            m_NumWin = 0;
            m_NumLose = 0;
            m_NumDraw = 0;
            m_NumAbandon = 0;
            m_NumMultiplayGames = 0;
            CGNRankingManager.s_Singleton.m_Value.ResetMyScore();
            bNotSaveTime = true;
#if _QA_TEST_PLAY_TIME_ACCEL
            }
#endif //_QA_TEST_PLAY_TIME_ACCEL
        }
        if (!CLHSUtilFuncs.IsSameDay(m_LastGameTime, CLHSTime.GetCurrentDateTime()))
        {
            m_NumMultiplayGames = 0;
            bNotSaveTime = true;
        }

        DateTime ct = CLHSTime.GetCurrentDateTime();
        int regentime = 600;

#if _QA_TEST_PLAY_TIME_ACCEL
        regentime /= CGNGame.s_PlayTimeAccelRatio;
#endif //_QA_TEST_PLAY_TIME_ACCEL

        TimeSpan ts = ct - m_LastGameTime;
        if (ts.TotalSeconds > 0)
        {
            int regenPeriods = (int)(ts.TotalSeconds / regentime);
            m_Fatigue -= regenPeriods;
            if (m_Fatigue < 0)
            {
                m_Fatigue = 0;
            }
            m_LastGameTime = m_LastGameTime.AddSeconds(regenPeriods * regentime);
        }
        else
        {
            bNotSaveTime = true;
        }
        if (bNotSaveTime)
        {
            m_LastGameTime = ct;
        }
    }
    public void EncryptDatas()
    {
        int i = m_EncryptSequence % 30;
        switch (i)
        {
			case 0:
				m_Emblem.RandomEncrypt();
				m_Gold.RandomEncrypt();
				m_EXP.RandomEncrypt();
				m_Level.RandomEncrypt();
				m_AddStatPoint.RandomEncrypt();
				m_PowerLevel.RandomEncrypt();
				m_AgilityLevel.RandomEncrypt();
				break;
			case 1:
                CGNGameSetting.s_GameGold.RandomEncrypt();
				CGNGameSetting.s_BasicWinGameGold.RandomEncrypt();
				CGNGameSetting.s_GameGoldAddByRematch.RandomEncrypt();
				CGNGameSetting.s_SerialWinMultiplier.RandomEncrypt();
				break;
			case 2:
				m_Class.RandomEncrypt();
				m_NumWin.RandomEncrypt();
				m_NumLose.RandomEncrypt();
				m_NumDraw.RandomEncrypt();
				m_NumAbandon.RandomEncrypt();
				break;
			case 3:
				for (int j = 0; j < m_aOneTimeItems.Length; j++)
				{
					m_aOneTimeItems[j].RandomEncrypt();
				}
				break;
			case 4:
				m_NumMultiplayGames.RandomEncrypt();
				m_NumSerialWins.RandomEncrypt();
				m_NumSerialLoses.RandomEncrypt();
				m_GameCounter.RandomEncrypt();
				m_Fatigue.RandomEncrypt();
				break;
			case 5:
				m_EXPBoostCounter.RandomEncrypt();
				m_EXPBoostValue.RandomEncrypt();
				m_RankBoostCounter.RandomEncrypt();
				m_RankBoostValue.RandomEncrypt();
				m_NumCharges.RandomEncrypt();
				m_SerialEnterCount.RandomEncrypt();
                break;
            case 6:
                for (int j = 0; j < s_LotteryRandomNumbers.Length; j++)
                {
                    s_LotteryRandomNumbers[j].RandomEncrypt();
                }
                break;
            case 7:
                for (int j = 0; j < s_LotteryRatio_1.Length; j++)
                {
                    s_LotteryRatio_1[j].RandomEncrypt();
                }
                break;
            case 8:
                for (int j = 0; j < s_LotteryRatio_2.Length; j++)
                {
                    s_LotteryRatio_2[j].RandomEncrypt();
                }
                break;
            case 9:
                for (int j = 0; j < s_LotteryRatio_3.Length; j++)
                {
                    s_LotteryRatio_3[j].RandomEncrypt();
                }
                break;
			default:
				if (i >= 15)
				{
					m_SkillSystem.EncryptAll(i - 15);
				}
				break;
        }
        ++m_EncryptSequence;
    }



    public static bool IsItemSame(int id1, int id2)
    {
        if (id1 == 0)
        {
            id1 = 1;
        }
        if (id2 == 0)
        {
            id2 = 1;
        }
        return id1 == id2;
    }

    public bool IsSame(CGNSaveData other)
    {
        bool bPartItemsSame = true;
        for (int i = 0; i < CGNShopItem.c_NumParts; ++i)
        {
            if (!IsItemSame(m_aPartItemIndices[i], other.m_aPartItemIndices[i]))
            {
                bPartItemsSame = false;
            }
        }
        bool bPartVariationsSame = true;
        for (int i = 0; i < CGNShopItem.c_NumParts; ++i)
        {
            if (m_aPartItemVariations[i] != other.m_aPartItemVariations[i])
            {
                bPartVariationsSame = false;
            }
        }
        bool bOneTimeItemsSame = true;
        for (int i = 0; i < CGNShopItem.c_NumOneTimeItems; ++i)
        {
            if ((int)m_aOneTimeItems[i] != (int)other.m_aOneTimeItems[i])
            {
                bOneTimeItemsSame = false;
            }
        }

        return( m_UserID == other.m_UserID &&
			m_NickName == other.m_NickName &&
			m_NickFont == other.m_NickFont &&
			m_PortraitCode == other.m_PortraitCode &&
			m_PortraitURL == other.m_PortraitURL &&
			m_Sex == other.m_Sex &&
			m_BackNumber == other.m_BackNumber &&
			(int)m_Emblem == (int)other.m_Emblem &&
			(int)m_Gold == (int)other.m_Gold &&
			(int)m_EXP == (int)other.m_EXP &&
			(int)m_Level == (int)other.m_Level &&
			(int)m_AddStatPoint == (int)other.m_AddStatPoint &&
			(int)m_PowerLevel == (int)other.m_PowerLevel &&
			(int)m_AgilityLevel == (int)other.m_AgilityLevel &&
			(int)m_Class == (int)other.m_Class &&
			(int)m_NumWin == (int)other.m_NumWin &&
			(int)m_NumLose == (int)other.m_NumLose &&
			(int)m_NumDraw == (int)other.m_NumDraw &&
			(int)m_NumAbandon == (int)other.m_NumAbandon &&
			(int)m_NumSerialWins == (int)other.m_NumSerialWins &&
			(int)m_NumMultiplayGames == (int)other.m_NumMultiplayGames &&
			(int)m_NumSerialLoses == (int)other.m_NumSerialLoses &&
			(int)m_GameCounter == (int)other.m_GameCounter &&
			(int)m_Fatigue == (int)other.m_Fatigue &&
			(int)m_NumCharges == (int)other.m_NumCharges &&
			(int)m_SerialEnterCount == (int)other.m_SerialEnterCount &&
			bPartItemsSame &&
			bPartVariationsSame &&
			bOneTimeItemsSame);
    }
    public bool IsUpgradeSame(CGNSaveData other)
    {
        return (int)m_Emblem == (int)other.m_Emblem &&
			(int)m_Gold == (int)other.m_Gold &&
			(int)m_EXP == (int)other.m_EXP &&
			(int)m_PowerLevel == (int)other.m_PowerLevel &&
			(int)m_AgilityLevel == (int)other.m_AgilityLevel;
    }
    public bool CheckAndSetEquip(out bool takeoff, bool owned, ref int curitemid, ref int curitemvariation, int originitemid, int originitemvariation)
    {
        CGNShopItemManager shopSet = CGNShopItemManager.s_Singleton.m_Value;
        CGNShopItem origincurShopItem = shopSet.GetShopItem(curitemid);
        bool changed = false;
        takeoff = false;
        if (owned && origincurShopItem != null && origincurShopItem.IsEquipable(m_Level, m_PowerLevel, m_AgilityLevel))
        {
            if (!IsItemSame(curitemid, originitemid))
            {
                changed = true;
            }
            if (curitemvariation != originitemvariation)
            {
                changed = true;
            }
        }
        else
        {
            changed = true;
            takeoff = true;
        }
        return changed;
    }
    public void CopyDataFrom(CGNSaveData other)
    {
		//서버상에서의 UserIndex;
        m_UserIndex = other.m_UserIndex;
        m_UserID = other.m_UserID;
		
        //기본 정보 추가
		m_NickName = other.m_NickName;
		m_NickFont = other.m_NickFont;
		m_PortraitCode = other.m_PortraitCode;
		m_PortraitURL = other.m_PortraitURL;
		m_Sex = other.m_Sex;
		m_BackNumber = other.m_BackNumber;

        //기본정보
		m_Emblem = other.m_Emblem;                               //엠블렘
		m_Gold = other.m_Gold;                                   //골드
		m_EXP = other.m_EXP;                                     //경험치
		m_Level = other.m_Level;                                 //레벨
		m_AddStatPoint = other.m_AddStatPoint;                   //추가 능력치 포인트
		m_PowerLevel = other.m_PowerLevel;
		m_AgilityLevel = other.m_AgilityLevel;

        //무료게임
		m_Class = other.m_Class;
		m_NumWin = other.m_NumWin;
		m_NumLose = other.m_NumLose;
		m_NumDraw = other.m_NumDraw;
		m_NumAbandon = other.m_NumAbandon;
        m_LastGameTime = other.m_LastGameTime;
		m_NumSerialWins = other.m_NumSerialWins;
        m_NumMultiplayGames = other.m_NumMultiplayGames;
		m_NumSerialLoses = other.m_NumSerialLoses;
		m_GameCounter = other.m_GameCounter;
		m_Fatigue = other.m_Fatigue;

		m_NumCharges = other.m_NumCharges;
        m_LastDailyBonusGoldChargeTime = other.m_LastDailyBonusGoldChargeTime;
		m_SerialEnterCount = other.m_SerialEnterCount;
        m_LastEnterTime = other.m_LastEnterTime;
        
        m_CustomRidiculeMessage = other.m_CustomRidiculeMessage;

		m_EXPBoostCounter = other.m_EXPBoostCounter;
		m_EXPBoostValue = other.m_EXPBoostValue;
        m_EXPBoostBuyTime = other.m_EXPBoostBuyTime;
		m_RankBoostCounter = other.m_RankBoostCounter;
		m_RankBoostValue = other.m_RankBoostValue;
        m_RankBoostBuyTime = other.m_RankBoostBuyTime;

        for (int i = 0; i < CGNShopItem.c_NumParts; ++i)
        {
            m_aPartItemIndices[i] = other.m_aPartItemIndices[i];
            m_aPartItemVariations[i] = other.m_aPartItemVariations[i];
        }
        for (int i = 0; i < CGNShopItem.c_NumOneTimeItems; ++i)
        {
            m_aOneTimeItems[i] = other.m_aOneTimeItems[i];
        }

        m_MyItems.Clear();
        for (int i = 0; i < other.m_MyItems.Count; ++i)
        {
            m_MyItems.Add(other.m_MyItems[i]);
        }

        m_SkillSystem.CopyDataFrom(other.m_SkillSystem);
    }
    public void CopyUpgradeDataFrom(CGNSaveData other)
    {
		m_Emblem = other.m_Emblem;                               //엠블렘
		m_Gold = other.m_Gold;                                   //골드
		m_EXP = other.m_EXP;                                     //경험치
		m_PowerLevel = other.m_PowerLevel;
		m_AgilityLevel = other.m_AgilityLevel;
    }
    public void CopyPartsDataFrom(CGNSaveData other)
    {
        for (int i = 0; i < CGNShopItem.c_NumParts; ++i)
        {
            m_aPartItemIndices[i] = other.m_aPartItemIndices[i];
            m_aPartItemVariations[i] = other.m_aPartItemVariations[i];
        }
    }
    public void CopyMyItemsFrom(CGNSaveData other)
    {
		m_Emblem = other.m_Emblem;                               //엠블렘
		m_Gold = other.m_Gold;                                   //골드
		m_EXP = other.m_EXP;                                     //경험치

        for (int i = 0; i < CGNShopItem.c_NumOneTimeItems; ++i)
        {
            m_aOneTimeItems[i] = other.m_aOneTimeItems[i];
        }
        m_MyItems.Clear();
        for (int i = 0; i < other.m_MyItems.Count; ++i)
        {
            m_MyItems.Add(other.m_MyItems[i]);
        }
    }
    public void CopyOneTimeItemsFrom(CGNSaveData other)
    {
        for (int i = 0; i < CGNShopItem.c_NumOneTimeItems; ++i)
        {
            m_aOneTimeItems[i] = other.m_aOneTimeItems[i];
        }
    }
    public void CopySkillDataFrom(CGNSaveData other)
    {
		m_Emblem = other.m_Emblem;                               //엠블렘
		m_Gold = other.m_Gold;                                   //골드
        m_SkillSystem.CopyDataFrom(other.m_SkillSystem);
    }
    public bool IsNickInfoSame(CGNSaveData other)
    {
		return m_NickName == other.m_NickName &&
			m_NickFont == other.m_NickFont &&
			m_PortraitCode == other.m_PortraitCode &&
			m_PortraitURL == other.m_PortraitURL;
    }
    public void CopyNickInfoFrom(CGNSaveData other)
    {
		m_NickName = other.m_NickName;
		m_NickFont = other.m_NickFont;
		m_PortraitCode = other.m_PortraitCode;
		m_PortraitURL = other.m_PortraitURL;
    }
    public void CopyCounterServiceInfoFrom(CGNSaveData other)
    {
		m_EXPBoostCounter = other.m_EXPBoostCounter;
		m_EXPBoostValue = other.m_EXPBoostValue;
        m_EXPBoostBuyTime = other.m_EXPBoostBuyTime;
		m_RankBoostCounter = other.m_RankBoostCounter;
		m_RankBoostValue = other.m_RankBoostValue;
        m_RankBoostBuyTime = other.m_RankBoostBuyTime;
    }
    public void CopyWinLoseInfoFrom(CGNSaveData other)
    {
        m_NumWin = other.m_NumWin;
        m_NumLose = other.m_NumLose;
        m_NumDraw = other.m_NumDraw;
        m_NumAbandon = other.m_NumAbandon;
        m_NumMultiplayGames = other.m_NumMultiplayGames;
        m_NumSerialWins = other.m_NumSerialWins;
        m_NumSerialLoses = other.m_NumSerialLoses;
    }

    public void CheckData()
    {
    }
    public int GetLevel()
    {
        return m_Level;
    }
    public bool IsItemOwned(int itemid)
    {
        for (int i = 0; i < m_MyItems.Count; ++i)
        {
            ushort itemcode;
            short duration;
            DecodeMyItem(out itemcode, out duration, m_MyItems[i]);
            if ((ushort)itemid == itemcode)
            {
                return true;
            }
        }
        return false;
    }
    public bool IsFirstGoldCharge()
    {
        return false;
    }
    public bool IsDailyGoldChargeBonusEnabled()
    {
        return !IsFirstGoldCharge();
    }


    public static int MakeGameCounter(EGameCounterCode curcode, EGameCounterCode nextcode, int counter)
    {
        return (((int)curcode & 0xf) << 28) + (((int)nextcode & 0xf) << 24) + (counter & 0xffffff);
    }
    public static void AnalizeGameCounter(out EGameCounterCode curcode, out EGameCounterCode nextcode, out int counter, int input)
    {
        curcode = (EGameCounterCode)((input >> 28) & 0xf);
        nextcode = (EGameCounterCode)((input >> 24) & 0xf);
        counter = input & 0xffffff;
    }
    public static int GetFatigueLevel(int fatigue)
    {
        if (fatigue < 5)
        {
            return 0;
        }
        if (fatigue < 10)
        {
            return 1;
        }
        if (fatigue < 15)
        {
            return 2;
        }
        return 3;
    }
    public static int GetFatiguePenalty(int fatigue)
    {
        switch (GetFatigueLevel(fatigue))
        {
            case 0:
                return 0;
            case 1:
                return -7;
            case 2:
                return -15;
        }
        return -25;
    }

    public static int GetRecoveredFatigue(int fatigue, DateTime lastplayedtime)
    {
        return fatigue;
    }
}
