/*
 * Builds, shows and tears down the character screen's UI and its 3D character view. The
 * constructor sizes the per-section arrays, sets defaults and registers the instance in the static
 * singleton. Init copies the game's save data into a working copy, finds the required scene
 * objects, instantiates the character panel from resources, binds its widgets, runs each section's
 * initializer and leaves the panel inactive. Show refreshes that working copy and places the
 * camera, character and lights each time the screen opens. Dispose drops widget references,
 * destroys the panel, runs each section's dispose routine and clears the singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using TALDELOR;

public partial class CGNCharUI : System.IDisposable
{
    /// <summary>
    /// Holds the live instance: the constructor sets it and Dispose resets it, so it only points at
    /// an instance between those two calls.
    /// </summary>
    public static CLHSSingleton<CGNCharUI>          s_Singleton = new CLHSSingleton<CGNCharUI>();
    
    /// <summary>
    /// Show reads only the y component, adding it to the camera's local height.
    /// </summary>
    public  static Vector3                          s_MyCharPosition = new Vector3(0.0f, -10.0f, -11.0f);
    
    public CGNCharViewFramework         m_Owner {get; private set;}

    /// <summary>
    /// Only allocates arrays and default objects; nothing in the scene is touched until Init, so
    /// widget fields stay null until then.
    /// </summary>
    public CGNCharUI(CGNCharViewFramework owner)
    {
        m_aBillingOnePanels = new CBillingOnePanel[5];
        
        m_aGoldExchangeOnePanels = new CGoldExchangeOnePanel[3];
        m_aRewardUIs = new CItemRewardUI[4];
        m_aGoldChargeDirectOnePanels = new CGoldChargeDirectOnePanel[3];
        m_aPotionDiscountOnePanels = new CPotionDiscountOnePanel[3];
        m_aEquipDiscountOnePanels = new CEquipDiscountOnePanel[3];
        m_aEquipDiscountItems = new int[3];
        
        // One slot per shop part; the arrays are created here but their list elements are left
        // null.
        m_aaMyItems         = new List<CMyItem>[CGNShopItem.c_NumParts];
        m_aaShopItems       = new List<CGNShopItem>[CGNShopItem.c_NumParts];
        
    	m_aShopItemListUIs  = new CShopItemListUI[CGNShopItem.c_NumParts];
    	m_aMyItemListUIs    = new CMyItemListUI[CGNShopItem.c_NumParts];
    	
    	m_Notices = new List<CNotice>();
    	// Both indices start at -1, which addresses no element of a list.
    	m_CurrentNoticeIndex = -1;
    	m_CurrentMailIndex = -1;
    	
    	m_aSerialLoginOnePanels = new CSerialLoginOnePanel[(int)CGNSerialDateData.EEnterGoldSlot.SLOT_NUM];
    	
    	// Seven fixed panel positions in two rows: four at y = 80 and three at y = -30.
    	m_aSerialOnePositions   = new Vector2[]{
    	new Vector2(-140, 80), new Vector2(-47, 80), new Vector2(47, 80), new Vector2(140, 80), new Vector2(-115, -30), new Vector2(0, -30), new Vector2(115, -30) };

        m_aSkillUIs = new CSkillUI[CGNSkillSystem.c_NumSkills];
        
        m_aSkillLotteryButtonEffects = new GameObject[3];
        m_aSkillLotteryRankUIs = new CSkillLotteryRankOneUI[5];
        m_aSkillLotterySkillEffects = new GameObject[6];
        m_aSkillLotteryResultDetailStrings = new string[6];
        // Fixed-size buffer of 100 lottery results.
        m_aSkillLotteryResults = new StrSkillLotteryResult[100];
        
        m_aMultiInviteUIs = new CMultiInviteFriendOneUI[10];
        
        m_ReversingFriends = new List<CGNRankingPlayer>();
        m_aReversingFriendUIs = new CReversingFriendOneUI[8];
        
        m_aPotionOneUIs = new CSpecialOneUI[CGNShopItem.c_NumOneTimeItems];
        m_aServiceOneUIs = new CSpecialOneUI[4];
        m_aBuyCountalbeServiceButtons = new CBuyCountableServiceButton[3];
        
        m_CurrentSaveData          = new CGNSaveData();
        // Placeholder team; Init fills it from the save data through SetupWithSaveData before the
        // character is built.
        m_MyTeam                   = new CGNTeam(0, null);
        m_MyCharacter              = new CCharUICharacter();
    	m_PartType                 = CGNShopItem.EPart.PART_BODY;
        // DateTime.MinValue is earlier than any real server time it is later compared against.
        m_LastCheckServerTime      = DateTime.MinValue;
        m_Owner                    = owner;
        
        // Registers this instance as the singleton as soon as it is constructed, before Init runs.
        s_Singleton.Set(this);
    }

    public void Init()
    {
        // Works on a copy of the game's save data, so edits made on this screen do not touch the
        // game's own object directly.
        m_CurrentSaveData.CopyDataFrom(CGNGame.s_Singleton.m_Value.m_SaveData);
        
        {
	        // A missing "UI Root" is fatal: Init throws before creating anything.
	        var UIRootGameObject = GameObject.Find("UI Root");
	        if (UIRootGameObject == null)
	        { throw new CLHSThrowCommon("UI Root not found."); }
	        
	        // Without a separate "UICamera" object, the main camera's GameObject is used as the UI
	        // camera.
	        m_UICamera = GameObject.Find( "UICamera" );
	        if (m_UICamera == null)
	        { m_UICamera = m_Owner.m_MainCamera.gameObject; }
	        
	        m_OptionPanel      		= CLHSUIComponent<UIPanel>.CreateUIComponent( null, "OptionPanel" );
	        // Fonts and strings are applied to the option panel before its buttons are looked up.
	        CLHSNGUIFuncs.AddOrChangeALLGUIText( m_OptionPanel.m_GameObject, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont );  
	        CLHSNGUIFuncs.ChangeAllStringsWithOutStrings( m_OptionPanel.m_GameObject );  
	        
	        m_CameraButton			= CLHSUIComponent<UIButton>.CreateUIComponent(m_OptionPanel.m_GameObject, "CameraButton");
	        m_BackButton			= CLHSUIComponent<UIButton>.CreateUIComponent(m_OptionPanel.m_GameObject, "BackButton");
	        
	        var charPanelGameObject    = CLHSUtilFuncs.LoadResource<GameObject>("GUI/CharPanel");
	        // The panel prefab is instantiated, then parented under the UI Root while keeping its
	        // transform as instantiated.
	        m_CharPanel         = (GameObject)GameObject.Instantiate( charPanelGameObject );
	        CLHSUtilFuncs.AttachToParentWithoutTransformChange(UIRootGameObject, m_CharPanel);
	        
	        // Moves the panel to the UI camera's position and binds every anchor to that camera so
	        // anchored widgets lay out against it.
	        m_CharPanel.transform.position = m_UICamera.transform.position;
	        CLHSNGUIFuncs.SetUICameraToAllAnchors(m_CharPanel, m_UICamera.GetComponent<UICamera>());
	        
	        m_CurrentSaveData.CopyDataFrom( CGNGame.s_Singleton.m_Value.m_SaveData );
	        
	        CLHSNGUIFuncs.AddOrChangeALLGUIText( m_CharPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont ); 
	        CLHSNGUIFuncs.ChangeAllStringsWithOutStrings( m_CharPanel );
	        // Raises the render queue of all particles and meshes inside the panel by 1000.
	        CLHSNGUIFuncs.AddRenderQueueForAllParticles( m_CharPanel, 1000 );
	        CLHSNGUIFuncs.AddRenderQueueForAllMeshes( m_CharPanel, 1000 );
	        
	        m_LeftButton					= CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "LeftButton");
			m_RightButton					= CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "RightButton");
			
			m_LeftButtonEffect = GetAttachedEffectObject(m_LeftButton.m_GameObject);
			m_RightButtonEffect = GetAttachedEffectObject(m_RightButton.m_GameObject);
	        
	        // The team must be set up from save data first, because InitCharacter builds the model
	        // from m_MyTeam.
	        m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
	        
	        // Runs before m_aDanceEffects is assigned further down, so its DanceEffectEnable call
	        // falls through the null check on the first Init.
	        InitCharacter();
	        
	        // Each section's initializer runs in this order; Dispose calls the matching dispose
	        // routines afterward.
	        InitLoginUI();
	        InitInitSettingUI();
	        InitUpgradeUI();
	        InitItemsList();
	        InitSpecialUI();
	        InitAchievementsList();
	        InitSocial();
	        InitWorldRankingUI();
	        InitBillingUI();
	        InitBillingDirectGoldUI();
	        InitNoticeUI();
	        InitSkillUI();
	        InitSkillLotteryUI();
	        InitSettingUI();
	        InitDiscountUI();
	        InitSerialLoginUI();
	        
	        {
	            var giftButton   = CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "GiftButton");
	            // Gift and invite buttons are only visible when social contents are enabled.
	            giftButton.m_GameObject.SetActive(CGNGame.s_UseSocialContents);
	            
	            var inviteButton   = CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "InviteButton");
	            inviteButton.m_GameObject.SetActive(CGNGame.s_UseSocialContents);
	        }
	        
	        m_EmblemLabel      = CLHSUIComponent<UILabel>.CreateUIComponent(m_CharPanel, "EmblemText");
	        m_GoldLabel        = CLHSUIComponent<UILabel>.CreateUIComponent(m_CharPanel, "CharGoldText");
	        m_RankLabel        = CLHSUIComponent<UILabel>.CreateUIComponent(m_CharPanel, "RankScoreText");
	        m_StatPointLabel   = CLHSUIComponent<UILabel>.CreateUIComponent(m_CharPanel, "CharPointText");
	        
	        m_ProfileButton    = CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "ProfileButton");
	        
	        m_NickLabel        = CLHSUIComponent<UILabel>.CreateUIComponent(m_ProfileButton.m_GameObject, "NameLabel");
	        m_MyLevelLabel     = CLHSUIComponent<UILabel>.CreateUIComponent(m_ProfileButton.m_GameObject, "MyLevelLabel");
	        m_MyPortraitSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_ProfileButton.m_GameObject, "PortraitIcon");
	        m_MyPortraitTexture = CLHSUIComponent<UITexture>.CreateUIComponent(m_ProfileButton.m_GameObject, "PortraitTexture");
	        // Portrait combines the sprite and texture widgets, with the game's default portrait
	        // as its initial image.
	        m_MyPortrait       = new CLHSNGUIPortrait(CGNGame.s_Singleton.m_Value, m_MyPortraitSprite.m_Component, m_MyPortraitTexture.m_Component, CGNGame.s_Singleton.m_Value.m_DefaultPortrait);
	        
	        {
				var effectAll = GameObject.Find( "DanceEffect" );
				// Passing true also collects emitters on inactive children; all are then switched
				// off.
				m_aDanceEffects = effectAll.GetComponentsInChildren<ParticleEmitter>( true );
				DanceEffectEnable( false );
			
				m_OutButton				= CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "OutButton");
				m_PurchaseButton		= CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "PurchaseButton");
				m_WorldRankingButton	= CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "WorldRankButton");
				m_GoldExchangeButton    = CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "ExchangeGoldButton");
				m_SettingButton    	    = CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "SettingButton");
	            
				m_MyCharViewPanel  = CLHSUIComponent<UIPanel>.CreateUIComponent(m_CharPanel, "MyCharPanel");
				m_PartsPanel       = CLHSUIComponent<UIPanel>.CreateUIComponent(m_CharPanel, "PartsPanel");
				m_BottomPanel      = CLHSUIComponent<UIPanel>.CreateUIComponent(m_CharPanel, "CharBottomPanel");
				m_TabsPanel        = CLHSUIComponent<UIPanel>.CreateUIComponent(m_CharPanel, "TabPanel");
				
				m_FatigueBarPanel  = CLHSUIComponent<UIPanel>.CreateUIComponent(m_MyCharViewPanel.m_GameObject, "FatiguePanel");
				m_FatigueBar       = CLHSUIComponent<UISprite>.CreateUIComponent(m_FatigueBarPanel.m_GameObject, "Fatigue");
				// The fatigue effect starts hidden.
				m_FatigueEffect = CLHSUtilFuncs.FindTransformRecursively(m_FatigueBarPanel.m_GameObject.transform, "Effect_Fatigue").gameObject;
				m_FatigueEffect.SetActive(false);
				
				m_StatViewPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_CharPanel, "StatViewPanel");
				m_KickPowerLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_StatViewPanel.m_GameObject, "KickPowerLabel");
				m_KickAccuracyLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_StatViewPanel.m_GameObject, "KickAccuracyLabel");
				m_KeeperElasticityLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_StatViewPanel.m_GameObject, "KeeperElasticityLabel");
				m_KeeperSpeedLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_StatViewPanel.m_GameObject, "KeeperSpeedLabel");
				m_KickPowerBar = CLHSUIComponent<UISprite>.CreateUIComponent(m_StatViewPanel.m_GameObject, "KickPowerBar");
				m_KickAccuracyBar = CLHSUIComponent<UISprite>.CreateUIComponent(m_StatViewPanel.m_GameObject, "KickAccuracyBar");
				m_KeeperElasticityBar = CLHSUIComponent<UISprite>.CreateUIComponent(m_StatViewPanel.m_GameObject, "KeeperElasticityBar");
				m_KeeperSpeedBar = CLHSUIComponent<UISprite>.CreateUIComponent(m_StatViewPanel.m_GameObject, "KeeperSpeedBar");
				
				// Restores the last chosen stat view mode, which SetStatViewType stores in a
				// static field.
				SetStatViewType(CGNSaveData.s_ShowStatViewWithBar);
				
				// Clicking the stat panel calls StatViewClicked.
				m_StatViewPanel.m_GameObject.GetComponent<UIEventListener>().onClick = StatViewClicked; 
				
				m_EquipCheck		   = CLHSUIComponent<UIToggle>.CreateUIComponent(m_CharPanel, "EquipCheck");
				m_UpgradeCheck  	   = CLHSUIComponent<UIToggle>.CreateUIComponent(m_CharPanel, "UpgradeCheck");
				m_StoreCheck     	   = CLHSUIComponent<UIToggle>.CreateUIComponent(m_CharPanel, "StoreCheck");
				m_SpecialCheck  	   = CLHSUIComponent<UIToggle>.CreateUIComponent(m_CharPanel, "SpecialCheck");
				m_SkillSystemCheck     = CLHSUIComponent<UIToggle>.CreateUIComponent(m_CharPanel, "SkillSystemCheck");
				
	            {
	                var aU3dBtn = CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "AdButton");
	                // Shown only when advertising is enabled and the edition is not the excluded
	                // one.
	                aU3dBtn.m_GameObject.SetActive( CGNGame.s_AdvertiseEnabled && (CGNCommon.s_Edition != CGNCommon.EEdition.ED_KAKAO) );
	            }
	            
				// Both lights are required; a missing one throws, as with the UI Root.
				var goalLightGameObject = GameObject.Find("GoalLight");
	            if (goalLightGameObject == null)
	            { throw new CLHSThrowCommon("No GoalLight"); }
	            
				m_GoalLight        = goalLightGameObject.light;
	
				var kickerLightGameObject = GameObject.Find("KickerLight");
	            if (kickerLightGameObject == null)
	            { throw new CLHSThrowCommon("No KickerLight"); }
	            
				m_KickerLight      = kickerLightGameObject.light;
			}
			
			// set ui image by selection items
			BodyTemplateActivated();

			// Swaps language-specific atlases on both the character and option panels.
			CGNCommon.ChangeLangAtlas( m_CharPanel );
	        CGNCommon.ChangeLangAtlas( m_OptionPanel.m_GameObject );
	        
			// Plain assignment replaces any handler the achievement manager already held.
			CGNGame.s_Singleton.m_Value.m_AchievementManager.OnReward = AchievementReward;
			
			{ 
				// Each emblem and gold effect gets a sub-component manager with a 1.5-second
				// particle lifetime, paused until something triggers it.
				var tempGameObject = CLHSUtilFuncs.FindTransformRecursively( m_CharPanel.transform, "Emblem_Effect1" ).gameObject;
				m_EmblemEffect1 = tempGameObject.AddComponent<CLHSSubComponentManager>();

				var ranktestEffectFunc = (CLHSNGUISubComponent_ParticleLifetime)m_EmblemEffect1.GetOrAddSubComponent("ParticleLifetime");
				ranktestEffectFunc.m_PreDelayTime = 0f;
				ranktestEffectFunc.m_Lifetime = 1.5f;
				ranktestEffectFunc.Pause();
			}
			{
				var tempGameObject = CLHSUtilFuncs.FindTransformRecursively( m_CharPanel.transform, "Emblem_Effect2" ).gameObject;
				m_EmblemEffect2 = tempGameObject.AddComponent<CLHSSubComponentManager>();

				var ranktestEffectFunc = (CLHSNGUISubComponent_ParticleLifetime)m_EmblemEffect2.GetOrAddSubComponent("ParticleLifetime");
				ranktestEffectFunc.m_PreDelayTime = 0f;
				ranktestEffectFunc.m_Lifetime = 1.5f;
				ranktestEffectFunc.Pause();
			}
			{
				var tempGameObject = CLHSUtilFuncs.FindTransformRecursively( m_CharPanel.transform, "Effect_Emblemcharge_02" ).gameObject;
				m_EmblemEffect3 = tempGameObject.AddComponent<CLHSSubComponentManager>();

				var ranktestEffectFunc = (CLHSNGUISubComponent_ParticleLifetime)m_EmblemEffect3.GetOrAddSubComponent("ParticleLifetime");
				ranktestEffectFunc.m_PreDelayTime = 0f;
				ranktestEffectFunc.m_Lifetime = 1.5f;
				ranktestEffectFunc.Pause();
			}
			
			// The charge animation is stopped so it does not play when the panel appears.
			m_EmblemEffectAnimation = CLHSUtilFuncs.FindTransformRecursively(m_CharPanel.transform, "emblem_charge").gameObject.animation;
			m_EmblemEffectAnimation.Stop();
			
			{
				var gameObject = CLHSUtilFuncs.FindTransformRecursively( m_CharPanel.transform, "Effect_Goldcharge_01" ).gameObject;
				m_GoldEffect1 = gameObject.AddComponent<CLHSSubComponentManager>();

				var effectFunc = (CLHSNGUISubComponent_ParticleLifetime)m_GoldEffect1.GetOrAddSubComponent("ParticleLifetime");
				effectFunc.m_PreDelayTime = 0f;
				effectFunc.m_Lifetime = 1.5f;
				effectFunc.Pause();
			}
			{
				var gameObject = CLHSUtilFuncs.FindTransformRecursively( m_CharPanel.transform, "Effect_Goldcharge_02" ).gameObject;
				m_GoldEffect2 = gameObject.AddComponent<CLHSSubComponentManager>();

				var effectFunc = (CLHSNGUISubComponent_ParticleLifetime)m_GoldEffect2.GetOrAddSubComponent("ParticleLifetime");
				// The 0.3 second pre-delay makes the second gold effect start after the first,
				// which has none.
				effectFunc.m_PreDelayTime = 0.3f;
				effectFunc.m_Lifetime = 1.5f;
				effectFunc.Pause();
			}
		    
	        // Init leaves the panel inactive.
	        m_CharPanel.SetActive(false);
			
			CLHSSoundObject standbySoundObject = null;
			// The sound object reference is local, so no field keeps it; Dispose stops only
			// m_CharViewMusic.
			CLHSSoundObject.PlaySound(ref standbySoundObject, m_Owner.m_SoundManager, (CLHSIndexedString)"sound/bgm/bgm_intro_music", CGNSaveData.s_MusicVolume, false, false, 0.0f, 0.0f);
		}
	}
	
	public void InitCharacter()
	{
		// 먼저 ball 설정.
		// 이미 로드되어 있는데 주소를 없애버 리면 안된다!! release를 해줘야 한다.
		if (m_Ball != null)
		{ m_Ball.Reset(); }	m_Ball = null;
		
	    // On a rebuild the current body rotation is kept; on the first build the model faces the
	    // camera with a 180 degree Y turn.
	    var charViewRotation = (m_MyCharacter.m_BodyGameObject != null) 
	    					 ? m_MyCharacter.m_BodyGameObject.transform.localRotation
	    					 : Quaternion.Euler(0.0f, 180.0f, 0.0f);
	    // Scale is inversely proportional to the UI camera's orthographic size: a size of 1.2
	    // gives 0.6 / 1.2 = 0.5.
	    var charViewScale    = 0.6f / m_UICamera.camera.orthographicSize;
    	
		// The rotation is read before InitCharacter and written back after it, so the new model
		// inherits the previous facing.
		m_MyCharacter.InitCharacter(m_MyTeam);
		m_MyCharacter.m_BodyGameObject.transform.localRotation = charViewRotation;
		m_MyCharacter.SetScale(new StrTALDELORFixedPoint(charViewScale));
		// Root motion is off so animations do not move the model; the playing and locker-room
		// flags set the idle pose.
		m_MyCharacter.m_Animator.applyRootMotion = false;
		m_MyCharacter.m_Animator.SetBool(m_MyCharacter.m_AnimParamID_Playing, true);
		m_MyCharacter.m_Animator.SetBool(m_MyCharacter.m_AnimParamID_LockerRoom, true);
		m_MyCharacter.SetActiveVisualOnly(false);
		SetupStatValueLabels();
    	
		m_CharacterIdleTime = 0.0f;
    	
		// The ball mesh template is required; without it this throws after the character has
		// already been rebuilt.
		var ballTemplate = CLHS3DObjectTemplate.GetOrLoadObject("MESH/ball");
        if (ballTemplate == null)
        { throw new CLHSThrowCommon("No ball"); }   
        
    	m_Ball = m_Owner.m_3DObjectManager.Create3DObject();
        m_Ball.SetTemplate(ballTemplate);
		// The ball is parented to the character's ball node, zeroed to the node's origin and
		// hidden until needed.
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_MyCharacter.m_BallNode, m_Ball.m_Resource.m_GameObject); 
		m_Ball.m_Resource.m_GameObject.transform.transform.localPosition = Vector3.zero;
		m_Ball.m_Resource.m_GameObject.SetActive(false);
		
		m_MyCharacter.InitAnimation();
		DanceEffectEnable(false);
		
	    // The counter is only raised from zero; a nonzero value is left unchanged.
	    if (m_UpdateCounter == 0)
	    { m_UpdateCounter = 1; }
		
        // Refreshes the variation arrows for the currently selected part.
        CheckLeftRightButton();
	}
    
    /// <summary>
    /// Widget references are cleared before the panel is destroyed; the section dispose routines
    /// run after the destruction.
    /// </summary>
    public void Dispose()
    {
        m_ProfileButton      = null;
        
        m_EmblemLabel        = m_GoldLabel      = m_RankLabel       
        = m_StatPointLabel   = m_NickLabel      = null;
        
        m_OutButton          = m_PurchaseButton     = m_WorldRankingButton   
        = m_GoldExchangeButton = m_PointButton = m_SettingButton = null;
        
        m_MyCharViewPanel    = m_PartsPanel     = m_BottomPanel        
        = m_TabsPanel         = null;
        
	    m_aDanceEffects      = null;
	    m_FatigueBarPanel    = null;
	    m_FatigueBar         = null;
	    m_FatigueEffect      = null;
	    
		m_MyLevelLabel       = null;
		
		m_MyPortraitSprite   = null;
	    m_MyPortraitTexture  = null;
	    m_MyPortrait        = null;
	    
		m_UICamera           = null;
		
		m_StatViewPanel      = null;
		
		m_KickPowerLabel	 = m_KickAccuracyLabel
						   = m_KeeperElasticityLabel = m_KeeperSpeedLabel = null;
		
		m_KickPowerBar		 = m_KickAccuracyBar
						   = m_KeeperElasticityBar   = m_KeeperSpeedBar	  = null;
		
		m_LeftButton         = m_RightButton    = null;
		m_LeftButtonEffect = m_RightButtonEffect = null;
		
		m_EquipCheck         = m_UpgradeCheck   = m_StoreCheck 
						     = m_SpecialCheck   = m_SkillSystemCheck       = null;
						     
		m_OptionPanel        = null;
		m_CameraButton       = m_BackButton     = null;
		
		m_EmblemEffect1 = null;
		m_EmblemEffect2 = null;
		m_EmblemEffect3 = null;
		m_EmblemEffectAnimation = null;
		
	    m_GoldEffect1 = null;
		m_GoldEffect2 = null;

		// Destroys the whole instantiated panel hierarchy with every widget bound in Init.
		CLHSUtilFuncs.DestroyGameObject(ref m_CharPanel);
    	
		DisposeLoginUI();
		DisposeNoticeUI();
		DisposeBillingUI();
		DisposeBillingDirectGoldUI();
		DisposeSocial();
		DisposeWorldRankingUI();
		DisposeInitSettingUI();
		DisposeUpgradeUI();
		DisposeItemsList();
		DisposeSpecialUI();
		DisposeAchievementsUI();
		DisposeSkillUI();
	    DisposeSkillLotteryUI();
		DisposeSettingUI();
        DisposeDiscountUI();
        DisposeSerialLoginUI();
        
		// 먼저 캐릭터 삭제
		if (m_MyCharacter != null)
		{ m_MyCharacter.Dispose(); } m_MyCharacter = null;

		// 먼저 ball 삭제
		// 이미 로드되어 있는데 주소를 없애버 리면 안된다!! release를 해줘야 한다.
		if (m_Ball != null)
		{ m_Ball.Reset(); } m_Ball = null;
		
		// Only the stored view music is stopped here.
		if (m_CharViewMusic != null)
		{ m_CharViewMusic.Stop(); } m_CharViewMusic = null;
				
		m_GoalLight = m_KickerLight = null;
		
		// Clears the singleton last.
		s_Singleton.Reset();
    }
    
	/// <summary>
	/// Enables the left or right arrow only when the current part has at least two texture
	/// variations and a neighbour exists in that direction; each arrow's effect follows its enabled
	/// state.
	/// </summary>
	public void CheckLeftRightButton()
	{
		// The enum's default value stands for no part selected, so both arrows go off.
		if (m_PartType == default(CGNShopItem.EPart))
		{
        	m_LeftButton.m_Component.isEnabled         = false; 
			m_LeftButtonEffect.SetActive(false);
        	m_RightButton.m_Component.isEnabled           = false; 
			m_RightButtonEffect.SetActive(false);
		}
        else
        {       
    		// Part arrays are indexed by part value minus one, so the default value can never
    		// reach this line and index -1.
    		int itemIndex   = m_CurrentSaveData.m_aPartItemIndices[(int)m_PartType - 1];
    		int textureSize = 0;
    		
    		// Item indices 0 and 1 give no variations on any part but the head; the head always
    		// counts 4 variations regardless of the item.
    		if ((itemIndex == 0 || itemIndex == 1) && m_PartType != CGNShopItem.EPart.PART_HEAD)
    		{ textureSize = 0; }
    		else if (m_PartType == CGNShopItem.EPart.PART_HEAD)
    		{ textureSize = 4; }
    		else
    		{       
    			// A missing shop item turns both arrows off and returns early.
    			var item = CGNShopItemManager.s_Singleton.m_Value.GetShopItem(itemIndex);
	    		
	    		if (item == null)
	    		{
		        	m_LeftButton.m_Component.isEnabled         = false; 
					m_LeftButtonEffect.SetActive(false);
		        	m_RightButton.m_Component.isEnabled           = false; 
					m_RightButtonEffect.SetActive(false);
	    			return;
	    		}
	    		
	    		// A null variation list counts as zero variations.
	    		textureSize = (item.m_aaPartTextureVariations[(int)m_PartType - 1] != null) 
	    					? item.m_aaPartTextureVariations[(int)m_PartType - 1].Count
	    					: 0;
	    	}
	    	
	    	// Fewer than two variations leaves nothing to cycle through, so both arrows go off.
	    	if (textureSize < 2)
	    	{
	        	m_LeftButton.m_Component.isEnabled         = false; 
				m_LeftButtonEffect.SetActive(false);
	        	m_RightButton.m_Component.isEnabled           = false; 
				m_RightButtonEffect.SetActive(false);
	    		return;
	    	}
	    	
			// Example with 3 variations: index 0 enables only the right arrow, index 1 enables
			// both, index 2 enables only the left arrow.
			var textureIndex = m_CurrentSaveData.m_aPartItemVariations[(int)m_PartType - 1];        		
        	m_LeftButton.m_Component.isEnabled     = (textureIndex >  0)           ? true : false; 
			m_LeftButtonEffect.SetActive(m_LeftButton.m_Component.isEnabled);
        	m_RightButton.m_Component.isEnabled       = (textureIndex <  textureSize - 1) ? true : false; 
			m_RightButtonEffect.SetActive(m_RightButton.m_Component.isEnabled);
		}
	}
	
    public void AchievementReward(int gold, int point, int item1, int num1, int item2, int num2, int item3, int num3, int item4, int num4)
    {
    }
    	
    /// <summary>
    /// Copies the sex from the working save data to the team, rebuilds the character while keeping
    /// its rotation, reloads the shop list and re-equips the current parts.
    /// </summary>
    public void SexIsChanged()
    {
        m_MyTeam.m_Sex = m_CurrentSaveData.m_Sex;
        
        InitCharacter();
        InitShopItemList();
        EquipCurrentParts();
    }
    
    /// <summary>
    /// Runs each time the screen opens.
    /// </summary>
    public void Show()
    {
        // Does nothing until Init has created the panel.
        if (m_CharPanel == null) { return; }
        
    	m_Owner.m_GoBattle = false;
    	
    	// Refreshes the working copy, so changes the game made elsewhere since the last Show are
    	// picked up.
    	m_CurrentSaveData.CopyDataFrom( CGNGame.s_Singleton.m_Value.m_SaveData );
    	
	    {
			// Stops any camera animation and sets a 35 degree field of view for the character
			// view.
			m_Owner.m_MainCamera.animation.Stop();
			m_Owner.m_MainCamera.fieldOfView = 35.0f;
			m_Owner.m_MainCamera.camera.enabled = true;
		}
    	
    	// The panel is deactivated and the character's objects shown without their visuals, with
    	// the ball hidden.
    	m_CharPanel.SetActive(false);
		if (m_MyCharacter != null)
		{
			m_MyCharacter.SetActiveGameObjects( true );
			m_MyCharacter.SetActiveVisualOnly( false );
			m_Ball.m_Resource.m_GameObject.SetActive( false );
		}
		
	    UpdateItemUseLabel();
		// The item list opens only when no popup is up.
		if (IsPopupShown() == false)
		{ ShowItemList(); }
		
		// Uses 0.5 rather than InitCharacter's 0.6; with an orthographic size of 1 the camera sits
		// at (-0.725, 0.5 + -10 = -9.5, -15.5).
		var charViewScale    = 0.5f / m_UICamera.camera.orthographicSize;
		m_Owner.m_MainCamera.transform.localPosition = new Vector3(-1.45f * charViewScale, 1.0f * charViewScale + s_MyCharPosition.y, -15.5f);
		m_Owner.m_MainCamera.transform.localRotation = Quaternion.identity;
		m_MyCharacter.m_Animator.SetBool(m_MyCharacter.m_AnimParamID_Playing   , true);
		m_MyCharacter.m_Animator.SetBool(m_MyCharacter.m_AnimParamID_LockerRoom, true);
		
		// The goal light is on and the kicker light off while this screen shows.
		m_GoalLight.enabled = true;
		m_KickerLight.enabled = false;
    	
    	UpdateBackNumber();
		UpdatePotionItemNumbers();
		m_AchievementsListUI.Setup();
		EquipCurrentParts();
		ShowProperUI();
        
        CGNRankingManager Mgr = CGNRankingManager.s_Singleton.m_Value;
        // After a score has been added, a single fetch of player scores is started and the flag
        // cleared, so the next Show does not repeat it.
        if( Mgr.m_MyScoreAdded ){
            CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine(Mgr.GetPlayersScore()));
            Mgr.m_MyScoreAdded = false;
        }
        
        m_FriendListUI.m_CurrentPage = -1;
        
        // Show sets the counter to 3, whereas InitCharacter only raises it from zero to 1.
        m_UpdateCounter = 3;
    }
    
	/// <summary>
	/// true shows the four stat bars and hides their number labels; false does the opposite.
	/// </summary>
	public void SetStatViewType(bool bar)
	{
		m_KickPowerBar.m_GameObject        .SetActive(bar);
		m_KickAccuracyBar.m_GameObject     .SetActive(bar);
		m_KeeperElasticityBar.m_GameObject .SetActive(bar);
		m_KeeperSpeedBar.m_GameObject      .SetActive(bar);

		m_KickPowerLabel.m_GameObject        .SetActive(!bar);
		m_KickAccuracyLabel.m_GameObject     .SetActive(!bar);
		m_KeeperElasticityLabel.m_GameObject .SetActive(!bar);
		m_KeeperSpeedLabel.m_GameObject      .SetActive(!bar);
		
		// Stores the choice statically, so the next Init restores the same mode.
		CGNSaveData.s_ShowStatViewWithBar  = bar;
	}
	
    /// <summary>
    /// Turns emission of every collected dance emitter on or off.
    /// </summary>
    private void DanceEffectEnable( bool enable )
    {
        // Needed because InitCharacter runs during Init before the emitters are collected.
        if( m_aDanceEffects == null ) return;
            
        for( int i = 0 ; i < m_aDanceEffects.Length ; ++i ){
            m_aDanceEffects[i].emit = enable;
        }
    }
}
