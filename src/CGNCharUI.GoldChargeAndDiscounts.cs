/*
 * Builds and runs the gold-charge popup and the potion, payment and equipment discount popups for
 * the character UI. Each Init method loads a prefab, parents it under m_CharPanel, localizes it
 * and hides it, and each Dispose method later destroys it. A gold purchase starts when
 * GoldChargeClicked matches the clicked button to a panel. PurchaseDirectBilling looks up the bill
 * code and starts the purchase, and CMMBillingSuccess maps the returned bill code to a gold grant
 * or a booster purchase. The discount popups share HideUIsForPopup, the m_DontQueryDiscountClosing
 * flag and per-popup timers that UpdateTimerDiscountUI advances. The Init methods must run before
 * any Setup, Show or Update method, because those dereference the fields that Init fills.
 */
using UnityEngine;
using JsonFx.Json;
using TALDELOR;

public partial class CGNCharUI : System.IDisposable
{
	//----------------------
	// billing direct gold
	//----------------------
	void InitBillingDirectGoldUI()
	{
		// Every popup is built in the same order: load the prefab, instantiate it, parent it under
		// m_CharPanel without changing its transform, then apply fonts, the language atlas,
		// out-strings and a particle render-queue offset of 1000.
		GameObject chargepanelresource = CLHSUtilFuncs.LoadResource<GameObject>("GUI/GoldChargePanel");
		m_GoldChargePanel = (GameObject)GameObject.Instantiate(chargepanelresource);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_GoldChargePanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_GoldChargePanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_GoldChargePanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_GoldChargePanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_GoldChargePanel, 1000);
		
		// Each of the three slots gets the same SelectionOnePanel object, its own bill code,
		// numbers, sprite names and an x/y offset pair. The object is deactivated after the three
		// Init calls.
		GameObject goldpanelgobject = CLHSUtilFuncs.FindTransformRecursively(m_GoldChargePanel.transform, "SelectionOnePanel").gameObject;
		m_aGoldChargeDirectOnePanels[0] = new CGoldChargeDirectOnePanel();
		// The array index matters: CMMBillingSuccess reads slots 0, 1 and 2 by fixed index for the
		// 200, 630 and 1100 bill codes. Reordering these calls means updating that method too.
		m_aGoldChargeDirectOnePanels[0].Init(this, m_GoldChargePanel, goldpanelgobject, GNFivePackBilling.s_DBillCode_200Gold, 1, 200, "coin_bundle_01", 35, null, CGNSkillBase.ESkillType.SKILL_EXPUP, -110, -40);
		m_aGoldChargeDirectOnePanels[1] = new CGNCharUI.CGoldChargeDirectOnePanel();
		m_aGoldChargeDirectOnePanels[1].Init(this, m_GoldChargePanel, goldpanelgobject, GNFivePackBilling.s_DBillCode_630Gold, 3, 630, "coin_bundle_02", 40, "Icon_5bonus", CGNSkillBase.ESkillType.SKILL_RANKUP, 110, -40);
		m_aGoldChargeDirectOnePanels[2] = new CGNCharUI.CGoldChargeDirectOnePanel();
		m_aGoldChargeDirectOnePanels[2].Init(this, m_GoldChargePanel, goldpanelgobject, GNFivePackBilling.s_DBillCode_1100Gold, 5, 1100, "coin_bundle_03", 50, "Icon_10bonus", CGNSkillBase.ESkillType.SKILL_ITEMUP, -110, -167);
		goldpanelgobject.SetActive(false);

