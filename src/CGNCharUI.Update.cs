using System;
using System.Collections;
using UnityEngine;

public partial class CGNCharUI : IDisposable
{
    /// <summary>
    /// Each of the four label and bar pairs gets the current save level plus a base value and an
    /// add value. With no team, zero is passed for both values, so the labels are still set up
    /// without touching m_MyTeam.
    /// </summary>
    public void SetupStatValueLabels()
    {
        if (m_MyTeam == null)
        {
            CGNCommon.SetupStatValueLabel(m_KickPowerLabel, m_KickPowerBar, m_CurrentSaveData.m_Level, 0, 0);
            CGNCommon.SetupStatValueLabel(m_KickAccuracyLabel, m_KickAccuracyBar, m_CurrentSaveData.m_Level, 0, 0);
            CGNCommon.SetupStatValueLabel(m_KeeperElasticityLabel, m_KeeperElasticityBar, m_CurrentSaveData.m_Level, 0, 0);
            CGNCommon.SetupStatValueLabel(m_KeeperSpeedLabel, m_KeeperSpeedBar, m_CurrentSaveData.m_Level, 0, 0);
        }
        else
        {
            // With a team, each stat takes its base value and its add value from the team's
            // original stat data. The level still comes from m_CurrentSaveData.
            CGNCommon.SetupStatValueLabel(m_KickPowerLabel, m_KickPowerBar, m_CurrentSaveData.m_Level, m_MyTeam.m_Stat.m_OriginalData.m_KickPowerVData, m_MyTeam.m_Stat.m_OriginalData.m_KickPowerVDataAdd);
            CGNCommon.SetupStatValueLabel(m_KickAccuracyLabel, m_KickAccuracyBar, m_CurrentSaveData.m_Level, m_MyTeam.m_Stat.m_OriginalData.m_KickAccuracyVData, m_MyTeam.m_Stat.m_OriginalData.m_KickAccuracyVDataAdd);
            CGNCommon.SetupStatValueLabel(m_KeeperElasticityLabel, m_KeeperElasticityBar, m_CurrentSaveData.m_Level, m_MyTeam.m_Stat.m_OriginalData.m_KeeperElasticityVData, m_MyTeam.m_Stat.m_OriginalData.m_KeeperElasticityVDataAdd);
            CGNCommon.SetupStatValueLabel(m_KeeperSpeedLabel, m_KeeperSpeedBar, m_CurrentSaveData.m_Level, m_MyTeam.m_Stat.m_OriginalData.m_KeeperSpeedVData, m_MyTeam.m_Stat.m_OriginalData.m_KeeperSpeedVDataAdd);
        }
    }

    /// <summary>
    /// Whatever the result, the callback only drops the stored box reference, so a later
    /// DestroyCharUIMessageBox does not try to close a dialog that has already finished.
    /// </summary>
    private void UserdataRecoveredResultFunc(TALDELOR.CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;
    }

    private void FatigeAlertResultFunc(TALDELOR.CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;
    }

