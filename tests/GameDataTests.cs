// Tests of the game data and rules: shop items and catalogue, skills, boosters, item uses.
using System;
using System.IO;
using TALDELOR;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit creates one instance for each test. The constructor resets the engine and installs a
/// Chinese string manager; Dispose restores the previous manager, resets the engine and removes the
/// temp folder.
/// </summary>
public class GameDataTests : IDisposable
{
	/// <summary>
	/// Captured by the field initializer before the constructor replaces the singleton.
	/// </summary>
	readonly CLHSOutStringManager m_OldStrings = CLHSOutStringManager.s_Singleton;
	/// <summary>
	/// Created only by the unreadable-catalogue test, hence the existence check in Dispose.
	/// </summary>
	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "gamedatatests-" + Guid.NewGuid().ToString("N"));

	public GameDataTests()
	{
		EngineHost.Reset();
		CLHSOutStringManager.CreateManager("chinese");
	}

	public void Dispose()
	{
		CLHSOutStringManager.s_Singleton = m_OldStrings;
		EngineHost.Reset();
		if (Directory.Exists(m_Dir))
		{
			Directory.Delete(m_Dir, true);
		}
	}

	[Fact]
	public void PartEquipCodeKeepsItemAndVariation()
	{
		// Item 12 with variation 3 round-trips through both the short and the int decode
		// overloads.
		int code = CGNShopItem.EncodePartEquip(12, 3);
		short id;
		short variation;
		CGNShopItem.DecodePartEquip(out id, out variation, code);
		int iid;
		int ivariation;
		CGNShopItem.DecodePartEquip(out iid, out ivariation, code);
		Assert.Equal(new int[] { 12, 3, 12, 3 }, new int[] { id, variation, iid, ivariation });
	}

	[Fact]
	public void ItemNeedsLevelPowerAgilityAndSex()
	{
		CGNShopItem item = new CGNShopItem();
		item.m_MinLevel = 10;
		item.m_MinPower = 5;
		item.m_MinAgility = 3;
		item.m_Sex = CGNSaveData.ESex.SEX_FEMALE;
		// Each minimum is inclusive: 10, 5, 3 passes, and one below any single value fails.
		Assert.True(item.IsEquipable(10, 5, 3));
		Assert.False(item.IsEquipable(9, 5, 3));
		Assert.False(item.IsEquipable(10, 4, 3));
		Assert.False(item.IsEquipable(10, 5, 2));
		Assert.True(item.IsSexEquipable(CGNSaveData.ESex.SEX_FEMALE));
		Assert.False(item.IsSexEquipable(CGNSaveData.ESex.SEX_MALE));
		// SEX_NONE accepts either sex.
		item.m_Sex = CGNSaveData.ESex.SEX_NONE;
		Assert.True(item.IsSexEquipable(CGNSaveData.ESex.SEX_MALE));
	}

	[Fact]
	public void DurationDays()
	{
		Assert.Equal(7, CGNShopBuyable.GetDurationDays(CGNShopBuyable.EDuration.DUR_7DAYS));
		Assert.Equal(30, CGNShopBuyable.GetDurationDays(CGNShopBuyable.EDuration.DUR_1MONTH));
		Assert.Equal(-1, CGNShopBuyable.GetDurationDays(CGNShopBuyable.EDuration.DUR_INFINITE));
	}

	[Fact]
	public void CatalogueLoadsItemsPotionsServicesAndEmoticons()
	{
		// Load also sets the catalogue singleton; an unknown ID such as 0 gives null.
		CGNShopItemManager manager = CGNShopItemManager.Load();
		Assert.Same(manager, CGNShopItemManager.s_Singleton.m_Value);
		Assert.Equal(CGNShopItem.EPart.PART_BODY, manager.GetShopItem(2).m_Part);
		Assert.Null(manager.GetShopItem(0));
		Assert.Equal("KickBooster", manager.GetShopItem(30000).m_Title);
		Assert.Equal(CGNBuffBase.EType.BUFF_CATCHBIGHAND, CGNShopItem.GetOneTimeItemBuffType(30003));
		CGNShopService rank = manager.GetShopService((int)CGNShopService.EService.SERVICE_RANKBOOSTER);
		Assert.IsType<CGNShopCountableService>(rank);
		Assert.Equal(CGNShopService.EService.SERVICE_RANKBOOSTER, rank.m_ServiceType);
		Assert.Equal(5f, ((CGNShopCountableService)rank).m_aDatas[2].m_Data);
		Assert.Equal(CGNShopService.EService.SERVICE_HOT7, manager.GetShopService(2).m_ServiceType);
		Assert.NotNull(manager.GetEmoticon(1));
	}

	[Fact]
	public void CatalogueIsNullWhenMissingOrUnreadable()
	{
		// Points resources at an empty folder, so Load returns null; then a catalogue line with
		// the non-numeric id "x" also gives null.
		EngineHost.ResourcesDir = m_Dir;
		Assert.Null(CGNShopItemManager.Load());
		Directory.CreateDirectory(Path.Combine(m_Dir, "DATA"));
		File.WriteAllText(Path.Combine(m_Dir, "DATA", "ShopItems.txt"), "item id=x title=broken\n");
		Assert.Null(CGNShopItemManager.Load());
	}

	[Fact]
	public void SkillBonusGrowsWithLevelUpToTwelve()
	{
		CGNSkillSystem system = new CGNSkillSystem();
		CGNSkillBase skill = system.GetSkill(CGNSkillBase.ESkillType.SKILL_ITEMUP);
		Assert.Equal(2.0, skill.GetSkillBonus(6));
		Assert.Equal(3.0, skill.GetMaxSkillBonus());
		// Thirteen raises end at 12, so the level stops there; the skill array index is the enum
		// value minus 1.
		for (int i = 0; i < 13; i++)
		{
			// lottery code 3 raises the third slot
			system.m_aSkills[(int)CGNSkillBase.ESkillType.SKILL_MAGICHAND - 1].IncreaseSkillLevel();
		}
		Assert.Equal(new int[] { 0, 0, 12 }, system.MakeAndExportToIntArray());
	}

	[Fact]
	public void BoosterIsBuyableOnceADayAndExpBoosterNotAtTopLevel()
	{
		CGNShopItemManager manager = CGNShopItemManager.Load();
		CGNShopCountableService exp = (CGNShopCountableService)manager.GetShopService((int)CGNShopService.EService.SERVICE_EXPBOOSTER);
		CGNShopCountableService rank = (CGNShopCountableService)manager.GetShopService((int)CGNShopService.EService.SERVICE_RANKBOOSTER);
		CGNSaveData save = new CGNSaveData();
		Assert.True(rank.IsBuyable(save));
		// A rank booster bought today is not buyable again, while the EXP booster still is until
		// the save reaches the top level.
		save.m_RankBoostBuyTime = CLHSTime.GetCurrentDateTime();
		Assert.False(rank.IsBuyable(save));
		Assert.True(exp.IsBuyable(save));
		save.m_Level = CGNSaveData.c_MaxLevel;
		Assert.False(exp.IsBuyable(save));
	}

	[Fact]
	public void ExtraItemUsesFollowLevel()
	{
		// Saves the global factor table and restores it in finally so other tests see it
		// unchanged.
		int[] old = CGNGameSetting.MakeAddItemFactorInfos();
		try
		{
			CGNGameSetting.SetAddItemFactorInfos(new int[] { 20, 1, 10, 3 });
			// With the factors 20, 1, 10, 3, the test expects the extra item uses to appear at
			// level 7 and at level 19, not one level earlier.
			Assert.Equal(new int[] { 0, 1, 0, 1 }, new int[] { CGNTeamStat.GetAddMaxOneItems(6), CGNTeamStat.GetAddMaxOneItems(7), CGNTeamStat.GetAddFreeOneItems(18), CGNTeamStat.GetAddFreeOneItems(19) });
		}
		finally
		{
			CGNGameSetting.SetAddItemFactorInfos(old);
		}
	}

	[Fact]
	public void UnpaidCarrierBillingReachesTheRunningMatch()
	{
		GNFivePackBilling billing = new GameObject("Game").AddComponent<GNFivePackBilling>();
		CGNStageClient stage = new CGNStageClient(null, CGNStageBase.EGameType.GAME_TRAINING);
		try
		{
			stage.m_InPurchase = true;
			billing.PurchaseItem(billing.GetBillingInfo(GNFivePackBilling.s_DBillCode_FullPower));
			// The purchase clears m_InPurchase on the stage that is running.
			Assert.False(stage.m_InPurchase);
		}
		finally
		{
			// Clears the stage and billing singletons so later tests start without them.
			CGNStageClient.s_Singleton.Reset();
			CLHSFivePackBillingBase.s_Singleton.Reset();
		}
	}
}
