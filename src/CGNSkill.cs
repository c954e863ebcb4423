using TALDELOR;

/// <summary>
/// A skill of the skill system: its level (0 = locked, up to c_MaxSkillLevel) raises a bonus
/// multiplier from 1 at level 0 to m_MaxSkillBonus at the top level.
/// </summary>
public class CGNSkillBase
{
	/// <summary>
	/// The lottery codes 1 to 3 (ATTACK, FREEKICK, MAGICHAND) raise m_aSkills[code - 1] of the
	/// skill system; the three skills themselves are EXPUP, RANKUP and ITEMUP.
	/// </summary>
	public enum ESkillType
	{
		SKILL_NONE = 0,
		SKILL_ATTACK = 1,
		SKILL_FREEKICK = 2,
		SKILL_MAGICHAND = 3,
		SKILL_EXPUP,
		SKILL_RANKUP,
		SKILL_ITEMUP,
	}

	public const int c_MaxSkillLevel = 12;

	/// <summary>
	/// Shown in place of the level number at the top level.
	/// </summary>
	public static string s_MasterLevelString = "M";

	public ESkillType m_Type;
	public string m_SpriteName;
	public string m_Title;
	public string m_Brief;
	public string m_DetailMessage;
	public string m_UnlockMessage;
	public int m_UnlockGold;
	public int m_UnlockEmblem;
	public double m_MaxSkillBonus;
	public StrTALDELOREncryptedInt m_CurrentSkillLevel;

	public CGNSkillBase(ESkillType type, string spritename, string title, string brief, string detail, string unlockmessage, int unlockgold, int unlockemblem, double maxbonus)
	{
		m_Type = type;
		m_SpriteName = spritename;
		m_Title = title;
		m_Brief = brief;
		m_DetailMessage = detail;
		m_UnlockMessage = unlockmessage;
		m_UnlockGold = unlockgold;
		m_UnlockEmblem = unlockemblem;
		m_MaxSkillBonus = maxbonus;
		m_CurrentSkillLevel = 0;
	}

	/// <summary>
	/// The level of this skill in the given save data's skill system.
	/// </summary>
	public int GetSkillLevel(CGNSaveData savedata)
	{
		CGNSkillBase skill = savedata.m_SkillSystem.GetSkill(m_Type);
		return skill != null ? (int)skill.m_CurrentSkillLevel : 0;
	}

	public bool IsEnabled(CGNSaveData savedata)
	{
		return GetSkillLevel(savedata) > 0;
	}

	/// <summary>
	/// Multiplier at a level, rising in equal steps: 1 at level 0, m_MaxSkillBonus at level 12.
	/// </summary>
	public double GetSkillBonus(int level)
	{
		if (level < 0) { level = 0; }
		if (level > c_MaxSkillLevel) { level = c_MaxSkillLevel; }
		return 1.0 + (m_MaxSkillBonus - 1.0) * level / c_MaxSkillLevel;
	}

	public double GetMySkillBonus(CGNSaveData savedata)
	{
		return GetSkillBonus(GetSkillLevel(savedata));
	}

	public double GetMaxSkillBonus()
	{
		return GetSkillBonus(c_MaxSkillLevel);
	}

	/// <summary>
	/// One level up, to the top level at most: this skill's own, or the same skill's in the given
	/// save data.
	/// </summary>
	public void IncreaseSkillLevel(CGNSaveData savedata = null)
	{
		CGNSkillBase skill = savedata != null ? savedata.m_SkillSystem.GetSkill(m_Type) : this;
		if ((int)skill.m_CurrentSkillLevel < c_MaxSkillLevel)
		{
			skill.m_CurrentSkillLevel = (int)skill.m_CurrentSkillLevel + 1;
		}
	}
}

/// <summary>
/// The player's skills, in the slot order EXPUP, RANKUP, ITEMUP. Only the levels are saved and
/// exchanged.
/// </summary>
public class CGNSkillSystem
{
	public const int c_NumSkills = 3;

	public CGNSkillBase[] m_aSkills;

	public CGNSkillSystem()
	{
		m_aSkills = new CGNSkillBase[c_NumSkills];
		m_aSkills[0] = new CGNSkillBase(CGNSkillBase.ESkillType.SKILL_EXPUP, "icon_skill_exp", "skill_expup", "skill_expup_brief", "skill_expup_detail", "skill_unlock", 100, 0, 3.0);
		m_aSkills[1] = new CGNSkillBase(CGNSkillBase.ESkillType.SKILL_RANKUP, "icon_skill_rank", "skill_rankup", "skill_rankup_brief", "skill_rankup_detail", "skill_unlock", 100, 0, 3.0);
		m_aSkills[2] = new CGNSkillBase(CGNSkillBase.ESkillType.SKILL_ITEMUP, "icon_skill_item", "skill_itemup", "skill_itemup_brief", "skill_itemup_detail", "skill_unlock", 100, 0, 3.0);
	}

	public void Init()
	{
		for (int i = 0; i < m_aSkills.Length; i++)
		{
			m_aSkills[i].m_CurrentSkillLevel = 0;
		}
	}

	/// <summary>
	/// Null when the system has no skill of that type.
	/// </summary>
	public CGNSkillBase GetSkill(CGNSkillBase.ESkillType type)
	{
		for (int i = 0; i < m_aSkills.Length; i++)
		{
			if (m_aSkills[i].m_Type == type)
			{
				return m_aSkills[i];
			}
		}
		return null;
	}

	public void CopyDataFrom(CGNSkillSystem other)
	{
		for (int i = 0; i < m_aSkills.Length; i++)
		{
			m_aSkills[i].m_CurrentSkillLevel = (int)other.m_aSkills[i].m_CurrentSkillLevel;
		}
	}

	/// <summary>
	/// CGNSaveData.EncryptDatas spreads its work over frames and hands the frame's step here: each
	/// step re-encrypts one skill's level in turn.
	/// </summary>
	public void EncryptAll(int step)
	{
		m_aSkills[step % m_aSkills.Length].m_CurrentSkillLevel.RandomEncrypt();
	}

	/// <summary>
	/// An array of the exchanged size: one level per skill slot.
	/// </summary>
	public static int[] CreateIntArrayForExport()
	{
		return new int[c_NumSkills];
	}

	public int[] MakeAndExportToIntArray()
	{
		int[] data = CreateIntArrayForExport();
		for (int i = 0; i < m_aSkills.Length; i++)
		{
			data[i] = (int)m_aSkills[i].m_CurrentSkillLevel;
		}
		return data;
	}

	/// <summary>
	/// Takes the levels of the saved (store) data; slots missing from the array keep theirs.
	/// </summary>
	public void ImportFromIntArray(int[] data)
	{
		for (int i = 0; i < m_aSkills.Length && i < data.Length; i++)
		{
			m_aSkills[i].m_CurrentSkillLevel = data[i];
		}
	}

	/// <summary>
	/// Takes the levels a match sends for a player (the same layout as the export).
	/// </summary>
	public void ImportGameDataFromIntArray(int[] data)
	{
		ImportFromIntArray(data);
	}
}
