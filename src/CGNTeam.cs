using System;
using System.Collections.Generic;
using TALDELOR;

/// <summary>
/// One side of a match (or the player's own look on the character screen): who plays it, how he
/// looks (the parts and textures of CGNCharacter), his match stats, his keeper and whether this
/// device controls him (the player's input, or the computer's AI for a computer opponent).
/// </summary>
public class CGNTeam : CLHSNetworkPlayerBase
{
	public struct StrPortraitInfo
	{
		public string m_SpriteName;
	}

	public class CBodyTemplate
	{
		public string m_BodyMaleMeshFilename;
		public string m_BodyFemaleMeshFilename;
		public string[] m_aMaleBodySkinTextureNames = new string[CGNCharacter.c_NumSkinColors];
		public string[] m_aFemaleBodySkinTextureNames = new string[CGNCharacter.c_NumSkinColors];
	}

	public class CHeadTemplate
	{
		public string m_HeadMaleMeshFilename;
		public string m_HeadFemaleMeshFilename;
	}

	public class CHairTemplate
	{
		public string m_HairMaleMeshFilename;
		public string m_HairFemaleMeshFilename;
	}

	public class CGlovesTemplate
	{
		public string m_GlovesMaleMeshFilename;
		public string m_GlovesFemaleMeshFilename;
	}

	public class CShoesTemplate
	{
		public string m_ShoesMaleMeshFilename;
		public string m_ShoesFemaleMeshFilename;
	}

	/// <summary>
	/// Sprites of the portrait codes 1 to 30, taken from the portrait buttons of the profile panel
	/// the first time it is built (null until then).
	/// </summary>
	public static StrPortraitInfo[] s_aPortraitInfos = null;
	/// <summary>
	/// Words a nickname or a taunt must not contain (ETC/badnick, ETC/badridicule; null until loaded).
	/// </summary>
	public static string[] s_aBadNicknames = null;
	public static string[] s_BadRidicules = null;

	/// <summary>
	/// Part templates of the default look, by part slot (body, head, hair, gloves, shoes); the
	/// meshes are MESH/char02_{template} (male) and MESH/char01_{template} (female).
	/// </summary>
	private static readonly string[] s_aDefaultPartTemplates = { "body1", "head1", "hair1", "gloves1", "shoes1" };
	private const int c_DefaultItemID = 1;

	public long m_SessionID;

	public string m_NickName = string.Empty;
	public string m_NickFont = string.Empty;
	public int m_PortraitCode;
	public string m_PortraitURL = string.Empty;
	public string m_RidiculeMessage = string.Empty;
	public int m_Level = 1;
	public CGNSaveData.ESex m_Sex = CGNSaveData.ESex.SEX_MALE;
	public int m_BackNumber = 99;
	/// <summary>No part item is worn: the prefab textures stay where a part texture is missing.</summary>
	public bool m_NoCostume = true;
	public int[] m_aPartTextureVariations = new int[CGNShopItem.c_NumParts];
	public CLHSIndexedString[] m_aPartTextureFilename = new CLHSIndexedString[CGNShopItem.c_NumParts];
	public CBodyTemplate m_BodyTemplate = new CBodyTemplate();
	public CHeadTemplate m_HeadTemplate = new CHeadTemplate();
	public CHairTemplate m_HairTemplate = new CHairTemplate();
	public CGlovesTemplate m_GlovesTemplate = new CGlovesTemplate();
	public CShoesTemplate m_ShoesTemplate = new CShoesTemplate();

	public CGNTeamStat m_Stat = new CGNTeamStat();
	public CGNKeeper m_Keeper;

	/// <summary>
	/// This device plays the team: the player's input, or the AI when m_AIEnabled.
	/// </summary>
	public bool m_ControlEnabled;
	public bool m_AIEnabled;
	/// <summary>
	/// Buffs and used items the server sent with the team's data, applied after the stats are set.
	/// </summary>
	public int[] m_TempBuffData;
	public int[] m_TempUsedItems;

	/// <summary>
	/// The kick the team's player (or its AI) prepares: the point of the goal plane (x across,
	/// y up) he aims at and the strength of the kick, from 0 to 1. KickStart takes them.
	/// </summary>
	public StrTALDELORFixedVector2 m_KickAim = StrTALDELORFixedVector2.zero;
	public StrTALDELORFixedPoint m_KickStrength = StrTALDELORFixedPoint.s_One;

	public bool m_RematchSent;
	public bool m_RematchReceived;
	public float m_RematchTimer;

	/// <summary>
	/// The current kick's defence was refused by the server: the keeper may not set one again.
	/// </summary>
	public bool m_DefenceIgnored;

