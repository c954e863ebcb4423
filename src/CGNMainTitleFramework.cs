/*
 * Forwards UI button clicks from several screens to game handlers, builds and runs the main title
 * screen, and defines the daily achievements and their rewards. The three queue-based event
 * components store each click as a callback in their own CLHSEventFuncQueue and run it on the next
 * FixedUpdate instead of during the click itself. CGNMainTitleFramework loads the Ground scene if
 * it is not already loaded, builds the title panel in SceneIsLoaded, and leaves by starting either
 * the battle framework or the character view framework. GNMainTitleNGUIEvent calls the framework
 * directly, without a queue. The achievement classes share one pattern: CheckAchievement tests a
 * result code and an untyped parameter list, and _GiveAllAwards sends totals scaled by the pending
 * award count through CGNAchievementManager.OnReward.
 */
using TALDELOR;

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each click handler enqueues a CGNCharUI method instead of calling it. A click that arrives while
/// CGNCharUI.s_Singleton has no value is dropped.
/// </summary>
public class GNCharView_DiscountEvent : MonoBehaviour
{

    /// <summary>
    /// Callbacks wait here until the next FixedUpdate drains them through Update. ClearQueue in
    /// OnApplicationPause and OnDestroy throws away anything not yet run, so a click made just
    /// before either event never reaches CGNCharUI.
    /// </summary>
    private CLHSEventFuncQueue m_Queue = new CLHSEventFuncQueue();

    public GNCharView_DiscountEvent()
    {
    }

    public void Start()
    {
    }

    public void FixedUpdate()
    {
        m_Queue.Update();
    }
    /// <summary>
    /// The paused flag is ignored, so the queue is emptied both when the app pauses and when it
    /// resumes.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        m_Queue.ClearQueue();
    }
    public void OnDestroy()
    {
        m_Queue.ClearQueue();
    }
    public void OnPotionDiscount1Click()
    {
        // The singleton is checked only when the click is queued. The method group becomes a
        // delegate bound to the CGNCharUI instance that exists at that moment, so that instance's
        // method is the one that runs later.
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PotionDiscountPanel1Clicked);
    }
    public void OnPotionDiscount3Click()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PotionDiscountPanel3Clicked);
    }
    public void OnPotionDiscount10Click()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PotionDiscountPanel10Clicked);
    }
    public void OnPotionDiscountCloseClick()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PotionDiscountPanelCloseClicked);
    }

    public void OnPaymentBonusPurchaseClick()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PaymentBonusPurchaseClicked);
    }
    public void OnPaymentBonusCloseClick()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PaymentBonusPurchaseClosed);
    }

    public void OnPaymentDiscountPurchaseClick()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PaymentDiscountPurchaseClicked);
    }
    public void OnPaymentDiscountCloseClick()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PaymentDiscountPurchaseClosed);
    }

    public void OnEquipDiscountPreviousClick()
    {
        // UIButton.current is the NGUI button whose event is being dispatched. It is checked first
        // because its gameObject is queued with the callback as the argument that the handler
        // receives.
        if (UIButton.current != null)
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
                m_Queue.Add(CGNCharUI.s_Singleton.m_Value.EquipDiscountPreviousClicked, UIButton.current.gameObject);
        }
    }
    public void OnEquipDiscountNextClick()
    {
        if (UIButton.current != null)
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
                m_Queue.Add(CGNCharUI.s_Singleton.m_Value.EquipDiscountNextClicked, UIButton.current.gameObject);
        }
    }
    public void OnEquipDiscountBuyClick()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.EquipDiscountBuyClicked);
    }
    public void OnEquipDiscountCloseClick()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.EquipDiscountCloseClicked);
    }
}
/// <summary>
/// Follows the same queue pattern as GNCharView_DiscountEvent, for the skill screen and the skill
/// lottery.
/// </summary>
public class GNCharView_SkillNGUIEvent : MonoBehaviour
{

    private CLHSEventFuncQueue m_Queue = new CLHSEventFuncQueue();

    public GNCharView_SkillNGUIEvent()
    {
    }

    public void Start()
    {
    }

    public void FixedUpdate()
    {
        m_Queue.Update();
    }
    public void OnApplicationPause(bool paused)
    {
        m_Queue.ClearQueue();
    }
    public void OnDestroy()
    {
        m_Queue.ClearQueue();
    }
    public void OnSkillClick()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SkillClicked, UIButton.current.gameObject);
    }
    public void OnLotteryClick()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SkillLotteryClicked);
    }
    public void OnLotteryEnter1Click()
    {
        // The three enter handlers share SkillLotteryEnterClicked. They differ only in the integer
        // queued with it (1, 10 and 100 respectively), so the handler reads that value rather than
        // knowing which button was pressed.
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SkillLotteryEnterClicked, 1);
    }
    public void OnLotteryEnter3Click()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SkillLotteryEnterClicked, 10);
    }
    public void OnLotteryEnter10Click()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SkillLotteryEnterClicked, 100);
    }
    public void OnLotteryCloseClick()
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
            m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SkillLotteryCloseClickedFromEvent);
    }
}


