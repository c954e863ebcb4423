/*
 * Drives the friends popup of the character UI: the friend list with paging, single and batch
 * invites, gifts, play-together requests, a like action and a notice about reversing friends.
 * ShowFriendUI is the entry point. The first time it runs it offers the batch invite panel;
 * otherwise it shows the reversing-friends panel or the friend list, and closing either of those
 * panels calls ShowFriendUI again. Gifts, invites and friend play each go through a confirm
 * dialog, then a request through m_Kakao (gift and play run a message-block check coroutine
 * first), then a success handler that starts a server coroutine, or a failure handler that
 * restores the button and shows an error dialog. Only one dialog is kept in m_CharUIMessageBox:
 * showing one destroys the previous one, and every result handler clears the field.
 */
using System.Collections.Generic;
using UnityEngine;
using TALDELOR;

public partial class CGNCharUI : System.IDisposable
{
    void ShowFriendUI()
    {
        // Nothing is shown unless the social account is linked and no other modal window is open.
        if (!CLHSKakaoBase.s_KakaotalkLinked)
            return;

        if (CLHSNGUIModalWindowBase.s_CurrentModalWindow != null)
            return;
        
        // The flag is set before the call, so the batch invite panel is offered once per instance
        // even when ShowMultiInviteUI returns false because there are no candidates.
        if (!m_MultiInviteUIShown)
        {
            // 바로 보이도록 수정해보자
            m_MultiInviteUIShown = true;
            ShowMultiInviteUI();
        }

        // 멀티 초대 화면 보여지는 중에는, 친구창 보여지지 않음
        // 리버싱 화면 보여지는 중이면, 보여지지 않음
        if (!m_MultiInvitePanel.activeInHierarchy && !CheckAndShowReversingFriends())
        {
            HideUIsForPopup();
			m_FriendPanel.SetActive(true);
            CGNRankingManager rankmgr = CGNRankingManager.s_Singleton.m_Value;
            if (rankmgr != null)
            {
                // A negative page means no page has been set up yet. The list opens on the page
                // that holds the player's own rank: with a rank index of 23 and 10 friends per
                // page, integer division gives page 2.
                if (m_FriendListUI.m_CurrentPage < 0)
                {
                    CGNRankingPlayer my = rankmgr.GetMyPlayerFromFriendList();
                    if (my != null)
                    {
                        SetupFriendsUI(my.m_RankingIndex / CFriendListUI.c_NumShowingFriends);
                    }
                }
            }
            else
            {
                // With no ranking manager there is nothing to page through, so both arrows are
                // disabled and their effect objects follow the button state.
                m_FriendPreviousButton.m_Component.isEnabled = false;
                m_FriendNextButton.m_Component.isEnabled = false;
                m_FriendPreviousEffect.SetActive(m_FriendPreviousButton.m_Component.isEnabled);
                m_FriendNextEffect.SetActive(m_FriendNextButton.m_Component.isEnabled);
            }
        }
    }

