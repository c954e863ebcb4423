/*
 * Runs the character screen's post-game offer panels (potion, equipment, payment bonus and payment
 * discount), its first-time setup of sex and back number, and the profile panel with match counts,
 * nickname, ridicule message and portrait. Buy requests start as coroutines on the team manager
 * through the framework's master behaviour, and their results come back through the ProcessBuy...
 * methods. Those methods set m_DontQueryDiscountClosing so that the close handlers hide a panel at
 * once instead of asking. Setup and profile edits go into m_CurrentSaveData and are compared with,
 * or restored from, the game's m_SaveData. InitInitSettingUI must run before any show method, and
 * DisposeInitSettingUI releases what it built.
 */
using System;

using UnityEngine;

using TALDELOR;

public partial class CGNCharUI : System.IDisposable
{
	///////////////////////////////////////////////////////////
	///////////////////// DiscountCloseMessage

	private void DiscountCloseMessageFunc(CLHSUIDialog.EModalResult result)
	{
		// The box that called back is closing, so the tracked reference is cleared whatever the
		// answer.
		m_CharUIMessageBox = null;
		// Only a yes answer closes the offer. On no, the panel stays open and nothing is sent.
		if (result == CLHSUIDialog.EModalResult.MR_YES)
		{
			// A bonus panel that is open when the player declines is reported to the team manager
			// as a cancelled bonus.
			if (m_PaymentBonusPanel.activeInHierarchy)
			{
				CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
				CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
					CLHSFrameworkBase.FrameworkCoroutine(teammanager.PaymentBonusCanceled()));
			}
			// Overwrites the working save data with the game's save data and re-equips its parts,
			// which drops any change made while the equipment offer was open.
			if (m_EquipDiscountPanel.activeInHierarchy)
			{
				m_CurrentSaveData.CopyDataFrom(CGNGame.s_Singleton.m_Value.m_SaveData);
				EquipCurrentParts();
			}
			// All four offer panels are hidden, not just the one that asked.
			m_PotionDiscountPanel.SetActive(false);
			m_PaymentBonusPanel.SetActive(false);
			m_PaymentDiscountPanel.SetActive(false);
			m_EquipDiscountPanel.SetActive(false);
			// With social features on and a linked Kakao account, the ranking or friend UI follows
			// instead of the plain popup-closed step.
			if (CGNRankingManager.s_IsSocialEnabled && CLHSKakaoBase.s_KakaotalkLinked)
			{
				ShowRankingOrFriendUI();
			}
			else
			{
				PopupClosed();
			}
		}
	}

	private void ShowDiscountCloseMessageBox(string msgcode)
	{
		// Any earlier box is destroyed first, so m_CharUIMessageBox tracks at most one box.
		DestroyCharUIMessageBox();
		CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
		param.Init();
		param.m_UICamera = m_UICamera.GetComponent<UICamera>();
		param.m_Z = -100f;
		param.m_Width = 220f;
		param.m_Height = 220f;			
		param.m_Color = Color.red;
		param.m_Modal = true;
		param.m_YesButton = true;
		param.m_NoButton = true;
		// msgcode is an out-string key that is turned into display text, not literal text.
		param.m_ConvertToOutString = true;
		m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage(msgcode, param,
			new CLHSNGUIMessageBox.ResultFunc(DiscountCloseMessageFunc));
	}

	///////////////////////////////////////////////////////////
	///////////////////// Buy Operations

	public void ProcessBuyDiscountedPotionsSuccess(int num)
	{
		// Setting the flag before closing makes the close handler hide the panel without the
		// confirmation box.
		m_DontQueryDiscountClosing = true;
		PotionDiscountPanelCloseClicked();
	}

	public void ProcessBuyDiscountedPotionsFail(int num, bool msgbox)
	{
		// With msgbox set, the failure is shown and the offer stays open for another try.
		// Otherwise the panel closes quietly, as on success.
		if (msgbox)
		{
			ShowDiscountFailMessageBox("potiondiscountfailed");
		}
		else
		{
			m_DontQueryDiscountClosing = true;
			PotionDiscountPanelCloseClicked();
		}
	}

	public void ProcessBuyDiscountedEquipSuccess(int item1, int item2, int item3)
	{
		// Part slots 0, 3 and 4 are taken off before the bought items are worn.
		TakeOffItem(m_CurrentSaveData.m_aPartItemIndices[0]);
		TakeOffItem(m_CurrentSaveData.m_aPartItemIndices[3]);
		TakeOffItem(m_CurrentSaveData.m_aPartItemIndices[4]);

		// Each nonzero entry of m_aEquipDiscountItems is worn. Zero entries are skipped.
		for (int i = 0; i < m_aEquipDiscountItems.Length; i++) 
		{
			if (m_aEquipDiscountItems[i] != 0)
			{
				WearItem(m_aEquipDiscountItems[i]);
			}
		}
		m_DontQueryDiscountClosing = true;
		EquipDiscountCloseClicked();
	}

	public void ProcessBuyDiscountedEquipFail(int item1, int item2, int item3, bool msgbox)
	{
		if (msgbox)
		{
			ShowDiscountFailMessageBox("equipdiscountfailed");
		}
		else
		{
			m_DontQueryDiscountClosing = true;
			EquipDiscountCloseClicked();
		}
	}

	///////////////////////////////////////////////////////////
	///////////////////// After Game Discount

	public void PotionDiscountPanel1Clicked()
	{
		// Every one-item panel's buy button is disabled before the single-potion request is sent.
		for (int i = 0; i < m_aPotionDiscountOnePanels.Length; i++)
		{
			m_aPotionDiscountOnePanels[i].m_BuyButton.m_Component.isEnabled = false;
		}
		CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
			CLHSFrameworkBase.FrameworkCoroutine(teammanager.BuyDiscountedPotions(1)));
	}

	public void PotionDiscountPanel3Clicked()
	{
		CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
			CLHSFrameworkBase.FrameworkCoroutine(teammanager.BuyDiscountedPotions(3)));
	}

	public void PotionDiscountPanel10Clicked()
	{
		CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
			CLHSFrameworkBase.FrameworkCoroutine(teammanager.BuyDiscountedPotions(10)));
	}

	public void PotionDiscountPanelCloseClicked()
	{
		// The flag is false when the player closes the panel by hand, so a sound plays and a
		// yes/no box asks first. Its yes answer goes through DiscountCloseMessageFunc.
		if (!m_DontQueryDiscountClosing)
		{
			CLHSSoundObject soundobj = null;
			CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/game/button/maket_etc",
				CGNSaveData.s_EffectVolume, false, false, 0f, 0f);
			ShowDiscountCloseMessageBox("discountclose_potions");
		}
		else
		{
			m_PotionDiscountPanel.SetActive(false);
			PopupClosed();
		}
	}

	public void PaymentBonusPurchaseClicked()
	{
		// Returns without doing anything if billing is not valid, a purchase is already running,
		// or an unconfirmed purchase is being processed.
		if (!CLHSBillingBase.IsValid())
		{
			return;
		}

		if (CLHSBillingBase.s_Singleton.m_Value.m_BeingPurchase)
		{
			return;
		}
		if (CLHSBillingBase.s_Singleton.m_Value.m_ProcessingUnconfirmed)
		{
			return;
		}

		// Set before the purchase starts, so a later close of this offer skips the question.
		m_DontQueryDiscountClosing = true;

		// Remembers which offer UI to bring back after the purchase. The panel is hidden and the
		// billing result UI is shown before PurchaseItem is called.
		m_ShowingUIAfterPurchase = new ShowUIFuncType(ShowPaymentBonusUI);
		m_PaymentBonusPanel.SetActive(false);
		ShowBillingResultUI(CLHSOutStringManager.s_Singleton.GetOutString("paymentbonus"));
		CLHSBillingBase.s_Singleton.m_Value.PurchaseItem(c_PaymentBonusItemCode);
	}

	public void PaymentBonusPurchaseClosed()
	{
		if (!m_DontQueryDiscountClosing)
		{
			CLHSSoundObject soundobj = null;
			CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/game/button/maket_etc",
				CGNSaveData.s_EffectVolume, false, false, 0f, 0f);
			ShowDiscountCloseMessageBox("discountclose_payment");
		}
		else
		{
			m_PaymentBonusPanel.SetActive(false);
			PopupClosed();
		}
	}

	public void PaymentDiscountPurchaseClicked()
	{
		// Same guards and order as the payment bonus purchase, but with the 50 discount item code
		// and ShowPaymentDiscountUI as the follow-up.
		if (!CLHSBillingBase.IsValid())
		{
			return;
		}

		if (CLHSBillingBase.s_Singleton.m_Value.m_BeingPurchase)
		{
			return;
		}
		if (CLHSBillingBase.s_Singleton.m_Value.m_ProcessingUnconfirmed)
		{
			return;
		}

		m_DontQueryDiscountClosing = true;

		m_ShowingUIAfterPurchase = new ShowUIFuncType(ShowPaymentDiscountUI);		
		m_PaymentDiscountPanel.SetActive(false);
		ShowBillingResultUI(CLHSOutStringManager.s_Singleton.GetOutString("paymentdiscount"));
		CLHSBillingBase.s_Singleton.m_Value.PurchaseItem(c_Payment50DiscountItemCode);
	}

	public void PaymentDiscountPurchaseClosed()
	{
		if (!m_DontQueryDiscountClosing)
		{
			CLHSSoundObject soundobj = null;
			CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/game/button/maket_etc",
				CGNSaveData.s_EffectVolume, false, false, 0f, 0f);
			ShowDiscountCloseMessageBox("discountclose_payment");
		}
		else
		{
			m_PaymentDiscountPanel.SetActive(false);
			PopupClosed();
		}
	}

	public void EquipDiscountPreviousClicked(object gobj)
	{
		// Finds the panel whose Previous button is the clicked object, steps that slot's item by
		// -1, and shows the new item on that panel.
		for (int i = 0; i < m_aEquipDiscountOnePanels.Length; i++)
		{
			if ((GameObject)gobj == m_aEquipDiscountOnePanels[i].m_PreviousButton.m_GameObject)
			{
				m_aEquipDiscountItems[i] = GetNextOrPreDiscountedEquip(i, m_aEquipDiscountItems[i], -1);
				m_aEquipDiscountOnePanels[i].SetItem(m_aEquipDiscountItems[i]);
			}
		}
	}

	public void EquipDiscountNextClicked(object gobj)
	{
		// Same as the previous-button handler, but steps the matching slot by +1.
		for (int i = 0; i < m_aEquipDiscountOnePanels.Length; i++)
		{
			if ((GameObject)gobj == m_aEquipDiscountOnePanels[i].m_NextButton.m_GameObject)
			{
				m_aEquipDiscountItems[i] = GetNextOrPreDiscountedEquip(i, m_aEquipDiscountItems[i], 1);
				m_aEquipDiscountOnePanels[i].SetItem(m_aEquipDiscountItems[i]);
			}
		}
	}

	public void EquipDiscountBuyClicked()
	{
		// The buy button is disabled before the request. The first three slot entries are sent as
		// the three items.
		m_EquipDiscountBuyButton.m_Component.isEnabled = false;
		CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
			CLHSFrameworkBase.FrameworkCoroutine(teammanager.BuyDiscountedEquip(m_aEquipDiscountItems[0],
			m_aEquipDiscountItems[1], m_aEquipDiscountItems[2])));
	}

	public void EquipDiscountCloseClicked()
	{
		if (!m_DontQueryDiscountClosing)
		{
			CLHSSoundObject soundobj = null;
			CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/game/button/maket_etc",
				CGNSaveData.s_EffectVolume, false, false, 0f, 0f);
			ShowDiscountCloseMessageBox("discountclose_equip");
		}
		else
		{
			m_EquipDiscountPanel.SetActive(false);
			PopupClosed();
		}
	}

	///////////////////////////////////////////////////////////
	///////////////////// Init Setting

	public CLHSUIComponent<UIPanel>	m_SexPanel { get; private set; }		

	/// <summary>
	/// Builds the setup panel and the profile panel from resources and attaches each under
	/// m_CharPanel with its transform kept. Each is localized (strings, font, language atlas) and
	/// left hidden.
	/// </summary>
	private void InitInitSettingUI()
	{
		GameObject prefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/CharInitSettingPanel");
		m_InitSettingPanel = (GameObject)GameObject.Instantiate(prefab);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_InitSettingPanel);
		// Strings are replaced with out-strings before the named components are looked up.
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_InitSettingPanel);

		m_SexPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_InitSettingPanel, "SexPanel");
		m_BackNumberPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_InitSettingPanel, "BackNumberPanel");
		m_BackNumber1Label = CLHSUIComponent<UILabel>.CreateUIComponent(m_InitSettingPanel, "BackNumber1Label");
		m_BackNumber10Label = CLHSUIComponent<UILabel>.CreateUIComponent(m_InitSettingPanel, "BackNumber10Label");
		m_MaleCheck = CLHSUIComponent<UIToggle>.CreateUIComponent(m_InitSettingPanel, "MaleCheck");
		m_FemaleCheck = CLHSUIComponent<UIToggle>.CreateUIComponent(m_InitSettingPanel, "FemaleCheck");
		m_InitConfirmButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_InitSettingPanel, "ConfirmButton");
		m_InitCancelButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_InitSettingPanel, "CancelButton");

		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_InitSettingPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_InitSettingPanel);		
		// Raises the render queue of every particle in the setup panel by 1000.
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_InitSettingPanel, 1000);

		m_InitSettingPanel.SetActive(false);

		prefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/MyProfilePanel2");
		m_ProfilePanel = (GameObject)GameObject.Instantiate(prefab);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_ProfilePanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_ProfilePanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_ProfilePanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_ProfilePanel);

		m_CustomNicknameGuideLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_ProfilePanel, "CustomNNGuide");

		m_ProfileWinLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_ProfilePanel, "WinLabel");
		m_ProfileLoseLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_ProfilePanel, "LoseLabel");
		m_ProfileDrawLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_ProfilePanel, "DrawLabel");
		m_ProfileAbandonLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_ProfilePanel, "AbandonLabel");
		m_RidiculeGuideLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_ProfilePanel, "RidiculeGuide");

		m_CustomNicknameInput = CLHSUIComponent<UIInput>.CreateUIComponent(m_ProfilePanel, "CustomNNInput");
		m_RidiculeInput = CLHSUIComponent<UIInput>.CreateUIComponent(m_ProfilePanel, "RidiculeInput");

		m_ProfileCancelButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_ProfilePanel, "CancelButton");

		GameObject selectionpanel = CLHSUtilFuncs.FindTransformRecursively(m_ProfilePanel.transform, "SelectionPanel").gameObject;
		GameObject buttonpic = CLHSUtilFuncs.FindTransformRecursively(m_ProfilePanel.transform, "PicButton").gameObject;
		// Clones the PicButton template 30 times into a grid of 30 / 6 = 5 columns and 6 rows, 30
		// units apart. For example, i = 7 gives x = 2, y = 1 and position (0, 45); i = 0 gives
		// (-60, 75).
		m_aPortraitButtons = new UIButton[30];
        for (int i = 0; i < m_aPortraitButtons.Length; i++)
        {
            GameObject newportrait = (GameObject)GameObject.Instantiate(buttonpic);
            int x = i % (m_aPortraitButtons.Length / 6);
            int y = i / (m_aPortraitButtons.Length / 6);
            newportrait.transform.localPosition = new Vector3(30 * (x - 2), -(30 * (y - 3) + 15), 0);
			CLHSUtilFuncs.AttachToParentWithoutTransformChange(selectionpanel, newportrait);
            m_aPortraitButtons[i] = newportrait.GetComponent<UIButton>();
            // Sprite names run pic_01 to pic_30, padded to two digits, so button index i matches
            // portrait code i + 1.
            m_aPortraitButtons[i].normalSprite = string.Format("pic_{0:D2}", (i + 1));
        }
        // The template is hidden once the clones exist, so only the 30 copies show.
        buttonpic.SetActive(false);

        m_BigPortraitSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_ProfilePanel, "PortraitDetailPic");
		m_BigPortraitTexture = CLHSUIComponent<UITexture>.CreateUIComponent(m_ProfilePanel, "PortraitDetailTexture");

        m_BigPortrait = new CLHSNGUIPortrait(CGNGame.s_Singleton.m_Value, m_BigPortraitSprite.m_Component, 
			m_BigPortraitTexture.m_Component, CGNGame.s_Singleton.m_Value.m_DefaultPortrait);

		// The static portrait table is filled only once, shared by every instance, with one entry
		// per button. Each entry takes the sprite name of its button's first child UISprite, and
		// an entry with no sprite keeps its default.
		if (CGNTeam.s_aPortraitInfos == null)
        {
            CGNTeam.s_aPortraitInfos = new CGNTeam.StrPortraitInfo[m_aPortraitButtons.Length];
            for (int i = 0; i < CGNTeam.s_aPortraitInfos.Length; i++)
            {
                UISprite sprite = m_aPortraitButtons[i].GetComponentInChildren<UISprite>();
                if (sprite != null)
                {
                    CGNTeam.s_aPortraitInfos[i].m_SpriteName = sprite.spriteName;
                }
            }
        }
        // Shows the current portrait before the profile panel is hidden.
        SetupPortraitSetting();

		m_ProfilePanel.SetActive(false);
	}

	private void DisposeInitSettingUI()
	{
		// References are cleared before each panel is destroyed through DestroyGameObject.
		m_BackNumber1Label = m_BackNumber10Label = null;
		m_MaleCheck = m_FemaleCheck = null;
		m_SexPanel = m_BackNumberPanel = null;
		m_InitConfirmButton = m_InitCancelButton = null;
		CLHSUtilFuncs.DestroyGameObject(ref m_InitSettingPanel);

		m_ProfileWinLabel = m_ProfileLoseLabel = m_ProfileDrawLabel 
			= m_ProfileAbandonLabel = m_CustomNicknameGuideLabel = m_RidiculeGuideLabel = null;
		m_CustomNicknameInput = m_RidiculeInput = null;
		m_ProfileCancelButton = null;
		m_ProfileConfirmButton = null;

		m_aPortraitButtons = null;
		m_BigPortrait = null;
		m_BigPortraitSprite = null;
		m_BigPortraitTexture = null;

		CLHSUtilFuncs.DestroyGameObject(ref m_ProfilePanel);
	}

	/// <summary>
	/// First-time setup: the sex choice shows, the panel sits at y = 0, and Cancel is hidden so the
	/// player can only confirm.
	/// </summary>
	public void ShowInitSettingUI()
	{
		_ShowInitSettingUI(true);
		m_SexPanel.m_GameObject.SetActive(true);
		Vector3 panelpos = m_InitSettingPanel.transform.localPosition;
		panelpos.y = 0f;
		m_InitSettingPanel.transform.localPosition = panelpos;
		m_InitCancelButton.m_GameObject.SetActive(false);
	}

	/// <summary>
	/// Back-number change only: the sex choice is hidden, the panel is raised to y = 70, and Cancel
	/// is offered.
	/// </summary>
	public void ShowChangeBacknumberUI()
	{
		_ShowInitSettingUI(true);
		m_SexPanel.m_GameObject.SetActive(false);
		Vector3 panelpos = m_InitSettingPanel.transform.localPosition;
		panelpos.y = 70f;
		m_InitSettingPanel.transform.localPosition = panelpos;
		m_InitCancelButton.m_GameObject.SetActive(true);
	}

	/// <summary>
	/// allbottom goes to HideTabs. Both callers here pass true.
	/// </summary>
	private void _ShowInitSettingUI(bool allbottom)
	{
		CheckPopupClosed();
		HideTabs(allbottom);
		m_ProfileButton.m_GameObject.SetActive(false);
		m_MyCharViewPanel.m_GameObject.SetActive(false);
		UpdateBackNumber();		
		m_InitSettingPanel.SetActive(true);
	}

	private void UpdateInitSettingUI()
	{
		// Any sex other than female, including SEX_NONE, checks the male toggle.
		if (m_CurrentSaveData.m_Sex == CGNSaveData.ESex.SEX_FEMALE)
		{
			m_FemaleCheck.m_Component.value = true;
		}
		else
		{
			m_MaleCheck.m_Component.value = true;
		}
		// Rebuilds the number from the two labels. For example, "4" and "2" give 42. For 100 the
		// labels read "0" and "0", which gives 0, so the refresh runs on every call at 100.
		int backnumber = 0;
		// An empty tens label stands for a number below 10, so its tens part
		// counts as 0.
		if (!string.IsNullOrEmpty(m_BackNumber10Label.m_Component.text))
		{
			backnumber = int.Parse(m_BackNumber10Label.m_Component.text) * 10;
		}
		backnumber += int.Parse(m_BackNumber1Label.m_Component.text);
		if (backnumber != m_CurrentSaveData.m_BackNumber)
		{
			UpdateBackNumber();
		}
	}

	private void WaitingInitSettingCancelFunc(CLHSUIDialog.EModalResult result)
	{
		// Cancelling the waiting box only drops the reference. No request is withdrawn here.
		m_CharUIMessageBox = null;
	}

	public void ShowInitSettingDlg()
	{
		// A modal box with only a Cancel button, shown while a response is awaited.
		CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
		param.Init();
		param.m_UICamera = m_UICamera.GetComponent<UICamera>();
		param.m_Z = -100f;
		param.m_Width = 350f;
		param.m_Height = 200f;			
		param.m_Color = Color.green;
		param.m_Modal = true;
		param.m_CancelButton = true;
		param.m_ConvertToOutString = true;
		m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("wating_for_response", param,
			new CLHSNGUIMessageBox.ResultFunc(WaitingInitSettingCancelFunc));
	}

	private void UpdateBackNumber()
	{		
		// The number is kept in the range 0 to 100. 100 shows as "0" "0", and numbers below
		// 10 show an empty tens label.
		if (m_CurrentSaveData.m_BackNumber < 0)
		{
			m_CurrentSaveData.m_BackNumber = 0;				
		}
		if (m_CurrentSaveData.m_BackNumber > 100)
		{
			m_CurrentSaveData.m_BackNumber = 100;
		}
		if (m_CurrentSaveData.m_BackNumber == 100)
		{
			m_BackNumber1Label.m_Component.text = "0";
			m_BackNumber10Label.m_Component.text = "0";
		}
		else
		{
			// For example, 57 gives "7" and "5", and 7 gives "7" with an empty tens label.
			m_BackNumber1Label.m_Component.text = (m_CurrentSaveData.m_BackNumber % 10).ToString("");
			m_BackNumber10Label.m_Component.text = (m_CurrentSaveData.m_BackNumber >= 10) ? 
				(m_CurrentSaveData.m_BackNumber / 10).ToString("") : string.Empty;
		}

		// The clamped number is also passed to the character model, so the model and the labels
		// stay in step.
		m_MyCharacter.SetBackNumber(m_CurrentSaveData.m_BackNumber);
	}

	private void SetProfileLabel(CLHSUIComponent<UILabel> label, string code, int data)
	{
		// Produces the out-string text for code, a space, then the number.
		label.m_Component.text = string.Format("{0} {1}", CLHSOutStringManager.s_Singleton.GetOutString(code), data);
	}

	public void ShowMyProfileUI()
	{		
		// Guide labels are first reset to white with their default text.
		// CheckStaticRidiculeMessageTime may then turn both red, so this order matters.
		HideUIsForPopup();
		m_ProfilePanel.SetActive(true);
		SetProfileLabel(m_ProfileWinLabel, "profilewin", (int)m_CurrentSaveData.m_NumWin);
		SetProfileLabel(m_ProfileLoseLabel, "profilelose", (int)m_CurrentSaveData.m_NumLose);
		SetProfileLabel(m_ProfileDrawLabel, "profiledraw", (int)m_CurrentSaveData.m_NumDraw);
		SetProfileLabel(m_ProfileAbandonLabel, "profileabandon", (int)m_CurrentSaveData.m_NumAbandon);		
		m_CustomNicknameGuideLabel.m_Component.color = Color.white;
		m_CustomNicknameGuideLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("customnnguide");
		m_CustomNicknameInput.m_Component.value = m_CurrentSaveData.m_NickName;
		m_RidiculeGuideLabel.m_Component.color = Color.white;
		m_RidiculeGuideLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("ridiculeguide");
		m_RidiculeInput.m_Component.value = m_CurrentSaveData.m_CustomRidiculeMessage;
		CheckStaticRidiculeMessageTime();
		SetupPortraitSetting();
    }

	/// <summary>
	/// Returns true while the current time is still before s_StaticRidiculeMessageTime. Both guide
	/// labels then show the same red message.
	/// </summary>
	public bool CheckStaticRidiculeMessageTime()
	{
		if (CLHSTime.GetCurrentDateTime() < CGNSaveData.s_StaticRidiculeMessageTime)
		{
			m_CustomNicknameGuideLabel.m_Component.color = Color.red;
			m_CustomNicknameGuideLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("cannot_change_ridicule");
			m_RidiculeGuideLabel.m_Component.color = Color.red;
			m_RidiculeGuideLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("cannot_change_ridicule");
			return true;
		}
		return false;
	}

	public void SetCustomNicknameSuccess()
	{
		m_CustomNicknameGuideLabel.m_Component.color = Color.green;
		m_CustomNicknameGuideLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("setcustomnnsuccess");
	}

	public void SetCustomNicknameFailed()
	{
		m_CustomNicknameGuideLabel.m_Component.color = Color.red;
		m_CustomNicknameGuideLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("setcustomnnfail");
		// On failure the input is reset to the saved nickname, so the rejected text does not stay
		// on screen.
		m_CustomNicknameInput.m_Component.value = m_CurrentSaveData.m_NickName;
	}

	public void SetRidiculeSuccess()
	{
		m_RidiculeGuideLabel.m_Component.color = Color.green;
		m_RidiculeGuideLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("setridiculesuccess");
	}

	public void SetRidiculeFailed()
	{
		m_RidiculeGuideLabel.m_Component.color = Color.red;
		m_RidiculeGuideLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("setridiculefail");
		// On failure the input is reset to the saved ridicule message.
		m_RidiculeInput.m_Component.value = m_CurrentSaveData.m_CustomRidiculeMessage;		
	}

	public void UpdateMyProfileFailed()
	{
	}
		
	public void MaleActivated()
	{
		// The sex is set on both the working save data and the team before the character is
		// rebuilt.
		m_CurrentSaveData.m_Sex = CGNSaveData.ESex.SEX_MALE;		
		m_MyTeam.m_Sex = m_CurrentSaveData.m_Sex;
		InitCharacter();
	}

	public void FemaleActivated()
	{
		m_CurrentSaveData.m_Sex = CGNSaveData.ESex.SEX_FEMALE;
		m_MyTeam.m_Sex = m_CurrentSaveData.m_Sex;
		InitCharacter();
	}

	public void BackNumber10Clicked(int offset)
	{
		// The back number is edited as a tens digit and a ones digit, split by
		// 10. Only the tens digit changes here and the ones digit is kept.
		// Below 0 it wraps to 9.
		int newnumber = m_CurrentSaveData.m_BackNumber / 10;
		newnumber += offset;
		if (newnumber < 0)
		{
			newnumber = 9;
		}
		if (newnumber >= 10)
		{
			newnumber = 0;
		}
		// For example, 47 with offset +1 gives 57, and 97 with +1 wraps the tens digit to 0,
		// giving 7. 100 with -1 gives tens 9, so 90.
		m_CurrentSaveData.m_BackNumber = newnumber * 10 + m_CurrentSaveData.m_BackNumber % 10;
		UpdateBackNumber();
	}

	public void BackNumber1Clicked(int offset)
	{
		// Only the ones digit changes, wrapping 9 to 0 and below 0 to 9. For example, 49 with +1
		// gives 40. 100 with +1 gives 101, which UpdateBackNumber clamps back to 100.
		int newnumber = m_CurrentSaveData.m_BackNumber % 10;
		newnumber += offset;
		if (newnumber < 0)
		{
			newnumber = 9;
		}
		if (newnumber >= 10)
		{
			newnumber = 0;
		}
		m_CurrentSaveData.m_BackNumber = m_CurrentSaveData.m_BackNumber / 10 * 10 + newnumber;
		UpdateBackNumber();
	}

	public void InitSettingConfirmClicked()
	{		
		CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		// A visible sex panel means first-time setup. An unset sex becomes male, and both sex and
		// number are sent.
		if (m_SexPanel.m_GameObject.activeInHierarchy)
		{
			if (m_CurrentSaveData.m_Sex == CGNSaveData.ESex.SEX_NONE)
			{
				m_CurrentSaveData.m_Sex = CGNSaveData.ESex.SEX_MALE;
			}
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
				CLHSFrameworkBase.FrameworkCoroutine(teammanager.ApplyInitSetting(m_CurrentSaveData.m_Sex, m_CurrentSaveData.m_BackNumber)));
		}
		else
		{
			// When only the back number is being changed and it equals the game's saved value,
			// this acts as Cancel and sends no request.
			if (m_CurrentSaveData.m_BackNumber == CGNGame.s_Singleton.m_Value.m_SaveData.m_BackNumber)
			{
				InitSettingCancelClicked();
			}
			else
			{			
				CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
					CLHSFrameworkBase.FrameworkCoroutine(teammanager.ChangeBackNumber(m_CurrentSaveData.m_BackNumber)));
			}
		}
	}

	public void InitSettingCancelClicked()
	{		
		// The working back number is restored from the game's save data, then the labels and model
		// are refreshed before the panel hides.
		m_CurrentSaveData.m_BackNumber = CGNGame.s_Singleton.m_Value.m_SaveData.m_BackNumber;
		UpdateBackNumber();
		m_InitSettingPanel.SetActive(false);
		PopupClosed();
	}

	private void CheckBadNames()
	{
		// Loads the list once into a static array shared by all instances. It splits only on
		// "\r\n", drops empty entries and trims each word, so lines separated by "\n" alone stay
		// joined.
		if (CGNTeam.s_aBadNicknames == null)
		{
			TextAsset badnickasset = CLHSUtilFuncs.LoadResource<TextAsset>("ETC/badnick");
			CGNTeam.s_aBadNicknames = badnickasset.text.Split(new string[]{"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < CGNTeam.s_aBadNicknames.Length; i++)
			{
				CGNTeam.s_aBadNicknames[i] = CGNTeam.s_aBadNicknames[i].Trim();
			}
		}
	}

	private void CheckBadRidicule()
	{
		// Same one-time load, split and trim as the nickname list, for ridicule words.
		if (CGNTeam.s_BadRidicules == null)
		{
			TextAsset badriasest = CLHSUtilFuncs.LoadResource<TextAsset>("ETC/badridicule");
			CGNTeam.s_BadRidicules = badriasest.text.Split(new string[]{"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < CGNTeam.s_BadRidicules.Length; i++)
			{
				CGNTeam.s_BadRidicules[i] = CGNTeam.s_BadRidicules[i].Trim();
			}
		}
	}

	private void SetupPortraitSetting()
	{
		// Portrait code 0 shows the texture set from the social URL. Any other code shows the
		// matching sprite.
		CGNTeam.SetupPortraitSprite(m_BigPortrait.m_UISprite, m_CurrentSaveData.m_PortraitCode, m_CurrentSaveData.m_PortraitURL);
		m_BigPortrait.SetURL(m_SocialPortraitURL);
		if (m_CurrentSaveData.m_PortraitCode == 0)
		{
			m_BigPortrait.ShowTexture();
		}
		else
		{
			m_BigPortrait.ShowSprite();
		}
    }

	public void PortraitButtonClicked(UIButton selectedbutton)
	{
        // The clicked button's index i becomes code i + 1. If no button matches, the code stays as
        // it was.
        for (int i = 0; i < m_aPortraitButtons.Length; i++)
        {
            UIButton button = m_aPortraitButtons[i];
            if (button == selectedbutton)
            {
				m_CurrentSaveData.m_PortraitCode = i + 1;
            }
        }
        SetupPortraitSetting();
    }

    public void PortraitDetailButtonClicked()
    {
		// Code 0 selects the URL-based texture portrait instead of a preset sprite.
		m_CurrentSaveData.m_PortraitCode = 0;
        SetupPortraitSetting();
    }
}