		// The daily panel is filled field by field, not through Init, so its m_FirstChargeButton
		// is never set. GoldChargeClicked therefore reads only its m_ChargeButton.
		m_GoldChargeDirectDailyBonusPanel = new CGoldChargeDirectOnePanel();
		m_GoldChargeDirectDailyBonusPanel.m_PanelGObject = CLHSUtilFuncs.FindTransformRecursively(m_GoldChargePanel.transform, "SelectionDailyPanel").gameObject;
		m_GoldChargeDirectDailyBonusPanel.m_Panel = m_GoldChargeDirectDailyBonusPanel.m_PanelGObject.GetComponent<UIPanel>();
		m_GoldChargeDirectDailyBonusPanel.m_PurchaseCode = GNFivePackBilling.s_DBillCode_1440Gold;
		m_GoldChargeDirectDailyBonusPanel.m_ChargeButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_GoldChargeDirectDailyBonusPanel.m_PanelGObject, "ChargeButton");
		m_GoldChargeDirectDailyBonusPanel.m_Emblem = 6;
		m_GoldChargeDirectDailyBonusPanel.m_Gold = 1440;

		// The whole popup stays hidden until ShowGoldChargeUI activates it.
		m_GoldChargePanel.SetActive(false);
	}

	void DisposeBillingDirectGoldUI()
	{
		// Each non-null slot is disposed and cleared. The daily panel reference is only dropped,
		// with no Dispose call, and then the shared root is destroyed through the ref field.
		for(int i = 0; i < m_aGoldChargeDirectOnePanels.Length; i++)
		{
			if (m_aGoldChargeDirectOnePanels[i] != null)
			{
				m_aGoldChargeDirectOnePanels[i].Dispose();
				m_aGoldChargeDirectOnePanels[i] = null;
			}
			m_GoldChargeDirectDailyBonusPanel = null;
		}
		CLHSUtilFuncs.DestroyGameObject(ref m_GoldChargePanel);
	}
	
	/// <summary>
	/// Both a missing billing singleton and an unknown bill code go to CMMBillingFailed with null
	/// info and an empty detail. Its body is empty, so these cases end silently.
	/// </summary>
	void PurchaseDirectBilling(string indexcode)
	{
		CLHSFivePackBillingBase billingbase = CLHSFivePackBillingBase.s_Singleton.m_Value;
		if (billingbase == null)
		{
			CMMBillingFailed(null, string.Empty);
			return;
		}
		CLHSFivePackBillingBase.CBillingInfo billinfo = billingbase.GetBillingInfo(indexcode);
		if (billinfo == null)
		{
			CMMBillingFailed(null, string.Empty);
			return;
		}
		// Nothing is granted here. The grant happens in CMMBillingSuccess, which receives the
		// CBillingInfo and matches on its m_Name.
		billingbase.PurchaseItem(billinfo);

	}
	
	/// <summary>
	/// Each slot receives the first-charge flag. The daily panel is visible only once the first
	/// charge is done, meaning IsFirstGoldCharge returns false.
	/// </summary>
	void SetupGoldChargeUI()
	{
		for(int i = 0; i < m_aGoldChargeDirectOnePanels.Length; i++)
		{
			m_aGoldChargeDirectOnePanels[i].Setup(m_CurrentSaveData.IsFirstGoldCharge());
		}

		m_GoldChargeDirectDailyBonusPanel.m_Panel.gameObject.SetActive(!m_CurrentSaveData.IsFirstGoldCharge());
		// enable/disable buttons
		if (m_GoldChargeDirectDailyBonusPanel.m_Panel.gameObject.activeSelf)
		{
			if (m_CurrentSaveData.IsDailyGoldChargeBonusEnabled())
			{
				// When the daily bonus is available, the panel is shown at full alpha with a live
				// button. Otherwise it is dimmed to 0.4 and its button is disabled.
				m_GoldChargeDirectDailyBonusPanel.m_Panel.alpha = 1.0f;
				m_GoldChargeDirectDailyBonusPanel.m_ChargeButton.m_Component.isEnabled = true;
			}
			else
			{
				m_GoldChargeDirectDailyBonusPanel.m_Panel.alpha = 0.4f;
				m_GoldChargeDirectDailyBonusPanel.m_ChargeButton.m_Component.isEnabled = false;
			}
		}
	}
	
	/// <summary>
	/// Setup runs every time the popup opens, so the first-charge and daily-bonus state reflect the
	/// current save data rather than the state at init.
	/// </summary>
	void ShowGoldChargeUI()
	{
		HideUIsForPopup();
		m_GoldChargePanel.SetActive(true);
		SetupGoldChargeUI();
	}
	
	/// <summary>
	/// Buttons are matched by GameObject identity with obj, and the first matching slot wins and
	/// returns. All three slots must have a non-null m_FirstChargeButton, because it is
	/// dereferenced on every pass.
	/// </summary>
	public void GoldChargeClicked(UnityEngine.Object obj)
	{
		// check first charge button clicked
		for(int i = 0; i < m_aGoldChargeDirectOnePanels.Length; i++)
		{
			if ( m_aGoldChargeDirectOnePanels[i].m_ChargeButton.m_GameObject == obj
				|| m_aGoldChargeDirectOnePanels[i].m_FirstChargeButton.m_GameObject == obj)
			{
				PurchaseDirectBilling(m_aGoldChargeDirectOnePanels[i].m_PurchaseCode);
				return;
			}
		}

		// check daily charge button clicked
		if (	m_GoldChargeDirectDailyBonusPanel.m_ChargeButton.m_GameObject == obj) // daily gold charge
		{
			PurchaseDirectBilling(m_GoldChargeDirectDailyBonusPanel.m_PurchaseCode); // daily gold charge purchase
		}
	}
	
	/// <summary>
	/// Dispatches on the bill name. The four gold codes grant through teammanager.GoldCharge using
	/// m_Emblem from the matching panel, so the amount comes from panel state. RankBoost2, 3 and 5
	/// pass 1, 2 and 3 respectively to BuySpecialBoost. Any other name does nothing.
	/// </summary>
	public void CMMBillingSuccess(CLHSFivePackBillingBase.CBillingInfo billinfo)
	{
		// The network player singleton must hold a CGNTeamManagerBase, because the explicit cast
		// is used directly.
		CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		if (billinfo.m_Name == GNFivePackBilling.s_DBillCode_200Gold)
		{
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine( teammanager.GoldCharge(m_aGoldChargeDirectOnePanels[0].m_Emblem) ) );
		}
		else if (billinfo.m_Name == GNFivePackBilling.s_DBillCode_630Gold)
		{
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine( teammanager.GoldCharge(m_aGoldChargeDirectOnePanels[1].m_Emblem) ) );
		}
		else if (billinfo.m_Name == GNFivePackBilling.s_DBillCode_1100Gold)
		{
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine( teammanager.GoldCharge(m_aGoldChargeDirectOnePanels[2].m_Emblem) ) );
		}
		else if (billinfo.m_Name == GNFivePackBilling.s_DBillCode_1440Gold)
		{
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine( teammanager.GoldCharge(m_GoldChargeDirectDailyBonusPanel.m_Emblem) ) );
		}
		// booster pack purchase
		else if (billinfo.m_Name == GNFivePackBilling.s_DBillCode_RankBoost2)
		{
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine( teammanager.BuySpecialBoost(CGNShopService.EService.SERVICE_RANKBOOSTER, 1) ) );
		}
		else if (billinfo.m_Name == GNFivePackBilling.s_DBillCode_RankBoost3)
		{
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine( teammanager.BuySpecialBoost(CGNShopService.EService.SERVICE_RANKBOOSTER, 2) ) );
		}
		else if (billinfo.m_Name == GNFivePackBilling.s_DBillCode_RankBoost5)
		{
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine( teammanager.BuySpecialBoost(CGNShopService.EService.SERVICE_RANKBOOSTER, 3) ) );
		}
	}

	public void CMMBillingFailed(CLHSFivePackBillingBase.CBillingInfo billinfo, string detail)
	{
	}

	/// <summary>
	/// The popup is hidden and PopupClosed runs before any follow-up. The pending callback is
	/// copied and its field cleared before it runs, so a callback that sets a new
	/// m_ShowingUIAfterGoldCharge is not wiped afterwards.
	/// </summary>
	public void GoldChargeCloseClicked()
	{
		m_GoldChargePanel.SetActive(false);
		PopupClosed();
		if (m_ShowingUIAfterGoldCharge != null)
		{
			ShowUIFuncType func = m_ShowingUIAfterGoldCharge;
			m_ShowingUIAfterGoldCharge = null;
			func();
		}
		else if (m_GameSelectBilling)
		{
			// The flag is cleared before the scene change so the title return happens only once.
			m_GameSelectBilling = false;
			//-- 프리미엄 완료후 타이틀화면출력
			m_Owner.GoMainTitle(true);
		}
	}

	/// <summary>
	/// Plays the gold effect with 1.5 as its argument, records m_BillingSuccess and refreshes the
	/// panels so the first-charge and daily states update while the popup is open.
	/// </summary>
	public void GoldChargeConfirmed(CLHSBillingBase.CBillingInfo billinfo)
	{
		ShowGoldAddEffect(1.5f);
		m_BillingSuccess = true;
		SetupGoldChargeUI();
	}
	
	public void GoldChargeConfirmFailed(CLHSBillingBase.CBillingInfo billinfo)
	{
	}

	//-------------------
	// discount / timer
	//-------------------
	void InitDiscountUI()
	{
		// The potion, payment bonus, payment discount and equip discount popups each follow the
		// same prefab sequence as the gold popup.
		GameObject potiondiscountpanelresource = CLHSUtilFuncs.LoadResource<GameObject>("GUI/PotionDiscountPanel");
		m_PotionDiscountPanel = (GameObject)GameObject.Instantiate(potiondiscountpanelresource);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_PotionDiscountPanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_PotionDiscountPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_PotionDiscountPanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_PotionDiscountPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_PotionDiscountPanel, 1000);
		
		// The set counts 1, 3 and 10 are stored as m_NumSets. UpdatePotionDiscountUICosts uses
		// them both as the price multiplier and to pick the discount tier.
		m_aPotionDiscountOnePanels[0] = new CPotionDiscountOnePanel();
		m_aPotionDiscountOnePanels[0].Setup(1, m_PotionDiscountPanel, "Selection1Panel");
		m_aPotionDiscountOnePanels[1] = new CPotionDiscountOnePanel();
		m_aPotionDiscountOnePanels[1].Setup(3, m_PotionDiscountPanel, "Selection3Panel");
		m_aPotionDiscountOnePanels[2] = new CPotionDiscountOnePanel();
		m_aPotionDiscountOnePanels[2].Setup(10, m_PotionDiscountPanel, "Selection10Panel");
		
		// This must run after the three panels exist, since it reads their m_NumSets and labels.
		// Prices are computed once here and are not refreshed when the popup is shown.
		UpdatePotionDiscountUICosts();
		m_PotionDiscountPanel.SetActive(false);
		
		GameObject paymentbonuspanelresource = CLHSUtilFuncs.LoadResource<GameObject>("GUI/PaymentBonusPanel");
		m_PaymentBonusPanel = (GameObject)GameObject.Instantiate(paymentbonuspanelresource);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_PaymentBonusPanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_PaymentBonusPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_PaymentBonusPanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_PaymentBonusPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_PaymentBonusPanel, 1000);
		// The child objects are found by name, and .gameObject is read straight from the lookup,
		// so the prefab must contain each named child.
		m_PaymentBonusEmblemGroup = CLHSUtilFuncs.FindTransformRecursively(m_PaymentBonusPanel.transform, "EmblemGroup").gameObject;
		m_PaymentBonusGoldGroup = CLHSUtilFuncs.FindTransformRecursively(m_PaymentBonusPanel.transform, "GoldGroup").gameObject;
		m_PaymentBonusSkillSprite = CLHSUtilFuncs.FindTransformRecursively(m_PaymentBonusPanel.transform, "BonusSkillIcon").gameObject;
		m_PaymentBonusPlus1 = CLHSUIComponent<UISprite>.CreateUIComponent(m_PaymentBonusPanel, "PlusIcon1");
		m_PaymentBonusPlus2 = CLHSUIComponent<UISprite>.CreateUIComponent(m_PaymentBonusPanel, "PlusIcon2");
		m_PaymentBonusValueLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_PaymentBonusPanel, "PurchaseValue");
		m_PaymentBonusPurchaseButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_PaymentBonusPanel, "BuyButton");
		m_PaymentBonusCloseButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_PaymentBonusPanel, "CloseButton");
		m_PaymentBonusPanel.SetActive(false);
		
		GameObject paymentdiscountpanelresource = CLHSUtilFuncs.LoadResource<GameObject>("GUI/PaymentDiscountPanel");
		m_PaymentDiscountPanel = (GameObject)GameObject.Instantiate(paymentdiscountpanelresource);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_PaymentDiscountPanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_PaymentDiscountPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_PaymentDiscountPanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_PaymentDiscountPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_PaymentDiscountPanel, 1000);
		m_PaymentDiscountEmblemGroup = CLHSUtilFuncs.FindTransformRecursively(m_PaymentDiscountPanel.transform, "EmblemGroup").gameObject;
		m_PaymentOriginalValueLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_PaymentDiscountPanel, "OldPurchaseValue");
		m_PaymentDiscountValueLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_PaymentDiscountPanel, "PurchaseValue");
		m_PaymentDiscountPurchaseButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_PaymentDiscountPanel, "BuyButton");
		m_PaymentDiscountCloseButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_PaymentDiscountPanel, "CloseButton");
		m_PaymentDiscountPanel.SetActive(false);
		
		GameObject equipdiscountpanelresource = CLHSUtilFuncs.LoadResource<GameObject>("GUI/EquipDiscountPanel");
		m_EquipDiscountPanel = (GameObject)GameObject.Instantiate(equipdiscountpanelresource);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_EquipDiscountPanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_EquipDiscountPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_EquipDiscountPanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_EquipDiscountPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_EquipDiscountPanel, 1000);
		
		// Each row i gets the EquipOnePanel template and an offset of -55 + 55 * i, which gives
		// -55, 0 and 55 for three rows. The template is hidden afterwards.
		GameObject equipsgobject = CLHSUtilFuncs.FindTransformRecursively(m_EquipDiscountPanel.transform, "Equips").gameObject;
		CLHSUIComponent<UIPanel> equiponepanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_EquipDiscountPanel, "EquipOnePanel");
		for(int i = 0; i < m_aEquipDiscountOnePanels.Length; i++)
		{
			m_aEquipDiscountOnePanels[i] = new CEquipDiscountOnePanel();
			m_aEquipDiscountOnePanels[i].Setup(this, i, equiponepanel.m_GameObject, equipsgobject, -55 + 55 * i);
		}
		equiponepanel.m_GameObject.SetActive(false);
		
		m_EquipDiscountTitleLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_EquipDiscountPanel, "TitleLabel");
		m_EquipDiscountOldEmblemLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_EquipDiscountPanel, "OldEmblemValue");
		m_EquipDiscountOldGoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_EquipDiscountPanel, "OldGoldValue");
		m_EquipDiscountNewEmblemLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_EquipDiscountPanel, "NewEmblemValue");
		m_EquipDiscountBuyButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_EquipDiscountPanel, "BuyButton");
		m_EquipDiscountCloseButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_EquipDiscountPanel, "CloseButton");
		m_EquipDiscountMessageGroup = CLHSUtilFuncs.FindTransformRecursively(m_EquipDiscountPanel.transform, "MessageGroup").gameObject;
		// The message group starts hidden along with the panel.
		m_EquipDiscountMessageGroup.SetActive(false);
		
		m_EquipDiscountPanel.SetActive(false);

	}
	
	/// <summary>
	/// Child references are cleared before each root is destroyed. Potion panels are only nulled,
	/// while equip rows are disposed when non-null.
	/// </summary>
	void DisposeDiscountUI()
	{
		for(int i = 0; i < m_aPotionDiscountOnePanels.Length; i++)
		{
			m_aPotionDiscountOnePanels[i] = null;
		}
		CLHSUtilFuncs.DestroyGameObject(ref m_PotionDiscountPanel);
		
		m_PaymentBonusEmblemGroup = m_PaymentBonusGoldGroup = null;
		m_PaymentBonusSkillSprite = null;
		m_PaymentBonusPlus1 = m_PaymentBonusPlus2 = null;
		m_PaymentBonusValueLabel = null;
		m_PaymentBonusPurchaseButton = m_PaymentBonusCloseButton = null;
		CLHSUtilFuncs.DestroyGameObject(ref m_PaymentBonusPanel);
		
		m_PaymentDiscountEmblemGroup = null;
		m_PaymentOriginalValueLabel = m_PaymentDiscountValueLabel = null;
		m_PaymentDiscountPurchaseButton = m_PaymentDiscountCloseButton = null;
		CLHSUtilFuncs.DestroyGameObject(ref m_PaymentDiscountPanel);
		
		for(int i = 0; i < m_aEquipDiscountOnePanels.Length; i++)
		{
			if (m_aEquipDiscountOnePanels[i] != null)
			{
				m_aEquipDiscountOnePanels[i].Dispose();
			}
			m_aEquipDiscountOnePanels[i] = null;
		}
		m_EquipDiscountTitleLabel = m_EquipDiscountOldEmblemLabel = m_EquipDiscountOldGoldLabel = m_EquipDiscountNewEmblemLabel = null;
		m_EquipDiscountBuyButton = m_EquipDiscountCloseButton = null;
		m_EquipDiscountMessageGroup = null;
		CLHSUtilFuncs.DestroyGameObject(ref m_EquipDiscountPanel);
	}

	/// <summary>
	/// The price of one set is the sum of m_aGolds[0] over the one-time items with IDs
	/// c_OneTimeItemBase up to c_OneTimeItemBase + c_NumOneTimeItems - 1.
	/// </summary>
	void UpdatePotionDiscountUICosts()
	{
		int gold = 0;
		CGNShopItemManager shopmanager = CGNShopItemManager.s_Singleton.m_Value;
		for(int i = 0; i < CGNShopItem.c_NumOneTimeItems; i++) {
			gold += shopmanager.GetShopItem(CGNShopItem.c_OneTimeItemBase + i).m_aGolds[0];
		}
		for(int i = 0; i < m_aPotionDiscountOnePanels.Length; i++)
		{
			CPotionDiscountOnePanel panel = m_aPotionDiscountOnePanels[i];
			int oldprice = gold * panel.m_NumSets;
			// The format right-aligns the count in two characters, so 1 becomes "x 1" and 10
			// becomes "x10".
			panel.m_NumLabel.m_Component.text = string.Format("x{0,2}", panel.m_NumSets);
			int price = oldprice;
			// The largest tier is tested first, so a count at or above 10
			// gets the 5 ratio, counts of 3 or more get 7 and the rest get 8, each over
			// 10. The multiply comes before the divide and the integer result
			// truncates. With a set price of 120 and 3 sets, the old price is 360 and the new
			// price is 360 * 7 / 10.
			if(panel.m_NumSets >= 10 ) {
				price = price * 5 / 10;
				}else if(panel.m_NumSets >= 3){
				price = price * 7 / 10;
				}else{
				price = price * 8 / 10;
				}
			
			// Both the undiscounted total and the discounted total are shown.
			panel.m_OldGoldLabel.m_Component.text = oldprice.ToString();
			panel.m_GoldLabel.m_Component.text = price.ToString();
		}
	}
	
	/// <summary>
	/// Re-enables the potion and equip buy buttons. The payment popups' buttons are not touched.
	/// </summary>
	public void EnableDiscountBuyButtons()
	{
		for(int i = 0; i < m_aPotionDiscountOnePanels.Length; i++)
		{
			m_aPotionDiscountOnePanels[i].m_BuyButton.m_Component.isEnabled = true;
		}
		m_EquipDiscountBuyButton.m_Component.isEnabled = true;
	}
	
	public void ShowPotionDiscountUI()
	{
		// The pending-show flag is cleared first, and m_DontQueryDiscountClosing is reset for this
		// new showing.
		m_ShowPotionDiscountUI = false;
		
		HideUIsForPopup();
		m_DontQueryDiscountClosing = false;
		
		m_PotionDiscountPanel.SetActive(true);
		for(int i = 0; i < m_aPotionDiscountOnePanels.Length; i++)
		{
			m_aPotionDiscountOnePanels[i].m_BuyButton.m_Component.isEnabled = true;
		}
	}

	/// <summary>
	/// The request flag is cleared before the validity checks. If billing is invalid or the item is
	/// missing, the request is dropped rather than retried, and other UI stays as it was.
	/// </summary>
	void ShowPaymentBonusUI()
    {
		m_ShowPaymentBonusUI = false;

		if (!CLHSBillingBase.IsValid())
			return;

		CLHSBillingBase.CPurchasableItem item = CLHSBillingBase.s_Singleton.m_Value.GetPurchasableItem(c_PaymentBonusItemCode);

		if (item == null)
			return;

		HideUIsForPopup();
		m_DontQueryDiscountClosing = false;

        m_PaymentBonusValueLabel.m_Component.text = item != null? item.m_Price : string.Empty;
		m_PaymentBonusPanel.SetActive(true);
		// The close button starts disabled and the timer is reset. UpdateTimerDiscountUI enables
		// the button once more than 2.0 seconds have accumulated.
		m_PaymentBonusCloseButton.m_Component.isEnabled = false;
		m_PaymentBonusUITime = 0.0f;
	}

	/// <summary>
	/// Both the original and the discounted purchasable items are required. If either is missing,
	/// the method returns before any UI is hidden.
	/// </summary>
	void ShowPaymentDiscountUI()
    {
		m_ShowPaymentDiscountUI = false;

		if (!CLHSBillingBase.IsValid())
			return;

		CLHSBillingBase.CPurchasableItem itemori = CLHSBillingBase.s_Singleton.m_Value.GetPurchasableItem(c_Payment50OriginalItemCode);
		CLHSBillingBase.CPurchasableItem itemdis = CLHSBillingBase.s_Singleton.m_Value.GetPurchasableItem(c_Payment50DiscountItemCode);

		if (itemori == null || itemdis == null)
			return;

		HideUIsForPopup();
		m_DontQueryDiscountClosing = false;

		m_PaymentOriginalValueLabel.m_Component.text = itemori != null ? itemori.m_Price : string.Empty;
		m_PaymentDiscountValueLabel.m_Component.text = itemdis != null ? itemdis.m_Price : string.Empty;
		m_PaymentDiscountPanel.SetActive(true);
		m_PaymentDiscountCloseButton.m_Component.isEnabled = false;
		m_PaymentDiscountUITime = 0.0f;
	}
	/// <summary>
	/// Maps index 0, 1 and 2 to body, gloves and shoes, and returns 0 for any other index. Item
	/// codes 0 and 1 are treated as having no current item. Candidates skip IDs 0 and 1, null
	/// items, owned items, items with attribute bit 1u, and items whose m_MinLevel is outside level
	/// - 9 to level; at level 15 that means 6 to 15.
	/// </summary>
	int GetNextOrPreDiscountedEquip(int index, int itemcode, int dir)
	{
		CGNShopItemManager shopmanager = CGNShopItemManager.s_Singleton.m_Value;
		CGNShopItem curitem = itemcode == 0 || itemcode == 1 ? null : shopmanager.GetShopItem(itemcode);
		CGNShopItem.EPart part = CGNShopItem.EPart.PART_NONE;
		switch(index)
		{
		case 0: part = CGNShopItem.EPart.PART_BODY; break;
		case 1: part = CGNShopItem.EPart.PART_GLOVES; break;
		case 2: part = CGNShopItem.EPart.PART_SHOES; break;
		default: return 0; // return 0 on error
		}
		// With no current item, the result is the lowest-index candidate for the part, or 0 if
		// none exists.
		if (curitem == null)
		{
			for(int i = 0; i < shopmanager.m_ShopItems.Count; i++)
			{
				if (i == 0 || i == 1) // skip default items
					continue;

				CGNShopItem item = shopmanager.GetShopItem(i);
				if (item == null) continue;
				
				if (IsOwned(item)) // check already have
					continue;
				
				if (item.m_Attr.IsAttrSet(1u)) // skip payment bonus item
					continue;

				if (item.m_MinLevel > m_CurrentSaveData.m_Level || item.m_MinLevel < m_CurrentSaveData.m_Level - 9) // check levelrange
					continue;

				if (item.m_Part == part)
					return item.m_ID;
			}
			return 0;
		}
		else
		{
			// A positive dir scans downward from the last index, any other value scans upward.
			// When the scan reaches curitem, found by reference, it returns the candidate seen
			// just before it. With candidates 4, 7 and 9 and current 7, dir 1 returns 9 and dir -1
			// returns 4. With current 9 and dir 1, it returns 9 itself, with no wrap-around.
			int start, iterate;
			if (dir > 0) // next
			{
				start = shopmanager.m_ShopItems.Count - 1;
				iterate = -1;
			}
			else // previous
			{
				start = 0;
				iterate = 1;
			}
			CGNShopItem priorooritem = null;
			// One condition covers both directions. An ascending scan stops at Count and a
			// descending scan stops below 0.
			for(int i = start; iterate > 0 && i < shopmanager.m_ShopItems.Count || iterate < 0 && i >= 0; i += iterate)
			{
				if (i == 0 || i == 1) // skip default items
					continue;

				CGNShopItem item = shopmanager.GetShopItem(i);
				if (item == null) continue;

				if (IsOwned(item)) // check already have
					continue;
				
				if (item.m_Attr.IsAttrSet(1u)) // skip payment bonus item
					continue;
				
				if (item.m_MinLevel > m_CurrentSaveData.m_Level || item.m_MinLevel < m_CurrentSaveData.m_Level - 9) // check levelrange
					continue;

				if (item.m_Part == part)
				{
					if (item == curitem)
						return priorooritem != null? priorooritem.m_ID : curitem.m_ID;
					priorooritem = item;
				}
			}
			// If curitem never matched, for example because it is now owned, this returns the last
			// candidate in scan order. If there were no candidates, it returns curitem.
			return priorooritem != null? priorooritem.m_ID : curitem.m_ID; // if no other items except current one, return current item itself
		}
	}

	/// <summary>
	/// Clears the request flag, hides other popups, starts with close disabled and buy enabled, and
	/// shows m_MyCharViewPanel alongside.
	/// </summary>
	public void ShowEquipDiscountUI()
	{
		m_ShowEquipDiscountUI = false;

		HideUIsForPopup();
		m_DontQueryDiscountClosing = false;

		m_EquipDiscountPanel.SetActive(true);
		m_EquipDiscountCloseButton.m_Component.isEnabled = false;
		m_EquipDiscountBuyButton.m_Component.isEnabled = true;
		
		m_MyCharViewPanel.m_GameObject.SetActive(true);
	}
	public void ShowEquipDiscountUIFirst()
	{
	}

	/// <summary>
	/// Each call adds CLHSTime.s_DeltaTime to the timer of every popup active in the hierarchy. A
	/// hidden popup's timer does not advance.
	/// </summary>
	void UpdateTimerDiscountUI()
	{
		// close buttons become available after a short delay
		if (m_PaymentBonusPanel.activeInHierarchy)
		{
			m_PaymentBonusUITime += CLHSTime.s_DeltaTime;
			if (m_PaymentBonusUITime > 2.0f)
				m_PaymentBonusCloseButton.m_Component.isEnabled = true;
		}
		if (m_PaymentDiscountPanel.activeInHierarchy)
		{
			m_PaymentDiscountUITime += CLHSTime.s_DeltaTime;
			if (m_PaymentDiscountUITime > 2.0f)
				m_PaymentDiscountCloseButton.m_Component.isEnabled = true;
		}
		if (m_EquipDiscountPanel.activeInHierarchy)
		{
			m_EquipDiscountUITime += CLHSTime.s_DeltaTime;
			if (m_EquipDiscountUITime > 2.0f)
				m_EquipDiscountCloseButton.m_Component.isEnabled = true;
		}
	}

	/// <summary>
	/// The flag is set only while the potion or equip popup is open. The payment popups do not set
	/// it.
	/// </summary>
	public void DiscountFailedDueLackOfMoneyOrEmblem()
	{
		if (m_PotionDiscountPanel.activeInHierarchy)
			m_DontQueryDiscountClosing = true;
		if (m_EquipDiscountPanel.activeInHierarchy)
			m_DontQueryDiscountClosing = true;
	}

	/// <summary>
	/// The reference is cleared for any modal result.
	/// </summary>
	void DiscountFailMessageFunc(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;
	}

	void ShowDiscountFailMessageBox(string msgcode)
	{
		// Any existing box is destroyed first, so at most one box is held in m_CharUIMessageBox.
		DestroyCharUIMessageBox();
		CLHSNGUIMessageBox.StrParam strparam;
		strparam = new CLHSNGUIMessageBox.StrParam();
		strparam.Init();
		strparam.m_UICamera = m_UICamera.GetComponent<UICamera>();
		strparam.m_Z = -100.0f;
		strparam.m_Width = 350.0f;
		strparam.m_Height = 200.0f;
		strparam.m_Color = Color.red;
		strparam.m_Modal = true;
		strparam.m_ConfirmButton = true;
		strparam.m_ConvertToOutString = true;
		// Shows a modal red 350 by 200 box at z -100 with a confirm button. msgcode is converted
		// through the out-string table before display.
		m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage(msgcode, strparam, DiscountFailMessageFunc, null);
	}
}
