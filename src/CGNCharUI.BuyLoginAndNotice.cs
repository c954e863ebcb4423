/*
 * Drives the character UI's store purchases, login and policy screens, account-unregister prompts,
 * notice browsing and mail badges. A purchase is sent as a team-manager coroutine.
 * ProcessBuyResult takes the server reply and either applies the new balances and item to the save
 * data or shows a modal error box. The login panel and the notice and mail panels are built from
 * prefabs by the Init methods and start hidden; the Dispose methods clear the cached references
 * and destroy those roots. Notices are sorted newest-first when retrieved. Showing a notice
 * records its id in the static CNotice.s_ReadNotices set, which also drives the unread badge
 * count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;
using AssetBundles;
using KakaoResponseHandler;
using TALDELOR;
using PT;
using JsonFx.Json;

using gObjList = System.Collections.Generic.List<UnityEngine.GameObject>;

public partial class CGNCharUI : IDisposable
{
    /// <summary>
    /// Applies a server-confirmed purchase. An unknown item id returns at once, so the balances
    /// sent with it are not applied either.
    /// </summary>
    void BuyConfirmed(short itemid, int num, CGNShopBuyable.EDuration duration, int emblem, int gold)
    {
        CGNShopItemManager sim = CGNShopItemManager.s_Singleton.m_Value;
        CGNShopItem shopItem = sim.GetShopItem(itemid);

        if (shopItem == null)
        {
            return;
        }

        CGNSaveData baseSaveData = CGNGame.s_Singleton.m_Value.m_SaveData;

        // The chained assignment gives the working copy and the game save data the same
        // server-reported emblem and gold balances.
        m_CurrentSaveData.m_Emblem = baseSaveData.m_Emblem = emblem;
        m_CurrentSaveData.m_Gold = baseSaveData.m_Gold = gold;

        // first, add to MyItems
        if (shopItem.m_ID < CGNShopItem.c_OneTimeItemBase)
        {
            // Ids below c_OneTimeItemBase are owned items stored as one encoded entry with a
            // duration in days. Each purchase appends a new entry; this code does no duplicate
            // check.
            short durDays = CGNShopBuyable.GetDurationDays(duration);

            baseSaveData.m_MyItems.Add(CGNSaveData.EncodeMyItem(shopItem.m_ID, durDays));
            MySaveDataChanged(CGNTeamManagerBase.EMode.MODE_BUYITEM);
        }
        else // OneTimeItem
        {
            // A one-time item's slot is its id minus the base, so with base B, item B+2 adds num
            // to slot 2. The count is added to what is already held, not replaced.
            baseSaveData.m_aOneTimeItems[shopItem.m_ID - CGNShopItem.c_OneTimeItemBase] += num;

            // The working copy re-copies its item data from the game save, so UpdateUIs and the
            // potion counts see the new total.
            m_CurrentSaveData.CopyMyItemsFrom(CGNGame.s_Singleton.m_Value.m_SaveData);
            UpdateUIs();
            UpdatePotionItemNumbers();
        }
    }

    /// <summary>
    /// RET_OK applies the purchase and returns without a dialog. Each listed failure code picks a
    /// message key for a modal, confirm-only box drawn at z -100 in front of the UI.
    /// </summary>
    public void ProcessBuyResult(CGNPacket.EReturnCode errcode, short itemid, int num, CGNShopBuyable.EDuration duration, int emblem, int gold)
    {
        string errMsg = null;

        switch (errcode)
        {
            case CGNPacket.EReturnCode.RET_OK:
                BuyConfirmed(itemid, num, duration, emblem, gold);
            return;
            case CGNPacket.EReturnCode.RET_INVALID_ITEM:
            errMsg = "invalid_item";
            break;
            case CGNPacket.EReturnCode.RET_ITEM_ALREADY_HAVE:
            errMsg = "item_already_have";
            break;
            case CGNPacket.EReturnCode.RET_INVALID_DURATIONTYPE:
            errMsg = "invalid_duration_type";
            break;
            case CGNPacket.EReturnCode.RET_LACK_OF_EMBLEM:
            errMsg = "lack_of_emblem";
            break;
            case CGNPacket.EReturnCode.RET_LACK_OF_MONEY:
            errMsg = "lack_of_money";
            break;
            case CGNPacket.EReturnCode.RET_BUYITEM_FAILED:
            errMsg = "buy_failed";
            break;
        }

        CLHSNGUIMessageBox.StrParam sparam = new CLHSNGUIMessageBox.StrParam();
        sparam.Init();

        sparam.m_UICamera = m_UICamera.GetComponent<UICamera>();
        sparam.m_Height = 200f;
        sparam.m_ConfirmButton = true;
        sparam.m_Z = -100f;
        sparam.m_Modal = true;

        CLHSNGUIMessageBox.ShowMessage(errMsg, sparam);
    }

    /// <summary>
    /// Acts only in the store window. The list for the current part type sits at index part type
    /// minus one. A click that no item row contains is ignored.
    /// </summary>
    public void BuyClicked(object obj)
    {
        if (m_WindowType != EWindowType.WINDOW_STORE)
        {
            return;
        }

        CShopItemListUI pSIUI = m_aShopItemListUIs[(int)m_PartType - 1];
        CItemListUIBase.CItemOneUI pOneUI = pSIUI.GetContainsItemUI((UnityEngine.Object)obj);

        if (pOneUI == null)
        {
            return;
        }

        // Selects the clicked row before sending, and the request always uses the infinite
        // duration.
        pSIUI.UIClicked(pOneUI.m_IndexInList, false);
        // 2016.01.27 duration is always 'Infinite' in this version
        SendBuyPacket(pOneUI.m_Item, CGNShopBuyable.EDuration.DUR_INFINITE);
    }

    /// <summary>
    /// Starts the team manager's BuyItem coroutine for one unit on the framework's master
    /// behaviour. The reply is handled outside this method.
    /// </summary>
    void SendBuyPacket(CGNShopItem item, CGNShopBuyable.EDuration duration)
    {
        CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
        CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(teammanager.BuyItem((short)item.m_ID, 1, duration)));
    }

	/// <summary>
	/// Each duration button first closes the option panel and then sends for m_CurrentBuyingItem,
	/// which must already be set.
	/// </summary>
	public void Buy7DClicked()
	{
		BuyItemOptionCancelClicked();
		SendBuyPacket(m_CurrentBuyingItem, CGNShopBuyable.EDuration.DUR_7DAYS);
	}
	public void Buy30DClicked()
	{
		BuyItemOptionCancelClicked();
		SendBuyPacket(m_CurrentBuyingItem, CGNShopBuyable.EDuration.DUR_1MONTH);
	}
	public void BuyInfClicked()
	{
		BuyItemOptionCancelClicked();
		SendBuyPacket(m_CurrentBuyingItem, CGNShopBuyable.EDuration.DUR_INFINITE);
	}

	
    /// <summary>
    /// Throws away unsaved part edits by copying part data back from the game save. It then
    /// rebuilds list state, the part display and equipped parts, in that order.
    /// </summary>
    public void RevertClicked()
    {
        m_CurrentSaveData.CopyPartsDataFrom(CGNGame.s_Singleton.m_Value.m_SaveData);
        InitFromItemListSaveData();
        PartChanged();
        EquipCurrentParts();
    }

    public void BuyItemOptionCancelClicked()
    {
        m_BuyItemOptionPanel.SetActive(false);
        PopupClosed();
    }

    #region Login
    /// <summary>
    /// Instantiates the login prefab under "UI Root" without moving it and binds its anchors and
    /// text to the UI camera and current font. It localizes strings and raises particle render
    /// queues by 1000.
    /// </summary>
    void InitLoginUI()
    {
        GameObject uiRoot = GameObject.Find("UI Root");
        GameObject loginPanelPrefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/LoginPanel");
        
        m_LoginPanel = (GameObject)UnityEngine.Object.Instantiate(loginPanelPrefab);
        CLHSUtilFuncs.AttachToParentWithoutTransformChange(uiRoot, m_LoginPanel);

        CLHSNGUIFuncs.SetUICameraToAllAnchors(m_LoginPanel, m_UICamera.GetComponent<UICamera>());
        CLHSNGUIFuncs.AddOrChangeALLGUIText(m_LoginPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
        CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_LoginPanel);
        CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_LoginPanel, 1000);

        m_WebPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_LoginPanel, "WebPanel");
        m_WebLoadingLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_LoginPanel, "WebLoadingLabel");

        m_LoginSelectionPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_LoginPanel, "SelectionPanel");

        m_LoginTouchPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_LoginPanel, "TouchPanel");
        // Touch-panel taps route to LoginTouchClicked, which needs a UIEventListener on the
        // prefab's TouchPanel.
        m_LoginTouchPanel.m_GameObject.GetComponent<UIEventListener>().onClick = LoginTouchClicked;
        m_LoginTouchPanel.m_GameObject.SetActive(false);

        m_LoginMessageLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_LoginPanel, "MessageLabel");

		m_PolicyPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_LoginPanel, "PolicyPanel");
		m_PolicyPrivacyPanel = new CPrivacyUI(m_PolicyPanel.m_GameObject, "PrivacyPolicyPanel");

		m_PolicyTOAPanel = new CPrivacyUI(m_PolicyPanel.m_GameObject, "TOAPanel");
		m_PolicyConfirmButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_PolicyPanel.m_GameObject, "ConfirmButton");

        m_PolicyPrivacyPanel.m_EventListener.onClick = OnPrivacyPanelClick;
        m_PolicyTOAPanel.m_EventListener.onClick = OnTOAPanelClick;

        // The web and policy panels are hidden one by one, as well as the root, so re-activating
        // the root does not bring them back.
        m_WebPanel.m_GameObject.SetActive(false);
        m_PolicyPanel.m_GameObject.SetActive(false);
        m_LoginPanel.SetActive(false);
    }

    /// <summary>
    /// References are cleared before the root is destroyed, because every cached component lives
    /// under m_LoginPanel.
    /// </summary>
    void DisposeLoginUI()
    {
        m_WebPanel = m_LoginSelectionPanel = m_LoginTouchPanel = null;
        m_WebLoadingLabel = m_LoginMessageLabel = null;
		m_PolicyPanel = null;
		m_PolicyPrivacyPanel = m_PolicyTOAPanel = null;
        m_PolicyConfirmButton = null;

        CLHSUtilFuncs.DestroyGameObject(ref m_LoginPanel);
    }
    
    /// <summary>
    /// Fits a centred 16:9 rectangle into the screen minus a bottom strip of 55/400 of its height,
    /// then turns it into web-view insets.
    /// </summary>
    void _ShowWeb(string url)
    {
        CGNWebView cgnWV = CGNGame.s_Singleton.m_Value.m_NoticeWebView;

        // vw = (iS - 55) * 1.7777778, vh = iS - 55, 16:9 = 1:1.7777778
        float ASPECT_WH = ((float)16) / 9;
        float scrWidth = (float)Screen.width;
        // Screen.height * 55 / 400 is integer division. For 1080 it gives 148, so scrHeight is
        // 932.
        float scrHeight = Screen.height - Screen.height * 55 / 400;
        float x = 0f, y = 0f;
        float width = scrWidth, height = scrHeight;
        float aspect = width / height;

        // A 1920x1080 screen gives an aspect of about 2.06, wider than 1.778. So width becomes
        // about 1656.9 and x about 131.6, and y stays 0.
        if (ASPECT_WH < aspect)
        {
            width = height * ASPECT_WH;
            x = (scrWidth - width) / 2;
        }
        else
        {
            height = width / ASPECT_WH;
            y = (scrHeight - height) / 2;
        }

        // CheckWebView is called before m_WebView is read.
        cgnWV.CheckWebView();

        // UniWebViewEdgeInsets takes top, left, bottom, right. For the 1920x1080 case that is 0,
        // 131, 148, 131. The bottom inset includes the reserved strip.
        cgnWV.m_WebView.insets = new UniWebViewEdgeInsets((int)y, (int)x, (int)(Screen.height - y - height), (int)(Screen.width - x - width));
        cgnWV.m_WebView.HideToolBar(true);
		cgnWV.OpenURL(url, true);

        m_WebPanel.m_GameObject.SetActive(true);
    }

    void ShowWebNotice()
    {
    }

    public void CloseWebNotice()
    {
        CGNGame.s_Singleton.m_Value.m_NoticeWebView.Close();
        m_WebPanel.m_GameObject.SetActive(false);
    }

    /// <summary>
    /// Success and failure of the unregister request both go back to login, and the failure details
    /// are not used.
    /// </summary>
    void OnUnregisterAndQuitSuccess()
    {
        m_Owner.ReturnToLogin();
    }

    void OnUnregisterAndQuitFailed(string status, string msg)
    {
        m_Owner.ReturnToLogin();
    }

    /// <summary>
    /// Removes any open box and then asks whether to cancel the pending unregister (yes) or leave
    /// the game (no). The button captions are looked up here, and the message key is converted by
    /// the box.
    /// </summary>
    public void AlreadyUnregistered()
    {
        DestroyCharUIMessageBox();

		TALDELOR.CLHSNGUIMessageBox.StrParam param = new TALDELOR.CLHSNGUIMessageBox.StrParam();
		param.Init();

		param.m_UICamera = m_UICamera.GetComponent<UICamera>();
		param.m_Z = -100f;
		param.m_Width = 350f;
		param.m_Height = 200f;
		param.m_Color = Color.white;
		param.m_Modal = true;

        param.m_YesButton = true;
        param.m_NoButton = true;

        param.m_YesButtonText = TALDELOR.CLHSOutStringManager.s_Singleton.GetOutString("unregistercancel");
        param.m_NoButtonText = TALDELOR.CLHSOutStringManager.s_Singleton.GetOutString("gameout");

        param.m_ConvertToOutString = true;

        // The box is kept so DestroyCharUIMessageBox can remove it. The result callback clears it.
        m_CharUIMessageBox = TALDELOR.CLHSNGUIMessageBox.ShowMessage("qurey_unregistercancel", param, RollbackUnregisterResult);
	}

    /// <summary>
    /// Yes starts the rollback coroutine. Any other result requests the unregister, with both
    /// outcomes returning to login. If m_Kakao is null, nothing further happens.
    /// </summary>
    void RollbackUnregisterResult(TALDELOR.CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;

		if (result == TALDELOR.CLHSUIDialog.EModalResult.MR_YES)
		{
			CGNTeamManagerBase tm = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tm.RollbackUnregister()));
		}
		else
		{
            if (m_Kakao != null)
			    m_Kakao.RequestUnregister(OnUnregisterAndQuitSuccess, OnUnregisterAndQuitFailed);
		}
	}

    /// <summary>
    /// A failed rollback is shown in red with only a confirm button.
    /// </summary>
    public void RollbackUnregisterFailed()
    {
        DestroyCharUIMessageBox();

		TALDELOR.CLHSNGUIMessageBox.StrParam param = new TALDELOR.CLHSNGUIMessageBox.StrParam();
		param.Init();

		param.m_UICamera = m_UICamera.GetComponent<UICamera>();
		param.m_Z = -100f;
		param.m_Width = 350f;
		param.m_Height = 200f;
		param.m_Color = Color.red;
		param.m_Modal = true;

        param.m_ConfirmButton = true;
        param.m_ConvertToOutString = true;

        m_CharUIMessageBox = TALDELOR.CLHSNGUIMessageBox.ShowMessage("unregistercancelfailed", param, RollbackUnregisterFailedResult);
	}

    /// <summary>
    /// Confirming the failure box ends the connection attempt through ConnectionCanceled.
    /// </summary>
    void RollbackUnregisterFailedResult(TALDELOR.CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;

        ConnectionCanceled();
    }

    /// <summary>
    /// Playing without a social login clears the nickname and portrait URL and turns billing off
    /// globally.
    /// </summary>
    public void NoLoginClicked()
    {
        ShowWebNotice();

        m_SocialNickname = m_SocialPortraitURL = string.Empty;
        CLHSBillingBase.s_Enabled = false;
    }

    /// <summary>
    /// A tap is ignored while a web view exists, for example while a policy page is open. Otherwise
    /// it hides the login panel, plays the tap sound and shows the character UI.
    /// </summary>
    public void LoginTouchClicked(GameObject gobj)
    {
        CGNWebView cgnWV = CGNGame.s_Singleton.m_Value.m_NoticeWebView;

        if (cgnWV.m_WebView != null)
        {
            return;
        }
        
        m_LoginPanel.SetActive(false);

		CLHSSoundObject soundObject = null;
        CLHSSoundObject.PlaySound(ref soundObject, m_Owner.m_SoundManager, "sound/game/button/maket_buy", CGNSaveData.s_EffectVolume, false, false, 0f, 0f);


        Show();
    }

	/// <summary>
	/// Each time the policy panel opens, both checkboxes start unchecked and confirm is disabled,
	/// so the user must tick both again.
	/// </summary>
	public void ShowPolicyPanel()
	{
		m_PolicyPanel.m_GameObject.SetActive(true);
        m_LoginSelectionPanel.m_GameObject.SetActive(false);
        m_LoginTouchPanel.m_GameObject.SetActive(false);

        m_PolicyPrivacyPanel.m_Checkbox.m_Component.value = false;
        m_PolicyTOAPanel.m_Checkbox.m_Component.value = false;

		m_PolicyConfirmButton.m_Component.isEnabled = false;

	}

    public void PrivacyOrTOAActivated()
    {
        // Confirm is enabled only while both the privacy and terms checkboxes are ticked.
        m_PolicyConfirmButton.m_Component.isEnabled = m_PolicyPrivacyPanel.m_Checkbox.m_Component.value && m_PolicyTOAPanel.m_Checkbox.m_Component.value;
    }

    public void PolicyConfirmClicked()
    {
        // The static flag records acceptance. The panel then switches to the login selection
        // panel, and button colours are refreshed at once to match the new visibility.
        CGNSaveData.s_PolicyConfirmed = true;

        m_PolicyPanel.m_GameObject.SetActive(false);
        m_LoginSelectionPanel.m_GameObject.SetActive(true);
        m_LoginTouchPanel.m_GameObject.SetActive(false);

        CLHSNGUIFuncs.UpdateAllButtonColorsImmediately(m_LoginPanel);
    }

    /// <summary>
    /// Plays the menu sound and opens the privacy terms page in the sized web view.
    /// </summary>
    void OnPrivacyPanelClick(GameObject obj)
    {
		CLHSSoundObject soundObject = null;
		CLHSSoundObject.PlaySound(ref soundObject, m_Owner.m_SoundManager, "sound/game/button/maket_menu", CGNSaveData.s_EffectVolume, false, false, 0f, 0f);

        _ShowWeb("http://203.0.113.10/clause_user.html");
    }

    /// <summary>
    /// Same as the privacy handler, but opens the terms-of-service page.
    /// </summary>
    void OnTOAPanelClick(GameObject obj)
    {
		CLHSSoundObject soundObject = null;
		CLHSSoundObject.PlaySound(ref soundObject, m_Owner.m_SoundManager, "sound/game/button/maket_menu", CGNSaveData.s_EffectVolume, false, false, 0f, 0f);

        _ShowWeb("http://203.0.113.10/clause.html");
    }

    public void WebCloseClicked()
    {
        CloseWebNotice();
    }

    #endregion
    // Notice
    #region Notice
    void InitNoticeUI()
    {
        // The notice and mail panels are parented under m_CharPanel. Their badge objects are
        // looked up in m_CharPanel itself, not in the new panels.
        GameObject noticePanelPrefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/NoticePanel");

        m_NoticePanel = (GameObject)UnityEngine.Object.Instantiate(noticePanelPrefab);
        CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_NoticePanel);
        
        CLHSNGUIFuncs.AddOrChangeALLGUIText(m_NoticePanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
        CGNCommon.ChangeLangAtlas(m_NoticePanel);
        CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_NoticePanel);
        CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_NoticePanel, 1000);

        m_NoticeButtonEffect = CLHSUtilFuncs.FindTransformRecursively(m_CharPanel.transform, "Effect_notice").gameObject;
        m_NumNoticeBG = CLHSUIComponent<UISprite>.CreateUIComponent(m_CharPanel, "NumNoticeBG");
        m_NumNoticeLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_CharPanel, "NumNoticeLabel");

        m_NoticeLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_NoticePanel, "NoticeLabel");
        m_NoticePreviousButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_NoticePanel, "PreviousButton");
        m_NoticeNextButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_NoticePanel, "NextButton");
        m_NoticeMessagePanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_NoticePanel, "MessagePanel");

        UIEventListener uiel = m_NoticeMessagePanel.m_GameObject.GetComponent<UIEventListener>();

        // Tapping the message area advances to the next notice, as the Next button does.
        uiel.onClick = NoticeNextClicked;

        // When no notices are loaded yet, SetupNoticeUI blanks the panel and sets the index to -1.
        SetupNoticeUI();

        m_NoticePanel.SetActive(false);


        // mail
        m_MailNumLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_CharPanel, "NumMailLabel");
        m_MailNumBG = CLHSUIComponent<UISprite>.CreateUIComponent(m_CharPanel, "NumMailBG");
        m_MailButtonEffectBG = CLHSUtilFuncs.FindTransformRecursively(m_CharPanel.transform, "Effect_mail").gameObject;

        GameObject mailPanelPrefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/SocialMessagePanel");

        m_MailPanel = (GameObject)UnityEngine.Object.Instantiate(mailPanelPrefab);
        CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_MailPanel);

        CLHSNGUIFuncs.AddOrChangeALLGUIText(m_MailPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
        CGNCommon.ChangeLangAtlas(m_MailPanel);
        CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_MailPanel, 1000);

        m_MailLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_MailPanel, "MessageLabel");
        m_MailNicknameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_MailPanel, "NicknameLabel");
        m_MailDateLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_MailPanel, "DateInfoLabel");

        m_MailPreviousButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_MailPanel, "PreviousButton");
        m_MailNextButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_MailPanel, "NextButton");
        m_MailMessagePanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_MailPanel, "MessagePanel");

        uiel = m_MailMessagePanel.m_GameObject.GetComponent<UIEventListener>();
        // Tapping the mail message area runs MailConfirmClicked.
        uiel.onClick = MailConfirmClicked;

        m_MailImage1 = CLHSUIComponent<UITexture>.CreateUIComponent(m_MailPanel, "Image1");
        m_MailImage2 = CLHSUIComponent<UITexture>.CreateUIComponent(m_MailPanel, "Image2");

        m_MailSprite1 = CLHSUIComponent<UISprite>.CreateUIComponent(m_MailPanel, "Sprite1");
        m_MailSprite2 = CLHSUIComponent<UISprite>.CreateUIComponent(m_MailPanel, "Sprite2");


        // SetupMailUI either blanks the panel or shows the first mail. Strings are localized after
        // that.
        SetupMailUI();

        CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_MailPanel);

        m_MailPanel.SetActive(false);
    }

    /// <summary>
    /// References are cleared and then both panel roots are destroyed. The badge objects belong to
    /// m_CharPanel and are not destroyed here.
    /// </summary>
    void DisposeNoticeUI()
    {
        m_NoticeNextButton = m_NoticePreviousButton = null;
        m_NoticeLabel = null;

        m_NoticeMessagePanel = null;

        m_MailNumLabel = null;
        m_MailNumBG = null;
        m_MailButtonEffectBG = null;

        m_MailLabel = m_MailNicknameLabel = null;
        m_MailDateLabel = null;

        m_MailNextButton = m_MailPreviousButton = null;
        m_MailMessagePanel = null;

        m_NoticeButtonEffect = null;
        m_NumNoticeBG = null;
        m_NumNoticeLabel = null;

        m_MailImage1 = m_MailImage2 = null;
        m_MailSprite1 = m_MailSprite2 = null;

        CLHSUtilFuncs.DestroyGameObject(ref m_NoticePanel);
        CLHSUtilFuncs.DestroyGameObject(ref m_MailPanel);
    }

    /// <summary>
    /// Counts notices whose id is not in the shared static read set. For example, ids 7, 5 and 3
    /// with 5 read gives 2.
    /// </summary>
    int GetNumNewNotices()
    {
        int num = 0;

        for (int i = 0; i < m_Notices.Count; ++i)
        {
            if (!CNotice.s_ReadNotices.Contains(m_Notices[i].m_NoticeID))
            {
                ++num;
            }
        }

        return num;
    }

    /// <summary>
    /// The badge effect, background and count label appear only when at least one notice is unread.
    /// </summary>
    void UpdateNoticeUI()
    {
        int unread = GetNumNewNotices();

        if (unread > 0)
        {
            m_NoticeButtonEffect.SetActive(true);
            m_NumNoticeBG.m_GameObject.SetActive(true);
            m_NumNoticeLabel.m_GameObject.SetActive(true);
            m_NumNoticeLabel.m_Component.text = unread.ToString();
        }
        else
        {
            m_NoticeButtonEffect.SetActive(false);
            m_NumNoticeBG.m_GameObject.SetActive(false);
            m_NumNoticeLabel.m_GameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens at the first unread notice in list order, which is newest first after sorting. If
    /// every notice is read, or the list is empty, it opens at index 0, and an empty list makes
    /// ShowNotice do nothing.
    /// </summary>
    void ShowNoticeUI()
    {
        HideUIsForPopup();

        m_NoticePanel.SetActive(true);

        int indexToShowFirst = 0;

        for (int i = 0; i < m_Notices.Count; ++i)
        {
            if (!CNotice.s_ReadNotices.Contains(m_Notices[i].m_NoticeID))
            {
                indexToShowFirst = i;
                break;
            }
        }

        ShowNotice(indexToShowFirst);
    }

    /// <summary>
    /// For an empty list it blanks the label, disables both buttons and sets the index to -1 so the
    /// navigation handlers stop.
    /// </summary>
    void SetupNoticeUI()
    {
        if (m_Notices.Count == 0)
        {
			m_NoticeLabel.m_Component.text = string.Empty;
			m_NoticePreviousButton.m_Component.isEnabled = false;
			m_NoticeNextButton.m_Component.isEnabled = false;
			m_CurrentNoticeIndex = -1;

			return;
        }

	}

    /// <summary>
    /// An out-of-range index is ignored. With 3 notices, index 2 enables Previous and disables
    /// Next. Displaying a notice marks it read in the static set.
    /// </summary>
    void ShowNotice(int index)
	{
        if (index < 0 || index >= m_Notices.Count)
        {
            return;
        }

        m_NoticeLabel.m_Component.text = m_Notices[index].m_NoticeMessage;

        m_NoticePreviousButton.m_Component.isEnabled = (index > 0);
        m_NoticeNextButton.m_Component.isEnabled = (index < (m_Notices.Count - 1));

        m_CurrentNoticeIndex = index;

        int noticeId = m_Notices[m_CurrentNoticeIndex].m_NoticeID;

        if (!CNotice.s_ReadNotices.Contains(noticeId))
        {
            CNotice.s_ReadNotices.Add(noticeId);
        }

	}

    /// <summary>
    /// Sorts by descending id (n2 minus n1), so ids 3, 7, 5 become 7, 5, 3. It then marks the
    /// notices available and resets the current index.
    /// </summary>
    public void NoticesIsRetrieved()
    {
        m_Notices.Sort((CNotice n1, CNotice n2) => n2.m_NoticeID - n1.m_NoticeID);

        m_NoticeRetrieved = true;
        m_CurrentNoticeIndex = -1;
    }

    /// <summary>
    /// Before retrieval has finished, the click is ignored.
    /// </summary>
    public void NoticeClicked()
	{
        if (m_NoticeRetrieved)
        {
            ShowNoticeUI();
        }
	}

	public void NoticeUICloseClicked()
	{
		m_NoticePanel.SetActive(false);
        PopupClosed();
	}

	public void NoticePreviousClicked(GameObject gobj)
	{
		// Does nothing at the first notice or when the index is -1.
		if (m_CurrentNoticeIndex <= 0) { return; }

		ShowNotice(m_CurrentNoticeIndex - 1);
	}

	public void NoticeNextClicked(GameObject gobj)
	{
        // Taps are ignored while any modal window is open, including taps on the message area.
        if (CLHSNGUIModalWindowBase.s_CurrentModalWindow != null)
        {
            return;
        }

		// Does nothing at the last notice. With no notices the index is -1 and the count minus one
		// is also -1, so it returns.
		if (m_CurrentNoticeIndex >= (m_Notices.Count - 1)) { return; }

		// touched a message panel for changing ui
		if (gobj == m_NoticeMessagePanel.m_GameObject)
		{ 
			CLHSSoundObject soundObject = null;
			CLHSSoundObject.PlaySound(ref soundObject, m_Owner.m_SoundManager, "sound/game/button/maket_buy", CGNSaveData.s_EffectVolume, false, false, 0f, 0f);
		}
		
		ShowNotice(m_CurrentNoticeIndex + 1);
    }

    #endregion

    #region Mail

    /// <summary>
    /// The mail badge shows the total number of mails in CLHSMail.s_Mails, read or not. It is
    /// hidden when there are none.
    /// </summary>
    void CheckNumMailState()
    {
        if (CLHSMail.s_Mails.Count == 0)
        {
            m_MailNumLabel.m_GameObject.SetActive(false);
            m_MailNumBG.m_GameObject.SetActive(false);
            m_MailButtonEffectBG.SetActive(false);
        }
        else
        {
            m_MailNumLabel.m_GameObject.SetActive(true);
            m_MailNumLabel.m_Component.text = CLHSMail.s_Mails.Count.ToString();
            m_MailNumBG.m_GameObject.SetActive(true);
            m_MailButtonEffectBG.SetActive(true);
        }
    }

    /// <summary>
    /// With no mail it clears the text, hides the images and sprites, disables navigation and sets
    /// the index to -1. Otherwise it shows the first mail.
    /// </summary>
    void SetupMailUI()
    {
        if (CLHSMail.s_Mails.Count == 0)
        {
			m_MailNicknameLabel.m_Component.text = string.Empty;
			m_MailDateLabel.m_Component.text = string.Empty;
			m_MailLabel.m_Component.text = string.Empty;
			m_MailPreviousButton.m_Component.isEnabled = false;
			m_MailNextButton.m_Component.isEnabled = false;

			m_MailImage1.m_Component.mainTexture = null;
			m_MailImage2.m_Component.mainTexture = null;
			m_MailImage1.m_GameObject.SetActive(false);
			m_MailImage2.m_GameObject.SetActive(false);

			m_MailSprite1.m_GameObject.SetActive(false);
			m_MailSprite2.m_GameObject.SetActive(false);

			m_CurrentMailIndex = -1;

			return;
        }

        ShowMail(0);
    }
    

    #endregion
}