// ========================================================================
//  Main Title
// ========================================================================
public class CGNMainTitleFramework : CLHSFrameworkBase
{
    /// <summary>
    /// Created in SceneIsLoaded and destroyed in StopMainTitle. It is null between those calls, and
    /// UpdateFramework treats null as nothing to show.
    /// </summary>
    private GameObject m_MainTitlePanel;
    /// <summary>
    /// This and the following fields wrap children of m_MainTitlePanel. StopMainTitle nulls them
    /// together with the panel, so no references to destroyed children are left behind.
    /// </summary>
    private CLHSUIComponent<UIPanel> m_TutorialFriendMatchPanel;
    private GameObject m_EventMessageGroup;
    private CLHSUIComponent<UILabel> m_EventMessageLabel;
    private CLHSUIComponent<UILabel> m_RandomMatchGoldLabel;

    /// <summary>
    /// Set to true only for the duration of the GoMainTitle call in GoFriendMatch. While it is
    /// true, SceneIsLoaded skips the practice-first prompt.
    /// </summary>
    private bool m_GoFriendMatch;

    // sounds
    private CLHSSoundObject m_SelectModeMusic;

    public CGNMainTitleFramework()
    {
        m_NoCameraSpriteRotation = true;
    }

    // ========================================================================
    //  InGame Public Static Method
    // ========================================================================
    public static void GoSinglePlay()
    {
        // Static, so both the NGUI click handler and the message box callback can start training
        // without holding a framework. The flag is set first so that SceneIsLoaded stops forcing
        // the practice prompt. The title UI is torn down before the battle framework gets its game
        // type and starts. Exceptions go to CLHSThrowCommon.Set instead of escaping into the UI
        // event.
        try
        {
            CGNSaveData.s_TrainingPlayed = true;
            CGNGame.s_Singleton.m_Value.m_MainTitleFramework.StopMainTitle();
            CGNGame.s_Singleton.m_Value.m_BattleModeFramework.m_CreatingGameType = CGNStageBase.EGameType.GAME_TRAINING;
            CGNGame.s_Singleton.m_Value.m_BattleModeFramework.StartFramework();
        }
        catch (Exception e)
        {
            CLHSThrowCommon.Set(e);
        }
    }

    // ========================================================================
    //  Inherited
    // ========================================================================
    protected override void Start()
    {
        CLHSEventFuncQueue.ClearAllQueues();

        // Application.loadedLevelName is Unity's name for the last loaded level. When Ground is
        // already current, the UI is built at once instead of going through LoadScene.
        if (Application.loadedLevelName != "Ground")
        {
            LoadScene("SCENE/Ground");
        }
        else
        {
            SceneIsLoaded();
        }
    }
    public override void Dispose()
    {
    }
    /// <summary>
    /// Prefers the object named UICamera. When that is absent, it falls back to the main camera's
    /// UICamera component, which is null if the main camera has none.
    /// </summary>
    private UICamera GetUICamera()
    {
        GameObject go = GameObject.Find("UICamera");
        if (go != null)
            return go.GetComponent<UICamera>();
        // something wrong but gracefully handle it
        return m_MainCamera.GetComponent<UICamera>();
    }
    public override bool UpdateFramework()
    {
        // Returns true on every path. The panel is deactivated while CLHSNetwork.s_NumWWWCalls is
        // above zero and reactivated once the count is back to zero, which keeps its buttons out
        // of reach during a request.
        if (m_MainTitlePanel == null) return true;

        if (CLHSNetwork.s_NumWWWCalls > 0)
        {
            m_MainTitlePanel.SetActive(false);
            return true;
        }
        else
        {
            m_MainTitlePanel.SetActive(true);
        }

        if (Input.GetKey(KeyCode.Menu)) { return true; }

        return true;
    }
    /// <summary>
    /// Needs SceneIsLoaded to have run and StopMainTitle not to have run since, because
    /// m_TutorialFriendMatchPanel is dereferenced without a null check. While the tutorial panel is
    /// open, Back only closes it. Otherwise Back leaves for the character view.
    /// </summary>
    public override void ProcessEscape()
    {
        CGNGame.PlayBackButtonSound();

        // escape from friend match
        if (m_TutorialFriendMatchPanel.m_GameObject.activeInHierarchy)
        {
            TutorialFriendMatchCloseClicked();
        }

        // move to char view
        else
        {
            // This override also calls StopMainTitle, so the panel and music are released before
            // the character view starts.
            ClearAllSceneResources(false);
            CGNGame.s_Singleton.m_Value.m_CharViewFramework.StartFramework();
        }
    }

