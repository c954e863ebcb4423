/*
 * Runs the battle screen as one framework: it makes sure the Ground scene is loaded, builds a
 * fresh CGNStageClient once the scene is ready, and then steps, renders and draws that stage each
 * frame. SceneIsLoaded sets m_StartCounter to 1, so the stage is set up and started on the next
 * full-timer update. Until then LateUpdateFramework skips the stage and DrawGUI shows a black
 * loading screen. Leaving goes through ReturnToCharView, which either asks through a modal dialog
 * or tears down at once in _ReturnToCharView: disconnect, dispose the stage and resources, remove
 * this framework and start the character view.
 */
using UnityEngine;

using TALDELOR;

public class CGNBattleModeFramework : CLHSFrameworkBase
{
    #region Members
    /// <summary>
    /// Assigned to every stage that SceneIsLoaded builds, so a change takes effect only on the next
    /// rebuild.
    /// </summary>
    public CGNStageTemplate m_StageTemplate = null;
    public CGNStageClient m_Stage = null;
    
    /// <summary>
    /// Frames left before stage setup. SceneIsLoaded sets it to 1, and the next TIMER_ALL update
    /// takes it to 0 and runs SetupFromScene and Start.
    /// </summary>
    int m_StartCounter = 0;
    /// <summary>
    /// Seconds of start pause. While it is positive, UpdateFramework counts it down by
    /// CLHSTime.s_DeltaTime and returns false, and LateUpdateFramework, Render and DrawGUI hold
    /// back the stage.
    /// </summary>
    float m_StartPauseTime = 0.0f;
    public bool m_SaveLoaded = false;
    /// <summary>
    /// Game type for the next stage that SceneIsLoaded builds; GAME_FRIENDMATCH also fills the
    /// stage's two game-type parameters.
    /// </summary>
    public CGNStageBase.EGameType m_CreatingGameType = CGNStageBase.EGameType.GAME_STORY;
	/// <summary>
	/// Its m_ID becomes the second friend-match parameter; null gives an empty string.
	/// </summary>
	public CGNRankingPlayer m_PlayingFriend = null;

    public CLHSUIComponent<UIPanel> m_OptionPanel = null;
    private CLHSUIComponent<UIButton> m_BackButton = null;
    /// <summary>
    /// The open quit or abandon dialog, or null; NewGameQuestionFunc and CloseQuitDialog clear it.
    /// </summary>
    public CLHSNGUIMessageBox m_QuitDialog = null;
	#endregion

	#region	Constructor and Destructor
    public CGNBattleModeFramework()
    {
        m_NoCameraSpriteRotation = true;
    }
    #endregion

    /// <summary>
    /// Drops any running stage and the save flag before switching, so the stage rebuilt by
    /// SceneIsLoaded starts from nothing.
    /// </summary>
    public bool CreateBattleMode(CLHSIndexedString stagename)
    {
        m_SaveLoaded = false;
        {
            if (m_Stage != null)
            {
                m_Stage.Dispose();
            }
            m_Stage = null;
        }

        return ChangeBattleMode(stagename);
    }

    public bool LoadAndResumeGame()
    {
        return false;
    }

    public bool SaveGame()
    {
        return false;
    }

    public void StartLoadedStage()
    {
    }	

    /// <summary>
    /// Every stage runs in the Ground scene. If that scene is already the loaded level,
    /// SceneIsLoaded runs at once instead of reloading it; otherwise LoadScene loads it first.
    /// Returns true in both cases.
    /// </summary>
    public bool ChangeBattleMode(CLHSIndexedString stagename)
    {
        if (Application.loadedLevelName != "Ground")
        {
            LoadScene("SCENE/Ground");
        }
        else
        {
            SceneIsLoaded();
        }

        return true;
    }

    protected override void Start()
    {
        // Event functions still queued from the previous screen are dropped before the stage is
        // built.
        CLHSEventFuncQueue.ClearAllQueues();

        // The {0:00} format pads 0 to two digits, giving "Stage00".
        CreateBattleMode(string.Format("Stage{0:00}", 0));
    }

    /// <summary>
    /// Rebuilds the stage in the scene that is already loaded. SceneIsLoaded disposes the old stage
    /// and sets m_StartCounter again, so a restart goes through the same one-frame setup as a first
    /// start.
    /// </summary>
    public void RestartGame()
    {
        SceneIsLoaded();
    }

    /// <summary>
    /// The forced return disposes the stage and hands control to the character view;
    /// ClearAllSceneResources then finds no stage and clears the managers again.
    /// </summary>
    public override void Dispose()
    {
        _ReturnToCharView(true);

        ClearAllSceneResources(true);
    }