    /// <summary>
    /// Returns false without opening the panel when there is no ranking manager or no invitable
    /// friend. When it returns true, the panel is shown with fresh, unchecked slots and both invite
    /// counters reset to zero.
    /// </summary>
    public bool ShowMultiInviteUI()
    {
        CGNRankingManager rankmgr = CGNRankingManager.s_Singleton.m_Value;
        if (rankmgr == null)
            return false;
        List<CGNRankingPlayer> candidators = new List<CGNRankingPlayer>();
        for (int loop = 0; loop < rankmgr.m_FriendsRankingList.m_RankingPlayers.Count; loop++)
        {
            if (IsInvitable(rankmgr.m_FriendsRankingList.m_RankingPlayers[loop]))
            {
                candidators.Add(rankmgr.m_FriendsRankingList.m_RankingPlayers[loop]);
            }
        }

        // All slots are hidden first so that none left over from an earlier batch stays visible
        // when there are fewer candidates than slots.
        for (int loop = 0; loop < m_aMultiInviteUIs.Length; loop++)
        {
            m_aMultiInviteUIs[loop].m_GameObject.SetActive(false);
        }

        if (candidators.Count == 0)
            return false;
        
        // When every candidate fits, they fill the slots in ranking order. Otherwise each slot
        // takes a random candidate, which is then removed from the list, so no friend appears
        // twice.
        if (candidators.Count <= m_aMultiInviteUIs.Length)
        {
            for (int loop = 0; loop < candidators.Count; loop++)
            {
                m_aMultiInviteUIs[loop].SetFriend(candidators[loop]);
                m_aMultiInviteUIs[loop].m_GameObject.SetActive(true);
                m_aMultiInviteUIs[loop].m_CheckBox.value = false;
            }
        }
        else
        {
            for (int loop = 0; loop < m_aMultiInviteUIs.Length; loop++)
            {
                // Random.value can be exactly 1, and subtracting 0.01 keeps the index in range.
                // With 5 candidates the product is at most 4.99, which truncates to index 4.
                int idx = (int)(UnityEngine.Random.value * (candidators.Count - 0.01f));
                CGNRankingPlayer add = candidators[idx];
                candidators.RemoveAt(idx);

                m_aMultiInviteUIs[loop].SetFriend(add);
                m_aMultiInviteUIs[loop].m_GameObject.SetActive(true);
                m_aMultiInviteUIs[loop].m_CheckBox.value = false;
            }
        }
        m_NumInviteSuccess = m_NumInviteFail = 0;

        HideUIsForPopup();
        m_MultiInvitePanel.SetActive(true);
        return true;
    }
    
    /// <summary>
    /// Returns true when it took over the popup. It shows at most as many friends as there are
    /// slots and then empties the whole list, so any extra entries are dropped and ShowFriendUI
    /// shows the friend list the next time it runs.
    /// </summary>
    bool CheckAndShowReversingFriends()
    {
        if (m_ReversingFriends.Count == 0)
            return false;
        for (int loop = 0; loop < m_aReversingFriendUIs.Length; loop++)
        {
            m_aReversingFriendUIs[loop].m_GameObject.SetActive(false);
        }
        for (int loop = 0; loop < m_ReversingFriends.Count; loop++)
        {
            if (loop >= m_aReversingFriendUIs.Length)
                break;
            m_aReversingFriendUIs[loop].SetFriend(m_ReversingFriends[loop]);
            m_aReversingFriendUIs[loop].m_GameObject.SetActive(true);
        }

        HideUIsForPopup();
        m_ReversingFriendPanel.SetActive(true);
        m_ReversingFriends.Clear();
        return true;
    }

    /// <summary>
    /// Closes the friend panel. When m_GameSelectBilling is set, a player still short of s_GameGold
    /// goes to the gold exchange with the flag left set; otherwise the flag is cleared and the
    /// owner returns to the main title.
    /// </summary>
    public void FriendUIOutClicked()
	{
		m_FriendPanel.SetActive(false);
		PopupClosed();
        if (m_GameSelectBilling)
        {
            // 빌링 후 돈이 부족하면, 1만골드 교환창으로 점프
            if (CGNGame.s_Singleton.m_Value.m_SaveData.m_Gold < CGNGameSetting.s_GameGold)
            {
                ShowGoldExchangeUI();
            }
            else
            {
                m_GameSelectBilling = false;
                m_Owner.GoMainTitle(true);
            }
        }
    }

    /// <summary>
    /// Re-selecting the current index refreshes the state that depends on the selection, such as
    /// button availability, before every row is redrawn.
    /// </summary>
    void RefreshFriendUI()
    {
        m_FriendListUI.ChangeSelectedIndex(m_FriendListUI.m_SelectedIndex);
        m_FriendListUI.UpdateAllUIs();
    }

    // 카카오톡 메시지 블락 체크
    public void CheckMessageBlockFailed(CGNRankingPlayer player, OnCheckMessageBlock onresult)
    {
        if (onresult != null)
            onresult(player, -1);
    }
    public void CheckMessageBlockSuccess(CGNRankingPlayer player, OnCheckMessageBlock onresult, bool block)
    {
        if (onresult != null)
            onresult(player, block ? 1 : 0);
    }