    /// <summary>
    /// The result is ignored, so any way of closing either practice message box leads into
    /// training.
    /// </summary>
    private void OnlyPracticeResult(CLHSUIDialog.EModalResult result)
    {
        GoSinglePlay();
    }

    public override void SceneIsLoaded()
    {
        base.SceneIsLoaded();

        // first locate UI root
        GameObject uiRoot = GameObject.Find("UI Root");
        if (uiRoot == null)
        {
            // Setup stops here before m_MainTitlePanel is assigned. UpdateFramework then keeps
            // returning early, because the panel stays null.
            throw new CLHSThrowCommon("UI Root not found.");
        }

        // load main title prefab and attach to UI root
        GameObject prefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/MainTitlePanel");
        if (prefab == null)
        {
            throw new CLHSThrowCommon("MainTitlePanel load failed");
        }
        m_MainTitlePanel = (GameObject)UnityEngine.Object.Instantiate(prefab);
        CLHSUtilFuncs.AttachToParentWithoutTransformChange(uiRoot, m_MainTitlePanel);

        // set ui camera
        GameObject ui_cam = GameObject.Find("UICamera");
        // Repeats the lookup and fallback of GetUICamera so the panel's anchors follow the same
        // camera that renders the UI.
        if (ui_cam != null)
            CLHSNGUIFuncs.SetUICameraToAllAnchors(m_MainTitlePanel, ui_cam.GetComponent<UICamera>());
        else
            // something wrong but gracefully handle it
            CLHSNGUIFuncs.SetUICameraToAllAnchors(m_MainTitlePanel, m_MainCamera.GetComponent<UICamera>());

        m_MainTitlePanel.SetActive(true);

        // Reset to Main Title Mode
        m_MainCamera.camera.enabled = false;
        CLHSNGUIFuncs.AddOrChangeALLGUIText(m_MainTitlePanel, GetUICamera(), CLHSNGUIFuncs.s_CurrentGUIFont);
        CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_MainTitlePanel);

        CGNCommon.ChangeLangAtlas(m_MainTitlePanel);