    /// <summary>
    /// Chooses one thing to show, in this priority: the init setting UI, then nothing if the panel
    /// is off or a popup is up, then the recovered-data notice, then the fatigue alert, and last
    /// the current tab. Each message branch returns, so a tab is only activated when no message was
    /// opened on this call.
    /// </summary>
    public void ShowProperUI()
    {
        // The sex check reads the global save data, not m_CurrentSaveData. It also runs before the
        // panel check, so the init setting UI can open even while m_CharPanel is inactive.
        if (m_MyDataIsReceived && CGNGame.s_Singleton.m_Value.m_SaveData.m_Sex == CGNSaveData.ESex.SEX_NONE)
        {
            // 튜토리얼 진입하기 전에는 성별 설정 하도록 한다.
            ShowInitSettingUI();
            return;
        }

        if (m_CharPanel.activeInHierarchy == false)
        {
            // m_CharPanel이 꺼져 있을 경우 그냥 나간다.
            return;
        }

        if (IsPopupShown() == true)
        {
            // 팝업이 서있으면 그냥 나간다.
            return;
        }

        if (m_UserdataRecovered == true)
        {
            // The flag is cleared before the box is built, so this notice is shown once each time
            // the flag is raised. It does not come back even if the box is later destroyed early.
            m_UserdataRecovered = false;
            // Any earlier box is closed first, so m_CharUIMessageBox only ever tracks one dialog.
            DestroyCharUIMessageBox();
            TALDELOR.CLHSNGUIMessageBox.StrParam strparam = null;
            strparam = new TALDELOR.CLHSNGUIMessageBox.StrParam();
            strparam.Init();
            strparam.m_UICamera = m_UICamera.GetComponent<UICamera>();
            strparam.m_Z = -100.0f;
            strparam.m_Width = 400.0f;
            strparam.m_Height = 200.0f;
            strparam.m_Color = Color.green;
            strparam.m_Modal = true;
            strparam.m_ConfirmButton = true;
            strparam.m_ConvertToOutString = true;
            m_CharUIMessageBox = TALDELOR.CLHSNGUIMessageBox.ShowMessage("userdatarecovered", strparam, UserdataRecoveredResultFunc);
            return;
        }

        if (m_FatigueAlert == true)
        {
            // The flag is consumed even when the level gives no text. Fatigue levels other than 1
            // to 3 leave text null: no alert is shown, and control falls through to the tabs.
            m_FatigueAlert = false;
            string text = null;
            switch (CGNSaveData.GetFatigueLevel((int)m_CurrentSaveData.m_Fatigue))
            {
                case 1:
                    text = "fatiguealert1";
                    break;
                case 2:
                    text = "fatiguealert2";
                    break;
                case 3:
                    text = "fatiguealert3";
                    break;
                default:
                    break;
            }
            if (text != null)
            {
                DestroyCharUIMessageBox();
                TALDELOR.CLHSNGUIMessageBox.StrParam strparam = null;
                strparam = new TALDELOR.CLHSNGUIMessageBox.StrParam();
                strparam.Init();
                strparam.m_UICamera = m_UICamera.GetComponent<UICamera>();
                strparam.m_Z = -100.0f;
                strparam.m_Width = 400.0f;
                strparam.m_Height = 250.0f;
                strparam.m_Color = Color.white;
                strparam.m_Modal = true;
                strparam.m_ConfirmButton = true;
                strparam.m_ConvertToOutString = true;
                m_CharUIMessageBox = TALDELOR.CLHSNGUIMessageBox.ShowMessage(text, strparam, FatigeAlertResultFunc);
                return;
            }
        }

        // Reached only when no message box was opened above.
        m_TabsPanel.m_GameObject.SetActive(true);

        // A window type that was never chosen falls back to the special tab.
        if (m_WindowType == EWindowType.WINDOW_NONE)
        {
            m_WindowType = EWindowType.WINDOW_SPECIAL;
        }

        // Each case ticks its tab's check only when it is off, then calls the activation method
        // directly, so the panel is refreshed even if the check was already on. Any other window
        // type activates no tab here.
        switch (m_WindowType)
        {
            case EWindowType.WINDOW_EQUIP:
                if (m_EquipCheck.m_Component.value == false)
                {
                    m_EquipCheck.m_Component.value = true;
                }
                EquipActivated();
                break;
            case EWindowType.WINDOW_STORE:
                if (m_StoreCheck.m_Component.value == false)
                {
                    m_StoreCheck.m_Component.value = true;
                }
                StoreActivated();
                break;
            case EWindowType.WINDOW_SPECIAL:
                if (m_SpecialCheck.m_Component.value == false)
                {
                    m_SpecialCheck.m_Component.value = true;
                }
                SpecialActivated();
                break;
            case EWindowType.WINDOW_SKILL:
                if (m_SkillSystemCheck.m_Component.value == false)
                {
                    m_SkillSystemCheck.m_Component.value = true;
                }
                SkillSystemActivated();
                break;
        }
    }

    /// <summary>
    /// Hides the panel and its 3D content. The music is paused, not released, so the
    /// m_CharViewMusic reference stays set. The null checks let this run before the character, ball
    /// or music exist.
    /// </summary>
    public void Hide()
    {
        m_CharPanel.SetActive(false);

        if (m_CharViewMusic != null)
        {
            m_CharViewMusic.Pause();
        }

        if (m_MyCharacter != null)
        {
            m_MyCharacter.SetActiveGameObjects(false);
        }
        if (m_Ball != null)
        {
            m_Ball.m_Resource.m_GameObject.SetActive(false);
        }
        HideItemList();
    }

    private UICamera GetUICamera()
    {
        // GameObject.Find only returns an active object with this exact name. When there is none,
        // the UICamera on the owner's main camera is used.
        GameObject cameragobj = GameObject.Find("UICamera");
        if (cameragobj != null)
            return cameragobj.GetComponent<UICamera>();
        else
            return m_Owner.m_MainCamera.GetComponent<UICamera>();
    }

