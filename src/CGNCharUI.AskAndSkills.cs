/*
 * Drives several popups of the character panel: the settings popup's logout and unregister
 * confirmations, the inquiry form, the skill panel and the skill lottery panel. All confirmation
 * dialogs share m_CharUIMessageBox. Each show method first destroys any box already open, then
 * stores the new one, and each result callback clears the field. Server work (unregister, inquiry,
 * lottery info) is started as coroutines on the team manager through the framework's master
 * behaviour, so it runs on its own after this code returns. The skill and lottery panels are
 * instantiated from prefabs in the Init methods and left hidden. The Dispose methods drop their
 * references and destroy the root objects. The lottery animation is a status machine, START to
 * ROLLING to RESULTING to RESULT, advanced each update whenever the current animation finishes.
 */
using UnityEngine;

using TALDELOR;

// Character Panel
public partial class CGNCharUI : System.IDisposable
{
	// settingui

	public void LogoutClicked()
	{
		// Close any open dialog first, so m_CharUIMessageBox only ever tracks a single box.
		DestroyCharUIMessageBox();

		CLHSNGUIMessageBox.StrParam _strparam = new CLHSNGUIMessageBox.StrParam();
		_strparam.Init();
		_strparam.m_UICamera = m_UICamera.GetComponent<UICamera>();
		_strparam.m_Z = -100;
		_strparam.m_Width = 350;
		_strparam.m_Height = 200;
		_strparam.m_Color = Color.yellow;
		_strparam.m_Modal = true;
		_strparam.m_YesButton = true;
		_strparam.m_NoButton = true;
		_strparam.m_ConvertToOutString = true;
		
		// The returned box is kept so a later dialog can destroy it. The Yes or No answer goes to
		// LogoutMsgFunc.
		m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("query_logout", _strparam, LogoutMsgFunc, null);
	}
	/// <summary>
	/// Re-enables the setting controls, then leaves this panel for the login screen.
	/// </summary>
	void OnLogoutSuccess()
	{
		SetEnableSettingUI(true);
		m_Owner.ReturnToLogin();
	}
	/// <summary>
	/// On failure the player stays on this panel with the setting controls usable again. The status
	/// and message are not shown.
	/// </summary>
	void OnLogoutFailed(string status, string msg)
	{
		SetEnableSettingUI(true);
	}