        // Starts hidden. NoFriendMatch(true) shows it, and TutorialFriendMatchCloseClicked or Back
        // hides it.
        m_TutorialFriendMatchPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_MainTitlePanel, "Tutorial_FriendBattlePanel");
        m_TutorialFriendMatchPanel.m_GameObject.SetActive(false);
        m_EventMessageGroup = CLHSUtilFuncs.FindTransformRecursively(m_MainTitlePanel.transform, "EventMsgGroup").gameObject;
        m_EventMessageLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_MainTitlePanel, "EventMsg");
        CLHSUIComponent<UIButton> buttonMultiPlay = CLHSUIComponent<UIButton>.CreateUIComponent(m_MainTitlePanel, "MultiPlayButton");
        m_RandomMatchGoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(buttonMultiPlay.m_GameObject, "Goldvalue");

        // Shows the same s_GameGold value that RandomPlayClicked compares against the saved gold.
        m_RandomMatchGoldLabel.m_Component.text = CGNGameSetting.s_GameGold.ToString();

        string dailyevent = null;
        string dailyeventdesc = null;
        // Maps the current daily event to a pair of out-string keys, a title and a detail. For
        // example, EVENT_GOLD2X gives "dailyevent_goldup" and "dailyevent_goldupdetail". Any value
        // without a case leaves both keys null, and the group is then hidden.
        switch (CGNGameSetting.GetCurrentDailyEvent())
        {
            case CGNGameSetting.EDailyEvent.EVENT_EXP2X:
                dailyevent = "dailyevent_expup";
                dailyeventdesc = "dailyevent_expupdetail";
                break;
            case CGNGameSetting.EDailyEvent.EVENT_GOLD2X:
                dailyevent = "dailyevent_goldup";
                dailyeventdesc = "dailyevent_goldupdetail";
                break;
            case CGNGameSetting.EDailyEvent.EVENT_NUMITEM:
                dailyevent = "dailyevent_itemup";
                dailyeventdesc = "dailyevent_itemupdetail";
                break;
            case CGNGameSetting.EDailyEvent.EVENT_EMBLEM2X:
                dailyevent = "dailyevent_emblemup";
                dailyeventdesc = "dailyevent_emblemupdetail";
                break;
            case CGNGameSetting.EDailyEvent.EVENT_MORE_RANKBOOST:
                dailyevent = "dailyevent_rankup";
                dailyeventdesc = "dailyevent_rankupdetail";
                break;
            case CGNGameSetting.EDailyEvent.EVENT_LOTTERY:
                dailyevent = "dailyevent_lottery";
                dailyeventdesc = "dailyevent_lotterydetail";
                break;
            case CGNGameSetting.EDailyEvent.EVENT_CARDPOWERUP:
                dailyevent = "dailyevent_cardpowerup";
                dailyeventdesc = "dailyevent_cardpowerupdetail";
                break;
            case CGNGameSetting.EDailyEvent.EVENT_HOT7:
                dailyevent = "dailyevent_hot7";
                dailyeventdesc = "dailyevent_hot7detail";
                break;
            default:
                break;
        }

        if (dailyevent == null)
        {
            m_EventMessageGroup.SetActive(false);
        }
        else
        {
            CLHSOutStringManager ost = CLHSOutStringManager.s_Singleton;
            m_EventMessageGroup.SetActive(true);
            // The square-bracket hex codes are NGUI colour tags, and \r\n puts the detail on a
            // second line. The result reads as the localized "todayevent" text, a colon, the event
            // title, then the detail below.
            m_EventMessageLabel.m_Component.text = string.Format("{0}: [FF80FF]{1}\r\n[80FF80]{2}", ost.GetOutString("todayevent"), ost.GetOutString(dailyevent), ost.GetOutString(dailyeventdesc));
        }

        // Release builds remove the RoundCheck toggle. Debug builds set it to match the current
        // round setting, which OneRoundActivated changes when the toggle is used.
        GameObject roundcheck = GameObject.Find("RoundCheck");
        if (roundcheck != null)
        {
            if (!UnityEngine.Debug.isDebugBuild)
                CLHSUtilFuncs.DestroyGameObject(ref roundcheck);
            else
                // debug
                roundcheck.GetComponent<UIToggle>().value = CGNStageBase.s_MinRounds == 1;
        }
        // The reset button survives only in debug builds. ResetButtonClick checks isDebugBuild
        // again as well.
        if (!UnityEngine.Debug.isDebugBuild)
        {
            GameObject resetbutton = GameObject.Find("ResetSaveButton");
            if (resetbutton != null)
                CLHSUtilFuncs.DestroyGameObject(ref resetbutton);
        }

        // make function
        if (CGNGame.s_OnlyPracticeWhenNoSocial && !CGNRankingManager.s_IsSocialEnabled)
        {
            CLHSNGUIMessageBox.StrParam sp = new CLHSNGUIMessageBox.StrParam();
            sp.Init();
            sp.m_UICamera = GetUICamera();
            sp.m_Z = -100;
            sp.m_Width = 350;
            sp.m_Height = 200;
            sp.m_Color = Color.white;
            sp.m_Modal = true;
            sp.m_ConfirmButton = true;
            // With this flag set, the first argument to ShowMessage is an out-string key rather
            // than display text.
            sp.m_ConvertToOutString = true;
            CLHSNGUIMessageBox.ShowMessage("onlypracticenosocial", sp, OnlyPracticeResult, null);
        }
        else if ((int)CGNGame.s_Singleton.m_Value.m_SaveData.m_Level < 10 && !CGNSaveData.s_TrainingPlayed && !m_GoFriendMatch)
        {
            CLHSNGUIMessageBox.StrParam sp = new CLHSNGUIMessageBox.StrParam();
            sp.Init();
            sp.m_UICamera = GetUICamera();
            sp.m_Z = -100;
            sp.m_Width = 350;
            sp.m_Height = 200;
            sp.m_Color = Color.white;
            sp.m_Modal = true;
            sp.m_ConfirmButton = true;
            sp.m_ConvertToOutString = true;
            CLHSNGUIMessageBox.ShowMessage("onlypracticefirst", sp, OnlyPracticeResult, null);
        }
    }
    /// <summary>
    /// The base class clears first, then the title-specific UI and music are released.
    /// </summary>
    public override void ClearAllSceneResources(bool notClearRunningSprites)
    {
        base.ClearAllSceneResources(notClearRunningSprites);

        StopMainTitle();
    }
    /// <summary>
    /// GoSinglePlay, RandomPlayClicked and GoFriendMatch call this directly through the game
    /// singleton before starting a battle. The sub-component references are dropped before the
    /// panel that owns them is destroyed.
    /// </summary>
    public void StopMainTitle()
    {
        // destroy gui sub
        m_TutorialFriendMatchPanel = null;
        m_EventMessageLabel = null;
        m_EventMessageGroup = null;
        m_RandomMatchGoldLabel = null;
        CLHSUtilFuncs.DestroyGameObject(ref m_MainTitlePanel);

        if (m_SelectModeMusic != null) m_SelectModeMusic.Stop();
        m_SelectModeMusic = null;
    }

    private void NoFriendMatchResult(CLHSUIDialog.EModalResult result)
    {

    }
    /// <summary>
    /// When showmsg is false, nothing happens. When it is true, the tutorial panel is shown, which
    /// requires SceneIsLoaded to have created it.
    /// </summary>
    public void NoFriendMatch(bool showmsg)
    {
        if (!showmsg)
        {
            return;
        }

        m_TutorialFriendMatchPanel.m_GameObject.SetActive(true);
    }

    public void TutorialFriendMatchCloseClicked()
    {
        m_TutorialFriendMatchPanel.m_GameObject.SetActive(false);
    }
    /// <summary>
    /// A paid random match goes ahead when a room name is already remembered or the gold covers
    /// s_GameGold. Otherwise the player is sent to the character view with m_GameSelectBilling set.
    /// For example, with a cost of 100 and 80 gold, no remembered room gives the character view,
    /// while a remembered room name starts the match anyway.
    /// </summary>
    public void RandomPlayClicked()
    {
        // charge game
        if (String.IsNullOrEmpty(CLHSNetworkPlayerManagerBase.s_LastConnectedRoomName) &&
            (int)CGNGame.s_Singleton.m_Value.m_SaveData.m_Gold < (int)CGNGameSetting.s_GameGold)
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
                CGNCharUI.s_Singleton.m_Value.m_GameSelectBilling = true;

            ClearAllSceneResources(false);
            CGNGame.s_Singleton.m_Value.m_CharViewFramework.StartFramework();
        }
        else
        {
            try
            {
                CGNGame.s_Singleton.m_Value.m_MainTitleFramework.StopMainTitle();
                CGNGame.s_Singleton.m_Value.m_BattleModeFramework.m_CreatingGameType = CGNStageBase.EGameType.GAME_RANDOM;
                CGNGame.s_Singleton.m_Value.m_BattleModeFramework.StartFramework();
            }
            catch (Exception e)
            {
                CLHSThrowCommon.Set(e);
            }
        }
    }

    /// <summary>
    /// Leaves without doing anything when s_MyUserIndex is 0, when practice-only mode is active
    /// without social features, or when a battle framework is already enabled. The search runs as a
    /// coroutine on the shared master behaviour, and the try block covers only starting it.
    /// </summary>
    public void FriendMatchClicked(bool showmsg)
    {
        if (CLHSNetworkPlayerManagerBase.s_MyUserIndex == 0) return;
        if (CGNGame.s_OnlyPracticeWhenNoSocial && !CGNRankingManager.s_IsSocialEnabled) return;

        if (CGNGame.s_Singleton.m_Value.m_BattleModeFramework.m_Enabled) return;

        try
        {
            CGNTeamManagerBase tm = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

            CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
                CLHSFrameworkBase.FrameworkCoroutine(tm.FriendMatchFind(showmsg)));
        }
        catch (Exception e)
        {
            CLHSThrowCommon.Set(e);
        }
    }
    /// <summary>
    /// Ignored while a battle runs. When the character view is active, m_GoFriendMatch is held true
    /// across GoMainTitle(true) so that title setup skips the practice prompt, and it is cleared
    /// right after StopMainTitle. The stored room name also lets a later RandomPlayClicked skip its
    /// gold check.
    /// </summary>
    public void GoFriendMatch(String masterip, String roomname)
    {
        if (CGNGame.s_Singleton.m_Value.m_BattleModeFramework.m_Enabled) return;

        if (CGNGame.s_Singleton.m_Value.m_CharViewFramework.m_Enabled)
        {
            m_GoFriendMatch = true;
            CGNGame.s_Singleton.m_Value.m_CharViewFramework.GoMainTitle(true);
        }
        CGNGame.s_Singleton.m_Value.m_MainTitleFramework.StopMainTitle();
        m_GoFriendMatch = false;

        CLHSNetworkPlayerManagerBase.s_LastConnectedMasterServerIP = masterip;
        CLHSNetworkPlayerManagerBase.s_LastConnectedRoomName = roomname;
        CGNGame.s_Singleton.m_Value.m_BattleModeFramework.m_CreatingGameType = CGNStageBase.EGameType.GAME_FRIENDMATCH;
        CGNGame.s_Singleton.m_Value.m_BattleModeFramework.m_PlayingFriend = null;
        CGNGame.s_Singleton.m_Value.m_BattleModeFramework.StartFramework();
    }
    public override void Render()
    {
        if (CLHSFrameworkBase.s_CurrentLoadSceneFramework != null)
        {
            return;
        }
    }
    /// <summary>
    /// Draws only while a scene load is in progress. An open modal window suppresses the black
    /// full-screen overlay and the loading indicator so that the window stays visible.
    /// </summary>
    public override void DrawGUI()
    {
        if (CLHSFrameworkBase.s_CurrentLoadSceneFramework != null)
        {
            if (CLHSNGUIModalWindowBase.s_CurrentModalWindow != null)
            {
                return;
            }
            GUI.DrawTexture(CLHSCommonDatum.s_FullScreenRect, CLHSCommonDatum.s_BlackTexture, ScaleMode.StretchToFill, false);
            CGNGame.ShowOnGUILoading();
            return;
        }
    }
}

