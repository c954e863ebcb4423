/*
 * Declares the state of a partial class that implements System.IDisposable. It holds three string
 * item-code constants, one integer constant and a large set of instance fields: CLHSUIComponent
 * wrappers around NGUI widgets (labels, buttons, panels, sprites, textures, toggles, inputs,
 * sliders, scroll bars), plain GameObjects and Transforms, arrays and lists of helper UI objects,
 * and flags, counters, indexes and timers. Only some fields have initializers, so the rest begin
 * at the type default (null, false or 0). Public fields can be read and replaced from outside the
 * class, so any outside code can change them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TALDELOR;
using JsonFx.Json;

public partial class CGNCharUI : System.IDisposable
{
	/// <summary>
	/// Being public const, this value and the two below are copied into any assembly that reads
	/// them at compile time, so editing one means recompiling those readers too.
	/// </summary>
	public const string c_PaymentBonusItemCode = "emblem100bonus";
	public const string c_Payment50OriginalItemCode = "emblem50original";
	public const string c_Payment50DiscountItemCode = "emblem50discount";

	/// <summary>
	/// A public int const with the value 10; like the strings above, it is inlined into callers
	/// rather than read at runtime.
	/// </summary>
	public const int c_SkillLotteryRank5Gold = 10;

	// for server protocol
	private int m_UpdateCounter = 0;

	// for data protocol
	private bool m_MyDataIsReceived = false;
	/// <summary>
	/// Public and null until assigned, so any reader must allow for no save data being present yet.
	/// </summary>
	public CGNSaveData m_CurrentSaveData = null;
	/// <summary>
	/// No initializer, so this reference and the character reference below stay null until
	/// assigned.
	/// </summary>
	private CGNTeam m_MyTeam;
	private CCharUICharacter m_MyCharacter;

	// CHAR VIEW UI variables
	private CLHS3DObject m_Ball = null;
	/// <summary>
	/// Public float with no initializer, so it starts at 0.
	/// </summary>
	public float m_CharacterIdleTime;

	private CLHSUIComponent<UIPanel> m_OptionPanel;
	public CLHSUIComponent<UIButton> m_CameraButton;
	public CLHSUIComponent<UIButton> m_BackButton;
	private GameObject m_UICamera;
	public GameObject m_CharPanel;
	private CLHSUIComponent<UILabel> m_EmblemLabel;
	private CLHSUIComponent<UILabel> m_GoldLabel;
	private CLHSUIComponent<UILabel> m_RankLabel;
	private CLHSUIComponent<UILabel> m_StatPointLabel;
	private CLHSUIComponent<UILabel> m_NickLabel;
	private CLHSUIComponent<UILabel> m_MyLevelLabel;
	private CLHSUIComponent<UIButton> m_ProfileButton;
	private CLHSUIComponent<UIButton> m_OutButton;
	private CLHSUIComponent<UIButton> m_PurchaseButton;
	private CLHSUIComponent<UIButton> m_WorldRankingButton;
	private CLHSUIComponent<UIButton> m_GoldExchangeButton;
	private CLHSUIComponent<UIButton> m_PointButton;
	private CLHSUIComponent<UIButton> m_SettingButton;
	private CLHSUIComponent<UIPanel> m_MyCharViewPanel;
	private CLHSUIComponent<UIPanel> m_PartsPanel;
	private CLHSUIComponent<UIPanel> m_BottomPanel;
	private CLHSUIComponent<UIPanel> m_TabsPanel;
	private CLHSUIComponent<UIPanel> m_FatigueBarPanel;
	private CLHSUIComponent<UISprite> m_FatigueBar;
	private GameObject m_FatigueEffect;
	private CLHSUIComponent<UISprite> m_MyPortraitSprite;
	private CLHSUIComponent<UITexture> m_MyPortraitTexture;
	private CLHSNGUIPortrait m_MyPortrait;
	/// <summary>
	/// An array field with no initializer: it is null, not empty, until an array is created and
	/// assigned.
	/// </summary>
	private ParticleEmitter[] m_aDanceEffects;
	/// <summary>
	/// Starts at 0 because it has no initializer.
	/// </summary>
	private float m_CharacterRotXVelocity;

	private CLHSUIComponent<UIPanel> m_StatViewPanel;
	private CLHSUIComponent<UILabel> m_KickPowerLabel;
	private CLHSUIComponent<UILabel> m_KickAccuracyLabel;
	private CLHSUIComponent<UILabel> m_KeeperElasticityLabel;
	private CLHSUIComponent<UILabel> m_KeeperSpeedLabel;
	private CLHSUIComponent<UISprite> m_KickPowerBar;
	private CLHSUIComponent<UISprite> m_KickAccuracyBar;
	private CLHSUIComponent<UISprite> m_KeeperElasticityBar;
	private CLHSUIComponent<UISprite> m_KeeperSpeedBar;
	private CLHSUIComponent<UIButton> m_LeftButton;
	private CLHSUIComponent<UIButton> m_RightButton;
	private GameObject m_LeftButtonEffect;
	private GameObject m_RightButtonEffect;
	private CLHSUIComponent<UIToggle> m_EquipCheck;
	private CLHSUIComponent<UIToggle> m_UpgradeCheck;
	private CLHSUIComponent<UIToggle> m_StoreCheck;
	private CLHSUIComponent<UIToggle> m_SpecialCheck;
	private CLHSUIComponent<UIToggle> m_SkillSystemCheck;
	/// <summary>
	/// Public enum field with no initializer, so it holds the enum's zero value until assigned.
	/// </summary>
	public EWindowType m_WindowType;
	/// <summary>
	/// Unlike most fields here, this one has an explicit starting value, the hair part.
	/// </summary>
	private CGNShopItem.EPart m_PartType = CGNShopItem.EPart.PART_HAIR;
	private CLHSNGUIMessageBox m_CharUIMessageBox;
	private Light m_GoalLight;
	private Light m_KickerLight;

	private CLHSSoundObject m_CharViewMusic;

	private CLHSSubComponentManager m_EmblemEffect1;
	private CLHSSubComponentManager m_EmblemEffect2;
	private CLHSSubComponentManager m_EmblemEffect3;
	private Animation m_EmblemEffectAnimation;

	private CLHSSubComponentManager m_GoldEffect1;
	private CLHSSubComponentManager m_GoldEffect2;
	
	/// <summary>
	/// A DateTime of zero ticks, the same value as DateTime.MinValue, so every later time compares
	/// greater than it.
	/// </summary>
	private DateTime m_LastCheckServerTime = new DateTime(0);

	/// <summary>
	/// Starts false; it has an explicit false initializer like the flags below.
	/// </summary>
	private bool m_FatigueAlert = false;

	/// <summary>
	/// Public flag starting false, so outside code can set or clear it.
	/// </summary>
	public bool m_UserdataRecovered = false;

	// achievement
	private GameObject m_AchieveViewPanel;
	private CLHSUIComponent<UIPanel> m_AchievementsPanel;
	private CLHSUIComponent<UIScrollBar> m_AchievementsScrollBar;
	private Transform m_AchievePanelTopLeft;
	private Transform m_AchievePanelBottomRight;
	private GameObject m_AchievementListMasterObject;
	private CAchievementListUI m_AchievementsListUI;
	private GameObject m_AchievementEvent;
	private GameObject m_AchievementButtonEffect;
	private CLHSUIComponent<UISprite> m_NumAchievementBG;
	private CLHSUIComponent<UILabel> m_NumAchievementLabel;

	/// <summary>
	/// Null until assigned; nothing in these declarations sets it.
	/// </summary>
	private CGNAchievementBase m_CurrentRewardAchievement;

	// billing
	private GameObject m_BillingPanel;
	/// <summary>
	/// Null until an array is created; a separate flag below starts false alongside it.
	/// </summary>
	private CBillingOnePanel[] m_aBillingOnePanels;
	private bool m_StoreListIsSet = false;

	/// <summary>
	/// This public flag and the public field after it start false and null, and outside code may
	/// set either.
	/// </summary>
	public bool m_ShowGoldExchangeUIAfterBilling = false;
	public ShowUIFuncType m_ShowingUIAfterGoldExchange = null;

	// for ITEM billing
	public bool m_GameSelectBilling = false;

	/// <summary>
	/// Public GameObject and public button wrapper sit among private labels of the same group, so
	/// only those two are reachable from outside.
	/// </summary>
	public GameObject m_BillingResultPanel;
	private CLHSUIComponent<UILabel> m_BillingResultEmblemLabel;
	private CLHSUIComponent<UILabel> m_BillingResultMessageLabel;
	public CLHSUIComponent<UIButton> m_BillingResultCloseButton;

	/// <summary>
	/// Starts false; the public field after it starts null.
	/// </summary>
	private bool m_BillingSuccess = false;
	public ShowUIFuncType m_ShowingUIAfterPurchase = null;

	// goldexchange
	private GameObject m_GoldExchangePanel;
	/// <summary>
	/// Like the other panel arrays, null until assigned.
	/// </summary>
	private CGoldExchangeOnePanel[] m_aGoldExchangeOnePanels;

	// coupon
	private GameObject m_CouponPanel;
	private CLHSUIComponent<UIInput> m_CouponInput;
	private CLHSUIComponent<UILabel> m_CouponMessageLabel;
	/// <summary>
	/// Initialised to an empty string rather than null, so string operations on it do not fail
	/// before a value is stored.
	/// </summary>
	private string m_CurrentProcessingCoupon = "";

	// reward
	private GameObject m_RewardPanel;
	private CLHSUIComponent<UILabel> m_RewardGoldLabel;
	private CLHSUIComponent<UILabel> m_RewardPointLabel;
	/// <summary>
	/// Array of reward UI objects, null until created.
	/// </summary>
	private CItemRewardUI[] m_aRewardUIs;

	// gold charge direct
	private GameObject m_GoldChargePanel;
	private CGoldChargeDirectOnePanel[] m_aGoldChargeDirectOnePanels;
	/// <summary>
	/// A single panel object of the same type as the array above, kept apart from it; null until
	/// assigned.
	/// </summary>
	private CGoldChargeDirectOnePanel m_GoldChargeDirectDailyBonusPanel;
	/// <summary>
	/// Private, unlike the similar fields in the billing and gold exchange groups, which are
	/// public.
	/// </summary>
	private ShowUIFuncType m_ShowingUIAfterGoldCharge = null;

	// potion discount
	private GameObject m_PotionDiscountPanel;
	private CPotionDiscountOnePanel[] m_aPotionDiscountOnePanels;
	/// <summary>
	/// Public flag starting false.
	/// </summary>
	public bool m_ShowPotionDiscountUI = false;

	/// <summary>
	/// Starts false because no initializer is given.
	/// </summary>
	private bool m_DontQueryDiscountClosing = false;

	// payment bonus
	private GameObject m_PaymentBonusPanel;
	private GameObject m_PaymentBonusEmblemGroup;
	private GameObject m_PaymentBonusGoldGroup;
	private GameObject m_PaymentBonusSkillSprite;
	private CLHSUIComponent<UISprite> m_PaymentBonusPlus1;
	private CLHSUIComponent<UISprite> m_PaymentBonusPlus2;
	private CLHSUIComponent<UILabel> m_PaymentBonusValueLabel;
	private CLHSUIComponent<UIButton> m_PaymentBonusPurchaseButton;
	private CLHSUIComponent<UIButton> m_PaymentBonusCloseButton;
	/// <summary>
	/// Public flag starting false; the float after it starts at 0.0f.
	/// </summary>
	public bool m_ShowPaymentBonusUI = false;
	private float m_PaymentBonusUITime = 0.0f;

	// payment discount
	private GameObject m_PaymentDiscountPanel;
	private GameObject m_PaymentDiscountEmblemGroup;
	private CLHSUIComponent<UILabel> m_PaymentOriginalValueLabel;
	private CLHSUIComponent<UILabel> m_PaymentDiscountValueLabel;
	private CLHSUIComponent<UIButton> m_PaymentDiscountPurchaseButton;
	private CLHSUIComponent<UIButton> m_PaymentDiscountCloseButton;
	/// <summary>
	/// Same pattern as the bonus group: a public flag starting false and a private float starting
	/// at 0.0f.
	/// </summary>
	public bool m_ShowPaymentDiscountUI = false;
	private float m_PaymentDiscountUITime = 0.0f;

	// equip discount
	private GameObject m_EquipDiscountPanel;
	private CEquipDiscountOnePanel[] m_aEquipDiscountOnePanels;
	private CLHSUIComponent<UILabel> m_EquipDiscountTitleLabel;
	private CLHSUIComponent<UILabel> m_EquipDiscountOldEmblemLabel;
	private CLHSUIComponent<UILabel> m_EquipDiscountOldGoldLabel;
	private CLHSUIComponent<UILabel> m_EquipDiscountNewEmblemLabel;
	private CLHSUIComponent<UIButton> m_EquipDiscountBuyButton;
	private CLHSUIComponent<UIButton> m_EquipDiscountCloseButton;
	private GameObject m_EquipDiscountMessageGroup;
	/// <summary>
	/// Public flag starting false; the float after it starts at 0.0f.
	/// </summary>
	public bool m_ShowEquipDiscountUI = false;
	private float m_EquipDiscountUITime = 0.0f;
	/// <summary>
	/// Public int array that starts null, so readers must check for null before using its length or
	/// elements.
	/// </summary>
	public int[] m_aEquipDiscountItems = null;

	// init setting
	public GameObject m_InitSettingPanel;
	private CLHSUIComponent<UILabel> m_BackNumber1Label;
	private CLHSUIComponent<UILabel> m_BackNumber10Label;
	private CLHSUIComponent<UIPanel> m_BackNumberPanel;
	private CLHSUIComponent<UIToggle> m_MaleCheck;
	private CLHSUIComponent<UIToggle> m_FemaleCheck;
	private CLHSUIComponent<UIButton> m_InitConfirmButton;
	private CLHSUIComponent<UIButton> m_InitCancelButton;

	// profile setting
	private GameObject m_ProfilePanel;
	private CLHSUIComponent<UILabel> m_ProfileWinLabel;
	private CLHSUIComponent<UILabel> m_ProfileLoseLabel;
	private CLHSUIComponent<UILabel> m_ProfileDrawLabel;
	private CLHSUIComponent<UILabel> m_ProfileAbandonLabel;
	private CLHSUIComponent<UILabel> m_CustomNicknameGuideLabel;
	private CLHSUIComponent<UILabel> m_RidiculeGuideLabel;
	private CLHSUIComponent<UIInput> m_CustomNicknameInput;
	private CLHSUIComponent<UIInput> m_RidiculeInput;
	private CLHSUIComponent<UIButton> m_ProfileConfirmButton;
	private CLHSUIComponent<UIButton> m_ProfileCancelButton;
	private CLHSUIComponent<UISprite> m_BigPortraitSprite;
	private CLHSUIComponent<UITexture> m_BigPortraitTexture;
	private CLHSNGUIPortrait m_BigPortrait;
	/// <summary>
	/// Holds raw UIButton references in an array, not CLHSUIComponent wrappers; null until
	/// assigned.
	/// </summary>
	private UIButton[] m_aPortraitButtons;

	// items view setting
	private GameObject m_ItemsViewPanel;
	private CLHSUIComponent<UIPanel> m_ItemsPanel;
	private CLHSUIComponent<UIScrollBar> m_ItemsScrollBar;
	private Transform m_ItemPanelTopLeft;
	private Transform m_ItemPanelBottomRight;
	private CLHSUIComponent<UILabel> m_BuyGuideLabel;
	private CLHSUIComponent<UIButton> m_RevertButton;
	/// <summary>
	/// An array of lists: the array itself is null at first, and once created each element is still
	/// a null list until one is constructed for it.
	/// </summary>
	private List<CMyItem>[] m_aaMyItems;
	/// <summary>
	/// Same two-level shape as the array above: the array is created first, then a list per
	/// element.
	/// </summary>
	private List<CGNShopItem>[] m_aaShopItems;
	private GameObject m_ItemListMasterObject;
	private CShopItemListUI[] m_aShopItemListUIs;
	private CMyItemListUI[] m_aMyItemListUIs;
	private GameObject m_ItemListEventObject;
	private GameObject m_BuyItemOptionPanel;
	private CLHSUIComponent<UILabel> m_BuyItemNameLabel;
	private CLHSUIComponent<UILabel> m_BuyItemSpecLabel;
	private CLHSUIComponent<UILabel> m_BuyItemDetailLabel;
	private CLHSUIComponent<UILabel> m_7DValueLabel;
	private CLHSUIComponent<UILabel> m_30DValueLabel;
	private CLHSUIComponent<UILabel> m_InfValueLabel;
	private CLHSUIComponent<UISprite> m_7DGoldIcon;
	private CLHSUIComponent<UISprite> m_30DGoldIcon;
	private CLHSUIComponent<UISprite> m_InfGoldIcon;

	/// <summary>
	/// Null until assigned.
	/// </summary>
	private CGNShopItem m_CurrentBuyingItem = null;

	// login & notice
	public GameObject m_LoginPanel;
	public CLHSUIComponent<UIPanel> m_WebPanel;
	public CLHSUIComponent<UIPanel> m_LoginSelectionPanel;
	public CLHSUIComponent<UIPanel> m_LoginTouchPanel;
	public CLHSUIComponent<UILabel> m_WebLoadingLabel;
	public CLHSUIComponent<UILabel> m_LoginMessageLabel;
	public CLHSUIComponent<UIPanel> m_PolicyPanel;
	/// <summary>
	/// Both privacy-panel fields are CPrivacyUI objects rather than widget wrappers.
	/// </summary>
	private CPrivacyUI m_PolicyPrivacyPanel;
	private CPrivacyUI m_PolicyTOAPanel;
	private CLHSUIComponent<UIButton> m_PolicyConfirmButton;
	/// <summary>
	/// Created empty at construction, so it is never null at first, and being public it can be
	/// filled or replaced from outside the class.
	/// </summary>
	public List<CNotice> m_Notices = new List<CNotice>();
	/// <summary>
	/// Starts at 0 while the notice list starts empty, so indexing the list with it needs a count
	/// check first.
	/// </summary>
	private int m_CurrentNoticeIndex = 0;
	/// <summary>
	/// Starts false because it has an explicit false initializer.
	/// </summary>
	private bool m_NoticeRetrieved = false;
	private GameObject m_NoticeButtonEffect;
	private CLHSUIComponent<UISprite> m_NumNoticeBG;
	private CLHSUIComponent<UILabel> m_NumNoticeLabel;
	private GameObject m_NoticePanel;
	private CLHSUIComponent<UILabel> m_NoticeLabel;
	private CLHSUIComponent<UIButton> m_NoticePreviousButton;
	private CLHSUIComponent<UIButton> m_NoticeNextButton;
	private CLHSUIComponent<UIPanel> m_NoticeMessagePanel;

	// mail
	private int m_CurrentMailIndex = 0;
	/// <summary>
	/// Null until assigned.
	/// </summary>
	private CLHSMail m_CurrentPosingMail = null;
	private CLHSUIComponent<UILabel> m_MailNumLabel;
	private CLHSUIComponent<UISprite> m_MailNumBG;
	private GameObject m_MailButtonEffectBG;
	private GameObject m_MailPanel;
	private CLHSUIComponent<UILabel> m_MailLabel;
	private CLHSUIComponent<UILabel> m_MailNicknameLabel;
	private CLHSUIComponent<UILabel> m_MailDateLabel;
	private CLHSUIComponent<UIButton> m_MailPreviousButton;
	private CLHSUIComponent<UIButton> m_MailNextButton;
	private CLHSUIComponent<UIButton> m_LikeButton;
	private CLHSUIComponent<UIPanel> m_MailMessagePanel;
	private CLHSUIComponent<UITexture> m_MailImage1;
	private CLHSUIComponent<UITexture> m_MailImage2;
	private CLHSUIComponent<UISprite> m_MailSprite1;
	private CLHSUIComponent<UISprite> m_MailSprite2;

	// serial login
	private GameObject m_SerialLoginPanel;
	/// <summary>
	/// Public flag starting false.
	/// </summary>
	public bool m_ShowSerialLoginUI = false;
	private CSerialLoginOnePanel[] m_aSerialLoginOnePanels;
	/// <summary>
	/// Null until assigned, not an empty array.
	/// </summary>
	private Vector2[] m_aSerialOnePositions = null;

	// setting
	private GameObject m_SettingPanel;
	private CLHSUIComponent<UIButton> m_LogoutButton;
	private CLHSUIComponent<UIButton> m_UnregisterButton;
	private CLHSUIComponent<UIButton> m_SettingCloseButton;
	/// <summary>
	/// This slider and the one below are public, so their values can be read or set from outside
	/// the class.
	/// </summary>
	public CLHSUIComponent<UISlider> m_EffectVolumeSlider;
	public CLHSUIComponent<UISlider> m_MusicVolumeSlider;
	private CLHSUIComponent<UILabel> m_MySocialIDLabel;
	private CLHSUIComponent<UILabel> m_VersionLabel;
	/// <summary>
	/// Public toggle wrappers, while the raw UIButton fields two lines below are private.
	/// </summary>
	public CLHSUIComponent<UIToggle> m_BlockMessageCheck;
	public CLHSUIComponent<UIToggle> m_AllowSocialProfileCheck;
	/// <summary>
	/// Plain UIButton references, not wrapped in CLHSUIComponent like most widgets here.
	/// </summary>
	private UIButton m_BlockMessageButton;
	private UIButton m_AllowSocialProfileButton;
	private GameObject m_AskPanel;
	private CLHSUIComponent<UIInput> m_AskTitleInput;
	private CLHSUIComponent<UIInput> m_AskEmailInput;
	private CLHSUIComponent<UIInput> m_AskContentInput;
	private CLHSUIComponent<UIToggle> m_AskAgreeCheck;
	private CLHSUIComponent<UIButton> m_AskSendButton;

	// skill sysetm
	private GameObject m_SkillSystemPanel;
	private CLHSUIComponent<UIPanel> m_SkillsPanel;
	private CLHSUIComponent<UIPanel> m_SkillInfoPanel;
	private CLHSUIComponent<UIPanel> m_TutorialSkillPanel;
	/// <summary>
	/// Array of skill UI objects, null until created.
	/// </summary>
	private CSkillUI[] m_aSkillUIs;
	/// <summary>
	/// Starts false because no initializer is given.
	/// </summary>
	private bool m_RecentlySkillAquired;
	/// <summary>
	/// Null until assigned.
	/// </summary>
	private CGNSkillBase m_CurrentInfoSkill = null;
	private CLHSUIComponent<UISprite> m_SkillInfoIcon;
	private CLHSUIComponent<UILabel> m_SkillTitleLabel;
	private CLHSUIComponent<UILabel> m_SkillDetailLabel;
	private CLHSUIComponent<UILabel> m_SkillCurrentInfoLabel;
	private CLHSUIComponent<UILabel> m_SkillNextInfoLabel;
	private CLHSUIComponent<UILabel> m_SkillMaxInfoLabel;

	// skill lottery
	private GameObject m_SkillLotteryPanel;
	private CLHSUIComponent<UIButton> m_SkillLotteryEnter1Button;
	private CLHSUIComponent<UIButton> m_SkillLotteryEnter3Button;
	private CLHSUIComponent<UIButton> m_SkillLotteryEnter10Button;
	private CLHSUIComponent<UIButton> m_SkillLotteryCloseButton;
	/// <summary>
	/// Array of GameObjects, null until created.
	/// </summary>
	private GameObject[] m_aSkillLotteryButtonEffects;
	private CLHSUIComponent<UIPanel> m_SkillLotteryRankPanel;
	private GameObject m_SkillLotteryMachine;
	private Animation m_SkillLotteryAnimation;
	/// <summary>
	/// Array field with no initializer, so it starts null.
	/// </summary>
	private CSkillLotteryRankOneUI[] m_aSkillLotteryRankUIs;
	/// <summary>
	/// Starts at 0 because it has no initializer.
	/// </summary>
	private float m_SkillLastLotteryCheckTime;

	// skill lottery result
	private GameObject m_SkillLotteryResultPanel;
	private CLHSUIComponent<UISprite> m_SkillLotteryResultSkill;
	private CLHSUIComponent<UISprite> m_SkillLotteryResultSkillOutline;
	private CLHSUIComponent<UISprite> m_SkillLotteryResultRankBG;
	private CLHSUIComponent<UISprite> m_SkillLotteryResultGold;
	private CLHSUIComponent<UISprite> m_SkillLotteryResultDraw;
	private CLHSUIComponent<UILabel> m_SkillLotteryResultRankLabel;
	private CLHSUIComponent<UILabel> m_SkillLotteryResultGoldLabel;
	private CLHSUIComponent<UILabel> m_SkillLotteryResultNumberLabel;
	private CLHSUIComponent<UILabel> m_SkillLotteryResultNumGoldLabel;
	private CLHSUIComponent<UILabel> m_SkillLotteryResultNumLabel;
	private CLHSUIComponent<UILabel> m_SkillLotteryResultDetailLabel;
	/// <summary>
	/// Array of GameObjects and the string array below both start null.
	/// </summary>
	private GameObject[] m_aSkillLotterySkillEffects;
	private string[] m_aSkillLotteryResultDetailStrings;
	/// <summary>
	/// Starts at 0; this count and the result array below it are separate fields with nothing tying
	/// them together here, so the count can disagree with the array's length.
	/// </summary>
	private int m_NumSkillLotteryResults;
	private StrSkillLotteryResult[] m_aSkillLotteryResults;
	/// <summary>
	/// Index starting at 0, which is only a usable position once the result array exists and has
	/// elements.
	/// </summary>
	private int m_CurrentSkillLotteryResultIndex;
	/// <summary>
	/// Explicitly starts in the READY state.
	/// </summary>
	private ESkillLotteryStatus m_SkillLotteryStatus = ESkillLotteryStatus.READY;
	/// <summary>
	/// Both this int and the float below start at 0.
	/// </summary>
	private int m_SkillNumLotteryRoll;
	private float m_SkillLotteryStatusStartTime;
	/// <summary>
	/// Starts at 2.0f, the only nonzero float default in this group; it is a field rather than a
	/// const, so the value can change at runtime.
	/// </summary>
	private float m_SkillLotteryRollingTime = 2.0f;
	/// <summary>
	/// Null until assigned.
	/// </summary>
	private int[] m_SkillLotteryRemainInfo;

	// KAKAO
	public CGNKakao m_Kakao = null;
	private CLHSUIComponent<UIButton> m_KakaoLoginButton;
	private CLHSUIComponent<UIButton> m_NoLoginButton;
	private CLHSUIComponent<UIButton> m_KakaoButton;
	/// <summary>
	/// Starts false because no initializer is given.
	/// </summary>
	private bool m_ChangeIDRequested = false;
	/// <summary>
	/// Both public strings start null rather than empty, so readers must check for null.
	/// </summary>
	public string m_SocialNickname = null;
	public string m_SocialPortraitURL = null;

	// friend
	private GameObject m_FriendPanel;
	private GameObject m_FriendEventObject;
	private Transform m_FriendsTopLeft;
	private Transform m_FriendsBottomRight;
	private CLHSUIComponent<UIScrollBar> m_FriendScrollBar;
	private CLHSUIComponent<UIButton> m_GiftButton;
	private CLHSUIComponent<UIButton> m_FriendPlayButton;
	private CLHSUIComponent<UIButton> m_FriendPreviousButton;
	private CLHSUIComponent<UIButton> m_FriendNextButton;
	private GameObject m_FriendPreviousEffect;
	private GameObject m_FriendNextEffect;
	private GameObject m_GiftEffect;
	private CLHSUIComponent<UILabel> m_NumFriendInviteLabel;
	private CLHSUIComponent<UILabel> m_NumFriendInviteAccteptLabel;
	private GameObject m_FriendListMasterObject;
	/// <summary>
	/// Public, unlike the rest of this group.
	/// </summary>
	public CFriendListUI m_FriendListUI;

	// for multi invite
	private bool m_MultiInviteUIShown;
	private GameObject m_MultiInvitePanel;
	private CLHSUIComponent<UIButton> m_MultiInviteButton;
	/// <summary>
	/// Array of UI objects, null until created.
	/// </summary>
	private CMultiInviteFriendOneUI[] m_aMultiInviteUIs;
	private int m_NumInviteSuccess;
	private int m_NumInviteFail;

	/// <summary>
	/// Unlike the notice list, this list has no initializer, so it is null until a list is
	/// assigned.
	/// </summary>
	private List<CGNRankingPlayer> m_ReversingFriends;
	private GameObject m_ReversingFriendPanel;
	/// <summary>
	/// Array field with no initializer, so it starts null.
	/// </summary>
	private CReversingFriendOneUI[] m_aReversingFriendUIs;

	// special
	private GameObject m_SpecialPanel;
	private GameObject m_SpecialEventGameObject;
	private CLHSUIComponent<UIPanel> m_PotionPanel;
	private CLHSUIComponent<UIPanel> m_ServicePanel;
	private GameObject m_BuyServiceGroup;
	private GameObject m_BuyCountableGroup;
	private GameObject m_CountableDetailGroup;
	private GameObject m_SelectedSpecialGroup;
	private GameObject m_SelectedSpecialGoldGroup;
	private CLHSUIComponent<UIButton> m_Buy1SpecialButton;
	private CLHSUIComponent<UIButton> m_Buy3SpecialButton;
	private CLHSUIComponent<UIButton> m_Buy10SpecialButton;
	private CLHSUIComponent<UILabel> m_DetailSpecialLabel;
	private CLHSUIComponent<UILabel> m_ItemUseLabel;
	/// <summary>
	/// The item-use label's text from the string table, with its "2" and "1" placeholders.
	/// </summary>
	private string m_ItemUseLabelText;
	private CLHSUIComponent<UILabel> m_CountableDetailLabel;
	private CLHSUIComponent<UILabel> m_SelectedSpecialNameLabel;
	private CLHSUIComponent<UILabel> m_SelectedSpecialGoldLabel;
	private CLHSUIComponent<UISprite> m_SelectedSpecialIcon;
	/// <summary>
	/// Public template references; they and the two UI arrays below start null.
	/// </summary>
	public CLHS3DObjectTemplate m_PotionOneTemplate;
	public CLHS3DObjectTemplate m_ServiceOneTemplate;
	private CSpecialOneUI[] m_aPotionOneUIs;
	private CSpecialOneUI[] m_aServiceOneUIs;
	/// <summary>
	/// Array of buy buttons, null until created.
	/// </summary>
	private CBuyCountableServiceButton[] m_aBuyCountalbeServiceButtons;
	/// <summary>
	/// This field and the one below start null, set explicitly.
	/// </summary>
	private CGNShopItem m_CurrentOneTimeItem = null;
	private CGNShopService m_CurrentService = null;

	// upgrade
	private GameObject m_UpgradePanel;
	private CLHSUIComponent<UILabel> m_CurrentLevelLabel;
	private CLHSUIComponent<UILabel> m_CurrentPowerLabel;
	private CLHSUIComponent<UILabel> m_CurrentAgilityLabel;
	private CLHSUIComponent<UIButton> m_EXPChargeButton;
	private CLHSUIComponent<UIButton> m_PowerUpButton;
	private CLHSUIComponent<UIButton> m_AgilityUpButton;
	private CLHSUIComponent<UIButton> m_UpgradeOKButton;
	private CLHSUIComponent<UIButton> m_UpgradeCancelButton;
	private CLHSUIComponent<UISprite> m_ExpSlide;
	private CLHSUIComponent<UIPanel> m_TutorialUpgradePanel;
	/// <summary>
	/// Four derived-stat UI objects, each null until assigned.
	/// </summary>
	private CDerivedStatUI m_KickSpeedUI;
	private CDerivedStatUI m_KickAccuracyUI;
	private CDerivedStatUI m_KeeperElasticityUI;
	private CDerivedStatUI m_KeeperSpeedUI;
	private CLHSUIComponent<UILabel> m_StatDetailLabel;
	private GameObject m_PowerEffect;
	private GameObject m_AgilityEffect;
	private GameObject m_UpgradeOKEffect;

	// world ranking
	private GameObject m_WorldRankingPanel;
	private GameObject m_RankerEventObject;
	private Transform m_RankersTopLeft;
	private Transform m_RankersBottomRight;
	private CLHSUIComponent<UIScrollBar> m_RankerScrollBar;
	private CLHSUIComponent<UIButton> m_RankerPreviousButton;
	private CLHSUIComponent<UIButton> m_RankerNextButton;
	private GameObject m_RankerPreviousEffect;
	private GameObject m_RankerNextEffect;
	private GameObject m_RankerListMasterObject;
	/// <summary>
	/// Public, unlike the rest of this group.
	/// </summary>
	public CWorldRankingListUI m_RankerListUI;
	private CLHSUIComponent<UIPanel> m_MyRankPanel;
	private CLHSUIComponent<UILabel> m_MyRankLevelLabel;
	private CLHSUIComponent<UILabel> m_MyRankNicknameLabel;
	private CLHSUIComponent<UILabel> m_MyRankScoreLabel;
	private CLHSUIComponent<UILabel> m_MyRankChangeLabel;
	private CLHSUIComponent<UILabel> m_MyRankRankingLabel;
	private CLHSUIComponent<UISprite> m_MyRankPortraitSprite;
	private CLHSUIComponent<UISprite> m_MyRankDownSprite;
	private CLHSUIComponent<UISprite> m_MyRankUpSprite;
	private CLHSUIComponent<UITexture> m_MyRankPortraitTexture;
	/// <summary>
	/// Null until assigned.
	/// </summary>
	private CLHSNGUIPortrait m_MyRankPortrait;

	/// <summary>
	/// Static, so one delegate is shared by every instance; it has no initializer and stays null
	/// until assigned, and List&lt;T&gt;.Sort throws ArgumentNullException if passed a null
	/// Comparison.
	/// </summary>
	private static System.Comparison<CGNShopItem> ShopItemComparison;

	/// <summary>
	/// Static and shared across instances, null until assigned, with the same List&lt;T&gt;.Sort
	/// null rule as the delegate above.
	/// </summary>
	private static System.Comparison<CMyItem> MyItemComparison;

	/// <summary>
	/// Static like the other two comparisons; it is null until set, so sorting with it beforehand
	/// throws.
	/// </summary>
	private static System.Comparison<CNotice> NoticeComparison;
}