    /// <summary>
    /// The option panel and back button are set active before their references are dropped, so
    /// their objects are left visible. A second call finds both null.
    /// </summary>
    public void DisposeResources()
    {
        m_2DObjectManager.Clear(false);
        m_SpriteManager.Clear(false);
        m_EffectManager.Clear();
        m_SoundManager.Clear();

        if (m_OptionPanel != null)
        {
            m_OptionPanel.m_GameObject.SetActive(true);
        }
        m_OptionPanel = null;

        if (m_BackButton != null)
        {
            m_BackButton.m_GameObject.SetActive(true);
        }
        m_BackButton = null;

        Resources.UnloadUnusedAssets();
    }

    private void _ReturnToCharView(bool force)
    {
        _ReturnToCharView(CGNCharUI.EWindowType.WINDOW_NONE, force);

    }

    /// <summary>
    /// In multiplayer, a call that is not forced while the stage is neither at total result nor
    /// waiting for players only asks the virtual server to run the total result, then returns, so
    /// the results show first. Otherwise it disconnects, deletes a friend match that is still
    /// waiting, passes the lottery count on, disposes the stage and resources, removes this
    /// framework and every one after it, and starts the character view.
    /// </summary>
    private void _ReturnToCharView(CGNCharUI.EWindowType charuitype, bool force)
    {
        if (m_OptionPanel != null)
        {
            m_OptionPanel.m_GameObject.SetActive(true);
        }

        if (m_Stage != null && m_Stage.IsMultiPlay())
        {
            if (!force)
            {
                if (m_Stage != null && m_Stage.m_Status != CGNStageBase.EStatus.STATUS_TOTALRESULT &&
                    m_Stage.m_Status != CGNStageBase.EStatus.STATUS_WAITFORIN)
                {
					((CGNStageClientAddonSingle)m_Stage.m_Addon).m_VirtualServer.ProcessTotalResult(true);
                    return;
                }
            }
            else
            {
                if (PhotonNetwork.connected && !force && m_Stage != null && m_Stage.m_Status != CGNStageBase.EStatus.STATUS_TOTALRESULT &&
                    m_Stage.m_Status != CGNStageBase.EStatus.STATUS_WAITFORIN)
                {
                    m_Stage.m_IsAbandoning = true;

                    ((CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value).SendAbandonPacket(m_Stage.m_MyKeeper.m_Owner);
                    return;
                }
            }
        }

        if (m_BackButton != null)
        {
            m_BackButton.m_GameObject.SetActive(true);
        }

        // These calls run for single play too. The Yes path of NewGameQuestionFunc backs up the
        // connection infos before they are cleared here.
        CLHSNetworkPlayerManagerBase.Disconnect();
        CLHSNetworkPlayerManagerBase.ResetLastConnectedInfos();

        // The friend-match delete runs as a coroutine on s_MasterBehaviour, not on this framework,
        // which is removed a few lines below.
        if (m_Stage != null && m_Stage.m_GameType == CGNStageBase.EGameType.GAME_FRIENDMATCH && m_Stage.m_Status == CGNStageBase.EStatus.STATUS_WAITFORIN)
        {
            CGNTeamManagerBase teamManager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
            s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(teamManager.FriendMatchDelete()));
        }

        if (m_Stage != null)
        {
            // The lottery count is copied while the stage still holds it, before Dispose.
            CGNGame.s_Singleton.m_Value.m_CharViewFramework.m_NumLotteriesWhenCharUIShow = m_Stage.m_NumLotteriesAfterTotalResult;

            m_Stage.SetCameraRotation(Quaternion.identity);
            m_Stage.Dispose();
        }
        m_Stage = null;

        DisposeResources();
        CLHSFrameworkBase.RemoveFrameworksThatAndAfter(this);
        CGNGame.s_Singleton.m_Value.m_CharViewFramework.StartFramework(charuitype);
    }

    /// <summary>
    /// Always WINDOW_SPECIAL, so every return path that uses it opens that window.
    /// </summary>
    private CGNCharUI.EWindowType GetShowingCharWindowType()
    {
        return CGNCharUI.EWindowType.WINDOW_SPECIAL;
    }

    /// <summary>
    /// Acts on the quit dialog's answer. No restarts the stage in place. Yes returns without
    /// forcing, so an unfinished multiplayer match goes to total result first. Any other result,
    /// such as the MR_CANCEL sent by CloseQuitDialog, shows the battle panel again unless the stage
    /// is at total result.
    /// </summary>
    private void NewGameQuestionFunc(CLHSUIDialog.EModalResult result)
    {
        m_QuitDialog = null;

        if (m_OptionPanel != null)
        {
            m_OptionPanel.m_GameObject.SetActive(true);
        }

        if (result == CLHSUIDialog.EModalResult.MR_NO)
        {
            RestartGame();
        }
        else if (result == CLHSUIDialog.EModalResult.MR_YES)
        {
            if (m_Stage != null)
            {
                m_Stage.BackupAndResetLastConnectedInfos();
            }
            else
            {
                CLHSNetworkPlayerManagerBase.ResetLastConnectedInfos();
            }
            _ReturnToCharView(GetShowingCharWindowType(), false);
        }
        else if (m_QuitDialog == null || m_QuitDialog.m_Parameter.m_CancelButton)
        {
            if (m_Stage != null && m_Stage.m_Status != CGNStageBase.EStatus.STATUS_TOTALRESULT)
            {
                m_Stage.m_BattlePanel.SetActive(true);
            }
        }
        else
        {
            _ReturnToCharView(GetShowingCharWindowType(), false);
        }
    }