// ========================================================================
//  GNMainTitleNGUIEvent
// ========================================================================
public class GNMainTitleNGUIEvent : MonoBehaviour
{

    public GNMainTitleNGUIEvent()
    {

    }

    public void Start()
    {

    }

    /// <summary>
    /// Unlike the queue-based event classes, these handlers call the framework immediately during
    /// the NGUI event.
    /// </summary>
    public void OnSinglePlayClick()
    {
        CGNMainTitleFramework.GoSinglePlay();
    }
    public void OnMultiPlayClick()
    {
        CGNGame.s_Singleton.m_Value.m_MainTitleFramework.RandomPlayClicked();
    }
    public void OnFriendPlayClick()
    {
        CGNGame.s_Singleton.m_Value.m_MainTitleFramework.FriendMatchClicked(true);
    }


    public void OnTutorialFriendMatchCloseClick()
    {
        CGNGame.s_Singleton.m_Value.m_MainTitleFramework.TutorialFriendMatchCloseClicked();
    }

    public void ResetButtonClick()
    {
        if (Debug.isDebugBuild)
        {
            CGNTeamManagerBase tm = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

            CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
                CLHSFrameworkBase.FrameworkCoroutine(tm.ResetSex()));
        }
    }

    /// <summary>
    /// Reads the toggle that sent the event. Checked gives matches of 1 to 2 rounds, and unchecked
    /// gives 5 to 10. SceneIsLoaded uses s_MinRounds == 1 to set the toggle's initial state.
    /// </summary>
    public void OneRoundActivated()
    {
        if (Debug.isDebugBuild)
        {
            if (UIToggle.current.value)
            {
                CGNStageBase.s_MinRounds = 1;
                CGNStageBase.s_MaxRounds = 2;
            }
            else
            {
                CGNStageBase.s_MinRounds = 5;
                CGNStageBase.s_MaxRounds = 10;
            }
        }
    }
}

