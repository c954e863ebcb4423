/*
 * Keeps the character screen's working copy of the save data, m_CurrentSaveData, in step with the
 * game-wide save data after each server operation. It also switches between the equip, upgrade,
 * store, special and skill tabs, closes popups, warns before leaving if a better item is owned,
 * cycles part texture variations, and builds and tears down the achievements panel.
 * MySaveDataChanged is the entry point: it receives the mode of the finished operation, copies
 * only the fields that operation touches, and refreshes the matching UI. The tab handlers,
 * HideUIsForPopup and PopupClosed all depend on IsPopupShown. InitAchievementsList must run before
 * any achievement method here uses its objects, and DisposeAchievementsUI releases them.
 */
using System;
using UnityEngine;
using TALDELOR;

public partial class CGNCharUI : IDisposable {
    /// <summary>
    /// m_CurrentSaveData can hold local edits that are not in the shared save data, such as
    /// previewed parts and texture variations. For that reason most modes copy only the fields
    /// their operation can change, and only the default case copies everything.
    /// </summary>
    public void MySaveDataChanged(CGNTeamManagerBase.EMode mode) {
        CGNSaveData    cgnsaveData = CGNGame.s_Singleton.m_Value.m_SaveData;
        // These three refreshes run for every mode, before the mode-specific copy below.
        UpdateUIs();
        CGNRankingManager.s_Singleton.m_Value.m_FriendsRankingList.UpdateMyPlayer();
        m_FriendListUI.UpdateMyPlayer();

        switch(mode) {
        case CGNTeamManagerBase.EMode.MODE_BUYITEM:
            // Only the item list is copied. InitFromItemListSaveData rebuilds from that list, and
            // each shop list then refreshes its item info from the rebuilt data.
            m_CurrentSaveData.CopyMyItemsFrom(cgnsaveData);
            InitFromItemListSaveData();
            for (int i=0; i<m_aShopItemListUIs.Length; i++) {
                m_aShopItemListUIs[i].UpdateItemInfo();
            }
            break;
        case CGNTeamManagerBase.EMode.MODE_APPLYUPGRADE:
        case CGNTeamManagerBase.EMode.MODE_RESETUPGRADE:
            m_CurrentSaveData.CopyUpgradeDataFrom(cgnsaveData);
            // After an upgrade change, any of the first five slots holding an item that
            // IsEquipable rejects reverts to item 1. Its variation becomes 0, except slot 1, which
            // gets variation 1; this matches the default set for SEX_NONE further down. For
            // example, if slot 3 fails the check it becomes index 1, variation 0.
            for (int i=0; i<5; i++) {
                if (!IsEquipable(m_CurrentSaveData.m_aPartItemIndices[i])) {
                    m_CurrentSaveData.m_aPartItemIndices[i]    = 1;
                    m_CurrentSaveData.m_aPartItemVariations[i] = (i == 1) ? 1 : 0;
                }
            }
            // The parts are re-equipped and PartChanged runs only after the reverts, so the
            // character and the part list show the adjusted slots.
            EquipCurrentParts();
            PartChanged();
            for (int i=0; i<m_aShopItemListUIs.Length; i++) {
                m_aShopItemListUIs[i].UpdateItemInfo();
            }
            SetupUpgradeDetailLabel();
            break;
        case CGNTeamManagerBase.EMode.MODE_INITSETTING:
            m_CurrentSaveData.m_Sex         = cgnsaveData.m_Sex;
            m_CurrentSaveData.m_BackNumber  = cgnsaveData.m_BackNumber;
            SexIsChanged();
            // The init-setting panel is closed by queuing InitSettingCancelClicked on the owner's
            // queue rather than by calling it inside this callback.
            m_Owner.m_Queue.Add(InitSettingCancelClicked);
            break;
        case CGNTeamManagerBase.EMode.MODE_CHANGEBACKNUMBER:
            // A back-number change touches only gold and the back number, so nothing else is
            // copied and no visuals are rebuilt.
            m_CurrentSaveData.m_Gold         = cgnsaveData.m_Gold;
            m_CurrentSaveData.m_BackNumber   = cgnsaveData.m_BackNumber;
            m_Owner.m_Queue.Add(InitSettingCancelClicked);
            break;
        case CGNTeamManagerBase.EMode.MODE_UPDATEMYPROFILE:
            m_CurrentSaveData.m_Emblem       = cgnsaveData.m_Emblem;
            m_CurrentSaveData.m_Gold         = cgnsaveData.m_Gold;
            m_CurrentSaveData.CopyNickInfoFrom(cgnsaveData);
            SetupMyPortraitAndNickname();
            break;
        case CGNTeamManagerBase.EMode.MODE_AWARDACHIEVEMENT:
        case CGNTeamManagerBase.EMode.MODE_PROCESS_COUPON:
        case CGNTeamManagerBase.EMode.MODE_CONFIRMGLOBALMAIL:
            // These three operations can grant items, so they get the same item refresh as
            // MODE_BUYITEM, and the achievements list is also rebuilt.
            m_CurrentSaveData.CopyMyItemsFrom(cgnsaveData);
            InitFromItemListSaveData();
            for (int i=0; i<m_aShopItemListUIs.Length; i++) {
                m_aShopItemListUIs[i].UpdateItemInfo();
            }
            m_AchievementsListUI.Setup();
            break;
        case CGNTeamManagerBase.EMode.MODE_SENDMYEQUIPS:
            // The whole save data is copied and the parts are re-equipped before leaving for the
            // main title with true.
            m_CurrentSaveData.CopyDataFrom(cgnsaveData);
            InitFromItemListSaveData();
            EquipCurrentParts();
            m_Owner.GoMainTitle(true);
            break;
        case CGNTeamManagerBase.EMode.MODE_PURCHASE:
        case CGNTeamManagerBase.EMode.MODE_GOLDEXCHANGE:
            // A purchase or gold exchange can change currency, skills, one-time items and the
            // charge counters. Only these are copied, then the skill UI and potion counts are
            // refreshed.
            m_CurrentSaveData.m_Emblem = cgnsaveData.m_Emblem;
            m_CurrentSaveData.m_Gold   = cgnsaveData.m_Gold;
            m_CurrentSaveData.m_SkillSystem.CopyDataFrom(cgnsaveData.m_SkillSystem);
            m_CurrentSaveData.CopyOneTimeItemsFrom(cgnsaveData);
            {
                m_CurrentSaveData.m_NumCharges                = cgnsaveData.m_NumCharges;
                m_CurrentSaveData.m_LastDailyBonusGoldChargeTime = cgnsaveData.m_LastDailyBonusGoldChargeTime;
            }
            SetupSkillUIs(m_CurrentSaveData.m_SkillSystem);
            UpdatePotionItemNumbers();
            break;
        case CGNTeamManagerBase.EMode.MODE_INVITE:
        case CGNTeamManagerBase.EMode.MODE_GIFT:
            // This comparison must come before m_Gold is overwritten below. Otherwise old and new
            // gold would always be equal and the effect would never play.
            if (cgnsaveData.m_Gold > m_CurrentSaveData.m_Gold) {
                ShowGoldAddEffect(0.5f);
            }
            m_CurrentSaveData.m_Emblem = cgnsaveData.m_Emblem;
            m_CurrentSaveData.m_Gold   = cgnsaveData.m_Gold;
            break;
        case CGNTeamManagerBase.EMode.MODE_LIKE:
            m_CurrentSaveData.m_Emblem = cgnsaveData.m_Emblem;
            m_CurrentSaveData.m_Gold   = cgnsaveData.m_Gold;
            // Unlike the invite and gift cases, a like always plays the gold effect, with no
            // comparison.
            ShowGoldAddEffect(1.0f);
            break;
        case CGNTeamManagerBase.EMode.MODE_MSGLIST:
            m_CurrentSaveData.m_Emblem = cgnsaveData.m_Emblem;
            m_CurrentSaveData.m_Gold   = cgnsaveData.m_Gold;
            // The message list can change the last game time, fatigue and win/lose record. The
            // team is rebuilt from the updated copy so the stat labels read current values.
            m_CurrentSaveData.m_LastGameTime = cgnsaveData.m_LastGameTime;
            m_CurrentSaveData.m_Fatigue      = cgnsaveData.m_Fatigue;
            m_CurrentSaveData.CopyWinLoseInfoFrom(cgnsaveData);
            m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
            SetupStatValueLabels();
            break;
        case CGNTeamManagerBase.EMode.MODE_PROCESSLOTTERY:
        case CGNTeamManagerBase.EMode.MODE_POWERUPCARD:
        case CGNTeamManagerBase.EMode.MODE_CHANGECARD:
        case CGNTeamManagerBase.EMode.MODE_SELLCARD:
        case CGNTeamManagerBase.EMode.MODE_SETSKILLCARDS:
        case CGNTeamManagerBase.EMode.MODE_DELSKILLCARDS:
        case CGNTeamManagerBase.EMode.MODE_UNLOCKSKILL:
        case CGNTeamManagerBase.EMode.MODE_CARDAUCTIONADD:
        case CGNTeamManagerBase.EMode.MODE_CARDAUCTIONBUY:
        case CGNTeamManagerBase.EMode.MODE_CARDAUCTIONCANCEL:
        case CGNTeamManagerBase.EMode.MODE_CARDAUCTIONCHECK:
            // Every lottery, card, skill and auction operation copies skill data and one-time
            // items, then rebuilds the skill UI, the team stats and the potion counts.
            m_CurrentSaveData.CopySkillDataFrom(cgnsaveData);
            m_CurrentSaveData.CopyOneTimeItemsFrom(cgnsaveData);
            SetupSkillUIs(m_CurrentSaveData.m_SkillSystem);
            m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
            SetupStatValueLabels();
            UpdatePotionItemNumbers();
            break;
        case CGNTeamManagerBase.EMode.MODE_SETRIDICULEMSG:
            m_CurrentSaveData.m_CustomRidiculeMessage = cgnsaveData.m_CustomRidiculeMessage;
            break;
        case CGNTeamManagerBase.EMode.MODE_SETCUSTOM_NICKNAME:
            m_CurrentSaveData.CopyNickInfoFrom(cgnsaveData);
            break;
        case CGNTeamManagerBase.EMode.MODE_BUY_SPECIALBOOST:
            m_CurrentSaveData.m_Emblem = cgnsaveData.m_Emblem;
            m_CurrentSaveData.m_Gold   = cgnsaveData.m_Gold;
            m_CurrentSaveData.CopyCounterServiceInfoFrom(cgnsaveData);
            SetupAllCountableServiceUIs();
            break;
        case CGNTeamManagerBase.EMode.MODE_BUY_HOT7:
            m_CurrentSaveData.m_Gold   = cgnsaveData.m_Gold;
            m_CurrentSaveData.m_Fatigue = cgnsaveData.m_Fatigue;
            m_CurrentSaveData.m_LastGameTime = cgnsaveData.m_LastGameTime;
            m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
            SetupStatValueLabels();
            break;
        default:
            // The default case covers the first load and MODE_CHARVIEW. It replaces every local
            // edit with the shared save data and rebuilds the whole screen.
            m_CurrentSaveData.CopyDataFrom(cgnsaveData);

            SetupMyPortraitAndNickname();
            SexIsChanged();

            InitFromItemListSaveData();
            for (int i = 0; i < m_aShopItemListUIs.Length; i++) {
                m_aShopItemListUIs[i].UpdateItemInfo();
            }

            // This flag gates CheckServerRuntime when it is called without force. Before this
            // point, that method fetches nothing.
            m_MyDataIsReceived = true;

            // set social portrait/nickname
            {
                CGNTeamManagerBase    teamManager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
                // When social login is on and the social nickname or portrait URL differs from the
                // saved one, the social values win. The font stays the saved one only when the
                // social nickname is empty; otherwise the current GUI font name is used. The
                // portrait code stays the saved one only when there is no social URL; otherwise it
                // becomes 0. For example, an empty nickname with a set URL keeps the saved font
                // and uses portrait 0.
                if (CGNRankingManager.s_IsSocialEnabled) {
                    if (m_CurrentSaveData.m_NickName != m_SocialNickname ||
                        m_CurrentSaveData.m_PortraitURL != m_SocialPortraitURL) {
                        string    nickfont = string.IsNullOrEmpty(m_SocialNickname) ? m_CurrentSaveData.m_NickFont : CLHSNGUIFuncs.s_CurrentGUIFont.m_Name.ToString();
                        int       portrait = string.IsNullOrEmpty(m_SocialPortraitURL) ? m_CurrentSaveData.m_PortraitCode : 0;

                        // Both the shared save data and the local copy are updated here, before
                        // the profile is sent, so the screen shows the new values without waiting
                        // for a reply.
                        cgnsaveData.m_NickName     = m_SocialNickname;
                        cgnsaveData.m_NickFont     = nickfont;
                        cgnsaveData.m_PortraitCode = portrait;
                        cgnsaveData.m_PortraitURL  = m_SocialPortraitURL;
                        m_CurrentSaveData.CopyNickInfoFrom(cgnsaveData);

                        // The profile upload runs as a coroutine on the framework's master
                        // behaviour, so this method returns before it finishes.
                        CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(
                            teamManager.SendMyProfile(m_SocialNickname, nickfont, portrait, m_SocialPortraitURL)
                            ));
                    }
                }
            }

            // male default
            if (m_CurrentSaveData.m_Sex == CGNSaveData.ESex.SEX_NONE) {
                // If no sex is chosen yet, every one of the c_NumParts slots is set to item 1,
                // with variation 1 for slot 1 and 0 for the rest, and is then equipped.
                for (int i = 0; i < CGNShopItem.c_NumParts; i++) {
                    m_CurrentSaveData.m_aPartItemIndices[i] = 1;
                    m_CurrentSaveData.m_aPartItemVariations[i] = (i == 1) ? 1 : 0;
                }
                EquipCurrentParts();
            }

            PartChanged();
            SetupPortraitSetting();
            m_AchievementsListUI.Setup();

            // Only entering the character view runs this one-time setup. A plain default copy from
            // another mode skips it.
            if (mode == CGNTeamManagerBase.EMode.MODE_CHARVIEW) {
                CGNGame.s_LastEnterTime = CLHSTime.GetCurrentDateTime();

                SetFatigueAlert();

                ECPNManager ecpnManager = CGNCommon.GetECPNManager();
                if (ecpnManager != null) {
                    // When the block-message checkbox is ticked, the device is unregistered;
                    // otherwise a device token is requested.
                    if (m_BlockMessageCheck.m_Component.value) {
                        ecpnManager.RequestUnregisterDevice();
                    }
                    else {
                        ecpnManager.RequestDeviceToken();
                    }
                }

                m_KakaoButton.m_Component.isEnabled = CLHSKakaoBase.s_KakaotalkLinked;
                
                CLHSNGUIFuncs.UpdateAllButtonColorsImmediately(m_CharPanel);
                InitCharacter();
                UpdateItemUseLabel();
                ShowProperUI();
                SetupSkillUIs(m_CurrentSaveData.m_SkillSystem);

                // The rank update is forced when the save counter is still zero or the user data
                // has been recovered.
                bool valForceUpdateMyrank = (CGNSaveData.s_SaveCounter == 0) || m_UserdataRecovered;

                CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
                    CLHSFrameworkBase.FrameworkCoroutine(CGNRankingManager.s_Singleton.m_Value.SendMyRank(true, valForceUpdateMyrank))
                );
                CGNGame.s_Singleton.m_Value.m_MainTitleFramework.FriendMatchClicked (false);

                // has unconfirmed billings?
                if (CLHSBillingBase.IsValid() && CLHSBillingBase.s_Singleton.m_Value.m_UnconfirmedBillingInfos.Count > 0) {
                    ShowBillingMessageUI ("have_unconfirmed_billing", true);
                }

                // Force is passed here, so the panel-active and data-received checks are skipped
                // on entry.
                CheckServerRuntime(true);
            }
            break;
        }
    }
    /// <summary>
    /// Without force, the notice and mail fetch runs only when the character panel is active in the
    /// hierarchy and the player's data has arrived. With force, it always runs.
    /// </summary>
    public void CheckServerRuntime(bool force) {
        if (!force) {
            if (!m_CharPanel.activeInHierarchy)
                return;
            if (!m_MyDataIsReceived)
                return;
        }

        // for server notice/mail
        RetrieveNoticeAndMail();
    }
    /// <summary>
    /// Starts the store's message list request; its replies come back through NoticesIsRetrieved,
    /// GlobalMailListRetrieved and MailListRetrieved.
    /// </summary>
    void RetrieveNoticeAndMail() {
        CGNTeamManagerBase teamManager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

        CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
            CLHSFrameworkBase.FrameworkCoroutine(teamManager.GetMessageList()));
    }
    /// <summary>
    /// The stored box reference is cleared for any result. Only a yes leaves for the main title;
    /// any other result keeps the player on this screen.
    /// </summary>
    void OutEquipWarnResultFunc(CLHSUIDialog.EModalResult result) {
        m_CharUIMessageBox = null;
        if (result == CLHSUIDialog.EModalResult.MR_YES) {
            m_Owner.GoMainTitle(false);
        }
    }
    /// <summary>
    /// Checks slots 0, 3 and 4 only. For each slot it uses the previewed item if owned, otherwise
    /// the item in the shared save data. Slots whose item is unknown or has tier 4 or more are
    /// skipped. If any owned item for the same part has a higher tier, a yes/no warning appears;
    /// otherwise the player leaves at once. For example, slot 3 holding tier 2 while tier 3 is
    /// owned for that part triggers the warning.
    /// </summary>
    public void OutClicked() {
        bool isEquiped    = false;
        bool hasbetteritem = false;

        for (int i = 0; i < m_CurrentSaveData.m_aPartItemIndices.Length; i++) {
            if (i == 0 ||
                i == 3 ||
                i == 4) {

                int valIndex = m_CurrentSaveData.m_aPartItemIndices[i];
                // A previewed but unowned item is not what the player will really wear, so the
                // saved item for that slot is judged instead.
                if (!IsOwned(valIndex)) {
                    valIndex = CGNGame.s_Singleton.m_Value.m_SaveData.m_aPartItemIndices[i];
                }

                CGNShopItem    shopItem    = CGNShopItemManager.s_Singleton.m_Value.GetShopItem(valIndex);
                if (shopItem == null){
                    continue;
                }

                if (shopItem.m_Tier >= 4){
                    continue;
                }

                isEquiped = true;
                for (int j = 0; j < m_CurrentSaveData.m_MyItems.Count; j++) {
                    ushort    itemid;
                    short     duration;
                    // Each owned entry is packed; DecodeMyItem splits it into an item id and a
                    // duration, and only the id is used here.
                    CGNSaveData.DecodeMyItem(out itemid, out duration, m_CurrentSaveData.m_MyItems[j]);

                    CGNShopItem    myItem = CGNShopItemManager.s_Singleton.m_Value.GetShopItem(itemid);
                    if (myItem == null){
                        continue;
                    }

                    // m_Part is one higher than the slot index, as with m_PartType - 1 elsewhere.
                    // For example, an item whose m_Part is 4 belongs to slot 3.
                    if (i == ((int)myItem.m_Part - 1) && myItem.m_Tier > shopItem.m_Tier) {
                        hasbetteritem = true;
                        break;
                    }
                }
            }
        }

        if (hasbetteritem) {
            // Any earlier box is destroyed first, so m_CharUIMessageBox refers only to the box
            // being opened.
            DestroyCharUIMessageBox();

            CLHSNGUIMessageBox.StrParam   param = new CLHSNGUIMessageBox.StrParam();
            param.Init();
            param.m_UICamera            = m_UICamera.GetComponent<UICamera>();
            param.m_Z                   = -100.0f;
            param.m_Width               = 350.0f;
            param.m_Height              = 200.0f;
            param.m_Color               = Color.red;
            param.m_Modal               = true;
            param.m_YesButton           = true;
            param.m_NoButton            = true;
            param.m_ConvertToOutString  = true;

            // The key is converted through the out-string table because m_ConvertToOutString is
            // set. The answer arrives in OutEquipWarnResultFunc.
            m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("equipalert", 
                                                                param, OutEquipWarnResultFunc, null);
        }
        else {
            m_Owner.GoMainTitle(false);
        }
    }
    public void MyCharDraged(Vector2 delta) {
        // The drag becomes a rotation speed per second by dividing by the frame time. For example,
        // a drag of 10 in a 0.02 second frame gives 500.
        m_CharacterRotXVelocity = delta.x / CLHSTime.s_DeltaTime;
    }
    /// <summary>
    /// Each template handler selects a part type and calls PartChanged, which refreshes the view
    /// for that part.
    /// </summary>
    public void BodyTemplateActivated() {
        m_PartType = CGNShopItem.EPart.PART_BODY;
        PartChanged();
    }
    public void HairTemplateActivated() {
        m_PartType = CGNShopItem.EPart.PART_HAIR;
        PartChanged();
    }
    public void HeadTemplateActivated() {
        m_PartType = CGNShopItem.EPart.PART_HEAD;
        PartChanged();
    }

    public void GlovesTemplateActivated() {
        m_PartType = CGNShopItem.EPart.PART_GLOVES;
        PartChanged();
    }
    public void ShoesTemplateActivated() {
        m_PartType = CGNShopItem.EPart.PART_SHOES;
        PartChanged();
    }

    /// <summary>
    /// Moves current one step and wraps within 0 to count - 1. With count 4, left from 0 gives 3,
    /// and right from 3 gives 0.
    /// </summary>
    void SetLeftOrRightTextureVariation(ref int current, int count, bool right) {
        if (!right) {
            if (current == 0)
                current = count - 1;
            else
                current = current - 1;
        }
        else {
            if (current == count - 1)
                current = 0;
            else
                current = current + 1;
        }
    }
    /// <summary>
    /// Cycles the texture variation of the selected part. The slot is m_PartType - 1, and an index
    /// of 0 means nothing is equipped, so nothing happens. Item 1 on the head always has 4
    /// variations; any other item uses the length of its variation list for the slot.
    /// </summary>
    public void LeftOrRightClicked(bool right) {
        int valIndex = 0;
        valIndex = m_CurrentSaveData.m_aPartItemIndices[(int)m_PartType - 1];
        if (valIndex == 0) {
            return;
        }

        CGNShopItem    shopItem = CGNShopItemManager.s_Singleton.m_Value.GetShopItem(valIndex);
        if (shopItem == null) {
            return;
        }

        if (m_PartType == CGNShopItem.EPart.PART_HEAD && valIndex == 1) {
            SetLeftOrRightTextureVariation(ref m_CurrentSaveData.m_aPartItemVariations[(int)m_PartType - 1], 4, right);
        }
        else {
            SetLeftOrRightTextureVariation(ref m_CurrentSaveData.m_aPartItemVariations[(int)m_PartType - 1],
                                       shopItem.m_aaPartTextureVariations[(int)m_PartType - 1].Count, right);
        }
        // The team is rebuilt from the edited copy before the textures are applied, so the
        // character shows the new variation. Only the local copy changes; the shared save data
        // does not.
        m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
        m_MyCharacter.SetupPartTextures(m_MyTeam);

        CheckLeftRightButton();
    }
    /// <summary>
    /// m_WindowType is recorded before the popup check, so the chosen tab is remembered even when
    /// an open popup blocks the panel switch. Equip and store both show the parts panel; they
    /// differ only in which item list fills it.
    /// </summary>
    public void EquipActivated() {
        m_WindowType = CGNCharUI.EWindowType.WINDOW_EQUIP;
        if (IsPopupShown())
            return;

        m_UpgradePanel.SetActive(false);
        m_PartsPanel.m_GameObject.SetActive(true);
        m_SpecialPanel.SetActive(false);
        m_SkillSystemPanel.SetActive(false);
        ShowMyItemsList();

        m_ProfileButton.m_GameObject.SetActive(true);
        m_MyCharViewPanel.m_GameObject.SetActive(true);

        // If a popup is showing once the panels have changed, the tabs are hidden again.
        if (IsPopupShown()) {
            HideTabs(true);
        }
    }
    public void UpgradeActivated() {
        m_WindowType = CGNCharUI.EWindowType.WINDOW_UPGRADE;
        if (IsPopupShown())
            return;

        m_UpgradePanel.SetActive(true);
        m_PartsPanel.m_GameObject.SetActive(false);
        m_SpecialPanel.SetActive(false);
        m_SkillSystemPanel.SetActive(false);
        HideItemList();

        m_ProfileButton.m_GameObject.SetActive(true);
        m_MyCharViewPanel.m_GameObject.SetActive(true);

        // The upgrade tab is the only tab that refreshes its detail label each time it opens.
        SetupUpgradeDetailLabel();

        if (IsPopupShown()) {
            HideTabs(true);
        }
    }
    public void StoreActivated() {
        m_WindowType = CGNCharUI.EWindowType.WINDOW_STORE;
        if (IsPopupShown())
            return;

        m_UpgradePanel.SetActive(false);
        m_PartsPanel.m_GameObject.SetActive(true);
        m_SpecialPanel.SetActive(false);
        m_SkillSystemPanel.SetActive(false);
        ShowShopItemsList();

        m_ProfileButton.m_GameObject.SetActive(true);
        m_MyCharViewPanel.m_GameObject.SetActive(true);

        if (IsPopupShown()) {
            HideTabs(true);
        }
    }
    public void SpecialActivated() {
        m_WindowType = CGNCharUI.EWindowType.WINDOW_SPECIAL;
        if (IsPopupShown())
            return;

        m_UpgradePanel.SetActive(false);
        m_PartsPanel.m_GameObject.SetActive(false);
        m_SpecialPanel.SetActive(true);
        m_SkillSystemPanel.SetActive(false);
        HideItemList();

        m_ProfileButton.m_GameObject.SetActive(true);
        m_MyCharViewPanel.m_GameObject.SetActive(true);

        // The special tab refreshes its countable-service UIs each time it opens.
        SetupAllCountableServiceUIs();

        if (IsPopupShown()) {
            HideTabs(true);
        }
    }
    public void SkillSystemActivated() {
        m_WindowType = CGNCharUI.EWindowType.WINDOW_SKILL;
        if (IsPopupShown())
            return;

        m_UpgradePanel.SetActive(false);
        m_PartsPanel.m_GameObject.SetActive(false);
        m_SpecialPanel.SetActive(false);
        m_SkillSystemPanel.SetActive(true);
        HideItemList();

        m_ProfileButton.m_GameObject.SetActive(true);
        m_MyCharViewPanel.m_GameObject.SetActive(true);

        if (IsPopupShown()) {
            HideTabs(true);
        }
    }
    /// <summary>
    /// Any popup already open is closed first through CheckPopupClosed. Then the tabs, the profile
    /// button and the character view are hidden so the next popup stands alone.
    /// </summary>
    public void HideUIsForPopup() {
        CheckPopupClosed();
        HideTabs(true);
        m_ProfileButton.m_GameObject.SetActive(false);
        m_MyCharViewPanel.m_GameObject.SetActive(false);
    }
    /// <summary>
    /// Nothing is restored while any popup remains open. The profile button and character view come
    /// back only when the skill panel is not active in the hierarchy.
    /// </summary>
    public void PopupClosed() {
        if (IsPopupShown())
            return;

        ShowTabs();
        ShowProperUI();
        if (!m_SkillSystemPanel.activeInHierarchy) {
            m_ProfileButton.m_GameObject.SetActive(true);
            m_MyCharViewPanel.m_GameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Closes open popups in a fixed order and reports whether it handled any. Some panels return
    /// at once, leaving the panels after them untouched; the others set ret and go on, so several
    /// of them can close in one call. The init-setting panel closes only when its cancel button is
    /// active, yet IsPopupShown still counts it otherwise.
    /// </summary>
    public bool CheckPopupClosed() {
        bool    ret = false;
        if (m_InitSettingPanel.activeSelf && m_InitCancelButton.m_GameObject.activeSelf) {
            InitSettingCancelClicked();
            ret = true;
        }
        if (m_AchieveViewPanel.activeSelf) {
            AchievementOutClicked();
            ret = true;
        }
        if (m_RewardPanel.activeSelf) {
            RewardCloseClicked();
            ret = true;
        }
        if (m_FriendPanel.activeSelf) {
            FriendUIOutClicked();
            ret = true;
        }
        if (m_BillingPanel.activeSelf) {
            BillingCloseClicked();
            return true;
        }
        if (m_BillingResultPanel.activeSelf) {
            BillingResultCloseClicked();
            return true;
        }
        if (m_GoldExchangePanel.activeSelf) {
            GoldExchangeCloseClicked();
            return true;
        }
        if (m_GoldChargePanel.activeSelf) {
            GoldChargeCloseClicked();
            return true;
        }
        if (m_CouponPanel.activeSelf) {
            CouponUICloseClicked();
            ret = true;
        }
        if (m_NoticePanel.activeSelf) {
            NoticeUICloseClicked();
            ret = true;
        }
        if (m_MailPanel.activeSelf) {
            MailCloseClicked();
            ret = true;
        }
        if (m_BuyItemOptionPanel.activeSelf) {
            BuyItemOptionCancelClicked();
            ret = true;
        }
        if (m_SkillLotteryResultPanel.activeSelf) {
            // The index is raised before the call, so each call shows the next lottery result
            // instead of closing the result panel.
            ShowSkillLotteryResult(++m_CurrentSkillLotteryResultIndex);
            return true;
        }
        if (m_SkillLotteryPanel.activeSelf) {
            // While the lottery close button is disabled, the call reports handled without closing
            // anything, and the panels after it are not checked.
            if (!m_SkillLotteryCloseButton.m_Component.isEnabled)
                return true;
            SkillLotteryCloseClicked();
            ret = true;
        }
        if (m_SettingPanel.activeSelf) {
            SettingCloseClicked();
            return true;
        }

        if (m_MultiInvitePanel.activeSelf) {
            MultiInviteCloseClicked();
            return true;
        }

        if (m_ReversingFriendPanel.activeSelf) {
            ReversingFriendCloseClicked();
            return true;
        }

        if (m_PotionDiscountPanel.activeSelf) {
            PotionDiscountPanelCloseClicked();
            return true;
        }
        if (m_PaymentBonusPanel.activeSelf) {
            PaymentBonusPurchaseClosed();
            return true;
        }
        if (m_PaymentDiscountPanel.activeSelf) {
            PaymentDiscountPurchaseClosed();
            return true;
        }
        if (m_EquipDiscountPanel.activeSelf) {
            EquipDiscountCloseClicked();
            return true;
        }
        if (m_ProfilePanel.activeSelf) {
            ProfileCloseClicked();
            return true;
        }
        if(m_AskPanel.activeSelf)
        {
            AskCloseClicked();
            return true;
        }

        if (m_WorldRankingPanel.activeSelf) {
            WorldRakingUICloseClicked();
            return true;
        }
        if (m_SerialLoginPanel.activeSelf) {
            SerialLoginCloseClicked();
            return true;
        }
        
        return ret;
    }
    /// <summary>
    /// Checks each panel's own active flag, not its hierarchy state. One open panel is enough to
    /// block the tab handlers and PopupClosed.
    /// </summary>
    public bool IsPopupShown() {
        return m_InitSettingPanel.activeSelf || m_AchieveViewPanel.activeSelf || 
               m_RewardPanel.activeSelf || m_FriendPanel.activeSelf || 
               m_BillingPanel.activeSelf || m_BillingResultPanel.activeSelf || 
               m_GoldExchangePanel.activeSelf || m_GoldChargePanel.activeSelf ||
               m_CouponPanel.activeSelf || m_NoticePanel.activeSelf || 
               m_MailPanel.activeSelf || m_BuyItemOptionPanel.activeSelf ||
               m_SkillLotteryPanel.activeSelf || m_SkillLotteryResultPanel.activeSelf ||
               m_SettingPanel.activeSelf || m_MultiInvitePanel.activeSelf || m_ReversingFriendPanel.activeSelf || 
               m_PotionDiscountPanel.activeSelf || m_PaymentBonusPanel.activeSelf || m_PaymentDiscountPanel.activeSelf ||
               m_EquipDiscountPanel.activeSelf || m_ProfilePanel.activeSelf || m_AskPanel.activeSelf ||
               m_WorldRankingPanel.activeSelf || m_SerialLoginPanel.activeSelf;
    }
    /// <summary>
    /// This only raises m_FatigueAlert; nothing in this code clears it.
    /// </summary>
    public void SetFatigueAlert() {
        m_FatigueAlert = true;
    }
    public void MyInfoClicked() {
        ShowMyProfileUI();
    }
    public void AchievementClicked() {
        ShowAchievementsUI();
    }
    public void StatViewClicked(GameObject gobj) {
        // The current bar/number view setting is flipped, then the change sound plays.
        SetStatViewType(!CGNSaveData.s_ShowStatViewWithBar);
        CLHSSoundObject objSound = null;
        CLHSSoundObject.PlaySound(ref objSound, m_Owner.m_SoundManager, "sound/game/button/maket_change", CGNSaveData.s_EffectVolume);
    }

    public void OnTutorialPanelClicked (object obj) {
        CLHSSoundObject objSound = null;
        CLHSSoundObject.PlaySound(ref objSound, m_Owner.m_SoundManager, "sound/game/button/maket_etc", CGNSaveData.s_EffectVolume);
        m_TutorialUpgradePanel.m_GameObject.SetActive(false);
        m_TutorialSkillPanel.m_GameObject.SetActive(false);
    }

    /// <summary>
    /// Loads and instantiates the achievement panel prefab under the character panel, then
    /// localizes its fonts, strings and atlas. It also finds the badge objects on the character
    /// panel, builds a vertical one-column list view, fills it and hides the panel. It must run
    /// before ShowAchievementsUI, UpdateAchievementsUI or the achievement Setup calls in
    /// MySaveDataChanged.
    /// </summary>
    void InitAchievementsList() {
        GameObject    goAchieveViewPanel = CLHSUtilFuncs.LoadResource<GameObject>("GUI/AchievePanel");
        m_AchieveViewPanel = (GameObject)GameObject.Instantiate(goAchieveViewPanel);
        CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_AchieveViewPanel);
        CLHSNGUIFuncs.SetUICameraToAllAnchors(m_AchieveViewPanel, m_UICamera.GetComponent<UICamera>());
        CLHSNGUIFuncs.AddOrChangeALLGUIText(m_AchieveViewPanel, m_UICamera.GetComponent<UICamera>(),
                                            CLHSNGUIFuncs.s_CurrentGUIFont);
        CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_AchieveViewPanel);
        CGNCommon.ChangeLangAtlas(m_AchieveViewPanel);
        // Adds 1000 to the render queue of every particle in the panel.
        CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_AchieveViewPanel, 1000);

        // The button effect and count badge are found on the character panel, not the achievement
        // panel, because they sit on the button that opens it.
        m_AchievementButtonEffect = CLHSUtilFuncs.FindTransformRecursively(m_CharPanel.transform, "Effect_achievement").gameObject;
        m_NumAchievementBG        = CLHSUIComponent<UISprite>.CreateUIComponent(m_CharPanel, "NumAchievementBG");
        m_NumAchievementLabel     = CLHSUIComponent<UILabel>.CreateUIComponent(m_CharPanel, "NumAchievementLabel");

        m_AchievementsPanel         = CLHSUIComponent<UIPanel>.CreateUIComponent(m_AchieveViewPanel, "AchievementsPanel");
        m_AchievementsScrollBar     = CLHSUIComponent<UIScrollBar>.CreateUIComponent(m_AchieveViewPanel, "AchieveScroll");
        m_AchievePanelTopLeft       = CLHSUtilFuncs.FindTransformRecursively(m_AchieveViewPanel.transform, "AchievePanelTopLeft");
        m_AchievePanelBottomRight   = CLHSUtilFuncs.FindTransformRecursively(m_AchieveViewPanel.transform, "AchievePanelBottomRight");

        m_AchievementListMasterObject    = new GameObject("AchievementsListViews");
        CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_AchieveViewPanel, m_AchievementListMasterObject);

        m_AchievementEvent          = CLHSUtilFuncs.FindTransformRecursively(m_AchieveViewPanel.transform, "AchievementEvent").gameObject;

        CLHSNGUIListView.CParam    param = new CLHSNGUIListView.CParam();
        param.m_ParentObject     = m_AchievementListMasterObject;
        param.m_Horizental       = false;
        param.m_ContentsPerLine  = 1;
        param.m_SpringControl    = true;
        param.m_Position         = new Vector3(-80000.0f, -40000.0f, 0.0f);
        param.m_GridOffset       = new Vector3(-2.0f, 105.0f, 0.0f);
        param.m_ViewTopLeft      = m_AchievePanelTopLeft;
        param.m_ViewBottomRight  = m_AchievePanelBottomRight;
        param.m_CameraDepth      = -10.0f;
        param.m_ContentSize      = new Vector2(446.0f, 60.0f);
        param.m_Momentum         = 50.0f;
        param.m_VerticalScrollBar = m_AchievementsScrollBar.m_Component;
        param.m_BGTextureName = "Common/black";

        m_AchievementsListUI = new CAchievementListUI(this, "Achievements", "GUI/AchieveOnePanel", m_UICamera.GetComponent<UICamera>(), param);
        m_AchievementsListUI.Setup();

        // The panel is built active so it can be set up, then hidden until ShowAchievementsUI
        // opens it.
        m_AchieveViewPanel.SetActive(false);
    }

    /// <summary>
    /// Disposes the list UI if one exists and drops all cached references. It then destroys the
    /// list's master object before the panel that holds it.
    /// </summary>
    void DisposeAchievementsUI() {
        if (m_AchievementsListUI != null) {
            m_AchievementsListUI.Dispose();
        }
        m_AchievementsListUI        = null;

        m_AchievePanelTopLeft       = m_AchievePanelBottomRight = null;
        m_AchievementsScrollBar     = null;
        m_AchievementsPanel         = null;

        m_AchievementButtonEffect   = null;
        m_NumAchievementBG          = null;
        m_NumAchievementLabel       = null;

        CLHSUtilFuncs.DestroyGameObject(ref m_AchievementListMasterObject);
        CLHSUtilFuncs.DestroyGameObject(ref m_AchieveViewPanel);
    }

    /// <summary>
    /// HideUIsForPopup runs first so any other popup is closed and the tabs are hidden. The list is
    /// refreshed each time the panel opens.
    /// </summary>
    void ShowAchievementsUI() {
        HideUIsForPopup();

        m_AchieveViewPanel.SetActive(true);
        m_AchievementsListUI.UpdateAllUIs();
    }

    /// <summary>
    /// Counts achievements, not awards: any achievement with at least one remaining award adds 1.
    /// For example, remaining counts of 0, 2 and 1 give 2.
    /// </summary>
    int GetNumRewardableAchievements() {
        CGNAchievementManager    achievementManager
            = CGNGame.s_Singleton.m_Value.m_AchievementManager;

        int    ret = 0;
        for (int i = 0; i < achievementManager.m_Achievements.Count; i++) {
            if (achievementManager.m_Achievements[i].m_CurrentData.m_RemainedAwardCount > 0)
                ret++;
        }

        return ret;
    }

    /// <summary>
    /// The badge, count label and button effect show together when at least one award is waiting,
    /// and hide together otherwise.
    /// </summary>
    void UpdateAchievementsUI() {
        int    numReward = GetNumRewardableAchievements();
        if (numReward > 0) {
            m_AchievementButtonEffect.SetActive(true);
            m_NumAchievementBG.m_GameObject.SetActive(true);
            m_NumAchievementLabel.m_GameObject.SetActive(true);
            m_NumAchievementLabel.m_Component.text = numReward.ToString();
        }
        else {
            m_AchievementButtonEffect.SetActive(false);
            m_NumAchievementBG.m_GameObject.SetActive(false);
            m_NumAchievementLabel.m_GameObject.SetActive(false);
        }
    }

    /// <summary>
    /// PopupClosed restores the tabs only if no other popup is still open.
    /// </summary>
    public void AchievementOutClicked() {
        m_AchieveViewPanel.SetActive(false);
        PopupClosed();
    }

    /// <summary>
    /// The box reference is cleared first. With no Kakao object, nothing is posted or awarded for
    /// any result. Yes posts the localized label, a line break and the achievement name with the
    /// posting image. No claims the award through a coroutine with false. Other results do nothing,
    /// and m_CurrentRewardAchievement must already be set.
    /// </summary>
    void AchievementPostingMsgFunc(CLHSUIDialog.EModalResult result) {
        m_CharUIMessageBox = null;
        if (m_Kakao == null) {
            return;
        }
        
        if (result == CLHSUIDialog.EModalResult.MR_YES) {
            CLHSOutStringManager    outStrManager = CLHSOutStringManager.s_Singleton;
            string    post = string.Format("{0}:\r\n{1}", 
                    outStrManager.GetOutString("postmsg_achievement"),
                    outStrManager.GetOutString(m_CurrentRewardAchievement.m_Name));

            string    imagefile = CGNKakao.s_AchievementPostingImageFilename;
            m_Kakao.RequestPost(post, imagefile, "msgid=achievement", 
                                new KakaoResponseHandler.delegatePostStoryComplete(OnKakaoAchievementPostingSuccess),
                                new KakaoResponseHandler.delegatePostStoryError(OnKakaoAchievementPostingFailed));
        }
        else if (result == CLHSUIDialog.EModalResult.MR_NO) {
            CGNTeamManagerBase    teamManager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
            CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
                CLHSFrameworkBase.FrameworkCoroutine(teamManager.AwardAchievement(m_CurrentRewardAchievement.m_Name, false)));
        }
    }
}
