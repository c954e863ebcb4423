/*
 * Drives the character screen's mail viewer and its settings, inquiry and serial-login popups.
 * Mail entries live in the shared static list CLHSMail.s_Mails. ShowMail renders one entry, lays
 * out up to two pictures beside the text, and records its position in m_CurrentMailIndex; the
 * navigation, confirm and removal handlers all use that index. Confirming a user mail removes it
 * locally. Confirming an admin mail starts a server check whose callback either offers a Kakao
 * post or sends the confirm straight away, and the confirm callbacks then drop the mail. Settings
 * toggles ask through modal message boxes tracked in m_CharUIMessageBox and flip back when the
 * answer is not Yes.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

using TALDELOR;


//////////////////////////////////////////////////////////////////////////
// 메일 관련 부분
public partial class CGNCharUI : System.IDisposable
{
	/// <summary>
	/// An out-of-range index returns before any label, button or m_CurrentMailIndex changes.
	/// m_CurrentMailIndex is assigned only at the very end, once the mail has been fully laid out.
	/// </summary>
	private void ShowMail(int index)
	{
		if (index < 0 || index >= CLHSMail.s_Mails.Count)
			return;

		CLHSMail mail = CLHSMail.s_Mails[index];

		// Sender index 0 marks an admin mail: it shows the localized "admin" name with the default
		// font (null). MailConfirmClicked uses the same test to send these mails to the server
		// check.
		if (mail.m_SenderUserIndex == 0)
		{
			m_MailNicknameLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("admin");
			CLHSNGUIFuncs.SetupLabelFont(m_MailNicknameLabel.m_Component, null);
		}
		else
		{
			m_MailNicknameLabel.m_Component.text = mail.m_SenderNickname;
			CLHSNGUIFuncs.SetupLabelFont(m_MailNicknameLabel.m_Component, mail.m_SenderNickFont);
		}

		int minOrHour;
		string timeStr;
		// MakeTimeSpanString gives a count and a string key. A count of 0 shows only the localized
		// key; otherwise the count comes first, so minOrHour 3 shows "3 " followed by the
		// localized timeStr.
		CLHSUtilFuncs.MakeTimeSpanString(out minOrHour, out timeStr, mail.m_Date);

		string text;
		if (minOrHour == 0)
			text = CLHSOutStringManager.s_Singleton.GetOutString(timeStr);
		else
			text = string.Format("{0} {1}", minOrHour, CLHSOutStringManager.s_Singleton.GetOutString(timeStr));

		m_MailDateLabel.m_Component.text = text;

		// A custom message is shown as it is; otherwise m_Message is treated as a key into the
		// out-string table.
		if (!string.IsNullOrEmpty(mail.m_CustomMessage))
		{
			m_MailLabel.m_Component.text = mail.m_CustomMessage;
		}
		else
		{
			string msg = CLHSOutStringManager.s_Singleton.GetOutString(mail.m_Message);

			// Only for admin mail with this key: the literal "1.0" in the localized text is
			// replaced with m_Parameters[0], so that parameter must exist.
			if (mail.m_SenderUserIndex == 0 && mail.m_Message == "globalmsg_versionevent")
				msg = msg.Replace("1.0", mail.m_Parameters[0]);

			m_MailLabel.m_Component.text = msg;
		}

		// Previous is enabled only after the first mail and Next only before the last; with a
		// single mail both are disabled.
		m_MailPreviousButton.m_Component.isEnabled = index > 0;
		m_MailNextButton.m_Component.isEnabled = index < (CLHSMail.s_Mails.Count - 1);

		m_MailImage1.m_Component.mainTexture = mail.m_Image1.m_Texture;
		m_MailImage2.m_Component.mainTexture = mail.m_Image2.m_Texture;

		UIWidget showWidget1, showWidget2;
		float wr1 = 1f, wr2 = 1f;
		UISprite sprite1 = null, sprite2 = null;

		// All four picture widgets are hidden first, so pictures from the previous mail never
		// linger; only the widgets chosen below are switched back on.
		m_MailImage1.m_GameObject.SetActive(false);
		m_MailImage2.m_GameObject.SetActive(false);
		m_MailSprite1.m_GameObject.SetActive(false);
		m_MailSprite2.m_GameObject.SetActive(false);

		// In each slot a texture wins over a sprite, and a sprite needs both an atlas name and a
		// sprite name; otherwise the slot stays empty. wr1 is width divided by height, falling
		// back to 1 when the height is zero. A 256x128 texture gives 2.
		if (mail.m_Image1.m_Texture != null)
		{
			showWidget1 = m_MailImage1.m_Component;
			wr1 = mail.m_Image1.m_Texture.height <= 0 ? 1.0f : (float)mail.m_Image1.m_Texture.width / (float)mail.m_Image1.m_Texture.height;
		}
		else if (!string.IsNullOrEmpty(mail.m_Sprite1AtlasName) && !string.IsNullOrEmpty(mail.m_Sprite1Name))
		{
			showWidget1 = m_MailSprite1.m_Component;
			wr1 = mail.m_Sprite1Ratio;
			sprite1 = m_MailSprite1.m_Component;
		}
		else
		{
			showWidget1 = null;
		}

		if (mail.m_Image2.m_Texture != null)
		{
			showWidget2 = m_MailImage2.m_Component;
			wr2 = mail.m_Image2.m_Texture.height <= 0 ? 1.0f : (float)mail.m_Image2.m_Texture.width / (float)mail.m_Image2.m_Texture.height;
		}
		else if (!string.IsNullOrEmpty(mail.m_Sprite2AtlasName) && !string.IsNullOrEmpty(mail.m_Sprite2Name))
		{
			showWidget2 = m_MailSprite2.m_Component;
			wr2 = mail.m_Sprite2Ratio;
			sprite2 = m_MailSprite2.m_Component;
		}
		else
		{
			showWidget2 = null;
		}

		float maxWidth = 0f;

		// Two pictures are stacked at y=50 and y=-50, each 80 high with width 80×ratio. The
		// narrower one moves right by half the width difference. For ratios 2 and 1 the widths are
		// 160 and 80, pos2.x becomes -135 and maxWidth is 160.
		if (showWidget1 != null && showWidget2 != null)
		{
			Vector3 pos1 = showWidget1.transform.localPosition;
			Vector3 pos2 = showWidget2.transform.localPosition;
			Vector2 wh1 = Vector2.zero;
			Vector2 wh2 = Vector2.zero;

			pos1.x = pos2.x = -175f;
			pos1.y = 50f;
			pos2.y = -50f;
			wh1.y = wh2.y = 80f;
			wh1.x = wh1.y * wr1;
			wh2.x = wh2.y * wr2;

			if (wh1.x < wh2.x)
			{
				maxWidth = wh2.x;
				pos1.x += (wh2.x - wh1.x) / 2f;
			}
			else if (wh1.x > wh2.x)
			{
				maxWidth = wh1.x;
				pos2.x += (wh1.x - wh2.x) / 2f;
			}
			else
			{
				maxWidth = wh1.x;
			}

			showWidget1.transform.localPosition = pos1;
			showWidget1.width = (int)wh1.x;
			showWidget1.height = (int)wh1.y;
			showWidget2.transform.localPosition = pos2;
			showWidget2.width = (int)wh2.x;
			showWidget2.height = (int)wh2.y;
		}
		else if (showWidget1 != null || showWidget2 != null)
		{
			UIWidget widget = showWidget1 != null ? showWidget1 : showWidget2;
			float ratio = showWidget1 != null ? wr1 : wr2;
			Vector3 pos = widget.transform.localPosition;
			Vector2 wh = Vector2.zero;

			pos.x = -175f;
			pos.y = 0f;
			wh.y = 180f;
			wh.x = ratio * wh.y;
			maxWidth = wh.x;

			widget.transform.localPosition = pos;
			widget.width = (int)wh.x;
			widget.height = (int)wh.y;
		}
		else
		{
			maxWidth = 0f;
		}

		// Atlas and sprite name are set only on slots that were backed by a sprite; texture slots
		// already got mainTexture above.
		if (sprite1 != null)
		{
			sprite1.atlas = mail.m_Sprite1Atlas;
			sprite1.spriteName = mail.m_Sprite1Name;
		}
		if (sprite2 != null)
		{
			sprite2.atlas = mail.m_Sprite2Atlas;
			sprite2.spriteName = mail.m_Sprite2Name;
		}
		if (showWidget1 != null)
			showWidget1.gameObject.SetActive(true);
		if (showWidget2 != null)
			showWidget2.gameObject.SetActive(true);

		// The text label sits to the right of the pictures with a 20 gap, inside a 350-wide band
		// that starts at -175. When maxWidth is 160, x = 5 and width = 170. With no pictures, x =
		// -155 and width = 330. Widget sizes are truncated by the (int) casts.
		Vector3 lpos = m_MailLabel.m_GameObject.transform.localPosition;

		lpos.x = -175f + maxWidth + 20f;

		m_MailLabel.m_GameObject.transform.localPosition = lpos;
		m_MailLabel.m_Component.width = 350 - (int)maxWidth - 20;

		m_CurrentMailIndex = index;
	}

	/// <summary>
	/// Reopening keeps the mail being viewed while the index is still valid; otherwise SetupMailUI
	/// runs.
	/// </summary>
	private void ShowMailUI()
	{
		HideUIsForPopup();
		m_MailPanel.SetActive(true);

		if (m_CurrentMailIndex < 0 || m_CurrentMailIndex >= CLHSMail.s_Mails.Count)
			SetupMailUI();
	}

	public void MailClicked()
	{
		ShowMailUI();
	}

	/// <summary>
	/// This guard matches the Previous button's enabled state, so stray clicks at the first mail do
	/// nothing.
	/// </summary>
	public void MailPreviousClicked(GameObject gobj)
	{
		if (m_CurrentMailIndex <= 0)
			return;

		ShowMail(m_CurrentMailIndex - 1);
	}

	/// <summary>
	/// This guard matches the Next button's enabled state at the last mail.
	/// </summary>
	public void MailNextClicked(GameObject gobj)
	{
		if (m_CurrentMailIndex >= CLHSMail.s_Mails.Count - 1)
			return;

		ShowMail(m_CurrentMailIndex + 1);
	}

	/// <summary>
	/// Handles the answer to the posting query from GlobalMailChecked and acts on
	/// m_CurrentPosingMail. The box reference is cleared first because the box is closing. Yes
	/// posts through Kakao, and the confirm with true is sent later from GlobalMailPostingSuccess.
	/// No sends the confirm with false right away. Any other result, or a null m_Kakao, sends
	/// nothing.
	/// </summary>
	private void GlobalMailPostingMsgFunc(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;

		if (m_Kakao == null)
			return;

		if (result == CLHSUIDialog.EModalResult.MR_YES)
		{
			CLHSOutStringManager osm = CLHSOutStringManager.s_Singleton;

			// The posted text is the localized prefix, a line break, then the mail text exactly as
			// ShowMail laid it out.
			string msg = string.Format("{0}:\r\n{1}", osm.GetOutString("postmsg_globalmail"), m_MailLabel.m_Component.text);
			string imgFileName = CGNKakao.s_GlobalMailPostingImageFilename;

			m_Kakao.RequestPost(msg, imgFileName, "msgid=globalmail",
			                    new KakaoResponseHandler.delegatePostStoryComplete(GlobalMailPostingSuccess),
			                    new KakaoResponseHandler.delegatePostStoryError(GlobalMailPostingFailed));
		}
		else if (result == CLHSUIDialog.EModalResult.MR_NO)
		{
			CGNTeamManagerBase teamManager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
				CLHSFrameworkBase.FrameworkCoroutine(teamManager.SendGlobalMailConfirm((int)m_CurrentPosingMail.m_MailID, false))
				);
		}
	}

	/// <summary>
	/// A successful Kakao post confirms the remembered mail with true. The server answer arrives
	/// later at GlobalMailConfirmed or GlobalMailConfirmFailed.
	/// </summary>
	public void GlobalMailPostingSuccess()
	{
		CGNTeamManagerBase teamManager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
			CLHSFrameworkBase.FrameworkCoroutine(teamManager.SendGlobalMailConfirm((int)m_CurrentPosingMail.m_MailID, true))
				);
	}

	/// <summary>
	/// A failed post sends no confirm, so the mail stays in the list.
	/// </summary>
	public void GlobalMailPostingFailed(string status, string err)
	{
	}

	/// <summary>
	/// Does the same as the Kakao success path, confirming m_CurrentPosingMail with true.
	/// </summary>
	public void FacebookGlobalMailPostingSuccess()
	{
		CGNTeamManagerBase teamManager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
			CLHSFrameworkBase.FrameworkCoroutine(teamManager.SendGlobalMailConfirm((int)m_CurrentPosingMail.m_MailID, true))
				);
	}

	public void FacebookGlobalMailPostingFailed()
	{
	}

	/// <summary>
	/// Ignored while any modal window is open. When the index is invalid, closing is queued on the
	/// owner's event queue rather than done inline. The purchase sound plays only when the clicked
	/// object is the message panel itself.
	/// </summary>
	public void MailConfirmClicked(object _gobj)
	{
		GameObject gobj = (GameObject)_gobj;

		if (CLHSNGUIModalWindowBase.s_CurrentModalWindow != null)
			return;

		if (m_CurrentMailIndex < 0 || m_CurrentMailIndex >= CLHSMail.s_Mails.Count)
		{
			m_Owner.m_Queue.Add(new CLHSEventFuncQueue.VoidFunction(MailCloseClicked));
			return;
		}

		CLHSMail mail = CLHSMail.s_Mails[m_CurrentMailIndex];

		if (gobj == m_MailMessagePanel.m_GameObject)
		{
			CLHSSoundObject currSoundObj = null;
			CLHSSoundObject.PlaySound(ref currSoundObj, m_Owner.m_SoundManager,
			                          "sound/game/button/maket_buy", CGNSaveData.s_EffectVolume);
		}

		CGNTeamManagerBase teamManager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

		// Admin mail is not removed here; CheckGlobalMail answers later through GlobalMailChecked.
		// User mail is removed at once.
		if (mail.m_SenderUserIndex == 0)
		{
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
				CLHSFrameworkBase.FrameworkCoroutine(teamManager.CheckGlobalMail((int)mail.m_MailID))
			);
		}
		else
		{
			RemoveMail(mail);
		}
	}

	/// <summary>
	/// Removes the entry from the shared list and closes the panel when nothing is left. Otherwise
	/// it clamps the index and shows a mail again. With 3 mails and index 2, removing that mail
	/// leaves a count of 2, so the index becomes 1. Removing index 0 shows the mail that moved into
	/// slot 0.
	/// </summary>
	public void RemoveMail(CLHSMail mail)
	{
		CLHSMail.s_Mails.Remove(mail);

		if (CLHSMail.s_Mails.Count == 0)
		{
			MailCloseClicked();
		}
		else
		{
			if (m_CurrentMailIndex >= CLHSMail.s_Mails.Count)
				m_CurrentMailIndex = CLHSMail.s_Mails.Count - 1;

			ShowMail(m_CurrentMailIndex);
		}
	}

	public void MailCloseClicked()
	{
		m_MailPanel.SetActive(false);
		PopupClosed();
	}

	/// <summary>
	/// Both list callbacks rebuild the mail view through SetupMailUI.
	/// </summary>
	public void GlobalMailListRetrieved()
	{
		SetupMailUI();
	}

	public void MailListRetrieved()
	{
		SetupMailUI();
	}

	/// <summary>
	/// Success and failure are handled the same way. The mail is removed if it is still listed, and
	/// the id goes to AddRewarded in either case.
	/// </summary>
	public void GlobalMailConfirmed(int mid)
	{
		CLHSMail globalMail = CLHSMail.GetMail(mid);

		if (globalMail != null)
		{
			RemoveMail(globalMail);
		}

		CLHSMail.AddRewarded(mid);
	}

	public void GlobalMailConfirmFailed(int mid)
	{
		CLHSMail globalMail = CLHSMail.GetMail(mid);

		if (globalMail != null)
		{
			RemoveMail(globalMail);
		}

		CLHSMail.AddRewarded(mid);
	}

	/// <summary>
	/// An id no longer in the list is ignored. The mail counts as postable when its message key has
	/// no "sorry". With a logged-in Kakao session the player is asked whether to post; otherwise
	/// the confirm with false is sent immediately.
	/// </summary>
	public void GlobalMailChecked(int mid)
	{
		CLHSMail globalMail = CLHSMail.GetMail(mid);

		if (globalMail == null)
			return;

		CGNTeamManagerBase teamManager = (CGNTeamManagerBase)(CLHSNetworkPlayerManagerBase.s_Singleton.m_Value);

		// IndexOf(string) is case-sensitive, so "Sorry" would still count as postable.
		bool postable = globalMail.m_Message.IndexOf("sorry") < 0;

		if (postable && m_Kakao != null && m_Kakao.m_Logined)
		{
			// Any open box is destroyed first, so m_CharUIMessageBox tracks only the new one.
			DestroyCharUIMessageBox();

			CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();

			param.Init();
			param.m_UICamera = m_UICamera.GetComponent<UICamera>();
			param.m_Z = -100;
			param.m_Width = 350;
			param.m_Height = 200;
			param.m_Color = Color.yellow;
			param.m_Modal = true;
			param.m_YesButton = true;
			param.m_NoButton = true;
			param.m_ConvertToOutString = true;

			// This must be set before the box opens; the answer handler and the post callbacks
			// read it later.
			m_CurrentPosingMail = globalMail;

			m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("query_globalmail_posting",
			                                                    param, new CLHSNGUIMessageBox.ResultFunc(GlobalMailPostingMsgFunc), null);
		}
		else
		{
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
				CLHSFrameworkBase.FrameworkCoroutine(teamManager.SendGlobalMailConfirm((int)globalMail.m_MailID, false))
			);
		}
	}

	/// <summary>
	/// Instantiates the serial-login panel under m_CharPanel and applies fonts, language atlas,
	/// localized strings and particle render order. The "CheckOnePanel" child is a template that is
	/// cloned into one sub-panel per array slot. Slot i gets number i+1, gold s_SerialEnterGolds[i]
	/// and position m_aSerialOnePositions[i], so both arrays must be at least as long. The template
	/// and the panel end up hidden.
	/// </summary>
	private void InitSerialLoginUI()
	{
		GameObject prefab;

		prefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/CheckLoginPanel");
		m_SerialLoginPanel = (GameObject)GameObject.Instantiate(prefab);

		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_SerialLoginPanel);

		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_SerialLoginPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_SerialLoginPanel);	
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_SerialLoginPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_SerialLoginPanel, 1000);

		GameObject prefabOne = CLHSUtilFuncs.FindTransformRecursively(m_SerialLoginPanel.transform, "CheckOnePanel").gameObject;

		for (int i = 0; i < m_aSerialLoginOnePanels.Length; i++)
		{
			m_aSerialLoginOnePanels[i] = new CSerialLoginOnePanel();
			m_aSerialLoginOnePanels[i].Init(this, m_SerialLoginPanel, prefabOne, i + 1,
			                                CGNGame.s_SerialEnterGolds[i],
			                                m_aSerialOnePositions[i].x, m_aSerialOnePositions[i].y);
		}

		prefabOne.SetActive(false);

		m_ShowSerialLoginUI = false;
		m_SerialLoginPanel.SetActive(false);
	}

	/// <summary>
	/// Each sub-panel is disposed and its slot nulled before the panel it was built from is
	/// destroyed.
	/// </summary>
	private void DisposeSerialLoginUI()
	{
		for (int i = 0; i < m_aSerialLoginOnePanels.Length; i++)
		{
			if (m_aSerialLoginOnePanels[i] != null)
			{
				m_aSerialLoginOnePanels[i].Dispose();
				m_aSerialLoginOnePanels[i] = null;
			}
		}

		CLHSUtilFuncs.DestroyGameObject(ref m_SerialLoginPanel);
	}

	/// <summary>
	/// The gold effect plays only when m_ShowSerialLoginUI was set, and the flag is cleared here,
	/// so it plays once per setting. Setup receives true for the first m_SerialEnterCount slots; a
	/// count of 3 marks slots 0 to 2.
	/// </summary>
	private void ShowSerialLoginUI()
	{
		if (m_ShowSerialLoginUI)
		{
			ShowGoldAddEffect(1.0f);
		}
		m_ShowSerialLoginUI = false;

		HideUIsForPopup();
		m_SerialLoginPanel.SetActive(true);

		for (int i = 0; i < m_aSerialLoginOnePanels.Length; i++)
		{
			m_aSerialLoginOnePanels[i].Setup(m_CurrentSaveData.m_SerialEnterCount > i);
		}
	}

	public void SerialLoginCloseClicked()
	{
		m_SerialLoginPanel.SetActive(false);
		PopupClosed();
	}

	/// <summary>
	/// Builds the settings and inquiry panels from resources and binds each wrapper by child object
	/// name. The block-message and profile toggles also keep their UIButton so they can be
	/// disabled. Both sliders start from the saved volumes. Both panels start hidden.
	/// </summary>
	private void InitSettingUI()
	{
		GameObject prefab;

		prefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/SettingPanel");
		m_SettingPanel = (GameObject)GameObject.Instantiate(prefab);

		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_SettingPanel);

		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_SettingPanel);

		m_LogoutButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_SettingPanel, "LogoutButton");
		m_UnregisterButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_SettingPanel, "UnregisterButton");
		m_SettingCloseButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_SettingPanel, "CloseButton");
		m_EffectVolumeSlider = CLHSUIComponent<UISlider>.CreateUIComponent(m_SettingPanel, "EffectVolumeSlider");
		m_MusicVolumeSlider = CLHSUIComponent<UISlider>.CreateUIComponent(m_SettingPanel, "MusicVolumeSlider");
		m_MySocialIDLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SettingPanel, "UserNumberLabel");
		m_VersionLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_SettingPanel, "versionLabel");
		m_BlockMessageCheck = CLHSUIComponent<UIToggle>.CreateUIComponent(m_SettingPanel, "BlockMessageCheck");
		m_BlockMessageButton = m_BlockMessageCheck.m_GameObject.GetComponent<UIButton>();
		m_AllowSocialProfileCheck = CLHSUIComponent<UIToggle>.CreateUIComponent(m_SettingPanel, "InfoAgreeCheck");
		m_AllowSocialProfileButton = m_AllowSocialProfileCheck.m_GameObject.GetComponent<UIButton>();

		m_EffectVolumeSlider.m_Component.value = CGNSaveData.s_EffectVolume;
		m_MusicVolumeSlider.m_Component.value = CGNSaveData.s_MusicVolume;

		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_SettingPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_SettingPanel);	
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_SettingPanel, 1000);

		m_SettingPanel.SetActive(false);

		prefab = CLHSUtilFuncs.LoadResource<GameObject>("GUI/AskinfoPanel");
		m_AskPanel = (GameObject)GameObject.Instantiate(prefab);

		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_AskPanel);

		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_AskPanel);

		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_AskPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CGNCommon.ChangeLangAtlas(m_AskPanel);	

		m_AskTitleInput = CLHSUIComponent<UIInput>.CreateUIComponent(m_AskPanel, "TitleInput");
		m_AskEmailInput = CLHSUIComponent<UIInput>.CreateUIComponent(m_AskPanel, "EmailInput");
		m_AskContentInput = CLHSUIComponent<UIInput>.CreateUIComponent(m_AskPanel, "ContentsInput");
		m_AskAgreeCheck = CLHSUIComponent<UIToggle>.CreateUIComponent(m_AskPanel, "AgreeCheck");
		m_AskSendButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_AskPanel, "SendButton");

		m_AskPanel.SetActive(false);
	}

	/// <summary>
	/// Drops every cached component reference, then destroys the two panels that own those
	/// components.
	/// </summary>
	private void DisposeSettingUI()
	{
		m_EffectVolumeSlider = m_MusicVolumeSlider = null;

		m_LogoutButton = m_UnregisterButton = m_SettingCloseButton = null;

		m_MySocialIDLabel = m_VersionLabel = null;

		m_BlockMessageCheck = m_AllowSocialProfileCheck = null;

		m_BlockMessageButton = m_AllowSocialProfileButton = null;

		CLHSUtilFuncs.DestroyGameObject(ref m_SettingPanel);

		m_AskTitleInput = m_AskEmailInput = m_AskContentInput = null;

		m_AskAgreeCheck = null;

		m_AskSendButton = null;

		CLHSUtilFuncs.DestroyGameObject(ref m_AskPanel);
	}

	/// <summary>
	/// Without Kakao, or with social features off, the block, unregister and profile buttons are
	/// disabled and the label shows the numeric user index instead of the social ID.
	/// </summary>
	private void ShowSettingUI()
	{
		HideUIsForPopup();
		m_SettingPanel.SetActive(true);

		if (m_Kakao == null || !CGNRankingManager.s_IsSocialEnabled)
		{
			m_BlockMessageButton.isEnabled = false;
			m_UnregisterButton.m_Component.isEnabled = false;
			m_AllowSocialProfileButton.isEnabled = false;
			m_MySocialIDLabel.m_Component.text = CLHSNetworkPlayerManagerBase.s_MyUserIndex.ToString();
		}
		else
		{
			m_MySocialIDLabel.m_Component.text = m_Kakao.m_RawSocialID;
		}

		m_VersionLabel.m_Component.text = CGNGame.c_Version;

		m_AllowSocialProfileCheck.m_Component.value = CGNSaveData.s_SocialProfileAllow;
	}

	/// <summary>
	/// Pushes the saved volumes to the character music object and to the main camera's AudioSource;
	/// each step is skipped when its target is missing.
	/// </summary>
	private void UpdateSetting()
	{
		if (m_CharViewMusic != null)
		{
			m_CharViewMusic.m_Volume = CGNSaveData.s_MusicVolume;
		}

		AudioSource source = m_Owner.m_MainCamera.GetComponent<AudioSource>();

		if (source != null)
		{
			source.volume = CGNSaveData.s_EffectVolume;
		}
	}

	/// <summary>
	/// Clears the title and content, pre-fills the saved email and unchecks the agreement, so
	/// CheckAskUIs leaves Send disabled until everything is filled in again.
	/// </summary>
	public void ShowAskUI()
	{
		HideUIsForPopup();
		m_AskPanel.SetActive(true);

		m_AskTitleInput.m_Component.value = string.Empty;
		m_AskEmailInput.m_Component.value = CGNSaveData.s_InquiryEmail;
		m_AskContentInput.m_Component.value = string.Empty;
		m_AskAgreeCheck.m_Component.value = false;
	}

	/// <summary>
	/// Send is enabled only when title, email and content each have non-whitespace text and the
	/// agreement is checked. An input of "   " trims to empty and counts as missing.
	/// </summary>
	private void CheckAskUIs()
	{
		bool enable = true;

		if (m_AskTitleInput.m_Component.value.Trim() == string.Empty)
			enable = false;
		if (m_AskEmailInput.m_Component.value.Trim() == string.Empty)
			enable = false;
		if (m_AskContentInput.m_Component.value.Trim() == string.Empty)
			enable = false;

		if (!m_AskAgreeCheck.m_Component.value)
			enable = false;

		m_AskSendButton.m_Component.isEnabled = enable;
	}

	public void SettingClicked()
	{
		ShowSettingUI();
	}

	/// <summary>
	/// Only the saved value changes here; UpdateSetting applies it to the audio objects.
	/// </summary>
	public void EffectVolumeChanged()
	{
		CGNSaveData.s_EffectVolume = m_EffectVolumeSlider.m_Component.value;
	}

	public void MusicVolumeChanged()
	{
		CGNSaveData.s_MusicVolume = m_MusicVolumeSlider.m_Component.value;
	}

	/// <summary>
	/// On Yes the setting buttons are locked and the toggle's current value (true) is sent;
	/// BlockMessageSuccess or BlockMessageFailed unlocks them. Any other answer flips the toggle
	/// back, undoing the click.
	/// </summary>
	private void BlockMsgFunc(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;

		if (result == CLHSUIDialog.EModalResult.MR_YES)
		{
			SetEnableSettingUI(false);

			CGNTeamManagerBase teamManager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
				CLHSFrameworkBase.FrameworkCoroutine(teamManager.BlockMessage(m_BlockMessageCheck.m_Component.value))
			);
		}
		else
		{
			m_BlockMessageCheck.m_Component.value = !m_BlockMessageCheck.m_Component.value;
		}
	}

	private void UnblockMsgFunc(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;
	}

	/// <summary>
	/// Runs after the toggle has already changed. Turning blocking on asks for confirmation first,
	/// while turning it off sends the request at once with false.
	/// </summary>
	public void BlockMsgClicked()
	{

		if (m_BlockMessageCheck.m_Component.value)
		{
			DestroyCharUIMessageBox();

			CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();

			param.Init();
			param.m_UICamera = m_UICamera.GetComponent<UICamera>();
			param.m_Z = -100;
			param.m_Width = 350;
			param.m_Height = 200;
			param.m_Color = Color.magenta;
			param.m_Modal = true;
			param.m_YesButton = true;
			param.m_NoButton = true;
			param.m_ConvertToOutString = true;

			m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("query_blockmsg",
			                                                    param, new CLHSNGUIMessageBox.ResultFunc(BlockMsgFunc), null);
		}
		else
		{
			SetEnableSettingUI(false);

			CGNTeamManagerBase teamManager = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;

			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
				CLHSFrameworkBase.FrameworkCoroutine(teamManager.BlockMessage(m_BlockMessageCheck.m_Component.value))
			);
		}
	}

	/// <summary>
	/// Unlocks the buttons and puts the toggle back to the opposite of the requested state.
	/// </summary>
	public void BlockMessageFailed(bool block)
	{
		SetEnableSettingUI(true);
		m_BlockMessageCheck.m_Component.value = !block;
	}

	/// <summary>
	/// The toggle is set to the accepted state, and unblocking also shows a confirm-only notice.
	/// Push registration follows the setting: blocking unregisters the device and unblocking
	/// requests a device token. Both steps are skipped when there is no ECPN manager.
	/// </summary>
	public void BlockMessageSuccess(bool block)
	{
		SetEnableSettingUI(true);
		m_BlockMessageCheck.m_Component.value = block;

		if (!block)
		{
			DestroyCharUIMessageBox();

			CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();

			param.Init();
			param.m_UICamera = m_UICamera.GetComponent<UICamera>();
			param.m_Z = -100;
			param.m_Width = 350;
			param.m_Height = 200;
			param.m_Color = Color.green;
			param.m_Modal = true;
			param.m_ConfirmButton = true;
			param.m_ConvertToOutString = true;

			m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("query_unblockmsg",
			                                                    param, new CLHSNGUIMessageBox.ResultFunc(UnblockMsgFunc), null);
		}

		ECPNManager ecpnManager = CGNCommon.GetECPNManager();
		if (ecpnManager != null)
		{
			if (block)
				ecpnManager.RequestUnregisterDevice();
			else
				ecpnManager.RequestDeviceToken();
		}
	}

	/// <summary>
	/// Yes saves the disallow setting; any other answer flips the toggle back to checked.
	/// </summary>
	private void DisallowProfileFunc(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;

		if (result == CLHSUIDialog.EModalResult.MR_YES)
		{
			CGNSaveData.s_SocialProfileAllow = false;
		}
		else
		{
			m_AllowSocialProfileCheck.m_Component.value = !m_AllowSocialProfileCheck.m_Component.value;
		}
	}

	private void AllowProfileFunc(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;
	}

	/// <summary>
	/// Withdrawing profile consent asks for confirmation first. Granting it is saved immediately
	/// and followed only by a confirm-only notice.
	/// </summary>
	public void InfoAgreeClicked()
	{
		if (!m_AllowSocialProfileCheck.m_Component.value)
		{
			DestroyCharUIMessageBox();

			CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();

			param.Init();
			param.m_UICamera = m_UICamera.GetComponent<UICamera>();
			param.m_Z = -100;
			param.m_Width = 350;
			param.m_Height = 200;
			param.m_Color = Color.magenta;
			param.m_Modal = true;
			param.m_YesButton = true;
			param.m_NoButton = true;
			param.m_ConvertToOutString = true;

			m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("query_blocksocialprofile",
			                                                    param, new CLHSNGUIMessageBox.ResultFunc(DisallowProfileFunc), null);
		}
		else
		{
			CGNSaveData.s_SocialProfileAllow = true;

			DestroyCharUIMessageBox();

			CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();

			param.Init();
			param.m_UICamera = m_UICamera.GetComponent<UICamera>();
			param.m_Z = -100;
			param.m_Width = 350;
			param.m_Height = 200;
			param.m_Color = Color.green;
			param.m_Modal = true;
			param.m_ConfirmButton = true;
			param.m_ConvertToOutString = true;

			m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("query_allowocialprofile",
			                                                    param, new CLHSNGUIMessageBox.ResultFunc(AllowProfileFunc), null);
		}
	}

	/// <summary>
	/// The settings popup is closed before the inquiry popup opens.
	/// </summary>
	public void SettingAskClicked()
	{
		SettingCloseClicked();
		ShowAskUI();
	}

	/// <summary>
	/// Locks or unlocks only the block, logout, unregister and close buttons; the sliders and the
	/// profile toggle are not affected.
	/// </summary>
	private void SetEnableSettingUI(bool data)
	{
		m_BlockMessageButton.isEnabled = data;
		m_LogoutButton.m_Component.isEnabled = data;
		m_UnregisterButton.m_Component.isEnabled = data;
		m_SettingCloseButton.m_Component.isEnabled = data;
	}

	/// <summary>
	/// On Yes with Kakao and social features, the buttons are locked and a Kakao logout is
	/// requested with OnLogoutSuccess and OnLogoutFailed as callbacks. Otherwise Yes returns
	/// straight to login. Any other answer only clears the box reference.
	/// </summary>
	private void LogoutMsgFunc(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;

		if (result == CLHSUIDialog.EModalResult.MR_YES)
		{
			if (m_Kakao != null && CGNRankingManager.s_IsSocialEnabled)
			{
				SetEnableSettingUI(false);
				m_Kakao.RequestLogout(
					new KakaoResponseHandler.delegateLogoutComplete(OnLogoutSuccess),
					new KakaoResponseHandler.delegateLogoutError(OnLogoutFailed));
			}
			else
			{
				m_Owner.ReturnToLogin();
			}
		}
	}
}