    #region 선물 하기
    /// <summary>
    /// A gift target must use this app, must not be the player, and the Kakao wrapper must report
    /// the friend as giftable right now.
    /// </summary>
    bool IsGiftable(CGNRankingPlayer player)
    {
        if (player == null)
            return false;
        if (player.m_UsingThisApp == false)
            return false;
        if (player.m_Index == CLHSNetworkPlayerManagerBase.s_MyUserIndex)
            return false;

        if (m_Kakao == null)
            return false;

        if (m_Kakao.IsFriendGiftable(player.m_RawSocialID, (int)CGNKakao.ETarget.TARGET_KAKAOTALK) == false)
            return false;

        return true;
    }

    void SocialFailResult(TALDELOR.CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;
    }

    /// <summary>
    /// Only block == 0 sends the gift, so a failed check (-1) takes the blocked path too. The
    /// blocked path stamps the current time as this friend's gift request time, then reports the
    /// block through the gift failure dialog, which also re-enables the gift button.
    /// </summary>
    void CheckMessageBlockForGift(CGNRankingPlayer player, int block)
    {
        if (block == 0)
        {
            m_Kakao.RequestGift(player.m_RawSocialID, CLHSOutStringManager.s_Singleton.GetOutString("giftmsg"), "msgid=gift", new CLHSKakaoBase.RequestSuccessHandler(OnProcessGiftSuccess), new CLHSKakaoBase.RequestFailHandler(OnProcessGiftFailed));
        }
        else
        {
            // 차단으로 인해 선물 불가 -> 리젝트 처리 -> 다음 기회에 다시
            m_Kakao.SetGiftReqInfo(player.m_RawSocialID, CLHSTime.GetCurrentDateTime());
            OnProcessGiftFailed(player.m_RawSocialID, "TALDELOR", "kakaomsgerror_targetmsgblocked");
            RefreshFriendUI();
        }
    }
    /// <summary>
    /// The selected friend is fetched and checked again when the dialog is answered. The gift
    /// button stays disabled until OnProcessGiftFailed runs.
    /// </summary>
    void GiftMessageBoxResult(CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;
        if (result == CLHSUIDialog.EModalResult.MR_YES)
        {
            CGNRankingPlayer gift = m_FriendListUI.GetSelectedFriend();
            if (IsGiftable(gift) == false)
                return;

            m_GiftButton.m_Component.isEnabled = false;

            CGNTeamManagerBase mgr = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
            CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(mgr.CheckMessageBlock(gift, CheckMessageBlockForGift)));
        }
    }
    public void GiftClicked()
    {
        CGNRankingPlayer gift = m_FriendListUI.GetSelectedFriend();
        if (IsGiftable(gift) == false)
            return;

        DestroyCharUIMessageBox();

        // Confirmation dialogs build their text from a localized template with the nickname
        // substituted, so ConvertToOutString is false. Error dialogs instead pass a string key and
        // set it true.
        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = GetUICamera();
        param.m_Z = -100f;
        param.m_Width = 350;
        param.m_Height = 250;
        param.m_FontSize = 16;
        param.m_Color = UnityEngine.Color.green;
        param.m_Modal = true;
        param.m_YesButton = true;
        param.m_NoButton = true;
        param.m_ConvertToOutString = false;

        string outstr = CLHSOutStringManager.s_Singleton.GetOutString("query_gift");
        outstr = outstr.Replace("{}", gift.m_Nickname);
        m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage(outstr, param, GiftMessageBoxResult);
    }
    /// <summary>
    /// The raw social ID is mapped back to a ranking entry. If it is not in the friends list,
    /// nothing is sent to the game server.
    /// </summary>
    void OnProcessGiftSuccess(string id)
    {
        CGNRankingPlayer gift = CGNRankingManager.s_Singleton.m_Value.m_FriendsRankingList.GetPlayerWithRawSocialID(id);
        if (gift == null)
            return;

        RefreshFriendUI();
        CGNTeamManagerBase mgr = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
        CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(mgr.SendGift(gift)));
    }
    void OnProcessGiftFailed(string id, string status, string msg)
    {
        m_GiftButton.m_Component.isEnabled = true;
        // GetErrorMessage can return null, and a generic message key is used in that case.
        string err = CGNKakao.GetErrorMessage(status, msg);
        if (err == null)
            err = "kakaomsgerror_msgfailed";

        DestroyCharUIMessageBox();

        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = GetUICamera();
        param.m_Z = -100f;
        param.m_Width = 350;
        param.m_Height = 200;
        param.m_Color = UnityEngine.Color.red;
        param.m_Modal = true;
        param.m_ConfirmButton = true;
        param.m_ConvertToOutString = true;
        m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage(err, param, SocialFailResult);
    }

    // 카카오톡에서 받은 응답에 따라 날짜 설정
    public void GiftRejectedBecauseDate(long index, System.DateTime date)
    {
        if (m_Kakao == null)
            return;

        CGNRankingPlayer gift = CGNRankingManager.s_Singleton.m_Value.m_FriendsRankingList.GetPlayer(index);
        if (gift == null)
            return;

        m_Kakao.SetGiftReqInfo(gift.m_RawSocialID, date);
        RefreshFriendUI();
    }
    #endregion

    #region 초대하기
    /// <summary>
    /// Only entries whose m_Index is 0, who do not use this app and who have a raw social ID can be
    /// invited, and the Kakao wrapper must also allow it.
    /// </summary>
    bool IsInvitable(CGNRankingPlayer player)
    {
        if (player == null)
            return false;
        if (player.m_Index != 0)
            return false;
        if (player.m_UsingThisApp)
            return false;
        if (string.IsNullOrEmpty(player.m_RawSocialID))
            return false;

        if (m_Kakao == null)
            return false;

        if (m_Kakao.IsFriendInvitable(player.m_RawSocialID, (int)CGNKakao.ETarget.TARGET_KAKAOTALK) == false)
            return false;

        return true;
    }

    void InviteResult(CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;
        if (result == CLHSUIDialog.EModalResult.MR_YES)
        {
            CGNRankingPlayer gift = m_FriendListUI.GetSelectedFriend();
            if (IsInvitable(gift) == false)
                return;

            // The selected row's invite button stays disabled until OnProcessInviteFailed
            // re-enables the row that is selected at that time.
            CFriendListUI.CFriendOneUI invite_ui = m_FriendListUI.GetSelectedUI();
            if (invite_ui != null)
            {
                invite_ui.m_InviteButton.m_Component.isEnabled = false;
            }

            ProcessInvite(gift.m_RawSocialID, OnProcessInviteSuccess, OnProcessInviteFailed);
        }
    }

    /// <summary>
    /// The row is selected before anything else because InviteResult later reads the selected
    /// friend, not the clicked one.
    /// </summary>
    public void InviteClicked(object obj)
    {
        GameObject go = (obj as UIButton).gameObject;
        CFriendListUI.CFriendOneUI ui = m_FriendListUI.GetContainsOneUI(go);
        if (ui == null)
            return;

        m_FriendListUI.ChangeSelectedIndex(ui.m_IndexInList);

        if (IsInvitable(ui.m_Friend) == false)
            return;

        DestroyCharUIMessageBox();

        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = GetUICamera();
        param.m_Z = -100f;
        param.m_Width = 350;
        param.m_Height = 250;
        param.m_FontSize = 16;
        param.m_Color = UnityEngine.Color.green;
        param.m_Modal = true;
        param.m_YesButton = true;
        param.m_NoButton = true;
        param.m_ConvertToOutString = false;

        string outstr = CLHSOutStringManager.s_Singleton.GetOutString("query_invite");
        outstr = outstr.Replace("{}", ui.m_Friend.m_Nickname);
        m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage(outstr, param, InviteResult);
    }
    /// <summary>
    /// Shared by single and batch invites, which pass different callbacks. When m_Kakao is null the
    /// request is not made and neither callback runs.
    /// </summary>
    void ProcessInvite(string rawid, CLHSKakaoBase.RequestSuccessHandler onsuccess, CLHSKakaoBase.RequestFailHandler onfail)
    {
        if (m_Kakao == null)
            return;

        Dictionary<string, string> executeparam = new Dictionary<string, string>();								// 기본 : execparam
        executeparam["sender"] = m_Kakao.m_Nickname;												         // 발신자: sender

        m_Kakao.RequestInvite(rawid, "425", "msgid=invite", executeparam, onsuccess, onfail);
    }
    /// <summary>
    /// Also used for batch invites. A successful request only starts the game server call; the
    /// counters and the next batch step move forward only in InviteSuccess, InviteFailed and the
    /// two InviteRejected methods.
    /// </summary>
    void OnProcessInviteSuccess(string id)
    {
        RefreshFriendUI();

        CLHSSocialBase.CFriendInfo friend = m_Kakao.GetFriend(id);
        // Without cached friend info there is no m_OtherID to send, so the case is reported as an
        // invite failure.
        if (friend == null)
        {
            OnProcessInviteFailed(id, "TALDELOR", "kakaomsgerror_invitefailed");
            return;
        }

        CGNSaveData save = CGNGame.s_Singleton.m_Value.m_SaveData;
        CGNTeamManagerBase mgr = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
        CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(mgr.InviteFriend(id, friend.m_OtherID, save.m_NickName, save.m_NickFont)));
    }
    void OnProcessInviteFailed(string id, string status, string msg)
    {
        CFriendListUI.CFriendOneUI ui = m_FriendListUI.GetSelectedUI();
        if (ui != null)
        {
            ui.m_InviteButton.m_Component.isEnabled = true;
        }

        string err = CGNKakao.GetErrorMessage(status, msg);
        if (err == null)
            err = "kakaomsgerror_invitefailed";

        DestroyCharUIMessageBox();

        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = GetUICamera();
        param.m_Z = -100f;
        param.m_Width = 350;
        param.m_Height = 200;
        param.m_Color = UnityEngine.Color.red;
        param.m_Modal = true;
        param.m_ConfirmButton = true;
        param.m_ConvertToOutString = true;
        m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage(err, param, SocialFailResult);
    }

    // 멀티 초대 중에 하나가 끝났으면, 다시 체크
    void CheckMultiInviteAfterServer(string rawid)
    {
        // Server results can arrive after the batch panel has closed, or for single invites; in
        // both cases nothing more happens.
        if (!m_MultiInvitePanel.activeInHierarchy)
            return;
        
        if (!_InviteNextFriend(rawid))
            MultiInviteCloseClicked();
    }
    // 카카오톡 응답에 따라 날짜 설정
    public void InviteRejectedBecauseDate(string rawid, System.DateTime datetime)
    {
		if(m_Kakao == null)
			return;

        m_Kakao.SetInviteReqInfo(rawid, datetime);
        RefreshFriendUI();

        m_NumInviteFail++;
        CheckMultiInviteAfterServer(rawid);
    }
    // 이미 초대되어있는 사람
    public void InviteRejectedBecauseAlreadyExists(string rawid)
    {
		if(m_Kakao == null)
			return;

        // MinValue is stored as the request date for a friend who already exists.
        m_Kakao.SetInviteReqInfo(rawid, System.DateTime.MinValue);
        RefreshFriendUI();

        m_NumInviteFail++;
        CheckMultiInviteAfterServer(rawid);
    }
    public void InviteSuccess(string rawid)
    {
        if (m_Kakao == null)
            return;

        m_NumInviteSuccess++;
        CheckMultiInviteAfterServer(rawid);
    }
    public void InviteFailed(string rawid)
    {
        if (m_Kakao == null)
            return;

        m_NumInviteFail++;
        CheckMultiInviteAfterServer(rawid);
    }
    #endregion

    #region 같이 플레이 하기
    /// <summary>
    /// A failed check (-1) is treated like a block. The blocked branch re-enables the play button
    /// and shows the error dialog.
    /// </summary>
    void CheckMessageBlockForFriendPlay(CGNRankingPlayer player, int block)
    {
        if (block == 0)
        {
            // 단체 메시지
            if (m_Kakao != null)
            {
                CLHSSocialBase.CFriendInfo friend = m_Kakao.GetFriend(player.m_RawSocialID);
                if (friend != null)
                {
                    m_Kakao.RequestSendMessage(friend, CLHSOutStringManager.s_Singleton.GetOutString("friendplaymsg"), "msgid=friendplay", new CLHSKakaoBase.RequestSuccessHandler(OnProcessFriendPlayMessageSuccess), new CLHSKakaoBase.RequestFailHandler(OnProcessFriendPlayMessageFailed));
                }
            }
        }
        else
        {
            // 차단으로 인해 함께 플레이 불가
            m_FriendPlayButton.m_Component.isEnabled = true;
            OnProcessFriendPlayMessageFailed(player.m_RawSocialID, "TALDELOR", "kakaomsgerror_targetmsgblocked");
        }
    }
    /// <summary>
    /// Callers check for null first, because this dereferences player.
    /// </summary>
    public bool IsPlayableFriend(CGNRankingPlayer player)
    {
        return player.m_UsingThisApp && player.m_Index != CLHSNetworkPlayerManagerBase.s_MyUserIndex;
    }
    void FriendPlayGuideResult(CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;
        if (result != CLHSUIDialog.EModalResult.MR_YES)
            return;

        CGNRankingPlayer gift = m_FriendListUI.GetSelectedFriend();
        if (gift == null)
            return;
        if (IsPlayableFriend(gift) == false)
            return;

        // The play button is re-enabled by both the message success and failure handlers.
        m_FriendPlayButton.m_Component.isEnabled = false;

        CGNTeamManagerBase mgr = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
        CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(mgr.CheckMessageBlock(gift, CheckMessageBlockForFriendPlay)));
    }
    public void FriendPlayClicked()
    {
        CGNRankingPlayer gift = m_FriendListUI.GetSelectedFriend();
        if (gift == null)
            return;
        if (IsPlayableFriend(gift) == false)
            return;

        // Cleared so that FriendUIOutClicked, which the success handler calls, goes to the main
        // title and not to the gold exchange.
        m_GameSelectBilling = false;

        DestroyCharUIMessageBox();

        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = m_UICamera.GetComponent<UICamera>();
        param.m_Z = -100f;
        param.m_Width = 350;
        param.m_Height = 250;
        param.m_FontSize = 16;
        param.m_Color = UnityEngine.Color.green;
        param.m_Modal = true;
        param.m_YesButton = true;
        param.m_NoButton = true;
        param.m_ConvertToOutString = false;

        string outstr = CLHSOutStringManager.s_Singleton.GetOutString("friendplayguide");
        outstr = outstr.Replace("{}", gift.m_Nickname);
        m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage(outstr, param, FriendPlayGuideResult);
    }
    void OnProcessFriendPlayMessageSuccess(string id)
    {
        // Restore button
        m_FriendPlayButton.m_Component.isEnabled = true;

        CGNRankingPlayer gift = CGNRankingManager.s_Singleton.m_Value.m_FriendsRankingList.GetPlayerWithRawSocialID(id);
        if (gift == null)
            return;

        // The friend panel is closed first, and the battle framework is then set for a friend
        // match against this ranking entry before the owner goes to the main title.
        FriendUIOutClicked();
        m_Owner.m_GoBattle = true;
        CGNGame.s_Singleton.m_Value.m_BattleModeFramework.m_CreatingGameType = CGNStageBase.EGameType.GAME_FRIENDMATCH;
        CGNGame.s_Singleton.m_Value.m_BattleModeFramework.m_PlayingFriend = gift;
        m_Owner.GoMainTitle(true);
    }
    void OnProcessFriendPlayMessageFailed(string id, string status, string msg)
    {
        // Restore button
        m_FriendPlayButton.m_Component.isEnabled = true;

        string err = CGNKakao.GetErrorMessage(status, msg);
        if (err == null)
            err = "kakaomsgerror_msgfailed";

        DestroyCharUIMessageBox();

        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = GetUICamera();
        param.m_Z = -100f;
        param.m_Width = 350;
        param.m_Height = 200;
        param.m_Color = UnityEngine.Color.red;
        param.m_Modal = true;
        param.m_ConfirmButton = true;
        param.m_ConvertToOutString  = true;
        m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage(err, param, SocialFailResult);
    }
    #endregion

    #region 랭킹페이지
    public void FriendPreviousClicked()
    {
        // The requested page is passed on unchanged; SetupFriendsUI receives it whether or not it
        // is in range.
        SetupFriendsUI(m_FriendListUI.m_CurrentPage - 1);
    }
    public void FriendNextClicked()
    {
        SetupFriendsUI(m_FriendListUI.m_CurrentPage + 1);
    }
    #endregion

    #region 좋아요
    public void LikeClicked()
    {
    }
    public void LikeForPageConfirmed(string pageid)
    {
        CGNTeamManagerBase mgr = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
        CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(mgr.SendLike()));
    }
    void LikePageFailedMsgFunc(CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;
    }
    /// <summary>
    /// "like_page_failed" is a string key, which is why ConvertToOutString is true.
    /// </summary>
    public void LikeForPageFailed(string pageid)
    {
        DestroyCharUIMessageBox();

        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = m_UICamera.GetComponent<UICamera>();
        param.m_Z = -100f;
        param.m_Width = 350;
        param.m_Height = 200;
        param.m_Color = UnityEngine.Color.green;
        param.m_Modal = true;
        param.m_ConfirmButton = true;
        param.m_ConvertToOutString = true;
        m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("like_page_failed", param, LikePageFailedMsgFunc);
    }

    public void AlreadyLiked()
    {
        // 이미 받았던 뤼비. 안보여준다
        m_LikeButton.m_GameObject.SetActive(false);
    }
    public void ProcessLikeSent()
    {
        // 랭킹화면에서 상은 변경됨으로, 받은 다음엔 안보여준다
        m_LikeButton.m_GameObject.SetActive(false);
    }
    #endregion

    #region 멀티 초대
    /// <summary>
    /// Walks the visible, checked slots in order. With a null or empty id it invites the first one.
    /// With an id it skips slots up to and including the one that matches, then invites the next.
    /// For checked A, B and C: null invites A, "A" invites B, and "C" returns false. An id that
    /// matches no slot also returns false, and callers then close the panel.
    /// </summary>
    bool _InviteNextFriend(string id)
    {
        for (int loop=0;loop<m_aMultiInviteUIs.Length;loop++)
        {
            if (m_aMultiInviteUIs[loop].m_GameObject.activeInHierarchy)
            {
                // 초대 체크 안된 사람에게 때리지 않도록 수정
                if (m_aMultiInviteUIs[loop].m_CheckBox.value)
                {
                    string rawid = m_aMultiInviteUIs[loop].m_Friend.m_RawSocialID;
                    if (string.IsNullOrEmpty(id))
                    {
                        ProcessInvite(rawid, OnProcessMultiInviteSuccess, OnProcessMultiInviteFailed);
                        return true;
                    }
                    else if (id == rawid)
                    {
                        id = null;
                    }
                }
            }
        }
        return false;
    }

    void MultiInviteResult(CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;
        if (result == CLHSUIDialog.EModalResult.MR_YES)
        {
            // The batch button stays disabled for the rest of the batch; the chain starts at the
            // first checked slot.
            m_MultiInviteButton.m_Component.isEnabled = false;

            if (!_InviteNextFriend(null))
                MultiInviteCloseClicked();
        }
    }

    public void MultiInviteClicked()
    {
        if (m_Kakao == null)
            return;

        string name = null;
        int num = 0;
        // name takes the first checked nickname and num counts the other checked slots. With three
        // checked, the text names the first and uses 2 for {num}.
        for (int loop = 0; loop < m_aMultiInviteUIs.Length; loop++)
        {
            if (m_aMultiInviteUIs[loop].m_GameObject.activeInHierarchy)
            {
                // 초대 체크 안된 사람에게 때리지 않도록 수정
                if (m_aMultiInviteUIs[loop].m_CheckBox.value)
                {
                    if (name == null)
                        name = m_aMultiInviteUIs[loop].m_Friend.m_Nickname;
                    else
                        num++;
                }
            }
        }

        // 초대 체크 안된 사람에게 때리지 않도록 수정
        if (name == null)
            return;

        DestroyCharUIMessageBox();

        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = GetUICamera();
        param.m_Z = -100f;
        param.m_Width = 350;
        param.m_Height = 250;
        param.m_FontSize = 16;
        param.m_Color = UnityEngine.Color.green;
        param.m_Modal = true;
        param.m_YesButton = true;
        param.m_NoButton = true;
        param.m_ConvertToOutString = false;

        string outstr = CLHSOutStringManager.s_Singleton.GetOutString("query_multiinvite");
        outstr = outstr.Replace("{}", name).Replace("{num}", num.ToString());
        m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage(outstr, param, MultiInviteResult);
    }
    void OnProcessMultiInviteSuccess(string id)
    {
        OnProcessInviteSuccess(id);     // 여기로 보낸다고 해서 InviteSuccess(id) 를 호출하면 안됨
    }
    /// <summary>
    /// A failed request counts as a failure and the batch moves on from the failed friend. The
    /// success path waits for the server callbacks instead.
    /// </summary>
    void OnProcessMultiInviteFailed(string id, string status, string msg)
    {
        m_NumInviteFail++;

        if (!_InviteNextFriend(id))
            MultiInviteCloseClicked();
    }

    /// <summary>
    /// Hides the batch panel and reopens the friend popup only after the failure notice is
    /// dismissed.
    /// </summary>
    void MultiInviteCloseResult(CLHSUIDialog.EModalResult result)
    {
        m_CharUIMessageBox = null;
        m_MultiInvitePanel.SetActive(false);
        PopupClosed();
        ShowFriendUI();
    }
    /// <summary>
    /// The counters are not reset here; ShowMultiInviteUI resets them when it builds a new batch.
    /// </summary>
    public void MultiInviteCloseClicked()
    {
        if (m_NumInviteFail > 0)
        {
            DestroyCharUIMessageBox();

            CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
            param.Init();
            param.m_UICamera = m_UICamera.GetComponent<UICamera>();
            param.m_Z = -100f;
            param.m_Width = 350;
            param.m_Height = 200;
            param.m_FontSize = 16;
            param.m_Color = new UnityEngine.Color(1.0f, 0.5f, 0.5f, 1.0f);
            param.m_Modal = true;
            param.m_ConfirmButton = true;
            param.m_ConvertToOutString = false;

            string outstr = CLHSOutStringManager.s_Singleton.GetOutString("multiinvitefail");
            outstr = outstr.Replace("0", m_NumInviteFail.ToString());
            m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage(outstr, param, MultiInviteCloseResult);
        }
        else
        {
            m_MultiInvitePanel.SetActive(false);
            PopupClosed();
            ShowFriendUI();
        }
    }
    #endregion

    #region 친구 변경 알림
    /// <summary>
    /// The reversing list was emptied when this panel was shown, so ShowFriendUI now goes on to the
    /// friend list.
    /// </summary>
    public void ReversingFriendCloseClicked()
    {
        m_ReversingFriendPanel.SetActive(false);
        PopupClosed();
        ShowFriendUI();
    }
    #endregion
}