	public CGNTeam(long userindex, CGNStageClient stage)
	{
		m_UserIndex = userindex;
		for (int i = 0; i < m_aPartTextureFilename.Length; i++)
		{
			m_aPartTextureFilename[i] = string.Empty;
		}
	}

	/// <summary>
	/// Takes the player's profile, look and stats from save data. The team is one this device
	/// plays (the server's user data keeps m_ControlEnabled as it was).
	/// </summary>
	public void SetupWithSaveData(CGNSaveData savedata)
	{
		m_NickName = savedata.m_NickName;
		m_NickFont = savedata.m_NickFont;
		m_PortraitCode = savedata.m_PortraitCode;
		m_PortraitURL = savedata.m_PortraitURL;
		m_RidiculeMessage = savedata.m_CustomRidiculeMessage;
		m_Level = (int)savedata.m_Level;
		m_Sex = savedata.m_Sex;
		m_BackNumber = savedata.m_BackNumber;
		m_ControlEnabled = true;

		SetupParts(savedata);
		SetupStats(savedata);
	}

	/// <summary>
	/// A computer opponent: its shown nickname, its look and stats from the given save data, the
	/// portrait of its icon index; its character type picks the sex when the data has none. The AI
	/// plays it.
	/// </summary>
	public void SetupMob(string nickname, CGNSaveData savedata, int iconindex, int chartype, int stagenum)
	{
		if (savedata.m_Sex == CGNSaveData.ESex.SEX_NONE)
		{
			savedata.m_Sex = (chartype % 2 == 0) ? CGNSaveData.ESex.SEX_MALE : CGNSaveData.ESex.SEX_FEMALE;
		}
		if (savedata.m_PortraitCode == 0 && string.IsNullOrEmpty(savedata.m_PortraitURL))
		{
			savedata.m_PortraitCode = iconindex;
		}
		SetupWithSaveData(savedata);
		if (!string.IsNullOrEmpty(nickname))
		{
			m_NickName = nickname;
		}
		AIOn();
	}

	/// <summary>
	/// The server's buff and used-item data: the buff types running and the items used this match.
	/// </summary>
	public void ApplyTempBuffAndUsedItemData()
	{
		if (m_TempBuffData != null)
		{
			for (int i = 0; i < m_TempBuffData.Length; i++)
			{
				m_Stat.m_BuffManager.AddBuff((CGNBuffBase.EType)m_TempBuffData[i]);
			}
		}
		if (m_TempUsedItems != null)
		{
			m_Stat.m_UsedItems.Clear();
			for (int i = 0; i < m_TempUsedItems.Length; i++)
			{
				m_Stat.m_UsedItems.Add(m_TempUsedItems[i]);
			}
		}
	}

	private CGNShopItem GetWornItem(CGNSaveData savedata, int slot)
	{
		CGNShopItemManager manager = CGNShopItemManager.s_Singleton.m_Value;
		if (manager == null)
		{
			return null;
		}
		return manager.GetShopItem(savedata.m_aPartItemIndices[slot]);
	}