// ========================================================================
//  Option
// ========================================================================
public class GNOptionNGUIEvent : MonoBehaviour
{
    private CLHSEventFuncQueue m_Queue = new CLHSEventFuncQueue();

    public GNOptionNGUIEvent()
    {
    }

    public void Start()
    {
    }

    public void FixedUpdate()
    {
        m_Queue.Update();
    }
    public void OnApplicationPause(bool paused)
    {
        m_Queue.ClearQueue();
    }
    public void OnDestroy()
    {
        m_Queue.ClearQueue();
    }

    public void OnBackClick()
    {
        // Queues the static escape handler so that Back is processed in FixedUpdate, like the
        // other queued clicks.
        m_Queue.Add(CLHSFrameworkBase.EscapeClicked);
    }
    public void OnCameraClick()
    {
        // The name is a fixed prefix followed by a date and time stamp: a four-digit year,
        // two-digit month, day, hour, minute and second, and three-digit milliseconds, all taken
        // from local time. Two shots taken in the same millisecond get the same name.
        DateTime now = DateTime.Now;
        String fname = String.Format("FinalDuelScreenShots/{0}_{1:D4}{2:D2}{3:D2}_{4:D2}{5:D2}{6:D2}_{7:d3}", "FinalDuel",
            now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);

        StartCoroutine(ScreenshotManager.Save(fname));
    }
}

// =============================================================
public abstract class CGNAchievementBase : CLHSAchievementBase
{
    /// <summary>
    /// CheckAchievement receives these values as a raw int and casts it back to ECode.
    /// </summary>
    public enum ECode
    {
        CODE_NONE = 0,
        CODE_WIN = 1,
        CODE_LOSE = 2,
        CODE_DRAW = 3,
        CODE_ABONDON = 4,
    }

    /// <summary>
    /// These default reward amounts are set per subclass. The amounts actually sent through
    /// OnReward are computed separately in each _GiveAllAwards.
    /// </summary>
    public int m_RewardEmblem = 0;
    public int m_RewardGold = 0;
    public int[] m_aRewardItems = null;
    /// <summary>
    /// Holds one slot per one-time shop item, CGNShopItem.c_NumOneTimeItems in total. Subclasses
    /// fill every slot with the same count.
    /// </summary>
    public int[] m_aRewardOneItems = new int[CGNShopItem.c_NumOneTimeItems];

    public CGNAchievementBase(CLHSAchievementManager aman, string name, string title)
        : base(aman, name, title)
    {
        // gold/emblem must be explictly accepted
        m_ImmediatlyAward = false;
    }

