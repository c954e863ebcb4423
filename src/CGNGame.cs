/*
 * Drives the game's whole lifetime from one persistent MonoBehaviour. Start fills shared static
 * state (singleton, directories, language, save-data key, frame rate) and calls GameStart, which
 * loads strings, font and managers, builds the three frameworks, loads user and mail data and
 * starts the character-view framework. Each Unity frame callback then forwards to the
 * CLHSFrameworkBase update, late-update, render and GUI passes. Three flags gate that loop: a
 * positive m_LogoTime shows only the logo, m_Quitting shows a black screen for two frames before
 * quitting, and CLHSThrowCommon.s_ExceptionThrowed stops late-update, render and GUI work and
 * shows a critical-error screen. SaveUserData runs on quit, pause and destroy.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using AssemblyCSharp.HTTP;
using System.Security.Cryptography;
using TALDELOR;

public class CGNGame : MonoBehaviour
{
	/// <summary>
	/// Logs the JSON string passed with the ad-click message.
	/// </summary>
	void AdClicked(string message) {
	    Debug.Log("ad clicked, json:"+message);
	}

	void AdClosed(string message) {
	    Debug.Log("ad closed, json:"+message);
	}


    public const bool c_LoadUserDB = true;
    public const bool c_ClientGame = true;
    public const bool c_NoEmblem = true;
    public const bool c_NoPolicyConfirm = true;
    public const bool c_NoLogin = true;
    public const string c_Version = "1.08";

    public const string c_AESKey = "YOUR_32_CHAR_AES_KEY_PLACEHOLDER";
    /// <summary>
    /// Accumulated unpaused game time: Update adds CLHSTime.s_DeltaTime to it each frame while
    /// m_MasterPaused is false, and GameStart resets it to zero.
    /// </summary>
    private float _GameTime = 0f;
    private bool _MasterPaused = false;
    public float m_GameTime { get { return _GameTime; } }
    public bool m_MasterPaused { get { return _MasterPaused; } }
    /// <summary>
    /// Holds the live instance. Start sets it before anything else, OnDestroy resets it, and the
    /// static save helpers below read this instance's fields through it.
    /// </summary>
    public static TALDELOR.CLHSSingleton<CGNGame> s_Singleton = new TALDELOR.CLHSSingleton<CGNGame>();
    /// <summary>
    /// Set by QuitGame. Update then counts m_QuitCounter down once per frame and calls
    /// Application.Quit when it reaches zero, while FixedUpdate and LateUpdate stop their work and
    /// OnGUI draws only black.
    /// </summary>
    private bool m_Quitting = false;
    private int m_QuitCounter = 0;

    public CGNAchievementManager m_AchievementManager = new CGNAchievementManager("User");
    public CGNMainTitleFramework m_MainTitleFramework;
    public CGNBattleModeFramework m_BattleModeFramework;
    public CGNCharViewFramework m_CharViewFramework;

    public Texture2D m_LogoTexture = null;
    /// <summary>
    /// Seconds the logo stays up; Start sets it to 3 and Update subtracts Time.deltaTime. While it
    /// is above zero, Update, LateUpdate and OnRenderObject skip the frameworks, OnGUI draws only
    /// the logo, QuitGame quits at once and OnDestroy skips saving.
    /// </summary>
    public float m_LogoTime = 0f;


    public CGNInput m_Input;
    public CGNSaveData m_SaveData;
    public Texture2D m_DefaultPortrait;
    public CGNDummyClient m_DummyClient;
    static private GameObject m_BackButtonSound = null;

    public CGNWebView m_NoticeWebView;

    public static bool s_UseSocialContents = true;
    /// <summary>
    /// DateTime.MinValue means no unpaused frame has run yet; OnApplicationPause skips its absence
    /// check until Update has stamped the current time here.
    /// </summary>
    public static DateTime s_LastEnterTime = DateTime.MinValue;
    public static bool s_AdvertiseEnabled = true;
    public static bool s_OnlyPracticeWhenNoSocial = false;
    public static string s_CustomLoadingProgressMsg = string.Empty;
    public static int s_Cost_OnetimeItemGold = 50;//default value
    public static int s_Cost_Hot7Gold_Current = 75;
    public static int s_Cost_Hot7Gold_Default = 75; 
    public static int s_Cost_Hot7Gold_Event = 50;
    /// <summary>
    /// Zero-filled arrays with one slot per CGNShopSpData.EFixed value, indexed by that enum cast
    /// to int.
    /// </summary>
    public static int[] s_Cost_EXPBoostEmblem = new int[(int)CGNShopSpData.EFixed.FIXED_NUM];
    public static int[] s_Cost_RankBoostEmblem = new int[(int)CGNShopSpData.EFixed.FIXED_NUM];
    
    public static bool s_Event_OnetimeItem = false;
    public static bool s_Event_Hot7 = false;
    public static bool[] s_Event_EXPBoost = new bool[(int)CGNShopSpData.EFixed.FIXED_NUM];
    public static bool[] s_Event_RankBoost = new bool[(int)CGNShopSpData.EFixed.FIXED_NUM];
    
    /// <summary>
    /// The initializer must list exactly SLOT_NUM values, since C# rejects a count mismatch with an
    /// explicit size at compile time; adding a slot to the enum needs a value added here.
    /// </summary>
    public static int[] s_SerialEnterGolds = new int[(int)CGNSerialDateData.EEnterGoldSlot.SLOT_NUM] { 10, 20, 50, 100, 200, 500, 1000 };

    /// <summary>
    /// Both name helpers serve load and save alike, so LoadUserData and SaveUserData touch the same
    /// files.
    /// </summary>
    static string GetUserDataName()
    {
        return "UserData";
    }

    static string GetMailDataFilename() {
        return "Mail.dat";
    }

    /// <summary>
    /// Loads save data only when the instance has m_SaveData (GameStart creates it just before
    /// calling here), then runs CheckData on it; mail loads in either case.
    /// </summary>
    public static void LoadUserData()
    {
        if (s_Singleton.m_Value.m_SaveData != null)
        {
            s_Singleton.m_Value.m_SaveData.Load(GetUserDataName());
            s_Singleton.m_Value.m_SaveData.CheckData();
        }

        // A failed mail load is logged with the user index and swallowed, and s_ExceptionThrowed
        // is cleared in case it was set, so the frame callbacks keep running instead of switching
        // to the critical-error screen.
        try {
            CLHSMail.CLoadSaver.Load(GetMailDataFilename());
        }
        catch(Exception e)
        {
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Mail of {0} load failed: {1}", CLHSNetworkPlayerManagerBase.s_MyUserIndex, e.ToString());
            CLHSThrowCommon.s_ExceptionThrowed = false;
        }
    }

    public static void SaveUserData()
    {
        // A negative s_SaveCounter switches saving off entirely. Otherwise the counter is bumped
        // before the dummy-client check, so calls made with a dummy client are counted but write
        // nothing.
        if (CGNSaveData.s_SaveCounter < 0) { return; }
        CGNSaveData.s_SaveCounter++;

        if (s_Singleton.m_Value.m_DummyClient != null) { return; }
        if (s_Singleton.m_Value.m_SaveData != null)
        {
            s_Singleton.m_Value.m_SaveData.Save(GetUserDataName());
        }

        // Mail is saved even when m_SaveData is null.
        CLHSMail.CLoadSaver.Save(GetMailDataFilename());
    }

    /// <summary>
    /// Draws with immediate-mode GUI calls, so it has to be called from an OnGUI pass.
    /// </summary>
    public static void ShowOnGUILoading()
    {
        GUI.DrawTexture(CLHSCommonDatum.s_FullScreenRect, CLHSCommonDatum.s_BlackTexture, ScaleMode.StretchToFill);
        TALDELOR.CLHSFrameworkBase.DrawCommonLoadingTexture();
        CLHSTooltipManagerBase.s_Singleton.m_Value.ShowTooltipInLoading();

        Rect rect = new Rect(50, Screen.height * 0.0f, Screen.width - 100, Screen.height * 0.1f);
        // This is the current font skin's own label style rather than a copy, since GUIStyle is a
        // class, so the size, colour, alignment and wrap set here stay on that skin afterwards.
        GUIStyle msgStyle = CLHSNGUIFuncs.s_CurrentGUIFont.m_GUISkin.label;
        // Multiplying before dividing keeps integer precision: a 720-pixel-high screen gives
        // 16*720/400 = 28, where 720/400 first would give 1 and a size of 16.
        msgStyle.fontSize = 16 * Screen.height / 400;
        msgStyle.normal.textColor = Color.magenta;
        msgStyle.alignment = TextAnchor.MiddleCenter;
        msgStyle.wordWrap = true;
        // During a level load this shows the localized text plus a whole percent, e.g. progress
        // 0.456 becomes 45%; otherwise s_CustomLoadingProgressMsg is used, and an empty message
        // draws nothing.
        string msg = (TALDELOR.CLHSFrameworkBase.s_LoadLevelOperation != null) ? string.Format("{0}: {1}%", CLHSOutStringManager.s_Singleton.GetOutString("inloading"), (int)(TALDELOR.CLHSFrameworkBase.s_LoadLevelOperation.progress * 100)) : s_CustomLoadingProgressMsg;
        if (string.IsNullOrEmpty(msg) == false)
        {
            GUI.Label(rect, msg, msgStyle);
        }
    }

    /// <summary>
    /// Asks the OS to open the app's store listing URI.
    /// </summary>
    public static void GoMarket()
    {
        Application.OpenURL("market://details?id=com.ixretro.thefinalduelkakao");
    }

    public static void PlayBackButtonSound()
    {
    }

    public static void CreateAllNonFileDatum()
    {

    }

    /// <summary>
    /// Order matters: the singleton is set before anything that may reach s_Singleton, common data
    /// and directories are set up before the key derivation and resource loads, and GameStart runs
    /// last. Any exception stops the rest of setup and goes to CLHSThrowCommon.Set.
    /// </summary>
    public void Start()
    {
        CGNCommon.SetupDateTime();
        Application.runInBackground = false;
        PhotonNetwork.offlineMode = true;
        try
        {
            s_Singleton.Set(this);
            CLHSThrowCommon.s_ExceptionThrowed = false;
            new CGNGameErrorManager();
            CLHSCommonDatum.SetupCommonDatum();
            CLHSSerializerBase.SetupDirs();
            // The language is fixed to simplified Chinese here, so GameStart's switch takes the
            // Chinese branch with the simplified font, atlas and string folder.
            CLHSCommonDatum.s_CurrentLanguage = SystemLanguage.Chinese;
            CLHSCommonDatum.s_SimplefiedChinese = true;
            TALDELOR.CLHSNetwork.s_NumTry = 1;
            // Save data related.
            CGNSaveData.s_SaveDataAESKey = CLHSCommonDatum.s_UID;
            // The save-data key is the user ID forced to exactly 32 characters: a 20-character ID
            // gets 12 'a' characters appended, and a 40-character ID keeps only its first 32.
            if (CGNSaveData.s_SaveDataAESKey.Length < 32)
            {
                CGNSaveData.s_SaveDataAESKey = string.Format("{0}{1}", CGNSaveData.s_SaveDataAESKey, new string('a', 32 - CGNSaveData.s_SaveDataAESKey.Length));
            }
            else if (CGNSaveData.s_SaveDataAESKey.Length > 32)
            {
                CGNSaveData.s_SaveDataAESKey = CGNSaveData.s_SaveDataAESKey.Substring(0, 32);
            }

            // Dummy-bot accounts use a fixed frame rate of 10 instead of 30.
            if (CLHSCommonDatum.GetPlatformFromUserID(CLHSCommonDatum.s_UID) == CLHSCommonDatum.EPlatform.PF_DUMMYBOT)
            {
                CLHSTime.s_FixedFrameRate = 10f;
            }
            else
            {
                CLHSTime.s_FixedFrameRate = 30f;
            }

            m_LogoTexture = CLHSUtilFuncs.LoadResource<Texture2D>("LOGO/popcorn logo");
            m_LogoTime = 3f;

            CGNSaveData.ComputeMaxEXP();

            CGNCommon.GetECPNManager();
            GameStart();
        }
        catch (Exception e)
        {
            CLHSThrowCommon.Set(e);
        }
    }

    
    /// <summary>
    /// Builds what the frameworks need in dependency order: quality level, strings, font and atlas,
    /// master behaviour links, managers, frameworks, achievements, team manager, shop items, then
    /// save data. A missing font or shop data throws, which aborts the rest and ends in
    /// CLHSThrowCommon.Set.
    /// </summary>
    public void GameStart()
    {
        try
        {
            m_NoticeWebView = gameObject.GetComponent<CGNWebView>();

            // set quality level
            bool bSetLowQualityByMemory = false;
            // Devices reporting 1024 MB or less get quality level 1, e.g. 1024 gives 1 and 2048
            // gives 2; dummy bots always get level 0.
            bSetLowQualityByMemory = (SystemInfo.systemMemorySize <= 1024);
            if (CLHSCommonDatum.GetPlatformFromUserID(CLHSCommonDatum.s_UID) == CLHSCommonDatum.EPlatform.PF_DUMMYBOT)
            {
                QualitySettings.SetQualityLevel(0);
            }
            else
            {
                CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "System Memory: {0}", SystemInfo.systemMemorySize);
                if (bSetLowQualityByMemory)
                {
                    CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL,
                        "Low memory. so set quality to 1");
                    QualitySettings.SetQualityLevel(1);
                }
                else
                {
                    QualitySettings.SetQualityLevel(2);
                }
            }
            
            // ~set quality level
            
            m_DefaultPortrait = CLHSUtilFuncs.LoadResource<Texture2D>("GUI/DefaultMyself");

            // Setup custom resource (font, langatlas...)
            string strFontDatumName;
            string langAtlasName;
            string langDirName;
            string languageCountryLetter2;//for Ridicule
            // Only the Korean and Chinese branches override these with 1 and 0, so Vietnamese and
            // English keep the 0.9 font size factor.
            Vector2 fontSizeFactor = new Vector2(0.9f, 0.9f);
            float fontYOffset = 0f;
            switch (CLHSCommonDatum.s_CurrentLanguage)
            {
                case SystemLanguage.Korean:
                    strFontDatumName = "FONT_kor";
                    langAtlasName = "GUI/MultiLang/LangAtlas_Kor";
                    langDirName = "korean";
                    languageCountryLetter2 = "KOR";
                    fontSizeFactor = Vector2.one;
                    fontYOffset = 0.0f;
                    break;
                case SystemLanguage.Chinese:
                    strFontDatumName = CLHSCommonDatum.s_SimplefiedChinese ? "FONT_chn" : "FONT_twn";
                    langAtlasName = CLHSCommonDatum.s_SimplefiedChinese ? "GUI/MultiLang/LangAtlas_Chn" : "GUI/MultiLang/LangAtlas_Twn";
                    langDirName = CLHSCommonDatum.s_SimplefiedChinese ? "chinese" : "taiwan";
                    languageCountryLetter2 = CLHSCommonDatum.s_SimplefiedChinese ? "CHN" : "TWN";
                    fontSizeFactor = Vector2.one;
                    fontYOffset = 0.0f;
                    break;
                case SystemLanguage.Vietnamese:
                    strFontDatumName = "FONT_eng";
                    langAtlasName = "GUI/MultiLang/LangAtlas_Eng";
                    langDirName = "vietnamese";
                    // Vietnamese and the default branch both pass KOR to MakeDummyNicknames.
                    languageCountryLetter2 = "KOR";
                    break;
                case SystemLanguage.English:
                default:
                    strFontDatumName = "FONT_eng";
                    langAtlasName = "GUI/MultiLang/LangAtlas_Eng";
                    langDirName = "english";
                    languageCountryLetter2 = "KOR";
                    break;
            }

            CLHSOutStringManager.CreateManager(langDirName);
            CGNStageServerCommon.MakeDummyNicknames(languageCountryLetter2);
            
            CLHSFontInfo.s_FontDir = "FONT/";
            CLHSFontInfo fontInfo = CLHSFontInfo.GetOrLoadFontInfo(strFontDatumName);
            // A missing font is fatal: the throw jumps to the catch below, so nothing after this
            // line runs.
            if (fontInfo == null) { throw new CLHSThrowCommon(string.Format("GUISkin {0} not found.", strFontDatumName));}
            else
            {
                fontInfo.m_FontSizeFactor = fontSizeFactor;
                fontInfo.m_YOffsetFactor = fontYOffset;
            }
            CLHSNGUIFuncs.s_CurrentGUIFont = fontInfo;
            GameObject langAtlasHandle = Resources.Load(langAtlasName, typeof(GameObject)) as GameObject;
            // A missing language atlas is tolerated and leaves s_LangAtlas null.
            CLHSNGUIFuncs.s_LangAtlas = langAtlasHandle != null ? langAtlasHandle.GetComponent<UIAtlas>() : null;
            // Frameworks and the network player manager reach this behaviour through these
            // statics.
            CLHSFrameworkBase.s_MasterBehaviour = this;
            CLHSNetworkPlayerManagerBase.s_MasterGameBehavior = this;
            StrTALDELORFixedPoint.SetShiftValue(20);
            // ~Setup custum resource

            CLHSFrameworkBase.s_CommonLoadingTexture = CLHSUtilFuncs.LoadResource<Texture2D>("GUI/Loading");

            CGNRidicule.SetupRidicules();
            new CLHSUIManager();
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "GameDataDir: " + CLHSSerializerBase.s_GameDataDir);
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "UserDir: " + CLHSSerializerBase.s_UserDataDir);
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "TempDir: " + CLHSSerializerBase.s_TempDataDir);
            
            
            m_Input = new CGNInput();

            // Keeps this behaviour alive across scene loads, so its frame callbacks and
            // OnLevelWasLoaded keep running after a level change.
            DontDestroyOnLoad(this);

            _GameTime = 0f;
            _MasterPaused = false;
            CGNMakeProtoData.CreateData();

            m_MainTitleFramework = new CGNMainTitleFramework();
            m_BattleModeFramework = new CGNBattleModeFramework();
            m_CharViewFramework = new CGNCharViewFramework();

            CGNAchievementBase.SetupAchievements(m_AchievementManager);

            new CLHSAnimEventManager();
            new CLHSURLImageManager();

            new CGNRankingManager();
            // The team manager registers itself as CLHSNetworkPlayerManagerBase.s_Singleton.
            if (c_ClientGame)
                new CGNTeamManager_ClientStore();
            else
                new CGNTeamManager_WebStore();

            // The loaded manager is only checked for null here; a null result aborts GameStart.
            CGNShopItemManager shopItems = CGNShopItemManager.Load();
            if (shopItems == null)
            {
                throw new CLHSThrowCommon("Shop Manager load failed.");
            }
            
            CreateAllNonFileDatum();

            // m_SaveData has to exist before LoadUserData, which skips the save file when it is
            // null.
            m_SaveData = new CGNSaveData();
            m_SaveData.m_UserID = CLHSCommonDatum.s_UID;
            // An expired build stops here: tooltips are never set up, user data is not loaded and
            // the character view is not started, though the frameworks already exist for Update to
            // use.
            if (CLHSCommonDatum.IsExpired())
            {
                return;
            }

            CGNTooltipManager tm = new CGNTooltipManager();
            tm.SetupTooltips();
            LoadUserData();

            m_CharViewFramework.StartFramework(CGNCharUI.EWindowType.WINDOW_STORE);
            
        }
        catch (Exception e)
        {
            CLHSThrowCommon.Set(e);
        }
    }

    /// <summary>
    /// During the logo the app quits at once without saving. Otherwise it saves, reports messages
    /// and arms a two-frame countdown: Update takes m_QuitCounter from 2 to 1 and then to 0,
    /// calling Application.Quit on the second frame while OnGUI shows black.
    /// </summary>
    public void QuitGame()
    {
        if (m_LogoTime > 0f)
        {
            Application.Quit();
            return;
        }

        m_Quitting = true;
        m_QuitCounter = 2;
        SaveUserData();

        CLHSErrorManager.s_ErrorManager.ReportMessage();
    }

    /// <summary>
    /// Resuming (paused false) checks how long the app was away and re-processes unconfirmed
    /// billing; pausing saves user data unless the logo is up or an exception is pending.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (paused == false)
        {
            // Return to login after a long absence.
            if (TALDELOR.CLHSFrameworkBase.s_MasterBehaviour != null && CLHSNetworkPlayerManagerBase.s_Singleton != null && CLHSNetworkPlayerManagerBase.s_Singleton.m_Value != null && s_LastEnterTime != DateTime.MinValue)
            {
                // An absence of an hour or more, e.g. 65 minutes, resets the stamp and sends the
                // player back to login; between 40 and 60 minutes, e.g. 50, the stamp is moved to
                // 40 minutes before now. If m_CharViewFramework is null, the one-hour case falls
                // through to the billing step.
                TimeSpan diff = (CLHSTime.GetCurrentDateTime() - s_LastEnterTime);
                if (diff.TotalHours >= 1) { s_LastEnterTime = CLHSTime.GetCurrentDateTime(); if (m_CharViewFramework != null) { m_CharViewFramework.ReturnToLogin(); return; } }
                else if (diff.TotalMinutes > 40) { s_LastEnterTime = CLHSTime.GetCurrentDateTime().AddMinutes(-40); }
            }
            /// @note: It need. Because billing can be progressed with UserData load overwrited.
            if (CGNCharUI.s_Singleton.m_Value != null)
            {

                CGNCharUI.s_Singleton.m_Value.ProcessUnconfirmedBillings();
                if (CGNCommon.s_Edition == CGNCommon.EEdition.ED_KAKAO)
                {
                    CGNCharUI.s_Singleton.m_Value.CheckKakaoExecuteURL();
                }
                
                m_MainTitleFramework.FriendMatchClicked(false);
            }
            return;
        }

        if (m_LogoTime > 0f)
            return;

        if (CLHSThrowCommon.s_ExceptionThrowed) { return; }
        try
        {
            SaveUserData();
        }
        catch(Exception e)
        {
            TALDELOR.CLHSThrowCommon.Set(e);
        }
    }

    /// <summary>
    /// If Unity calls OnDestroy afterwards, that call returns at its first check once this one has
    /// reached s_Singleton.Reset.
    /// </summary>
    public void OnApplicationQuit()
    {
        OnDestroy();
    }

    /// <summary>
    /// Tears down in order: save first, then stop the three frameworks, dispose the singleton
    /// managers that exist, clear the template caches and dispose input. A pending exception skips
    /// all of that and also leaves the singleton set.
    /// </summary>
    public void OnDestroy()
    {
        if (s_Singleton.m_Value == null) { return; }

        if (s_AdvertiseEnabled)
        {
            AndroidFivePack.Instance.Exit();
        }

        if (m_LogoTime > 0f)
        {
            // During the logo phase saving and teardown are skipped and only the singleton is
            // cleared.
            s_Singleton.Reset();
            return;
        }
        TALDELOR.CLHSErrorManager.s_ErrorManager.ReportMessage();
        if (CLHSThrowCommon.s_ExceptionThrowed) { return; }
        try
        {
            SaveUserData();
            m_BattleModeFramework.StopFramework();
            m_MainTitleFramework.StopFramework();
            m_CharViewFramework.StopFramework();
            if (TALDELOR.CLHSAnimEventManager.s_Singleton.m_Value != null) { TALDELOR.CLHSAnimEventManager.s_Singleton.m_Value.Dispose(); }
            if (TALDELOR.CLHSURLImageManager.s_Singleton.m_Value != null) { TALDELOR.CLHSURLImageManager.s_Singleton.m_Value.Dispose(); }
            if (CGNRankingManager.s_Singleton.m_Value != null) { CGNRankingManager.s_Singleton.m_Value.Dispose(); }
            if (CLHSTooltipManagerBase.s_Singleton.m_Value != null) { CLHSTooltipManagerBase.s_Singleton.m_Value.Dispose(); }
            CLHSSpriteTexture.ClearAll();
            CLHSSpriteTemplate.ClearAll();
            CLHS3DObjectTemplate.ClearAll();
            CLHS2DObjectTemplate.ClearAll();
            CLHS2DAnimEventTemplateList.ClearAll();
            m_Input.Dispose();
        }
        catch (Exception e)
        {
            TALDELOR.CLHSThrowCommon.Set(e);
        }

        s_Singleton.Reset();
    }

    public void OnLevelWasLoaded(int level)
    {
        try
        {
            TALDELOR.CLHSFrameworkBase.LevelWasLoaded();
        }
        catch (Exception e)
        {
            TALDELOR.CLHSThrowCommon.Set(e);
        }
    }

    /// <summary>
    /// While quitting even the fixed time step stops. After a critical error the only work left is
    /// polling global input, so an Escape release quits the app.
    /// </summary>
    public void FixedUpdate()
    {
        if (m_Quitting) { return; }
        CLHSTime.FixedUpdate();

        if (CLHSThrowCommon.s_ExceptionThrowed)
        {
            TALDELOR.CLHSInputManager.UpdateGlobalInput();
            if (TALDELOR.CLHSInputManager.IsEscapeUpedNewly())
            {
                Application.Quit();
            }
            return;
        }
    }

    public void Update()
    {
        if (m_LogoTime > 0f)
        {
            m_LogoTime -= Time.deltaTime;
            // The camera animation starts only on the frame the countdown crosses zero; with 3
            // seconds at about 60 fps that is roughly frame 180.
            if (m_LogoTime <= 0f && m_CharViewFramework.m_MainCamera != null)
            {
                m_CharViewFramework.StartCameraAnim();
            }
            return;
        }

        CLHSTime.Update();
        // Runs every frame after the logo, including during the quit countdown.
        if (m_SaveData != null) { m_SaveData.EncryptDatas(); }

        if (m_Quitting)
        {
            m_QuitCounter--;

            if (m_QuitCounter <= 0)
            {
                Application.Quit();
            }

            return;
        }

        try
        {
            m_Input.Update();

            if (m_MasterPaused == false)
            {
                // Game time, framework updates and the s_LastEnterTime stamp all advance only
                // while not master-paused.
                _GameTime += CLHSTime.s_DeltaTime;
                CLHSFrameworkBase.UpdateAllFrameworks();

                s_LastEnterTime = CLHSTime.GetCurrentDateTime();

                // A new ProcessQueue coroutine is started on every unpaused frame.
                StartCoroutine(CLHSURLImageManager.s_Singleton.m_Value.ProcessQueue(this));
            }
        }
        catch (Exception e)
        {
            CLHSThrowCommon.Set(e);
        }
    }

    public void LateUpdate()
    {
        if (m_LogoTime > 0f)  { return; }
        if (m_Quitting) { return; }
        if (CLHSThrowCommon.s_ExceptionThrowed) { return; }

        try
        {
            if (m_MasterPaused == false)
            {
                TALDELOR.CLHSFrameworkBase.LateUpdateAllFrameworks();
            }
            // The dummy client is updated even while master-paused.
            if (m_DummyClient != null)
            {
                m_DummyClient.Update();
            }
        }
        catch (Exception e)
        {
            CLHSThrowCommon.Set(e);
        }
    }

    public void OnRenderObject()
    {
        if (m_LogoTime > 0f)
        {
            return;
        }

        if (CLHSThrowCommon.s_ExceptionThrowed) { return; }
        try
        {
            if (m_MasterPaused == false)
            {
                CLHSFrameworkBase.RenderAllFrameworks();
            }
            
        }
        catch (Exception e)
        {
            CLHSThrowCommon.Set(e);
        }
    }

    public void OnGUI()
    {
        if (m_LogoTime > 0f)
        {
            GUI.DrawTexture(TALDELOR.CLHSCommonDatum.s_FullScreenRect, TALDELOR.CLHSCommonDatum.s_BlackTexture, ScaleMode.StretchToFill);
            GUI.DrawTexture(TALDELOR.CLHSCommonDatum.s_FullScreenRect, m_LogoTexture, ScaleMode.ScaleToFit);
            return;
        }

        // Critical-error screen: GUI input is disabled while a black background and the stored
        // exception message are drawn, and GUI.enabled is restored before returning.
        if (CLHSThrowCommon.s_ExceptionThrowed)
        {
            GUI.enabled = false;
            GUI.color = new Color(1f, 1f, 1f, 2f);
            GUI.backgroundColor = Color.black;
            if (CLHSCommonDatum.s_BlackTexture != null)
            {
                GUI.DrawTexture(TALDELOR.CLHSCommonDatum.s_FullScreenRect, CLHSCommonDatum.s_BlackTexture);
            }
            else
            {
                GUI.Box(TALDELOR.CLHSCommonDatum.s_FullScreenRect, string.Empty);
            }
            GUI.Label(CLHSCommonDatum.s_FullScreenRect, "CRITICAL ERROR: \r\n" + CLHSThrowCommon.s_ExceptionMessage);
            GUI.enabled = true;
            return;
        }

        try
        {
            // During the quit countdown only a black screen is drawn, and only if the black
            // texture exists.
            if (m_Quitting)
            {
                if (TALDELOR.CLHSCommonDatum.s_BlackTexture != null) { GUI.DrawTexture(TALDELOR.CLHSCommonDatum.s_FullScreenRect, CLHSCommonDatum.s_BlackTexture); }
            }
            else
            {
                TALDELOR.CLHSFrameworkBase.DrawGUIAllFrameworks();
            }
        }
        catch (Exception e)
        {
            CLHSThrowCommon.Set(e);
        }
    }
}