    /// <summary>
    /// After the three effects are shown and the animation starts, UpdateUIs turns the animation
    /// object off again once all three effects report their ParticleLifetime subcomponent as
    /// paused.
    /// </summary>
    public void ShowEmblemAddEffect()
    {
        m_EmblemEffect1.RunCommand(TALDELOR.CLHSSubComponentManager.s_CommandShow);
        m_EmblemEffect2.RunCommand(TALDELOR.CLHSSubComponentManager.s_CommandShow);
        m_EmblemEffect3.RunCommand(TALDELOR.CLHSSubComponentManager.s_CommandShow);
        m_EmblemEffectAnimation.gameObject.SetActive(true);
        m_EmblemEffectAnimation.Play();

        TALDELOR.CLHSSoundObject soundobj = null;
        TALDELOR.CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, new TALDELOR.CLHSIndexedString("sound/game/emblem_charge"), CGNSaveData.s_EffectVolume, false, false);
    }

    public void ShowGoldAddEffect(float time)
    {
        TALDELOR.CLHSNGUISubComponent_ParticleLifetime comp = null;
        // The ParticleLifetime subcomponent is fetched or created on each gold effect, and its
        // lifetime is set to time before the show command runs. The given duration therefore
        // applies to this showing.
        comp = (TALDELOR.CLHSNGUISubComponent_ParticleLifetime)m_GoldEffect1.GetOrAddSubComponent(new TALDELOR.CLHSIndexedString("ParticleLifetime"));
        comp.m_Lifetime = time;
        comp = (TALDELOR.CLHSNGUISubComponent_ParticleLifetime)m_GoldEffect2.GetOrAddSubComponent(new TALDELOR.CLHSIndexedString("ParticleLifetime"));
        comp.m_Lifetime = time;
        m_GoldEffect1.RunCommand(TALDELOR.CLHSSubComponentManager.s_CommandShow);
        m_GoldEffect2.RunCommand(TALDELOR.CLHSSubComponentManager.s_CommandShow);

        TALDELOR.CLHSSoundObject soundobj = null;
        TALDELOR.CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, new TALDELOR.CLHSIndexedString("sound/game/charge"), CGNSaveData.s_EffectVolume, false, false, 0.3f, 0.0f);
    }

    private void SetupMyPortraitAndNickname()
    {
        // A portrait code of 0 means the portrait comes from the URL texture. Any other code uses
        // the sprite that SetupPortraitSprite prepared from that code.
        CGNTeam.SetupPortraitSprite(m_MyPortraitSprite.m_Component, m_CurrentSaveData.m_PortraitCode, m_CurrentSaveData.m_PortraitURL);
        m_MyPortrait.SetURL(m_CurrentSaveData.m_PortraitURL);
        if (m_CurrentSaveData.m_PortraitCode == 0)
        {
            m_MyPortrait.ShowTexture();
        }
        else
        {
            m_MyPortrait.ShowSprite();
        }

        m_NickLabel.m_Component.text = m_CurrentSaveData.m_NickName;
    }

    /// <summary>
    /// Does nothing while the login panel is visible. The nickname font and text and the level
    /// label refresh on every call. Everything else refreshes only when m_UpdateCounter is 0 or 1,
    /// which is what Update passes in: 1 on the call that opens the panel, 0 afterwards.
    /// </summary>
    private void UpdateUIs()
    {
        if (m_LoginPanel.activeInHierarchy == true)
        {
            return;
        }

        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

        // The level label reads the global save data, while the nickname and its font come from
        // m_CurrentSaveData.
        TALDELOR.CLHSNGUIFuncs.SetupLabelFont(m_NickLabel.m_Component, new TALDELOR.CLHSIndexedString(m_CurrentSaveData.m_NickFont));
        // The text is written only when it differs, so an unchanged nickname is not reassigned on
        // every call.
        if (m_NickLabel.m_Component.text != m_CurrentSaveData.m_NickName)
        {
            m_NickLabel.m_Component.text = m_CurrentSaveData.m_NickName;
        }

        m_MyLevelLabel.m_Component.text = CGNGame.s_Singleton.m_Value.m_SaveData.GetLevel().ToString();

        int ucount = m_UpdateCounter;

        if (ucount <= 1)
        {
            if (ucount == 0)
            {
                // Character work waits for the countdown to reach 0 and for the player's data to
                // arrive. On the counter-1 call that opens the panel, the character is not
                // stepped.
                if (m_MyDataIsReceived == true)
                {
                    // The visuals are switched on only while the base layer plays the intro or
                    // tired state. The body position is still pinned and the character stepped on
                    // every call, whatever the state.
                    if (m_MyCharacter.m_Animator.GetCurrentAnimatorStateInfo(0).nameHash == m_MyCharacter.m_AnimNameHash_IntroMotion ||
                            m_MyCharacter.m_Animator.GetCurrentAnimatorStateInfo(0).nameHash == m_MyCharacter.m_AnimNameHash_Tired)
                    {
                        m_MyCharacter.SetActiveVisualOnly(true);
                    }

                    // Body.transform.localPosition만 보정하면 된다.
                    m_MyCharacter.m_BodyGameObject.transform.localPosition = s_MyCharPosition;

                    m_MyCharacter.Update();
                }
            }

            m_EmblemLabel.m_Component.text = savedata.m_Emblem.ToString();
            m_GoldLabel.m_Component.text = savedata.m_Gold.ToString();
            // The bar shows the remaining share of a 15-point scale. For example, a recovered
            // fatigue of 6 gives 1 − 6/15 = 0.6 fill.
            m_FatigueBar.m_Component.fillAmount = 1f - CGNSaveData.GetRecoveredFatigue((int)savedata.m_Fatigue, savedata.m_LastGameTime) / 15f;
            m_MyCharacter.SetFatigue((int)savedata.m_Fatigue);
            // The fatigue effect is on at fatigue level 3 or above and off below it.
            m_FatigueEffect.SetActive(CGNSaveData.GetFatigueLevel((int)savedata.m_Fatigue) >= 3);

            // The rank label prefers the player's entry in the friend list, then the entry in the
            // global top list, and shows "--" when neither exists.
            CGNRankingPlayer player = CGNRankingManager.s_Singleton.m_Value.GetMyPlayerFromFriendList();
            if (player != null)
            {
                m_RankLabel.m_Component.text = player.m_Point7.ToString();
            }
            else
            {
                player = CGNRankingManager.s_Singleton.m_Value.m_GlobalTopRankingList.m_MyPlayer;
                if (player != null)
                {
                    m_RankLabel.m_Component.text = player.m_Point7.ToString();
                }
                else
                {
                    m_RankLabel.m_Component.text = "--";
                }
            }

            // stat point
            int statpoint = GetCurrentStatPoint();
            m_StatPointLabel.m_Component.text = statpoint.ToString();
            // Tutorial panels are skipped for dummy-bot users and only apply below level 10.
            // Each tutorial shows at most once, because its static
            // flag is set when it appears.
            if (TALDELOR.CLHSCommonDatum.GetPlatformFromUserID(m_CurrentSaveData.m_UserID) != TALDELOR.CLHSCommonDatum.EPlatform.PF_DUMMYBOT)
            {
                if ((int)m_CurrentSaveData.m_Level < 10)
                {
                    // The else-if shows at most one tutorial per call. The upgrade tutorial also
                    // needs unspent stat points. When the upgrade panel is active but has no
                    // points, the skill tutorial can still show if its panel is active.
                    if (m_UpgradePanel.activeInHierarchy == true
                        && CGNSaveData.s_Tutorial_UpgradeShown == false
                        && GetCurrentStatPoint() > 0)
                    {
                        m_TutorialUpgradePanel.m_GameObject.SetActive(true);
                        CGNSaveData.s_Tutorial_UpgradeShown = true;
                    }
                    else if (m_SkillSystemPanel.activeInHierarchy == true
                        && CGNSaveData.s_Tutorial_SkillShown == false)
                    {
                        m_TutorialSkillPanel.m_GameObject.SetActive(true);
                        CGNSaveData.s_Tutorial_SkillShown = true;
                    }
                }
            }

            // These sub-UI refreshes run in this fixed order on every call that passes the counter
            // check, whether or not their panels are visible.
            UpdateInitSettingUI();
            UpdateUpgradeUI();
            UpdateItemListUI();
            UpdateSpecialUI();
            UpdateSocial();
            UpdateWorldRankingUI(); // rankingpanel
            UpdateAchievementsUI();
            UpdateNoticeUI();
            UpdateBillingUI();
            UpdateSkillLotteryUI();
            CheckNumMailState();

            TALDELOR.CLHSIndexedString lifetimekey = new TALDELOR.CLHSIndexedString("ParticleLifetime");
            // The animation object is hidden only when all three emblem effects are paused, so one
            // effect still playing keeps it visible.
            if (m_EmblemEffect1.GetSubComponent(lifetimekey).m_Paused == true
                && m_EmblemEffect2.GetSubComponent(lifetimekey).m_Paused == true
                && m_EmblemEffect3.GetSubComponent(lifetimekey).m_Paused == true)
            {
                m_EmblemEffectAnimation.gameObject.SetActive(false);
            }
            else
            {
                m_EmblemEffectAnimation.gameObject.SetActive(true);
            }

            // The daily bonus is only offered while no modal window is open.
            // CheckDailyBonusMessage clears the owner's key once shown, so later calls do not
            // repeat it.
            if (TALDELOR.CLHSNGUIModalWindowBase.s_CurrentModalWindow == null)
            {
                CheckDailyBonusMessage();
            }
        }
    }

    public void UpdateTimer()
    {
        // Per-frame work outside the countdown: settings, discount timers, spin decay and a
        // periodic server-side refresh.
        if (m_CharPanel == null)
        {
            return;
        }

        UpdateSetting();
        UpdateTimerDiscountUI();

        // The body yaw turns by velocity × delta time. The velocity then moves 1000 toward zero on
        // each call and is clamped at zero. For example, 2500 becomes 1500, then 500, then 0, so
        // the spin stops after three calls whatever the frame rate.
        if (m_CharacterRotXVelocity != 0f)
        {
            Vector3 v = m_MyCharacter.m_BodyGameObject.transform.localRotation.eulerAngles;
            v.y -= m_CharacterRotXVelocity * TALDELOR.CLHSTime.s_DeltaTime;
            m_MyCharacter.m_BodyGameObject.transform.localRotation = Quaternion.Euler(v);
            if (m_CharacterRotXVelocity > 0f)
            {
                m_CharacterRotXVelocity -= 1000f;
                if (m_CharacterRotXVelocity < 0f)
                {
                    m_CharacterRotXVelocity = 0f;
                }
            }
            else
            {
                m_CharacterRotXVelocity += 1000f;
                if (m_CharacterRotXVelocity > 0f)
                {
                    m_CharacterRotXVelocity = 0f;
                }
            }
        }

        // At most once per 300 seconds of CLHSTime: reapply the daily Hot7 gold cost and the
        // received costs, adjust fatigue and win/loss in the save data, then report the save data
        // as changed.
        if ((TALDELOR.CLHSTime.GetCurrentDateTime() - m_LastCheckServerTime).TotalSeconds >= 300)
        {
            m_LastCheckServerTime = TALDELOR.CLHSTime.GetCurrentDateTime();

            // s_Cost_Hot7Gold_Current and s_Event_Hot7 are always set together, so they stay
            // consistent with the current daily event.
            if (CGNGameSetting.GetCurrentDailyEvent() == CGNGameSetting.EDailyEvent.EVENT_HOT7)
            {
                CGNGame.s_Cost_Hot7Gold_Current = CGNGame.s_Cost_Hot7Gold_Event;
                CGNGame.s_Event_Hot7 = true;
            }
            else
            {
                CGNGame.s_Cost_Hot7Gold_Current = CGNGame.s_Cost_Hot7Gold_Default;
                CGNGame.s_Event_Hot7 = false;
            }

            CostDataReceived();

            // fatigue 체크.
            CGNGame.s_Singleton.m_Value.m_SaveData.AdjustFatigueAndWinLose();
            MySaveDataChanged(CGNTeamManagerBase.EMode.MODE_MSGLIST);
        }
    }

    private GameObject GetAttachedEffectObject(GameObject gobj)
    {
        // GetComponentInChildren checks gobj itself before its children. The result is the object
        // holding the first emitter found, or null when none is found.
        ParticleEmitter emitter = gobj.GetComponentInChildren<ParticleEmitter>();
        if (emitter != null)
        {
            return emitter.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Returns true when a popup is already up or one of three flagged UIs was just shown, in the
    /// order potion discount, payment bonus, payment discount. Only one is shown per call. Update
    /// uses a true result to skip every later startup popup.
    /// </summary>
    private bool CheckShowDiscountUI()
    {
        if (IsPopupShown() == true)
        {
            return true;
        }

        if (m_ShowPotionDiscountUI == true)
        {
            ShowPotionDiscountUI();
        }
        else if (m_ShowPaymentBonusUI == true)
        {
            ShowPaymentBonusUI();
        }
        else if (m_ShowPaymentDiscountUI == true)
        {
            ShowPaymentDiscountUI();
        }
        else
        {
            return false;
        }

        return true;
    }

    private void ShowRankingOrFriendUI()
    {
        // With social disabled, world ranking is always shown. Otherwise world ranking and friends
        // each show about half the time. When reached, the else-if condition is always true.
        if (UnityEngine.Random.value > 0.5f || CGNRankingManager.s_IsSocialEnabled == false)
        {
            ShowWorldRakingUI();
        }
        else if (CGNRankingManager.s_IsSocialEnabled == true)
        {
            ShowFriendUI();
        }
    }

    /// <summary>
    /// After the bonus message closes, the special tab is forced and ShowProperUI runs again, so
    /// the tabs come back behind the dialog.
    /// </summary>
    private void DailyBonusMessageFunc(TALDELOR.CLHSUIDialog.EModalResult result) // 매일 보상 보여주고 창하나띄우기
    {
        m_CharUIMessageBox = null;
        m_WindowType = EWindowType.WINDOW_SPECIAL;
        ShowProperUI();
    }

    private void GameSelectBillingResult(TALDELOR.CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;
        ShowFriendUI();
    }

    /// <summary>
    /// A coroutine run once per update step. It sets back-button visibility and handles the login
    /// screen. Otherwise it rebuilds m_MyTeam from the save data on every call and counts
    /// m_UpdateCounter down to open the character screen in stages. Once the count is 0, it just
    /// refreshes the UIs.
    /// </summary>
    public IEnumerator Update()
    {
        if (m_BackButton != null)
        {
            // The back button is hidden while the billing result close button is disabled, or
            // while the web, login touch or policy panel is showing.
            bool enabled = true;
            if (m_BillingResultPanel.activeInHierarchy)
            {
                if (m_BillingResultCloseButton.m_Component.isEnabled == false)
                {
                    enabled = false;
                }
            }

            if (m_WebPanel.m_GameObject.activeInHierarchy)
            {
                enabled = false;
            }
            else if (m_LoginTouchPanel.m_GameObject.activeInHierarchy ||
                    m_PolicyPanel.m_GameObject.activeInHierarchy)
            {
                enabled = false;
            }
            m_BackButton.m_GameObject.SetActive(enabled);
        }

        if (m_LoginPanel.activeInHierarchy)
        {
            if ((m_LoginSelectionPanel.m_GameObject.activeInHierarchy == false) &&
                (m_PolicyPanel.m_GameObject.activeInHierarchy == false))
            {
                // Unless the selection or policy panel is up, the login touch panel is hidden
                // exactly while the notice web view is loading.
                m_LoginTouchPanel.m_GameObject.SetActive(!CGNGame.s_Singleton.m_Value.m_NoticeWebView.m_IsLoading);
            }

            UpdateSocial();
        }
        else if (m_WebPanel.m_GameObject.activeInHierarchy == false) // myteam setupwithsavedata
        {
            // The save data is encrypted before the team is set up from it, on every call outside
            // the login and web screens.
            m_CurrentSaveData.EncryptDatas();
            m_MyTeam.SetupWithSaveData(m_CurrentSaveData);

            // The counter is decremented before it is tested. Starting from 3, it goes 2 (music
            // and store entry), then 1 (open the panel), then 0 with nothing done that call. Only
            // later calls take the else branch.
            if (m_UpdateCounter > 0)
            {
                --m_UpdateCounter;

                if (m_UpdateCounter == 2)
                {
                    TALDELOR.CLHSSoundObject.PlaySound(ref m_CharViewMusic, m_Owner.m_SoundManager, new TALDELOR.CLHSIndexedString("sound/bgm/bgm_market2_loop"), CGNSaveData.s_MusicVolume * 0.8f, true, true);
                    if (m_CharViewMusic != null)
                    {
                        m_CharViewMusic.Play();
                    }

                    // Yielding the started coroutine suspends this Update until the store entry
                    // coroutine completes.
                    yield return TALDELOR.CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(TALDELOR.CLHSFrameworkBase.FrameworkCoroutine(((CGNTeamManagerBase)TALDELOR.CLHSNetworkPlayerManagerBase.s_Singleton.m_Value).EnterStore()));
                }
                else if (m_UpdateCounter == 1)
                {
                    m_CharPanel.SetActive(true);

                    // The checks are reset with only special on, but m_WindowType is kept.
                    // ShowProperUI then ticks the check for the stored window type, so a different
                    // tab can end up selected.
                    m_EquipCheck.m_Component.value = false;
                    m_UpgradeCheck.m_Component.value = false;
                    m_StoreCheck.m_Component.value = false;
                    m_SpecialCheck.m_Component.value = true;
                    m_SkillSystemCheck.m_Component.value = false;
                    ShowProperUI();

                    // UpdateUIs runs here with the counter at 1, so it skips the character step
                    // but fills every label before the startup popup is chosen.
                    UpdateUIs();

                    SetupStatValueLabels();
                    SetupAllCountableServiceUIs();

                    // At most one startup popup is chosen, in priority order: game-select billing,
                    // pending skill lotteries, then (if init settings are hidden and no popup is
                    // up) serial login, discounts, daily bonus, notices, rewardable achievements,
                    // a 30% chance of my-info for a nickname starting with '<', and finally
                    // ranking or friends.
                    if (m_GameSelectBilling)
                    {
                        if (CGNRankingManager.s_IsSocialEnabled == false)
                        {
                            ShowGoldChargeUI();
                        }
                        else
                        {
                            DestroyCharUIMessageBox();
                            TALDELOR.CLHSNGUIMessageBox.StrParam strparam = new TALDELOR.CLHSNGUIMessageBox.StrParam();
                            strparam.Init();
                            strparam.m_UICamera = m_UICamera.GetComponent<UICamera>();
                            strparam.m_Z = -100.0f;
                            strparam.m_Width = 350.0f;
                            strparam.m_Height = 200.0f;
                            strparam.m_Color = Color.white;
                            strparam.m_Modal = true;
                            strparam.m_ConfirmButton = true;
                            strparam.m_ConvertToOutString = true;
                            m_CharUIMessageBox = TALDELOR.CLHSNGUIMessageBox.ShowMessage("guide_freegold", strparam, GameSelectBillingResult);
                        }
                    }
                    else if (m_Owner.m_NumLotteriesWhenCharUIShow > 0)
                    {
                        // The count is copied and the owner's value zeroed before the lottery UI
                        // opens, so pending lotteries are only handed over once.
                        int numlotteries = m_Owner.m_NumLotteriesWhenCharUIShow;
                        m_Owner.m_NumLotteriesWhenCharUIShow = 0;
                        ShowSkillLotteryUI();
                        SkillLotteryEnterClicked(numlotteries);
                    }
                    else if (m_InitSettingPanel.activeInHierarchy == false)
                    {
                        if (IsPopupShown() == false)
                        {
                            if (m_ShowSerialLoginUI == true)
                            {
                                ShowSerialLoginUI();
                            }
                            else if (CheckShowDiscountUI() == false
                                && CheckDailyBonusMessage() == false)
                            {
                                if (GetNumNewNotices() > 0)
                                {
                                    ShowNoticeUI();
                                }
                                else if (GetNumRewardableAchievements() > 0)
                                {
                                    ShowAchievementsUI();
                                }
                                else if (string.IsNullOrEmpty(m_CurrentSaveData.m_NickName) == false && m_CurrentSaveData.m_NickName[0] == '<'
                                    && UnityEngine.Random.value < 0.3f)
                                {
                                    MyInfoClicked();
                                }
                                else
                                {
                                    ShowRankingOrFriendUI();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                UpdateUIs();
            }
        }

        yield break;
    }
    // 받아온 CostData 적용
    public void CostDataReceived()
    {
        UpdateSpecialCosts();
        UpdatePotionDiscountUICosts();
    }

    private bool CheckDailyBonusMessage()
    {
        // The owner's string is used directly as the message passed to ShowMessage. It is cleared
        // after the box opens, so each bonus message is shown once. Returns true only when a box
        // was opened.
        if (!string.IsNullOrEmpty(m_Owner.m_ShowDailyBonusMessageWhenCharUIShow))
        {
            DestroyCharUIMessageBox();
            TALDELOR.CLHSNGUIMessageBox.StrParam strParam = new TALDELOR.CLHSNGUIMessageBox.StrParam();
            strParam.Init();
            strParam.m_UICamera = m_UICamera.GetComponent<UICamera>();
            strParam.m_Z = -100.0f;
            strParam.m_Width = 350.0f;
            strParam.m_Height = 200.0f;
            strParam.m_Color = Color.green;
            strParam.m_Modal = true;
            strParam.m_ConfirmButton = true;
            strParam.m_ConvertToOutString = true;
            m_CharUIMessageBox = TALDELOR.CLHSNGUIMessageBox.ShowMessage(m_Owner.m_ShowDailyBonusMessageWhenCharUIShow, strParam, DailyBonusMessageFunc);

            m_Owner.m_ShowDailyBonusMessageWhenCharUIShow = null;

            return true;
        }

        return false;
    }

    /// <summary>
    /// This only does anything during the opening countdown, where it runs one Update step as a
    /// framework coroutine. Once the counter is 0, calls here do nothing.
    /// </summary>
    public void UpdateInModal()
    {
        if (m_UpdateCounter > 0)
        {
            TALDELOR.CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(TALDELOR.CLHSFrameworkBase.FrameworkCoroutine(Update()));
        }
    }

    public void ConnectionCanceled()
    {
        CGNGame.s_Singleton.m_Value.QuitGame();
    }

    public void DestroyCharUIMessageBox()
    {
        if (m_CharUIMessageBox != null)
        {
            // The box is closed with MR_CANCEL, and the reference is cleared afterwards whether or
            // not the close invoked a callback.
            m_CharUIMessageBox.CloseImmediately(TALDELOR.CLHSUIDialog.EModalResult.MR_CANCEL, false);
        }
        m_CharUIMessageBox = null;
    }

    /// <summary>
    /// Does nothing while a popup is up. Otherwise it restores the bottom and tab panels, reselects
    /// the current tab through ShowProperUI, and re-enables the three buttons that HideTabs(true)
    /// disabled.
    /// </summary>
    private void ShowTabs()
    {
        if (IsPopupShown())
        {
            return;
        }

        m_BottomPanel.m_GameObject.SetActive(true); // m_TabsPanel.m_GameObject을 감싸고 있는 Bottom panel.
        m_TabsPanel.m_GameObject.SetActive(true);
        ShowProperUI();

        m_WorldRankingButton.m_Component.isEnabled = true;
        m_PurchaseButton.m_Component.isEnabled = true;
        m_GoldExchangeButton.m_Component.isEnabled = true;
    }

    /// <summary>
    /// Always hides the tabs and every tab content panel. Only with allbottom does it hide the
    /// bottom panel and disable its three buttons. Without it, those buttons keep their current
    /// state.
    /// </summary>
    private void HideTabs(bool allbottom)
    {
        if (allbottom)
        {
            m_BottomPanel.m_GameObject.SetActive(false);
        }

        m_TabsPanel.m_GameObject.SetActive(false);
        m_PartsPanel.m_GameObject.SetActive(false);
        HideItemList();
        m_UpgradePanel.SetActive(false);
        m_SpecialPanel.SetActive(false);
        m_SkillSystemPanel.SetActive(false);

        // Bottom해제를 방해하지 않기 위해 enable만 바꾼다.
        if (allbottom)
        {
            m_WorldRankingButton.m_Component.isEnabled = false;
            m_PurchaseButton.m_Component.isEnabled = false;
            m_GoldExchangeButton.m_Component.isEnabled = false;
        }
    }

    protected void OnLackofGoldResult(TALDELOR.CLHSUIDialog.EModalResult result)
    {
        // Yes clears the failed discount state and opens gold charging. Any other result drops the
        // UI queued for after the gold exchange.
        if (result == TALDELOR.CLHSUIDialog.EModalResult.MR_YES)
        {
            DiscountFailedDueLackOfMoneyOrEmblem();
            ShowGoldChargeUI();
        }
        else
        {
            m_ShowingUIAfterGoldExchange = null;
        }
    }

    protected void OnLackofEmblemResult(TALDELOR.CLHSUIDialog.EModalResult result)
    {
        // Yes hides the gold exchange panel before billing opens, so the two panels do not show
        // together. Any other result drops the UI queued for after the purchase.
        if (result == TALDELOR.CLHSUIDialog.EModalResult.MR_YES)
        {
            DiscountFailedDueLackOfMoneyOrEmblem();
            m_GoldExchangePanel.SetActive(false);
            ShowBillingUI();
        }
        else
        {
            m_ShowingUIAfterPurchase = null;
        }
    }

    /// <summary>
    /// No dialog is shown here. The given UI is queued for after the gold charge, and the yes path
    /// runs at once.
    /// </summary>
    public void ShowNoGoldDlg(ShowUIFuncType goldexchangeuifunc)
    {
        m_ShowingUIAfterGoldCharge = goldexchangeuifunc;
        OnLackofGoldResult(TALDELOR.CLHSUIDialog.EModalResult.MR_YES);
    }

    /// <summary>
    /// The emblem twin of ShowNoGoldDlg: acts as if yes were chosen, with the given UI queued for
    /// after the purchase.
    /// </summary>
    public void ShowNoEmblemDlg(ShowUIFuncType purchaseuifunc)
    {
        m_ShowingUIAfterPurchase = purchaseuifunc;
        OnLackofEmblemResult(TALDELOR.CLHSUIDialog.EModalResult.MR_YES);
    }
}
