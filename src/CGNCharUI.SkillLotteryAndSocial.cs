/*
 * Drives the character screen's skill lottery and its social login and friend panels. A lottery
 * run goes from SkillLotteryEnterClicked, which locks the controls and starts the server request,
 * to SkillLotteryProcessed, which folds the returned skills, potions, gold and misses into
 * m_aSkillLotteryResults. ShowSkillLotteryResult then shows one entry per click until the index
 * runs past the end, which unlocks the controls again. The social side builds the friend,
 * multi-invite and reversing-friend panels from prefabs in InitSocial and releases them in
 * DisposeSocial. Each frame UpdateSocial starts the Kakao client once, and after a login it moves
 * the player's UID to the social ID through SetSocialInfo and ChangeIDSuccess.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using TALDELOR;

public partial class CGNCharUI : IDisposable {
	/// <summary>
	/// Shows result number index, counted from 0 against m_NumSkillLotteryResults. The entry kind
	/// is chosen by its fields: all zero is a miss, gold only is a gold entry, a positive potion
	/// code is a potion entry, and anything else is a skill entry. An index outside the range ends
	/// the reveal: it re-enables the lottery and hides the result panel.
	/// </summary>
	public void ShowSkillLotteryResult(int index) {
		if (index < 0 || index >= m_NumSkillLotteryResults) {
			SetEnableSkillLottery(true);
			m_SkillLotteryResultPanel.SetActive(false);
			return;
		}
		
		// The counter is 1-based, so index 2 of 5 results reads "3 / 5".
		m_SkillLotteryResultNumberLabel.m_Component.text = string.Format("{0} / {1}", index + 1, m_NumSkillLotteryResults);
		CLHSSoundObject soundobj = null;
		CGNCharUI.StrSkillLotteryResult result = m_aSkillLotteryResults[index];
		// Clears every rank effect so that only the one picked below stays lit.
		for (int i = 0; i < m_aSkillLotterySkillEffects.Length; i++) {
			m_aSkillLotterySkillEffects[i].SetActive(false);
		}
		// Miss entries are built in SkillLotteryProcessed with m_Num holding the miss count.
		if (result.m_SkillCode == 0 && result.m_PotionItemCode == 0 && result.m_Gold == 0) {	// 꽝
			m_SkillLotteryResultSkill.m_GameObject.SetActive(false);
			m_SkillLotteryResultDraw.m_GameObject.SetActive(true);
			m_SkillLotteryResultSkillOutline.m_GameObject.SetActive(false);
			m_SkillLotteryResultRankBG.m_GameObject.SetActive(false);
			m_SkillLotteryResultGold.m_GameObject.SetActive(false);
			m_SkillLotteryResultRankLabel.m_GameObject.SetActive(false);
			m_SkillLotteryResultGoldLabel.m_GameObject.SetActive(false);
			m_SkillLotteryResultNumGoldLabel.m_GameObject.SetActive(false);
			m_SkillLotteryResultNumLabel.m_GameObject.SetActive(true);
			m_SkillLotteryResultNumLabel.m_Component.text = string.Format("x {0}", result.m_Num);
			m_SkillLotteryResultDetailLabel.m_Component.text = m_aSkillLotteryResultDetailStrings[5];
			
			CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/card/card_fanfare05", CGNSaveData.s_EffectVolume, false, false, 0, 0);
		} else {
			m_SkillLotteryResultSkill.m_GameObject.SetActive(true);
			m_SkillLotteryResultDraw.m_GameObject.SetActive(false);

			m_SkillLotteryResultSkillOutline.m_GameObject.SetActive(true);
			m_SkillLotteryResultRankBG.m_GameObject.SetActive(true);
			m_SkillLotteryResultRankLabel.m_GameObject.SetActive(true);
			// Gold entry, shown as rank 5. Its m_Num is 0, so the count is derived from the total
			// gold instead: a gold total three times c_SkillLotteryRank5Gold shows "x 3".
			if (result.m_SkillCode == 0 && result.m_PotionItemCode == 0) {
				m_SkillLotteryResultGold.m_GameObject.SetActive(true);
				m_SkillLotteryResultGoldLabel.m_GameObject.SetActive(true);
				m_SkillLotteryResultNumGoldLabel.m_GameObject.SetActive(true);
				m_SkillLotteryResultNumLabel.m_GameObject.SetActive(false);
				
				m_SkillLotteryResultSkill.m_Component.spriteName = "BG_inside_02";
				m_SkillLotteryResultSkillOutline.m_Component.spriteName = "CardOutline_06";
				m_SkillLotteryResultRankBG.m_Component.spriteName = "Sprite_cardrank";
				m_SkillLotteryResultRankLabel.m_Component.text = "5";
				m_SkillLotteryResultGoldLabel.m_Component.text = c_SkillLotteryRank5Gold.ToString();
				m_SkillLotteryResultNumGoldLabel.m_Component.text = string.Format("x {0}", result.m_Gold / c_SkillLotteryRank5Gold);
				
				m_aSkillLotterySkillEffects[4].SetActive(true);
				m_SkillLotteryResultDetailLabel.m_Component.text = m_aSkillLotteryResultDetailStrings[4];
				CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/card/card_fanfare05", CGNSaveData.s_EffectVolume, false, false, 0, 0);
			} else if (result.m_PotionItemCode > 0) {
				m_SkillLotteryResultGold.m_GameObject.SetActive(false);
				m_SkillLotteryResultGoldLabel.m_GameObject.SetActive(false);
				m_SkillLotteryResultNumGoldLabel.m_GameObject.SetActive(false);
				m_SkillLotteryResultNumLabel.m_GameObject.SetActive(true);
				m_SkillLotteryResultNumLabel.m_Component.text = string.Format("x {0}", result.m_Num);

				m_SkillLotteryResultSkillOutline.m_Component.spriteName = "CardOutline_04";
				m_SkillLotteryResultRankBG.m_Component.spriteName = "Sprite_cardrank";

				CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/card/card_fanfare04", CGNSaveData.s_EffectVolume, false, false, 0, 0);
				m_SkillLotteryResultRankLabel.m_Component.text = "4";
				string potionstr = string.Empty;
				switch (result.m_PotionItemCode) {
				case CGNShopItem.c_OneTimeItemBase:
					potionstr = "kick_booster";
					break;
				case CGNShopItem.c_OneTimeItemBase + 1:
					potionstr = "kick_accuracy";
					break;
				case CGNShopItem.c_OneTimeItemBase + 2:
					potionstr = "catch_booster";
					break;
				case CGNShopItem.c_OneTimeItemBase + 3:
					potionstr = "catch_bighand";
					break;
				}
				m_SkillLotteryResultSkill.m_Component.spriteName = potionstr;
				m_SkillLotteryResultSkill.m_Component.width = 70;
				m_SkillLotteryResultSkill.m_Component.height = 70;
				m_aSkillLotterySkillEffects[3].SetActive(true);		// 4, 3이 바뀜.
				m_SkillLotteryResultDetailLabel.m_Component.text = m_aSkillLotteryResultDetailStrings[3];
			} else {
				m_SkillLotteryResultGold.m_GameObject.SetActive(false);
				m_SkillLotteryResultGoldLabel.m_GameObject.SetActive(false);
				m_SkillLotteryResultNumGoldLabel.m_GameObject.SetActive(false);
				m_SkillLotteryResultNumLabel.m_GameObject.SetActive(true);
				m_SkillLotteryResultNumLabel.m_Component.text = string.Format("x {0}", result.m_Num);
				
				int rank = 4 - result.m_SkillCode;
				m_SkillLotteryResultSkill.m_Component.spriteName = string.Empty;
				m_SkillLotteryResultRankLabel.m_Component.text = rank.ToString();
				m_SkillLotteryResultDetailLabel.m_Component.text = m_aSkillLotteryResultDetailStrings[rank - 1];
				switch (rank) {
				case 3:
					m_SkillLotteryResultSkillOutline.m_Component.spriteName = "CardOutline_03";
					m_SkillLotteryResultRankBG.m_Component.spriteName = "Sprite_cardrank_02";
					m_SkillLotteryResultSkill.m_Component.spriteName = "icon_skillLV_02";
					CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/card/card_fanfare03", CGNSaveData.s_EffectVolume, false, false, 0, 0);
					m_SkillLotteryResultSkill.m_Component.width = 100;
					m_SkillLotteryResultSkill.m_Component.height = 100;
					break;
				case 2:
					m_SkillLotteryResultSkillOutline.m_Component.spriteName = "CardOutline_02";
					m_SkillLotteryResultRankBG.m_Component.spriteName = "Sprite_cardrank_02";
					m_SkillLotteryResultSkill.m_Component.spriteName = "icon_skillLV_03";
					CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/card/card_fanfare02", CGNSaveData.s_EffectVolume, false, false, 0, 0);
					m_SkillLotteryResultSkill.m_Component.width = 110;
					m_SkillLotteryResultSkill.m_Component.height = 110;
					break;
				case 1:
					m_SkillLotteryResultSkillOutline.m_Component.spriteName = "CardOutline_01";
					m_SkillLotteryResultRankBG.m_Component.spriteName = "Sprite_cardrank_01";
					m_SkillLotteryResultSkill.m_Component.spriteName = "icon_skillLV_01";
					CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/card/card_fanfare01", CGNSaveData.s_EffectVolume, false, false, 0, 0);
					m_SkillLotteryResultSkill.m_Component.width = 120;
					m_SkillLotteryResultSkill.m_Component.height = 120;
					break;
				}

				// Effect slot rank - 1 is lit only when the array has that many slots. Ranks 1 to
				// 3 need at least three.
				if (rank <= m_aSkillLotterySkillEffects.Length)
					m_aSkillLotterySkillEffects[rank - 1].SetActive(true);
				
				// Set only for skill entries. Gold, potion and miss entries leave the flag as it
				// is.
				m_RecentlySkillAquired = true;
			}
		}

	}
	
	public void SkillLotteryFailed() {
		SetEnableSkillLottery(true);
	}

	public void SkillLotteryNotPresent() {		
		SetEnableSkillLottery(true);
	}

	/// <summary>
	/// Enables or disables all four lottery buttons together with their glow effects. Only enabling
	/// changes state: it returns the machine to READY and loops its idle animation. Disabling
	/// leaves m_SkillLotteryStatus to the caller.
	/// </summary>
	private void SetEnableSkillLottery(bool data) {
		m_SkillLotteryCloseButton.m_Component.isEnabled = m_SkillLotteryEnter10Button.m_Component.isEnabled = m_SkillLotteryEnter3Button.m_Component.isEnabled = m_SkillLotteryEnter1Button.m_Component.isEnabled = data;
		for (int i = 0; i < m_aSkillLotteryButtonEffects.Length; i++) {
			m_aSkillLotteryButtonEffects[i].SetActive(data);
		}
		if (data) {
			m_SkillLotteryStatus = ESkillLotteryStatus.READY;
			m_SkillLotteryAnimation.wrapMode = WrapMode.Loop;
		}
	}

	/// <summary>
	/// Iterates over ratios, not over the rank UIs, so ratios must not have more entries than
	/// m_aSkillLotteryRankUIs.
	/// </summary>
	private void SetSkillLotteryRatios(int[] ratios) {
		for (int i = 0; i < ratios.Length; i++) {
			m_aSkillLotteryRankUIs[i].SetRatio(ratios[i]);
		}
	}

	/// <summary>
	/// Folds the draw outcome into m_aSkillLotteryResults, in this order: skills, potions, one gold
	/// entry, then one miss entry. Each write goes to index m_NumSkillLotteryResults, so the array
	/// needs a slot for every distinct entry. The controls stay locked until the reveal ends in
	/// ShowSkillLotteryResult.
	/// </summary>
	public void SkillLotteryProcessed(int total, int getgold, int[] getskills, int[] getpotions, int[] remains, int[] ratios) {
		SetEnableSkillLottery(false);
		
		m_SkillLotteryResultPanel.SetActive(false);
		m_NumSkillLotteryResults = 0;
		if (getskills != null) {
			// The inner loop swaps the largest remaining code into position i, so this sorts
			// getskills in place in descending order, which changes the caller's array. Skills are
			// therefore listed best rank first. For example, codes {1,3,3} become {3,3,1}, giving
			// entries (3, x2) and (1, x1).
			for (int i = 0; i < getskills.Length; i++) {
				for (int j = i + 1; j < getskills.Length; j++) {
					if (getskills[i] < getskills[j]) {
						int tmp = getskills[i];
						getskills[i] = getskills[j];
						getskills[j] = tmp;
					}
				}
				bool found = false;
				// A repeated skill code raises the count of the entry already made for it instead
				// of adding a new one.
				for (int j = 0; j < m_NumSkillLotteryResults; j++) {
					if (m_aSkillLotteryResults[j].m_SkillCode == getskills[i]) {
						found = true;
						m_aSkillLotteryResults[j].m_Num++;
						break;
					}
				}
				if (!found) {
					m_aSkillLotteryResults[m_NumSkillLotteryResults].m_SkillCode = getskills[i];
					m_aSkillLotteryResults[m_NumSkillLotteryResults].m_PotionItemCode = 0;
					m_aSkillLotteryResults[m_NumSkillLotteryResults].m_Gold = 0;
					m_aSkillLotteryResults[m_NumSkillLotteryResults].m_Num = 1;
					m_NumSkillLotteryResults++;
				}
			}
		}

		if (getpotions != null) {
			// Potion counts are indexed by item offset: slot i means item c_OneTimeItemBase + i.
			// Slots with zero or negative counts add no entry.
			for (int i = 0; i < getpotions.Length; i++) {
				int potioncount = getpotions[i];
				if (potioncount <= 0)
					continue;
				int itemcode = CGNShopItem.c_OneTimeItemBase + i;
				bool found = false;
				for (int j = 0; j < m_NumSkillLotteryResults; j++) {
					if (m_aSkillLotteryResults[j].m_PotionItemCode == itemcode) {
						found = true;
						m_aSkillLotteryResults[j].m_Num += potioncount;
						break;
					}
				}
				if (!found) {
					m_aSkillLotteryResults[m_NumSkillLotteryResults].m_SkillCode = 0;
					m_aSkillLotteryResults[m_NumSkillLotteryResults].m_PotionItemCode = itemcode;
					m_aSkillLotteryResults[m_NumSkillLotteryResults].m_Gold = 0;
					m_aSkillLotteryResults[m_NumSkillLotteryResults].m_Num = potioncount;
					m_NumSkillLotteryResults++;
				}
			}
		}

		// All gold goes into a single entry. Its m_Num stays 0 because ShowSkillLotteryResult
		// divides m_Gold to get the count.
		if (getgold > 0) {
			m_aSkillLotteryResults[m_NumSkillLotteryResults].m_SkillCode = 0;
			m_aSkillLotteryResults[m_NumSkillLotteryResults].m_PotionItemCode = 0;
			m_aSkillLotteryResults[m_NumSkillLotteryResults].m_Gold = getgold;
			m_aSkillLotteryResults[m_NumSkillLotteryResults].m_Num = 0;
			m_NumSkillLotteryResults++;
		}

		int totalpotions = 0;
		if (getpotions != null) {
			for (int i = 0; i < getpotions.Length; i++) {
				totalpotions += getpotions[i];
			}
		}
		// Misses are whatever the total does not account for. Each gold unit of
		// c_SkillLotteryRank5Gold counts as one draw. For example, a total of 10 with 3 skills, 2
		// potions and two gold units leaves 3 misses. The potion sum here includes every slot,
		// with no check for sign.
		int nummisses = total - (getskills != null ? getskills.Length : 0) - totalpotions - getgold / c_SkillLotteryRank5Gold;
		if (nummisses > 0) {
			m_aSkillLotteryResults[m_NumSkillLotteryResults].m_SkillCode = 0;
			m_aSkillLotteryResults[m_NumSkillLotteryResults].m_PotionItemCode = 0;
			m_aSkillLotteryResults[m_NumSkillLotteryResults].m_Gold = 0;
			m_aSkillLotteryResults[m_NumSkillLotteryResults].m_Num = nummisses;
			m_NumSkillLotteryResults++;
		}

		SetSkillLotteryRatios(ratios);

		// The start time is taken from game time so that elapsed time in the START state can be
		// measured against it. The Ready animation runs once rather than looping.
		m_SkillLotteryStatus = CGNCharUI.ESkillLotteryStatus.START;
		m_SkillLotteryStatusStartTime = CGNGame.s_Singleton.m_Value.m_GameTime;
		m_SkillLotteryAnimation.wrapMode = WrapMode.Once;
		m_SkillLotteryAnimation.Play("Ready");
		
		CLHSSoundObject soundobj = null;
		CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/card/machine/card_machine_lever", CGNSaveData.s_EffectVolume, false, false, 0, 0);

		// Resets the reveal cursor. SkillLotteryResultClicked pre-increments it, so each click
		// moves to the next entry. The remain counts are only stored here.
		m_CurrentSkillLotteryResultIndex = 0;
		m_SkillLotteryRemainInfo = remains;
	}

	/// <summary>
	/// Iterates over the rank UIs, so inits and remains must each have at least
	/// m_aSkillLotteryRankUIs.Length entries.
	/// </summary>
	public void SkillLotteryInfoReceived(int[] inits, int[] remains, int[] ratios) {
		for (int i = 0; i < m_aSkillLotteryRankUIs.Length; i++) {
			m_aSkillLotteryRankUIs[i].SetRemain(remains[i], inits[i]);
		}
		SetSkillLotteryRatios(ratios);
	}
	
	/// <summary>
	/// Locks the controls before the request is sent. The rolling time is 0.2 s per draw, so 10
	/// draws give 2.0 s. The request runs as a coroutine on the team manager's ProcessSkillLottery.
	/// </summary>
	public void SkillLotteryEnterClicked(int num) {
		SetEnableSkillLottery(false);
		m_SkillLotteryRollingTime = 0.2f * num;
		m_SkillNumLotteryRoll = num;
		
		CGNTeamManagerBase tmbase = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
		CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tmbase.ProcessSkillLottery(num)));
	}
	
	public void SkillLotteryCloseClicked() {
		m_SkillLotteryPanel.SetActive(false);
		m_SkillLotteryResultPanel.SetActive(false);
		PopupClosed();
	}

	/// <summary>
	/// Same as the normal close, followed by a check on the game singleton for whether the discount
	/// UI should be shown.
	/// </summary>
	public void SkillLotteryCloseClickedFromEvent() {
		SkillLotteryCloseClicked();
		s_Singleton.m_Value.CheckShowDiscountUI();
	}

	public void SkillLotteryResultClicked(GameObject gobj) {
		CLHSSoundObject soundobj = null;
		CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_SoundManager, "sound/game/button/maket_etc", CGNSaveData.s_EffectVolume, false, false, 0, 0);
		ShowSkillLotteryResult(++m_CurrentSkillLotteryResultIndex);
	}

	/// <summary>
	/// Hides the login selection panel and goes on through NoLoginClicked.
	/// </summary>
	void ActiveLoginButtons(bool data) {
		m_LoginSelectionPanel.m_GameObject.SetActive(false);
		NoLoginClicked();
	}

	/// <summary>
	/// Builds all social UI. Each panel is a prefab that is instantiated, attached under
	/// m_CharPanel, set up for the language atlas, fonts and strings, has its particle render
	/// queues raised by 1000, and is then hidden. The Kakao client is created only once and only
	/// outside the China edition. That edition goes straight to the no-login path.
	/// </summary>
	private void InitSocial() {
		m_KakaoButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_CharPanel, "FacebookButton");
		m_KakaoLoginButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_LoginPanel, "FacebookLogin");
		m_NoLoginButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_LoginPanel, "NoLogin");
		CGNCommon.ChangeLangAtlas(m_LoginPanel);
		
		// Kakao
		if (CGNCommon.s_Edition != CGNCommon.EEdition.ED_CHINA && m_Kakao == null) {		// 중국 빌드의 경우 카카오톡을 사용하지 않으므로 제외
			m_Kakao = new CGNKakao(this);
		} else if (m_Kakao == null) {
			ActiveLoginButtons(true);
		}
		
		m_ChangeIDRequested = false;
		
		// Friend UI
		GameObject friendobj = CLHSUtilFuncs.LoadResource<GameObject>("GUI/FriendPanel");
		m_FriendPanel = (GameObject)GameObject.Instantiate(friendobj);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_FriendPanel);
		CLHSNGUIFuncs.SetUICameraToAllAnchors(m_FriendPanel, m_UICamera.GetComponent<UICamera>());
		CGNCommon.ChangeLangAtlas(m_FriendPanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_FriendPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_FriendPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_FriendPanel, 1000);
		
		// The scroll bar, the corner transforms and m_FriendListMasterObject must exist before
		// InitFriendsUI, because the list parameters read them.
		m_FriendScrollBar = CLHSUIComponent<UIScrollBar>.CreateUIComponent(m_FriendPanel, "FriendScroll");
		
		m_FriendsTopLeft = CLHSUtilFuncs.FindTransformRecursively(m_FriendPanel.transform, "FriendPanelTopLeft");
		
		m_FriendsBottomRight = CLHSUtilFuncs.FindTransformRecursively(m_FriendPanel.transform, "FriendPanelBottomRight");
		
		m_FriendListMasterObject = new GameObject("FriendListViews");
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_FriendPanel, m_FriendListMasterObject);
		
		m_FriendEventObject = CLHSUtilFuncs.FindTransformRecursively(m_FriendPanel.transform, "FriendEvent").gameObject;
		
		InitFriendsUI();
		
		m_GiftButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_FriendPanel, "GiftButton");
		
		m_FriendPlayButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_FriendPanel, "MatchButton");
		
		m_FriendPreviousButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_FriendPanel, "PreviousButton");
		m_FriendPreviousEffect = GetAttachedEffectObject(m_FriendPreviousButton.m_GameObject);
		
		m_FriendNextButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_FriendPanel, "NextButton");
		m_FriendNextEffect = GetAttachedEffectObject(m_FriendNextButton.m_GameObject);

		m_LikeButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_FriendPanel, "LikeButton");
		// The like button's visibility is fixed from the Kakao login state at this point.
		// UpdateSocial does not change it later.
		m_LikeButton.m_GameObject.SetActive(m_Kakao != null && m_Kakao.m_Logined);

		m_GiftEffect= CLHSUtilFuncs.FindTransformRecursively(m_FriendPanel.transform, "Effect_giftfreegold").gameObject;
		
		m_FriendListUI.ChangeSelectedIndex(-1);
		
		m_NumFriendInviteLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_FriendPanel, "InviteCountValue");
		m_NumFriendInviteAccteptLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_FriendPanel, "ConnectCountValue");
		m_FriendPanel.SetActive(false);
		
		// Multi Invite
		GameObject multiinviteobj = CLHSUtilFuncs.LoadResource<GameObject>("GUI/FriendMultiInvitePanel");
		m_MultiInvitePanel = (GameObject)GameObject.Instantiate(multiinviteobj);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_MultiInvitePanel);
		CGNCommon.ChangeLangAtlas(m_MultiInvitePanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_MultiInvitePanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_MultiInvitePanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_MultiInvitePanel, 1000);

		m_MultiInviteButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_MultiInvitePanel, "InviteButton");

		// The single "FriendCheckOne" toggle is a template. Each multi-invite row is built from
		// it, and the template itself is then hidden. The reversing-friend rows below use their
		// "FriendOne" object the same way.
		CLHSUIComponent<UIToggle> togobj = CLHSUIComponent<UIToggle>.CreateUIComponent(m_MultiInvitePanel, "FriendCheckOne");
		for (int i = 0; i < m_aMultiInviteUIs.Length; i++) {
			m_aMultiInviteUIs[i] = new CGNCharUI.CMultiInviteFriendOneUI(this, i, togobj.m_GameObject);
		}
		togobj.m_GameObject.SetActive(false);
		m_MultiInvitePanel.SetActive(false);
		
		// Reversing Friend
		GameObject reversingfriendobj = CLHSUtilFuncs.LoadResource<GameObject>("GUI/ReversingFriendPanel");
		m_ReversingFriendPanel = (GameObject)GameObject.Instantiate(reversingfriendobj);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_ReversingFriendPanel);
		CGNCommon.ChangeLangAtlas(m_ReversingFriendPanel);
		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_ReversingFriendPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_ReversingFriendPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_ReversingFriendPanel, 1000);
		
		GameObject reversingfriendoneobj = CLHSUtilFuncs.FindTransformRecursively(m_ReversingFriendPanel.transform, "FriendOne").gameObject;
		for (int i = 0; i < m_aReversingFriendUIs.Length; i++) {
			m_aReversingFriendUIs[i] = new CGNCharUI.CReversingFriendOneUI(this, i, reversingfriendoneobj);
		}
		reversingfriendoneobj.SetActive(false);
		m_ReversingFriendPanel.SetActive(false);
	}
	
	/// <summary>
	/// Creates a fresh vertical friend list view with one 446x40 row per line, scrolled by
	/// m_FriendScrollBar and clipped to the area between the two corner transforms.
	/// </summary>
	void InitFriendsUI() {
		CLHSNGUIListView.CParam param = new CLHSNGUIListView.CParam();
		param.m_ParentObject = m_FriendListMasterObject;
		param.m_Horizental = false;
		param.m_ContentsPerLine = 1;
		param.m_SpringControl = true;
		param.m_Position = new Vector3(-80000, -40000, 0);
		param.m_GridOffset = new Vector3(-2, 100, 0);
		param.m_ViewTopLeft = m_FriendsTopLeft;
		param.m_ViewBottomRight = m_FriendsBottomRight;
		param.m_CameraDepth = -10;
		param.m_ContentSize = new Vector2(446, 40);
		param.m_Momentum = 50;
		param.m_VerticalScrollBar = m_FriendScrollBar.m_Component;
		param.m_BGTextureName = "Common/black";
		m_FriendListUI = new CGNCharUI.CFriendListUI(this, "Friends", "GUI/FriendOnePanel", m_UICamera.GetComponent<UICamera>(), param);
	}
	
	/// <summary>
	/// Disposes the current list and builds a new one before calling Setup, so each page shown
	/// starts from a new list view.
	/// </summary>
	void SetupFriendsUI(int page) {
		if (m_FriendListUI != null) {
			m_FriendListUI.Dispose();
		}
		InitFriendsUI();
		m_FriendListUI.Setup(page);
	}

	/// <summary>
	/// Drops the references InitSocial set and disposes the friend list and every invite and
	/// reversing-friend row. The list's master object is destroyed before the friend panel it is
	/// attached to. m_Kakao is not released here.
	/// </summary>
	private void DisposeSocial() {
		m_NoLoginButton = m_KakaoLoginButton = null;
		m_KakaoButton = null;
		
		m_FriendScrollBar = null;
		
		m_FriendsTopLeft = m_FriendsBottomRight = null;
		m_FriendEventObject = null;
		
		if (m_FriendListUI != null)
			m_FriendListUI.Dispose();
		m_FriendListUI = null;
		
		m_GiftButton = m_FriendPlayButton = m_LikeButton = m_FriendPreviousButton = m_FriendNextButton = null;
		m_GiftEffect = null;
		
		m_FriendPreviousEffect = m_FriendNextEffect = null;
		
		m_NumFriendInviteLabel = m_NumFriendInviteAccteptLabel = null;
		
		CLHSUtilFuncs.DestroyGameObject(ref m_FriendListMasterObject);
		CLHSUtilFuncs.DestroyGameObject(ref m_FriendPanel);
		
		m_MultiInviteButton = null;
		for (int i = 0; i < m_aMultiInviteUIs.Length; i++) {
			if (m_aMultiInviteUIs[i] != null)
				m_aMultiInviteUIs[i].Dispose();
			m_aMultiInviteUIs[i] = null;
		}
		CLHSUtilFuncs.DestroyGameObject(ref m_MultiInvitePanel);
		
		for (int i = 0; i < m_aReversingFriendUIs.Length; i++) {
			if (m_aReversingFriendUIs[i] != null)
				m_aReversingFriendUIs[i].Dispose();
			m_aReversingFriendUIs[i] = null;
		}
		CLHSUtilFuncs.DestroyGameObject(ref m_ReversingFriendPanel);
	}

	private bool IsSocialEnabled() {
		return m_Kakao != null && m_Kakao.IsSessionValid();
	}

	public void SetNumFriendInviteAndConnect(int numinvite, int numconnect) {
		m_NumFriendInviteLabel.m_Component.text = numinvite.ToString();
		m_NumFriendInviteAccteptLabel.m_Component.text = numconnect.ToString();
	}
	
	/// <summary>
	/// Captures the current UID before building the new platform-qualified one. Nickname and
	/// portrait URL are stored for ChangeIDSuccess. Setting m_ChangeIDRequested stops UpdateSocial
	/// from calling this again on later frames. The ID change is applied at once when the social
	/// layer allows it; otherwise it goes to the server through the team manager's ChangeID
	/// coroutine.
	/// </summary>
	void SetSocialInfo(CLHSCommonDatum.EPlatform platform, string id, string nickname, string picurl) {

		string oldid = CLHSCommonDatum.s_UID;
		string newid = CLHSCommonDatum.GetUIDWithPlatform(platform, id);
		m_SocialNickname = nickname;
		m_SocialPortraitURL = picurl;

		m_ChangeIDRequested = true;
		
		if (CLHSSocialBase.s_ImmediateChangeID) {
			ChangeIDSuccess(oldid, newid);
		} else {
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "Login completed. Chainging ID {0} -> {1}", oldid, newid); 
			CGNTeamManagerBase tmbase = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tmbase.ChangeID(oldid, newid)));
		}
	}

	/// <summary>
	/// Per-frame social update. Kakao Init is requested while m_InitCalled is false and the main
	/// camera animation has finished. The social ID is applied only when all of these hold: the
	/// login panel is showing, social ranking is enabled, no change is pending, and both the raw ID
	/// and the friend list are available.
	/// </summary>
	void UpdateSocial() {
		if (m_Kakao != null) {
			if (!m_Kakao.m_InitCalled && !m_Owner.m_MainCamera.animation.isPlaying) {
				m_LoginMessageLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString("kakaoiniting");
				m_Kakao.Init();
			}
			m_Kakao.Update();
			if (m_LoginPanel.activeInHierarchy && CGNRankingManager.s_IsSocialEnabled && !m_ChangeIDRequested && !string.IsNullOrEmpty(m_Kakao.m_RawSocialID) && m_Kakao.m_Friends != null) {
				SetSocialInfo(CLHSCommonDatum.EPlatform.PF_KAKAO, m_Kakao.m_RawSocialID, m_Kakao.m_Nickname, m_Kakao.m_PicURL);
			}
			
			// The invite button is enabled only while at least one visible row is checked.
			if (m_MultiInvitePanel.activeInHierarchy) {
				bool pressed = false;
				for (int i = 0; i < m_aMultiInviteUIs.Length; i++) {
					if (m_aMultiInviteUIs[i].m_GameObject.activeInHierarchy && m_aMultiInviteUIs[i].m_CheckBox.value) {
						pressed = true;
						break;
					}
				}
				m_MultiInviteButton.m_Component.isEnabled = pressed;
			}
		}
		
		CGNWebView webview = CGNGame.s_Singleton.m_Value.m_NoticeWebView;
		m_WebLoadingLabel.m_GameObject.SetActive(webview != null && webview.m_IsLoading);
		
		// The login message is shown only when none of the policy, login, no-login, touch or web
		// panels is up.
		m_LoginMessageLabel.m_GameObject.SetActive(!m_PolicyPanel.m_GameObject.activeSelf && !m_KakaoLoginButton.m_GameObject.activeSelf && !m_NoLoginButton.m_GameObject.activeSelf && !m_LoginTouchPanel.m_GameObject.activeSelf && !m_WebPanel.m_GameObject.activeSelf);
	}
	
	public void CheckKakaoExecuteURL() {
		if (m_Kakao != null)
			m_Kakao.RequestGetExecURL();
	}
	
	public void KakaoClicked() {
		ShowFriendUI();
	}
	
	/// <summary>
	/// Clears the pending flag so that the next successful login can trigger SetSocialInfo again.
	/// </summary>
	public void KakaoLoginClicked() {
		m_ChangeIDRequested = false;
		if (m_Kakao != null)
			m_Kakao.Login();
	}
	
	/// <summary>
	/// Applies the new UID everywhere it is held: the common datum, the game's save data and
	/// m_CurrentSaveData. The portrait code is reset to 0, and the portrait URL from SetSocialInfo
	/// is stored. After that the web notice is shown.
	/// </summary>
	public void ChangeIDSuccess(string oldid, string newid) {
		CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "Chainging ID {0} -> {1} success.", oldid, newid); 
		CLHSCommonDatum.SetUID(newid);
		CGNGame.s_Singleton.m_Value.m_SaveData.m_PortraitCode = 0;		// 기본 포트레이트 코드는 0
		CGNGame.s_Singleton.m_Value.m_SaveData.m_PortraitURL = m_SocialPortraitURL;
		m_CurrentSaveData.m_UserID = CGNGame.s_Singleton.m_Value.m_SaveData.m_UserID = newid;
		ShowWebNotice();
	}
	
	/// <summary>
	/// On failure the UID stays the old one, and the screen goes back to the login path.
	/// </summary>
	public void ChangeIDFailed(string oldid, string newid) {
		CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "Chainging ID {0} -> {1} failed.", oldid, newid); 
		ActiveLoginButtons(true);
	}
	
	/// <summary>
	/// The ranking flag set here is one of the conditions UpdateSocial checks before applying the
	/// social ID. A failed login clears it.
	/// </summary>
	void KakaoLogined() {
		ActiveLoginButtons(false);
		CGNRankingManager.s_IsSocialEnabled = true;
	}
	
	void KakaoLoginFailed() {
		ActiveLoginButtons(true);
		CGNRankingManager.s_IsSocialEnabled = false;
	}
	
	/// <summary>
	/// The ranking manager builds its player entries from the friend list it is given.
	/// </summary>
	private void BuildFriendList(List<CLHSSocialBase.CFriendInfo> friends) {
		CGNRankingManager.s_Singleton.m_Value.BuildRankingPlayers(friends);
	}
	
	/// <summary>
	/// Does nothing until the friend list view has been built.
	/// </summary>
	public void CheckAllFriendsRankingChange() {
		if (m_FriendListUI != null)
			m_FriendListUI.CheckAllRankingChange();
	}
}
