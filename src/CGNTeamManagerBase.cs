/*
 * Connects the local team to the game server and turns its responses into match and account state,
 * as a base whose subclasses supply the store and account coroutines. ConnectToServer stores the
 * EMode in m_CurrentMode, shows a waiting UI or a cancelable connecting box, and starts the
 * connection. SelectRoom and OnPhotonRandomJoinFailed then join or create a room according to that
 * mode, and OnJoinedRoom sends READY. ProcessCustomResponse applies responses without a room name
 * to save data and routes those naming the current room to CGNStageClient. On failure, m_LastError
 * and the remembered last server and room decide which message is shown and whether confirming it
 * reconnects.
 */
using System.Collections.Generic;
using System.Collections;
using TALDELOR;
using ExitGames.Client.Photon;
using System;
using UnityEngine;

public abstract class CGNTeamManagerBase : CLHSNetworkPlayerManagerBase
{
    /// <summary>
    /// Purpose of the current connection, stored in m_CurrentMode by ConnectToServer. Within this
    /// class only MODE_GAME is treated as a match, with the stage waiting UI and random or friend
    /// rooms. Every other value shows the connecting box and makes SelectRoom create a private
    /// one-player room.
    /// </summary>
    public enum EMode
    {
        MODE_GAME,
        MODE_CHARVIEW,
        MODE_BUYITEM,
        MODE_SENDMYEQUIPS,
        MODE_APPLYUPGRADE,
        MODE_INITSETTING,
        MODE_RESETUPGRADE,
        MODE_CHANGEBACKNUMBER,
        MODE_RESETSEX,
        MODE_UPDATEMYPROFILE,
        MODE_AWARDACHIEVEMENT,
        MODE_PURCHASE,
        MODE_PROCESS_COUPON,
        MODE_INVITE,
        MODE_GIFT,
        MODE_LIKE,
        MODE_MSGLIST,
        MODE_CONFIRMGLOBALMAIL,
        MODE_PROCESSLOTTERY,
        MODE_POWERUPCARD,
        MODE_CHANGECARD,
        MODE_SELLCARD,
        MODE_SETSKILLCARDS,
        MODE_DELSKILLCARDS,
        MODE_UNLOCKSKILL,
        MODE_CARDAUCTIONADD,
        MODE_CARDAUCTIONBUY,
        MODE_CARDAUCTIONCANCEL,
        MODE_CARDAUCTIONCHECK,
        MODE_GOLDEXCHANGE,
        MODE_SETRIDICULEMSG,
        MODE_SETCUSTOM_NICKNAME,
        MODE_BUY_SPECIALBOOST,
        MODE_BUY_HOT7
    };

    /// <summary>
    /// Modal connecting box that ConnectToServer shows for modes other than MODE_GAME. It is null
    /// while no box is showing. Both DestroyConnectingMessageBox and ConnectCancelFunc clear it, so
    /// code that checks it for null sees only a live box.
    /// </summary>
    protected CLHSNGUIMessageBox m_ConnectingMessageBox = null;
    /// <summary>
    /// Candidate master server addresses. ConnectToServer draws from this list only when no last
    /// connected master IP is remembered. If the list is empty at that point, the connection
    /// attempt ends with a "noconnectableserver" message.
    /// </summary>
    protected List<string> m_ServerIPs = new List<string>();
    /// <summary>
    /// Error type from the most recent room PACKET_ERRMSG. Every room-bound response resets it to
    /// ERR_OK before its own handling, and a connect cancel also resets it. OnConnectionFail reads
    /// it only when the server logic closed the room, to choose the reason text.
    /// </summary>
    protected CGNPacket.EErrMsgType m_LastError = CGNPacket.EErrMsgType.ERR_OK;
    /// <summary>
    /// Shared parameter dictionary for packets that carry no data, such as the abandon packet.
    /// Nothing in this class adds to it, so every such packet is sent with an empty payload.
    /// </summary>
    protected Dictionary<byte, object> m_EmptyParameters = new Dictionary<byte, object>();
    /// <summary>
    /// Room properties reused across joins. SelectRoom refreshes the level and game counter, and
    /// OnPhotonRandomJoinFailed refreshes the level again. The same table serves as the match
    /// filter for JoinRandomRoom and as the properties of any room created here.
    /// </summary>
    protected System.Collections.Hashtable m_CustomRoomProperties = new System.Collections.Hashtable();

    /// <summary>
    /// Mode set by ConnectToServer. SelectRoom, RoomJoined and ConnectCancelFunc read it, and
    /// OnPhotonJoinRoomFailed and OnConnectFailResult reuse it to reconnect in the same mode.
    /// </summary>
    public EMode m_CurrentMode;
    /// <summary>
    /// Text passed to OnCustomAuthenticationFailed. OnConnectFailResult quits to the market when it
    /// equals "err_invalid_version" and otherwise clears it. The value is stored before any filter,
    /// so it stays set even when no box is shown for that failure.
    /// </summary>
    protected string m_CustomAuthenticationFailMessage;
    /// <summary>
    /// Array obtained from CGNSkillSystem.CreateIntArrayForExport once, in the constructor.
    /// </summary>
    protected int[] m_SkillGameArr;
    /// <summary>
    /// Decrypts the encrypted string fields in server responses: other players' nicknames and
    /// portrait URLs, opponent nicknames, and ridicule messages. It is created in the constructor,
    /// before any response can arrive.
    /// </summary>
    public CLHSAES256 m_AES;

    // Returns 'EnterStore' async code.
    public abstract System.Collections.IEnumerator EnterStore();
    // Returns 'Buy Item' async code.
    public abstract System.Collections.IEnumerator BuyItem(short itemid, int num, CGNShopBuyable.EDuration duration);
    // Returns 'SendMyEquips' async code.
    public abstract System.Collections.IEnumerator SendMyEquips(CGNSaveData savedata, bool quiting);
    // Returns 'ApplyUpgrade' async code.
    public abstract System.Collections.IEnumerator ApplyUpgrade(int power, int agility);
    // Returns 'ApplyInitSetting' async code.
    public abstract System.Collections.IEnumerator ApplyInitSetting(CGNSaveData.ESex sex, int backnumber);
    // Returns 'ResetUpgrade' async code.
    public abstract System.Collections.IEnumerator ResetUpgrade();
    // Returns 'ChangeBackNumber' async code.
    public abstract System.Collections.IEnumerator ChangeBackNumber(int backnumber);
    // Returns 'ResetSex' async code.
    public abstract System.Collections.IEnumerator ResetSex();
    // called when session id is received
    public abstract void SessionIDReiceived();
    // Returns true if the response is properly handled else returns false.
    public abstract bool ProcessStoreResponse(OperationResponse operationResponse);
    // Returns 'SendChangedAchievements' async code.
    public abstract System.Collections.IEnumerator SendChangedAchievements();
    // Returns 'SendProfile' async code.
    public abstract System.Collections.IEnumerator SendMyProfile(string nick, string nickfont, int portraitcode, string portraiturl);
    // Returns 'AwardAchievement' async code.
    public abstract System.Collections.IEnumerator AwardAchievement(string ach, bool postbonus);
    // Returns 'ChangeID' async code.
    public abstract System.Collections.IEnumerator ChangeID(string oldid, string newid);
    // Returns 'ProcessPurchase' async code.
    public abstract System.Collections.IEnumerator ProcessPurchase(CLHSBillingBase.CBillingInfo billinfo);
    // Returns 'ProcessCoupon' async code.
    public abstract System.Collections.IEnumerator CheckCoupon(string couponid);
    // Returns 'ProcessCoupon' async code.
    public abstract System.Collections.IEnumerator ProcessCoupon(string couponid, bool postbonus);
    // Returns 'Invite' async code.
    public abstract System.Collections.IEnumerator InviteFriend(string rawFriendID, string friendID, string nick, string nickfont);
    // Returns 'SendGift' async code.
    public abstract System.Collections.IEnumerator SendGift(CGNRankingPlayer player);
    // Returns 'SendLike' async code.
    public abstract System.Collections.IEnumerator SendLike();
    // Returns 'GetMessageList' async code.
    public abstract System.Collections.IEnumerator GetMessageList();
    // Returns 'CheckGlobalMail' async code.
    public abstract System.Collections.IEnumerator CheckGlobalMail(int mid);
    // Returns 'SendGlobalMailConfirm' async code.
    public abstract System.Collections.IEnumerator SendGlobalMailConfirm(int mid, bool postbonus);
    // Returns 'FriendMatchCreate' async code.
    public abstract System.Collections.IEnumerator FriendMatchCreate(string masterip, string gamename, string friendid);
    // Returns 'FriendMatchDelete' async code.
    public abstract System.Collections.IEnumerator FriendMatchDelete();
    // Returns 'FriendMatchFind' async code.
    public abstract System.Collections.IEnumerator FriendMatchFind(bool showmsg);
    // Returns 'ProcessSkillLottery' async code.
    public abstract System.Collections.IEnumerator ProcessSkillLottery(int num);
    // Returns 'GetSkillLotteryInfo' async code.
    public abstract System.Collections.IEnumerator GetSkillLotteryInfo();
    // Returns 'CheckMessageBlock' async code.
    public abstract System.Collections.IEnumerator CheckMessageBlock(CGNRankingPlayer player, CGNCharUI.OnCheckMessageBlock onresult);
    // Returns 'BlockMessage' async code.
    public abstract System.Collections.IEnumerator BlockMessage(bool block);
    // Returns 'GoldExchange' async code.
    public abstract System.Collections.IEnumerator GoldExchange(int emblems);
    // Returns 'GoldCharge' async code.
    public abstract System.Collections.IEnumerator GoldCharge(int emblems);
    // Returns 'BuyDiscountedPotions' async code.
    public abstract System.Collections.IEnumerator BuyDiscountedPotions(int num);
    // Returns 'PaymentBonusCanceled' async code.
    public abstract System.Collections.IEnumerator PaymentBonusCanceled();
    // Returns 'BuyDiscountedEquip' async code.
    public abstract System.Collections.IEnumerator BuyDiscountedEquip(int item1, int item2, int item3);
    // Returns 'SetRidiculeMessage' async code.
    public abstract System.Collections.IEnumerator SetRidiculeMessage(string msg);
    // Returns 'Unregister' async code.
    public abstract System.Collections.IEnumerator Unregister(long myindex);
    // Returns 'SendInquiry' async code.
    public abstract System.Collections.IEnumerator SendInquiry(string title, string email, string msg);
    // Returns 'RollbackUnregister' async code.
    public abstract System.Collections.IEnumerator RollbackUnregister();
    // Returns 'SetCustomNickname' async code.
    public abstract System.Collections.IEnumerator SetCustomNickname(string nickname, string nickfont);
    // Returns 'BuySpecialBoost' async code.
    public abstract System.Collections.IEnumerator BuySpecialBoost(CGNShopService.EService service, int index);
    // Returns 'BuyHot7' async code.
    public abstract System.Collections.IEnumerator BuyHot7(int num);