	/// <summary>
	/// Each part slot is dressed by the item worn on it; a body item (other than the default)
	/// with its own template for another slot dresses that slot too. A slot without an item takes
	/// the default item's template. The variation of the slot picks its texture among the item's.
	/// </summary>
	private void SetupParts(CGNSaveData savedata)
	{
		CGNShopItemManager manager = CGNShopItemManager.s_Singleton.m_Value;
		CGNShopItem defaultitem = (manager != null) ? manager.GetShopItem(c_DefaultItemID) : null;
		CGNShopItem bodyitem = GetWornItem(savedata, 0);
		string[] templates = new string[CGNShopItem.c_NumParts];

		m_NoCostume = true;
		for (int slot = 0; slot < CGNShopItem.c_NumParts; slot++)
		{
			CGNShopItem item = GetWornItem(savedata, slot);
			int variation = savedata.m_aPartItemVariations[slot];
			if (slot != 0 && bodyitem != null && bodyitem.m_ID != c_DefaultItemID && !string.IsNullOrEmpty(bodyitem.m_aPartTemplateNames[slot]))
			{
				item = bodyitem;
				variation = 0;
			}
			if (item == null || string.IsNullOrEmpty(item.m_aPartTemplateNames[slot]))
			{
				item = defaultitem;
			}
			else if (item.m_ID != c_DefaultItemID)
			{
				m_NoCostume = false;
			}

			templates[slot] = (item != null && !string.IsNullOrEmpty(item.m_aPartTemplateNames[slot])) ? item.m_aPartTemplateNames[slot] : s_aDefaultPartTemplates[slot];
			m_aPartTextureVariations[slot] = savedata.m_aPartItemVariations[slot];
			string texture = string.Empty;
			if (item != null && item.m_aaPartTextureVariations[slot] != null && item.m_aaPartTextureVariations[slot].Count > 0)
			{
				List<string> textures = item.m_aaPartTextureVariations[slot];
				texture = textures[(variation >= 0 && variation < textures.Count) ? variation : 0];
			}
			m_aPartTextureFilename[slot] = texture;
		}
		// The head slot's variation is the skin colour, one of c_NumSkinColors.
		if (m_aPartTextureVariations[1] < 0 || m_aPartTextureVariations[1] >= CGNCharacter.c_NumSkinColors)
		{
			m_aPartTextureVariations[1] = 0;
		}

		m_BodyTemplate.m_BodyMaleMeshFilename = GetMeshFilename(templates[0], false);
		m_BodyTemplate.m_BodyFemaleMeshFilename = GetMeshFilename(templates[0], true);
		for (int i = 0; i < CGNCharacter.c_NumSkinColors; i++)
		{
			m_BodyTemplate.m_aMaleBodySkinTextureNames[i] = string.Format("MESH/char02_skin_{0:D2}", i + 1);
			m_BodyTemplate.m_aFemaleBodySkinTextureNames[i] = string.Format("MESH/char01_skin_{0:D2}", i + 1);
		}
		m_HeadTemplate.m_HeadMaleMeshFilename = GetMeshFilename(templates[1], false);
		m_HeadTemplate.m_HeadFemaleMeshFilename = GetMeshFilename(templates[1], true);
		m_HairTemplate.m_HairMaleMeshFilename = GetMeshFilename(templates[2], false);
		m_HairTemplate.m_HairFemaleMeshFilename = GetMeshFilename(templates[2], true);
		m_GlovesTemplate.m_GlovesMaleMeshFilename = GetMeshFilename(templates[3], false);
		m_GlovesTemplate.m_GlovesFemaleMeshFilename = GetMeshFilename(templates[3], true);
		m_ShoesTemplate.m_ShoesMaleMeshFilename = GetMeshFilename(templates[4], false);
		m_ShoesTemplate.m_ShoesFemaleMeshFilename = GetMeshFilename(templates[4], true);
	}

	private static string GetMeshFilename(string template, bool female)
	{
		return string.Format(female ? "MESH/char01_{0}" : "MESH/char02_{0}", template);
	}

	/// <summary>
	/// The stats the stat bars show and the match plays with. Power gives kick power and keeper
	/// elasticity, agility kick accuracy and keeper speed (their visual values); the worn items'
	/// options, raised by the item-up skill, add to them. Each match stat is its CGNGameSetting
	/// base grown by its factor per point: base * (1 + pow)^value.
	/// </summary>
	private void SetupStats(CGNSaveData savedata)
	{
		int power = 0, agility = 0, kickspeed = 0, kickaccuracy = 0, keeperscale = 0, keeperspeed = 0;
		List<CGNShopItem> counted = new List<CGNShopItem>();
		for (int slot = 0; slot < CGNShopItem.c_NumParts; slot++)
		{
			CGNShopItem item = GetWornItem(savedata, slot);
			if (item == null || counted.Contains(item))
			{
				continue;
			}
			counted.Add(item);
			for (int i = 0; i < item.m_aOptions.Length; i++)
			{
				int value = item.m_aOptions[i].m_Value;
				switch (item.m_aOptions[i].m_Type)
				{
					case CGNShopItem.EOption.OPTION_POWER:			power += value;			break;
					case CGNShopItem.EOption.OPTION_AGILITY:		agility += value;		break;
					case CGNShopItem.EOption.OPTION_KICKSPEED:		kickspeed += value;		break;
					case CGNShopItem.EOption.OPTION_KICKACCURACY:	kickaccuracy += value;	break;
					case CGNShopItem.EOption.OPTION_KEEPERSCALE:	keeperscale += value;	break;
					case CGNShopItem.EOption.OPTION_KEEPERSPEED:	keeperspeed += value;	break;
				}
			}
		}

		double itembonus = savedata.m_SkillSystem.GetSkill(CGNSkillBase.ESkillType.SKILL_ITEMUP).GetMySkillBonus(savedata);
		CGNTeamStat.CStatData data = m_Stat.m_OriginalData;
		data.m_KickPowerVData = CGNSaveData.GetVisualValueOfStat((int)savedata.m_PowerLevel);
		data.m_KickPowerVDataAdd = (int)((power + kickspeed) * itembonus);
		data.m_KickAccuracyVData = CGNSaveData.GetVisualValueOfStat((int)savedata.m_AgilityLevel);
		data.m_KickAccuracyVDataAdd = (int)((agility + kickaccuracy) * itembonus);
		data.m_KeeperElasticityVData = CGNSaveData.GetVisualValueOfStat((int)savedata.m_PowerLevel);
		data.m_KeeperElasticityVDataAdd = (int)((power + keeperscale) * itembonus);
		data.m_KeeperSpeedVData = CGNSaveData.GetVisualValueOfStat((int)savedata.m_AgilityLevel);
		data.m_KeeperSpeedVDataAdd = (int)((agility + keeperspeed) * itembonus);

		double kickpower = data.m_KickPowerVData + data.m_KickPowerVDataAdd;
		double kickacc = data.m_KickAccuracyVData + data.m_KickAccuracyVDataAdd;
		double elasticity = data.m_KeeperElasticityVData + data.m_KeeperElasticityVDataAdd;
		double speed = data.m_KeeperSpeedVData + data.m_KeeperSpeedVDataAdd;
		data.m_KickSpeed = MakeStat(CGNGameSetting.s_KickSpeedBase, CGNGameSetting.s_KickSpeedPow, kickpower);
		data.m_KickRadius = MakeStat(CGNGameSetting.s_KickRadiusBase, CGNGameSetting.s_KickRadiusPow, kickacc);
		data.m_KeeperScale = MakeStat(CGNGameSetting.s_KeeperScaleBase, CGNGameSetting.s_KeeperScalePow, elasticity);
		data.m_KeeperRunSpeed = MakeStat(CGNGameSetting.s_KeeperRunSpeedBase, CGNGameSetting.s_KeeperRunSpeedPow, speed);
		data.m_KeeperJumpSpeed = MakeStat(CGNGameSetting.s_KeeperJumpSpeedBase, CGNGameSetting.s_KeeperJumpSpeedPow, elasticity);
		data.m_Offence = (int)(kickpower + kickacc);
		data.m_Defence = (int)(elasticity + speed);

		m_Stat.Revert();
	}

