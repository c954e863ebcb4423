/*
 * Runs the character screen's paid-emblem store, emblem-to-gold exchange, coupon entry, reward
 * popup and achievement awards. InitBillingUI builds five panels under m_CharPanel and hides them,
 * DisposeBillingUI tears them down, and UpdateBillingUI enables buy and close buttons from the
 * billing singleton's purchase flags. A purchase goes from EmblemBuyClicked to PurchaseItem, and
 * the public entry points StoreListBuilt, PurchaseConfirmed and PurchaseConfirmFailed write
 * results into the panels. The close handlers then reopen the screen saved in
 * m_ShowingUIAfterPurchase or m_ShowingUIAfterGoldExchange. When m_Kakao is logged in, coupons and
 * achievement awards first ask whether to post, and the pending coupon or achievement is kept in a
 * field until the answer comes; server work runs as team-manager coroutines.
 */
using System;
using UnityEngine;
using TALDELOR;

public partial class CGNCharUI : IDisposable
{
	// achievement
	public void AchievementAwardClicked(UnityEngine.Object obj)
	{
		// The clicked object is mapped back to its achievement; an unknown object or one with no
		// awards left does nothing.
		CGNAchievementBase na = m_AchievementsListUI.GetAchievementWithObject (obj);
		if(na == null)
			return;

		if(na.m_CurrentData.m_RemainedAwardCount <= 0)
			return;

		// When logged in, the award waits for a yes/no posting dialog, handled by
		// AchievementPostingMsgFunc; otherwise it is granted at once with the posting flag false.
		if(m_Kakao != null && m_Kakao.m_Logined)
		{
			// Called before m_CharUIMessageBox is overwritten by the new dialog.
			DestroyCharUIMessageBox();
			
			CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
			param.Init();
			param.m_UICamera = m_UICamera.GetComponent<UICamera>();
			param.m_Z = -100.0f;
			param.m_Width = 350.0f;
			param.m_Height = 200.0f;
			param.m_Color = Color.yellow;
			param.m_Modal = true;
			param.m_YesButton = true;
			param.m_NoButton = true;
			param.m_ConvertToOutString = true;
			
			// Kept so OnKakaoAchievementPostingSuccess knows which achievement to award after the
			// post completes.
			m_CurrentRewardAchievement = na;
			
			m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("query_achievement_posting", param, AchievementPostingMsgFunc, null);
        }
        else
        {
			CGNTeamManagerBase tmbase = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tmbase.AwardAchievement(na.m_Name, false)));
        }
	}

	public void OnKakaoAchievementPostingSuccess()
	{
		Debug.Log("Posting Success");

		CGNTeamManagerBase tmbase = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		// Same award call as the direct path, but with the posting flag true.
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tmbase.AwardAchievement(m_CurrentRewardAchievement.m_Name, true)));
	}

	public void OnKakaoAchievementPostingFailed(string status, string error)
	{
		Debug.Log("Posting Failed: " + status);
	}

	// build billing ui
	void InitBillingUI()
	{
		// Each panel below follows the same steps: load the prefab, instantiate it, parent it to
		// m_CharPanel, apply the current font, language atlas and localized strings, raise
		// particle render queues by 1000, then hide it.
		GameObject paymentpanel_prefab = CLHSUtilFuncs.LoadResource<GameObject>(@"GUI/PaymentPanel");
		m_BillingPanel = (GameObject)GameObject.Instantiate(paymentpanel_prefab);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_BillingPanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_BillingPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_BillingPanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_BillingPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_BillingPanel, 1000);
		m_aBillingOnePanels[0] = new CBillingOnePanel(); m_aBillingOnePanels[0].Setup("emblem10", m_BillingPanel, "Selection1Panel", "10");
		m_aBillingOnePanels[1] = new CBillingOnePanel(); m_aBillingOnePanels[1].Setup("emblem30", m_BillingPanel, "Selection2Panel", "33");
		m_aBillingOnePanels[2] = new CBillingOnePanel(); m_aBillingOnePanels[2].Setup("emblem100", m_BillingPanel, "Selection3Panel", "120");
		m_aBillingOnePanels[3] = new CBillingOnePanel(); m_aBillingOnePanels[3].Setup("emblem390", m_BillingPanel, "Selection4Panel", "390");
        m_aBillingOnePanels[4] = new CBillingOnePanel(); m_aBillingOnePanels[4].Setup("emblem1350", m_BillingPanel, "Selection5Panel", "1350");
		// If billing is already valid this fills prices from an earlier store list; otherwise it
		// returns at once.
		StoreListBuilt();

		// The billing object is created and enabled only outside the China edition, so
		// CLHSBillingBase.IsValid can stay false there and every purchase path returns early.
		if(CGNCommon.s_Edition != CGNCommon.EEdition.ED_CHINA)
		{
			if(CLHSBillingBase.s_Singleton.m_Value == null)
				new CBilling(@"YOUR_STORE_LICENSE_PUBLIC_KEY");
			CLHSBillingBase.s_Enabled = true;
		}

		// Reset after StoreListBuilt so buy buttons stay disabled until the freshly requested list
		// is built again.
		m_StoreListIsSet = false;
		RetrieveStoreList();

		m_BillingPanel.SetActive(false);

		// billing result ui
		GameObject paymentresultpanel_prefab = CLHSUtilFuncs.LoadResource<GameObject>(@"GUI/PaymentGrantPanel");
		m_BillingResultPanel = (GameObject)GameObject.Instantiate(paymentresultpanel_prefab);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_BillingResultPanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_BillingResultPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_BillingResultPanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_BillingResultPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_BillingResultPanel, 1000);
		m_BillingResultEmblemLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_BillingResultPanel, "EmblemLabel");
		m_BillingResultMessageLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_BillingResultPanel, "EmblemGrantLabel");
		m_BillingResultCloseButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_BillingResultPanel, "CloseButton");	
		m_BillingResultPanel.SetActive(false);

		// golde exchange
		GameObject goldexchangepanel_prefab = CLHSUtilFuncs.LoadResource<GameObject>(@"GUI/GoldExchangePanel");
		m_GoldExchangePanel = (GameObject)GameObject.Instantiate(goldexchangepanel_prefab);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_GoldExchangePanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_GoldExchangePanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_GoldExchangePanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_GoldExchangePanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_GoldExchangePanel, 1000);
		m_aGoldExchangeOnePanels[0] = new CGoldExchangeOnePanel(); m_aGoldExchangeOnePanels[0].Setup(m_GoldExchangePanel, "Selection1Panel", 1000, 10);
		m_aGoldExchangeOnePanels[1] = new CGoldExchangeOnePanel(); m_aGoldExchangeOnePanels[1].Setup(m_GoldExchangePanel, "Selection2Panel", 3150, 30);
		m_aGoldExchangeOnePanels[2] = new CGoldExchangeOnePanel(); m_aGoldExchangeOnePanels[2].Setup(m_GoldExchangePanel, "Selection3Panel", 11000, 100);
		m_GoldExchangePanel.SetActive(false);

		// coupon
		GameObject couponpanel_prefab = CLHSUtilFuncs.LoadResource<GameObject>(@"GUI/CouponPanel");
		m_CouponPanel = (GameObject)GameObject.Instantiate(couponpanel_prefab);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_CouponPanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_CouponPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_CouponPanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_CouponPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_CouponPanel, 1000);
		m_CouponInput = CLHSUIComponent<UIInput>.CreateUIComponent(m_CouponPanel, "CouponInput");
		m_CouponMessageLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_CouponPanel, "CouponMessage");
		m_CouponPanel.SetActive(false);

		// reward
		GameObject rewardpanel_prefab = CLHSUtilFuncs.LoadResource<GameObject>(@"GUI/RewardPanel");
		m_RewardPanel = (GameObject)GameObject.Instantiate(rewardpanel_prefab);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_RewardPanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_RewardPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_RewardPanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_RewardPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_RewardPanel, 1000);
		m_RewardGoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_RewardPanel, "Gold_Vlaue");
		m_aRewardUIs[0] = new CItemRewardUI(m_RewardPanel, "Item1_Label", "Item1_Value");
		m_aRewardUIs[1] = new CItemRewardUI(m_RewardPanel, "Item2_Label", "Item2_Value");
		m_aRewardUIs[2] = new CItemRewardUI(m_RewardPanel, "Item3_Label", "Item3_Value");
		m_aRewardUIs[3] = new CItemRewardUI(m_RewardPanel, "Item4_Label", "Item4_Value");
		m_RewardPanel.SetActive(false);
	}

	// destroy ui
	void DisposeBillingUI()
	{
		// References are dropped before their GameObjects are destroyed, so nothing keeps pointing
		// into a destroyed panel.
		for(int i = 0 ; i < m_aBillingOnePanels.Length ; i ++)
			m_aBillingOnePanels[i] = null;
		
		CLHSUtilFuncs.DestroyGameObject(ref m_BillingPanel);
		
		m_BillingResultEmblemLabel = null; m_BillingResultMessageLabel = null;
		m_BillingResultCloseButton = null;
		
		CLHSUtilFuncs.DestroyGameObject(ref m_BillingResultPanel);
		
		for(int i = 0 ; i < m_aGoldExchangeOnePanels.Length ; i ++)
			m_aGoldExchangeOnePanels[i] = null;
		
		CLHSUtilFuncs.DestroyGameObject(ref m_GoldExchangePanel);
		
		m_CouponInput = null; m_CouponMessageLabel = null;
		
		CLHSUtilFuncs.DestroyGameObject(ref m_CouponPanel);
		
		m_RewardGoldLabel = m_RewardPointLabel = null;
		for(int i = 0 ; i < m_aRewardUIs.Length ; i ++)
			m_aRewardUIs[i] = null;
		
		CLHSUtilFuncs.DestroyGameObject(ref m_RewardPanel);
	}
	
	// update ui
	void UpdateBillingUI()
	{
		// Purchasing is allowed when the store panel itself is showing or no other popup is open,
		// billing is valid, and no purchase or unconfirmed-billing pass is running.
		bool billingready = (m_BillingPanel.activeInHierarchy || !IsPopupShown()) && CLHSBillingBase.IsValid() &&
							!CLHSBillingBase.s_Singleton.m_Value.m_BeingPurchase && 
							!CLHSBillingBase.s_Singleton.m_Value.m_ProcessingUnconfirmed;

		m_PurchaseButton.m_Component.isEnabled = billingready;

		if(m_BillingPanel.activeInHierarchy)
		{
			for(int i = 0 ; i < m_aBillingOnePanels.Length ; i ++)
			{
				CBillingOnePanel bop = m_aBillingOnePanels[i];
				
				CLHSBillingBase.CPurchasableItem pitem = CLHSBillingBase.IsValid() ? CLHSBillingBase.s_Singleton.m_Value.GetPurchasableItem(bop.m_ItemCode) : null;
				// A buy button needs the store list built, billing ready and a purchasable entry
				// for its item code; a code missing from the store keeps its button off.
				bop.m_BuyButton.m_Component.isEnabled = (m_StoreListIsSet && billingready) && (pitem != null);
			}
		}
		else if(m_BillingResultPanel.activeInHierarchy)
		{
			// The result panel can only be closed once the purchase and any unconfirmed-billing
			// processing have finished.
			m_BillingResultCloseButton.m_Component.isEnabled = 
				!CLHSBillingBase.s_Singleton.m_Value.m_BeingPurchase && !CLHSBillingBase.s_Singleton.m_Value.m_ProcessingUnconfirmed;
		}
	}
	
	void ShowBillingUI()
	{
	}
	
	void ShowBillingResultUI(string emblemname)
	{
		HideUIsForPopup();

		m_BackButton.m_GameObject.SetActive(false);

		// The message starts as a white "purchase_wait" and m_BillingSuccess is cleared, so a
		// success from an earlier purchase cannot leak into BillingResultCloseClicked.
		m_BillingResultPanel.SetActive(true);
		m_BillingResultEmblemLabel.m_Component.text = emblemname;
		m_BillingResultMessageLabel.m_Component.color = Color.white;
		m_BillingResultMessageLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("purchase_wait");
		// These flags are read before PurchaseItem starts; UpdateBillingUI keeps the button
		// current on later calls.
		m_BillingResultCloseButton.m_Component.isEnabled = 
			!CLHSBillingBase.s_Singleton.m_Value.m_BeingPurchase && !CLHSBillingBase.s_Singleton.m_Value.m_ProcessingUnconfirmed;
		m_BillingSuccess = false;
	}
	
	void ShowGoldExchangeUI()
	{
		HideUIsForPopup();
		
		m_GoldExchangePanel.SetActive(true);
	}
	
	void RetrieveStoreList()
	{
		// The request lists eight codes: the five panel codes plus three payment constants that
		// have no panel here.
		if(CLHSBillingBase.IsValid())
			CLHSBillingBase.s_Singleton.m_Value.RetrieveStoreList(new string[]{"emblem10", "emblem30", "emblem100", c_PaymentBonusItemCode, c_Payment50OriginalItemCode, c_Payment50DiscountItemCode, "emblem390", "emblem1350"});
	}

	public void ShowBillingMessageUI(string msg, bool processconfirmwhenclose)
	{
		m_BillingResultMessageLabel.m_Component.color = processconfirmwhenclose ? Color.white : Color.white;
		m_BillingResultMessageLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString(msg);
	}
	
	// calls in billing process
	public void StoreListBuilt()
	{
		// Prices come from the billing singleton; entries it does not know show "--" with the buy
		// button off.
		if(!CLHSBillingBase.IsValid())
			return;

		for(int i = 0 ; i < m_aBillingOnePanels.Length ; i ++)
		{
			CBillingOnePanel bop = m_aBillingOnePanels[i];
			
			CLHSBillingBase.CPurchasableItem pitem = CLHSBillingBase.IsValid() ? CLHSBillingBase.s_Singleton.m_Value.GetPurchasableItem(bop.m_ItemCode) : null;
			if(pitem != null)
			{
				bop.m_PriceLabel.m_Component.text = pitem.m_Price;
				bop.m_BuyButton.m_Component.isEnabled = true;
			}
			else
			{
				bop.m_PriceLabel.m_Component.text = "--";
				bop.m_BuyButton.m_Component.isEnabled = false;
			}
		}

		// Marks prices as filled so UpdateBillingUI may enable buy buttons.
		m_StoreListIsSet = true;
	}
	
	// ui event processing
	public void PurchaseClicked()
	{
		ShowBillingUI();
	}
	
	public void CharGoldClicked()
	{
		ShowGoldChargeUI();
	}
	
	public void CouponClicked()
	{
		ShowCouponUI();
	}
	
	public void EmblemBuyClicked(UnityEngine.Object obj)
	{
		if(!CLHSBillingBase.IsValid())
			return;

		// A second tap while a purchase or unconfirmed-billing pass is running is ignored.
		if(CLHSBillingBase.s_Singleton.m_Value.m_BeingPurchase || CLHSBillingBase.s_Singleton.m_Value.m_ProcessingUnconfirmed)
			return;
		
		for(int i = 0 ; i < m_aBillingOnePanels.Length ; i ++)
		{
			if(m_aBillingOnePanels[i].m_BuyButton.m_GameObject == obj)
			{
				// Keeps a return screen set by an earlier caller and only falls back to the store
				// when none was set.
				if(m_ShowingUIAfterPurchase == null) m_ShowingUIAfterPurchase = ShowBillingUI;
				
				m_BillingPanel.SetActive(false);
				// The result panel shows the emblem label text of the chosen panel and appears
				// before the purchase request is sent.
				ShowBillingResultUI(m_aBillingOnePanels[i].m_EmblemLabel.m_Component.text);
				
				CLHSBillingBase.s_Singleton.m_Value.PurchaseItem(m_aBillingOnePanels[i].m_ItemCode);
				
				break;
			}
		}
	}

	public void BillingCloseClicked()
	{
		m_BillingPanel.SetActive(false);

		PopupClosed();

		// A pending gold-exchange request wins over the saved return screen, which is then left in
		// place for later.
		if(m_ShowGoldExchangeUIAfterBilling)
		{
			m_ShowGoldExchangeUIAfterBilling = false;
			ShowGoldExchangeUI();
		}
		else if(m_ShowingUIAfterPurchase != null)
		{
			// The field is cleared before the call so the reopened screen can store a new return
			// target.
			ShowUIFuncType funcshoip = m_ShowingUIAfterPurchase;
			m_ShowingUIAfterPurchase = null;
			funcshoip();
		}
	}
	
	public void BillingResultCloseClicked()
	{
		m_BillingResultPanel.SetActive(false);
		m_BackButton.m_GameObject.SetActive(true);

		// On failure the user goes back to the saved screen, or the normal store-close path when
		// none is saved.
		if(!m_BillingSuccess)
		{
			if(m_ShowingUIAfterPurchase != null)
			{
				ShowUIFuncType funcshoip = m_ShowingUIAfterPurchase;
				m_ShowingUIAfterPurchase = null;
				funcshoip();
			}
			else
				BillingCloseClicked();
		}
		else
		{
			// After a successful bonus or discount purchase, a logged-in social setup goes to the
			// ranking or friend screen; otherwise BillingCloseClicked reopens the saved bonus or
			// discount screen.
			if(m_ShowingUIAfterPurchase == ShowPaymentBonusUI ||
			   m_ShowingUIAfterPurchase == ShowPaymentDiscountUI) 
			{
				if(CGNRankingManager.s_IsSocialEnabled && CLHSKakaoBase.s_KakaotalkLinked)
				{
					m_ShowingUIAfterPurchase = null;
					ShowRankingOrFriendUI();
				}
				else
					BillingCloseClicked();
			}
			else
			{
				BillingCloseClicked();
			}
		}
	}
	
	public void GoldExchangeClicked(UnityEngine.Object obj)
	{
		for(int i = 0 ; i < m_aGoldExchangeOnePanels.Length ; i ++)
		{
			// The exchange is matched by button object; GoldExchangeSuccess or GoldExchangeFailed
			// receive the outcome.
			if(m_aGoldExchangeOnePanels[i].m_ExchangeButton.m_GameObject == obj)
			{
				CGNTeamManagerBase tmbase = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
				CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tmbase.GoldExchange(m_aGoldExchangeOnePanels[i].m_Emblems)));
				
				break;
			}
		}
	}
	
	public void GoldExchangeCloseClicked()
	{
		m_GoldExchangePanel.SetActive(false);
		
		PopupClosed();
		
		// A saved return screen has priority; without one, a pending game-select billing flag
		// sends the player to the main title.
		if(m_ShowingUIAfterGoldExchange != null)
		{
			ShowUIFuncType funcforgoldexchange = m_ShowingUIAfterGoldExchange;
			m_ShowingUIAfterGoldExchange = null;
			funcforgoldexchange();
		}
		else if(m_GameSelectBilling)
		{
			m_GameSelectBilling = false;
			m_Owner.GoMainTitle(true);
		}
	}
	
	public void PurchaseConfirmed(CLHSBillingBase.CBillingInfo billinfo, bool emblemadded)
	{
		if(!CLHSBillingBase.IsValid())
			return;
		
		CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "Billing {0} confirmed.", billinfo.m_ItemCode);
		
		// The billing object is told the bill is confirmed before any effects or messages are
		// shown.
		CLHSBillingBase.s_Singleton.m_Value.BillingIsConfirmed(billinfo);
		
		if(emblemadded)
		{
			ShowEmblemAddEffect();

			// The payment-bonus item also grants gold, so the gold effect plays after the emblem
			// effect.
			if(billinfo.m_ItemCode == c_PaymentBonusItemCode)
			{
				ShowGoldAddEffect(1.5f);
			}
		}
		
		m_BillingResultMessageLabel.m_Component.color = Color.green;
		m_BillingResultMessageLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("purchase_confirmed");
		
		// Read by BillingResultCloseClicked to choose the success route.
		m_BillingSuccess = true;
	}
	
	public void PurchaseConfirmFailed(CLHSBillingBase.CBillingInfo billinfo, bool invalidbill)
	{
		if(!CLHSBillingBase.IsValid())
			return;
		
		// An invalid bill and a failed confirmation are reported to the billing object
		// differently; both leave m_BillingSuccess false.
		if(invalidbill)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Billing {0} is invalid.", billinfo.m_ItemCode);
			CLHSBillingBase.s_Singleton.m_Value.BillingIsInvalid(billinfo);
			
			ShowBillingMessageUI("invalid_billing", false);
		}
		else
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Billing {0} confirm failed.", billinfo.m_ItemCode);
			CLHSBillingBase.s_Singleton.m_Value.BillingIsFailed(billinfo);
			
			ShowBillingMessageUI("billing_not_confirmed_yet", false);
		}
	}
	
	public void ProcessUnconfirmedBillings()
	{
		if(CLHSBillingBase.IsValid())
			CLHSBillingBase.s_Singleton.m_Value.ProcessUnconfirmedBillings();
	}
	
	public void CheckCouponSuccess(string couponid)
	{
		// Same posting choice as for achievements: logged in asks first, otherwise the coupon is
		// processed at once with the posting flag false.
		if(m_Kakao != null && m_Kakao.m_Logined)
		{
			DestroyCharUIMessageBox();

			CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
			param.Init();
			param.m_UICamera = m_UICamera.GetComponent<UICamera>();
			param.m_Z = -100.0f;
			param.m_Width = 350.0f;
			param.m_Height = 200.0f;
			param.m_Color = Color.yellow;
			param.m_Modal = true;
			param.m_YesButton = true;
			param.m_NoButton = true;
			param.m_ConvertToOutString = true;
			
			// Kept for CouponPostingMsgFunc and the posting-success callbacks, which have only
			// this field to find the coupon.
			m_CurrentProcessingCoupon = couponid;
			
			m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("query_coupon_posting", param, CouponPostingMsgFunc, null);
        }
        else
        {
            CGNTeamManagerBase tmbase = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tmbase.ProcessCoupon(couponid, false)));
        }
	}
	
	public void ProcessCouponFailed(string coupon, int code)
	{
		string msg = null;
		
		// 1 : invalid coupons, 2 : unusable coupons, 3 : used coupons, else : coupon_failed
		switch(code)
		{
		case 1: msg="invalid_coupon"; break;
		case 2: msg="unusable_coupon"; break;
		case 3: msg="used_coupon"; break;
		default: msg="coupon_failed"; break;
		}
		
		m_CouponMessageLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString(msg);
	}
	
	void SetupItemRewardUI(ref int index, int itemcode, int num)
	{
		// A row is filled only for a positive item code and count, a free row and a known shop
		// item; index moves only when a row is written, so skipped entries leave no gaps.
		if(itemcode <= 0 || num <= 0)
			return;
		
		if(index >= m_aRewardUIs.Length)
			return;
		
		CGNShopItem item = CGNShopItemManager.s_Singleton.m_Value.GetShopItem(itemcode);
		if(item == null)
			return;
		
		m_aRewardUIs[index].m_RewardTitleLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString(item.m_Title);
		m_aRewardUIs[index].m_NumRewardLabel.m_Component.text = num.ToString();
		++index;
	}
	
	public void ShowReward(int gold, int emblem, int[] items, int[] oneitems)
	{
		HideUIsForPopup();

		m_RewardPanel.SetActive(true);
		m_RewardGoldLabel.m_Component.text = gold.ToString();
		
		// All rows are blanked first so text from an earlier reward does not remain.
		for(int i = 0 ; i < m_aRewardUIs.Length ; i ++)
		{
			m_aRewardUIs[i].m_RewardTitleLabel.m_Component.text = string.Empty;
			m_aRewardUIs[i].m_NumRewardLabel.m_Component.text = string.Empty;
		}
		
		int index = 0;
		
		if(items != null)
		{
			for(int i = 0 ; i < items.Length ; i ++)
			{
				int itemcode = items[i];
					
				if(itemcode <= 0)
					continue;
				
				// Each entry in items counts as one; with items {5, 0, 7} and both known, rows 0
				// and 1 get "1" and the 0 is skipped.
				SetupItemRewardUI(ref index, itemcode, 1);
			}
		}
		
		// Only the first four entries of oneitems are read. If all four are equal and not zero, a
		// single "alloneitems" row shows that shared count. Otherwise each entry i becomes item 30000+i
		// with its count: {1,0,3,0} adds 30000 x1 and 30002 x3, and the zeros are dropped.
		if(oneitems != null)
		{
			bool allsame = true;
			for(int i = 1 ; i < CGNShopItem.c_NumOneTimeItems ; i ++)
			{
				if(oneitems[i] != oneitems[0])
				{
					allsame = false;
					break;
				}
			}
			
			if(!allsame)
			{
				for(int i = 0 ; i < CGNShopItem.c_NumOneTimeItems ; i ++)
					SetupItemRewardUI(ref index, CGNShopItem.c_OneTimeItemBase + i, oneitems[i]);
			}
			else if(oneitems[0] != 0)
			{
				if(index >= 4)
					return;
				
				m_aRewardUIs[index].m_RewardTitleLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("alloneitems");
				m_aRewardUIs[index].m_NumRewardLabel.m_Component.text = oneitems[0].ToString();
			}
		}
		
		CLHSSoundObject coinsound = null; CLHSSoundObject.PlaySound(ref coinsound, m_Owner.m_SoundManager, "sound/game/coin", CGNSaveData.s_EffectVolume * 1.5f);
	}
	
	void ShowCouponUI()
	{
		HideUIsForPopup();

		m_CouponPanel.SetActive(true);
		m_CouponMessageLabel.m_Component.color = Color.white;
		m_CouponMessageLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("coupon_16_numbers");
	}
	
	bool CheckCoupon(ref string coupon)
	{
		// The trimmed, upper-cased code is written back through ref for the caller.
		coupon = coupon.Trim();
		coupon = coupon.ToUpper();
		
		// Exactly 16 characters after trimming are needed; "1234 5678 1234 5678" fails because the
		// inner spaces remain. Both checks report code 1, "invalid_coupon".
		if(coupon.Length != 16)
		{
			ProcessCouponFailed(coupon, 1);
			return false;
		}
		
		for(int i = 0 ; i < coupon.Length ; i ++)
		{
			char c = coupon[i];
			
			// char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
			if(!char.IsDigit(c))
			{
				ProcessCouponFailed(coupon, 1);
				return false;
			}
		}
		
		return true;
	}
	
	public void CouponSubmit(string str)
	{
		// SendCouponClicked rereads and checks m_CouponInput itself, so the normalized str is only
		// used for this check.
		if(CheckCoupon(ref str))
			SendCouponClicked();
	}
	
	void CouponPostingMsgFunc(CLHSUIDialog.EModalResult result)
	{
		// The dialog has closed, so the stored reference is dropped first.
		m_CharUIMessageBox = null;

		if(m_Kakao == null)
			return;
		
		// Yes posts a message and processes the coupon from CouponPostingSuccess; No processes it
		// now without posting; other results do nothing.
		if(result == CLHSUIDialog.EModalResult.MR_YES)
		{
			CLHSOutStringManager outstrmng = CLHSOutStringManager.s_Singleton;
		  
			string msg = string.Format("{0}", outstrmng.GetOutString("postmsg_coupon"));
			string file = CGNKakao.s_CouponPostingImageFilename;
			string param = "msgid=coupon";
			
			m_Kakao.RequestPost(msg, file, param, CouponPostingSuccess, CouponPostingFailed);
		}
		else if(result == CLHSUIDialog.EModalResult.MR_NO)
		{
            CGNTeamManagerBase tmbase = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tmbase.ProcessCoupon(m_CurrentProcessingCoupon, false)));
		}
	}
	
	public void CouponPostingSuccess()
	{
		CGNTeamManagerBase tmbase = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tmbase.ProcessCoupon(m_CurrentProcessingCoupon, true)));
	}
	
	public void CouponPostingFailed(string status, string err)
	{
	}
	
	public void SendCouponClicked()
	{
		string coupon = m_CouponInput.m_Component.value;
		if(!CheckCoupon(ref coupon))
			return;
		
		CGNTeamManagerBase tmbase = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		// The normalized code goes to the server check; CheckCouponSuccess or ProcessCouponFailed
		// receive the answer.
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tmbase.CheckCoupon(coupon)));
	}
	
	public void FacebookCouponPostingSuccess()
	{
		CGNTeamManagerBase tmbase = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tmbase.ProcessCoupon(m_CurrentProcessingCoupon, true)));
	}
	
	public void FacebookCouponPostingFailed()
	{
	}
	
	public void CouponUICloseClicked()
	{
		m_CouponPanel.SetActive(false);
		
		PopupClosed();
	}
	
	public void RewardCloseClicked()
	{
		m_RewardPanel.SetActive(false);

		PopupClosed();
	}
	
	// gold exchange
	public void GoldExchangeFailed(int emblems)
	{
	}
	
	public void GoldExchangeSuccess(int emblems)
	{
		ShowGoldAddEffect(1.5f);
	}
}
