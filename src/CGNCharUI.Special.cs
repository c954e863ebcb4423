/*
 * Builds and drives the special-shop panel of the character UI, where one-time potion items and
 * four shop services are picked by checkbox and then bought. InitSpecialUI instantiates the panel
 * prefab, binds its widgets and creates one CSpecialOneUI per potion and per service;
 * DisposeSpecialUI releases them and destroys the panel. UpdateSpecialCosts copies current prices
 * and event flags from CGNGame statics into the shared shop catalog objects, then
 * SetupAllCountableServiceUIs refreshes the service slots and replays PotionActivated and
 * ServiceActivated for whichever boxes are checked. Those two methods and UnSelect set
 * m_CurrentOneTimeItem and m_CurrentService, each clearing the other, and the buy handlers act on
 * that selection.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using JsonFx.Json;
using TALDELOR;

public partial class CGNCharUI : IDisposable {
    //Char Panel
    private void InitSpecialUI()
    {
        // The shop manager supplies the item and service definitions by index, for labels, icons
        // and starting prices.
        CGNShopItemManager shopmanager = CGNShopItemManager.s_Singleton.m_Value;

        GameObject assetobj = CLHSUtilFuncs.LoadResource<GameObject>("GUI/CharSpecialPanel");

        m_SpecialPanel = (GameObject)GameObject.Instantiate(assetobj);
        // The new panel is parented under m_CharPanel, so it is shown and destroyed along with the
        // character panel's hierarchy.
        CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_SpecialPanel);

        CLHSNGUIFuncs.SetUICameraToAllAnchors(m_SpecialPanel, m_UICamera.GetComponent<UICamera>());
        CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_SpecialPanel);

        //Components
        m_PotionPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_SpecialPanel, "PotionPanel");
        m_ServicePanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_SpecialPanel, "ServicePanel");

        m_BuyServiceGroup = CLHSUtilFuncs.FindTransformRecursively(m_SpecialPanel.transform, "BuyGroup").gameObject;
        // Both countable groups start hidden; ServiceActivated shows one of them only when a
        // countable service is selected.
        m_BuyCountableGroup = CLHSUtilFuncs.FindTransformRecursively(m_SpecialPanel.transform, "BuyCountableGroup").gameObject; m_BuyCountableGroup.SetActive(false);
        m_CountableDetailGroup = CLHSUtilFuncs.FindTransformRecursively(m_SpecialPanel.transform, "CountableDetailGroup").gameObject; m_CountableDetailGroup.SetActive(false);
        m_Buy1SpecialButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_SpecialPanel, "Buy1Button");
        m_Buy3SpecialButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_SpecialPanel, "Buy3Button");
        m_Buy10SpecialButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_SpecialPanel, "Buy10Button");
        // Every slot gets an object before Set is called, but only slots 0 to 2 are bound to named
        // buttons, so the array needs at least three entries.
        for (int b = 0; b < m_aBuyCountalbeServiceButtons.Length; b++) { m_aBuyCountalbeServiceButtons[b] = new CBuyCountableServiceButton(); }
        m_aBuyCountalbeServiceButtons[0].Set(m_SpecialPanel, "BuyCountableButton1");
        m_aBuyCountalbeServiceButtons[1].Set(m_SpecialPanel, "BuyCountableButton2");
        m_aBuyCountalbeServiceButtons[2].Set(m_SpecialPanel, "BuyCountableButton3");

        m_DetailSpecialLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SpecialPanel, "DetailLabel");
        m_ItemUseLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SpecialPanel, "ItemUseLabel");
        // The label's original text is kept as a template because UpdateItemUseLabel substitutes
        // digits into it; reading the label back after one update would lose the placeholders.
        m_ItemUseLabelText = m_ItemUseLabel.m_Component.text;
        m_CountableDetailLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SpecialPanel, "CountableDetailLabel");

        //Event
        Transform specialeventtransform = CLHSUtilFuncs.FindTransformRecursively(m_SpecialPanel.transform, "CharSpecialEvent");
        // This lookup fails hard with an exception, while the other FindTransformRecursively
        // results are dereferenced directly.
        if (specialeventtransform == null) { throw new CLHSThrowCommon("No CharSpecialEvent"); }
        m_SpecialEventGameObject = specialeventtransform.gameObject;

        //SelectedDetail
        m_SelectedSpecialGroup = CLHSUtilFuncs.FindTransformRecursively(m_SpecialPanel.transform, "SelectedGroup").gameObject;
        m_SelectedSpecialGoldGroup = CLHSUtilFuncs.FindTransformRecursively(m_SelectedSpecialGroup.transform, "GoldGroup").gameObject;
        m_SelectedSpecialIcon = CLHSUIComponent<UISprite>.CreateUIComponent(m_SelectedSpecialGroup, "SelectedIcon");
        m_SelectedSpecialNameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SelectedSpecialGroup, "SelectedName");
        m_SelectedSpecialGoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SelectedSpecialGroup, "Value");
        // Hidden until PotionActivated or ServiceActivated fills it with the selected entry.
        m_SelectedSpecialGroup.SetActive(false);

        //Item
        m_PotionOneTemplate = CLHS3DObjectTemplate.GetOrLoadObject("GUI/CharPotionOnePanel");
        m_ServiceOneTemplate = CLHS3DObjectTemplate.GetOrLoadObject("GUI/CharServiceOnePanel");

        // Potion slots are laid out 58 units apart from -87: slot 0 at -87, slot 1 at -29, slot 2
        // at 29. Each shows its first gold price.
        for (int b = 0; b < CGNShopItem.c_NumOneTimeItems; b++)
        {
            CGNShopItem item = shopmanager.GetShopItem(CGNShopItem.c_OneTimeItemBase + b);
            m_aPotionOneUIs[b] = new CSpecialOneUI(this, m_PotionOneTemplate, m_PotionPanel.m_GameObject, item.m_Title, item.m_IconSpriteName, item.m_Detail,
                -87f + 58f * (float)b, 0f, item.m_aGolds[0], false);
        }

        // Exactly four services, indices 0 to 3, are passed to GetShopService, and
        // m_aServiceOneUIs is filled by the same index.
        for (int b = 0; b < 4; b++)
        {
            CGNShopService service = shopmanager.GetShopService(b);

            // Slot x positions come out as -145, -87, 29 and 87: the extra 58 for slots 2 and 3
            // leaves a gap where -29 would be. For b = 2: -87 + 116 - 58 = -29, then +58 gives 29.
            float buttonx = -87f + 58 * (float)b - 58.0f; if (b > 1) { buttonx += 58.0f; }
            m_aServiceOneUIs[b] = new CSpecialOneUI(this, m_ServiceOneTemplate, m_ServicePanel.m_GameObject, service.m_Title, service.m_IconSpriteName, service.m_Detail,
                buttonx, 0.0f, service.m_aGolds[0], false);
            m_aServiceOneUIs[b].SetService(service);
        }

        //DummyOdd
        m_aServiceOneUIs[0].m_CheckBox.m_GameObject.SetActive(false);

        // Fills each potion slot's count from the save data before the panel is first shown.
        UpdatePotionItemNumbers();

        CLHSNGUIFuncs.AddOrChangeALLGUIText(m_SpecialPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
        CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_SpecialPanel, 1000);
        CGNCommon.ChangeLangAtlas(m_SpecialPanel);
        // UnSelect writes to the detail label and the three buy buttons, so it must run after they
        // are bound above.
        UnSelect();

        // Slot 2 starts checked, but both selection fields are cleared just below, so the
        // selection view is only built once ServiceActivated or SetupAllCountableServiceUIs reads
        // the checkboxes.
        m_aServiceOneUIs[2].m_CheckBox.m_Component.value = true;

        m_SpecialPanel.SetActive(false);
        m_CurrentOneTimeItem = null;
        m_CurrentService = null;
    }

    /// <summary>
    /// Drops the widget references, disposes each slot UI, and destroys the panel last so the child
    /// objects go with it. The countable buy button objects are only dropped.
    /// </summary>
    private void DisposeSpecialUI()
    {
        m_PotionPanel = m_ServicePanel = null;

        m_CountableDetailGroup = m_BuyServiceGroup = m_BuyCountableGroup = null;
        m_Buy1SpecialButton = m_Buy3SpecialButton = m_Buy10SpecialButton = null;
        m_DetailSpecialLabel = m_ItemUseLabel = m_CountableDetailLabel = null;

        m_PotionOneTemplate = m_ServiceOneTemplate = null;
        for (int b = 0; b < m_aPotionOneUIs.Length; b++) { if (m_aPotionOneUIs[b] != null) { m_aPotionOneUIs[b].Dispose(); } m_aPotionOneUIs[b] = null; }
        for (int b = 0; b < m_aServiceOneUIs.Length; b++) { if (m_aServiceOneUIs[b] != null) { m_aServiceOneUIs[b].Dispose(); } m_aServiceOneUIs[b] = null; }
        for (int b = 0; b < m_aBuyCountalbeServiceButtons.Length; b++) { m_aBuyCountalbeServiceButtons[b] = null; }

        m_SelectedSpecialGroup = m_SelectedSpecialGoldGroup = null;
        m_SelectedSpecialIcon = null;
        m_SelectedSpecialNameLabel = m_SelectedSpecialGoldLabel = null;

        m_SpecialEventGameObject = null;

        CLHSUtilFuncs.DestroyGameObject(ref m_SpecialPanel);
    }

    private void UpdatePotionItemNumbers()
    {
        // Slot b reads m_aOneTimeItems[b] cast to int, so the save array must be at least as long
        // as m_aPotionOneUIs.
        for (int b = 0; b < m_aPotionOneUIs.Length; b++) { if (m_aPotionOneUIs[b] != null) { m_aPotionOneUIs[b].SetNumber((int)m_CurrentSaveData.m_aOneTimeItems[b]); } }
    }

    private void UpdateSpecialCosts()
    {
        // Prices are written into the shop manager's own item and service objects, so any other
        // reader of the catalog sees the updated values too.
        CGNShopItemManager shopmanager = CGNShopItemManager.s_Singleton.m_Value;

        //Items
        for (int b = 0; b < m_aPotionOneUIs.Length; b++)
        {
            CGNShopItem item = shopmanager.GetShopItem(CGNShopItem.c_OneTimeItemBase + b);
            // Missing items are skipped here; services have no such check and are dereferenced
            // directly.
            if (item == null) { continue; }

            item.m_aGolds[0] = CGNGame.s_Cost_OnetimeItemGold;
            item.m_IsEvent = CGNGame.s_Event_OnetimeItem;
            if (m_aPotionOneUIs[b] != null) {
                m_aPotionOneUIs[b].m_ValueLabel.m_Component.text = item.m_aGolds[0].ToString();
            }
        }

        //Service
        for (int b = 0; b < m_aServiceOneUIs.Length; b++)
        {
            CGNShopService service = shopmanager.GetShopService(b);

            bool anyonsale = false;
            switch (service.m_ServiceType)
            {
            case CGNShopService.EService.SERVICE_EXPBOOSTER:
                // Expbooster and rankbooster services are cast to CGNShopCountableService and
                // their three data slots each take an emblem cost and an event flag. The
                // service-level flag becomes true if any slot is on event, e.g. flags false, true,
                // false give true.
                for (int c = 0; c < 3; c++) {
                    ((CGNShopCountableService)service).m_aDatas[c].m_Emblem = CGNGame.s_Cost_EXPBoostEmblem[c];
                    ((CGNShopCountableService)service).m_aDatas[c].m_IsEvent = CGNGame.s_Event_EXPBoost[c];
                    if (CGNGame.s_Event_EXPBoost[c]) { anyonsale = true; }
                }
                service.m_IsEvent = anyonsale;
                break;
            case CGNShopService.EService.SERVICE_RANKBOOSTER:
                for (int c = 0; c < 3; c++) {
                    ((CGNShopCountableService)service).m_aDatas[c].m_Emblem = CGNGame.s_Cost_RankBoostEmblem[c];
                    ((CGNShopCountableService)service).m_aDatas[c].m_IsEvent = CGNGame.s_Event_RankBoost[c];
                    if (CGNGame.s_Event_RankBoost[c]) { anyonsale = true; }
                }
                service.m_IsEvent = anyonsale;
                break;
            // Only Hot7 updates its price label here; the countable slots are relabelled by
            // SetupAllCountableServiceUIs at the end.
            case CGNShopService.EService.SERVICE_HOT7:
                service.m_aGolds[0] = CGNGame.s_Cost_Hot7Gold_Current;
                service.m_IsEvent = CGNGame.s_Event_Hot7;
                m_aServiceOneUIs[b].m_ValueLabel.m_Component.text = service.m_aGolds[0].ToString();
                break;
            }
        }

        //Detail Countable
        SetupAllCountableServiceUIs();
    }

    private void UpdateItemUseLabel()
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

        // Every "2" in the template becomes 2 plus the level's extra max items, then every "1"
        // becomes 1 plus the extra free items. With extras of 1 and 0 this gives "3" and "1". The
        // second Replace runs on the result of the first.
        string labeltext = m_ItemUseLabelText.Replace("2", (2 + CGNTeamStat.GetAddMaxOneItems(savedata.GetLevel())).ToString());
        labeltext = labeltext.Replace("1", (1 + CGNTeamStat.GetAddFreeOneItems(savedata.GetLevel())).ToString());
        m_ItemUseLabel.m_Component.text = labeltext;
    }

    private void _UpdateSpecialUIEventSprite(bool isevent, CLHSUIComponent<UISprite> uisprite)
    {
        // Alpha follows sin(2π·t)/2 + 0.5, staying in 0 to 1 with a period of one unit of game
        // time: t = 0 gives 0.5, t = 0.25 gives 1, t = 0.75 gives 0.
        float alphavalue = CGNGame.s_Singleton.m_Value.m_GameTime;
        alphavalue = (float)Math.Sin(alphavalue * (2.0f * Math.PI)) / 2.0f + 0.5f;

        // Sprites for entries not on event are hidden instead of faded.
        if (isevent) {
            uisprite.m_GameObject.SetActive(true);
            uisprite.m_Component.alpha = alphavalue;
        } else {
            uisprite.m_GameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes the pulsing event sprites and the selected-slot particle size; because the alpha
    /// comes from m_GameTime, each call shows a new point in the pulse.
    /// </summary>
    private void UpdateSpecialUI()
    {
        CGNShopItemManager shopmanager = CGNShopItemManager.s_Singleton.m_Value;

        for (int b = 0; b < m_aPotionOneUIs.Length; b++)
        {
            CGNShopItem item = shopmanager.GetShopItem(CGNShopItem.c_OneTimeItemBase + b);
            _UpdateSpecialUIEventSprite(item.m_IsEvent, m_aPotionOneUIs[b].m_EventSprite);
        }

        for (int b = 0; b < m_aServiceOneUIs.Length; b++)
        {
            CSpecialOneUI oneui = m_aServiceOneUIs[b];
            CGNShopService service = shopmanager.GetShopService(b);

            // Particle size is only changed while the effect is active in the hierarchy; a checked
            // slot gets the larger size, 0.117 against 0.096.
            if (oneui.m_Effect.gameObject.activeInHierarchy) {
                oneui.m_Effect.maxParticleSize = oneui.m_CheckBox.m_Component.value ? 0.117f : 0.096f;
            }

            _UpdateSpecialUIEventSprite(service.m_IsEvent, oneui.m_EventSprite);

            // The exact type comparison means a subclass of CGNShopCountableService would not take
            // this branch.
            if (service.GetType() == typeof(CGNShopCountableService)) {
                CGNShopCountableService countable = (CGNShopCountableService)service;
                // The three countable buy buttons are shared by all countable services, so only
                // the service currently selected drives their event sprites.
                if (object.ReferenceEquals(service, m_CurrentService)) {
                    for (int c = 0; c < m_aBuyCountalbeServiceButtons.Length; c++) {
                        _UpdateSpecialUIEventSprite(countable.m_aDatas[c].m_IsEvent, m_aBuyCountalbeServiceButtons[c].m_EventSprite);
                    }
                }
            }
        }
    }

    private void WaitingSpecialBuyCancelFunc(CLHSUIDialog.EModalResult result)
    {
        // Clearing the reference marks the waiting box as gone once it is cancelled or closed.
        m_CharUIMessageBox = null;
    }

    public void ShowSpecialBuyDlg()
    {
        // The waiting box is modal with a cancel button, and WaitingSpecialBuyCancelFunc receives
        // its result.
        CLHSNGUIMessageBox.StrParam Param = new CLHSNGUIMessageBox.StrParam();
        Param.Init();
        Param.m_Z = -100.0f;
        Param.m_Width = 350.0f;
        Param.m_Height = 200.0f;
        Param.m_Color = Color.green;
        Param.m_Modal = true;
        Param.m_CancelButton = true;
        Param.m_ConvertToOutString = true;
        m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("wating_for_buy", Param, WaitingSpecialBuyCancelFunc);
    }

    /// <summary>
    /// Runs in two passes: refresh each service slot from the catalog, then replay activation for
    /// checked boxes. Services are replayed after potions, so if both kinds are checked the service
    /// becomes the selection.
    /// </summary>
    public void SetupAllCountableServiceUIs()
    {
        CGNShopItemManager shopmanager = CGNShopItemManager.s_Singleton.m_Value;

        //Mechanical Update
        for (int b = 0; b < m_aServiceOneUIs.Length; b++)
        {
            CGNShopService service = shopmanager.GetShopService(b);

            if (service.GetType() == typeof(CGNShopCountableService)) {
                CGNShopCountableService countable = (CGNShopCountableService)service;
                // The returned detail string is ignored here; only ServiceActivated shows it.
                m_aServiceOneUIs[b].SetupCountableServiceUIAndGetDetailString(countable);
            }
            
            if (service.m_ServiceType == CGNShopService.EService.SERVICE_HOT7) {
                // Hot7's price is copied again so this method refreshes it even when
                // UpdateSpecialCosts did not run.
                service.m_aGolds[0] = CGNGame.s_Cost_Hot7Gold_Current;
                m_aServiceOneUIs[b].m_ValueLabel.m_Component.text = service.m_aGolds[0].ToString();
            }
        }

        for (int b = 0; b < m_aPotionOneUIs.Length; b++) {
            if (m_aPotionOneUIs[b].m_CheckBox.m_Component.value) { PotionActivated((CGNShopItem.EOneTime)b); }
        }
        for (int b = 0; b < m_aServiceOneUIs.Length; b++) {
            // The slot index is cast to EService, and ServiceActivated uses that value only to
            // choose the Hot7 button layout.
            if (m_aServiceOneUIs[b].m_CheckBox.m_Component.value) { ServiceActivated((CGNShopService.EService)b); }
        }
    }

    public void BuySpecialBoostSuccess()
    {
    }

    public void BuySpecialBoostFailed()
    {
        // Red marks the failure; ServiceActivated resets the color to white when it next shows a
        // countable detail.
        m_CountableDetailLabel.m_Component.color = Color.red;
        m_CountableDetailLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("buyspecialboostfail");
    }

    public void BuySpecialBoostFailedDueToExpire()
    {
        // Counter service info is copied from the game's save data into m_CurrentSaveData and the
        // slots are rebuilt before the message is set, because the rebuild can overwrite this
        // label's text and color through ServiceActivated.
        m_CurrentSaveData.CopyCounterServiceInfoFrom(CGNGame.s_Singleton.m_Value.m_SaveData);
        SetupAllCountableServiceUIs();

        m_CountableDetailLabel.m_Component.color = Color.red;
        m_CountableDetailLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("buyspecialboostfailduetoexpire");
    }

    public void BuyHot7Success(int num)
    {
        // Fatigue level comes from the game's save data, not m_CurrentSaveData; the character only
        // dances at level 0.
        if (CGNSaveData.GetFatigueLevel((int)CGNGame.s_Singleton.m_Value.m_SaveData.m_Fatigue) == 0) { m_MyCharacter.SetDance(true); }
    }

    public void BuyHot7Failed(int num)
    {
    }

    /// <summary>
    /// Clears both selection fields and disables the three buy buttons without hiding them or the
    /// selected group.
    /// </summary>
    private void UnSelect()
    {
        m_DetailSpecialLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("defaultspecialdetail");
        m_CurrentOneTimeItem = null;
        m_CurrentService = null;

        m_Buy1SpecialButton.m_Component.isEnabled = false;
        m_Buy3SpecialButton.m_Component.isEnabled = false;
        m_Buy10SpecialButton.m_Component.isEnabled = false;
    }

    /// <summary>
    /// Ignores its argument and takes the first checked potion slot c, mapped to catalog item
    /// c_OneTimeItemBase + c. If no potion box is checked it falls through to UnSelect.
    /// </summary>
    public void PotionActivated(CGNShopItem.EOneTime onetimetype)
    {
        CGNShopItemManager shopmanager = CGNShopItemManager.s_Singleton.m_Value;
        CLHSOutStringManager strmanager = CLHSOutStringManager.s_Singleton;

        for (int c = 0; c < m_aPotionOneUIs.Length; c++)
        {
            if (!m_aPotionOneUIs[c].m_CheckBox.m_Component.value) { continue; }

            m_CurrentOneTimeItem = shopmanager.GetShopItem(CGNShopItem.c_OneTimeItemBase + c);
            m_DetailSpecialLabel.m_Component.text = strmanager.GetOutString(m_CurrentOneTimeItem.m_Detail);
            m_CurrentService = null;
            m_SelectedSpecialGroup.SetActive(true);
            m_SelectedSpecialIcon.m_Component.spriteName = m_CurrentOneTimeItem.m_IconSpriteName;
            m_SelectedSpecialNameLabel.m_Component.text = strmanager.GetOutString(m_CurrentOneTimeItem.m_Title);
            m_SelectedSpecialGoldGroup.SetActive(true);
            m_SelectedSpecialGoldLabel.m_Component.text = m_CurrentOneTimeItem.m_aGolds[0].ToString();
            m_BuyServiceGroup.SetActive(true);
            m_BuyCountableGroup.SetActive(false);
            m_CountableDetailGroup.SetActive(false);
            m_Buy1SpecialButton.m_GameObject.SetActive(true);
            m_Buy3SpecialButton.m_GameObject.SetActive(true);
            m_Buy10SpecialButton.m_GameObject.SetActive(true);
            m_Buy1SpecialButton.m_Component.isEnabled = true;
            m_Buy3SpecialButton.m_Component.isEnabled = true;
            m_Buy10SpecialButton.m_Component.isEnabled = true;
            return;
        }

        UnSelect();
    }

    /// <summary>
    /// Takes the first checked service slot and builds its detail view; if no service box is
    /// checked it falls through to UnSelect.
    /// </summary>
    public void ServiceActivated(CGNShopService.EService servicetype)
    {
        CGNShopItemManager shopmanager = CGNShopItemManager.s_Singleton.m_Value;
        CLHSOutStringManager strmanager = CLHSOutStringManager.s_Singleton;

        for (int c = 0; c < m_aServiceOneUIs.Length; c++)
        {
            if (!m_aServiceOneUIs[c].m_CheckBox.m_Component.value) { continue; }

            m_CurrentService = shopmanager.GetShopService(c);
            m_CurrentOneTimeItem = null;
            string detail = CLHSOutStringManager.s_Singleton.GetOutString(m_CurrentService.m_Detail);
            if (m_CurrentService.m_ServiceType == CGNShopService.EService.SERVICE_RANKBOOSTER && CGNGameSetting.GetCurrentDailyEvent() == CGNGameSetting.EDailyEvent.EVENT_MORE_RANKBOOST)
            {
                // During the more-rankboost daily event, each " 10" in the detail text gains a
                // green NGUI color-tagged "(+10)"; a "10" without a leading space is left as is.
                detail = detail.Replace(" 10", " 10[80FF80](+10)[-]");
            }
            m_DetailSpecialLabel.m_Component.text = detail;
            m_SelectedSpecialGroup.SetActive(true);
            m_SelectedSpecialIcon.m_Component.spriteName = m_CurrentService.m_IconSpriteName;
            m_SelectedSpecialNameLabel.m_Component.text = strmanager.GetOutString(m_CurrentService.m_Title);

            if (m_CurrentService.GetType() == typeof(CGNShopCountableService))
            {
                m_BuyServiceGroup.SetActive(false);
                CGNShopCountableService countable = (CGNShopCountableService)m_CurrentService;
                string countabledetail = m_aServiceOneUIs[c].SetupCountableServiceUIAndGetDetailString(countable);
                // A null detail string means the service can be bought now, so the buy buttons
                // show; otherwise the detail group replaces them, in white.
                if (countabledetail == null)
                {
                    m_BuyCountableGroup.SetActive(true);
                    m_CountableDetailGroup.SetActive(false);
                }
                else
                {
                    m_BuyCountableGroup.SetActive(false);
                    m_CountableDetailGroup.SetActive(true);
                    m_CountableDetailLabel.m_Component.color = Color.white;
                    m_CountableDetailLabel.m_Component.text = countabledetail;
                }

                // All three buttons share one enabled flag from IsBuyable against
                // m_CurrentSaveData. Each shows its emblem price and its m_Data truncated to int
                // followed by the "times" string.
                bool is_interactible = countable.IsBuyable(m_CurrentSaveData);
                for (int k = 0; k < m_aBuyCountalbeServiceButtons.Length; k++)
                {
                    CBuyCountableServiceButton button = m_aBuyCountalbeServiceButtons[k];
                    button.m_Button.m_GameObject.SetActive(true);
                    button.m_Button.m_Component.isEnabled = is_interactible;
                    button.m_ValueLabel.m_Component.text = countable.m_aDatas[k].m_Emblem.ToString();
                    button.m_RatioLabel.m_Component.text = string.Format("{0}{1}", (int)countable.m_aDatas[k].m_Data, CLHSOutStringManager.s_Singleton.GetOutString("times"));
                    button.m_BuyLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("charge");
                }
                // Countable services are priced in emblems per button, so the gold price line is
                // hidden.
                m_SelectedSpecialGoldGroup.SetActive(false);
                return;
            }

            m_BuyServiceGroup.SetActive(true);
            m_BuyCountableGroup.SetActive(false);
            m_CountableDetailGroup.SetActive(false);

            m_SelectedSpecialGoldGroup.SetActive(true);
            m_SelectedSpecialGoldLabel.m_Component.text = m_CurrentService.m_aGolds[0].ToString();

            // The button layout follows the servicetype argument, not the found service: Hot7
            // offers 1, 3 and 10, and any other plain service offers only the single buy.
            if (servicetype == CGNShopService.EService.SERVICE_HOT7)
            {
                m_Buy1SpecialButton.m_GameObject.SetActive(true);
                m_Buy3SpecialButton.m_GameObject.SetActive(true);
                m_Buy10SpecialButton.m_GameObject.SetActive(true);

                m_Buy1SpecialButton.m_Component.isEnabled = true;
                m_Buy3SpecialButton.m_Component.isEnabled = true;
                m_Buy10SpecialButton.m_Component.isEnabled = true;
            }
            else
            {
                m_Buy1SpecialButton.m_GameObject.SetActive(true);
                m_Buy3SpecialButton.m_GameObject.SetActive(false);
                m_Buy10SpecialButton.m_GameObject.SetActive(false);

                m_Buy1SpecialButton.m_Component.isEnabled = true;
            }
            return;
        }

        UnSelect();
    }

    public void SetAllButtonsUp()
    {
        // Unchecks every potion and service box before clearing the selection.
        for (int b = 0; b < m_aPotionOneUIs.Length; b++) { m_aPotionOneUIs[b].m_CheckBox.m_Component.value = false; }
        for (int b = 0; b < m_aServiceOneUIs.Length; b++) { m_aServiceOneUIs[b].m_CheckBox.m_Component.value = false; }
        UnSelect();
    }

    /// <summary>
    /// num is the purchase quantity from the 1, 3 or 10 button.
    /// </summary>
    public void BuySpecialClicked(int num)
    {
        if (m_CurrentOneTimeItem != null) {
            // Item purchases are only sent while the special window is open.
            if (m_WindowType != EWindowType.WINDOW_SPECIAL) { return; }
            CLHSSoundObject soundobj = null;
            CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/game/button/maket_buy", CGNSaveData.s_EffectVolume, false, false, 0.0f, 0.0f);

            CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
            // The purchase runs as a coroutine on the framework's master behaviour, with the item
            // ID narrowed to short and an infinite duration.
            CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(teammanager.BuyItem((short)m_CurrentOneTimeItem.m_ID, num, CGNShopBuyable.EDuration.DUR_INFINITE)));

        } else if (m_CurrentService != null) {
            CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
            CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

            string soundpath = "sound/game/button/maket_buy";
            switch (m_CurrentService.m_ServiceType)
            {
            case CGNShopService.EService.SERVICE_HOT7:
                // Hot7 is only bought when fatigue is above zero; otherwise the character just
                // dances and nothing is purchased. Either way the drinking sound plays.
                if ((int)m_CurrentSaveData.m_Fatigue > 0) {
                    CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(teammanager.BuyHot7(num)));
                } else {
                    m_MyCharacter.SetDance(true);
                }
                soundpath = "sound/game/button/hot7_drinking";
                break;
            // Back number change opens its own UI; num is not used for it.
            case CGNShopService.EService.SERVICE_CHANGEBACKNUMBER:
                ShowChangeBacknumberUI();
                break;
            }

            CLHSSoundObject soundobj = null;
            CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, soundpath, CGNSaveData.s_EffectVolume, false, false, 0.0f, 0.0f);
        }
    }

    public void BuyCountableServiceClicked(int index)
    {
        // Only a selected countable service can start a purchase; a selected potion or plain
        // service returns here.
        if (m_CurrentService == null) { return; }

        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

        CGNShopCountableService serv = (m_CurrentService.GetType() == typeof(CGNShopCountableService)) ? (CGNShopCountableService)m_CurrentService : null;
        if (serv == null) { return; }

        // The sound depends on the service type; other types play no sound.
        string soundpath = null;
        switch (serv.m_ServiceType)
        {
        case CGNShopService.EService.SERVICE_EXPBOOSTER:
            soundpath = "sound/game/button/exp_booster";
            break;
        case CGNShopService.EService.SERVICE_RANKBOOSTER:
            soundpath = "sound/game/button/rank_booster";
            break;
        }
        if (soundpath != null) {
            CLHSSoundObject soundobj = null;
            CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, soundpath, CGNSaveData.s_EffectVolume, false, false, 0.0f, 0.0f);
        }

        // Index is 1-based: 1, 2 and 3 map to the RankBoost2, RankBoost3 and RankBoost5 billing
        // codes. Any other index starts no purchase, although the sound above has already played.
        switch (index)
        {
        case 1:
            PurchaseDirectBilling(GNFivePackBilling.s_DBillCode_RankBoost2);
            break;
        case 2:
            PurchaseDirectBilling(GNFivePackBilling.s_DBillCode_RankBoost3);
            break;
        case 3:
            PurchaseDirectBilling(GNFivePackBilling.s_DBillCode_RankBoost5);
            break;
        }
    }
}