    /// <summary>
    /// Calls aman.Clear before registering the five achievements in a fixed order.
    /// </summary>
    public static void SetupAchievements(CLHSAchievementManager aman)
    {
        aman.Clear();

        aman.AddAchievement(new CGNAchievementMultiPlay20(aman));
        aman.AddAchievement(new CGNAchievementMultiPlay100(aman));
        aman.AddAchievement(new CGNAchievementRandomPerfectGame(aman));
        aman.AddAchievement(new CGNAchievementRandomSerialWin3(aman));
        aman.AddAchievement(new CGNAchievementRandomSerialWin10(aman));
    }

    protected bool IsMultiPlay(CGNStageBase stage)
    {
        return true;
    }
    protected bool IsRandomMatch(CGNStageBase stage)
    {
        return true;
    }
}

public class CGNAchievementManager : CLHSAchievementManager
{
    /// <summary>
    /// Takes gold and points, then four item id and count pairs. Every _GiveAllAwards shown invokes
    /// OnReward without a null check, so it must be assigned before any award is given.
    /// </summary>
    public delegate void RewardFunc(int gold, int point, int item1, int num1, int item2, int num2, int item3, int num3, int item4, int num4);
    public RewardFunc OnReward;

    public CGNAchievementManager(string name)
        : base(name)
    {
    }
}

public abstract class CGNAchievementMultiPlayBase : CGNAchievementBase
{
    public CGNAchievementMultiPlayBase(CLHSAchievementManager aman, string name, string title)
        : base(aman, name, title)
    {
        m_ResetReachedType = EResetReachedType.TYPE_DAY;
    }

    /// <summary>
    /// Wins, losses and draws all count. parameters[0] must be a CGNStageBase and parameters[1] a
    /// boxed int, or the cast throws. For example, with a target of 20, a count of 19 returns false
    /// and 20 returns true.
    /// </summary>
    public override bool CheckAchievement(int code, List<object> parameters)
    {
        switch ((ECode)code)
        {
            case ECode.CODE_WIN:
            case ECode.CODE_LOSE:
            case ECode.CODE_DRAW:
                {
                    if (!IsMultiPlay((CGNStageBase)parameters[0])) return false;
                    int num = (int)parameters[1];
                    return num >= m_TargetScore;
                }
            default:
                return false;
        }
    }

    /// <summary>
    /// Progress is the saved total of multiplayer games, read live rather than kept in the
    /// achievement.
    /// </summary>
    public override int GetCurrentProgress()
    {
        return (int)CGNGame.s_Singleton.m_Value.m_SaveData.m_NumMultiplayGames;
    }
}

// ========================================================================
public class CGNAchievementMultiPlay20 : CGNAchievementMultiPlayBase
{
    public CGNAchievementMultiPlay20(CLHSAchievementManager aman)
        : base(aman, "multi20", "arch_multi20")
    {
        m_TargetScore = 20;
        m_RewardGold = 100;
    }
    /// <summary>
    /// Gold scales with the number of pending awards. For example, 2 pending awards send 100 gold
    /// and nothing else.
    /// </summary>
    protected override void _GiveAllAwards()
    {
        ((CGNAchievementManager)m_Owner).OnReward(50 * m_CurrentData.m_RemainedAwardCount,
            0,
            0, 0,
            0, 0,
            0, 0,
            0, 0);
    }
}

public class CGNAchievementMultiPlay100 : CGNAchievementMultiPlayBase
{
    public CGNAchievementMultiPlay100(CLHSAchievementManager aman)
        : base(aman, "multi100", "arch_multi100")
    {
        m_TargetScore = 100;
        m_RewardGold = 500;
        for (int i = 0; i < m_aRewardOneItems.Length; i++)
            m_aRewardOneItems[i] = 1;
    }
    /// <summary>
    /// Every amount scales with the pending count across four consecutive item ids starting at
    /// c_OneTimeItemBase. For example, 3 pending awards send 300 gold, 9000 points and 3 of each
    /// item.
    /// </summary>
    protected override void _GiveAllAwards()
    {
        int itemBase = CGNShopItem.c_OneTimeItemBase;
        ((CGNAchievementManager)m_Owner).OnReward(100 * m_CurrentData.m_RemainedAwardCount,
            3000 * m_CurrentData.m_RemainedAwardCount,
            itemBase, m_CurrentData.m_RemainedAwardCount,
            itemBase + 1, m_CurrentData.m_RemainedAwardCount,
            itemBase + 2, m_CurrentData.m_RemainedAwardCount,
            itemBase + 3, m_CurrentData.m_RemainedAwardCount);
    }
}