    /// <summary>
    /// Prepares the skill array and the AES helper. The helper must exist before the first
    /// USERDATA, GETOPPONENTDATA or SETCUSTOM_NICKNAME response, because those handlers call
    /// m_AES.AESDecrypt256 without a null check.
    /// </summary>
    public CGNTeamManagerBase()
    {
        m_SkillGameArr = CGNSkillSystem.CreateIntArrayForExport();
        m_AES = new CLHSAES256("AES256_KEY_PLACEHOLDER_32BYTES__");
    }

    /// <summary>
    /// Resolves the camera that every message box in this class is drawn with. An active object
    /// named "UICamera" is preferred. Failing that, the UICamera component on the main camera of
    /// the framework returned by CLHSFrameworkBase.GetLastFramework is used.
    /// </summary>
    protected UICamera GetUICamera()
    {
        // GameObject.Find returns only active objects, so a disabled UICamera object falls through
        // to the framework camera.
        GameObject camobj = GameObject.Find("UICamera");

        return (camobj != null) ? camobj.GetComponent<UICamera>() : CLHSFrameworkBase.GetLastFramework().m_MainCamera.GetComponent<UICamera>();
    }

    /// <summary>
    /// Result callback of the connecting box. Any result first clears the error and the box
    /// reference. Only MR_CANCEL disconnects and leaves the screen. A box closed with MR_OK, as
    /// RoomJoined does for a non-master player, ends here with only that state cleared and the
    /// connection kept.
    /// </summary>
    protected void ConnectCancelFunc(CLHSUIDialog.EModalResult result)
    {
        m_LastError = CGNPacket.EErrMsgType.ERR_OK;

        // The field is cleared before anything else, so a later DestroyConnectingMessageBox does
        // not try to close the box that is already closing.
        m_ConnectingMessageBox = null;

        if (result == CLHSUIDialog.EModalResult.MR_CANCEL)
        {
            Disconnect();
            // The way back depends on the stored mode. A match returns its stage owner to the
            // character view. Any other mode tells the character UI, if one exists, that the
            // connection was cancelled.
            if (m_CurrentMode == EMode.MODE_GAME)
            {
                // This assumes a stage client exists in game mode. ConnectToServer returns before
                // connecting when there is none, so a box raised for a match always has one.
                CGNStageClient.s_Singleton.m_Value.m_Owner.ReturnToCharView(true);
            }
            else
            {
                if (CGNCharUI.s_Singleton.m_Value != null)
                {
                    CGNCharUI.s_Singleton.m_Value.ConnectionCanceled();
                }
            }
        }
    }

    /// <summary>
    /// Closes the connecting box without running its result function. When no box is showing, it
    /// only clears the field, so it can be called repeatedly.
    /// </summary>
    protected void DestroyConnectingMessageBox()
    {
        if (m_ConnectingMessageBox != null)
        {
            // Closed without its result function, so ConnectCancelFunc doesn't run and the
            // connection stays; callers that mean to drop it call Disconnect themselves.
            m_ConnectingMessageBox.CloseImmediately(CLHSUIDialog.EModalResult.MR_CANCEL, false);
        }
        m_ConnectingMessageBox = null;
    }

    /// <summary>
    /// Starts a connection for the given mode. It records the mode, closes any earlier connecting
    /// box and the battle quit dialog, and shows the waiting UI or a new cancelable box. It then
    /// picks the port from the protocol and the address from the remembered master or the server
    /// list, and calls ConnectServer. The room is chosen later, when the base class calls
    /// SelectRoom.
    /// </summary>
    public void ConnectToServer(EMode mode)
    {
        int port;
        string serveraddress;

        // The mode is stored before any early return, so SelectRoom, RoomJoined and the cancel
        // callback always see the latest request.
        m_CurrentMode = mode;
        DestroyConnectingMessageBox();
        // This runs for every mode and assumes the CGNGame singleton and its battle framework
        // already exist.
        CGNGame.s_Singleton.m_Value.m_BattleModeFramework.CloseQuitDialog(true);

        if (mode == EMode.MODE_GAME)
        {
            CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;
            // With no stage client, a game-mode request stops here: nothing connects and no
            // message appears, though m_CurrentMode already holds MODE_GAME.
            if (stageclient == null)
            {
                return;
            }
            stageclient.ShowWaitingUI();
        }
        else
        {
            // The box has only a cancel button, is modal, and sits at z -100 in front of the UI.
            // Cancelling it goes through ConnectCancelFunc, which disconnects.
            CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();

            param.Init();
            param.m_UICamera = GetUICamera();
            param.m_Z = -100.0f;
            param.m_Height = 200.0f;
            param.m_ConfirmButton = false;
            param.m_CancelButton = true;
            param.m_Modal = true;

            m_ConnectingMessageBox = CLHSNGUIMessageBox.ShowMessage("connecting", param, ConnectCancelFunc);
        }

        // string.Format yields the fixed text "1,". The user ID is s_MyUserIndex as decimal text,
        // so an index of 1234 is sent as "1234".
        string NickName = string.Format("{0},", 1);
        string UserID = s_MyUserIndex.ToString();
        // The port follows the protocol the peer is set to use: 4530 when it uses TCP, and 5055
        // for any other protocol.
        if (PhotonNetwork.networkingPeer.UsedProtocol == ConnectionProtocol.Tcp)
        {
            port = 4530;
        }
        else
        {
            port = 5055;
        }       

        // A remembered master IP takes precedence over the list. OnConnectionFail keeps it after a
        // timeout or an Exception, so a reconnect returns to the same master, where SelectRoom can
        // rejoin the remembered room.
        if (!string.IsNullOrEmpty(s_LastConnectedMasterServerIP))
        {
            serveraddress = s_LastConnectedMasterServerIP;
        }
        else
        {
            // The error box uses OnDisconnectedResult, so confirming it sends the player back from
            // the stage or cancels the character UI's connection.
            if (m_ServerIPs.Count == 0)
            {
                ShowConnectionErrorMessage(CLHSOutStringManager.s_Singleton.GetOutString("noconnectableserver"), OnDisconnectedResult);
                return;
            }

            // Random.value can be exactly 1, and scaling by Count - 0.1 keeps the index below
            // Count. With three servers, 1.0 gives 2.9, which truncates to index 2, and 0.5 gives
            // 1.45, which truncates to index 1.
            serveraddress = m_ServerIPs[(int)(UnityEngine.Random.value * (m_ServerIPs.Count - 0.1f))];
        }

        if (UnityEngine.Debug.isDebugBuild)
        {
            this.ConnectServer(serveraddress, port, UserID, NickName, (mode != EMode.MODE_GAME && mode != EMode.MODE_CHARVIEW));
        }
        else
        {
            this.ConnectServer(serveraddress, port, UserID, NickName, (mode != EMode.MODE_GAME && mode != EMode.MODE_CHARVIEW));
        }
    }

    /// <summary>
    /// Sends PACKET_ABANDON for the given team, with the shared empty parameter dictionary as
    /// payload.
    /// </summary>
    public void SendAbandonPacket(CGNTeam team)
    {
        SendPacket(team, (int)CGNPacket.EType.PACKET_ABANDON, m_EmptyParameters);
    }