    /// <summary>
    /// Shared by escape, the back button and total-result quit. Forced calls, no stage, or a stage
    /// at total result or waiting for players leave at once. Otherwise a modal dialog asks first.
    /// </summary>
    public void ReturnToCharView(bool force)
    {
        if (force || m_Stage == null || m_Stage.m_Status == CGNStageBase.EStatus.STATUS_TOTALRESULT ||
            m_Stage.m_Status == CGNStageBase.EStatus.STATUS_WAITFORIN)
        {
            _ReturnToCharView(GetShowingCharWindowType(), true);
            return;
        }

        // Without an NGUI root the dialog cannot be shown, so it falls back to a forced return.
        UIRoot r = CLHSNGUIFuncs.FindUIRoot();

        if (r == null)
        {
            _ReturnToCharView(true);
            return;
        }

        if (m_Stage == null)
        {
            _ReturnToCharView(true);
            return;
        }

        bool isMultiplay = m_Stage.IsMultiPlay();

        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = m_Stage.m_UICamera.GetComponent<UICamera>();
        param.m_YesButtonText = CLHSOutStringManager.s_Singleton.GetOutString("quit");
        param.m_YesButton = true;
        param.m_NoButtonText = CLHSOutStringManager.s_Singleton.GetOutString("restart");
        // Restart is offered only in single play.
        param.m_NoButton = !isMultiplay;
        param.m_CancelButton = !isMultiplay || true || PhotonNetwork.connected && !string.IsNullOrEmpty(CLHSNetworkPlayerManagerBase.s_RoomName);

        param.m_X = 0.0f;
        param.m_Y = 0.0f;
        param.m_Width = 400.0f;
        param.m_Height = 200.0f;
        param.m_Modal = true;

        string message;
        // Multiplayer outside a friend match relabels Yes as abandon and asks the abandon
        // question; all other cases ask the quit question.
        if (param.m_CancelButton)
        {
            if (isMultiplay && m_Stage.m_GameType != CGNStageBase.EGameType.GAME_FRIENDMATCH)
            {
                param.m_YesButtonText = CLHSOutStringManager.s_Singleton.GetOutString("abandon");
                message = "abandonquestion";
            }
            else
            {
                message = "quitgamequestion";
            }
        }
        else
        {
            message = "quitgamequestion";
        }

        // Both panels stay hidden while the dialog is up; NewGameQuestionFunc shows the option
        // panel again.
        m_Stage.m_BattlePanel.SetActive(false);
        m_OptionPanel.m_GameObject.SetActive(false);

        m_QuitDialog = CLHSNGUIMessageBox.ShowMessage(message, param, NewGameQuestionFunc, null);
    }

    public void CloseQuitDialog(bool immediately)
    {
        if (m_QuitDialog != null)
        {
            if (immediately)
                m_QuitDialog.CloseImmediately(CLHSUIDialog.EModalResult.MR_CANCEL, true);
            else
                m_QuitDialog.Close(CLHSUIDialog.EModalResult.MR_CANCEL);

            m_QuitDialog = null;
        }
    }

    /// <summary>
    /// Runs only under the full timer status. Its first call after SceneIsLoaded sets up and starts
    /// the stage, and later calls step the stage and set the back button's visibility.
    /// </summary>
    public override bool UpdateFramework()
    {
        if (m_Stage == null)
        {
            return false;
        }

        if (m_StartPauseTime > 0.0f)
        {
            m_StartPauseTime -= CLHSTime.s_DeltaTime;
            if (m_StartPauseTime > 0.0f)
            {
                return false;
            }
        }

        if (m_TimeStatus == ETimerStatus.TIMER_ALL)
        {
            if (m_StartCounter > 0)
            {
                m_StartCounter--;
                if (m_StartCounter == 0)
                {
                    if (!m_Stage.SetupFromScene(m_SaveLoaded))
                    {
                        // If scene setup fails, the stage is dropped so later updates do not step a
                        // stage that never started.
                        m_Stage.Dispose();
                        m_Stage = null;
                        return false;
                    }

                    m_Stage.Start(m_SaveLoaded);
                }
                return true;
            }

            // Holding Menu skips the stage update for that frame but still reports the framework
            // as running.
            if (Input.GetKey(KeyCode.Menu))
            {
                return true;
            }

            m_Stage.Update();

            // The back button shows during play that is not the last replay, and on the total
            // result panel once its quit button is enabled. ProcessEscape reads this to decide
            // whether escape may leave.
            if ((m_Stage.m_Status != CGNStageBase.EStatus.STATUS_TOTALRESULT && !m_Stage.m_LastReplaying) ||
                (m_Stage.m_TotalResultPanel.activeInHierarchy && m_Stage.m_QuitButton.m_Component.isEnabled))
            {
                m_BackButton.m_GameObject.SetActive(true);
            }
            else
            {
                m_BackButton.m_GameObject.SetActive(false);
            }
        }

        return true;
    }