public class CGNAchievementRandomPerfectGame : CGNAchievementBase
{
    public CGNAchievementRandomPerfectGame(CLHSAchievementManager aman)
        : base(aman, "randperfgame", "arch_randperfgame")
    {
        m_ResetReachedType = EResetReachedType.TYPE_DAY;
        m_TargetScore = 1;
        for (int i = 0; i < m_aRewardOneItems.Length; i++)
            m_aRewardOneItems[i] = 1;
    }
    /// <summary>
    /// Only wins qualify. The stage must be on round 3 with the totals 3 and 0 in either order, so
    /// a 3 to 1 result returns false.
    /// </summary>
    public override bool CheckAchievement(int code, List<object> parameters)
    {
        if (code != (int)ECode.CODE_WIN) return false;

        CGNStageBase aStage = (CGNStageBase)parameters[0];

        if (!IsRandomMatch(aStage)) return false;

        // only 3 vs 0 games
        if (aStage.m_CurrentInfo.m_CurrentRound == 3)
        {
            if ((aStage.m_TotalFirstScore.m_TotalScore == 3 && aStage.m_TotalLastScore.m_TotalScore == 0) ||
                (aStage.m_TotalFirstScore.m_TotalScore == 0 && aStage.m_TotalLastScore.m_TotalScore == 3))
            {
                return true;
            }
        }

        return false;
    }
    protected override void _GiveAllAwards()
    {
        // Declared const, so CGNShopItem.c_OneTimeItemBase must be a compile-time constant.
        const int itemBase = CGNShopItem.c_OneTimeItemBase;
        ((CGNAchievementManager)m_Owner).OnReward(0,
            0,
            itemBase, m_CurrentData.m_RemainedAwardCount,
            itemBase + 1, m_CurrentData.m_RemainedAwardCount,
            itemBase + 2, m_CurrentData.m_RemainedAwardCount,
            itemBase + 3, m_CurrentData.m_RemainedAwardCount);
    }

    /// <summary>
    /// The target is a single game, so no running count is reported.
    /// </summary>
    public override int GetCurrentProgress()
    {
        return 0;
    }
}

public abstract class CGNAchievementRandomSerialWinBase : CGNAchievementBase
{
    public CGNAchievementRandomSerialWinBase(CLHSAchievementManager aman, string name, string title)
        : base(aman, name, title)
    {
        m_ResetReachedType = EResetReachedType.TYPE_DAY;
    }
    /// <summary>
    /// Same shape as the multiplayer check, but wins only, with the count read from parameters[2]
    /// as a boxed int.
    /// </summary>
    public override bool CheckAchievement(int code, List<object> parameters)
    {
        if (code != (int)ECode.CODE_WIN) return false;

        if (!IsRandomMatch((CGNStageBase)parameters[0])) return false;

        // parameters[2] is serial win count
        int score = (int)parameters[2];
        return score >= m_TargetScore;
    }

    public override int GetCurrentProgress()
    {
        return (int)CGNGame.s_Singleton.m_Value.m_SaveData.m_NumSerialWins;
    }
}

public class CGNAchievementRandomSerialWin3 : CGNAchievementRandomSerialWinBase
{
    public CGNAchievementRandomSerialWin3(CLHSAchievementManager aman)
        : base(aman, "randserwin3", "arch_randserwin3")
    {
        m_TargetScore = 3;
        m_RewardGold = 200;
    }
    /// <summary>
    /// For example, 1 pending award sends 100 gold and no points or items.
    /// </summary>
    protected override void _GiveAllAwards()
    {
        ((CGNAchievementManager)m_Owner).OnReward(100 * m_CurrentData.m_RemainedAwardCount,
            0,
            0, 0,
            0, 0,
            0, 0,
            0, 0);
    }
}

public class CGNAchievementRandomSerialWin10 : CGNAchievementRandomSerialWinBase
{
    public CGNAchievementRandomSerialWin10(CLHSAchievementManager aman)
        : base(aman, "randserwin10", "arch_randserwin10")
    {
        m_TargetScore = 10;
        m_RewardGold = 1000;
        for (int i = 0; i < m_aRewardOneItems.Length; i++)
            m_aRewardOneItems[i] = 2;
    }
    /// <summary>
    /// Item counts are twice the pending count. For example, 2 pending awards send 400 gold, 10000
    /// points and 4 of each of the four items.
    /// </summary>
    protected override void _GiveAllAwards()
    {
        int itemBase = CGNShopItem.c_OneTimeItemBase;
        ((CGNAchievementManager)m_Owner).OnReward(200 * m_CurrentData.m_RemainedAwardCount,
            5000 * m_CurrentData.m_RemainedAwardCount,
            itemBase, m_CurrentData.m_RemainedAwardCount * 2,
            itemBase + 1, m_CurrentData.m_RemainedAwardCount * 2,
            itemBase + 2, m_CurrentData.m_RemainedAwardCount * 2,
            itemBase + 3, m_CurrentData.m_RemainedAwardCount * 2);
    }
}
