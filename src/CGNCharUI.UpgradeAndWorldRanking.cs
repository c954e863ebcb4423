/*
 * Builds and drives two popups of the character screen, a stat-upgrade panel and a world-ranking
 * panel, plus a character subclass and an achievement list view. The upgrade panel edits
 * m_CurrentSaveData, a working copy of the upgrade fields, and compares it with the game's save
 * data. GetCurrentStatPoint works out the points left from that copy, UpdateUpgradeUI clamps the
 * levels and enables the buttons, OK hands the chosen levels to the team manager as a coroutine,
 * and Cancel copies the saved values back. The ranking list view is rebuilt whenever a page is
 * requested. Each Init must run before any code that reads the fields it sets, and each Dispose
 * nulls those fields and destroys the instantiated roots.
 */
using System;
using TALDELOR;
using UnityEngine;

public partial class CGNCharUI : IDisposable
{
	// Upgrade UI
	private void InitUpgradeUI()
	{
		// Loads the panel prefab, parents it under m_CharPanel without moving it, binds its
		// anchors to the UI camera and localizes it; the panel stays hidden until shown.
		GameObject asset = CLHSUtilFuncs.LoadResource<GameObject>("GUI/CharUpgradePanel");
		m_UpgradePanel = (GameObject)UnityEngine.Object.Instantiate(asset);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_UpgradePanel);
		CLHSNGUIFuncs.SetUICameraToAllAnchors(m_UpgradePanel, m_UICamera.GetComponent<UICamera>());
		CGNCommon.ChangeLangAtlas(m_UpgradePanel);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_UpgradePanel);
		m_UpgradePanel.SetActive(false);

        // upgrade

		// upgrade labels
		m_CurrentLevelLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_UpgradePanel,  "LevelText");
		
		m_CurrentPowerLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_UpgradePanel, "PowerUpgradeText");

        m_CurrentAgilityLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_UpgradePanel, "AgilityUpgradeText");

        // upgrade buttons
        m_EXPChargeButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_UpgradePanel, "EXPChargeButton");
        // The EXP charge button is looked up but hidden at once.
        m_EXPChargeButton.m_GameObject.SetActive(false);
        
        m_PowerUpButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_UpgradePanel, "PowerPlusButton");

        m_AgilityUpButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_UpgradePanel, "AgilityPlusButton");

        m_UpgradeOKButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_UpgradePanel, "UpgradeOKButton");
        
        m_UpgradeCancelButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_UpgradePanel, "UpgradeCancelButton");
		
		// Derived Stat
        m_KickSpeedUI = new CDerivedStatUI(this);
		// DerivedStatPressed tells these four widgets apart by comparing references against these
		// fields, so each one must stay a separate instance.
		m_KickSpeedUI.Setup(m_UpgradePanel, "KickSpeed");
		
		m_KickAccuracyUI = new CDerivedStatUI(this);
		m_KickAccuracyUI.Setup(m_UpgradePanel, "KickAccuracy");
		
		m_KeeperElasticityUI = new CDerivedStatUI(this);
		m_KeeperElasticityUI.Setup(m_UpgradePanel, "KeeperElasticity");
		
		m_KeeperSpeedUI = new CDerivedStatUI(this);
		m_KeeperSpeedUI.Setup(m_UpgradePanel, "KeeperSpeed");

		// exp slide
		m_ExpSlide = CLHSUIComponent<UISprite>.CreateUIComponent(m_UpgradePanel, "LvBar");

        // UpdateStatBar reads the four derived-stat bars and m_ExpSlide, so it must come after
        // they are assigned; it also needs m_MyTeam and m_CurrentSaveData to exist already.
        UpdateStatBar();

		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_UpgradePanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
        CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_UpgradePanel, 1000);
		
		// stat detail
		m_StatDetailLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_UpgradePanel, "DetailLabel");
        CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_StatDetailLabel.m_GameObject);
        
		// effect
		m_PowerEffect = CLHSUtilFuncs.FindTransformRecursively(m_UpgradePanel.transform,  "Effect_Power").gameObject;
		m_AgilityEffect = CLHSUtilFuncs.FindTransformRecursively(m_UpgradePanel.transform,  "Effect_Agility").gameObject;
		m_UpgradeOKEffect = CLHSUtilFuncs.FindTransformRecursively(m_UpgradePanel.transform,  "Effect_select").gameObject;
		
		// tutorial
		m_TutorialUpgradePanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_UpgradePanel, "Tutorial_CharUpgrade");
		// Clicks on the tutorial overlay go to OnTutorialPanelClicked; this needs a
		// UIEventListener on that object, or GetComponent returns null and the assignment throws.
		m_TutorialUpgradePanel.m_GameObject.GetComponent<UIEventListener>().onClick = OnTutorialPanelClicked;
		m_TutorialUpgradePanel.m_GameObject.SetActive(false);
		
		// SetupUpgradeDetailLabel runs UpdateUpgradeUI, which touches every label, button and
		// effect found above, so this call has to stay last.
		SetupUpgradeDetailLabel();
	}
	
	/// <summary>
	/// Drops every cached widget reference first and then destroys the panel root, which takes all
	/// of those children with it.
	/// </summary>
	private void DisposeUpgradeUI()
	{
		m_CurrentLevelLabel = m_CurrentPowerLabel = m_CurrentAgilityLabel = null;
		m_EXPChargeButton = m_PowerUpButton = m_AgilityUpButton = null;
		m_UpgradeOKButton = m_UpgradeCancelButton = null;
		m_StatDetailLabel = null;
		m_KickSpeedUI = m_KickAccuracyUI = m_KeeperElasticityUI = m_KeeperSpeedUI = null;
		m_PowerEffect = m_AgilityEffect = m_UpgradeOKEffect = null;
		m_ExpSlide = null;
		m_TutorialUpgradePanel = null;
		
		CLHSUtilFuncs.DestroyGameObject(ref m_UpgradePanel);
    }

    /// <summary>
    /// True when the working copy's upgrade fields differ from the saved data; this decides whether
    /// OK, Cancel and the OK effect are active.
    /// </summary>
    private bool IsUpdated()
    {
		return !m_CurrentSaveData.IsUpgradeSame(CGNGame.s_Singleton.m_Value.m_SaveData);
	}
	
	/// <summary>
	/// Each stat starts at level 1, so every level above 1 is a spent point: power 4 and agility 3
	/// spend 3 + 2 = 5, and with a total of 8 the result is 3. If the points spent exceed the
	/// total, the copy is reset to the saved data and the team is rebuilt from it.
	/// </summary>
	public int GetCurrentStatPoint()
	{
		CGNSaveData curData = CGNGame.s_Singleton.m_Value.m_SaveData;
		int diffCost = ((int)m_CurrentSaveData.m_PowerLevel - 1) + ((int)m_CurrentSaveData.m_AgilityLevel - 1);
		if(diffCost > curData.GetTotalStatPoint())
		{
			m_CurrentSaveData.CopyUpgradeDataFrom(CGNGame.s_Singleton.m_Value.m_SaveData);
			m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
		}
		return curData.GetTotalStatPoint() - diffCost;
	}
	
	/// <summary>
	/// At or above c_MaxLevel the bar is empty. Otherwise it shows (EXP − GetTotalEXP(level)) /
	/// GetNextEXPCost(level), clamped to 0..1; with a base of 100, a cost of 50 and EXP 125 the
	/// fill is 0.5.
	/// </summary>
	private void SetupExpBar(CLHSUIComponent<UISprite> spr, int level)
	{
		if(level >= CGNSaveData.c_MaxLevel)
		{
			spr.m_Component.fillAmount = 0.0f;
			return;
		}
		
		int baseEXP		= CGNSaveData.GetTotalEXP(level);
		
		float ratio		= (float)((int)m_CurrentSaveData.m_EXP - baseEXP) / (float)CGNSaveData.GetNextEXPCost(level);
		
		if(ratio < 0.0f) ratio = 0.0f;
		if(ratio > 1.0f) ratio = 1.0f;
		
		spr.m_Component.fillAmount = ratio;
	}
	
	/// <summary>
	/// A null label is passed, so only the bars change; each derived stat is drawn from the current
	/// level plus the base value and the per-level add in the team's original stat data.
	/// </summary>
	private void UpdateStatBar()
    {
		CGNCommon.SetupStatValueLabel(null, m_KickSpeedUI.m_Bar, (int)m_CurrentSaveData.m_Level,
																			m_MyTeam.m_Stat.m_OriginalData.m_KickPowerVData,
																			m_MyTeam.m_Stat.m_OriginalData.m_KickPowerVDataAdd);
		CGNCommon.SetupStatValueLabel(null, m_KickAccuracyUI.m_Bar, (int)m_CurrentSaveData.m_Level,
																			m_MyTeam.m_Stat.m_OriginalData.m_KickAccuracyVData,
																			m_MyTeam.m_Stat.m_OriginalData.m_KickAccuracyVDataAdd);
		CGNCommon.SetupStatValueLabel(null, m_KeeperElasticityUI.m_Bar, (int)m_CurrentSaveData.m_Level,
                                            m_MyTeam.m_Stat.m_OriginalData.m_KeeperElasticityVData,
                                            m_MyTeam.m_Stat.m_OriginalData.m_KeeperElasticityVDataAdd);
		CGNCommon.SetupStatValueLabel(null, m_KeeperSpeedUI.m_Bar, (int)m_CurrentSaveData.m_Level,
                                            m_MyTeam.m_Stat.m_OriginalData.m_KeeperSpeedVData,
                                            m_MyTeam.m_Stat.m_OriginalData.m_KeeperSpeedVDataAdd);
		SetupExpBar(m_ExpSlide, (int)m_CurrentSaveData.m_Level);
	}
	
	/// <summary>
	/// Buttons are refreshed first because the message depends on them: any enabled plus button
	/// gives the default text, otherwise max level, otherwise a request for points. Outside the
	/// upgrade window UpdateUpgradeUI returns early, so the buttons keep their previous state.
	/// </summary>
	private void SetupUpgradeDetailLabel()
	{
		UpdateUpgradeUI();
		string detailstr;
		if(m_PowerUpButton.m_Component.isEnabled || m_AgilityUpButton.m_Component.isEnabled)
		{
			detailstr = @"defaultupgradedetail";
		}
		else if((int)m_CurrentSaveData.m_Level >= CGNSaveData.c_MaxLevel)
        {
			detailstr = @"itismaxlevel";
		}
		else
        {
			detailstr = @"upgradepointisrequired";
		}

        m_StatDetailLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString(detailstr);
	}
	
	private void UpdateUpgradeUI()
	{
		// fixing level
		CGNSaveData origin = CGNGame.s_Singleton.m_Value.m_SaveData;
		// The level is recomputed from EXP and written to both the saved data and the copy, so EXP
		// gained elsewhere shows up here.
		m_CurrentSaveData.m_Level = origin.m_Level = (StrTALDELOREncryptedInt)CGNSaveData.GetLevelFromEXP((int)origin.m_EXP);

		// Levels are kept within 1..max; the floor of 1 matches GetCurrentStatPoint, which treats
		// level 1 as costing nothing.
		if((int)m_CurrentSaveData.m_PowerLevel < 1) m_CurrentSaveData.m_PowerLevel = (StrTALDELOREncryptedInt)1;
		if((int)m_CurrentSaveData.m_PowerLevel > CGNSaveData.c_MaxPower) m_CurrentSaveData.m_PowerLevel = (StrTALDELOREncryptedInt)CGNSaveData.c_MaxPower;

		if((int)m_CurrentSaveData.m_AgilityLevel < 1) m_CurrentSaveData.m_AgilityLevel = (StrTALDELOREncryptedInt)1;
		if((int)m_CurrentSaveData.m_AgilityLevel > CGNSaveData.c_MaxAgility) m_CurrentSaveData.m_AgilityLevel = (StrTALDELOREncryptedInt)CGNSaveData.c_MaxAgility;

		// The level fix and the clamping run for every window type; labels, buttons and effects
		// are refreshed only while the upgrade window is shown.
		if(m_WindowType != EWindowType.WINDOW_UPGRADE)
		{
			return;
		}
		
		// GetCurrentStatPoint may reset the copy when it is over budget, so it runs before the
		// labels read the copy.
		int statpoint = GetCurrentStatPoint();

{
		m_CurrentLevelLabel.m_Component.text
			= m_CurrentSaveData.GetLevel().ToString();
}
		m_CurrentPowerLabel.m_Component.text = m_CurrentSaveData.m_PowerLevel.ToString();
		m_CurrentAgilityLabel.m_Component.text = m_CurrentSaveData.m_AgilityLevel.ToString();
		
		bool updated = IsUpdated();
		
		m_UpgradeOKButton.m_Component.isEnabled = updated;
		m_UpgradeCancelButton.m_Component.isEnabled = updated;
		
		// A stat can be raised only while points remain, it is still below the level cap of 20 and
		// it would not reach 20 levels past the other stat.
		m_PowerUpButton.m_Component.isEnabled = (statpoint > 0) && (int)m_CurrentSaveData.m_PowerLevel < CGNSaveData.c_MaxPower && (int)m_CurrentSaveData.m_PowerLevel < (int)m_CurrentSaveData.m_AgilityLevel + CGNSaveData.c_MaxStatDiff;
		m_AgilityUpButton.m_Component.isEnabled = (statpoint > 0) && (int)m_CurrentSaveData.m_AgilityLevel < CGNSaveData.c_MaxAgility && (int)m_CurrentSaveData.m_AgilityLevel < (int)m_CurrentSaveData.m_PowerLevel + CGNSaveData.c_MaxStatDiff;

		// The flashing effects follow the button states just computed, so they must be set after
		// them.
		m_PowerEffect.gameObject.SetActive(m_PowerUpButton.m_Component.isEnabled);
		m_AgilityEffect.gameObject.SetActive(m_AgilityUpButton.m_Component.isEnabled);
		m_UpgradeOKEffect.gameObject.SetActive(updated);

		UpdateStatBar();
	}
	
	/// <summary>
	/// Runs when the waiting dialog closes, whatever the result, because the result is not checked:
	/// it clears the dialog reference and throws away pending changes without rebuilding the team
	/// or refreshing labels.
	/// </summary>
	private void WaitingApplyUpgradeCancelFunc(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;
		
		m_CurrentSaveData.CopyUpgradeDataFrom(CGNGame.s_Singleton.m_Value.m_SaveData);
	}

	/// <summary>
	/// Shows a modal dialog with only a cancel button; the message key is converted to a localized
	/// string, and the dialog is kept in m_CharUIMessageBox until WaitingApplyUpgradeCancelFunc
	/// clears it.
	/// </summary>
	public void ShowWaitingApplyUpgradeDlg()
	{
		CLHSNGUIMessageBox.StrParam param;
		param = new CLHSNGUIMessageBox.StrParam();
		param.Init();
	    param.m_UICamera = m_UICamera.GetComponent<UICamera>();
        param.m_Z = -100.0f; param.m_Width = 350.0f; param.m_Height = 200.0f; param.m_Color = Color.green;
        param.m_Modal = true; param.m_CancelButton = true;
        param.m_ConvertToOutString = true;
		m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("wating_for_response", param, WaitingApplyUpgradeCancelFunc, null);

	}
	
	/// <summary>
	/// Only the remaining points are checked here; the stat cap and the difference limit are
	/// applied only through UpdateUpgradeUI's button enabling. The team is rebuilt from the copy so
	/// the derived values reflect the new level.
	/// </summary>
	public void PowerUpClicked()
	{
		if(GetCurrentStatPoint() <= 0)
		{
			return;
		}
		
		++m_CurrentSaveData.m_PowerLevel;
		{
			m_StatDetailLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("upgradeconfirmrequired");
		}
		m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
		SetupStatValueLabels();
	}
	
	/// <summary>
	/// Mirrors PowerUpClicked for agility: the same points check, the same unchecked cap and
	/// difference limit, and the same rebuild of the team.
	/// </summary>
	public void AgilityUpClicked()
	{
		if(GetCurrentStatPoint() <= 0)
		{
			return;
		}
		
		++m_CurrentSaveData.m_AgilityLevel;
		{
			m_StatDetailLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("upgradeconfirmrequired");
		}
		m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
		SetupStatValueLabels();
	}
	
	/// <summary>
	/// Passes the chosen levels to ApplyUpgrade as a coroutine on the framework's master behaviour
	/// and returns at once; saved data is not touched here, and no result is handled in this
	/// method.
	/// </summary>
	public void OKClicked()
	{		
		CGNTeamManagerBase teammanager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(teammanager.ApplyUpgrade((int)m_CurrentSaveData.m_PowerLevel, (int)m_CurrentSaveData.m_AgilityLevel)));
	}
	
	/// <summary>
	/// Reverts the copy, rebuilds the team and refreshes the detail label, which also refreshes the
	/// buttons and labels through UpdateUpgradeUI.
	/// </summary>
	public void CancelClicked()
	{
		m_CurrentSaveData.CopyUpgradeDataFrom(CGNGame.s_Singleton.m_Value.m_SaveData);
		m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
		
		SetupUpgradeDetailLabel();
        m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
		SetupStatValueLabels();
	}
	
	/// <summary>
	/// Maps the pressed widget, by reference, to a string key for its detail text; an unknown
	/// widget returns with no sound and no change to the label.
	/// </summary>
	public void DerivedStatPressed(CDerivedStatUI statui)
	{
		string outstr;
		if(statui == m_KickSpeedUI)
		{
			outstr = @"statdetail_kick_speed";
		}
		else if(statui == m_KickAccuracyUI)
		{
			outstr = @"statdetail_kick_accuracy";
		}
		else if(statui == m_KeeperElasticityUI)
		{
			outstr = @"statdetail_keeper_elasticity";
		}
		else if(statui == m_KeeperSpeedUI)
		{
			outstr = @"statdetail_keeper_speed";
		}
		else
		{
			return;
		}

        CLHSSoundObject soundObject = null;
        // The click sound plays at the effect volume before the detail text changes.
        CLHSSoundObject.PlaySound(ref soundObject, m_Owner.m_SoundManager, @"sound/game/button/maket_click", CGNSaveData.s_EffectVolume, false, false, 0.0f, 0.0f);
        m_StatDetailLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString(outstr);
	}

	/// <summary>
	/// Makes sure the upgrade toggle is checked, then calls UpgradeActivated whether or not it was
	/// checked already.
	/// </summary>
	public void PointClicked()
	{
		if (m_UpgradeCheck.m_Component.value == false)
		{
			m_UpgradeCheck.m_Component.value = true;
		}
		UpgradeActivated();
	}
	
	
	
	// World Ranking UI
	private void InitWorldRankingUI()
	{
		GameObject asset = CLHSUtilFuncs.LoadResource<GameObject>("GUI/WorldRankPanel");
		m_WorldRankingPanel = (GameObject)UnityEngine.Object.Instantiate(asset);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_WorldRankingPanel);
		CLHSNGUIFuncs.SetUICameraToAllAnchors(m_WorldRankingPanel, m_UICamera.GetComponent<UICamera>());		
		CGNCommon.ChangeLangAtlas(m_WorldRankingPanel);

		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_WorldRankingPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
        CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_WorldRankingPanel);
        CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_WorldRankingPanel, 1000);

		m_RankerScrollBar = CLHSUIComponent<UIScrollBar>.CreateUIComponent(m_WorldRankingPanel, "WorldRankScroll");
		// ranker list
		m_RankersTopLeft = CLHSUtilFuncs.FindTransformRecursively(m_WorldRankingPanel.transform, "RankingPanelTopLeft");
		m_RankersBottomRight = CLHSUtilFuncs.FindTransformRecursively(m_WorldRankingPanel.transform, "RankingPanelBottomRight");
		
		m_RankerListMasterObject = new GameObject("RankingListViews");
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_WorldRankingPanel, m_RankerListMasterObject);
		
        m_RankerEventObject = CLHSUtilFuncs.FindTransformRecursively(m_WorldRankingPanel.transform, "RankingEvent").gameObject;

		InitRankersUI();
		
		m_RankerPreviousButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_WorldRankingPanel,  "PreviousButton");
		// Each nav button carries an effect object, kept alongside the button.
		m_RankerPreviousEffect = GetAttachedEffectObject(m_RankerPreviousButton.m_GameObject);
		m_RankerNextButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_WorldRankingPanel,  "NextButton");
		m_RankerNextEffect = GetAttachedEffectObject(m_RankerNextButton.m_GameObject);
		// my rank UI
		m_MyRankPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_WorldRankingPanel, "MyRankPanel");
		m_MyRankLevelLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_MyRankPanel.m_GameObject, "LevelLabel");
		m_MyRankNicknameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_MyRankPanel.m_GameObject, "MyNameLabel");
		m_MyRankScoreLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_MyRankPanel.m_GameObject, "MyScoreLabel");
		m_MyRankChangeLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_MyRankPanel.m_GameObject, "ChangeLabel");
		m_MyRankRankingLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_MyRankPanel.m_GameObject, "RankingLabel");
		CLHSNGUIFuncs.SetupLabelFont(m_MyRankNicknameLabel.m_Component, CGNGame.s_Singleton.m_Value.m_SaveData.m_NickFont);

		m_MyRankPortraitSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_MyRankPanel.m_GameObject, "MyPic");
		m_MyRankPortraitTexture = CLHSUIComponent<UITexture>.CreateUIComponent(m_MyRankPanel.m_GameObject, "MyPicTexture");
		m_MyRankPortrait = new CLHSNGUIPortrait(CGNGame.s_Singleton.m_Value, m_MyRankPortraitSprite.m_Component, m_MyRankPortraitTexture.m_Component,
												CGNGame.s_Singleton.m_Value.m_DefaultPortrait);

		m_MyRankDownSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_MyRankPanel.m_GameObject, "Downward");
		m_MyRankUpSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_MyRankPanel.m_GameObject, "Upward");
		
		// The rank-change label and arrows start hidden; SetupMyWorldRanking decides which of them
		// to show.
		m_MyRankChangeLabel.m_GameObject.SetActive(false);
		m_MyRankDownSprite.m_GameObject.SetActive(false);
		m_MyRankUpSprite.m_GameObject.SetActive(false);
		
		// The list starts with selected index -1, and RefreshRakingUI later passes the stored
		// index back in.
		m_RankerListUI.ChangeSelectedIndex(-1);

		m_WorldRankingPanel.SetActive(false);
	}
	
	/// <summary>
	/// Builds a vertical list view with one 446x40 row per line under m_RankerListMasterObject;
	/// every call creates a new instance, so callers dispose the old one first.
	/// </summary>
	private void InitRankersUI()
	{
		CLHSNGUIListView.CParam param = new CLHSNGUIListView.CParam();
		param.m_ParentObject = m_RankerListMasterObject;
		param.m_Horizental = false; param.m_ContentsPerLine = 1;
		param.m_SpringControl = true;
		param.m_Position = new Vector3(-80000.0f, -40000.0f, 0.0f); param.m_GridOffset = new Vector3(-2.0f, 100.0f, 0.0f);
		param.m_ViewTopLeft = m_RankersTopLeft; param.m_ViewBottomRight = m_RankersBottomRight; param.m_CameraDepth = -10.0f;
		param.m_ContentSize = new Vector2(446.0f, 40.0f);
		param.m_Momentum = 50.0f;
		param.m_VerticalScrollBar = m_RankerScrollBar.m_Component;
		param.m_BGTextureName = "Common/black";

		m_RankerListUI = new CWorldRankingListUI(this, "Rankers", "GUI/WorldRankOnePanel", m_UICamera.GetComponent<UICamera>(), param);
	}
	
	/// <summary>
	/// The list is rebuilt, not reused; page is passed through with no bounds check, so Previous on
	/// the first page hands Setup a lower number.
	/// </summary>
	public void SetupRankingUI(CGNRankingManager.CRankingList ranklist, int page)
    {
		if(m_RankerListUI != null)
		{
			m_RankerListUI.Dispose();
		}
		
		InitRankersUI();
		
        m_RankerListUI.Setup(ranklist, page);
    }

	/// <summary>
	/// The list view is disposed before its master object and the panel are destroyed.
	/// </summary>
	private void DisposeWorldRankingUI()
	{
		m_RankerScrollBar = null;
		m_RankersTopLeft = m_RankersBottomRight = null;
		m_RankerEventObject = null;
		
		if(m_RankerListUI != null)
		{
			m_RankerListUI.Dispose();
		}
		m_RankerListUI = null;
		m_RankerPreviousButton = m_RankerNextButton = null;
		m_RankerPreviousEffect = m_RankerNextEffect = null;
		m_MyRankPanel = null;
		m_MyRankLevelLabel = m_MyRankNicknameLabel = m_MyRankScoreLabel = m_MyRankChangeLabel = m_MyRankRankingLabel = null;
		m_MyRankPortraitSprite = m_MyRankDownSprite = m_MyRankUpSprite = null;
        m_MyRankPortraitTexture = null;
        m_MyRankPortrait = null;
		
		CLHSUtilFuncs.DestroyGameObject(ref m_RankerListMasterObject);
		CLHSUtilFuncs.DestroyGameObject(ref m_WorldRankingPanel);
    }
	
	public void SetupMyWorldRanking()
	{
		// A negative current ranking is shown as "--", and the score shown is m_Point7.
		CGNRankingPlayer myrankingplayer = CGNRankingManager.s_Singleton.m_Value.m_GlobalTopRankingList.UpdateMyPlayer();
		
		m_MyRankLevelLabel.m_Component.text = m_CurrentSaveData.m_Level.ToString();
		m_MyRankNicknameLabel.m_Component.text = m_CurrentSaveData.m_NickName.ToString();
		m_MyRankScoreLabel.m_Component.text = myrankingplayer.m_Point7.ToString();
		m_MyRankRankingLabel.m_Component.text = myrankingplayer.m_CurrentRanking < 0 ? "--" : myrankingplayer.m_CurrentRanking.ToString();

		CGNTeam.SetupPortraitSprite(m_MyRankPortraitSprite.m_Component, m_CurrentSaveData.m_PortraitCode, m_CurrentSaveData.m_PortraitURL);
		m_MyRankPortrait.SetURL(m_CurrentSaveData.m_PortraitURL);
		// Portrait code 0 shows the texture loaded from the URL; any other code shows the sprite.
		if(m_CurrentSaveData.m_PortraitCode == 0)
		{
			m_MyRankPortrait.ShowTexture();
		}
		else
		{
			m_MyRankPortrait.ShowSprite();
		}
		
        CGNRankingPlayer.CheckRankingChangeAndUpdateUI(myrankingplayer.m_CurrentRanking, m_MyRankChangeLabel, m_MyRankUpSprite, m_MyRankDownSprite, myrankingplayer.m_New, myrankingplayer.m_Diff);
	}

	/// <summary>
	/// Other popups are hidden before this panel shows, and the list is redrawn each time it opens.
	/// </summary>
	public void ShowWorldRakingUI()
	{
		HideUIsForPopup();
		m_WorldRankingPanel.SetActive(true);
		
		RefreshRakingUI();
	}
	
	/// <summary>
	/// Reverses ShowWorldRakingUI: hides the panel, then PopupClosed runs.
	/// </summary>
	public void WorldRakingUICloseClicked()
	{
		m_WorldRankingPanel.SetActive(false);
		PopupClosed();
	}
	
	private void UpdateWorldRankingUI()
	{
	}
	
	private void RefreshRakingUI()
	{
		// Applying the current selected index again redraws the selection before every row is
		// updated.
		m_RankerListUI.ChangeSelectedIndex(m_RankerListUI.m_SelectedIndex);
		m_RankerListUI.UpdateAllUIs();
	}
	
	public void RankingPreviousClicked()
	{
		// The list and page are read from the current list view before SetupRankingUI disposes it,
		// because arguments are evaluated before the call.
		SetupRankingUI(m_RankerListUI.m_RankingList, m_RankerListUI.m_CurrentPage - 1);
	}
	
	public void RankingNextClicked()
	{	
		SetupRankingUI(m_RankerListUI.m_RankingList, m_RankerListUI.m_CurrentPage + 1);
	}
	
    /// <summary>
    /// A character used on this screen; it reaches the UI through CGNCharUI.s_Singleton.
    /// </summary>
    private class CCharUICharacter : CGNCharacter
    {
        public CCharUICharacter() : base()
        {
        }

        public void SetDance(bool data)
        {
			// The dance effect and the animator's Dance bool are switched together.
			CGNCharUI.s_Singleton.m_Value.DanceEffectEnable(data);
			
            m_Animator.SetBool(m_AnimParamID_Dance, data);
        }

        public void SetFatigue(int fatigue)
        {
			// Fatigue shows as 0 while the discount panel is active in the hierarchy; otherwise
			// GetFatigueLevel maps the fatigue value.
			float tiredpoint = (CGNCharUI.s_Singleton.m_Value.m_EquipDiscountPanel.activeInHierarchy) ? 0.0f : CGNSaveData.GetFatigueLevel(fatigue);

			m_Animator.SetFloat(m_AnimParamID_Tired, tiredpoint);
        }

        /// <summary>
        /// Entering the Dance state clears the Dance bool at once, so it does not stay set. Leaving
        /// Dance2 turns off dance and its effect and resets the idle timer. The null check on the
        /// UI comes after the first animator call, which does not need the UI.
        /// </summary>
        protected override void AnimStateIsChanged(int oldnamehash, int newnamehash)
        {
            if(newnamehash == m_AnimNameHash_Dance)
            {
                m_Animator.SetBool(m_AnimParamID_Dance, false);
            }

            CGNCharUI self = CGNCharUI.s_Singleton.m_Value;
            if (self == null)
            {
                return;
            }
            if(oldnamehash == m_AnimNameHash_Dance2)
            {
                SetDance(false);
                self.m_CharacterIdleTime = 0.0f;
            }
        }
    }

    private partial class CAchievementListUI : CLHSNGUIListView
    {
        /// <summary>
        /// The character UI that owns this list.
        /// </summary>
        protected CGNCharUI m_Owner;

        /// <summary>
        /// Loaded once by name in the constructor and shared as the template for every row.
        /// </summary>
        protected CLHS3DObjectTemplate m_OneUITemplate;

        public CAchievementListUI(CGNCharUI owner, string name, string oneuiname, UICamera uicamera, CParam param) : base(name, uicamera, param)
        {
            m_Owner = owner;

            m_OneUITemplate = CLHS3DObjectTemplate.GetOrLoadObject(oneuiname);
        }

        /// <summary>
        /// The new row's index is the current content count, so indices follow the order rows are
        /// added. Gold and the first item reward show only when above 0, and only index 0 of
        /// m_aRewardOneItems is read. The row's strings are converted after all of its texts are
        /// set.
        /// </summary>
        private void AddAchievement(CGNAchievementBase ach)
        {
            CAchievementOneUI ui = new CGNCharUI.CAchievementListUI.CAchievementOneUI(this, m_Contents.Count, m_OneUITemplate);
            AddContent(ui);
            ui.m_Achievement = ach;
			
            ui.m_NameLabel.m_Component.text = ach.m_Name;
            ui.m_TitleLabel.m_Component.text = ach.m_Title;
			ui.m_AwardLabel.m_Component.text = @"reward";
			
            if (ach.m_RewardGold > 0)
            {
                ui.m_GoldSprite.m_GameObject.SetActive(true);
                ui.m_GoldLabel.m_GameObject.SetActive(true);
				ui.m_GoldLabel.m_Component.text = ach.m_RewardGold.ToString();
            }
            else
            {
                ui.m_GoldSprite.m_GameObject.SetActive(false);
                ui.m_GoldLabel.m_GameObject.SetActive(false);
            }

            if (ach.m_aRewardOneItems[0] > 0)
            {
                ui.m_ItemsSprite.m_GameObject.SetActive(true);
                ui.m_ItemsLabel.m_GameObject.SetActive(true);
				ui.m_ItemsLabel.m_Component.text = ach.m_aRewardOneItems[0].ToString();
            }
            else
            {
                ui.m_ItemsSprite.m_GameObject.SetActive(false);
                ui.m_ItemsLabel.m_GameObject.SetActive(false);
            }
            
			CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(ui.GetContentGameObject());
        }

        /// <summary>
        /// Two passes put achievements with awards remaining first and those with zero after, each
        /// in manager order; counts [0, 2, 1] give the order second, third, first. A negative count
        /// appears in neither pass.
        /// </summary>
        public void Setup()
        {
            ClearContents();

            CGNAchievementManager achman = CGNGame.s_Singleton.m_Value.m_AchievementManager;
			
			for(int i = 0 ; i < achman.m_Achievements.Count ; ++i)
			{
				CGNAchievementBase ach = (CGNAchievementBase)achman.m_Achievements[i];
                if(ach.m_CurrentData.m_RemainedAwardCount > 0)
                {
                    AddAchievement(ach);
				}
			}
			for(int i = 0 ; i < achman.m_Achievements.Count ; ++i)
			{
				CGNAchievementBase ach = (CGNAchievementBase)achman.m_Achievements[i];
                if(ach.m_CurrentData.m_RemainedAwardCount == 0)
                {
                    AddAchievement(ach);
				}
			}

			AddOrChangeALLGUITextForListView();
            CGNCommon.ChangeLangAtlas(m_MasterGameObject);

            AddContentsEnded();

            UpdateAllUIs();
        }

        /// <summary>
        /// The icon and award button show while an award remains, and the progress background and
        /// label show otherwise; this order matters because each line reads the activeSelf set just
        /// before it.
        /// </summary>
        public void UpdateAllUIs()
        {
            for(int i = 0 ; i < m_Contents.Count ; ++i)
            {
                CAchievementOneUI ui = (CAchievementOneUI)m_Contents[i];
                CGNAchievementBase ach = ui.m_Achievement;

				ui.m_Icon.m_GameObject.SetActive((ach.m_CurrentData.m_RemainedAwardCount > 0));
				ui.m_AwardButton.m_GameObject.SetActive((ach.m_CurrentData.m_RemainedAwardCount > 0));
                ui.m_ProgressBGSprite.m_GameObject.SetActive(!ui.m_AwardButton.m_GameObject.activeSelf);
                ui.m_ProgressLabel.m_GameObject.SetActive(ui.m_ProgressBGSprite.m_GameObject.activeSelf);
				
				string progresstext;
				
				// An unreachable target shows the localized reached text in green, using an NGUI
				// colour tag.
				if(!ach.IsTargetReachable())
				{
					progresstext = "[80FF80]" + CLHSOutStringManager.s_Singleton.GetOutString("achievementreached");
				}
				else
				{
                    string colorstr;
					int current = ach.GetCurrentProgress();
					int target = ach.m_TargetScore;

                    // The colour bands run red below 0.25, grey below 0.5, white below 0.75 and
                    // green above that: 30/100 gives 0.3 and "[808080]30[FFFFFF]/100". With a
                    // target of 0 and current of 0 or more, the float division gives NaN or
                    // infinity, which falls to green.
                    float ratio = ((float)current / (float)target);
                    if(ratio < 0.25f)
                    {
                        colorstr = @"FF0000";
                    }
                    else if(ratio < 0.5f)
                    {
                        colorstr = @"808080";
                    }
                    else if(ratio < 0.75f)
                    {
                        colorstr = @"FFFFFF";
                    }
                    else
                    {
                        colorstr = @"80FF80";
                    }

					progresstext = @"[" + colorstr + @"]" + current.ToString() + @"[FFFFFF]/" + target.ToString();
				}
				
                ui.m_ProgressLabel.m_Component.text = progresstext;

                ui.UpdateUIColor();
            }
        }

        /// <summary>
        /// Returns null when GetContent yields null for that index.
        /// </summary>
        public CGNAchievementBase GetAchievement(int index)
        {
            CAchievementOneUI ui = (CAchievementOneUI)GetContent(index);
            return (ui != null) ? ui.m_Achievement : null;
        }
    }
}
