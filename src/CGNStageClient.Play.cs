using System;
using System.Collections.Generic;
using TALDELOR;
using UnityEngine;

/// <summary>
/// The core of the client stage: its state, its views and sounds, the steps of a kick and the
/// calls a server (CGNTeamManagerBase for a network match, the single-play addon's virtual server
/// here) makes into it.
///
/// A kick runs so: the server calls SetRoundAndIndex; the stage puts the players in place (the
/// waiting screen goes) and tells the addon WaitKickStarted(kicker). The kicker's player aims by
/// touching the screen (ScreenPushed / ScreenDragged / ScreenUped: his team's m_KickAim and
/// m_KickStrength) and kicks (KickStart, which hands the kick to the addon). The server answers
/// StartRound with the ball's velocity; the ball flies in m_Computing. The keeper's player touches
/// the screen to dive: the defence goes into the keeper (m_DefenceTarget, m_DefenceStartTime,
/// m_PredictedBallVelocity) and to the addon (KeeperReady); the server answers DefenceReceived.
/// When the ball's flight ends the stage reports ComputeIsEnded; the server answers
/// SetRoundResult, and at the end SetTotalResult.
/// </summary>
public partial class CGNStageClient : CGNStageBase, IDisposable
{
	private enum EKickPhase
	{
		KICK_NONE,
		KICK_SETUP,
		KICK_WAITKICK,
		KICK_FLYING,
		KICK_ENDED,
	}

	#region Statics
	public static CLHSSingleton<CGNStageClient> s_Singleton = new CLHSSingleton<CGNStageClient>();

	public const string c_WinEffectName = "WinEffect";
	// The camera's place behind the penalty spot; it comes closer as the ball flies.
	public static float s_CameraMaxZoomZ = -19.0f;
	public static float s_CameraMinZoomZ = -14.0f;
	// The result screen waits this long for the taunts before it shows.
	public static float s_TotalResultDelayTime = 5.0f;
	// How long the last kick is replayed after its end before the result screen.
	public static float s_LastReplayEndTime = 1.5f;
	// How long an emoticon stays shown.
	public static float s_EmoticonShowTime = 2.0f;
	#endregion

	#region Members
	public CGNBattleModeFramework m_Owner;
	public CStageAddon m_Addon;
	public CGNStageTemplate m_Template;
	public long m_GameTypeParam1;
	public string m_GameTypeParam2 = string.Empty;
	public float m_StatusTime;

	public CGNKeeper m_FirstKeeper;
	public CGNKeeper m_LastKeeper;
	public CGNKeeper m_MyKeeper;
	public CGNTeam m_FirstKickTeam;
	public CGNTeam m_LastKickTeam;
	public CGNComputing m_Computing = new CGNComputing();

	public int m_FirstTotalResultParam;
	public int m_LastTotalResultParam;
	public bool m_IsAbandoning;
	public bool m_NextMatchFullPower;
	public bool m_InPurchase;
	public bool m_GameResultProcessed;
	public bool m_LastReplaying;
	public bool m_RidiculeReady;
	public bool m_RidiculeReceived;
	public bool m_RematchDisabledByLackOfGold;
	public bool m_WaitingSoundPlayed;
	public int m_NumLotteriesAfterTotalResult;
	public int m_RematchGold;
	public int m_OldEXP;
	public int m_CurrentEXP;
	public int m_NewEXP;
	public int m_LastReplayCameraMode;
	public int m_UpdateCount;
	public float m_LastReplayTime;
	public float m_TotalResultTime = -1.0f;
	public float m_EXPTime = -1.0f;
	public CGNAchievementBase m_NewAchievement;
	public string m_BackupedMasterServerIP = string.Empty;
	public string m_BackupedGameServerIPPort = string.Empty;
	public string m_BackupedRoomName = string.Empty;
	public CGNTeam m_RidiculeSenderTeam;

	private EKickPhase m_KickPhase = EKickPhase.KICK_NONE;
	private bool m_KickSent;
	private bool m_ComputeEndSent;
	private bool m_ResultShown;
	private bool m_Touching;
	private Vector2 m_TouchStartPos;
	private float m_ScreenChangeTime = -1.0f;
	private float m_ScreenChangeIn;
	private float m_ScreenChangeHold;
	private float m_ScreenChangeOut;
	#endregion

	#region UI Members
	public GameObject m_UICamera;
	public UIRoot m_UIRoot;
	public GameObject m_BattlePanel;
	public GameObject m_TotalResultGroup;
	public GameObject m_TotalResultPanel;
	public GameObject m_CheerUpPanel;
	public GameObject m_FailPanel;
	public GameObject m_RematchRequestGroup;
	public GameObject m_KickerTargetView;
	public GameObject m_KeeperTargetView;
	public GameObject m_WaitingPanel;
	public GameObject m_RidiculeShowSubGroup;
	public CLHSUIComponent<UIButton> m_QuitButton;
	public CLHSUIComponent<UIButton> m_RematchButton;
	public CLHSUIComponent<UIButton> m_RidiculeComplaintButton;
	public CLHSUIComponent<UIButton> m_WaitingCancelButton;
	public CLHSUIComponent<UIButton> m_KickButton;
	public CLHSUIComponent<UIButton>[] m_aItemButtons = new CLHSUIComponent<UIButton>[CGNShopItem.c_NumOneTimeItems];
	public CLHSUIComponent<UILabel>[] m_aItemCountLabels = new CLHSUIComponent<UILabel>[CGNShopItem.c_NumOneTimeItems];
	public CLHSUIComponent<UIButton>[] m_aEmoticonButtons;
	public CLHSUIComponent<UILabel> m_RoundLabel;
	public CLHSUIComponent<UILabel> m_RematchRequestLabel;
	public CLHSUIComponent<UILabel> m_GuideMessageLabel;
	public CLHSUIComponent<UILabel> m_WinLoseLabel;
	public CLHSUIComponent<UILabel> m_ResultTitleLabel;
	public CLHSUIComponent<UILabel> m_ResultLevelLabel;
	public CLHSUIComponent<UILabel> m_AchievementNameLabel;
	public CLHSUIComponent<UILabel> m_SpecialMatchNameLabel;
	public CLHSUIComponent<UILabel> m_SpecialMatchRewardLabel;
	public CLHSUIComponent<UILabel> m_RidiculeMessageLabel;
	public CLHSUIComponent<UILabel> m_RidiculeNicknameLabel;
	public CLHSUIComponent<UISprite> m_ResultTitleSprite;
	public CLHSUIComponent<UISprite> m_WaitingVSSprite;
	public CLHSUIComponent<UISprite> m_ResultEXPBar;
	public CLHSUIComponent<UISprite> m_ScreenChangeSprite;
	public CLHSUIComponent<UIPanel> m_WinLosePanel;
	public CLHSUIComponent<UIPanel> m_LeftPanel;
	public CLHSUIComponent<UIPanel> m_ReplayMessagePanel;
	public CLHSUIComponent<UIPanel> m_WaitingMessagePanel;
	public CLHSUIComponent<UIPanel> m_SpecialMatchPanel;
	public CLHSUIComponent<UIPanel> m_LevelUpPanel;
	public CLHSUIComponent<UIPanel> m_AchievementPanel;
	public CLHSUIComponent<UIPanel> m_RidiculeShowPanel;
	public Vector3 m_WaitingVSSpriteSize;
	public CLHSNGUIPortrait m_SpecialMatchPortrait;
	public CLHSNGUIPortrait m_RidiculePortrait;
	public string m_GuideMessageLabel_MaxItemReached = string.Empty;
	public string m_GuideMessageLabel_FreeItem = string.Empty;
	public string m_GuideMessageLabel_ItemUsed = string.Empty;
	private CScoreBoard m_FirstScoreBoard;
	private CScoreBoard m_LastScoreBoard;
	private GameObject m_FirstScoreBoardObject;
	private GameObject m_LastScoreBoardObject;
	public CEmoticonUI m_FirstTeamEmoticonUI;
	public CEmoticonUI m_LastTeamEmoticonUI;
	public CWaitingChar m_MyWaitingChar;
	public CWaitingChar m_EnemyWaitingChar;
	public CPointCounter m_TotalEXP;
	public CPointCounter m_TouchGoalGold;
	public CPointCounter m_KeeperGrapGold;
	public CPointCounter m_WinBonusGold;
	public CPointCounter m_GameGoldView;
	public CPointCounter m_TotalGold;
	public CPointCounter m_RankPoint;
	public CSign m_GoalSign;
	public CSign m_NoGoalSign;
	/// <summary>
	/// The ball the player sees; it follows the computed ball (m_Computing.m_Ball).
	/// </summary>
	public CLHS3DObject m_Ball;
	public CLHS3DObject m_MedalStage1;
	public CLHS3DObject m_MedalStage2;
	public CLHSEffectBase m_BallPowerupEffect;
	public CLHSEffectBase m_BallAccuracyEffect;
	public CLHSSoundObject m_SuccessMusic;
	public CLHSSoundObject m_FailMusic;
	public CLHSSoundObject m_FanSound;
	public CLHSSoundObject m_FanLoopSound;
	public CLHSSoundObject m_BattleMusic;
	public CLHSSoundObject m_TimerSound;
	public CLHSSoundObject m_CountUpSound1;
	public CLHSSoundObject m_CountUpSound2;
	public CLHSSoundObject m_DrawMusic;
	public CLHSSoundObject m_LoseMusic;
	public CLHSSoundObject m_WinMusic;
	#endregion

