/*
 * Runs a login and character screen as a framework. Start reuses or creates the UI object and
 * loads the "Ground" scene when another level is active. SceneIsLoaded arms a one-frame start
 * counter, which UpdateFramework consumes to call Init and begin a 2.5-second entry delay before
 * the login panel appears; after that, each update pumps the event queue, the UI timer and the UI
 * update coroutine. GoMainTitle leaves for another framework and ReturnToLogin rebuilds the screen
 * after resetting global state. Escape either quits or offers a quit dialog, and DrawGUI draws a
 * black loading overlay during transitions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGNCharViewFramework : TALDELOR.CLHSFrameworkBase
{
    private CGNCharUI m_CharUI;

    private bool m_IsQuitting = false;

    /// <summary>
    /// Set by the first non-forced GoMainTitle call, so a second call performs the transition;
    /// Start clears it.
    /// </summary>
    public bool m_IsClosing = false;
    /// <summary>
    /// Frames left before Init runs; SceneIsLoaded sets it to 1, so Init happens on the first
    /// update not blocked by pending network calls or a held Menu key.
    /// </summary>
    private int m_StartCounter = 0;

    /// <summary>
    /// Seconds left before the login panel shows; while positive, updates return early and escape
    /// treats the screen as the login stage.
    /// </summary>
    private float m_EntryTimer;

    public string m_ShowDailyBonusMessageWhenCharUIShow;
    public int m_NumLotteriesWhenCharUIShow;

    public TALDELOR.CLHSEventFuncQueue m_Queue = new TALDELOR.CLHSEventFuncQueue();

    private CGNCrowdControl m_CrowdControl = new CGNCrowdControl();

    /// <summary>
    /// Window type applied to the UI when Start runs, captured in StartFramework before the base
    /// start.
    /// </summary>
    private CGNCharUI.EWindowType m_StartWindowType;

    /// <summary>
    /// Picks which framework GoMainTitle starts: battle mode when true, main title otherwise.
    /// </summary>
    public bool m_GoBattle = false;

    public CGNCharViewFramework()
    {
        m_NoCameraSpriteRotation = true;
    }
    /// <summary>
    /// Does nothing while quitting; an unforced call first only marks closing and calls
    /// CheckMyEquips(false), and only a repeat or forced call disconnects and switches frameworks.
    /// </summary>
    public void GoMainTitle(bool force)
    {
        if (m_IsQuitting)
            return;

        if (force == false)
        {
            if (m_IsClosing == false)
            {
                m_IsClosing = true;
                m_CharUI.CheckMyEquips(false);
                return;
            }
        }

        m_IsClosing = false;

        TALDELOR.CLHSNetworkPlayerManagerBase.Disconnect();

        m_CharUI.Hide();

        // This framework and those after it are removed before the next framework starts.
        RemoveFrameworksThatAndAfter(this);

        m_CharUI.m_BackButton.m_GameObject.SetActive(true);

        if (m_GoBattle)
            CGNGame.s_Singleton.m_Value.m_BattleModeFramework.StartFramework();
        else
            CGNGame.s_Singleton.m_Value.m_MainTitleFramework.StartFramework();
    }

    public void StartCameraAnim()
    {
        Animation cam_anim = m_MainCamera.GetComponent<Animation>();
        if(cam_anim != null)
            cam_anim.Play("Login");
    }


    /// <summary>
    /// Stops both other frameworks, re-adds this one, tears down UI and cached templates, saves
    /// user data and resets static login and network flags; it then builds a fresh UI and calls
    /// SceneIsLoaded directly, which re-arms the start counter without loading a scene.
    /// </summary>
    public void ReturnToLogin()
    {
        CGNGame.s_Singleton.m_Value.m_MainTitleFramework.StopFramework();
        CGNGame.s_Singleton.m_Value.m_BattleModeFramework.StopFramework();

        if (TALDELOR.CLHSNGUIModalWindowBase.s_CurrentModalWindow != null)
        {
            TALDELOR.CLHSNGUIModalWindowBase.s_CurrentModalWindow.Dispose();
        }

        TALDELOR.CLHSFrameworkBase.AddAndEnableFramework(this);

        TALDELOR.CLHSEventFuncQueue.ClearAllQueues();

        if (m_CharUI != null)
        {
            // Equips are checked with true before the UI is disposed, as in the quit path.
            m_CharUI.CheckMyEquips(true);
            m_CharUI.Dispose();
        }
        ClearAllSceneResources(false);
        TALDELOR.CLHS3DObjectTemplate.ClearAll();
        TALDELOR.CLHS2DObjectTemplate.ClearAll();
        
        CGNGame.SaveUserData();

        ECPNManager.s_UserID = "0";

        TALDELOR.CLHSNetworkPlayerManagerBase.ResetNetworkData();

        CGNTeamManager_WebStore.s_BasicInfoSended = false;
        CGNTeamManager_ClientStore.s_BasicInfoSended = false;
        CGNTeamManager_ClientStore.s_BasicInfoReceivedFromServer = false;
        CGNRankingManager.s_IsSocialEnabled = false;

        TALDELOR.CLHSKakaoBase.s_KakaotalkLinked = false;

        CGNSaveData.s_PolicyConfirmed = false;

        TALDELOR.CLHSCommonDatum.MakeUID();

        m_CharUI = new CGNCharUI(this);

        SceneIsLoaded();

        this.StartCameraAnim();
    }

    public override void StartFramework()
    {
        StartFramework(CGNCharUI.EWindowType.WINDOW_NONE);
    }

    public void StartFramework(CGNCharUI.EWindowType wintype)
    {
        // Passing WINDOW_NONE keeps the existing UI's current window type, or WINDOW_NONE if no UI
        // exists yet.
        if (wintype != CGNCharUI.EWindowType.WINDOW_NONE)
            m_StartWindowType = wintype;
        else
            m_StartWindowType = (m_CharUI != null ? m_CharUI.m_WindowType : CGNCharUI.EWindowType.WINDOW_NONE);

        base.StartFramework();

    }

    protected override void Start()
    {
        TALDELOR.CLHSEventFuncQueue.ClearAllQueues();

        m_IsClosing = false;

        // An existing UI is simply shown again; a new one needs either a scene load or an
        // immediate SceneIsLoaded when "Ground" is already active.
        if (m_CharUI != null)
        {
            m_CharUI.m_WindowType = m_StartWindowType;
            m_CharUI.Show();
        }
        else
        {
            m_CharUI = new CGNCharUI(this);
            m_CharUI.m_WindowType = m_StartWindowType;

            if (Application.loadedLevelName != "Ground")
            {
                CGNGame.s_CustomLoadingProgressMsg = TALDELOR.CLHSOutStringManager.s_Singleton.GetOutString("inloadinglevel");
                LoadScene("SCENE/Ground");
            }
            else
            {
                SceneIsLoaded();
            }
        }
    }

    public override void Dispose()
    {
        m_Queue.ClearQueue();
        if (m_CharUI != null)
            m_CharUI.Dispose();
        m_CharUI = null;
        m_CrowdControl.Dispose();
    }

    public override bool UpdateFramework()
    {
        if (m_IsQuitting)
            return true;

        // Crowd control keeps updating whenever the character panel is not visible, including when
        // no UI exists.
        if (m_CharUI == null || m_CharUI.m_CharPanel == null || m_CharUI.m_CharPanel.activeInHierarchy == false)
            m_CrowdControl.Update(true);

        // While any web call is pending only the UI timer advances; the counter, entry timer and
        // queue wait.
        if (TALDELOR.CLHSNetwork.s_NumWWWCalls > 0)
        {
            if (m_CharUI != null)
                m_CharUI.UpdateTimer();
            return true;
        }

        if (Input.GetKey(KeyCode.Menu) == true)
        {
            return true;
        }

        if (m_StartCounter > 0)
        {
            m_StartCounter--;

            // Reaching zero starts the 2.5-second entry delay and initializes the UI; the loading
            // message is cleared on every counting frame.
            if (m_StartCounter == 0)
            {
                m_EntryTimer = 2.5f;
                m_CharUI.Init();
            }

            CGNGame.s_CustomLoadingProgressMsg = string.Empty;

            return true;
        }

        if (m_EntryTimer > 0)
        {
            // At 60 frames per second (delta about 0.0167) this takes about 150 frames; on the
            // frame it drops to zero or below, the login panel is shown and the same frame goes on
            // to pump the queue.
            m_EntryTimer -= TALDELOR.CLHSTime.s_DeltaTime;
            if (m_EntryTimer <= 0)
            {
                m_CharUI.m_LoginPanel.SetActive(true);
            }
            else
            {
                return true;
            }
        }

        m_Queue.Update();

        m_CharUI.UpdateTimer();

        // A new coroutine wrapping the UI update is started on every unblocked frame.
        TALDELOR.CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(FrameworkCoroutine(m_CharUI.Update()));

        return true;
    }

    public override bool UpdateInModalFramework()
    {
        if (m_IsQuitting)
            return true;

        m_CharUI.UpdateInModal();

        return true;
    }

    IEnumerator BackupUserDataToServer()
    {
        // Waits for the client store's backup coroutine to finish before quitting the game.
        CGNTeamManager_ClientStore clientstore = (CGNTeamManager_ClientStore)TALDELOR.CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
        yield return TALDELOR.CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(TALDELOR.CLHSFrameworkBase.FrameworkCoroutine(clientstore.BackupUserData()));
        CGNGame.s_Singleton.m_Value.QuitGame();
    }

    void QuitDlgFunc(TALDELOR.CLHSUIDialog.EModalResult result)
    {
        // Only Yes or OK act; any other result leaves the screen as it was.
        if (result == TALDELOR.CLHSUIDialog.EModalResult.MR_YES || result == TALDELOR.CLHSUIDialog.EModalResult.MR_OK)
        {
            // Set first so updates, escape and GoMainTitle all become no-ops while the backup
            // runs.
            m_IsQuitting = true;
            if (m_CharUI != null)
            {
                m_CharUI.CheckMyEquips(true);
                m_CharUI.m_CharPanel.SetActive(false);
            }

            TALDELOR.CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(FrameworkCoroutine(BackupUserDataToServer()));
            return;
        }
    }

    /// <summary>
    /// Escape order: close an open web panel; else destroy the UI message box and, during the entry
    /// or login stage, quit at once unless the login-touch or policy panel is showing; else require
    /// a visible back button and let CheckPopupClosed consume it; otherwise ask to quit. With no UI
    /// the dialog shows directly.
    /// </summary>
    public override void ProcessEscape()
    {
        if (m_IsQuitting)
            return;

        if (m_CharUI != null)
        {
            if (m_CharUI.m_WebPanel != null && m_CharUI.m_WebPanel.m_GameObject.activeInHierarchy)
            {
                CGNGame.PlayBackButtonSound();
                m_CharUI.CloseWebNotice();
                return;
            }
            m_CharUI.DestroyCharUIMessageBox();
            if (m_EntryTimer > 0 || m_CharUI.m_LoginPanel == null || m_CharUI.m_LoginPanel.activeInHierarchy)
            {
                if (m_CharUI.m_LoginTouchPanel != null && m_CharUI.m_LoginTouchPanel.m_GameObject.activeInHierarchy || m_CharUI.m_PolicyPanel != null && m_CharUI.m_PolicyPanel.m_GameObject.activeInHierarchy)
                    return;

                CGNGame.PlayBackButtonSound();
                CGNGame.s_Singleton.m_Value.QuitGame();
                return;
            }

            if (m_CharUI.m_BackButton == null || m_CharUI.m_BackButton.m_GameObject.activeInHierarchy == false)
                return;

            CGNGame.PlayBackButtonSound();

            if (m_CharUI.CheckPopupClosed() == true)
                return;
        }

        TALDELOR.CLHSNGUIMessageBox.StrParam strparam = new TALDELOR.CLHSNGUIMessageBox.StrParam();
        strparam.Init();

        strparam.m_UICamera = GameObject.Find("UICamera").GetComponent<UICamera>();
        strparam.m_Z = -100.0f;
        strparam.m_Height = 200.0f;

        strparam.m_YesButton = true;
        strparam.m_NoButton = true;
        strparam.m_Modal = true;

        // Yes and No buttons, modal; the result goes to QuitDlgFunc.
        TALDELOR.CLHSNGUIMessageBox.ShowMessage("wantquit", strparam, QuitDlgFunc, null);
    }

    public override void SceneIsLoaded()
    {
        base.SceneIsLoaded();

        m_StartCounter = 1;

        // For a ratio of 4/3 (about 1.333, below 5/3) the size becomes 1.667 / 1.333 / 2 = 0.625;
        // ratios of 5/3 or more leave the camera unchanged.
        if (TALDELOR.CLHSCommonDatum.s_ScreenRatio < 5.0f / 3.0f)
        {
            Camera cam = GameObject.Find("UICamera").camera;
            cam.orthographicSize = 5.0f / 3.0f / TALDELOR.CLHSCommonDatum.s_ScreenRatio / 2.0f;
        }

        m_CrowdControl.Init();
    }

    public override void Render()
    {
        // Both branches return, so no rendering happens here.
        if (TALDELOR.CLHSFrameworkBase.s_CurrentLoadSceneFramework != null)
        {
            return;
        }
    }

    public override void DrawGUI()
    {
        bool bwebPanel = false;
        if (m_CharUI != null && m_CharUI.m_WebPanel != null)
            bwebPanel = m_CharUI.m_WebPanel.m_GameObject.activeInHierarchy;
        // Overlay shows while counting down, during a scene load, when the UI is past the entry
        // delay with character, login and web panels all hidden, or while quitting with a progress
        // message set.
        if(m_StartCounter > 0 || 
            TALDELOR.CLHSFrameworkBase.s_CurrentLoadSceneFramework != null ||
            (m_CharUI != null && m_EntryTimer <= 0.0f && m_CharUI.m_CharPanel.activeInHierarchy == false && m_CharUI.m_LoginPanel.activeInHierarchy == false && bwebPanel == false) ||
            (m_IsQuitting == true && string.IsNullOrEmpty(CGNGame.s_CustomLoadingProgressMsg) == false))
        {
            // An open modal window suppresses the overlay.
            if (TALDELOR.CLHSNGUIModalWindowBase.s_CurrentModalWindow != null)
                return;
            GUI.DrawTexture(TALDELOR.CLHSCommonDatum.s_FullScreenRect, TALDELOR.CLHSCommonDatum.s_BlackTexture, ScaleMode.StretchToFill, false);
            CGNGame.ShowOnGUILoading();
            return;
        }
    }
}