    /// <summary>
    /// Escape leaves only while the back button is visible, and then asks through ReturnToCharView
    /// without forcing.
    /// </summary>
    public override void ProcessEscape()
    {
        if (!m_BackButton.m_GameObject.activeInHierarchy)
        {
            return;
        }

        CGNGame.PlayBackButtonSound();
        ReturnToCharView(false);
    }

    /// <summary>
    /// Follows the gating of UpdateFramework: nothing happens during the start pause, and the stage
    /// gets no LateUpdate until m_StartCounter reaches 0.
    /// </summary>
    public override bool LateUpdateFramework()
    {
        if (m_StartPauseTime > 0.0f)
        {
            return false;
        }

        if (m_TimeStatus == ETimerStatus.TIMER_ALL)
        {
            if (m_StartCounter > 0)
            {
                return true;
            }

            if (m_Stage != null)
            {
                m_Stage.LateUpdate();
            }
        }

        return true;
    }

    /// <summary>
    /// Runs on each scene load and on RestartGame, and always builds a new stage that uses the
    /// single-play addon.
    /// </summary>
    public override void SceneIsLoaded()
    {
        base.SceneIsLoaded();

        m_OptionPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(null, "OptionPanel");
        m_BackButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_OptionPanel.m_GameObject, "BackButton");

        if (m_Stage != null)
        {
            m_Stage.Dispose();
        }
        // Unused assets are unloaded after the old stage is disposed, so its assets can be freed
        // before the new stage loads its own.
        Resources.UnloadUnusedAssets();

        m_Stage = new CGNStageClient(this, m_CreatingGameType);
        m_Stage.m_Addon = new CGNStageClientAddonSingle(m_Stage);

        if (m_CreatingGameType == CGNStageBase.EGameType.GAME_FRIENDMATCH)
        {
            m_Stage.m_GameTypeParam1 = CLHSNetworkPlayerManagerBase.s_MyUserIndex;
            m_Stage.m_GameTypeParam2 = (m_PlayingFriend != null)? m_PlayingFriend.m_ID : string.Empty;
        }

        m_Stage.m_Template = m_StageTemplate;

        // Setup is deferred: the next full-timer UpdateFramework takes this to 0 and calls
        // SetupFromScene and Start.
        m_StartCounter = 1;
    }

    public override void ClearAllSceneResources(bool notClearRunningSprites)
    {
        if (m_Stage != null)
        {
            m_Stage.Dispose();
        }
        m_Stage = null;

        DisposeResources();

        base.ClearAllSceneResources(notClearRunningSprites);
    }

    /// <summary>
    /// Draws nothing during a scene load, during the start pause, or while the stage has no keeper
    /// of its own.
    /// </summary>
    public override void Render()
    {
        if (s_CurrentLoadSceneFramework != null || m_StartPauseTime > 0.0f)
        {
            return;
        }

        if (m_Stage == null)
        {
            return;
        }

        if (m_Stage.m_MyKeeper == null)
        {
            return;
        }

        if (m_TimeStatus == ETimerStatus.TIMER_ALL)
        {
            m_Stage.CustomRender();
        }
    }

    /// <summary>
    /// While starting, loading or paused, it covers the screen with a black texture and the loading
    /// indicator, unless a modal window is open; otherwise the stage draws its own GUI.
    /// </summary>
    public override void DrawGUI()
    {
        if (m_StartCounter > 0 || s_CurrentLoadSceneFramework != null || m_StartPauseTime > 0.0f)
        {
            if (CLHSNGUIModalWindowBase.s_CurrentModalWindow != null)
            {
                return;
            }

            GUI.DrawTexture(CLHSCommonDatum.s_FullScreenRect, CLHSCommonDatum.s_BlackTexture, ScaleMode.StretchToFill, false);

            CGNGame.ShowOnGUILoading();
        }
        else
        {
            if (m_Stage == null)
            {
                return;
            }

            m_Stage.DrawGUI();
        }
    }
}