	/// <summary>
	/// Result handler for the unregister confirmation. The box is closing, so the field is cleared
	/// before anything else. Only a Yes answer does any work.
	/// </summary>
	void UnregisterMsgFunc(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;

		if(result == CLHSUIDialog.EModalResult.MR_YES){

			long myuserindex = CLHSNetworkPlayerManagerBase.s_MyUserIndex;
			
			// With m_Kakao present, the setting controls stay disabled until OnUnregisterSuccess
			// or OnUnregisterFailed re-enables them. Without it, the player returns to login at
			// once.
			if(m_Kakao != null) {
				SetEnableSettingUI(false);
				m_Kakao.RequestUnregister(OnUnregisterSuccess, OnUnregisterFailed);
			} else {
				m_Owner.ReturnToLogin();
			}
			
			// The explicit cast throws if the network player manager singleton is not a
			// CGNTeamManagerBase.
			CGNTeamManagerBase teammanager = (CGNTeamManagerBase)(CLHSNetworkPlayerManagerBase.s_Singleton.m_Value);
			// This server-side unregister is started in both branches above, using the user index
			// read before either branch ran.
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine( teammanager.Unregister(myuserindex)));

			// [iOS]プッシュ通知に関する修正
			// ECPN
			ECPNManager ecpnmanager = CGNCommon.GetECPNManager();
			// Device unregistration is skipped when no ECPN manager is available.
			if (ecpnmanager != null) {
				ecpnmanager.RequestUnregisterDevice();
			}
		}
	}
	
	/// <summary>
	/// Same dialog setup as LogoutClicked, but drawn in red, with the "query_unregister" text, and
	/// with answers routed to UnregisterMsgFunc.
	/// </summary>
	public void UnregisterClicked ()
	{
		DestroyCharUIMessageBox();
		
		CLHSNGUIMessageBox.StrParam _strparam = new CLHSNGUIMessageBox.StrParam();
		_strparam.Init();
		_strparam.m_UICamera = m_UICamera.GetComponent<UICamera>();
		_strparam.m_Z = -100;
		_strparam.m_Width = 350;
		_strparam.m_Height = 200;
		_strparam.m_Color = Color.red;
		_strparam.m_Modal = true;
		_strparam.m_YesButton = true;
		_strparam.m_NoButton = true;
		_strparam.m_ConvertToOutString = true;
		
		m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("query_unregister", _strparam, UnregisterMsgFunc, null);
	}

	/// <summary>
	/// Re-enables the setting controls, then returns to the login screen.
	/// </summary>
	void OnUnregisterSuccess()
	{
		SetEnableSettingUI(true);
		m_Owner.ReturnToLogin();
	}
	/// <summary>
	/// Failure only re-enables the setting controls. The player stays on the panel.
	/// </summary>
	void OnUnregisterFailed(string status, string msg)
	{
		SetEnableSettingUI(true);
	}
	
	/// <summary>
	/// Hides the settings panel, then hands the shared popup-closing work to PopupClosed.
	/// </summary>
	public void SettingCloseClicked()
	{
		m_SettingPanel.SetActive(false);

		PopupClosed();
	}
	
	/// <summary>
	/// Each input event of the inquiry form reruns CheckAskUIs. AskSendClicked then reads the
	/// result through the send button's enabled state.
	/// </summary>
	public void AskTitleSubmitted()
	{
		CheckAskUIs();
	}
	public void AskEMailSubmitted()
	{
		// The typed address is kept in the static CGNSaveData.s_InquiryEmail, outside this panel's
		// own fields.
		CGNSaveData.s_InquiryEmail = m_AskEmailInput.m_Component.value;
		CheckAskUIs();
	}
	public void AskContentSubmitted()
	{
		CheckAskUIs();
	}
	public void AskAgreeActivated()
	{
		CheckAskUIs();
	}
	/// <summary>
	/// Validation runs again here rather than trusting the last input event. A click that arrives
	/// while the send button is disabled does nothing.
	/// </summary>
	public void AskSendClicked()
	{
		CheckAskUIs();

		if(!m_AskSendButton.m_Component.isEnabled){
			return;
		}
		
		// Double quotes become single quotes in all three fields before sending. For example, say
		// "hi" is sent as say 'hi'.
		string title = m_AskTitleInput.m_Component.value.Replace('"', '\'');
		string email = m_AskEmailInput.m_Component.value.Replace('"', '\'');
		string content = m_AskContentInput.m_Component.value.Replace('"', '\'');

		CGNTeamManagerBase teammanager = (CGNTeamManagerBase)(CLHSNetworkPlayerManagerBase.s_Singleton.m_Value);
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine( teammanager.SendInquiry(title, email, content)));
		
	}
	/// <summary>
	/// Closing the failure dialog only clears the field, so the form stays open with its text
	/// intact.
	/// </summary>
	void SendInquiryFailResult(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;
	}
	/// <summary>
	/// Shows a red dialog with a single confirm button. Its close goes to SendInquiryFailResult.
	/// </summary>
	public void SendInquiryFailed()
	{
		DestroyCharUIMessageBox();
		
		CLHSNGUIMessageBox.StrParam _strparam = new CLHSNGUIMessageBox.StrParam();
		_strparam.Init();
		_strparam.m_UICamera = m_UICamera.GetComponent<UICamera>();
		_strparam.m_Z = -100;
		_strparam.m_Width = 350;
		_strparam.m_Height = 200;
		_strparam.m_Color = Color.red;
		_strparam.m_Modal = true;
		_strparam.m_ConfirmButton = true;
		_strparam.m_ConvertToOutString = true;
		
		m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("sendinquiryfailed", _strparam, SendInquiryFailResult, null);
	}

	/// <summary>
	/// Unlike the failure path, closing this dialog also closes the inquiry panel.
	/// </summary>
	void SendInquirySuccessResult(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;

		AskCloseClicked();
	}
	/// <summary>
	/// Shows a green dialog with a single confirm button. Its close goes to
	/// SendInquirySuccessResult.
	/// </summary>
	public void SendInquirySuccess()
	{
		DestroyCharUIMessageBox();
		
		CLHSNGUIMessageBox.StrParam _strparam = new CLHSNGUIMessageBox.StrParam();
		_strparam.Init();
		_strparam.m_UICamera = m_UICamera.GetComponent<UICamera>();
		_strparam.m_Z = -100;
		_strparam.m_Width = 350;
		_strparam.m_Height = 200;
		_strparam.m_Color = Color.green;
		_strparam.m_Modal = true;
		_strparam.m_ConfirmButton = true;
		_strparam.m_ConvertToOutString = true;
		
		m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("sendinquirysuccess", _strparam, SendInquirySuccessResult, null);
	}

	/// <summary>
	/// Hides the inquiry panel, then runs the shared PopupClosed step.
	/// </summary>
	public void AskCloseClicked()
	{
		m_AskPanel.SetActive(false);

		PopupClosed();
	}

	/// <summary>
	/// Builds the skill panel from its prefab under m_CharPanel, keeping the prefab's transform. It
	/// sets the UI camera, replaces texts and fonts, and offsets particle render queues by 1000
	/// before looking up child components by name.
	/// </summary>
	void InitSkillUI()
	{
		GameObject skillprefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/CharSkillPanel");

		m_SkillSystemPanel = (GameObject)(Object.Instantiate(skillprefab));
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_SkillSystemPanel);
		// 子供を含めて UICamera セット
		CLHSNGUIFuncs.SetUICameraToAllAnchors(m_SkillSystemPanel, m_UICamera.GetComponent<UICamera>());
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_SkillSystemPanel);
		// 文字列separator 対応 のためにやっぱり直接やろう
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_SkillSystemPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_SkillSystemPanel, 1000);

		m_SkillsPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_SkillSystemPanel, "SkillPanel");
		m_TutorialSkillPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_SkillSystemPanel, "Tutorial_SkillPanel");
		// The Tutorial_SkillPanel object must carry a UIEventListener. GetComponent would give
		// null otherwise.
		m_TutorialSkillPanel.m_GameObject.GetComponent<UIEventListener>().onClick = OnTutorialPanelClicked;
		m_TutorialSkillPanel.m_GameObject.SetActive(false);
		CLHS3DObjectTemplate tmpl = CLHS3DObjectTemplate.GetOrLoadObject("GUI/CharSkillOnePanel");
		// The three skill UIs come from one template, placed at x -140, -50 and 40 (90 apart) with
		// y 10. SetupSkillUIs pairs slot i with m_aSkills[i], so the skill system's array order
		// has to match the types given here.
		m_aSkillUIs[0] = new CSkillUI(this, CGNSkillBase.ESkillType.SKILL_EXPUP, tmpl, m_SkillsPanel.m_GameObject, -140, 10, 0);
		m_aSkillUIs[1] = new CSkillUI(this, CGNSkillBase.ESkillType.SKILL_RANKUP, tmpl, m_SkillsPanel.m_GameObject, -50, 10, 0);
		m_aSkillUIs[2] = new CSkillUI(this, CGNSkillBase.ESkillType.SKILL_ITEMUP, tmpl, m_SkillsPanel.m_GameObject, 40, 10, 0);
		m_SkillInfoPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_SkillSystemPanel, "SkillInfoPanel");
		m_SkillInfoIcon = CLHSUIComponent<UISprite>.CreateUIComponent(m_SkillInfoPanel.m_GameObject, "SkillIcon");
		m_SkillTitleLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillInfoPanel.m_GameObject, "Title");
		m_SkillDetailLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillInfoPanel.m_GameObject, "DetailLabel");
		m_SkillCurrentInfoLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillInfoPanel.m_GameObject, "CurrentInfo");
		m_SkillNextInfoLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillInfoPanel.m_GameObject, "NextInfo");
		m_SkillMaxInfoLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillInfoPanel.m_GameObject, "MaxInfo");

		// The info area starts on the ITEMUP skill. That sets m_CurrentInfoSkill, which
		// SetupSkillUIs below uses to refresh the info.
		ShowSkillInfoUI(CGNGame.s_Singleton.m_Value.m_SaveData.m_SkillSystem.GetSkill(CGNSkillBase.ESkillType.SKILL_ITEMUP));

		SetupSkillUIs(CGNGame.s_Singleton.m_Value.m_SaveData.m_SkillSystem);

		// The panel is left hidden after setup.
		m_SkillSystemPanel.SetActive(false);
	}
	/// <summary>
	/// Slots that are null are skipped, so this also works after a partial init. Every slot is
	/// nulled before the root object is destroyed.
	/// </summary>
	void DisposeSkillUI()
	{
		for(int i = 0; i < m_aSkillUIs.Length; ++i){
			if(m_aSkillUIs[i] != null){
				m_aSkillUIs[i].Dispose();
			}
			m_aSkillUIs[i] = null;
		}

		m_SkillInfoIcon = null;
		m_SkillTitleLabel = m_SkillDetailLabel = m_SkillCurrentInfoLabel = m_SkillNextInfoLabel = 
											m_SkillMaxInfoLabel = null;
		m_SkillsPanel = m_SkillInfoPanel = m_TutorialSkillPanel = null;


		CLHSUtilFuncs.DestroyGameObject(ref m_SkillSystemPanel);

	}
	/// <summary>
	/// Remembers whether the panel is currently visible in the hierarchy and switches it on while
	/// the skill UIs are refreshed. Afterwards it sets the panel back to that remembered state. For
	/// example, a hidden panel is shown for the duration and hidden again.
	/// </summary>
	public void SetupSkillUIs(CGNSkillSystem skillsystem)
	{
		bool enabled = m_SkillSystemPanel.activeInHierarchy;

		m_SkillSystemPanel.SetActive(true);

		for(int i = 0; i < m_aSkillUIs.Length; ++i){
			// skillsystem.m_aSkills must have at least as many entries as m_aSkillUIs, or this
			// indexing throws.
			m_aSkillUIs[i].SetupWithSkill(skillsystem.m_aSkills[i]);
		}

		// activeかどうかに関わらずいったんセットしておく？？
		if(m_CurrentInfoSkill != null){
			ShowSkillInfoUI(m_CurrentInfoSkill);
		}

		m_SkillSystemPanel.SetActive(enabled);
	}

	/// <summary>
	/// Fills a template string by literal replacement. The " 0 " becomes the level, and "100%"
	/// becomes the bonus above 100 percent. For example, bonus 1.5 gives (int)150 - 100 = 50, so
	/// "50%". If a template lacks either substring, that part stays unchanged.
	/// </summary>
	string MakeSkillInfoString(string strcode, int level, double bonus)
	{
		string outstring = CLHSOutStringManager.s_Singleton.GetOutString(strcode);

		outstring = outstring.Replace(" 0 ", " " + level.ToString() + " ");
		outstring = outstring.Replace("100%", ((int)(bonus*100)-100).ToString() + "%");

		return outstring;
	}
	
	/// <summary>
	/// Records the skill in m_CurrentInfoSkill so that SetupSkillUIs can redraw the same skill
	/// later. It then fills the icon, the title, the detail text and the current, next and maximum
	/// lines.
	/// </summary>
	public void ShowSkillInfoUI(CGNSkillBase skill)
	{
		CLHSOutStringManager strmanager = CLHSOutStringManager.s_Singleton;
		
		m_CurrentInfoSkill = skill;
		
		m_SkillInfoPanel.m_GameObject.SetActive(true);
		
		m_SkillInfoIcon.m_Component.spriteName = skill.m_SpriteName;
		m_SkillTitleLabel.m_Component.text = strmanager.GetOutString(skill.m_Title);
		m_SkillDetailLabel.m_Component.text = strmanager.GetOutString(skill.m_DetailMessage);
		int level = skill.GetSkillLevel(m_CurrentSaveData);
		m_SkillCurrentInfoLabel.m_Component.text = MakeSkillInfoString("skillinfo_current", level, skill.GetMySkillBonus(m_CurrentSaveData) );

		// At or above c_MaxSkillLevel there is no next level, so the next line is blanked.
		// Otherwise it shows level+1 with that level's bonus.
		if(level >= CGNSkillBase.c_MaxSkillLevel){
			m_SkillNextInfoLabel.m_Component.text = string.Empty;
		} else {
			m_SkillNextInfoLabel.m_Component.text = MakeSkillInfoString("skillinfo_next", level+1, skill.GetSkillBonus(level+1) );
		}
		m_SkillMaxInfoLabel.m_Component.text = MakeSkillInfoString("skillinfo_max", CGNSkillBase.c_MaxSkillLevel, skill.GetMaxSkillBonus());
	}

	public void SkillLotteryClicked()
	{
		ShowSkillLotteryUI();
	}
	
	/// <summary>
	/// Finds the skill button whose GameObject is the clicked object and shows that skill's info
	/// from m_CurrentSaveData. If no skill of that type exists, the info is left unchanged. The
	/// cast throws if _gobj is not a GameObject.
	/// </summary>
	public void SkillClicked(object _gobj)
	{
		for(int i = 0; i < m_aSkillUIs.Length; ++i){
			if(m_aSkillUIs[i].m_Button.m_GameObject == (GameObject)(_gobj)){
				CGNSkillBase skill = m_CurrentSaveData.m_SkillSystem.GetSkill(m_aSkillUIs[i].m_SkillType);
				if(skill == null){
					return;
				}
				ShowSkillInfoUI(skill);
				break;
			}
		}
	}

	CLHSUIComponent<UIButton> GetSkillLotteryEnterButton(string name)
	{
		return CLHSUIComponent<UIButton>.CreateUIComponent(m_SkillLotteryPanel, name);
	}

	/// <summary>
	/// Builds two hierarchies under m_CharPanel: the lottery panel, with its buttons, machine and
	/// rank rows, and the result panel. Both are left hidden at the end.
	/// </summary>
	void InitSkillLotteryUI()
	{
		GameObject skilllotteryprefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/SkillLotteryPanel");

		m_SkillLotteryPanel = (GameObject)(Object.Instantiate(skilllotteryprefab));
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_SkillLotteryPanel);
		// 子供を含めて UICamera セット
		CLHSNGUIFuncs.SetUICameraToAllAnchors(m_SkillLotteryPanel, m_UICamera.GetComponent<UICamera>());
		// 文字列separator 対応 のためにやっぱり直接やろう
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_SkillLotteryPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);

		m_SkillLotteryEnter1Button = GetSkillLotteryEnterButton("Enter1Button");
		m_SkillLotteryEnter3Button = GetSkillLotteryEnterButton("Enter3Button");
		m_SkillLotteryEnter10Button = GetSkillLotteryEnterButton("Enter10Button");

		// The effect slots follow button order: index 0 is Enter1, index 1 is Enter3 and index 2
		// is Enter10.
		m_aSkillLotteryButtonEffects[0] = GetAttachedEffectObject(m_SkillLotteryEnter1Button.m_GameObject);
		m_aSkillLotteryButtonEffects[1] = GetAttachedEffectObject(m_SkillLotteryEnter3Button.m_GameObject);
		m_aSkillLotteryButtonEffects[2] = GetAttachedEffectObject(m_SkillLotteryEnter10Button.m_GameObject);
		
		m_SkillLotteryCloseButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_SkillLotteryPanel, "CloseButton");
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_SkillLotteryCloseButton.m_GameObject);

		m_SkillLotteryRankPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_SkillLotteryPanel, "SkillRankPanel");
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_SkillLotteryRankPanel.m_GameObject);
		CLHSUIComponent<UILabel> title = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillLotteryPanel, "SkillMachineTitleLabel");
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(title.m_GameObject);
				
		// The machine object is found by name anywhere under the panel. Its Animation component
		// drives the roll sequence in UpdateSkillLotteryUI.
		m_SkillLotteryMachine = CLHSUtilFuncs.FindTransformRecursively(m_SkillLotteryPanel.transform, "lottery_machine_01").gameObject;
		m_SkillLotteryAnimation = m_SkillLotteryMachine.GetComponent<Animation>();

		m_SkillLotteryPanel.SetActive(false);

		CLHS3DObjectTemplate skillonepanel = CLHS3DObjectTemplate.GetOrLoadObject("GUI/SkillLotteryRankOnePanel2");
		// Five rank rows share one template. Their last argument steps down by 60 per row, from 95
		// to -145. Rank5 differs: it passes no sprite name and c_SkillLotteryRank5Gold in place of
		// 0.
		m_aSkillLotteryRankUIs[0] = new CSkillLotteryRankOneUI(this, skillonepanel, m_SkillLotteryRankPanel.m_GameObject, "Rank1", 
																19, 184, 216, 1, "icon_skillLV_01", 0, -1, -1, 95);
		m_aSkillLotteryRankUIs[1] = new CSkillLotteryRankOneUI(this, skillonepanel, m_SkillLotteryRankPanel.m_GameObject, "Rank2", 
																340, 216, 158, 2, "icon_skillLV_03", 0, -1, -1, 35);
		m_aSkillLotteryRankUIs[2] = new CSkillLotteryRankOneUI(this, skillonepanel, m_SkillLotteryRankPanel.m_GameObject, "Rank3", 
																202, 255, 202, 3, "icon_skillLV_02", 0, -1, -1, -25);
		m_aSkillLotteryRankUIs[3] = new CSkillLotteryRankOneUI(this, skillonepanel, m_SkillLotteryRankPanel.m_GameObject, "Rank4", 
																34, 208, 105, 4, "item_all", 0, -1, -1, -85);
		m_aSkillLotteryRankUIs[4] = new CSkillLotteryRankOneUI(this, skillonepanel, m_SkillLotteryRankPanel.m_GameObject, "Rank5", 
																218, 208, 69, 5, null, c_SkillLotteryRank5Gold, -1, -1, -145);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_SkillLotteryPanel, 1000);
		
		GameObject skilllotteryresultprefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/SkillLotteryResultPanel");

		m_SkillLotteryResultPanel = (GameObject)(Object.Instantiate(skilllotteryresultprefab));
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_SkillLotteryResultPanel);
		// 子供を含めて UICamera セット
		CLHSNGUIFuncs.SetUICameraToAllAnchors(m_SkillLotteryResultPanel, m_UICamera.GetComponent<UICamera>());
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_SkillLotteryResultPanel);
		// 文字列separator 対応 のためにやっぱり直接やろう
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_SkillLotteryResultPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_SkillLotteryResultPanel, 1000);

		UIEventListener l = m_SkillLotteryResultPanel.GetComponentInChildren<UIEventListener>();
		// Only the first UIEventListener found among the result panel's children receives the
		// click handler.
		l.onClick = SkillLotteryResultClicked;
		m_SkillLotteryResultSkill = CLHSUIComponent<UISprite>.CreateUIComponent(m_SkillLotteryResultPanel, "ResultSkill");
		m_SkillLotteryResultSkillOutline = CLHSUIComponent<UISprite>.CreateUIComponent(m_SkillLotteryResultPanel, "ResultOutline");
		m_SkillLotteryResultRankBG = CLHSUIComponent<UISprite>.CreateUIComponent(m_SkillLotteryResultPanel, "RankBG");
		m_SkillLotteryResultGold = CLHSUIComponent<UISprite>.CreateUIComponent(m_SkillLotteryResultPanel, "ResultGold");
		m_SkillLotteryResultDraw = CLHSUIComponent<UISprite>.CreateUIComponent(m_SkillLotteryResultPanel, "ResultDraw");
		m_SkillLotteryResultRankLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillLotteryResultPanel, "RankLabel");
		m_SkillLotteryResultGoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillLotteryResultPanel, "ResultGoldLabel");
		m_SkillLotteryResultNumberLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillLotteryResultPanel, "Nb_Label");
		m_SkillLotteryResultNumGoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillLotteryResultPanel, "ResultGoldNumberLabel");
		m_SkillLotteryResultNumLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillLotteryResultPanel, "ResultDrawNumberLabel");
		m_SkillLotteryResultDetailLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SkillLotteryResultPanel, "ResultDetail");

		// particles
		m_aSkillLotterySkillEffects[0] = CLHSUtilFuncs.FindTransformRecursively(m_SkillLotteryResultPanel.transform, "Result_Effect_01").gameObject;
		m_aSkillLotterySkillEffects[1] = CLHSUtilFuncs.FindTransformRecursively(m_SkillLotteryResultPanel.transform, "Result_Effect_02").gameObject;
		m_aSkillLotterySkillEffects[2] = CLHSUtilFuncs.FindTransformRecursively(m_SkillLotteryResultPanel.transform, "Result_Effect_03").gameObject;
		m_aSkillLotterySkillEffects[3] = CLHSUtilFuncs.FindTransformRecursively(m_SkillLotteryResultPanel.transform, "Result_Effect_04").gameObject;
		m_aSkillLotterySkillEffects[4] = CLHSUtilFuncs.FindTransformRecursively(m_SkillLotteryResultPanel.transform, "Result_Effect_05").gameObject;
		m_aSkillLotterySkillEffects[5] = CLHSUtilFuncs.FindTransformRecursively(m_SkillLotteryResultPanel.transform, "Result_Effect_06").gameObject;

		CLHSOutStringManager strmanager = CLHSOutStringManager.s_Singleton;
		// The detail texts are fetched once here. Indices 0 to 4 hold results 1 to 5, and index 5
		// holds the "_x" entry.
		m_aSkillLotteryResultDetailStrings[0] = strmanager.GetOutString("skilllotteryresult_1");
		m_aSkillLotteryResultDetailStrings[1] = strmanager.GetOutString("skilllotteryresult_2");
		m_aSkillLotteryResultDetailStrings[2] = strmanager.GetOutString("skilllotteryresult_3");
		m_aSkillLotteryResultDetailStrings[3] = strmanager.GetOutString("skilllotteryresult_4");
		m_aSkillLotteryResultDetailStrings[4] = strmanager.GetOutString("skilllotteryresult_5");
		m_aSkillLotteryResultDetailStrings[5] = strmanager.GetOutString("skilllotteryresult_x");

		m_SkillLotteryResultPanel.SetActive(false);
	}
	/// <summary>
	/// Drops every cached reference, destroys the lottery panel, disposes the rank rows (skipping
	/// null slots), then destroys the result panel.
	/// </summary>
	void DisposeSkillLotteryUI()
	{
		int i;

		m_SkillLotteryEnter1Button = m_SkillLotteryEnter3Button = m_SkillLotteryEnter10Button = null;
		for(i = 0; i < m_aSkillLotteryButtonEffects.Length; ++i){
			m_aSkillLotteryButtonEffects[i] = null;
		}
		m_SkillLotteryMachine = null;
		m_SkillLotteryAnimation = null;
		for(i = 0; i < m_aSkillLotterySkillEffects.Length; ++i){
			m_aSkillLotterySkillEffects[i] = null;
		}
		m_SkillLotteryCloseButton = null;

		CLHSUtilFuncs.DestroyGameObject(ref m_SkillLotteryPanel);

		for(i = 0; i < m_aSkillLotteryRankUIs.Length; ++i){
			if(m_aSkillLotteryRankUIs[i] != null){
				m_aSkillLotteryRankUIs[i].Dispose();
			}
			m_aSkillLotteryRankUIs[i] = null;
		}

		m_SkillLotteryResultSkill = m_SkillLotteryResultSkillOutline = 
							m_SkillLotteryResultRankBG = m_SkillLotteryResultGold = m_SkillLotteryResultDraw = null;
		m_SkillLotteryResultRankLabel = m_SkillLotteryResultGoldLabel = m_SkillLotteryResultNumberLabel = 
							m_SkillLotteryResultNumGoldLabel = m_SkillLotteryResultNumLabel = null;
		m_SkillLotteryResultDetailLabel = null;
		m_SkillLotteryRankPanel = null;
		CLHSUtilFuncs.DestroyGameObject(ref m_SkillLotteryResultPanel);
	}

	/// <summary>
	/// While the lottery panel is not visible in the hierarchy, nothing happens, including the
	/// periodic status poll. Each status change waits for the current animation to stop, then
	/// starts the next clip. The sound object is a fresh local, so the sound is not tracked after
	/// the call.
	/// </summary>
	void UpdateSkillLotteryUI()
	{
		if(!m_SkillLotteryPanel.activeInHierarchy){
			return;
		}

		float gametime = CGNGame.s_Singleton.m_Value.m_GameTime;
		
		CLHSSoundObject soundobject = null;
		if(m_SkillLotteryStatus == ESkillLotteryStatus.START){
			if(!m_SkillLotteryAnimation.isPlaying){
				m_SkillLotteryStatus = ESkillLotteryStatus.ROLLING;
				m_SkillLotteryStatusStartTime = gametime;
				m_SkillLotteryAnimation.wrapMode = WrapMode.Once;
				string soundfilename = string.Empty;
				// The roll count picks the clip and sound. A count of 100 or more uses Rolling_3,
				// 50 to 99 uses Rolling_2, and anything lower uses Rolling. For example, 75 plays
				// Rolling_2 with shot02.
				if(m_SkillNumLotteryRoll >= 100){
					m_SkillLotteryAnimation.Play("Rolling_3");
					soundfilename = "sound/card/machine/card_machine_shot03";
				} else if(m_SkillNumLotteryRoll >= 50){
					m_SkillLotteryAnimation.Play("Rolling_2");
					soundfilename = "sound/card/machine/card_machine_shot02";
				} else {
					m_SkillLotteryAnimation.Play("Rolling");
					soundfilename = "sound/card/machine/card_machine_shot01";
				}
				CLHSSoundObject.PlaySound(ref soundobject, m_Owner.m_SoundManager, soundfilename,
						CGNSaveData.s_EffectVolume , false, false, 0, 0);
			}
		} else if(m_SkillLotteryStatus == ESkillLotteryStatus.ROLLING){
			if(!m_SkillLotteryAnimation.isPlaying){
				m_SkillLotteryStatus = ESkillLotteryStatus.RESULTING;
				m_SkillLotteryStatusStartTime = gametime;
				m_SkillLotteryAnimation.wrapMode = WrapMode.Once;
				m_SkillLotteryAnimation.Play("Ball_out");
				CLHSSoundObject.PlaySound(ref soundobject, m_Owner.m_SoundManager, "sound/card/machine/machine_ball_out",
						CGNSaveData.s_EffectVolume , false, false, 0, 0);
			}
		} else if(m_SkillLotteryStatus == ESkillLotteryStatus.RESULTING){
			// This is the last transition made here, and the RESULT status is never left in this
			// method. The result panel opens on result 0.
			if(!m_SkillLotteryAnimation.isPlaying){
				m_SkillLotteryStatus = ESkillLotteryStatus.RESULT;
				// 結果表示
				m_SkillLotteryResultPanel.SetActive(true);
				ShowSkillLotteryResult(0);
				// ランク表示を合わせる
				if(m_SkillLotteryRemainInfo != null){
					for(int i = 0; i < m_SkillLotteryRemainInfo.Length; ++i){
						m_aSkillLotteryRankUIs[i].SetRemain(m_SkillLotteryRemainInfo[i], m_aSkillLotteryRankUIs[i].m_Max);
					}
				}
			}
		}

		// Rank rows are updated every frame while the panel is visible, whatever the status.
		for(int i = 0; i < m_aSkillLotteryRankUIs.Length; ++i){
			m_aSkillLotteryRankUIs[i].Update();
		}

		// Polls at most once per 60 seconds of game time. For example, a last check at 100
		// triggers the next request at 160.
		float diff = CGNGame.s_Singleton.m_Value.m_GameTime - m_SkillLastLotteryCheckTime;
		if(diff >= 60.0f){
			GetSkillLotteryStatus();
		}
	}
	/// <summary>
	/// The timestamp is set as soon as the request starts, not when it answers, so a slow reply
	/// does not cause a new request on every frame.
	/// </summary>
	void GetSkillLotteryStatus()
	{
		CGNTeamManagerBase teammanager = (CGNTeamManagerBase)(CLHSNetworkPlayerManagerBase.s_Singleton.m_Value);
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine( CLHSFrameworkBase.FrameworkCoroutine(teammanager.GetSkillLotteryInfo()));
		m_SkillLastLotteryCheckTime = CGNGame.s_Singleton.m_Value.m_GameTime;
	}
	/// <summary>
	/// Hides the other popup UIs, shows and enables the lottery, and asks for fresh lottery info at
	/// once. That request also restarts the 60-second poll timer.
	/// </summary>
	public void ShowSkillLotteryUI()
	{
		HideUIsForPopup();
		
		m_SkillLotteryPanel.SetActive(true);
		SetEnableSkillLottery(true);
		
		GetSkillLotteryStatus();
	}
}