    /// <summary>
    /// Called once the master connection is up, to pick the room. Room properties are refreshed
    /// first. A remembered room name is rejoined directly. Otherwise a match checks the entry gold
    /// and joins a random room or creates a friend room, and every other mode creates a private
    /// store room named from the UID.
    /// </summary>
    protected override void SelectRoom()
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        m_CustomRoomProperties[CGNPacket.s_RoomPropertyLevel] = savedata.GetLevel();
        // The game counter is exported into a new three-element array starting at index 0. That
        // array object itself becomes the room property.
        int[] gamecounter = new int[3];
        int nIdx = 0;
        savedata.m_GameCounter.ExportToIntArray(gamecounter, ref nIdx);
        m_CustomRoomProperties[CGNPacket.s_RoomPropertyGameCounter] = gamecounter;

        // Rejoining skips the gold check and all mode logic, and JoinRoom is not given the
        // refreshed properties.
        if (!string.IsNullOrEmpty(s_LastConnectedRoomName))
        {
            PhotonNetwork.JoinRoom(s_LastConnectedRoomName);

            return;
        }

        if (m_CurrentMode == EMode.MODE_GAME)
        {
            // The base Update runs and inactive players are cleared before a fresh room is chosen
            // for a match.
            Update();
            ClearAllInactivePlayers();
            CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;
            // Random matches require m_Gold of at least CGNGameSetting.s_GameGold. With 90 gold
            // against a cost of 100, the billing flag is set on the character UI and the stage
            // returns to the character view without joining any room.
            if (stageclient.m_GameType != CGNStageBase.EGameType.GAME_FRIENDMATCH &&
                (int)CGNGame.s_Singleton.m_Value.m_SaveData.m_Gold < (int)CGNGameSetting.s_GameGold)
            {
                if (CGNCharUI.s_Singleton.m_Value != null)
                {
                    CGNCharUI.s_Singleton.m_Value.m_GameSelectBilling = true;
                }

                stageclient.m_Owner.ReturnToCharView(true);

                return;
            }

            // Game types other than random and friend match get no join or create call here.
            if (stageclient.m_GameType == CGNStageBase.EGameType.GAME_RANDOM)
            {
                // The properties act as the match filter. Passing 0 as the expected player count
                // puts no limit on room size. If no room matches, Photon calls
                // OnPhotonRandomJoinFailed, which creates a room instead.
                PhotonNetwork.JoinRandomRoom(m_CustomRoomProperties, 0);
            }
            else if (stageclient.m_GameType == CGNStageBase.EGameType.GAME_FRIENDMATCH)
            {
                // Friend match rooms are named from the UID, hidden and hold the two players.
                PhotonNetwork.CreateRoom(CLHSCommonDatum.s_UID + "_Match_", false, true, 2, m_CustomRoomProperties, null);
            }
        }
        else
        {
            // Every non-game mode creates a hidden, closed room for a single player, named from
            // the UID with "_Store_" appended.
            PhotonNetwork.CreateRoom(CLHSCommonDatum.s_UID + "_Store_", false, false, 1 /* max players in room*/, m_CustomRoomProperties, null);
        }
    }

    /// <summary>
    /// Runs when no random room matched. It refreshes the level and, depending on whether
    /// CGNSaveData.AnalizeGameCounter reports a next code, creates one of two rooms. A next code
    /// other than NONE gives a hidden, closed "_Special_" room for one player. NONE gives a
    /// visible, open two-player room whose name, passed as null, is chosen by the server.
    /// </summary>
    protected override void OnPhotonRandomJoinFailed()
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        m_CustomRoomProperties[CGNPacket.s_RoomPropertyLevel] = savedata.GetLevel();
        CGNSaveData.EGameCounterCode curcode;
        CGNSaveData.EGameCounterCode nextcode;
        int n;
        CGNSaveData.AnalizeGameCounter(out curcode, out nextcode, out n, (int)savedata.m_GameCounter);

        if (nextcode != CGNSaveData.EGameCounterCode.NONE)
        {
            PhotonNetwork.CreateRoom(CLHSCommonDatum.s_UID + "_Special_", false, false, 1, m_CustomRoomProperties, null);
        }
        else
        {
            PhotonNetwork.CreateRoom(null, true, true, 2, m_CustomRoomProperties, null);
        }
    }

    /// <summary>
    /// The remembered server and room are cleared first, so no retry lands on the same room again.
    /// A stage that is not yet READY gets a disconnect and a "connectfailed" box. A READY stage, or
    /// no stage at all, gets a silent disconnect and reconnect in the same mode, which now takes a
    /// random server and the normal room choice.
    /// </summary>
    public override void OnPhotonJoinRoomFailed()
    {
        ResetLastConnectedInfos();

        CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;
        if (stageclient != null && stageclient.m_Status != CGNStageBase.EStatus.STATUS_READY)
        {
            Disconnect();
            DestroyConnectingMessageBox();

            // The quit dialog is closed when a stage exists. With neither a stage nor a character
            // UI, the method returns without any box, but after already disconnecting.
            if (CGNStageClient.s_Singleton.m_Value != null)
            {
                CGNGame.s_Singleton.m_Value.m_BattleModeFramework.CloseQuitDialog(true);
            }
            else if (CGNCharUI.s_Singleton.m_Value == null)
            {
                return;
            }

            CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
            param.Init();
            param.m_UICamera = GetUICamera();
            param.m_X = 0.0f;
            param.m_Y = 0.0f;
            param.m_Z = -100.0f;
            param.m_Width = 350.0f;
            param.m_Height = 200.0f;
            param.m_Color = new Color(1.0f, 0.5f, 0.5f, 1.0f);
            param.m_Modal = true;
            param.m_ConfirmButton = true;
            param.m_ConvertToOutString = true;
            CLHSNGUIMessageBox.ShowMessage("connectfailed", param, OnDisconnectedResult);
        }
        else
        {
            Disconnect();
            ConnectToServer(m_CurrentMode);
        }
    }

    /// <summary>
    /// The base class handles the join first. For a rejoin, called with false, SessionIDReiceived
    /// runs here. For a new join it runs later, when this player's own USERDATA packet arrives.
    /// </summary>
    protected override void RoomJoined(bool newlyjoined)
    {
        base.RoomJoined(newlyjoined);

        if (!newlyjoined)
        {
            SessionIDReiceived();
        }

        if (m_CurrentMode == EMode.MODE_GAME)
        {
            // A player who is not the room master closes any connecting box with MR_OK, which only
            // clears state in ConnectCancelFunc.
            if (m_MasterPlayer != m_MyPlayer)
            {
                if (m_ConnectingMessageBox != null)
                {
                    m_ConnectingMessageBox.Close(CLHSUIDialog.EModalResult.MR_OK);
                }
            }
            else
            {
                CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;
                // The master of a friend match that carries a second game type parameter registers
                // the match. It starts FriendMatchCreate with the master IP, the room name and
                // that parameter, which the signature takes as the friend ID.
                if (stageclient.m_GameType == CGNStageBase.EGameType.GAME_FRIENDMATCH &&
                    !string.IsNullOrEmpty(stageclient.m_GameTypeParam2))
                {
                    CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(
                        CLHSFrameworkBase.FrameworkCoroutine(FriendMatchCreate(s_LastConnectedMasterServerIP, CLHSNetworkPlayerManagerBase._RoomName, stageclient.m_GameTypeParam2)));
                }
            }

            CGNGame.s_Singleton.m_Value.m_BattleModeFramework.CloseQuitDialog(true);
        }
        else
        {
            // Non-game modes close the connecting box without its callback, so the connection
            // stays open for the store requests that follow.
            DestroyConnectingMessageBox();
        }
    }

    /// <summary>
    /// Marks the room as newly joined and then sends PACKET_READY. The packet carries the hardware
    /// ID, the game type and two game type parameters. Without a stage client, or for training or
    /// any unlisted game type, it disconnects instead and sends nothing.
    /// </summary>
    protected override void OnJoinedRoom()
    {
        RoomJoined(true);

        Dictionary<byte, object> customparam = new Dictionary<byte, object>();

        // Every READY packet carries the hardware ID, whatever the game type.
        customparam[(byte)CGNPacket.EPKey.HARDWARE_ID] = CLHSCommonDatum.s_HardwareID;

        CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;
        if (stageclient == null)
        {
            Disconnect();
            return;
        }
        customparam[(byte)CGNPacket.EPKey.STAGE_GAMETYPE] = (int)stageclient.m_GameType;
        switch (stageclient.m_GameType)
        {
            case CGNStageBase.EGameType.GAME_TRAINING:
                Disconnect();
                return;

            case CGNStageBase.EGameType.GAME_RANDOM:
                // Random games send 0 as a long and an empty string, so the READY packet carries
                // both parameter keys just as a friend match does.
                customparam[(byte)CGNPacket.EPKey.STAGE_GAMETYPE_PARAM1] = (long)0;
                customparam[(byte)CGNPacket.EPKey.STAGE_GAMETYPE_PARAM2] = string.Empty;
                SendPacket(null, (int)CGNPacket.EType.PACKET_READY, customparam);
                break;

            case CGNStageBase.EGameType.GAME_FRIENDMATCH:
                customparam[(byte)CGNPacket.EPKey.STAGE_GAMETYPE_PARAM1] = stageclient.m_GameTypeParam1;
                customparam[(byte)CGNPacket.EPKey.STAGE_GAMETYPE_PARAM2] = stageclient.m_GameTypeParam2;
                SendPacket(null, (int)CGNPacket.EType.PACKET_READY, customparam);
                break;

            default:
                Disconnect();
                return;
        }

        // Logs -1 when no master player is known yet.
        Debug.Log("MasterID: " + (m_MasterPlayer != null ? m_MasterPlayer.m_NetworkID : -1));
    }


    public override void PlayerIsRemoved(CLHSNetworkPlayerBase player)
    {
        base.PlayerIsRemoved(player);
    }

    /// <summary>
    /// The override has an empty body, so this manager sends nothing from this hook.
    /// </summary>
    protected override void SendMyData(PhotonPlayer player)
    {

    }

    // Returns true if the response is properly handled else returns false.
    public override bool ProcessCustomResponse(OperationResponse operationResponse)
    {
        // Responses split by whether they carry ROOMNAME. Those without it are account data and
        // are applied whatever room is current, and that branch always returns true. Those with it
        // are match events and are ignored, still returning true, unless they name the current
        // room and the stage is multiplayer.
        if (!operationResponse.Parameters.ContainsKey((byte)CGNPacket.EPKey.ROOMNAME))
        {
            switch (operationResponse.OperationCode)
            {
                // The six store acknowledgements go to the subclass's ProcessStoreResponse. Its
                // return value is not used, so the result here is still true.
                case (int)CGNPacket.EType.PACKET_ACK_BUYITEM:
                case (int)CGNPacket.EType.PACKET_ACK_SENDMYEQUIPS:
                case (int)CGNPacket.EType.PACKET_ACK_APPLYUPGRADE:
                case (int)CGNPacket.EType.PACKET_ACK_RESETUPGRADE:
                case (int)CGNPacket.EType.PACKET_ACK_CHANGEBACKNUMBER:
                case (int)CGNPacket.EType.PACKET_ACK_RESETSEX:
                    ProcessStoreResponse(operationResponse);
                    break;

                // Creates or updates the CGNTeam for a user index, binds it to its network ID, and
                // fills its save data and stats from the packet. For this player's own team it
                // also records the user index and session ID and picks the character screen to
                // show.
                case (int)CGNPacket.EType.PACKET_USERDATA:
                    {
                        CGNSaveData savedata;
                        CGNTeam team = null;
                        long u = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.USERINDEX];
                        int networkid = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NETWORKID];

                        // A negative network ID stops processing and disconnects, before any team
                        // is created or changed.
                        if(networkid < 0)
                        {
                            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "UserData is received. but networkid < 0");
                            Disconnect();
                            break;
                        }

                        // Unknown user indices get a new team tied to the current stage client,
                        // added to m_Players before AddActivePlayer binds it.
                        team = (CGNTeam)GetPlayer(u);
                        if (team == null)
                        {
                            team = new CGNTeam(u, CGNStageClient.s_Singleton.m_Value);
                            m_Players.Add(team);
                        }
                        team.m_SessionID = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.SESSIONID];

                        AddActivePlayer(team, networkid);

                        // The own team writes into the local save data and publishes the user
                        // index and session ID before SessionIDReiceived runs. Another player's
                        // team gets a fresh CGNSaveData instead.
                        if (team == m_MyPlayer)
                        {
                            savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

                            s_MyUserIndex = u;
                            ECPNManager.s_UserID = s_MyUserIndex.ToString();
                            s_MySessionID = team.m_SessionID;
                            SessionIDReiceived();
                        }
                        else
                        {
                            savedata = new CGNSaveData();
                        }

                        // Identity fields come from the packet only for other players, so the
                        // local user ID, nickname and portrait are left as they are. Nickname and
                        // portrait URL arrive encrypted and are decrypted with m_AES.
                        if (team != m_MyPlayer)
                        {
                            savedata.m_UserID = (string)operationResponse.Parameters[(byte)CGNPacket.EPKey.ID];
                            savedata.m_NickName = m_AES.AESDecrypt256((string)operationResponse.Parameters[(byte)CGNPacket.EPKey.NICKNAME]);
                            savedata.m_NickFont = (string)operationResponse.Parameters[(byte)CGNPacket.EPKey.NICKNAME_FONT];
                            savedata.m_PortraitCode = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.PORTRAITCODE];
                            savedata.m_PortraitURL = m_AES.AESDecrypt256((string)operationResponse.Parameters[(byte)CGNPacket.EPKey.PORTRAITURL]);
                        }
                        // From here on, fields are written for both cases. For the own team this
                        // overwrites the local sex, back number, records, equips and levels with
                        // the server's values.
                        savedata.m_Sex = (CGNSaveData.ESex)(int)operationResponse.Parameters[(byte)CGNPacket.EPKey.SEX];
                        savedata.m_BackNumber = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BACKNUMBER];
                        savedata.m_NumWin = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_WIN];
                        savedata.m_NumLose = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_LOSE];
                        savedata.m_NumDraw = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_DRAW];
                        savedata.m_NumAbandon = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_ABANDON];
                        // The five part slots come from five consecutive keys starting at ITEM1.
                        // DecodePartEquip splits each int into the slot's item index and
                        // variation.
                        for (int i = 0; i < 5; i++)
                        {
                            CGNShopItem.DecodePartEquip(out savedata.m_aPartItemIndices[i], out savedata.m_aPartItemVariations[i],
                                (int)operationResponse.Parameters[(byte)(CGNPacket.EPKey.ITEM1 + i)]);
                        }
                        savedata.m_Level = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_LEVEL];
                        savedata.m_PowerLevel = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_POWER]; 
                        savedata.m_AgilityLevel = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_AGILITY];
                        
                        // The stat values are read now but applied only after SetupWithSaveData,
                        // so the server's raw numbers end up in m_OriginalData before Revert is
                        // called.
                        int kickspeed = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_INKICKSPEED];
                        int kickradius = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_INKICKRADIUS];
                        int keeperscale = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_INKEEPERSCALE];
                        int keeperrunspeed = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_INKEEPERRUNSPEED];
                        int keeperjumpspeed = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_INKEEPERJUMPSPEED];
                        int offence = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_OFFENCE];
                        int defence = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_DEFENCE];
                        int fatigue = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_FATIGUE];
                        team.m_TempBuffData = (int[])operationResponse.Parameters[(byte)CGNPacket.EPKey.ITEM1];
                        team.m_TempUsedItems = (int[])operationResponse.Parameters[(byte)CGNPacket.EPKey.ITEM2];
                        savedata.m_SkillSystem.ImportGameDataFromIntArray((int[])operationResponse.Parameters[(byte)CGNPacket.EPKey.EQUIP_LIST]);
                        savedata.m_Fatigue = fatigue;
                        CGNTeamStat teamstat;
                        // don't change m_ControlEnabled setting(pure LocalGame play controllability of my joined game)
                        bool backup_controleanbled = team.m_ControlEnabled;
                        // SetupWithSaveData builds the team from the save data filled above, so
                        // every save data field has to be set before this call.
                        team.SetupWithSaveData(savedata);
                        team.m_ControlEnabled = backup_controleanbled;
                        teamstat = team.m_Stat;
                        teamstat.m_OriginalData.m_KickSpeed.SetRawData(kickspeed);
                        teamstat.m_OriginalData.m_KickRadius.SetRawData(kickradius);
                        teamstat.m_OriginalData.m_KeeperScale.SetRawData(keeperscale);
                        teamstat.m_OriginalData.m_KeeperRunSpeed.SetRawData(keeperrunspeed);
                        teamstat.m_OriginalData.m_KeeperJumpSpeed.SetRawData(keeperjumpspeed);
                        teamstat.m_OriginalData.m_Offence = offence;
                        teamstat.m_OriginalData.m_Defence = defence;
                        teamstat.Revert();

                        // The local save data just received with no sex set makes the initial setting
                        // screen appear; any other value goes straight to the normal screen.
                        if (team == m_MyPlayer && CGNCharUI.s_Singleton.m_Value != null)
                        {
                            if (savedata.m_Sex == CGNSaveData.ESex.SEX_NONE)
                            {
                                CGNCharUI.s_Singleton.m_Value.ShowInitSettingUI();
                            }
                            else
                            {
                                CGNCharUI.s_Singleton.m_Value.ShowProperUI();
                            }
                        }
                        // This runs last, once the stats and the UI are in place, using the buff
                        // and used-item arrays stored on the team above.
                        team.ApplyTempBuffAndUsedItemData();
                    }
                    break;

                // Replaces the local owned and unequipped item lists with the server's arrays. A
                // null or empty array leaves the list empty. It then sets gold, EXP and the four
                // one-time item counts and tells the character UI, passing the current mode.
                case (int)CGNPacket.EType.PACKET_MYSAVEDATA:
                    {
                        CGNSaveData savedata;
                        int[] equips;

                        savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
                        savedata.m_MyItems.Clear();
                        equips = (int[])operationResponse.Parameters[(byte)CGNPacket.EPKey.ITEM1];
                        if (equips != null && equips.Length != 0)
                        {
                            for (int i = 0; i < equips.Length; i++)
                            {
                                // Casts run unchecked by default, so a negative int becomes a
                                // large uint: -1 is stored as 4294967295.
                                savedata.m_MyItems.Add((uint)equips[i]);
                            }
                        }
                        savedata.m_UnequippedItems.Clear();
                        equips = (int[])operationResponse.Parameters[(byte)CGNPacket.EPKey.ITEM2];
                        if (equips != null && equips.Length != 0)
                        {
                            for (int i = 0; i < equips.Length; i++)
                            {
                                // A value outside the short range wraps: 40000 is stored as
                                // -25536.
                                savedata.m_UnequippedItems.Add((short)equips[i]);
                            }
                        }
                        savedata.m_Gold = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.GOLD];
                        savedata.m_EXP = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.EXP];
                        // The four one-time item counts come from keys ONETIMEITEM1 through
                        // ONETIMEITEM1 + 3, in slot order.
                        for (int i = 0; i < 4; i++)
                        {
                            savedata.m_aOneTimeItems[i] = (int)operationResponse.Parameters[(byte)(CGNPacket.EPKey.ONETIMEITEM1 + i)];
                        }

                        if (CGNCharUI.s_Singleton.m_Value != null)
                        {
                            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(m_CurrentMode);
                        }
                    }
                    break;

            }

            return true;
        }

        // A response is dropped, still returning true, when no room is joined or when it names
        // another room. The base handler therefore never sees it.
        string roomname = (string)operationResponse.Parameters[(byte)CGNPacket.EPKey.ROOMNAME];
        if (string.IsNullOrEmpty(_RoomName) || roomname != _RoomName)
        {
            return true;
        }

        CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;
        if (stageclient == null)
        {
            return true;
        }

        if (!stageclient.IsMultiPlay())
        {
            return true;
        }

        // A multiplayer stage is expected to carry a CGNStageClientAddonNetwork; any other addon
        // type makes this cast throw.
        CGNStageClientAddonNetwork addonnetwork = (CGNStageClientAddonNetwork)stageclient.m_Addon;

        // The reset happens on every room response, so only a PACKET_ERRMSG that is the latest one
        // survives. An ERRMSG followed by a CHANGEROUND leaves ERR_OK for OnConnectionFail to
        // read.
        m_LastError = CGNPacket.EErrMsgType.ERR_OK;

        // The user index is read before dispatch, so every room-bound response must include
        // USERINDEX. Without it the dictionary indexer throws KeyNotFoundException.
        long u_idx = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.USERINDEX];

        switch (operationResponse.OperationCode)
        {
            case (int)CGNPacket.EType.PACKET_ACK_READY:
                break;

            case (int)CGNPacket.EType.PACKET_ERRMSG:
                {
                    m_LastError = (CGNPacket.EErrMsgType)(int)operationResponse.Parameters[(byte)CGNPacket.EPKey.RETCODE];
                    break;
                }

            // Only ERR_INVALID_RESULT acts: it resends the result held in m_SendingComputeResult
            // for this player's team. Every other code is ignored.
            case (int)CGNPacket.EType.PACKET_ACK_COMPUTERESULT:
                {
                    CGNPacket.EErrMsgType ack =
                        (CGNPacket.EErrMsgType)operationResponse.Parameters[(byte)CGNPacket.EPKey.RETCODE];

                    switch (ack)
                    {
                        case CGNPacket.EErrMsgType.ERR_INVALID_RESULT:
                            addonnetwork.SendResultPacket((CGNTeam)m_MyPlayer, addonnetwork.m_SendingComputeResult);
                            break;
                    }

                    break;
                }

            // Closes any connecting box and copies the server's match settings into the stage game
            // setting. The four factor tables are read only when STAGE_ITEM_BONUS_FACTOR is
            // present, and the other three keys are then required too. The first and last kicking
            // teams are set last, from their user indices.
            case (int)CGNPacket.EType.PACKET_GOTOREADYROOM:
                {
                    DestroyConnectingMessageBox();
                    long firstkickid = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.FIRSTUSERINDEX];
                    long lastkickid = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.LASTUSERINDEX];
                    stageclient.m_GameSetting.m_GoldFactor = (double)operationResponse.Parameters[(byte)CGNPacket.EPKey.DROP_GOLD_RATIO];
                    stageclient.m_GameSetting.m_EXPFactor = (double)operationResponse.Parameters[(byte)CGNPacket.EPKey.DROP_EXP_RATIO];
                    stageclient.m_GameSetting.m_WinRankFactor = (double)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_RANK_RATIO];
                    stageclient.m_GameSetting.m_LoseRankFactor = (double)operationResponse.Parameters[(byte)CGNPacket.EPKey.LOSE_RANK_RATIO];
                    stageclient.m_GameSetting.m_NumFreeItems = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_PREALLOCATED_ITEM];
                    stageclient.m_GameSetting.m_NumMaxItems = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_MAX_ITEM];
                    stageclient.m_GameSetting.m_EmblemBonus = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_WIN_BONUS_ALL];
                    stageclient.m_GameSetting.m_BossIndex = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_BOSS_INDEX];
                    stageclient.m_GameSetting.m_GameGold = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_GAME_GOLD];
                    if(operationResponse.Parameters.ContainsKey((byte)CGNPacket.EPKey.STAGE_ITEM_BONUS_FACTOR))
                    {
                        CGNGameSetting.SetAddItemFactorInfos((int[])operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_ITEM_BONUS_FACTOR]);
                        CGNGameSetting.SetStatFactorInfos((double[])operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_STAT_FACTOR]);
                        CGNGameSetting.SetComputingFactorInfos((int[])operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_COMPUTING_FACTOR]);
                        CGNGameSetting.SetBuffFactorInfos((int[])operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_BUFF_FACTOR]);
                    }
                    stageclient.SetFirstAndLastKickTeam(firstkickid, lastkickid);
                }
                break;

            case (int)CGNPacket.EType.PACKET_CHANGEROUND:
                {
                    int round = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.ROUND];
                    int index = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.INROUNDINDEX];

                    stageclient.SetRoundAndIndex(round, index);
                }
                break;

            case (int)CGNPacket.EType.PACKET_ACK_ROUNDRESULT:
                {
                    int round = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.ROUND];
                    int index = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.INROUNDINDEX];
                    CGNComputing.EStatus roundresult = (CGNComputing.EStatus)operationResponse.Parameters[(byte)CGNPacket.EPKey.STATUS];

                    stageclient.SetRoundResult(round, index, roundresult);
                }
                break;

            // Ball position, angle and strength arrive as raw fixed-point integers and are loaded
            // with SetRawData, so the client never converts these values through float.
            case (int)CGNPacket.EType.PACKET_STARTROUND:
                {
                    int round = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.ROUND];
                    int index = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.INROUNDINDEX];
                    StrTALDELORFixedVector3 startpoint = StrTALDELORFixedVector3.zero;
                    startpoint.x.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BALLPOS_X]);
                    startpoint.y.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BALLPOS_Y]);
                    startpoint.z.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BALLPOS_Z]);
                    StrTALDELORFixedPoint angle = StrTALDELORFixedPoint.s_Zero;
                    angle.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.KICKANGLE]);
                    StrTALDELORFixedPoint strength = StrTALDELORFixedPoint.s_Zero;
                    strength.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.KICKSTRENGTH]);

                    stageclient.StartRound(startpoint, angle, strength);
                }
                break;

            // Passes the kick strength, search factor and ball origin to the stage as the defence
            // data for the current kick.
            case (int)CGNPacket.EType.PACKET_ACK_KICK:
                {
                    int round = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.ROUND];
                    int index = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.INROUNDINDEX];
                    StrTALDELORFixedPoint strength = StrTALDELORFixedPoint.s_Zero;
                    strength.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.KICKSTRENGTH]);
                    StrTALDELORFixedVector2 searchfactor = StrTALDELORFixedVector2.zero;
                    searchfactor.x.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.SEARCHFACTOR_X]);
                    searchfactor.y.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.SEARCHFACTOR_Y]);
                    StrTALDELORFixedVector3 originpoint = StrTALDELORFixedVector3.zero;
                    originpoint.x.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BALLPOS_X]);
                    originpoint.y.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BALLPOS_Y]);
                    originpoint.z.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BALLPOS_Z]);

                    stageclient.DefenceReceived(strength, searchfactor, originpoint);
                }
                break;

            // Only the response for this player's own user index is used. A DEFENCEOK of false
            // drops the total result. Otherwise the records, boost counters, fatigue and last game
            // time are written to local save data before SetTotalResult receives the reward
            // figures.
            case (int)CGNPacket.EType.PACKET_ACK_ASK_END_COMPUTE:
                {
                    if (u_idx != s_MyUserIndex)
                    {
                        break;
                    }

                    bool ok = (bool)operationResponse.Parameters[(byte)CGNPacket.EPKey.DEFENCEOK];
                    if (!ok)
                    {
                        stageclient.TotalResultIsDropped();
                    }
                    else
                    {
                        long gold = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.GOLD];
                        long exp = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.EXP];
                        int dropgold = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.DROP_GOLD];
                        int dropexp = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.DROP_EXP];
                        int rankingpoint = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.RANKING_POINT];
                        int droprp = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.DROP_RP];
                        int baserp = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.RANKING_POINT_BASE];
                        int winbonus = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_BONUS_ALL];
                        int maxwinbonus = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_BONUS_ALL_MAX];
                        int mindefwin = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.DEFENCE_WIN_BONUS_MIN];
                        int maxdefwin = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.DEFENCE_WIN_BONUS_MAX];
                        int mindefque = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.DEFENCE_QUEST_BONUS_MIN];
                        int maxdefque = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.DEFENCE_QUEST_BONUS_MAX];
                        int win = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_WIN];
                        int lost = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_LOSE];
                        int draw = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_DRAW];
                        int abandon = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_ABANDON];
                        int winsa = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_BONUS_SA];
                        int winla = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_BONUS_LA];
                        int winvs = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_BONUS_VS];
                        int windc = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_BONUS_DC];
                        int winqm = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_BONUS_QM];
                        int winbosshunt = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_BONUS_BOSSHUNT];
                        int winbpg = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_BONUS_BOSSPARTGET];
                        int winew = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.WIN_BONUS_ENDLESSWAR];
                        int expboost = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.EXP_BOOST_COUNTER];
                        int rankboost = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.RANK_BOOST_COUNTER];
                        int fatigue = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.FATIGNUE];
                        // DateTime.FromBinary reverses DateTime.ToBinary, restoring both the ticks
                        // and the DateTimeKind from the 64-bit value.
                        DateTime lastgametime = DateTime.FromBinary((long)operationResponse.Parameters[(byte)CGNPacket.EPKey.LAST_GAME_TIME]);

                        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
                        // The old fatigue level is compared with the new one before m_Fatigue is
                        // overwritten below. If the level changes, the character UI shows a
                        // fatigue alert.
                        if (CGNSaveData.GetFatigueLevel((int)savedata.m_Fatigue) != CGNSaveData.GetFatigueLevel(fatigue))
                        {
                            if(CGNCharUI.s_Singleton.m_Value!=null)
                            {
                                CGNCharUI.s_Singleton.m_Value.SetFatigueAlert();
                            }
                        }
                        savedata.m_NumWin = win;
                        savedata.m_NumLose = lost;
                        savedata.m_NumDraw = draw;
                        savedata.m_NumAbandon = abandon;
                        savedata.m_EXPBoostCounter = expboost;
                        savedata.m_RankBoostCounter = rankboost;
                        savedata.m_Fatigue = fatigue;
                        savedata.m_LastGameTime = lastgametime;

                        stageclient.SetTotalResult(gold, exp, dropgold, dropexp, rankingpoint, droprp, baserp, 
                            maxwinbonus, mindefwin, maxdefwin, mindefque, maxdefque, 
                            winbonus, winsa, winla, winvs, windc, winqm, winbosshunt, winbpg, winew);
                    }
                }
                break;

            // Applies a one-time item use to the stat of the team with that user index. An unknown
            // index reports an error and returns false, the one case in this switch that returns
            // false by itself.
            case (int)CGNPacket.EType.PACKET_ACK_ONETIMEITEM_USE:
                {
                    int round = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.ROUND];
                    int index = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.INROUNDINDEX];
                    short item = (short)(int)operationResponse.Parameters[(byte)CGNPacket.EPKey.ITEM1];

                    CGNTeam team = (CGNTeam)GetPlayer(u_idx);
                    if (team == null)
                    {
                        CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "PACKET_ONETIMEITEM_USED: Invalid UserIndex {0}", u_idx);
                        return false;
                    }

                    stageclient.UseOneTimeItem(team.m_Stat, item, round, index);
                }
                break;

            // Loads the used items into the stage and reapplies buff and item data on both
            // keepers' owners. For this player's own update, the local inventory is then reduced
            // once for each used item past the free ones. With 2 free uses, 1 extra free use and 5
            // used items, indices 3 and 4 each take one from m_aOneTimeItems[item -
            // c_OneTimeItemBase].
            case (int)CGNPacket.EType.PACKET_ACK_ONETIMEITEM_UPDATE:
                {
                    int round = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.ROUND];
                    int index = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.INROUNDINDEX];
                    int[] useditems = (int[])operationResponse.Parameters[(byte)CGNPacket.EPKey.ITEM1];

                    stageclient.SetStageInfoData(round, index, useditems);
                    if(stageclient.m_FirstKeeper != null)
                    {
                        stageclient.m_FirstKeeper.m_Owner.ApplyTempBuffAndUsedItemData();
                    }
                    if(stageclient.m_LastKeeper != null)
                    {
                        stageclient.m_LastKeeper.m_Owner.ApplyTempBuffAndUsedItemData();
                    }
                    if (u_idx == s_MyUserIndex)
                    {
                        // This assumes the stage has m_MyKeeper set whenever the update names this
                        // player.
                        CGNTeam myteam = stageclient.m_MyKeeper.m_Owner;
                        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
                        for(int i = stageclient.m_GameSetting.m_NumFreeItems + myteam.m_Stat.m_AddFreeOneItemUses; i<myteam.m_Stat.m_UsedItems.Count; i++)
                        {
                            savedata.m_aOneTimeItems[myteam.m_Stat.m_UsedItems[i] - CGNShopItem.c_OneTimeItemBase]--;
                        }
                    }
                }
                break;

            // Reruns a kick with the server's ball origin, strength, angle and search factor, and
            // with the separate defence origin read from the DEFENCE_BALLPOS keys.
            case (int)CGNPacket.EType.PACKET_ACK_FORCERECOMPUTE:
                {
                    int round = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.ROUND];
                    int index = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.INROUNDINDEX];
                    StrTALDELORFixedVector3 originpoint = StrTALDELORFixedVector3.zero;
                    originpoint.x.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BALLPOS_X]);
                    originpoint.y.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BALLPOS_Y]);
                    originpoint.z.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BALLPOS_Z]);
                    StrTALDELORFixedPoint strength = StrTALDELORFixedPoint.s_Zero;
                    strength.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.KICKSTRENGTH]);
                    StrTALDELORFixedPoint angle = StrTALDELORFixedPoint.s_Zero;
                    angle.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.KICKANGLE]);
                    StrTALDELORFixedVector2 searchfactor = StrTALDELORFixedVector2.zero;
                    searchfactor.x.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.SEARCHFACTOR_X]);
                    searchfactor.y.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.SEARCHFACTOR_Y]);
                    StrTALDELORFixedVector3 defenceoriginpoint = StrTALDELORFixedVector3.zero;
                    defenceoriginpoint.x.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.DEFENCE_BALLPOS_X]);
                    defenceoriginpoint.y.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.DEFENCE_BALLPOS_Y]);
                    defenceoriginpoint.z.SetRawData((int)operationResponse.Parameters[(byte)CGNPacket.EPKey.DEFENCE_BALLPOS_Z]);

                    stageclient.Recompute(round, index, originpoint, strength, angle, searchfactor, defenceoriginpoint);
                }
                break;

            // Gold extraction is applied only when the user index is this player's own. Packets
            // for other users are read and ignored.
            case (int)CGNPacket.EType.PACKET_ACK_EXTRACT_GOLD:
                {
                    long teamid = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.USERINDEX];
                    int extracted = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.GOLD];
                    if (teamid == s_MyUserIndex)
                    {
                        stageclient.GameGoldExtracted(extracted);
                    }
                }
                break;

            // /////////////////////////////////////////
            //                  Response
            // /////////////////////////////////////////
            case (int)CGNPacket.EType.PACKET_ERRMSG_RSP:
                {
                    CGNPacket.EReturnCode retcode = (CGNPacket.EReturnCode)(int)operationResponse.Parameters[(byte)CGNPacket.EPKey.RETCODE];
                    int round = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.ROUND];
                    int index = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.INROUNDINDEX];
                    // The round and index are forwarded so the stage can ignore that defence.
                    stageclient.DefenceIgnored(round, index);
                }
                break;

            case (int)CGNPacket.EType.PACKET_ONETIMEITEM_USE_RSP:
                {
                    CGNPacket.EReturnCode reply = (CGNPacket.EReturnCode)(int)operationResponse.Parameters[(byte)CGNPacket.EPKey.RETCODE];
                    short item = (short)(int)operationResponse.Parameters[(byte)CGNPacket.EPKey.ITEM1];
                    stageclient.ProcessResponse_UseOneTimeItem(reply, item);
                }
                break;

            // Builds an opponent as a mob from a fresh CGNSaveData, creating the team when the
            // user index is unknown. The display name from MOBNICKNAME_INSIDE is passed as plain
            // text, while the save data nickname is decrypted. The raw stat values are written
            // after SetupMob and then reverted. Offence and defence are not set here.
            case (int)CGNPacket.EType.PACKET_GETOPPONENTDATA:
                {
                    long opponentid = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.USERINDEX];
                    CGNTeam opponent = (CGNTeam)GetPlayer(opponentid);
                    if (opponent == null)
                    {
                        opponent = new CGNTeam(opponentid, stageclient);
                        m_Players.Add(opponent);
                    }
                    CGNSaveData osavedata = new CGNSaveData();
                    string nickname;
                    nickname = (string)operationResponse.Parameters[(byte)CGNPacket.EPKey.MOBNICKNAME_INSIDE];
                    osavedata.m_NickName = m_AES.AESDecrypt256((string)operationResponse.Parameters[(byte)CGNPacket.EPKey.NICKNAME]);
                    osavedata.m_NickFont = (string)operationResponse.Parameters[(byte)CGNPacket.EPKey.NICKNAME_FONT];
                    osavedata.m_PortraitCode = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.PORTRAITCODE];
                    osavedata.m_Sex = (CGNSaveData.ESex)(int)operationResponse.Parameters[(byte)CGNPacket.EPKey.SEX];
                    osavedata.m_BackNumber = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.BACKNUMBER];
                    osavedata.m_NumWin = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_WIN];
                    osavedata.m_NumLose = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_LOSE];
                    osavedata.m_NumDraw = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_DRAW];
                    osavedata.m_NumAbandon = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.NUM_ABANDON];
                    for (int i = 0; i < 5; i++)
                    {
                        CGNShopItem.DecodePartEquip(out osavedata.m_aPartItemIndices[i], out osavedata.m_aPartItemVariations[i],
                            (int)operationResponse.Parameters[(byte)(CGNPacket.EPKey.ITEM1 + i)]);
                    }
                    osavedata.m_Level = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_LEVEL];
                    osavedata.m_PowerLevel = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_POWER];
                    osavedata.m_AgilityLevel = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_AGILITY];
                    int inkickspeed = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_INKICKSPEED];
                    int inkickradius = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_INKICKRADIUS];
                    int inkeeperscale = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_INKEEPERSCALE];
                    int inkeeperrunspeed = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_INKEEPERRUNSPEED];
                    int inkeeperjumpspeed = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.CPN_INKEEPERJUMPSPEED];
                    int mobiconindex = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.MOB_ICONINDEX];
                    int mobchartype = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.MOB_CHARTYPE];
                    int mobstagenum = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.MOB_STAGENUM];
                    osavedata.m_SkillSystem.ImportGameDataFromIntArray((int[])operationResponse.Parameters[(byte)CGNPacket.EPKey.EQUIP_LIST]);
                    opponent.SetupMob(nickname, osavedata, mobiconindex, mobchartype, mobstagenum);
                    CGNTeamStat teamstat = opponent.m_Stat;
                    teamstat.m_OriginalData.m_KickSpeed.SetRawData(inkickspeed);
                    teamstat.m_OriginalData.m_KickRadius.SetRawData(inkickradius);
                    teamstat.m_OriginalData.m_KeeperScale.SetRawData(inkeeperscale);
                    teamstat.m_OriginalData.m_KeeperRunSpeed.SetRawData(inkeeperrunspeed);
                    teamstat.m_OriginalData.m_KeeperJumpSpeed.SetRawData(inkeeperjumpspeed);
                    teamstat.Revert();
                }
                break;

            // Emoticons from players this manager does not know are ignored. The emoticon number
            // is read from the MOBNICKNAME_INSIDE key.
            case (int)CGNPacket.EType.PACKET_CHANGEEMOTICON:
                {
                    long otherindex = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.USERINDEX];
                    CGNTeam otherplayer = (CGNTeam)GetPlayer(otherindex);
                    if (otherplayer == null)
                    {
                        return true;
                    }
                    int no = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.MOBNICKNAME_INSIDE];

                    stageclient.SetEmoticon(otherplayer, no);
                }
                break;

            // The rematch state comes from STAGE_GAMETYPE_PARAM3, and unknown senders are ignored.
            case (int)CGNPacket.EType.PACKET_PLAY_AGAIN:
                {
                    long otherindex = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.USERINDEX];
                    CGNTeam otherplayer = (CGNTeam)GetPlayer(otherindex);
                    if (otherplayer == null)
                    {
                        return true;
                    }

                    int state = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_GAMETYPE_PARAM3];

                    stageclient.RematchReceived(otherplayer, state);
                }
                break;

            // Passes the server's state to RematchStart. OnConnectionFail and
            // OnPhotonPlayerDisconnected call the same method with -1.
            case (int)CGNPacket.EType.PACKET_ALLREADY_PLAY_AGAIN:
                {
                    int state = (int)operationResponse.Parameters[(byte)CGNPacket.EPKey.STAGE_GAMETYPE_PARAM3];
                    
                    stageclient.RematchStart(state);
                }
                break;
            // The NICKNAME key carries an encrypted ridicule message for that player. An empty
            // field uses the "defaultridicule" text without decrypting. A decryption that yields
            // an empty string falls back to the same text.
            case (int)CGNPacket.EType.PACKET_SETCUSTOM_NICKNAME:
                {
                    long otherindex = (long)operationResponse.Parameters[(byte)CGNPacket.EPKey.USERINDEX];
                    CGNTeam otherplayer = (CGNTeam)GetPlayer(otherindex);
                    if (otherplayer == null)
                    {
                        return true;
                    }

                    string nickname = (string)operationResponse.Parameters[(byte)CGNPacket.EPKey.NICKNAME];
                    string font = (string)operationResponse.Parameters[(byte)CGNPacket.EPKey.NICKNAME_FONT];
                    var default_ridicule = CLHSOutStringManager.s_Singleton.GetOutString("defaultridicule");
                    string ridicule_msg = string.IsNullOrEmpty(nickname)? default_ridicule : m_AES.AESDecrypt256(nickname);
                    
                    if (string.IsNullOrEmpty(ridicule_msg))
                    {
                        ridicule_msg = default_ridicule;
                    }
                    
                    stageclient.SetRidicule(otherplayer, ridicule_msg, font);
                    
                }
                break;
            // Every other operation code goes to the base handler, whose return value becomes this
            // method's result.
            default:
                return base.ProcessCustomResponse(operationResponse);
        }

        return true;
    }

    /// <summary>
    /// Result callback for store error boxes. It does nothing, so dismissing the box changes
    /// neither the connection nor the screen.
    /// </summary>
    protected void OnStoreErrorResult(CLHSUIDialog.EModalResult result)
    {
    }

    /// <summary>
    /// Shows a red modal error box with the given message after closing the connecting box and the
    /// current screen's own dialog. With neither a stage client nor a character UI, nothing is
    /// shown.
    /// </summary>
    public void ShowStoreErrorMessage(string msg)
    {
        DestroyConnectingMessageBox();

        if (CGNStageClient.s_Singleton.m_Value != null)
        {
            CGNGame.s_Singleton.m_Value.m_BattleModeFramework.CloseQuitDialog(true);
        }
        else if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.DestroyCharUIMessageBox();
        }
        else
        {
            return;
        }

        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = GetUICamera();
        param.m_X = 0.0f;
        param.m_Y = 0.0f;
        param.m_Z = -100.0f;
        param.m_Width = 350.0f;
        param.m_Height = 200.0f;
        param.m_Color = Color.red;
        param.m_Modal = true;
        param.m_ConfirmButton = true;
        param.m_ConvertToOutString = true;
        CLHSNGUIMessageBox.ShowMessage(msg, param, OnStoreErrorResult);
    }

    /// <summary>
    /// Shows a red "connectfailed" box, replacing its label with msg when msg is not empty. With no
    /// stage client, the connection is dropped first and the box still appears if a character UI
    /// exists. A stage that is abandoning instead disconnects, clears the flag and returns to the
    /// character view with no box.
    /// </summary>
    public void ShowConnectionErrorMessage(string msg, CLHSNGUIMessageBox.ResultFunc func)
    {
        CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;
		if (stageclient == null || stageclient.m_IsAbandoning == true)
		{
			Disconnect();
			if (stageclient != null) {
				stageclient.m_IsAbandoning = false;
				stageclient.m_Owner.ReturnToCharView(true);
				return;
			}

		}

        DestroyConnectingMessageBox();

        if (CGNStageClient.s_Singleton.m_Value != null)
        {
            CGNGame.s_Singleton.m_Value.m_BattleModeFramework.CloseQuitDialog(true);
        }
        else if (CGNCharUI.s_Singleton.m_Value == null)
        {
            return;
        }

        CLHSNGUIMessageBox.StrParam param = new CLHSNGUIMessageBox.StrParam();
        param.Init();
        param.m_UICamera = GetUICamera();
        param.m_X = 0.0f;
        param.m_Y = 0.0f;
        param.m_Z = -100.0f;
        param.m_Width = 350.0f;
        param.m_Height = 200.0f;
        param.m_Color = Color.red;
        param.m_Modal = true;
        param.m_ConfirmButton = true;
        param.m_ConvertToOutString = true;
        // ShowMessage can return null, in which case the label is not replaced and func is still
        // the box's callback only if a box exists.
        CLHSNGUIMessageBox messagebox = CLHSNGUIMessageBox.ShowMessage("connectfailed", param, func);
        if (messagebox == null)
        {
            return;
        }

        // An empty msg, as sent by OnFailedToConnectToPhoton, keeps the box's own "connectfailed"
        // text.
        if (!string.IsNullOrEmpty(msg))
        {
            messagebox.m_MessageLabel.m_Component.text = msg;
        }
    }

    /// <summary>
    /// The result value is ignored: any way of closing the box leaves the stage for the character
    /// view, or cancels the character UI's connection when there is no stage.
    /// </summary>
    protected void OnDisconnectedResult(CLHSUIDialog.EModalResult result)
    {
        if (CGNStageClient.s_Singleton.m_Value != null)
        {
            CGNStageClient.s_Singleton.m_Value.m_Owner.ReturnToCharView(true);
        }
        else if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.ConnectionCanceled();
        }
    }

    /// <summary>
    /// A failed first connection shows the default text, and closing the box goes through
    /// OnDisconnectedResult.
    /// </summary>
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        base.OnFailedToConnectToPhoton(cause);

        ShowConnectionErrorMessage(string.Empty, OnDisconnectedResult);
    }

    /// <summary>
    /// A version error quits the game and opens the market. Otherwise the stored message is
    /// cleared. A remembered room name, which survives only temporary errors, triggers a reconnect
    /// in the same mode, so SelectRoom rejoins that room. Without one, the player leaves the stage
    /// or the character UI cancels.
    /// </summary>
    protected void OnConnectFailResult(CLHSUIDialog.EModalResult result)
    {
        if (m_CustomAuthenticationFailMessage == "err_invalid_version")
        {
            CGNGame.s_Singleton.m_Value.QuitGame();
            CGNGame.GoMarket();
            return;
        }

        m_CustomAuthenticationFailMessage = string.Empty;

        if (!string.IsNullOrEmpty(s_LastConnectedRoomName)) 
        {
            ConnectToServer(m_CurrentMode);
            return;
        }

        if(CGNStageClient.s_Singleton.m_Value != null)
        {
            CGNStageClient.s_Singleton.m_Value.m_Owner.ReturnToCharView(true);
        }
        else if(CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.ConnectionCanceled();
        }
        return;
    }

    /// <summary>
    /// Acts only while GetLastFramework returns the battle framework and the stage is multiplayer.
    /// On the total result screen a lost connection starts RematchStart(-1) instead. Otherwise the
    /// cause becomes a reason key. For example, a timeout yields the "connectfailed" text, then ":
    /// ", then the "err_connection_timeout" text, with the last infos kept for the reconnect.
    /// </summary>
    public override void OnConnectionFail(DisconnectCause cause)
    {
        base.OnConnectionFail(cause);

        string messagecode = null;
        string reasoncode = null;
        CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;
        if (CGNGame.s_Singleton.m_Value.m_BattleModeFramework != CLHSFrameworkBase.GetLastFramework())
        {
            return;
        }

        if(null == stageclient)
        {
            return;
        }

        if(!stageclient.IsMultiPlay())
        {
            return;
        }

        if(stageclient.m_Status == CGNStageBase.EStatus.STATUS_TOTALRESULT)
        {
            stageclient.RematchStart(-1);
            return;
        }
        // Timeout and Exception count as temporary and keep the remembered server and room.
        // DisconnectByServerLogic means the room was closed on purpose, and its reason comes from
        // m_LastError.
        bool roomdestroyed = false;
        bool temporaryerror = false;
        switch (cause)
        {
            case DisconnectCause.TimeoutDisconnect:
                reasoncode = "err_connection_timeout";
                temporaryerror = true;
                break;

            case DisconnectCause.DisconnectByServer:
                reasoncode = "err_disconnect_by_server";
                break;

            case DisconnectCause.DisconnectByServerLogic:
                roomdestroyed = true;
                break;

            case DisconnectCause.DisconnectByServerUserLimit:
                reasoncode = "err_server_limit";
                break;

            case DisconnectCause.Exception:
                reasoncode = "err_unknown";
                temporaryerror = true;
                break;

            case DisconnectCause.ExceptionOnConnect:
                reasoncode = "err_unknown";
                break;

            case DisconnectCause.InvalidRegion:
                reasoncode = "err_invalid_region";
                break;

            case DisconnectCause.MaxCcuReached:
                reasoncode = "err_ccu_limit";
                break;

            case DisconnectCause.SecurityExceptionOnConnect:
                reasoncode = "err_security_exception";
                break;

            default:
                reasoncode = "err_unknown";
                break;
        }

        // Resetting the last infos here makes OnConnectFailResult return to the menus instead of
        // reconnecting.
        if (!temporaryerror)
        {
            ResetLastConnectedInfos();
        }

        // When the room was closed with m_LastError still at ERR_OK, only the "roomdestroyed" text
        // is shown, with no reason appended.
        if (roomdestroyed)
        {
            messagecode = "roomdestroyed";
            switch (m_LastError)
            {
                case CGNPacket.EErrMsgType.ERR_OK:
                    reasoncode = null;
                    break;

                case CGNPacket.EErrMsgType.ERR_ENEMY_DISCONNECTED:
                    reasoncode = "err_enemydisconnected";
                    break;

                case CGNPacket.EErrMsgType.ERR_INVALID_RESULT:
                    reasoncode = "err_invalid_result";
                    break;

                case CGNPacket.EErrMsgType.ERR_INVALID_CURRENTINFO:
                    reasoncode = "err_invalid_currinfo";
                    break;

                case CGNPacket.EErrMsgType.ERR_INVALID_SCOREBOARD:
                    reasoncode = "err_invalid_scoreboard";
                    break;

                case CGNPacket.EErrMsgType.ERR_INVALID_ROUNDANDINDEX:
                    reasoncode = "err_invalid_roundandindex";
                    break;

                case CGNPacket.EErrMsgType.ERR_INVALID_RESULT_MISMATCH:
                    reasoncode = "err_invalid_resultmismatch";
                    break;

                case CGNPacket.EErrMsgType.ERR_INVALIDROUND_RESULT:
                    reasoncode = "err_invalidround_result";
                    break;

                case CGNPacket.EErrMsgType.ERR_PEER_NO_INROUNDINDEX:
                    reasoncode = "err_no_inroundindex";
                    break;

                case CGNPacket.EErrMsgType.ERR_INVALID_KICKSETUP:
                    reasoncode = "err_kicksetup";
                    break;

                case CGNPacket.EErrMsgType.ERR_INVALID_DEFENCESETUP:
                    reasoncode = "err_defencesetup";
                    break;

                default:
                    reasoncode = "err_unknown";
                    break;
            }
        }
        else
        {
            messagecode = "connectfailed";
        }

        // Both the message and the reason are keys that are turned into display text, joined with
        // ": ".
        string totalmessage = CLHSOutStringManager.s_Singleton.GetOutString(messagecode);
        if (reasoncode != null)
        {
            totalmessage += ": " + CLHSOutStringManager.s_Singleton.GetOutString(reasoncode);
        }

        // handle disconnect reason here
        ShowConnectionErrorMessage(totalmessage, OnConnectFailResult);
    }

    /// <summary>
    /// Stores msg before any filter and, for a multiplayer stage that has not reached the total
    /// result, clears the last infos and shows msg as an error key. Because the infos are cleared,
    /// confirming the box never reconnects. It either quits for "err_invalid_version" or goes back
    /// to the menus.
    /// </summary>
    public override void OnCustomAuthenticationFailed(string msg)
    {
        base.OnCustomAuthenticationFailed(msg);

        m_CustomAuthenticationFailMessage = msg;

        CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;
        if (CGNGame.s_Singleton.m_Value.m_BattleModeFramework != CLHSFrameworkBase.GetLastFramework())
        {
            return;
        }

        if(null == stageclient)
        {
            return;
        }

        if(!stageclient.IsMultiPlay())
        {
            return;
        }

        if (stageclient.m_Status == CGNStageBase.EStatus.STATUS_TOTALRESULT)
        {
            return;
        }

        ResetLastConnectedInfos();
        ShowConnectionErrorMessage(CLHSOutStringManager.s_Singleton.GetOutString(msg), OnConnectFailResult);
    }

    /// <summary>
    /// The player is resolved by network ID before the base handler runs, so the lookup sees the
    /// active players as they were before the disconnect. On the total result screen, losing either
    /// kicking team starts RematchStart(-1).
    /// </summary>
    protected override void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        CLHSNetworkPlayerBase disconnectedplayer = GetActivePlayerWithNetworkID(player.ID);
        
        base.OnPhotonPlayerDisconnected(player);

        CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;

        if(null == stageclient)
        {
            return;
        }

        if(!stageclient.IsMultiPlay())
        {
            return;
        }

        if(stageclient.m_Status == CGNStageBase.EStatus.STATUS_TOTALRESULT)
        {
             if(disconnectedplayer == stageclient.m_FirstKickTeam || disconnectedplayer == stageclient.m_LastKickTeam) 
            {
                stageclient.RematchStart(-1);
            }
        }
    }

    /// <summary>
    /// Turns computer control on or off for another player's team. A command that targets this
    /// player's own team is reported as an error and ignored. This assumes a stage client with
    /// m_MyKeeper set and a player that is a CGNTeam.
    /// </summary>
    protected override void AutoOnOffReceived(CLHSNetworkPlayerBase otherplayer, bool onoff)
    {
        CGNStageClient stageclient = CGNStageClient.s_Singleton.m_Value;

        if (null == stageclient)
        {
            return;
        }

        if(otherplayer == stageclient.m_MyKeeper.m_Owner)
        {
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "PACKET_AUTOONOFF: Auto command to myteam");
            return;
        }

        CGNTeam team = (CGNTeam)otherplayer;

        // m_ControlEnabled doubles as the AI switch: true calls AIOn and false calls AIOff, so the
        // flag and the AI state always change together here.
        team.m_ControlEnabled = onoff;
        if (team.m_ControlEnabled)
        {
            team.AIOn();
        }
        else
        {
            team.AIOff();
        }
    }
}