	#region UI Helper Classes
	/// <summary>
	/// A sign that pops up over the pitch (goal, no goal).
	/// </summary>
	public class CSign
	{
		public GameObject m_GameObject;

		public CSign(GameObject parent, string name)
		{
			m_GameObject = CLHSUtilFuncs.FindTransformRecursively(parent.transform, name).gameObject;
			Hide();
		}

		public void Show()
		{
			m_GameObject.SetActive(true);
		}

		public void Hide()
		{
			m_GameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The emoticon a team shows beside its score board, for s_EmoticonShowTime.
	/// </summary>
	public class CEmoticonUI
	{
		public CLHSUIComponent<UISprite> m_Sprite;
		public float m_Time = -1.0f;

		public CEmoticonUI(GameObject parent, string name)
		{
			m_Sprite = CLHSUIComponent<UISprite>.CreateUIComponent(parent, name);
			m_Sprite.m_GameObject.SetActive(false);
		}

		public void SetEmoticon(int code)
		{
			m_Sprite.m_Component.spriteName = string.Format("emoticon_{0:D2}", code);
			m_Sprite.m_GameObject.SetActive(true);
			m_Time = 0.0f;
		}

		/// <summary>
		/// Returns true while the emoticon is shown.
		/// </summary>
		public bool Update(float deltatime)
		{
			if (m_Time < 0.0f)
			{
				return false;
			}
			m_Time += deltatime;
			if (m_Time >= s_EmoticonShowTime)
			{
				m_Time = -1.0f;
				m_Sprite.m_GameObject.SetActive(false);
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// One player on the waiting screen: a panel with nickname, level and portrait, and the place
	/// where his keeper stands.
	/// </summary>
	public class CWaitingChar
	{
		public CLHSUIComponent<UIPanel> m_Panel;
		public GameObject m_SubGroup;
		public CLHSUIComponent<UILabel> m_NicknameLabel;
		public CLHSUIComponent<UILabel> m_LevelLabel;
		public CLHSNGUIPortrait m_Portrait;
		public Vector3 m_PanelPosition;
		public Vector3 m_CharPosition;

		public CWaitingChar(GameObject parent, string name, Vector3 charposition)
		{
			m_Panel = CLHSUIComponent<UIPanel>.CreateUIComponent(parent, name);
			m_PanelPosition = m_Panel.m_GameObject.transform.localPosition;
			m_SubGroup = CLHSUtilFuncs.FindTransformRecursively(m_Panel.m_GameObject.transform, "SubGroup").gameObject;
			m_NicknameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SubGroup, "Nickname");
			m_LevelLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SubGroup, "Level");
			CLHSUIComponent<UISprite> icon = CLHSUIComponent<UISprite>.CreateUIComponent(m_SubGroup, "Icon");
			CLHSUIComponent<UITexture> icontexture = CLHSUIComponent<UITexture>.CreateUIComponent(m_SubGroup, "IconTexture");
			m_Portrait = new CLHSNGUIPortrait(CGNGame.s_Singleton.m_Value, icon.m_Component, icontexture.m_Component, CGNGame.s_Singleton.m_Value.m_DefaultPortrait);
			m_CharPosition = charposition;
			m_SubGroup.SetActive(false);
		}

		public void SetTeam(CGNTeam team)
		{
			m_SubGroup.SetActive(true);
			m_NicknameLabel.m_Component.text = team.m_NickName;
			CLHSNGUIFuncs.SetupLabelFont(m_NicknameLabel.m_Component, team.m_NickFont);
			m_LevelLabel.m_Component.text = team.m_Level.ToString();
			SetupPortrait(m_Portrait, team);
		}
	}

	/// <summary>
	/// A number of the result screen that appears at m_ShowTime and then counts up to its value.
	/// </summary>
	public class CPointCounter
	{
		public CLHSUIComponent<UILabel> m_Label;
		public int m_Value;
		public float m_Current;
		public float m_ShowTime;
		public bool m_Shown;

		public CPointCounter(GameObject parent, string name)
		{
			m_Label = CLHSUIComponent<UILabel>.CreateUIComponent(parent, name);
		}

		public void Setup(int value, float showtime)
		{
			m_Value = value;
			m_Current = 0.0f;
			m_ShowTime = showtime;
			m_Shown = false;
			m_Label.m_Component.text = "0";
			m_Label.m_GameObject.SetActive(false);
		}

		/// <summary>
		/// Shows the number once time reaches its show time. Returns true while it is not shown.
		/// </summary>
		public bool Update(float time)
		{
			if (time < m_ShowTime)
			{
				return true;
			}
			m_Shown = true;
			m_Label.m_GameObject.SetActive(true);
			return false;
		}

		/// <summary>
		/// Counts the shown number one step toward the value (the whole count takes about a second),
		/// with the count sound. Returns true while it is still counting or not shown yet.
		/// </summary>
		public bool UpdatePointCount(CLHSSoundObject sound)
		{
			if (!m_Shown)
			{
				return true;
			}
			if ((int)m_Current == m_Value)
			{
				return false;
			}
			float step = Math.Max(1.0f, Math.Abs(m_Value) * CLHSTime.s_DeltaTime);
			if (m_Value > m_Current)
			{
				m_Current = Math.Min(m_Value, m_Current + step);
			}
			else
			{
				m_Current = Math.Max(m_Value, m_Current - step);
			}
			m_Label.m_Component.text = ((int)m_Current).ToString();
			if (sound != null)
			{
				sound.Resume();
			}
			return true;
		}
	}
	#endregion

	#region Constructor and Dispose
	public CGNStageClient(CGNBattleModeFramework owner, EGameType gametype) : base(gametype)
	{
		m_Owner = owner;
		s_Singleton.Set(this);
		// The scene is loaded when a stage is created: its UI and the battle panel are there from
		// then on, before SetupFromScene.
		m_UIRoot = CLHSNGUIFuncs.FindUIRoot();
		m_UICamera = GameObject.Find("UICamera");
		if (m_UIRoot != null && m_UICamera != null)
		{
			m_BattlePanel = LoadView("GUI/BattlePanel");
		}
	}

	public void Dispose()
	{
		if (m_Addon != null)
		{
			m_Addon.Dispose();
		}
		m_Addon = null;

		StopSound(ref m_SuccessMusic);
		StopSound(ref m_FailMusic);
		StopSound(ref m_FanSound);
		StopSound(ref m_FanLoopSound);
		StopSound(ref m_BattleMusic);
		StopSound(ref m_TimerSound);
		StopSound(ref m_CountUpSound1);
		StopSound(ref m_CountUpSound2);
		StopSound(ref m_DrawMusic);
		StopSound(ref m_LoseMusic);
		StopSound(ref m_WinMusic);

		InitBallEffects();

		if (m_MedalStage1 != null)
		{
			m_MedalStage1.Reset();
		}
		m_MedalStage1 = null;
		if (m_MedalStage2 != null)
		{
			m_MedalStage2.Reset();
		}
		m_MedalStage2 = null;

		if (m_FirstKickTeam != null && m_FirstKickTeam.m_Keeper != null)
		{
			m_FirstKickTeam.m_Keeper.Dispose();
			m_FirstKickTeam.m_Keeper = null;
		}
		if (m_LastKickTeam != null && m_LastKickTeam.m_Keeper != null)
		{
			m_LastKickTeam.m_Keeper.Dispose();
			m_LastKickTeam.m_Keeper = null;
		}
		m_FirstKeeper = m_LastKeeper = m_MyKeeper = null;

		if (m_FirstScoreBoard != null)
		{
			m_FirstScoreBoard.Dispose();
		}
		m_FirstScoreBoard = null;
		if (m_LastScoreBoard != null)
		{
			m_LastScoreBoard.Dispose();
		}
		m_LastScoreBoard = null;

		if (m_Ball != null)
		{
			m_Ball.Reset();
		}
		m_Ball = null;
		// The views leave the UI root at once, so nothing searching from the root finds them
		// before their deferred destroy.
		foreach (GameObject view in new GameObject[] { m_BattlePanel, m_WaitingPanel, m_TotalResultGroup })
		{
			if (view != null)
			{
				view.transform.parent = null;
			}
		}
		CLHSUtilFuncs.DestroyGameObject(ref m_BattlePanel);
		CLHSUtilFuncs.DestroyGameObject(ref m_WaitingPanel);
		CLHSUtilFuncs.DestroyGameObject(ref m_TotalResultGroup);

		if (s_Singleton.m_Value == this)
		{
			s_Singleton.Reset();
		}
	}

	private static void StopSound(ref CLHSSoundObject sound)
	{
		if (sound != null)
		{
			sound.Stop();
		}
		sound = null;
	}
	#endregion

	#region Setup
	private GameObject LoadView(string path)
	{
		GameObject prefab = CLHSUtilFuncs.LoadResource<GameObject>(path);
		if (prefab == null)
		{
			throw new CLHSThrowCommon(path + " load failed");
		}
		GameObject view = (GameObject)UnityEngine.Object.Instantiate(prefab);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_UIRoot.gameObject, view);
		CLHSNGUIFuncs.SetUICameraToAllAnchors(view, m_UICamera.GetComponent<UICamera>());
		CLHSNGUIFuncs.AddOrChangeALLGUIText(view, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(view);
		return view;
	}

	/// <summary>
	/// Builds the match's views under the UI root and camera found when the stage was created: the
	/// battle panel's parts with the score boards, the waiting screen and the result screen. False
	/// when the scene lacks them.
	/// </summary>
	public bool SetupFromScene(bool saveloaded)
	{
		if (m_UIRoot == null || m_UICamera == null)
		{
			return false;
		}
		m_Owner.m_MainCamera.enabled = true;

		m_KickButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_BattlePanel, "KickButton");
		for (int i = 0; i < m_aItemButtons.Length; i++)
		{
			m_aItemButtons[i] = CLHSUIComponent<UIButton>.CreateUIComponent(m_BattlePanel, string.Format("Item{0}Button", i + 1));
			m_aItemCountLabels[i] = CLHSUIComponent<UILabel>.CreateUIComponent(m_aItemButtons[i].m_GameObject, "Count");
		}
		m_GuideMessageLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_BattlePanel, "GuideMessageLabel");
		m_LeftPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_BattlePanel, "LeftPanel");
		m_RoundLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_LeftPanel.m_GameObject, "RoundLabel");
		m_ReplayMessagePanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_BattlePanel, "ReplayMessagePanel");
		m_CheerUpPanel = CLHSUtilFuncs.FindTransformRecursively(m_BattlePanel.transform, "CheerUpPanel").gameObject;
		m_FailPanel = CLHSUtilFuncs.FindTransformRecursively(m_BattlePanel.transform, "FailPanel").gameObject;
		m_KickerTargetView = CLHSUtilFuncs.FindTransformRecursively(m_BattlePanel.transform, "KickerTargetView").gameObject;
		m_KeeperTargetView = CLHSUtilFuncs.FindTransformRecursively(m_BattlePanel.transform, "KeeperTargetView").gameObject;
		m_GoalSign = new CSign(m_BattlePanel, "GoalSign");
		m_NoGoalSign = new CSign(m_BattlePanel, "NoGoalSign");

		GameObject emoticongroup = CLHSUtilFuncs.FindTransformRecursively(m_BattlePanel.transform, "EmoticonGroup").gameObject;
		m_aEmoticonButtons = new CLHSUIComponent<UIButton>[emoticongroup.transform.childCount];
		for (int i = 0; i < m_aEmoticonButtons.Length; i++)
		{
			m_aEmoticonButtons[i] = CLHSUIComponent<UIButton>.CreateUIComponent(emoticongroup, string.Format("Emoticon{0}", i + 1));
		}

		// The guide texts are read once; UseOneTimeItem picks one of them.
		m_GuideMessageLabel_MaxItemReached = CLHSOutStringManager.s_Singleton.GetOutString("guide_maxitemreached");
		m_GuideMessageLabel_FreeItem = CLHSOutStringManager.s_Singleton.GetOutString("guide_freeitem");
		m_GuideMessageLabel_ItemUsed = CLHSOutStringManager.s_Singleton.GetOutString("guide_itemused");

		m_FirstScoreBoardObject = CLHSUtilFuncs.FindTransformRecursively(m_BattlePanel.transform, "FirstScoreBoard").gameObject;
		m_LastScoreBoardObject = CLHSUtilFuncs.FindTransformRecursively(m_BattlePanel.transform, "LastScoreBoard").gameObject;
		m_FirstScoreBoard = CreateScoreBoard(m_FirstScoreBoardObject);
		m_LastScoreBoard = CreateScoreBoard(m_LastScoreBoardObject);
		m_FirstTeamEmoticonUI = new CEmoticonUI(m_FirstScoreBoardObject, "Emoticon");
		m_LastTeamEmoticonUI = new CEmoticonUI(m_LastScoreBoardObject, "Emoticon");

		m_WaitingPanel = LoadView("GUI/WaitingPanel");
		// The waiting keepers stand side by side in front of the camera's start place.
		m_MyWaitingChar = new CWaitingChar(m_WaitingPanel, "MyWaitingChar", new Vector3(-1.2f, 0.0f, s_CameraMaxZoomZ + 7.0f));
		m_EnemyWaitingChar = new CWaitingChar(m_WaitingPanel, "EnemyWaitingChar", new Vector3(1.2f, 0.0f, s_CameraMaxZoomZ + 7.0f));
		m_WaitingMessagePanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_WaitingPanel, "WaitingMessagePanel");
		m_WaitingVSSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_WaitingPanel, "WaitingVSSprite");
		m_WaitingVSSpriteSize = new Vector3(m_WaitingVSSprite.m_Component.width, m_WaitingVSSprite.m_Component.height, 1.0f);
		m_SpecialMatchPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_WaitingPanel, "SpecialMatchPanel");
		m_SpecialMatchNameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SpecialMatchPanel.m_GameObject, "SpecialMatchName");
		m_SpecialMatchRewardLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SpecialMatchPanel.m_GameObject, "SpecialMatchReward");
		m_SpecialMatchPortrait = CreatePortrait(m_SpecialMatchPanel.m_GameObject, "SpecialMatchIcon", "SpecialMatchIconTexture");
		m_WaitingCancelButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_WaitingPanel, "WaitingCancelButton");
		m_WaitingPanel.SetActive(false);

		m_TotalResultGroup = LoadView("GUI/TotalResultPanel");
		m_TotalResultPanel = CLHSUtilFuncs.FindTransformRecursively(m_TotalResultGroup.transform, "TotalResultPanel").gameObject;
		m_ResultTitleLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_TotalResultGroup, "ResultTitleLabel");
		m_ResultTitleSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_ResultTitleLabel.m_GameObject, "ResultTitleSprite");
		m_WinLosePanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_TotalResultGroup, "WinLosePanel");
		m_WinLoseLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_WinLosePanel.m_GameObject, "WinLoseLabel");
		m_RidiculeShowPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_TotalResultGroup, "RidiculeShowPanel");
		m_RidiculeShowSubGroup = CLHSUtilFuncs.FindTransformRecursively(m_RidiculeShowPanel.m_GameObject.transform, "RidiculeShowSubGroup").gameObject;
		m_RidiculeNicknameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_RidiculeShowSubGroup, "RidiculeNickname");
		m_RidiculeMessageLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_RidiculeShowSubGroup, "RidiculeMessage");
		m_RidiculePortrait = CreatePortrait(m_RidiculeShowSubGroup, "RidiculeIcon", "RidiculeIconTexture");
		m_RidiculeComplaintButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_RidiculeShowSubGroup, "RidiculeComplaintButton");
		m_ResultLevelLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_TotalResultPanel, "ResultLevelLabel");
		m_ResultEXPBar = CLHSUIComponent<UISprite>.CreateUIComponent(m_TotalResultPanel, "ResultEXPBar");
		m_RankPoint = new CPointCounter(m_TotalResultPanel, "RankPointLabel");
		m_TotalEXP = new CPointCounter(m_TotalResultPanel, "TotalEXPLabel");
		m_TouchGoalGold = new CPointCounter(m_TotalResultPanel, "TouchGoalGoldLabel");
		m_KeeperGrapGold = new CPointCounter(m_TotalResultPanel, "KeeperGrapGoldLabel");
		m_WinBonusGold = new CPointCounter(m_TotalResultPanel, "WinBonusGoldLabel");
		m_GameGoldView = new CPointCounter(m_TotalResultPanel, "GameGoldLabel");
		m_TotalGold = new CPointCounter(m_TotalResultPanel, "TotalGoldLabel");
		m_QuitButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_TotalResultPanel, "QuitButton");
		m_RematchButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_TotalResultPanel, "RematchButton");
		m_RematchRequestGroup = CLHSUtilFuncs.FindTransformRecursively(m_TotalResultPanel.transform, "RematchRequestGroup").gameObject;
		m_RematchRequestLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_RematchRequestGroup, "RematchRequestLabel");
		m_LevelUpPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_TotalResultPanel, "LevelUpPanel");
		m_AchievementPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_TotalResultPanel, "AchievementPanel");
		m_AchievementNameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_AchievementPanel.m_GameObject, "AchievementNameLabel");
		m_ScreenChangeSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_TotalResultGroup, "ScreenChangeSprite");

		m_Ball = m_Owner.m_3DObjectManager.Create3DObject();
		m_Ball.SetTemplate(CLHS3DObjectTemplate.GetOrLoadObject("MESH/ball"));

		return true;
	}

	private CScoreBoard CreateScoreBoard(GameObject boardobject)
	{
		CScoreBoard board = new CScoreBoard();
		board.Init();
		board.SetupNickname(boardobject, "Nickname", "Icon", "IconTexture", "Level");
		board.m_ScoreLabel.Init(boardobject, "Score", "TouchGoal", "Grap");
		return board;
	}

	private CLHSNGUIPortrait CreatePortrait(GameObject parent, string iconname, string icontexname)
	{
		CLHSUIComponent<UISprite> icon = CLHSUIComponent<UISprite>.CreateUIComponent(parent, iconname);
		CLHSUIComponent<UITexture> icontexture = CLHSUIComponent<UITexture>.CreateUIComponent(parent, icontexname);
		return new CLHSNGUIPortrait(CGNGame.s_Singleton.m_Value, icon.m_Component, icontexture.m_Component, CGNGame.s_Singleton.m_Value.m_DefaultPortrait);
	}

	/// <summary>
	/// A portrait code of 0 is the player's social picture (a texture from the URL); the others are
	/// sprites.
	/// </summary>
	private static void SetupPortrait(CLHSNGUIPortrait portrait, CGNTeam team)
	{
		if (team.m_PortraitCode == 0 && !string.IsNullOrEmpty(team.m_PortraitURL))
		{
			portrait.SetURL(team.m_PortraitURL);
			portrait.ShowTexture();
		}
		else
		{
			CGNTeam.SetupPortraitSprite(portrait.m_UISprite, team.m_PortraitCode, team.m_PortraitURL);
			portrait.ShowSprite();
		}
	}

	/// <summary>
	/// Starts the match: the sounds, the addon (which brings the teams) and, for a match against
	/// another player, the waiting screen.
	/// </summary>
	public void Start(bool saveloaded)
	{
		InitCommon();

		CLHSSoundObject.PlaySound(ref m_BattleMusic, m_Owner.m_SoundManager, "sound/bgm/bgm_battle", CGNSaveData.s_MusicVolume, false, true);
		CLHSSoundObject.PlaySound(ref m_FanLoopSound, m_Owner.m_SoundManager, "sound/game/fan_loop", CGNSaveData.s_EffectVolume, false, true);
		// The count-up and timer sounds loop paused; they are resumed only while they count.
		CLHSSoundObject.PlaySound(ref m_CountUpSound1, m_Owner.m_SoundManager, "sound/game/countup", CGNSaveData.s_EffectVolume, false, true);
		CLHSSoundObject.PlaySound(ref m_CountUpSound2, m_Owner.m_SoundManager, "sound/game/countup", CGNSaveData.s_EffectVolume, false, true);
		CLHSSoundObject.PlaySound(ref m_TimerSound, m_Owner.m_SoundManager, "sound/game/timer", CGNSaveData.s_EffectVolume, false, true);
		m_CountUpSound1.Pause();
		m_CountUpSound2.Pause();
		m_TimerSound.Pause();

		InitCamera();

		if (IsMultiPlay())
		{
			ShowWaitingUI();
		}

		m_Addon.Start();
	}

	/// <summary>
	/// Back to the state before the first kick, for a new match or a rematch on the same stage.
	/// </summary>
	public void InitCommon()
	{
		InitResults();
		m_Status = EStatus.STATUS_READY;
		m_StatusTime = 0.0f;
		m_KickPhase = EKickPhase.KICK_NONE;
		m_KickSent = false;
		m_ResultShown = false;
		m_Touching = false;

		m_IsAbandoning = false;
		m_GameResultProcessed = false;
		m_LastReplaying = false;
		m_RidiculeReady = false;
		m_RidiculeReceived = false;
		m_WaitingSoundPlayed = false;
		m_NewAchievement = null;
		m_UpdateCount = 0;
		m_TotalResultTime = -1.0f;
		m_EXPTime = -1.0f;
		m_ScreenChangeTime = -1.0f;

		if (m_FirstKickTeam != null)
		{
			m_FirstKickTeam.m_RematchSent = m_FirstKickTeam.m_RematchReceived = false;
			m_FirstKickTeam.m_Stat.m_EmoticonSent = false;
		}
		if (m_LastKickTeam != null)
		{
			m_LastKickTeam.m_RematchSent = m_LastKickTeam.m_RematchReceived = false;
			m_LastKickTeam.m_Stat.m_EmoticonSent = false;
		}

		m_BattlePanel.SetActive(true);
		m_TotalResultPanel.SetActive(false);
		m_ResultTitleLabel.m_GameObject.SetActive(false);
		m_WinLosePanel.m_GameObject.SetActive(false);
		m_RidiculeShowPanel.m_GameObject.SetActive(false);
		m_RematchRequestGroup.SetActive(false);
		m_ScreenChangeSprite.m_GameObject.SetActive(false);
		m_CheerUpPanel.SetActive(false);
		m_FailPanel.SetActive(false);
		m_ReplayMessagePanel.m_GameObject.SetActive(false);
		m_KickerTargetView.SetActive(false);
		m_KeeperTargetView.SetActive(false);
		m_KickButton.m_Component.isEnabled = false;
		m_GoalSign.Hide();
		m_NoGoalSign.Hide();
		m_GuideMessageLabel.m_Component.text = string.Empty;
		UpdateScoreBoards();
		SetupNumItemsUI();
	}

	/// <summary>
	/// No ball effect runs at the start of a kick or a match.
	/// </summary>
	public void InitBallEffects()
	{
		if (m_BallPowerupEffect != null)
		{
			m_BallPowerupEffect.Stop();
		}
		m_BallPowerupEffect = null;
		if (m_BallAccuracyEffect != null)
		{
			m_BallAccuracyEffect.Stop();
		}
		m_BallAccuracyEffect = null;
	}
	#endregion

	#region Server Calls
	/// <summary>
	/// The server says who kicks first and who last (by user index): their keepers are built, the
	/// score boards show them and the match starts (the waiting screen shows both players).
	/// </summary>
	public void SetFirstAndLastKickTeam(long firstuser, long lastuser)
	{
		m_FirstKickTeam = m_Addon.GetTeam(firstuser);
		m_LastKickTeam = m_Addon.GetTeam(lastuser);
		if (m_FirstKickTeam == null || m_LastKickTeam == null)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "SetFirstAndLastKickTeam: invalid user {0}/{1}", firstuser, lastuser);
			return;
		}

		if (m_FirstKickTeam.m_Keeper == null)
		{
			m_FirstKickTeam.InitKeeper(m_Computing);
		}
		if (m_LastKickTeam.m_Keeper == null)
		{
			m_LastKickTeam.InitKeeper(m_Computing);
		}
		m_FirstKeeper = m_FirstKickTeam.m_Keeper;
		m_LastKeeper = m_LastKickTeam.m_Keeper;

		CGNTeam myteam = m_Addon.GetMyTeam();
		m_MyKeeper = (myteam == m_LastKickTeam) ? m_LastKeeper : m_FirstKeeper;

		m_FirstKickTeam.InitControl();
		m_LastKickTeam.InitControl();

		SetupScoreBoardTeam(m_FirstScoreBoard, m_FirstKickTeam);
		SetupScoreBoardTeam(m_LastScoreBoard, m_LastKickTeam);

		m_Status = EStatus.STATUS_START;
		m_StatusTime = 0.0f;

		UpdateScoreBoards();
		SetupNumItemsUI();
	}

	private void SetupScoreBoardTeam(CScoreBoard board, CGNTeam team)
	{
		board.m_NicknameLabel.m_Component.text = team.m_NickName;
		CLHSNGUIFuncs.SetupLabelFont(board.m_NicknameLabel.m_Component, team.m_NickFont);
		board.m_LevelLabel.m_Component.text = team.m_Level.ToString();
		SetupPortrait(board.m_Portrait, team);
	}

	/// <summary>
	/// The server starts a kick: round (from 1) and index (0: the first kick team kicks, 1: the
	/// last). The ball goes back on the spot and both sides get new control.
	/// </summary>
	public void SetRoundAndIndex(int round, int inroundindex)
	{
		if (m_FirstKeeper == null || m_LastKeeper == null)
		{
			return;
		}
		if (round < 1 || round > s_MaxRounds)
		{
			return;
		}

		m_CurrentInfo.m_CurrentRound = round;
		m_CurrentInfo.m_InRoundIndex = inroundindex;

		CGNTeam kicker = (inroundindex == 0) ? m_FirstKickTeam : m_LastKickTeam;
		CGNTeam keeper = (inroundindex == 0) ? m_LastKickTeam : m_FirstKickTeam;
		kicker.InitControl();
		keeper.InitControl();
		m_Computing.Init(kicker, keeper, true);
		m_aResults[round - 1][inroundindex].Init();

		m_KickPhase = EKickPhase.KICK_SETUP;
		m_KickSent = false;
		m_ComputeEndSent = false;
		m_ResultShown = false;
		m_Touching = false;
		m_Status = EStatus.STATUS_START;
		m_StatusTime = 0.0f;

		InitBallEffects();
		m_GoalSign.Hide();
		m_NoGoalSign.Hide();
		m_CheerUpPanel.SetActive(false);
		m_FailPanel.SetActive(false);
		m_FirstScoreBoard.m_aBuffJustStarted = new bool[4];
		m_LastScoreBoard.m_aBuffJustStarted = new bool[4];
		m_RoundLabel.m_Component.text = round.ToString();

		UpdateScoreBoards();
		SetupNumItemsUI();
	}

	/// <summary>
	/// Moves the current kick past every kick the server has a result for (the stage info data
	/// fills them), so play goes on from the first kick without one; the scores follow.
	/// </summary>
	public void CheckRoundProceeded()
	{
		int round = Math.Max(m_CurrentInfo.m_CurrentRound, 1);
		int index = (m_CurrentInfo.m_CurrentRound < 1) ? 0 : m_CurrentInfo.m_InRoundIndex;
		while (round <= s_MaxRounds && m_aResults[round - 1][index].IsDecided())
		{
			index++;
			if (index > 1)
			{
				index = 0;
				round++;
			}
		}
		if (round > s_MaxRounds)
		{
			round = s_MaxRounds;
			index = 1;
		}
		m_CurrentInfo.m_CurrentRound = round;
		m_CurrentInfo.m_InRoundIndex = index;

		ComputeScore();
		UpdateScoreBoards();
	}

	/// <summary>
	/// The server's kick for the current kick: the ball's velocity, its speed before the kick
	/// booster and the kick's strength in [0, 1]. The ball starts flying.
	/// </summary>
	public void StartRound(StrTALDELORFixedVector3 kickvelocity, StrTALDELORFixedPoint nonbuffkickspeed, StrTALDELORFixedPoint kickstrength)
	{
		if (m_FirstKeeper == null || m_LastKeeper == null || m_CurrentInfo.m_CurrentRound < 1)
		{
			return;
		}
		if (m_KickPhase != EKickPhase.KICK_WAITKICK && m_KickPhase != EKickPhase.KICK_SETUP)
		{
			return;
		}

		CRoundResult roundResult = m_aResults[m_CurrentInfo.m_CurrentRound - 1][m_CurrentInfo.m_InRoundIndex];
		roundResult.m_StartKickVelocity = kickvelocity;
		roundResult.m_NonBuffKickSpeed = nonbuffkickspeed;

		if (m_KickPhase == EKickPhase.KICK_SETUP)
		{
			// The kick came before the intro ended: the waiting screen goes now.
			HideWaitingUI();
			SetupKick();
		}

		m_Computing.m_Ball.m_Velocity = kickvelocity;

		CGNKeeper kicker = m_Computing.m_CurrentKicker;
		if (kicker.m_Animator != null)
		{
			kicker.m_Animator.SetFloat(kicker.m_AnimParamID_KickType, (float)(double)kickstrength);
			kicker.m_Animator.SetBool(kicker.m_AnimParamID_Kick, true);
		}

		ComputeIsStarted();
	}

	/// <summary>
	/// The ball is in the air: the kick's view goes, the keeper's player may dive.
	/// </summary>
	public void ComputeIsStarted()
	{
		m_KickPhase = EKickPhase.KICK_FLYING;
		m_KickSent = true;
		m_KickerTargetView.SetActive(false);
		m_KickButton.m_Component.isEnabled = false;
		m_KeeperTargetView.SetActive(false);

		CGNBuffManager buffs = m_Computing.m_CurrentKicker.m_Owner.m_Stat.m_BuffManager;
		if (buffs.IsBuffOn(CGNBuffBase.EType.BUFF_KICKBOOSTER) || buffs.IsBuffOn(CGNBuffBase.EType.BUFF_KICKACCURACY))
		{
			CLHSSoundObject sound = null;
			CLHSSoundObject.PlaySound(ref sound, m_Owner.m_SoundManager, "sound/game/powerkick", CGNSaveData.s_EffectVolume, false, false);
		}
		if (m_TimerSound != null && m_Computing.m_CurrentKeeper == m_MyKeeper)
		{
			m_TimerSound.Play();
		}
	}

	/// <summary>
	/// The server's defence of the current kick's keeper: the kick time he starts at, the point
	/// he goes for and the ball velocity he saw. If it differs from what the stage has computed,
	/// the kick is computed again with it.
	/// </summary>
	public void DefenceReceived(StrTALDELORFixedPoint defencetime, StrTALDELORFixedVector2 defencetarget, StrTALDELORFixedVector3 predictedballvel)
	{
		if (m_FirstKeeper == null || m_LastKeeper == null || m_CurrentInfo.m_CurrentRound < 1)
		{
			return;
		}

		CRoundResult roundResult = m_aResults[m_CurrentInfo.m_CurrentRound - 1][m_CurrentInfo.m_InRoundIndex];
		roundResult.m_DefenceTime = defencetime;
		roundResult.m_DefenceTarget = defencetarget;
		roundResult.m_PredictedKickVelocity = predictedballvel;

		CGNKeeper keeper = m_Computing.m_CurrentKeeper;
		if (keeper.m_DefenceStartTime == defencetime && keeper.m_DefenceTarget.x == defencetarget.x &&
		    keeper.m_DefenceTarget.y == defencetarget.y)
		{
			return;
		}

		// A defence that starts later than the kick has been computed to only needs to be in place;
		// an earlier one means computing the kick again.
		bool late = keeper.m_AutoDefenceStarted || defencetime < m_Computing.m_TotalComputingTime;
		if (late && (m_KickPhase == EKickPhase.KICK_FLYING || m_KickPhase == EKickPhase.KICK_ENDED))
		{
			// The kick has been computed (partly) without this defence: it runs again with it.
			Recompute(m_CurrentInfo.m_CurrentRound, m_CurrentInfo.m_InRoundIndex,
			          roundResult.m_StartKickVelocity, roundResult.m_NonBuffKickSpeed,
			          defencetime, defencetarget, predictedballvel);
		}
		else
		{
			keeper.m_DefenceStartTime = defencetime;
			keeper.m_DefenceTarget = defencetarget;
			keeper.m_PredictedBallVelocity = predictedballvel;
		}
	}

	/// <summary>
	/// The server's result of a kick. It is shown when the stage's own flight of the ball ends.
	/// </summary>
	public void SetRoundResult(int round, int inroundindex, CGNComputing.EStatus status)
	{
		if (m_FirstKeeper == null || m_LastKeeper == null)
		{
			return;
		}
		if (round < 1 || round > s_MaxRounds)
		{
			return;
		}

		CRoundResult roundResult = m_aResults[round - 1][inroundindex];
		roundResult.m_ServerResult1 = roundResult.m_ServerResult2 = status;

		if (round == m_CurrentInfo.m_CurrentRound && inroundindex == m_CurrentInfo.m_InRoundIndex &&
		    (m_KickPhase == EKickPhase.KICK_ENDED || m_KickPhase == EKickPhase.KICK_NONE))
		{
			ShowRoundResult();
		}
	}

	private void ShowRoundResult()
	{
		if (m_ResultShown)
		{
			return;
		}
		CRoundResult roundResult = m_aResults[m_CurrentInfo.m_CurrentRound - 1][m_CurrentInfo.m_InRoundIndex];
		if (!roundResult.IsDecided())
		{
			return;
		}
		m_ResultShown = true;

		ComputeScore();
		UpdateScoreBoards();

		bool goal = IsGoal(roundResult.m_ServerResult1);
		bool mykick = m_Computing.m_CurrentKicker == m_MyKeeper;
		// The player did well when his kick went in or when his keeper kept it out.
		bool success = (mykick == goal);

		if (goal)
		{
			m_GoalSign.Show();
			CLHSSoundObject.PlaySound(ref m_FanSound, m_Owner.m_SoundManager, "sound/game/fan_goal", CGNSaveData.s_EffectVolume, false, false);
		}
		else
		{
			m_NoGoalSign.Show();
		}

		if (success)
		{
			m_CheerUpPanel.SetActive(true);
			CLHSSoundObject.PlaySound(ref m_SuccessMusic, m_Owner.m_SoundManager, "sound/game/success", CGNSaveData.s_EffectVolume, false, false);
		}
		else
		{
			m_FailPanel.SetActive(true);
			CLHSSoundObject.PlaySound(ref m_FailMusic, m_Owner.m_SoundManager, "sound/game/fail", CGNSaveData.s_EffectVolume, false, false);
		}

		CGNKeeper kicker = m_Computing.m_CurrentKicker;
		CGNKeeper keeper = m_Computing.m_CurrentKeeper;
		SetResultAnimation(kicker, goal);
		SetResultAnimation(keeper, !goal);

		m_Status = EStatus.STATUS_RESULT;
		m_StatusTime = 0.0f;
	}

	private static void SetResultAnimation(CGNKeeper keeper, bool success)
	{
		if (keeper.m_Animator == null)
		{
			return;
		}
		keeper.m_Animator.SetBool(keeper.m_AnimParamID_GoalDefined, true);
		keeper.m_Animator.SetBool(keeper.m_AnimParamID_Success, success);
		keeper.m_Animator.SetBool(keeper.m_AnimParamID_Fail, !success);
	}

	/// <summary>
	/// The entry fee the server took from the player's gold at the start of the match.
	/// </summary>
	public void GameGoldExtracted(int gold)
	{
		CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;
		saveData.m_Gold = (StrTALDELOREncryptedInt)((int)saveData.m_Gold - gold);
		SetupNumItemsUI();
	}

	/// <summary>
	/// Saves the connection to the match's room (a rematch goes back to it) and forgets it, so no
	/// automatic reconnect happens.
	/// </summary>
	public void BackupAndResetLastConnectedInfos()
	{
		m_BackupedMasterServerIP = CLHSNetworkPlayerManagerBase.s_LastConnectedMasterServerIP;
		m_BackupedGameServerIPPort = CLHSNetworkPlayerManagerBase.s_LastConnectedGameServerIPPort;
		m_BackupedRoomName = CLHSNetworkPlayerManagerBase.s_LastConnectedRoomName;
		CLHSNetworkPlayerManagerBase.ResetLastConnectedInfos();
	}
	#endregion

	#region Items
	/// <summary>
	/// The team has used as many one-time items as the match allows (the stage's maximum and what
	/// the team's level adds).
	/// </summary>
	public bool IsReachedMaxUsableItems(CGNTeamStat teamstat)
	{
		int level = 1;
		if (m_FirstKickTeam != null && m_FirstKickTeam.m_Stat == teamstat)
		{
			level = m_FirstKickTeam.m_Level;
		}
		else if (m_LastKickTeam != null && m_LastKickTeam.m_Stat == teamstat)
		{
			level = m_LastKickTeam.m_Level;
		}
		return teamstat.m_UsedItems.Count >= m_GameSetting.m_NumMaxItems + CGNTeamStat.GetAddMaxOneItems(level);
	}

	/// <summary>
	/// The item buttons show the player's stock and can be pressed while he may still use one
	/// before the ball flies.
	/// </summary>
	public void SetupNumItemsUI()
	{
		CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;
		bool usable = m_MyKeeper != null && m_Status == EStatus.STATUS_START &&
			(m_KickPhase == EKickPhase.KICK_SETUP || m_KickPhase == EKickPhase.KICK_WAITKICK) &&
			!(m_GameSetting.m_NumMaxItems > 0 && IsReachedMaxUsableItems(m_MyKeeper.m_Owner.m_Stat));
		for (int i = 0; i < m_aItemButtons.Length; i++)
		{
			m_aItemCountLabels[i].m_Component.text = ((int)saveData.m_aOneTimeItems[i]).ToString();
			m_aItemButtons[i].m_Component.isEnabled = usable;
		}
	}
	#endregion

	#region Update
	public void Update()
	{
		float deltatime = CLHSTime.s_DeltaTime;

		if (m_Addon != null)
		{
			m_Addon.Update();
		}

		// The result screen counts its own time (UpdateOutGameUI).
		if (m_Status != EStatus.STATUS_TOTALRESULT)
		{
			m_StatusTime += deltatime;
		}

		UpdateRematchTimers(deltatime);

		if (m_LastReplaying)
		{
			UpdateLastReplay();
		}
		else if (m_Status == EStatus.STATUS_START || m_Status == EStatus.STATUS_RESULT)
		{
			UpdateKick(deltatime);
		}

		UpdateOutGameUI();
		// The result screen checks the emoticons in UpdateOutGameUI.
		if (m_Status != EStatus.STATUS_TOTALRESULT)
		{
			CheckEmoticonUI();
		}
		UpdateScreenChangeEffect(deltatime);

		if (m_Status != EStatus.STATUS_TOTALRESULT)
		{
			UpdateBuffSprites(m_FirstScoreBoard, m_FirstKickTeam);
			UpdateBuffSprites(m_LastScoreBoard, m_LastKickTeam);
		}

		if (m_FirstKeeper != null)
		{
			m_FirstKeeper.Update();
		}
		if (m_LastKeeper != null)
		{
			m_LastKeeper.Update();
		}

		UpdateCamera();
	}

	private void UpdateRematchTimers(float deltatime)
	{
		UpdateRematchTimer(m_FirstKickTeam, deltatime);
		UpdateRematchTimer(m_LastKickTeam, deltatime);
	}

	/// <summary>
	/// A team that got a rematch request and did not answer in time times out.
	/// </summary>
	private void UpdateRematchTimer(CGNTeam team, float deltatime)
	{
		if (team == null || !team.m_RematchReceived || team.m_RematchTimer <= 0.0f)
		{
			return;
		}
		team.m_RematchTimer -= deltatime;
		if (team.m_RematchTimer <= 0.0f && !team.m_RematchSent)
		{
			RematchTimeout(team);
		}
	}

	private void UpdateKick(float deltatime)
	{
		switch (m_KickPhase)
		{
			case EKickPhase.KICK_SETUP:
				// The server has shown both players on the waiting screen long enough when it
				// starts the first kick.
				HideWaitingUI();
				SetupKick();
				break;

			case EKickPhase.KICK_WAITKICK:
				break;

			case EKickPhase.KICK_FLYING:
				m_Computing.Simulate(m_Computing.m_TotalComputingTime + new StrTALDELORFixedPoint(deltatime), true);
				UpdateBallObject();
				if (m_Computing.m_Status != CGNComputing.EStatus.STATUS_PLAYING)
				{
					m_KickPhase = EKickPhase.KICK_ENDED;
					m_KeeperTargetView.SetActive(false);
					if (m_TimerSound != null)
					{
						m_TimerSound.Pause();
					}
					// The server hears of each kick's end once, even when a late defence makes the
					// stage compute it again.
					if (!m_ComputeEndSent)
					{
						m_ComputeEndSent = true;
						m_Addon.ComputeIsEnded(m_MyKeeper.m_Owner, m_Computing.m_Status);
					}
					ShowRoundResult();
				}
				break;

			case EKickPhase.KICK_ENDED:
				ShowRoundResult();
				break;
		}
	}

	/// <summary>
	/// The kicker is at the ball and the keeper on his line; the addon learns that the kick may
	/// start. The player's kicker gets the kick button and the aim.
	/// </summary>
	private void SetupKick()
	{
		m_KickPhase = EKickPhase.KICK_WAITKICK;
		m_BattlePanel.SetActive(true);
		m_LeftPanel.m_GameObject.SetActive(true);
		ShowScoreBoards(true);
		m_FirstKeeper.SetActive(true);
		m_LastKeeper.SetActive(true);

		CGNKeeper kicker = m_Computing.m_CurrentKicker;
		CGNKeeper keeper = m_Computing.m_CurrentKeeper;
		if (kicker.m_BodyGameObject != null)
		{
			// The kicker stands a step behind the spot, facing the goal.
			kicker.m_BodyGameObject.transform.position = new Vector3(0.0f, 0.0f, (float)(double)CGNComputing.c_KickZ - 1.0f);
			kicker.m_BodyGameObject.transform.rotation = Quaternion.identity;
		}
		if (keeper.m_BodyGameObject != null)
		{
			keeper.m_BodyGameObject.transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		}
		keeper.UpdateKeeper3DObject();
		UpdateBallObject();

		bool mykick = kicker == m_MyKeeper;
		m_KickerTargetView.SetActive(mykick);
		m_KickButton.m_Component.isEnabled = mykick;
		SetupNumItemsUI();

		m_Addon.WaitKickStarted(kicker.m_Owner);
	}

	private void UpdateBallObject()
	{
		if (m_Ball == null)
		{
			return;
		}
		StrTALDELORFixedVector3 pos = m_Computing.m_Ball.m_Position;
		m_Ball.m_Resource.m_GameObject.transform.position = new Vector3((float)(double)pos.x, (float)(double)pos.y, (float)(double)pos.z);
	}

	/// <summary>
	/// The last kick is shown again from a replay camera; then the result screen starts.
	/// </summary>
	private void UpdateLastReplay()
	{
		m_ReplayMessagePanel.m_GameObject.SetActive(true);
		if (m_LastReplayTime == 0.0f)
		{
			// The replay starts the stored kick from the spot.
			CRoundResult roundResult = m_aResults[m_CurrentInfo.m_CurrentRound - 1][m_CurrentInfo.m_InRoundIndex];
			m_Computing.Init(m_Computing.m_CurrentKicker.m_Owner, m_Computing.m_CurrentKeeper.m_Owner, false);
			m_Computing.m_Ball.m_Velocity = roundResult.m_StartKickVelocity;
			m_Computing.m_CurrentKeeper.m_DefenceTarget = roundResult.m_DefenceTarget;
			m_Computing.m_CurrentKeeper.m_PredictedBallVelocity = roundResult.m_PredictedKickVelocity;
			m_Computing.m_CurrentKeeper.m_DefenceStartTime = roundResult.m_DefenceTime;
			m_Computing.m_CurrentKeeper.m_AutoDefenceStarted = false;
		}
		m_Computing.Simulate(new StrTALDELORFixedPoint(m_LastReplayTime), true);
		UpdateBallObject();

		if (m_Computing.m_Status != CGNComputing.EStatus.STATUS_PLAYING &&
		    m_LastReplayTime >= (float)(double)m_Computing.m_TotalComputingTime + s_LastReplayEndTime)
		{
			m_LastReplaying = false;
			m_ReplayMessagePanel.m_GameObject.SetActive(false);
			StartTotalResult();
		}
	}

	/// <summary>
	/// The buffs that started on a team show on its score board.
	/// </summary>
	private void UpdateBuffSprites(CScoreBoard board, CGNTeam team)
	{
		if (board == null || team == null)
		{
			return;
		}
		int slot = 0;
		List<CGNBuffBase.EType> buffs = team.m_Stat.m_BuffManager.m_Buffs;
		for (int i = 0; i < buffs.Count && slot < board.m_aBuffSprites.Length; i++, slot++)
		{
			board.m_aBuffSprites[slot].m_GameObject.SetActive(true);
			board.m_aBuffSprites[slot].m_Component.spriteName = string.Format("buff_{0:D2}", (int)buffs[i]);
		}
		for (; slot < board.m_aBuffSprites.Length; slot++)
		{
			board.m_aBuffSprites[slot].m_GameObject.SetActive(false);
		}
		for (int i = 0; i < board.m_aBuffJustStarted.Length; i++)
		{
			if (board.m_aBuffJustStarted[i])
			{
				board.m_aBuffJustStarted[i] = false;
				CLHSSoundObject sound = null;
				CLHSSoundObject.PlaySound(ref sound, m_Owner.m_SoundManager, "sound/game/buff", CGNSaveData.s_EffectVolume, false, false);
			}
		}
	}

	private void UpdateScoreBoards()
	{
		if (m_FirstScoreBoard != null)
		{
			m_FirstScoreBoard.m_ScoreLabel.SetScore(m_TotalFirstScore);
		}
		if (m_LastScoreBoard != null)
		{
			m_LastScoreBoard.m_ScoreLabel.SetScore(m_TotalLastScore);
		}
	}

	public void HideScoreBoards()
	{
		ShowScoreBoards(false);
	}

	private void ShowScoreBoards(bool show)
	{
		m_FirstScoreBoardObject.SetActive(show);
		m_LastScoreBoardObject.SetActive(show);
		m_FirstScoreBoard.m_BuffPanel.SetActive(show);
		m_LastScoreBoard.m_BuffPanel.SetActive(show);
	}

	public void LateUpdate()
	{
		if (m_Computing.m_CurrentKeeper != null && m_KickPhase != EKickPhase.KICK_NONE && m_Status != EStatus.STATUS_TOTALRESULT)
		{
			m_Computing.m_CurrentKeeper.UpdateKeeper3DObject();
		}
	}

	/// <summary>
	/// The aim and defence marks follow the touch on the screen.
	/// </summary>
	public void CustomRender()
	{
		if (m_Touching && m_KickerTargetView.activeInHierarchy)
		{
			SetTargetViewPosition(m_KickerTargetView, m_MyKeeper.m_Owner.m_KickAim);
		}
	}

	/// <summary>
	/// The match draws everything with its views; nothing is drawn here.
	/// </summary>
	public void DrawGUI()
	{
	}
	#endregion

	#region Camera
	public void SetCameraRotation(Quaternion rotation)
	{
		m_Owner.m_MainCamera.transform.localRotation = rotation;
	}

	/// <summary>
	/// Behind the spot, coming closer as the ball flies; a replay camera during the last replay.
	/// The result screen places the camera itself.
	/// </summary>
	public void UpdateCamera()
	{
		if (m_Status == EStatus.STATUS_TOTALRESULT)
		{
			return;
		}

		Vector3 camerapos = new Vector3(0.0f, 1.0f, s_CameraMaxZoomZ);
		Quaternion camerarot = Quaternion.identity;
		float fov = 35.0f;
		bool defaultcamera = true;

		if (m_LastReplaying)
		{
			SetupLastReplayCamera(ref camerapos, ref camerarot, ref fov, ref defaultcamera);
		}

		if (defaultcamera && m_KickPhase == EKickPhase.KICK_FLYING)
		{
			float ballz = (float)(double)m_Computing.m_Ball.m_Position.z;
			float t = (ballz - (float)(double)CGNComputing.c_KickZ) / -(float)(double)CGNComputing.c_KickZ;
			camerapos.z = s_CameraMaxZoomZ + (s_CameraMinZoomZ - s_CameraMaxZoomZ) * Mathf.Clamp01(t);
		}

		m_Owner.m_MainCamera.transform.localPosition = camerapos;
		m_Owner.m_MainCamera.transform.localRotation = camerarot;
		m_Owner.m_MainCamera.fieldOfView = fov;
	}

	/// <summary>
	/// Puts a UI object over the screen point where a world position is seen.
	/// </summary>
	public void SetUIPositionFromWorldPosition(GameObject uiobject, Vector3 worldposition)
	{
		Vector3 screen = m_Owner.m_MainCamera.WorldToScreenPoint(worldposition);
		Vector3 pos = m_UICamera.GetComponent<Camera>().ScreenToWorldPoint(screen);
		pos.z = uiobject.transform.position.z;
		uiobject.transform.position = pos;
	}

	private void SetTargetViewPosition(GameObject view, StrTALDELORFixedVector2 target)
	{
		SetUIPositionFromWorldPosition(view, new Vector3((float)(double)target.x, (float)(double)target.y, 0.0f));
	}
	#endregion

	#region Input
	/// <summary>
	/// The goal-plane point (x, y) a screen position stands for: the screen's width spans the goal
	/// and a post's width beyond each post, its height twice the goal's height.
	/// </summary>
	private StrTALDELORFixedVector2 ScreenToGoalPlane(Vector2 pos)
	{
		float halfwidth = (float)(double)CGNComputing.c_GoalHalfWidth;
		float height = (float)(double)CGNComputing.c_GoalHeight;
		StrTALDELORFixedVector2 point = StrTALDELORFixedVector2.zero;
		point.x = new StrTALDELORFixedPoint((pos.x / Screen.width * 2.0f - 1.0f) * halfwidth * 1.5f);
		point.y = new StrTALDELORFixedPoint(Mathf.Max(0.0f, pos.y / Screen.height * height * 2.0f));
		return point;
	}

	private bool IsMyKickWaiting()
	{
		return m_Status == EStatus.STATUS_START && m_KickPhase == EKickPhase.KICK_WAITKICK && !m_KickSent &&
			m_MyKeeper != null && m_Computing.m_CurrentKicker == m_MyKeeper &&
			m_MyKeeper.m_Owner.m_ControlEnabled && !m_MyKeeper.m_Owner.m_AIEnabled;
	}

	private bool IsMyDefenceSettable()
	{
		return m_Status == EStatus.STATUS_START && m_KickPhase == EKickPhase.KICK_FLYING &&
			m_MyKeeper != null && m_Computing.m_CurrentKeeper == m_MyKeeper &&
			m_MyKeeper.m_Owner.IsDefenceSettable();
	}

	/// <summary>
	/// A touch: the player's kicker starts aiming at the touched point; the player's keeper dives
	/// for it.
	/// </summary>
	public void ScreenPushed(Vector2 pos)
	{
		if (IsMyKickWaiting())
		{
			m_Touching = true;
			m_TouchStartPos = pos;
			m_MyKeeper.m_Owner.m_KickAim = ScreenToGoalPlane(pos);
			m_KickerTargetView.SetActive(true);
		}
		else if (IsMyDefenceSettable())
		{
			CGNKeeper keeper = m_MyKeeper;
			keeper.m_DefenceTarget = ScreenToGoalPlane(pos);
			keeper.m_DefenceStartTime = m_Computing.m_TotalComputingTime;
			keeper.m_PredictedBallVelocity = m_Computing.m_Ball.m_Velocity;
			m_KeeperTargetView.SetActive(true);
			SetTargetViewPosition(m_KeeperTargetView, keeper.m_DefenceTarget);
			m_Addon.KeeperReady(keeper.m_Owner);
		}
	}

	public void ScreenDragged(Vector2 pos)
	{
		if (m_Touching && IsMyKickWaiting())
		{
			m_MyKeeper.m_Owner.m_KickAim = ScreenToGoalPlane(pos);
		}
	}

	/// <summary>
	/// The end of the player's aiming swipe kicks: aimed where it ends, as strong as it was long
	/// (half the screen's height is full strength).
	/// </summary>
	public void ScreenUped(Vector2 pos)
	{
		if (!m_Touching)
		{
			return;
		}
		m_Touching = false;
		if (!IsMyKickWaiting())
		{
			return;
		}
		CGNTeam myteam = m_MyKeeper.m_Owner;
		myteam.m_KickAim = ScreenToGoalPlane(pos);
		float strength = Mathf.Clamp01((pos - m_TouchStartPos).magnitude / (Screen.height * 0.5f));
		myteam.m_KickStrength = new StrTALDELORFixedPoint(strength);
		KickStart(myteam);
	}

	/// <summary>
	/// The team kicks the current kick (the kick button, a swipe, or the computer). The addon takes
	/// the kick to the server once.
	/// </summary>
	public void KickStart(CGNTeam team)
	{
		if (m_Status != EStatus.STATUS_START || m_KickPhase != EKickPhase.KICK_WAITKICK || m_KickSent)
		{
			return;
		}
		if (m_Computing.m_CurrentKicker == null || m_Computing.m_CurrentKicker.m_Owner != team)
		{
			return;
		}
		m_KickSent = true;
		m_Touching = false;
		m_KickButton.m_Component.isEnabled = false;
		m_Addon.KickStart(team);
	}
	#endregion

	#region Emoticon
	/// <summary>
	/// An emoticon button (Emoticon1, Emoticon2 ...: the emoticon's code) shows it beside the
	/// player's board and sends it.
	/// </summary>
	public void EmoticonClicked(UIButton button)
	{
		if (button == null || m_MyKeeper == null)
		{
			return;
		}
		CGNTeam myteam = m_MyKeeper.m_Owner;
		if (myteam.m_Stat.m_EmoticonSent)
		{
			return;
		}
		int code;
		if (!int.TryParse(button.gameObject.name.Substring("Emoticon".Length), out code))
		{
			return;
		}
		SetEmoticon(myteam, code);
		m_Addon.SendEmoticon(myteam, code);
	}

	/// <summary>
	/// Shown emoticons go after their time; the player may send another once his is gone.
	/// </summary>
	public void CheckEmoticonUI()
	{
		float deltatime = CLHSTime.s_DeltaTime;
		if (m_FirstTeamEmoticonUI != null && !m_FirstTeamEmoticonUI.Update(deltatime) && m_FirstKickTeam != null)
		{
			m_FirstKickTeam.m_Stat.m_EmoticonSent = false;
		}
		if (m_LastTeamEmoticonUI != null && !m_LastTeamEmoticonUI.Update(deltatime) && m_LastKickTeam != null)
		{
			m_LastKickTeam.m_Stat.m_EmoticonSent = false;
		}
		bool enabled = m_MyKeeper != null && !m_MyKeeper.m_Owner.m_Stat.m_EmoticonSent;
		for (int i = 0; i < m_aEmoticonButtons.Length; i++)
		{
			m_aEmoticonButtons[i].m_Component.isEnabled = enabled;
		}
	}
	#endregion

	#region Waiting UI
	/// <summary>
	/// The waiting screen: looking for the opponent, with the way back.
	/// </summary>
	public void ShowWaitingUI()
	{
		m_WaitingPanel.SetActive(true);
		m_WaitingMessagePanel.m_GameObject.SetActive(true);
		m_WaitingCancelButton.m_GameObject.SetActive(true);
		m_WaitingVSSprite.m_GameObject.SetActive(false);
		m_SpecialMatchPanel.m_GameObject.SetActive(false);
		m_MyWaitingChar.m_SubGroup.SetActive(false);
		m_EnemyWaitingChar.m_SubGroup.SetActive(false);
		m_EnemyWaitingChar.m_Panel.m_GameObject.SetActive(false);
		m_BattlePanel.SetActive(false);
		m_WaitingSoundPlayed = false;
		m_StatusTime = 0.0f;
	}

	public void HideWaitingUI()
	{
		if (!m_WaitingPanel.activeSelf)
		{
			return;
		}
		m_WaitingPanel.SetActive(false);
		if (m_Status != EStatus.STATUS_TOTALRESULT)
		{
			m_BattlePanel.SetActive(true);
		}
	}

	/// <summary>
	/// The players' keepers on the waiting screen stand in their team-setting pose.
	/// </summary>
	public void UpateAllPlayerKeepersWhenTeamSetting()
	{
		for (int i = 0; i < m_Addon.GetNumTeams(); i++)
		{
			CGNTeam team = m_Addon.GetTeamWithIndex(i);
			if (team == null || team.m_Keeper == null || team.m_Keeper.m_Animator == null)
			{
				continue;
			}
			CGNKeeper keeper = team.m_Keeper;
			keeper.m_Animator.SetBool(keeper.m_AnimParamID_TeamSetting, true);
			keeper.m_Animator.SetInteger(keeper.m_AnimParamID_MeOrEnemy, (keeper == m_MyKeeper || (m_MyKeeper == null && team == m_Addon.GetMyTeam())) ? 0 : 1);
		}
	}

	/// <summary>
	/// A black cover that fades in, holds and fades out. Calls while one runs do not restart it
	/// unless restart.
	/// </summary>
	public void ShowScreenChangeEffect(float fadein, float hold, float fadeout, bool restart)
	{
		if (m_ScreenChangeTime >= 0.0f && !restart)
		{
			return;
		}
		m_ScreenChangeIn = fadein;
		m_ScreenChangeHold = hold;
		m_ScreenChangeOut = fadeout;
		m_ScreenChangeTime = 0.0f;
		m_ScreenChangeSprite.m_GameObject.SetActive(true);
		UpdateScreenChangeEffect(0.0f);
	}

	private void UpdateScreenChangeEffect(float deltatime)
	{
		if (m_ScreenChangeTime < 0.0f)
		{
			return;
		}
		m_ScreenChangeTime += deltatime;
		float t = m_ScreenChangeTime;
		float alpha;
		if (t < m_ScreenChangeIn)
		{
			alpha = t / m_ScreenChangeIn;
		}
		else if (t < m_ScreenChangeIn + m_ScreenChangeHold)
		{
			alpha = 1.0f;
		}
		else if (t < m_ScreenChangeIn + m_ScreenChangeHold + m_ScreenChangeOut)
		{
			alpha = 1.0f - (t - m_ScreenChangeIn - m_ScreenChangeHold) / m_ScreenChangeOut;
		}
		else
		{
			m_ScreenChangeTime = -1.0f;
			m_ScreenChangeSprite.m_GameObject.SetActive(false);
			return;
		}
		m_ScreenChangeSprite.m_Component.color = new Color(0.0f, 0.0f, 0.0f, alpha);
	}
	#endregion

	#region Total Result
	/// <summary>
	/// The match is over: the battle screen goes and the result screen is set up over the next
	/// frames (UpdateOutGameUI); a multiplay match counts for the achievements and the ranking.
	/// </summary>
	public void StartTotalResult()
	{
		m_Status = EStatus.STATUS_TOTALRESULT;
		m_StatusTime = 0.0f;
		m_KickPhase = EKickPhase.KICK_NONE;
		m_UpdateCount = 3;
		m_TotalResultTime = -1.0f;
		m_EXPTime = -1.0f;
		m_LastReplaying = false;
		m_RidiculeReady = IsMultiPlay();

		HideWaitingUI();
		m_BattlePanel.SetActive(false);
		HideScoreBoards();
		m_GoalSign.Hide();
		m_NoGoalSign.Hide();
		m_CheerUpPanel.SetActive(false);
		m_FailPanel.SetActive(false);
		m_TotalResultPanel.SetActive(false);
		m_LevelUpPanel.m_GameObject.SetActive(false);
		m_AchievementPanel.m_GameObject.SetActive(false);
		m_RematchRequestGroup.SetActive(false);

		if (m_TimerSound != null)
		{
			m_TimerSound.Pause();
		}
		if (m_BattleMusic != null)
		{
			m_BattleMusic.Pause();
		}
		if (m_FanLoopSound != null)
		{
			m_FanLoopSound.Pause();
		}

		// The result camera looks at the medal stage, where SetupKeeperPosAndRot puts the keepers.
		m_Owner.m_MainCamera.transform.localPosition = new Vector3(0.35f, 0.4f, -64.0f);
		m_Owner.m_MainCamera.transform.localRotation = Quaternion.identity;
		m_Owner.m_MainCamera.fieldOfView = 35.0f;

		if (m_FirstKeeper != null)
		{
			m_FirstKeeper.SetActive(true);
		}
		if (m_LastKeeper != null)
		{
			m_LastKeeper.SetActive(true);
		}

		ProcessGameResult();
	}

	/// <summary>
	/// On the medal stage the winner stands at x = 0 (the first medal), the loser at x = 0.7; on a
	/// draw the first kick team's keeper takes x = 0. Both face the camera.
	/// </summary>
	public void SetupKeeperPosAndRot(CGNKeeper keeper, int resultparam)
	{
		if (keeper == null || keeper.m_BodyGameObject == null)
		{
			return;
		}
		float x;
		if (resultparam == 3)
		{
			x = 0.0f;
		}
		else if (resultparam == 2)
		{
			x = 0.7f;
		}
		else
		{
			x = (keeper == m_FirstKeeper) ? 0.0f : 0.7f;
		}
		keeper.m_BodyGameObject.transform.position = new Vector3(x, -0.6f, -60.0f);
		keeper.m_BodyGameObject.transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
	}

	/// <summary>
	/// The result panel: the player's EXP, gold and ranking counters from his score, the rematch
	/// offer of a multiplay match (not without the gold for the entry fee) and the way out once
	/// the counters are done.
	/// </summary>
	public void ShowTotalResultUI()
	{
		m_TotalResultPanel.SetActive(true);
		m_WinLosePanel.m_GameObject.SetActive(false);
		m_TotalResultTime = 0.0f;
		m_EXPTime = -1.0f;

		StrScore myscore = (m_FirstKeeper == m_MyKeeper) ? m_TotalFirstScore : m_TotalLastScore;
		m_RankPoint.Setup(myscore.m_RankingPoint, 0.3f);
		m_TotalEXP.Setup(myscore.m_TotalEXP, 0.6f);
		m_TouchGoalGold.Setup(myscore.m_TouchGoalGold, 0.9f);
		m_KeeperGrapGold.Setup(myscore.m_CatchGold, 1.2f);
		m_WinBonusGold.Setup(myscore.m_BonusGold, 1.5f);
		m_GameGoldView.Setup(myscore.m_GameGold, 1.8f);
		m_TotalGold.Setup(myscore.m_TotalGold + myscore.m_GameGold, 2.1f);

		m_QuitButton.m_Component.isEnabled = false;
		m_LevelUpPanel.m_GameObject.SetActive(false);
		m_AchievementPanel.m_GameObject.SetActive(false);
		m_RematchRequestGroup.SetActive(false);

		CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;
		m_RematchDisabledByLackOfGold = (int)saveData.m_Gold < m_RematchGold;
		m_RematchButton.m_GameObject.SetActive(IsMultiPlay());
		m_RematchButton.m_Component.isEnabled = IsMultiPlay() && !m_RematchDisabledByLackOfGold;

		m_RidiculeComplaintButton.m_GameObject.SetActive(IsMultiPlay() && m_RidiculeShowPanel.m_GameObject.activeSelf);
		m_RidiculeComplaintButton.m_Component.isEnabled = true;
	}

	/// <summary>
	/// The taunt panel shows who sent it: his nickname in his font and his portrait.
	/// </summary>
	public void SetupRidiculeNickAndPortrait(CGNTeam team)
	{
		m_RidiculeNicknameLabel.m_Component.text = team.m_NickName;
		CLHSNGUIFuncs.SetupLabelFont(m_RidiculeNicknameLabel.m_Component, team.m_NickFont);
		SetupPortrait(m_RidiculePortrait, team);
	}
	#endregion

	#region Score Board
	private partial class CScoreBoard : IDisposable
	{
		/// <summary>
		/// Takes the board's buff panel out of the view and lets its labels go.
		/// </summary>
		public void Dispose()
		{
			if (m_ScoreLabel != null)
			{
				m_ScoreLabel.Dispose();
			}
			m_ScoreLabel = null;
			CLHSUtilFuncs.DestroyGameObject(ref m_BuffPanel);
			m_NicknameLabel = null;
			m_LevelLabel = null;
			m_Icon = null;
			m_IconTexture = null;
			m_Portrait = null;
			for (int i = 0; i < m_aBuffSprites.Length; i++)
			{
				m_aBuffSprites[i] = null;
			}
		}
	}
	#endregion
}