	private static StrTALDELORFixedPoint MakeStat(double statbase, double pow, double value)
	{
		return (StrTALDELORFixedPoint)(statbase * Math.Pow(1.0 + pow, value));
	}

	/// <summary>
	/// Builds the team's keeper for a match: his character, scale, body and animation. A computing
	/// that played with the team's old keeper goes on with the new one.
	/// </summary>
	public void InitKeeper(CGNComputing computing)
	{
		CGNKeeper oldkeeper = m_Keeper;
		if (m_Keeper != null)
		{
			m_Keeper.Dispose();
		}
		m_Keeper = new CGNKeeper(this);
		if (computing != null && oldkeeper != null)
		{
			if (computing.m_CurrentKicker == oldkeeper)
			{
				computing.m_CurrentKicker = m_Keeper;
			}
			if (computing.m_CurrentKeeper == oldkeeper)
			{
				computing.m_CurrentKeeper = m_Keeper;
			}
		}
		m_Keeper.InitCharacter(this);
		m_Keeper.InitScaleWithTeamData();
		m_Keeper.InitPhysics();
		m_Keeper.InitAnimation();
		m_Keeper.ResetKeeperBody();
		m_Keeper.UpdateKeeper3DObject();
	}

	/// <summary>
	/// A new kick (or a new match): the keeper has no defence yet and may set one.
	/// </summary>
	public void InitControl()
	{
		m_DefenceIgnored = false;
		if (m_Keeper != null)
		{
			m_Keeper.ClearDefence();
		}
	}

	public void DefenceIgnored()
	{
		m_DefenceIgnored = true;
	}

	/// <summary>
	/// The player may set this team's keeper's defence: this device plays him by input (not the
	/// AI), he has none for the current kick and the server has not refused one.
	/// </summary>
	public bool IsDefenceSettable()
	{
		if (!m_ControlEnabled || m_AIEnabled || m_DefenceIgnored || m_Keeper == null)
		{
			return false;
		}
		return m_Keeper.m_DefenceStartTime < StrTALDELORFixedPoint.s_Zero;
	}

	public void AIOn()
	{
		m_AIEnabled = true;
	}

	public void AIOff()
	{
		m_AIEnabled = false;
	}

	/// <summary>
	/// Portrait codes 1 to 30 are the built-in sprites (pic_01 to pic_30, or the profile panel's
	/// sprite for the code once known); code 0 is the social picture from url, shown as a texture
	/// by the caller, and falls back to the first sprite when there is no url.
	/// </summary>
	public static void SetupPortraitSprite(UISprite sprite, int code, string url)
	{
		if (sprite == null)
		{
			return;
		}
		if (code <= 0)
		{
			if (!string.IsNullOrEmpty(url))
			{
				return;
			}
			code = 1;
		}
		string spritename = null;
		if (s_aPortraitInfos != null && code <= s_aPortraitInfos.Length)
		{
			spritename = s_aPortraitInfos[code - 1].m_SpriteName;
		}
		if (string.IsNullOrEmpty(spritename))
		{
			spritename = string.Format("pic_{0:D2}", code);
		}
		sprite.spriteName = spritename;
	}
}
