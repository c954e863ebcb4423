/*
 * Runs the client side of the game store: each operation posts form-encoded parameters to its own
 * server script and applies the JSON reply to the shared save data and the character UI. The
 * constructor picks a base address by edition and derives every endpoint into static fields, so it
 * must run before any request. EnterStore must succeed first, because it stores the user index and
 * session id that CreateStoreParam adds to most later requests. Nearly every request coroutine
 * posts, waits, trims the reply, stops on an empty string, deserializes, reads "result" and treats
 * 0 as success. Codes 22 and 23 open error dialogs, 21 clears the login flag and reruns
 * EnterStore, and other codes map to per-operation UI callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Pathfinding.Serialization.JsonFx;
using ExitGames.Client.Photon;
using TALDELOR;

public class CGNTeamManager_WebStore : CGNTeamManagerBase
{
	/// <summary>
	/// Base address chosen in the constructor. Every other s_URL_ field is this string plus a
	/// script name, and they are static, so building a second instance overwrites them all for
	/// every instance.
	/// </summary>
	private static string s_URL;
	private static string s_URL_BasicInfo;
	private static string s_URL_ResetSex;
	private static string s_URL_InitSetting;
	private static string s_URL_ApplyUpgrade;
	private static string s_URL_ResetUpgrade;
	private static string s_URL_ChangeBackNumber;
	private static string s_URL_ChangeMyEquip;
	private static string s_URL_BuyItem;
	private static string s_URL_BuyOneTimeItem;
	private static string s_URL_UpdateAchievement;
	private static string s_URL_AwardAchievement;
	private static string s_URL_UpdateMyProfile;
	private static string s_URL_ChangeID;
	private static string s_URL_Purchase;
	private static string s_URL_CheckCoupon;
	private static string s_URL_ProcessCoupon;
	private static string s_URL_InviteFriend;
	private static string s_URL_SendGift;
	private static string s_URL_LikeConfirmed;
	private static string s_URL_GetMsgList;
	private static string s_URL_ConfirmMsg;
	private static string s_URL_CheckGlobalMsg;
	private static string s_URL_ConfirmGlobalMsg;
	private static string s_URL_FriendMatchCreate;
	private static string s_URL_FriendMatchDelete;
	private static string s_URL_FriendMatchFind;
	private static string s_URL_CardLottery;
	private static string s_URL_GetCardLotteryInfo;
	private static string s_URL_PowerupCard;
	private static string s_URL_ChangeCard;
	private static string s_URL_SellCard;
	private static string s_URL_SetSkillCards;
	private static string s_URL_DelSkillCards;
	private static string s_URL_UnlockCardSkill;
	private static string s_URL_CardShopSearch;
	private static string s_URL_CardShopSearchByIX;
	private static string s_URL_CardShopAdd;
	private static string s_URL_CardShopBuy;
	private static string s_URL_CardShopCancel;
	private static string s_URL_CheckCardShop;
	private static string s_URL_BlockMessage;
	private static string s_URL_IsMessageBlocked;
	private static string s_URL_GoldExchange;
	private static string s_URL_PaymentBonusCancel;
	private static string s_URL_SetRidiculeMessage;
	private static string s_URL_Unregister;
	private static string s_URL_SendInquiry;
	private static string s_URL_RollbackUnregister;
	private static string s_URL_SetCustomNickname;
	private static string s_URL_BuySpecialBoost;
	private static string s_URL_BuyHot7;

	/// <summary>
	/// Assigns every endpoint field. Until an instance has been built they are all null, so no
	/// request coroutine below can run before it.
	/// </summary>
	public CGNTeamManager_WebStore()
	{
		// The edition is the only input here: one edition gets one base and every other edition
		// shares the second.
		if(CGNCommon.s_Edition == CGNCommon.EEdition.ED_CHINA)
		{
			s_URL = "http://football.store.example/china/";
		}
		else
		{
			s_URL = "http://203.0.113.10/kakao/";
		}
		// Endpoint names are appended to the base, so changing the base moves every endpoint
		// together. The order of these assignments does not matter because each one reads only
		// s_URL.
		s_URL_BasicInfo = s_URL + "basicinfo3.php";
		s_URL_ResetSex = s_URL + "resetsex.php";
		s_URL_InitSetting = s_URL + "initsetting.php";
		s_URL_ApplyUpgrade = s_URL + "applyupgrade2.php";
		s_URL_ResetUpgrade = s_URL + "resetupgrade2.php";
		s_URL_ChangeBackNumber = s_URL + "changebacknumber.php";
		s_URL_ChangeMyEquip = s_URL + "changemyequip.php";
		s_URL_BuyItem = s_URL + "buyitem2.php";
		s_URL_BuyOneTimeItem = s_URL + "buyonetimeitem.php";
		s_URL_UpdateAchievement = s_URL + "updateachieve.php";
		s_URL_UpdateMyProfile = s_URL + "updateprofile.php";
		s_URL_AwardAchievement = s_URL + "rewardachieve.php";
		s_URL_ChangeID = s_URL + "changeuserid.php";
		s_URL_Purchase = s_URL + "cashapproval.php";
		s_URL_CheckCoupon = s_URL + "checkcoupon.php";
		s_URL_ProcessCoupon = s_URL + "applycoupon.php";
		s_URL_InviteFriend = s_URL + "invitegame.php";
		s_URL_SendGift = s_URL + "sendgift.php";
		s_URL_LikeConfirmed = s_URL + "like.php";
		s_URL_GetMsgList = s_URL + "getmsglist.php";
		s_URL_ConfirmMsg = s_URL + "confirmemo.php";
		s_URL_CheckGlobalMsg = s_URL + "checkglobalmemo.php";
		s_URL_ConfirmGlobalMsg = s_URL + "confirmglobalmemo.php";
		s_URL_FriendMatchCreate = s_URL + "friend_creategame.php";
		s_URL_FriendMatchDelete = s_URL + "friend_delgame.php";
		s_URL_FriendMatchFind = s_URL + "friend_getgame.php";
		s_URL_CardLottery = s_URL + "cardlottery.php";
		s_URL_GetCardLotteryInfo = s_URL + "getcardlotteryinfo.php";
		s_URL_PowerupCard = s_URL + "powerupcard.php";
		s_URL_ChangeCard = s_URL + "changecard.php";
		s_URL_SellCard = s_URL + "sellcard.php";
		s_URL_SetSkillCards = s_URL + "setskillcards.php";
		s_URL_DelSkillCards = s_URL + "delskillcards.php";
		s_URL_UnlockCardSkill = s_URL + "unlockcardskill.php";
		s_URL_CardShopSearch = s_URL + "shop_find.php";
		s_URL_CardShopSearchByIX = s_URL + "shop_findbyix.php";
		s_URL_CardShopAdd = s_URL + "shop_add.php";
		s_URL_CardShopBuy = s_URL + "shop_buy.php";
		s_URL_CardShopCancel = s_URL + "shop_cancel.php";
		s_URL_CheckCardShop = s_URL + "shop_result.php";
		s_URL_IsMessageBlocked = s_URL + "isblockmsg.php";
		s_URL_BlockMessage = s_URL + "setblockmsg.php";
		s_URL_GoldExchange = s_URL + "goldexchange.php";
		s_URL_PaymentBonusCancel = s_URL + "paymentbonuscancel.php";
		s_URL_SetRidiculeMessage = s_URL + "setridiculemsg2.php";
		s_URL_Unregister = s_URL + "secession.php";
		s_URL_SendInquiry = s_URL + "setinquiry.php";
		s_URL_RollbackUnregister = s_URL + "rbsecession.php";
		s_URL_SetCustomNickname = s_URL + "setcustomnickname.php";
		s_URL_BuySpecialBoost = s_URL + "buyspecialboost.php";
		s_URL_BuyHot7 = s_URL + "buyhot7.php";
	}

	/// <summary>
	/// Login guard. EnterStore sets it to true only at the very end of a fully parsed success, and
	/// returns at once while it is true. CheckInvalidSession on code 21 and a successful
	/// RollbackUnregister clear it before starting EnterStore again, so a failed or interrupted
	/// login can be retried.
	/// </summary>
	public static bool	s_BasicInfoSended = false;

	/// <summary>
	/// Dialog callback for the err_in_check message. It ignores which button was pressed. It
	/// returns to the char view when a stage client exists, otherwise it cancels the connection on
	/// the char UI, and if neither singleton exists it does nothing.
	/// </summary>
	protected void OnInCheckResult(CLHSUIDialog.EModalResult result)
	{
		if(CGNStageClient.s_Singleton.m_Value != null)
		{
			CGNStageClient.s_Singleton.m_Value.m_Owner.ReturnToCharView(true);
		}
		else if(CGNCharUI.s_Singleton.m_Value != null)
		{
			CGNCharUI.s_Singleton.m_Value.ConnectionCanceled();
		}
	}

	/// <summary>
	/// Same routing as OnInCheckResult, but CGNGame.GoMarket runs after it in every case, even when
	/// neither the stage client nor the char UI exists.
	/// </summary>
	protected void OnInvalidVersionResult(CLHSUIDialog.EModalResult result)
	{
		if(CGNStageClient.s_Singleton.m_Value != null)
		{
			CGNStageClient.s_Singleton.m_Value.m_Owner.ReturnToCharView(true);
		}
		else if(CGNCharUI.s_Singleton.m_Value != null)
		{
			CGNCharUI.s_Singleton.m_Value.ConnectionCanceled();
		}
		CGNGame.GoMarket();
	}

	/// <summary>
	/// Session check shared by most request coroutines. Only code 21 matches. The flag is cleared
	/// first so the new EnterStore does not stop at its own guard. That EnterStore is started on
	/// the master behaviour and not awaited, so the caller finishes while the login runs alongside
	/// it. Returning true tells the caller to stop handling the reply.
	/// </summary>
	private bool CheckInvalidSession(int result)
	{
		if(result == 21)
		{
			s_BasicInfoSended = false;
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(EnterStore()));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Callers run this before CheckInvalidSession. Only 22 and 23 match, each with its own
	/// localized message and callback, and the dialog closes through OnInvalidVersionResult or
	/// OnInCheckResult. Any other code, 21 included, returns false and leaves the dialog unshown.
	/// </summary>
	private bool CheckInvalidVersionAndCheck(int result)
	{
		CLHSOutStringManager osm = CLHSOutStringManager.s_Singleton;
		if(result == 22)
		{
			ShowConnectionErrorMessage(osm.GetOutString("err_invalid_version"), OnInvalidVersionResult);
			return true;
		}
		else if(result == 23)
		{
			ShowConnectionErrorMessage(osm.GetOutString("err_in_check"), OnInCheckResult);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reads the positional "ItemPrice" int array, which needs at least 16 entries. Costs sit at 0
	/// to 7 and the matching event flags 8 entries later. For example, on loop pass i = 1 the EXP
	/// boost cost comes from costs[3] and its flag from costs[11], and the rank boost cost from
	/// costs[6] and its flag from costs[14]. A missing key or short array throws into the caller's
	/// try block.
	/// </summary>
	private void SetupCostData(Dictionary<string, object> data)
	{
		int[] costs = (int[])data["ItemPrice"];

		CGNGame.s_Cost_OnetimeItemGold = costs[0];
		// Any positive value marks the event as on. Zero and negative values both turn it off.
		CGNGame.s_Event_OnetimeItem = costs[8] > 0 ? true : false;
		CGNGame.s_Cost_Hot7Gold_Current = costs[1];
		CGNGame.s_Event_Hot7 = costs[9] > 0 ? true : false;

		// Three tiers per boost type: EXP boost costs at 2 to 4 and rank boost costs at 5 to 7,
		// each with its flag at index + 8.
		for(int i = 0; i < 3; ++i)
		{
			CGNGame.s_Cost_EXPBoostEmblem[i] = costs[2 + i];
			CGNGame.s_Event_EXPBoost[i] = costs[10 + i] > 0 ? true : false;
			CGNGame.s_Cost_RankBoostEmblem[i] = costs[5 + i];
			CGNGame.s_Event_RankBoost[i] = costs[13 + i] > 0 ? true : false;
		}

		// The UI is told only after every cost and flag is written, so it never reads a
		// half-updated set.
		if(CGNCharUI.s_Singleton.m_Value != null)
		{
			CGNCharUI.s_Singleton.m_Value.CostDataReceived();
		}
	}

	/// <summary>
	/// Optional block. If "GameFactors" is absent, every CGNGameSetting value keeps what it held
	/// before. If present, it must hold four arrays in fixed order: skill ints, player values,
	/// computing ints and buff ints. Each must be long enough for the indices read below, or the
	/// cast or index throws into the caller's try block.
	/// </summary>
	private void SetupGameData(Dictionary<string, object> data)
	{
		if(data.ContainsKey("GameFactors"))
		{
			object[] gamesetting = (object[])data["GameFactors"];
			int[] gamesetting_skill = (int[])gamesetting[0];
			object[] gamesetting_player = (object[])gamesetting[1];
			int[] gamesetting_computing = (int[])gamesetting[2];
			int[] gamesetting_buff = (int[])gamesetting[3];

			CGNGameSetting.s_AddFreeItemDiv = gamesetting_skill[0];
			CGNGameSetting.s_AddFreeItemAdd = gamesetting_skill[1];
			CGNGameSetting.s_AddMaxItemDiv = gamesetting_skill[2];
			CGNGameSetting.s_AddMaxItemAdd = gamesetting_skill[3];

			CGNGameSetting.s_KickSpeedBase = System.Convert.ToDouble(gamesetting_player[0].ToString());
			CGNGameSetting.s_KickSpeedPow = System.Convert.ToDouble(gamesetting_player[1].ToString());
			CGNGameSetting.s_KickRadiusBase = System.Convert.ToDouble(gamesetting_player[2].ToString());
			CGNGameSetting.s_KickRadiusPow = System.Convert.ToDouble(gamesetting_player[3].ToString());
			CGNGameSetting.s_KeeperScaleBase = System.Convert.ToDouble(gamesetting_player[4].ToString());
			CGNGameSetting.s_KeeperScalePow = System.Convert.ToDouble(gamesetting_player[5].ToString());
			CGNGameSetting.s_KeeperRunSpeedBase = System.Convert.ToDouble(gamesetting_player[6].ToString());
			CGNGameSetting.s_KeeperRunSpeedPow = System.Convert.ToDouble(gamesetting_player[7].ToString());
			CGNGameSetting.s_KeeperJumpSpeedBase = System.Convert.ToDouble(gamesetting_player[8].ToString());
			CGNGameSetting.s_KeeperJumpSpeedPow = System.Convert.ToDouble(gamesetting_player[9].ToString());
			CGNGameSetting.s_KickSpeedPowerFactor = System.Convert.ToDouble(gamesetting_player[10].ToString());

		   	// These entries and the buff entries below are cast straight from int arrays, so the
		   	// server must send whole numbers for them.
		   	CGNGameSetting.s_ComputingSlowHawkEyeMaxZ = gamesetting_computing[0];
		   	CGNGameSetting.s_ComputingSlowHawkEyeSpeed = gamesetting_computing[1];
		   	CGNGameSetting.s_ComputingSlowNormalMaxZ = gamesetting_computing[2];
		   	CGNGameSetting.s_ComputingSlowNormalDOffDiv = gamesetting_computing[3];
		   	CGNGameSetting.s_ComputingSlowNormalMinDPos = gamesetting_computing[4];
		   	CGNGameSetting.s_ComputingSlowNormalMaxDPos = gamesetting_computing[5];
		   	CGNGameSetting.s_ComputingSlowNormalSpeedAdd = gamesetting_computing[6];
		   	CGNGameSetting.s_ComputingSlowNormalMinSpeed = gamesetting_computing[7];

		   	CGNGameSetting.s_BuffKickBoosterMul = gamesetting_buff[0];
		   	CGNGameSetting.s_BuffKickBoosterDiv = gamesetting_buff[1];
		   	CGNGameSetting.s_BuffSharpKickMul = gamesetting_buff[2];
		   	CGNGameSetting.s_BuffSharpKickDiv = gamesetting_buff[3];
		   	CGNGameSetting.s_BuffMagicHandMul = gamesetting_buff[4];
		   	CGNGameSetting.s_BuffMagicHandDiv = gamesetting_buff[5];
		}
	}

	/// <summary>
	/// Initial login and refresh of the whole profile. It does nothing while s_BasicInfoSended is
	/// true or the char UI is missing. It sends the raw user id without a session, because the
	/// session id comes from this reply. On success it fills the save data, inventory,
	/// achievements, server list, cost data and game settings, then sets the flag. Any failure
	/// opens the disconnect dialog through OnDisconnectedResult.
	/// </summary>
	public override IEnumerator EnterStore()
	{
		if(s_BasicInfoSended)
			yield break;
		if(CGNCharUI.s_Singleton.m_Value == null)
			yield break;
		// Captured before the wait, so the parsing below writes into this same save data object
		// even though the request takes several frames.
		CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

		StringBuilder getParams = new StringBuilder();
		getParams.AppendFormat("userID={0}", CLHSCommonDatum.s_UID);
		// Same fixed version value that CreateStoreParam, ChangeID and RollbackUnregister send, so
		// a change to it has to be made in all four places.
		getParams.AppendFormat("&ver={0}", 16777217);
		getParams.AppendFormat("&new={0}", 1);

		// The loading text is set for the request and cleared as soon as the reply arrives, before
		// any success or error handling.
		CGNGame.s_CustomLoadingProgressMsg = CLHSOutStringManager.s_Singleton.GetOutString("inenterstore");
		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		// Waiting on the nested coroutine suspends EnterStore until WWWPost has filled postresult.
		// The wait sits outside the try block because C# forbids yield return inside a try that
		// has a catch, while yield break is allowed there.
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_BasicInfo, getParams.ToString())));
		CGNGame.s_CustomLoadingProgressMsg = string.Empty;
		
		string resultGet = postresult.m_ResultStr.Trim();
		// An empty or whitespace-only reply counts as a lost connection, not as a server error
		// code.
		if(string.IsNullOrEmpty(resultGet))
		{
			ShowConnectionErrorMessage(string.Empty, OnDisconnectedResult);
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, System.Object> data = (Dictionary<string, object>)reader.Deserialize();
			CLHSOutStringManager osm = CLHSOutStringManager.s_Singleton;
			// A reply that parses but has no "result" key gets the same disconnect dialog as an
			// empty reply.
			if(data.ContainsKey("result") == false)
			{
				ShowConnectionErrorMessage(string.Empty, OnDisconnectedResult);
				yield break;
			}

			// The unboxing cast needs the deserializer to produce an int. Any other numeric type
			// throws and reaches the catch at the end, which also opens the disconnect dialog.
			int result = (int)data["result"];
			if(result != 0)
			{
				// Only 22 and 23 are taken out here. Code 21 is not passed to CheckInvalidSession
				// in this method, so it reaches the default branch like any other unknown code.
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				switch(result)
				{
				// The English text goes to the error log, and the player sees the localized
				// err_blocked dialog.
				case 1: // blocked user
					{
						CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "You are blocked");
						ShowConnectionErrorMessage(osm.GetOutString("err_blocked"), OnDisconnectedResult);
						yield break;
					}
				// The char UI handles this case itself, so no dialog is shown here, and
				// s_BasicInfoSended stays false.
				case 50:
					{
						// 탈퇴완료
						CGNCharUI.s_Singleton.m_Value.AlreadyUnregistered();
					}
					yield break;
				// Any other non-zero code is logged with its number and shown as the generic
				// err_unknown dialog.
				default:
					CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "EnterStore Failed: {0}", result);
					ShowConnectionErrorMessage(osm.GetOutString("err_unknown"), OnDisconnectedResult);
					yield break;
				}
			}

			// These five top-level keys are required. A missing key or wrong type throws, so the
			// profile is left partly written and the flag stays false.
			object[] userdata = (object[])data["userData"];
			object[] inven = (object[])data["Invens"];
			object[] achievement = (object[])data["Achieve"];
			object[] servers = (object[])data["server"];
			Dictionary<string, object> carddata = (Dictionary<string, object>)data["CardInven"];

			// userData entries 0 and 1 are dictionaries holding a "value" field. They go through
			// ToString and ToInt64 so that both int and long boxing parse.
			CLHSNetworkPlayerManagerBase.s_MyUserIndex = System.Convert.ToInt64(((Dictionary<string, object>)userdata[0])["value"].ToString());
			CGNGame.LoadUserData();
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				// Copies the static volume and stat-view settings into the char UI controls, but
				// only when the char UI exists.
				CGNCharUI.s_Singleton.m_Value.m_EffectVolumeSlider.m_Component.value = CGNSaveData.s_EffectVolume;
				CGNCharUI.s_Singleton.m_Value.m_MusicVolumeSlider.m_Component.value = CGNSaveData.s_MusicVolume;
				CGNCharUI.s_Singleton.m_Value.SetStatViewType(CGNSaveData.s_ShowStatViewWithBar);
			}

			// Stored in the static field that CreateStoreParam reads, so every later store request
			// carries this session.
			CLHSNetworkPlayerManagerBase.s_MySessionID = System.Convert.ToInt64(((Dictionary<string, object>)userdata[1])["value"].ToString());
			SessionIDReiceived();

			ECPNManager.s_UserID = CLHSNetworkPlayerManagerBase.s_MyUserIndex.ToString();
			// userData[3] is an int pair: index 0 is the sex enum value and index 1 is the back
			// number.
			savedata.m_Sex = (CGNSaveData.ESex)((int[])userdata[3])[0];
			savedata.m_BackNumber = ((int[])userdata[3])[1];
			// userData[4] is a Unix timestamp, sent as a number or string and parsed from its text
			// form.
			savedata.m_LastGameTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(userdata[4].ToString());
			// The nickname arrives encrypted. A decryption failure gives an empty nickname instead
			// of aborting the whole login.
			try
			{
				savedata.m_NickName = m_AES.AESDecrypt256((string)userdata[5]);
			}
			catch
			{
				savedata.m_NickName = string.Empty;
			}
			savedata.m_NickFont = (string)userdata[6];
			// Portrait code is a direct int. The portrait URL after it is encrypted and falls back
			// to empty the same way as the nickname.
			savedata.m_PortraitCode = (int)userdata[7];
			try
			{
				savedata.m_PortraitURL = m_AES.AESDecrypt256((string)userdata[8]);
			}
			catch
			{
				savedata.m_PortraitURL = string.Empty;
			}
			// Gold and EXP are plain ints at fixed positions. A null at these positions throws,
			// because the unboxing cast does not accept null.
			savedata.m_Gold = (int)userdata[10];
			savedata.m_EXP = (int)userdata[11];
			// 업데이트 요청: servu측에서 레벨데이터가 없다
			savedata.m_Level = (int)userdata[14];
			// userData[15] is an int triple: power level, agility level, and unspent stat points.
			savedata.m_PowerLevel = ((int[])userdata[15])[0];
			savedata.m_AgilityLevel = ((int[])userdata[15])[1];
			savedata.m_AddStatPoint = ((int[])userdata[15])[2];
			// 대안: 레벨을 우리측에서 계산한다
			savedata.m_Level = CGNSaveData.GetLevelFromEXP((int)savedata.m_EXP);
			savedata.m_NumWin = (int)userdata[16];
			savedata.m_NumLose = (int)userdata[17];
			savedata.m_NumDraw = (int)userdata[18];
			savedata.m_NumAbandon = (int)userdata[19];
			savedata.m_NumMultiplayGames = (int)userdata[20];
			savedata.m_NumSerialWins = (int)userdata[21];

			// userData[22] holds five packed equipment values in the slot order SendMyEquips
			// sends: body, head, hair, gloves, shoes. DecodePartEquip splits each into item id and
			// variation, the reverse of GetEncodedEquip.
			int[] itemdata = (int[])userdata[22];
			for(int i = 0; i < 5; i++)
			{
				short itemid, itemvar;
				CGNShopItem.DecodePartEquip(out itemid, out itemvar, itemdata[i]);
				savedata.m_aPartItemIndices[i] = itemid;
				savedata.m_aPartItemVariations[i] = itemvar;
			}
			// userData[23] to [26] are the four one-time item counters, the same four slots that
			// BuyDiscountedPotions and ProcessCommonRewardPacket add to.
			for(int i = 0; i < 4; i++)
			{
				savedata.m_aOneTimeItems[i] = (int)userdata[23 + i];
			}
			// Any non-zero value means a like was already sent, so the char UI is switched to that
			// state at once.
			int likesent = (int)userdata[27];
			if(likesent != 0)
			{
				CGNCharUI.s_Singleton.m_Value.AlreadyLiked();
			}
			// From here on several fields may be null, and each of those has an explicit fallback:
			// 0 for counters and DateTime.MinValue for buy times.
			savedata.m_Emblem = userdata[28] == null ? 0 : (int)userdata[28];
			savedata.m_NumSerialLoses = (int)(userdata[29] == null ? 0 : userdata[29]);
			try
			{
				// A null entry gives an empty message without trying to decrypt. A value that
				// fails to decrypt also gives empty.
				savedata.m_CustomRidiculeMessage = userdata[30] == null ? string.Empty : m_AES.AESDecrypt256((string)userdata[30]);
			}
			catch
			{
				savedata.m_CustomRidiculeMessage = string.Empty;
			}
			// Positive counts as true, so 0 and negative both mean false for the payment bonus,
			// block-message and time-bonus flags.
			bool showpaymentbonus = (int)userdata[31] > 0 ? true : false;
			int dailybonus = (int)userdata[32];
			bool blockmsg = (int)userdata[35] > 0 ? true : false;
			int numinvite = (int)userdata[36];
			int numinviteconnect = (int)userdata[37];
			// Invite counters go straight to the UI and are not stored in the save data.
			CGNCharUI.s_Singleton.m_Value.SetNumFriendInviteAndConnect(numinvite, numinviteconnect);
			savedata.m_GameCounter = userdata[38] != null ? (int)userdata[38] : 0;
			bool timebonus = (int)userdata[39] > 0 ? true : false;
			string customnn = (string)userdata[40];
			savedata.m_EXPBoostCounter = (int)(userdata[41] != null ? userdata[41] : 0);
			savedata.m_EXPBoostValue = (int)(userdata[42] != null ? userdata[42] : 0);
			// A null buy time becomes DateTime.MinValue. That value is far in the past, so code
			// comparing against it sees an old purchase.
			savedata.m_EXPBoostBuyTime = userdata[43] != null ? CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(userdata[43].ToString()) : DateTime.MinValue;
			savedata.m_RankBoostCounter = userdata[44] != null ? (int)userdata[44] : 0;
			savedata.m_RankBoostValue = (int)(userdata[45] != null ? userdata[45] : 0);
			savedata.m_RankBoostBuyTime = userdata[46] != null ? CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(userdata[46].ToString()) : DateTime.MinValue;
			savedata.m_Fatigue = (int)(userdata[47] != null ? userdata[47] : 0);
			// This timestamp has no null fallback, unlike the boost fields above. A null here
			// throws and sends the whole login to the disconnect dialog.
			CGNSaveData.s_StaticRidiculeMessageTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(userdata[48].ToString());

			// 로긴 정보를 얻은 다음 맨 처음 CharUI고 다일보너스인 경우 해당 메시지를 화면에 띄운다.
			if(dailybonus == 1)
			{
				// Chooses which message the char view shows next. Daily bonus codes 1 and 2 take
				// precedence over the time bonus. For example, dailybonus 0 with timebonus true
				// gives "timebonus", and dailybonus 2 gives "dailybonusandgold" whatever the time
				// bonus flag is.
				CGNGame.s_Singleton.m_Value.m_CharViewFramework.m_ShowDailyBonusMessageWhenCharUIShow = "dailybonus";
			}
			else if(dailybonus == 2)
			{
				CGNGame.s_Singleton.m_Value.m_CharViewFramework.m_ShowDailyBonusMessageWhenCharUIShow = "dailybonusandgold";
			}
			else if(timebonus == true)
			{
				CGNGame.s_Singleton.m_Value.m_CharViewFramework.m_ShowDailyBonusMessageWhenCharUIShow = "timebonus";
			}
			CGNCharUI.s_Singleton.m_Value.m_BlockMessageCheck.m_Component.value = blockmsg;
			CGNCharUI.s_Singleton.m_Value.m_ShowPaymentBonusUI = showpaymentbonus;

			// The social nickname changes only when the custom nickname decrypts to a non-empty
			// string. A decryption failure is swallowed, and the previous social nickname stays.
			if(string.IsNullOrEmpty(customnn) == false)
			{
				try
				{
					string decoded = m_AES.AESDecrypt256(customnn);
					if(string.IsNullOrEmpty(decoded) == false)
					{
						CGNCharUI.s_Singleton.m_Value.m_SocialNickname = decoded;
					}
				}
				catch
				{
				}
			}

			// The inventory is rebuilt from scratch on every login. Each entry is an int array
			// whose element 1 is the item id and element 2 the remaining days. A null or empty
			// "Invens" leaves the item list empty.
			savedata.m_MyItems.Clear();
			if(inven != null && inven.Length > 0)
			{
				for(int i = 0; i < inven.Length; ++i)
				{
					int[] one = (int[])inven[i];
					int itemid = one[1];
					int days = one[2];
					// The casts run unchecked by default in C#, so ids above 65535 or day counts
					// outside the short range wrap instead of throwing. For example, 70000 becomes
					// 4464.
					savedata.m_MyItems.Add(CGNSaveData.EncodeMyItem((ushort)itemid, (short)days));
				}
			}

			// Each achievement entry is a pair: a name, then an int array with at least five
			// values. Names the manager does not know are skipped. The values pass through a
			// single reused five-element buffer, so any extra values in the server array are
			// ignored.
			CLHSAchievementManager aman = CGNGame.s_Singleton.m_Value.m_AchievementManager;
			int[] intarr = new int[5];
			for(int i = 0; i < achievement.Length; ++i)
			{
				object[] achdata = (object[])achievement[i];

				CLHSAchievementBase ach = aman.GetAchievement((string)achdata[0]);
				if(ach == null)
					continue;
				int[] dataarr = (int[])achdata[1];
				for(int j = 0; j < 5; ++j)
				{
					intarr[j] = dataarr[j];
				}
				// After import, ApplyChanges runs. SendChangedAchievements makes the same call
				// once the server accepts an update.
				ach.ImportFromIntArray(intarr, 0);
				ach.ApplyChanges();
			}

			// The server address list is replaced, not merged. GetMessageList refreshes it the
			// same way.
			m_ServerIPs.Clear();
			for(int i = 0; i < servers.Length; ++i)
			{
				m_ServerIPs.Add((string)servers[i]);
			}

			// Cost and game data come last. If either throws, the flag below is never set and the
			// disconnect dialog appears even though most fields were already written.
			SetupCostData(data);
			SetupGameData(data);
			
		   // Set only here, after every field parsed, so any earlier exception leaves the login
		   // retryable.
		   s_BasicInfoSended = true;
		   CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_CHARVIEW);
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in EnterStore: {0}", excep.ToString());
			ShowConnectionErrorMessage(string.Empty, OnDisconnectedResult);
		}
	}

	/// <summary>
	/// Common prefix for session-based requests: session id, user index and the fixed version. It
	/// has no leading '&amp;', so callers always append "&amp;key=value" pairs. The values are not
	/// escaped, which works because all three are numbers. They are only meaningful after
	/// EnterStore has stored them.
	/// </summary>
	StringBuilder CreateStoreParam()
	{
		StringBuilder getParams = new StringBuilder();
		getParams.AppendFormat("sessionID={0}", CLHSNetworkPlayerManagerBase.s_MySessionID);
		getParams.AppendFormat("&userID={0}", CLHSNetworkPlayerManagerBase.s_MyUserIndex);
		getParams.AppendFormat("&ver={0}", 16777217);
		return getParams;
	}
	
	/// <summary>
	/// One entry point with two server scripts. Ids below 30000 are equipment and go to the buyitem
	/// script with a duration type. Ids from 30000 up are one-time items and go to the one-time
	/// script with four id/count pairs. For example, itemid 30002 with num 3 sends itemID1=30002
	/// and itemNum1=3, with the other three pairs zero.
	/// </summary>
	public override IEnumerator BuyItem(short itemid, int num, CGNShopBuyable.EDuration duration)
	{
		StringBuilder getParams = CreateStoreParam();
		if(itemid < 30000)
		{
			// 장착가능한 아이템
			getParams.AppendFormat("&itemList={0}", itemid);
			getParams.AppendFormat("&durType={0}", (int)duration);
			getParams.AppendFormat("&discount={0}", 0);

			CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
			yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_BuyItem, getParams.ToString())));
			// An empty reply ends without calling any UI method. The caller receives no success or
			// failure callback in this case.
			string resultGet = postresult.m_ResultStr.Trim();
			if(string.IsNullOrEmpty(resultGet))
				yield break;

			try
			{
				CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
				JsonReader reader = new JsonReader(resultGet);
				Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
				if(data.ContainsKey("result") == false)
				{
					yield break;
				}

				int result = (int)data["result"];
				if(result == 0)
				{
					// 결과: 정상적으로 처리한 건
					savedata.m_Emblem = (int)data["emblem"];
					savedata.m_Gold = (int)data["gold"];
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						// The code passed on is always 0 here, cast to the packet return-code
						// enum, together with the new wallet totals.
						CGNCharUI.s_Singleton.m_Value.ProcessBuyResult((CGNPacket.EReturnCode)result, itemid, num, duration, (int)savedata.m_Emblem, (int)savedata.m_Gold);
					}
				}
				else
				{
					// 결과: 실패
					if(CheckInvalidVersionAndCheck(result) == true)
						yield break;
					if(CheckInvalidSession(result) == true)
						yield break;
					
					// Code 6 opens the not-enough-gold dialog and passes the UI member to run
					// after a gold exchange. Code 24 opens the not-enough-emblem dialog. Other
					// codes produce no UI callback.
					if(result == 6)
					{
						// 잔액이 부족합니다.
						if(CGNCharUI.s_Singleton.m_Value != null)
						{
							CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.m_ShowingUIAfterGoldExchange);
						}
					}
					else if(result == 24)
					{
						// 엠블렘 부족
						if(CGNCharUI.s_Singleton.m_Value != null)
						{
							CGNCharUI.s_Singleton.m_Value.ShowNoEmblemDlg(CGNCharUI.s_Singleton.m_Value.m_ShowingUIAfterPurchase);
						}
					}
				}
			}
			catch(System.Exception excep)
			{
				CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in BuyItem: {0}", excep.ToString());
			}
		}
		else
		{
			// 소모성 아이템
			getParams.AppendFormat("&itemID1={0}", itemid);
			getParams.AppendFormat("&itemNum1={0}", num);
			getParams.AppendFormat("&itemID2={0}", 0);
			getParams.AppendFormat("&itemNum2={0}", 0);
			getParams.AppendFormat("&itemID3={0}", 0);
			getParams.AppendFormat("&itemNum3={0}", 0);
			getParams.AppendFormat("&itemID4={0}", 0);
			getParams.AppendFormat("&itemNum4={0}", 0);
			getParams.AppendFormat("&discount={0}", 0);

			CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
			yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_BuyOneTimeItem, getParams.ToString())));
			string resultGet = postresult.m_ResultStr.Trim();
			if(string.IsNullOrEmpty(resultGet))
				yield break;

			try
			{
				CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
				JsonReader reader = new JsonReader(resultGet);
				Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
				if(data.ContainsKey("result") == false)
				{
					yield break;
				}
				int result = (int)data["result"];
				if(result == 0)
				{
					// 결과: 정상적으로 처리한 건
					savedata.m_Gold = (int)data["gold"];
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ProcessBuyResult((CGNPacket.EReturnCode)result, itemid, num, duration, (int)savedata.m_Emblem, (int)savedata.m_Gold);
					}
				}
				else
				{
					// 결과: 실패
					if(CheckInvalidVersionAndCheck(result) == true)
						yield break;
					if(CheckInvalidSession(result) == true)
						yield break;
					
					if(result == 6)
					{
						// 잔액이 부족합니다.
						if(CGNCharUI.s_Singleton.m_Value != null)
						{
							CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.m_ShowingUIAfterGoldExchange);
						}
					}
				}
			}
			catch(System.Exception excep)
			{
				CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in BuyItem: {0}", excep.ToString());
			}
		}
	}

	/// <summary>
	/// Packs one slot's item index and variation into a single int with EncodePartEquip. EnterStore
	/// reverses this with DecodePartEquip.
	/// </summary>
	int GetEncodedEquip(CGNSaveData savedata, int index)
	{
		return CGNShopItem.EncodePartEquip((short)savedata.m_aPartItemIndices[index], (short)savedata.m_aPartItemVariations[index]);
	}

	/// <summary>
	/// Undo path for a failed equipment save. When not quitting and the char UI exists, it copies
	/// the committed parts from the game save data back into the caller's working copy, re-equips
	/// them, and goes to the main title.
	/// </summary>
	void GoSendMyEquipsFailedAndMainTitle(CGNSaveData savedata, bool quiting)
	{
		if(quiting)
			return;
		if(CGNCharUI.s_Singleton.m_Value != null)
		{
			// The copy runs from the committed game save data into the working copy, which throws
			// away the unsaved edits.
			savedata.CopyPartsDataFrom(CGNGame.s_Singleton.m_Value.m_SaveData);
			CGNCharUI.s_Singleton.m_Value.EquipCurrentParts();
			CGNCharUI.s_Singleton.m_Value.m_Owner.GoMainTitle(true);
		}
	}

	/// <summary>
	/// savedata is a working copy separate from the game save data. Success copies its parts into
	/// the game save data, and every failure copies the committed parts back over it. With quiting
	/// set, the commit still happens but no UI call is made.
	/// </summary>
	public override IEnumerator SendMyEquips(CGNSaveData savedata, bool quiting)
	{
		StringBuilder getParams = CreateStoreParam();
		// Slot indices 0 to 4 map to body, head, hair, gloves and shoes. This is the same order
		// EnterStore decodes userData[22] into.
		getParams.AppendFormat("&bodyItem={0}", GetEncodedEquip(savedata, 0));
		getParams.AppendFormat("&headItem={0}", GetEncodedEquip(savedata, 1));
		getParams.AppendFormat("&hairItem={0}", GetEncodedEquip(savedata, 2));
		getParams.AppendFormat("&glovesItem={0}", GetEncodedEquip(savedata, 3));
		getParams.AppendFormat("&shoseItem={0}", GetEncodedEquip(savedata, 4));

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_ChangeMyEquip, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();

		if(string.IsNullOrEmpty(resultGet))
		{
			GoSendMyEquipsFailedAndMainTitle(savedata, quiting);
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				GoSendMyEquipsFailedAndMainTitle(savedata, quiting);
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// The commit comes before the quitting check, so the game save data matches the
				// server even while the game is shutting down.
				CGNGame.s_Singleton.m_Value.m_SaveData.CopyPartsDataFrom(savedata);

				if(quiting)
					yield break;
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_SENDMYEQUIPS);
				}
			}
			else
			{
				GoSendMyEquipsFailedAndMainTitle(savedata, quiting);
			}
		}
		catch(System.Exception excep)
		{
			GoSendMyEquipsFailedAndMainTitle(savedata, quiting);
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SendMyEquips: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Sends the requested power and agility values, and on success takes the resulting levels from
	/// the reply. Every outcome except version and session codes ends in a MODE_APPLYUPGRADE
	/// refresh, so the UI redraws from whatever the save data now holds. On failure the save data
	/// is unchanged.
	/// </summary>
	public override IEnumerator ApplyUpgrade(int power, int agility)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&power={0}", power);
		getParams.AppendFormat("&agility={0}", agility);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_ApplyUpgrade, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
				savedata.m_PowerLevel = (int)data["powerLevel"];
				savedata.m_AgilityLevel = (int)data["agilityLevel"];
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_APPLYUPGRADE);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;
				
				if(result == 10)
				{
					CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_APPLYUPGRADE);
					}
				}
				else
				{
					// 결과: 주어진 정보가 잘못됨
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_APPLYUPGRADE);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in ApplyUpgrade: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// The reply carries no values, so on success the requested sex and back number are stored
	/// locally as sent.
	/// </summary>
	public override IEnumerator ApplyInitSetting(CGNSaveData.ESex sex, int backnumber)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&sex={0}", (int)sex);
		getParams.AppendFormat("&backNum={0}", backnumber);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_InitSetting, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
				savedata.m_Sex = sex;
				savedata.m_BackNumber = backnumber;
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_INITSETTING);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in ApplyInitSetting: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Sends only the common parameters. On success, gold and both stat levels come from the reply.
	/// Code 6 opens the not-enough-gold dialog.
	/// </summary>
	public override IEnumerator ResetUpgrade()
	{
		StringBuilder getParams = CreateStoreParam();

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_ResetUpgrade, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
				savedata.m_Gold = (int)data["gold"];
				savedata.m_PowerLevel = (int)data["powerLevel"];
				savedata.m_AgilityLevel = (int)data["agilityLevel"];
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_RESETUPGRADE);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;

				if(result == 6)
				{
					// 잔액이 부족합니다.
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.m_ShowingUIAfterGoldExchange);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in ResetUpgrade: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// On success the gold and the back number both come from the reply, not from the argument. On
	/// code 6 the not-enough-gold dialog gets ShowChangeBacknumberUI to run afterwards.
	/// </summary>
	public override IEnumerator ChangeBackNumber(int backnumber)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&backNum={0}", backnumber);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_ChangeBackNumber, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
				savedata.m_Gold = (int)data["gold"];
				savedata.m_BackNumber = (int)data["backNumber"];
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_CHANGEBACKNUMBER);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;

				if(result == 6)
				{
					// 잔액이 부족합니다.
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.ShowChangeBacknumberUI);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in ChangeBackNumber: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Sends the request and waits for it, but never reads the reply.
	/// </summary>
	public override IEnumerator ResetSex()
	{
		StringBuilder getParams = CreateStoreParam();

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_ResetSex, getParams.ToString())));
	}
	
	public override void SessionIDReiceived()
	{
	}
	
	public override bool ProcessStoreResponse(OperationResponse operationResponse)
	{
		return true;
	}

	/// <summary>
	/// Sends one request per changed achievement, one after another, reusing one result object and
	/// one five-int buffer. CheckChanged runs on each achievement before the skip test. An empty
	/// reply ends the whole coroutine. A missing result or a version or session code stops the
	/// loop, leaving later achievements unsent. Other error codes and exceptions are logged, and
	/// the loop moves on to the next achievement.
	/// </summary>
	public override IEnumerator SendChangedAchievements()
	{
		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		CLHSAchievementManager aman = CGNGame.s_Singleton.m_Value.m_AchievementManager;

		int[] achdata = new int[5];
		for(int i = 0; i < aman.m_Achievements.Count; ++i)
		{
			CLHSAchievementBase ach = aman.m_Achievements[i];
			ach.CheckChanged();
			if(ach.m_Changed == false)
				continue;
			ach.ExportToIntArray(achdata, 0);

			StringBuilder getParams = CreateStoreParam();
			getParams.Append("&ver=1");
			getParams.AppendFormat("&name={0}", ach.m_Name);
			// The five exported values are joined with commas, for example "&data=3,0,1,0,0".
			getParams.AppendFormat("&data={0},{1},{2},{3},{4}", achdata[0], achdata[1], achdata[2], achdata[3], achdata[4]);

			yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_UpdateAchievement, getParams.ToString())));
			string resultGet = postresult.m_ResultStr.Trim();
			if(string.IsNullOrEmpty(resultGet))
				yield break;

			try
			{
				JsonReader reader = new JsonReader(resultGet);
				Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
				if(data.ContainsKey("result") == false)
				{
					CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Achievement {0} send failed.", ach.m_Name);
					break;
				}

				// Only a 0 result applies the change. Any failure leaves the achievement marked
				// changed, so a later call finds it again.
				int result = (int)data["result"];
				if(result == 0)
				{
					// 결과: 정상적으로 처리한 건
					ach.ApplyChanges();
				}
				else
				{
					// 결과: 실패
					if(CheckInvalidVersionAndCheck(result) == true)
						break;
					if(CheckInvalidSession(result) == true)
						break;
					CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Achievement {0} send failed.", ach.m_Name);
				}
			}
			catch(System.Exception excep)
			{
				CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SendChangedAchievements: {0}", excep.ToString());
				CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Achievements send failed.");
			}
		}
	}

	/// <summary>
	/// The nickname and portrait URL are encrypted and then URL-escaped, because the ciphertext may
	/// contain characters that would break the form encoding. The font and portrait code go raw.
	/// otherID comes from the char UI's social account object and is empty when that object is
	/// null. On success, emblem and gold come from the "EB" and "GD" keys.
	/// </summary>
	public override IEnumerator SendMyProfile(string nick, string nickfont, int portraitcode, string portraiturl)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&nick={0}", WWW.EscapeURL(m_AES.AESEncrypt256(nick)));
		getParams.AppendFormat("&font={0}", nickfont);
		getParams.AppendFormat("&port={0}", portraitcode);
		getParams.AppendFormat("&prurl={0}", WWW.EscapeURL(m_AES.AESEncrypt256(portraiturl)));
		string otherid;
		if(CGNCharUI.s_Singleton.m_Value.m_Kakao != null)
		{
			otherid = CGNCharUI.s_Singleton.m_Value.m_Kakao.m_OtherID;
		}
		else
		{
			otherid = string.Empty;
		}
		getParams.AppendFormat("&otherID={0}", otherid);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_UpdateMyProfile, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.UpdateMyProfileFailed();
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.UpdateMyProfileFailed();
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
				savedata.m_Emblem = (int)data["EB"];
				savedata.m_Gold = (int)data["GD"];
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_UPDATEMYPROFILE);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				// Unlike most callers, the return value is ignored here, so after a session
				// restart UpdateMyProfileFailed still runs.
				CheckInvalidSession(result);

				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.UpdateMyProfileFailed();
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SendMyProfile: {0}", excep.ToString());
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.UpdateMyProfileFailed();
			}
		}
	}

	/// <summary>
	/// Applies the shared reward format. AGP is [gold, emblem] and both values are added to the
	/// wallet. AIT lists item indices, and entries of 0 or less are skipped, as are items already
	/// owned. AOT is added slot by slot to the one-time counters, so it must not be longer than
	/// m_aOneTimeItems. For example, AGP [100,2], AIT [0,15] and AOT [1,0,0,0] add 100 gold and 2
	/// emblems, item 15 if not owned, and 1 to the first counter.
	/// </summary>
	private void ProcessCommonRewardPacket(Dictionary<string, object> data, EMode mode)
	{
		int[] rewards = (int[])data["AGP"];
		int[] items = (int[])data["AIT"];
		int[] onetimeitems = (int[])data["AOT"];

		CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
		CGNShopItemManager psm = CGNShopItemManager.s_Singleton.m_Value;

		savedata.m_Gold += rewards[0];
		savedata.m_Emblem += rewards[1];
		
		for(int i = 0; i < items.Length; i++)
		{
			int itemindex = items[i];
			if(itemindex <= 0)
				continue;

			if(savedata.IsItemOwned(itemindex) == false)
			{
				// 기한없이 가지고 있는 아이템
				savedata.m_MyItems.Add(CGNSaveData.EncodeMyItem((ushort)itemindex, -1));
			}
		}

		for(int i = 0; i < onetimeitems.Length; i++)
		{
			savedata.m_aOneTimeItems[i] += onetimeitems[i];
		}

		// The refresh mode is the caller's, and the reward popup receives the arrays as received,
		// including entries that were skipped above.
		if(CGNCharUI.s_Singleton.m_Value != null)
		{
			CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(mode);
			CGNCharUI.s_Singleton.m_Value.ShowReward(rewards[0], rewards[1], items, onetimeitems);
		}
	}

	/// <summary>
	/// On success, the local achievement's remaining award count is set to 0 before the reward is
	/// applied. If the name is unknown, only the reward is applied. A non-CGNAchievementBase
	/// achievement makes the cast throw, and the catch logs it without applying the reward.
	/// </summary>
	public override IEnumerator AwardAchievement(string achname, bool postbonus)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&name={0}", achname);
		getParams.AppendFormat("&postbonus={0}", postbonus ? 1 : 0);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_AwardAchievement, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				CGNAchievementBase ach = (CGNAchievementBase)CGNGame.s_Singleton.m_Value.m_AchievementManager.GetAchievement(achname);
				if(ach != null)
				{
					ach.m_CurrentData.m_RemainedAwardCount = 0;
				}
				ProcessCommonRewardPacket(data, EMode.MODE_AWARDACHIEVEMENT);
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in AwardAchievement: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Does not use CreateStoreParam: it identifies the user by the old id with the fixed version,
	/// and no session is sent. Results 0 and 1 both count as success. Every other failure,
	/// including empty or unparsable replies, calls ChangeIDFailed with both ids.
	/// </summary>
	public override IEnumerator ChangeID(string oldid, string newid)
	{
		StringBuilder getParams = new StringBuilder();
		getParams.AppendFormat("userID={0}", oldid);
		getParams.AppendFormat("&ver={0}", 16777217);
		getParams.AppendFormat("&newID={0}", newid);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_ChangeID, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.ChangeIDFailed(oldid, newid);
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.ChangeIDFailed(oldid, newid);
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0 || result == 1)
			{
				// 결과: 정상적으로 처리한 건
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.ChangeIDSuccess(oldid, newid);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;

				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.ChangeIDFailed(oldid, newid);
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in ChangeID: {0}", excep.ToString());
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.ChangeIDFailed(oldid, newid);
			}
		}
	}

	/// <summary>
	/// Sends the billing signature and purchase data URL-escaped. On success the emblem comes from
	/// "Emblem", not the "EB" key used elsewhere, gold comes from "GD", and the skill system is
	/// rebuilt from "skills". This method does not call the version or session checks, so codes 21
	/// to 23 fall into the generic failure branch.
	/// </summary>
	public override IEnumerator ProcessPurchase(CLHSBillingBase.CBillingInfo billinfo)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&signature={0}", WWW.EscapeURL(billinfo.m_Signature));
		getParams.AppendFormat("&respondata={0}", WWW.EscapeURL(billinfo.m_PurchaseData));
		
		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_Purchase, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.PurchaseConfirmFailed(billinfo, false);
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.PurchaseConfirmFailed(billinfo, false);
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
				savedata.m_Emblem = (int)data["Emblem"];
				savedata.m_Gold = (int)data["GD"];
				savedata.m_SkillSystem.ImportFromIntArray((int[])data["skills"]);
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_PURCHASE);
					CGNCharUI.s_Singleton.m_Value.PurchaseConfirmed(billinfo, true);
				}
			}
			else
			{
				// Code 1 confirms with false, and -100 fails with true. Every other code, like
				// empty replies and exceptions, fails with false.
				if(result == 1)
				{
					// 이미 처리된 결과
					CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "Purchasing {0} is already purchased.", billinfo.m_ItemCode);
					CGNCharUI.s_Singleton.m_Value.PurchaseConfirmed(billinfo, false);
				}
				else if(result == -100)
				{
					// 결과: 정상적인 결과가 아님
					CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Purchasing {0} is invalid: {1}.", billinfo.m_ItemCode, result);
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.PurchaseConfirmFailed(billinfo, true);
					}
				}
				else
				{
					// 그냥 결제 실패
					CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Purchasing {0} is failed: {1}.", billinfo.m_ItemCode, result);
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.PurchaseConfirmFailed(billinfo, false);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Exception is evoked in purchasing {0}: {1}", billinfo.m_ItemCode, excep.ToString());
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.PurchaseConfirmFailed(billinfo, false);
			}
		}
	}
	
	/// <summary>
	/// Local failures (empty reply, no result key, exception) report the fixed code 6 to
	/// ProcessCouponFailed. Server failures report the server's own code. Success only tells the UI
	/// that the coupon is valid and gives no reward.
	/// </summary>
	public override IEnumerator CheckCoupon(string couponid)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&coupon={0}", couponid);
		
		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_CheckCoupon, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.ProcessCouponFailed(couponid, 6);
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.ProcessCouponFailed(couponid, 6);
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.CheckCouponSuccess(couponid);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.ProcessCouponFailed(couponid, result);
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in CheckCoupon: {0}", excep.ToString());
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.ProcessCouponFailed(couponid, 6);
			}
		}
	}

	/// <summary>
	/// Same failure reporting as CheckCoupon. Success applies the reward through
	/// ProcessCommonRewardPacket, which refreshes the UI with MODE_PROCESS_COUPON.
	/// </summary>
	public override IEnumerator ProcessCoupon(string couponid, bool postbonus)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&coupon={0}", couponid);
		getParams.AppendFormat("&postbonus={0}", postbonus ? 1 : 0);
		
		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_ProcessCoupon, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.ProcessCouponFailed(couponid, 6);
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.ProcessCouponFailed(couponid, 6);
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				ProcessCommonRewardPacket(data, EMode.MODE_PROCESS_COUPON);
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;

				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.ProcessCouponFailed(couponid, result);
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in ProcessCoupon: {0}", excep.ToString());
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.ProcessCouponFailed(couponid, 6);
			}
		}
	}

	/// <summary>
	/// Nothing is sent while social features are off. rawFriendID is used only for UI callbacks,
	/// and friendID is sent to the server. Success updates gold and both invite counters from "GD",
	/// "IVC" and "IVJ". Code 1 carries a "Time" timestamp for the date rejection, and -2 reports
	/// that the invite already exists.
	/// </summary>
	public override IEnumerator InviteFriend(string rawFriendID, string friendID, string nick, string nickfont)
	{
		if(CGNRankingManager.s_IsSocialEnabled == false)
			yield break;

		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&nick={0}", WWW.EscapeURL(m_AES.AESEncrypt256(nick)));
		getParams.AppendFormat("&font={0}", nickfont);
		getParams.AppendFormat("&inviteID={0}", friendID);
		
		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_InviteFriend, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.InviteFailed(rawFriendID);
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.InviteFailed(rawFriendID);
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				int gold = (int)data["GD"];
				CGNGame.s_Singleton.m_Value.m_SaveData.m_Gold = gold;

				int numinvite = (int)data["IVC"];
				int numinviteconnect = (int)data["IVJ"];
				CGNCharUI.s_Singleton.m_Value.SetNumFriendInviteAndConnect(numinvite, numinviteconnect);
	
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.InviteSuccess(rawFriendID);
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_INVITE);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;
				
				if(result == 1)
				{
					// 일일 보상으로 인한 거절
					DateTime date = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(data["Time"].ToString());
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.InviteRejectedBecauseDate(rawFriendID, date);
					}
				}
				else if(result == -2)
				{
					// 이미 사용이 시작된 인디키는 받아들이지 않고 거절 처리
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.InviteRejectedBecauseAlreadyExists(rawFriendID);
					}
				}
				else
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.InviteFailed(rawFriendID);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.InviteFailed(rawFriendID);
			}
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in InviteFriend: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Sends player.m_ID, but the date-rejection callback identifies the player by m_Index. An
	/// empty reply or a missing result key ends silently.
	/// </summary>
	public override IEnumerator SendGift(CGNRankingPlayer player)
	{
		if(CGNRankingManager.s_IsSocialEnabled == false)
			yield break;

		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&giftUserID={0}", player.m_ID);
		
		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_SendGift, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"]; 
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				int gold = (int)data["GD"];
				CGNGame.s_Singleton.m_Value.m_SaveData.m_Gold = gold;
	
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_GIFT);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;
				
				if(result == 1)
				{
					// 일일 보상으로 인한 거절
					DateTime date = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(data["Time"].ToString());
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.GiftRejectedBecauseDate(player.m_Index, date);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SendGift: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// On success gold comes from "GD", and the UI records the like before refreshing. Code 1
	/// switches the UI to the already-liked state, the same call EnterStore makes.
	/// </summary>
	public override IEnumerator SendLike()
	{
		StringBuilder getParams = CreateStoreParam();

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_LikeConfirmed, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"]; 
			if(result == 0)
			{
				int gold = (int)data["GD"];
				CGNGame.s_Singleton.m_Value.m_SaveData.m_Gold = gold;
	
				// 결과: 정상적으로 처리한 건
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.ProcessLikeSent();
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_LIKE);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;

				if(result == 1)
				{
					// 이미 like를 보낸 상태
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.AlreadyLiked();
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SendLike: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Asks for Korean text when the current language is Korean and English otherwise, and sends
	/// ios only on iPhone builds, android elsewhere. The reply carries notices, global and personal
	/// mail, a time-bonus flag, servers, wallet, fatigue, timestamps, and cost and game data. All
	/// of it is applied only while the char UI exists, and otherwise the reply is discarded.
	/// </summary>
	public override IEnumerator GetMessageList()
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&lang={0}", CLHSCommonDatum.s_CurrentLanguage == SystemLanguage.Korean ? "KOR" : "ENG");
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			getParams.AppendFormat("&os=ios");
		else
			getParams.AppendFormat("&os=android");

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_GetMsgList, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			// 메일 리스트를 받지 못했음
			yield break;
		}

		try
		{
		JsonReader reader = new JsonReader(resultGet);
		Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
		if(data.ContainsKey("result") == false)
		{
			// 메일 리스트를 받지 못했음
			yield break;
		}

		int result = (int)data["result"];
		if(result != 0)
		{
			if(CheckInvalidVersionAndCheck(result) == true)
				yield break;
			if(CheckInvalidSession(result) == true)
				yield break;
			yield break;
		}
		
		// Key names must match the server exactly, including "gloablmemo".
		object[] notices = (object[])data["notice"];
		object[] globalmemolist = (object[])data["gloablmemo"];
		object[] memolist = (object[])data["memolist"];

		bool timebonus = (int)data["bntBonus"] > 0 ? true : false;
		object[] servers = (object[])data["server"];

		// The time bonus is queued only when no other message is pending, so a daily bonus set by
		// EnterStore is not replaced.
		if(timebonus == true && string.IsNullOrEmpty(CGNGame.s_Singleton.m_Value.m_CharViewFramework.m_ShowDailyBonusMessageWhenCharUIShow) == true)
		{
			CGNGame.s_Singleton.m_Value.m_CharViewFramework.m_ShowDailyBonusMessageWhenCharUIShow = "timebonus";
		}

		if(CGNCharUI.s_Singleton.m_Value != null)
		{
			CGNCharUI.s_Singleton.m_Value.m_Notices.Clear();
			for(int i = 0; i < notices.Length; ++i)
			{
				CGNCharUI.CNotice notice = new CGNCharUI.CNotice();
				object[] noticeone = (object[])notices[i];
				notice.m_NoticeID = (int)noticeone[0];
				notice.m_NoticeMessage = (string)noticeone[1];
				CGNCharUI.s_Singleton.m_Value.m_Notices.Add(notice);
			}

			CGNCharUI.s_Singleton.m_Value.NoticesIsRetrieved();

			// Global mail that has already been rewarded is skipped. The rest is shown with sender
			// index 0.
			for(int i = 0; i < globalmemolist.Length; ++i)
			{
				Dictionary<string, object> memo = (Dictionary<string, object>)globalmemolist[i];

				int mid = (int)memo["MID"];
				if(CLHSMail.IsRewarded(mid) == true)
					continue;

				CLHSMail mail = new CLHSMail();
				mail.m_SenderUserIndex = 0;
				mail.m_MailID = mid;
				mail.m_Date = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(memo["CT"].ToString());
				// TYPE is comma-separated. The first token is the message key and the rest become
				// parameters. For example, "evt,5,gold" gives message "evt" and parameters
				// ["5","gold"], while a value with no comma leaves parameters null.
				string msg = (string)memo["TYPE"];
				string[] strs = msg.Split(new char[] {','});
				mail.m_Message = strs[0];
				if(strs.Length > 1)
				{
					mail.m_Parameters = new string[strs.Length - 1];
					for(int j = 0; j < mail.m_Parameters.Length; ++j)
					{
						mail.m_Parameters[j] = strs[j + 1];
					}
				}
				else
				{
					mail.m_Parameters = null;
				}
				mail.m_Image1.m_URL = (string)memo["URL1"];
				mail.m_Image2.m_URL = (string)memo["URL2"];
				if(memo.ContainsKey("EXMSG") == true)
				{
					mail.m_CustomMessage = (string)memo["EXMSG"];
				}
				mail.CheckURLAndSpriteAtlas();
				CLHSMail.AddMail(mail);
			}
			
			CGNCharUI.s_Singleton.m_Value.GlobalMailListRetrieved();

			for(int i = 0; i < memolist.Length; ++i)
			{
				// Personal mail is positional: 0 id, 1 time, 2 sender index, 3 encrypted sender
				// nickname, 4 font, 5 type string, 6 and 7 image URLs, and 8 an optional custom
				// message.
				object[] memo = (object[])memolist[i];

				CLHSMail mail = new CLHSMail();
				mail.m_MailID = System.Convert.ToInt64(memo[0].ToString());
				mail.m_Date = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(memo[1].ToString());
				mail.m_SenderUserIndex = System.Convert.ToInt64(memo[2].ToString());
				try
				{
					mail.m_SenderNickname = m_AES.AESDecrypt256((string)memo[3]);
				}
				catch
				{
					mail.m_SenderNickname = string.Empty;
				}
				mail.m_SenderNickFont = (string)memo[4];
				string msg = (string)memo[5];
				string[] strs = msg.Split(new char[] {','});
				mail.m_Message = strs[0];
				if(strs.Length > 1)
				{
					mail.m_Parameters = new string[strs.Length - 1];
					for(int j = 0; j < mail.m_Parameters.Length; ++j)
					{
						mail.m_Parameters[j] = strs[j + 1];
					}
				}
				else
				{
					mail.m_Parameters = null;
				}
				mail.m_Image1.m_URL = (string)memo[6];
				mail.m_Image2.m_URL = (string)memo[7];
				// The custom message is read only when the array has at least nine elements.
				if(memo.Length >= 9)
				{
					mail.m_CustomMessage = (string)memo[8];
				}
				mail.CheckURLAndSpriteAtlas();
				CLHSMail.AddMail(mail);
			}
			
			CGNCharUI.s_Singleton.m_Value.MailListRetrieved();

			// The wallet, fatigue and timestamps are overwritten after the mail is handled. Cost
			// and game data follow, so the final refresh sees all of them.
			CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
			savedata.m_Emblem = (int)data["emblems"];
			savedata.m_Gold = (int)data["gold"];
			savedata.m_Fatigue = (int)data["FTG"];
			savedata.m_LastGameTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(data["LT"].ToString());
			CGNSaveData.s_StaticRidiculeMessageTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(data["RT"].ToString());
			
			m_ServerIPs.Clear();
			for(int i = 0; i < servers.Length; ++i)
			{
				m_ServerIPs.Add((string)servers[i]);
			}

			SetupCostData(data);
			SetupGameData(data);
			CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_MSGLIST);
		}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in GetMessageList: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Success calls GlobalMailChecked. Code 1 is reported as GlobalMailConfirmed, the same as a
	/// completed confirmation. Other codes report failure. An empty reply or a missing result key
	/// ends silently.
	/// </summary>
	public override IEnumerator CheckGlobalMail(int mid)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&memoID={0}", mid);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_CheckGlobalMsg, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"]; 
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.GlobalMailChecked(mid);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;

				if(result == 1)
				{
					// 이미 처리된 mail
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.GlobalMailConfirmed(mid);
					}
				}
				else
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.GlobalMailConfirmFailed(mid);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in CheckGlobalMail: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// On success the UI is told first and then the reward is applied. Code 1 is reported as
	/// confirmed without applying any reward.
	/// </summary>
	public override IEnumerator SendGlobalMailConfirm(int mid, bool postbonus)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&memoID={0}", mid);
		getParams.AppendFormat("&postbonus={0}", postbonus ? 1 : 0);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_ConfirmGlobalMsg, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"]; 
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.GlobalMailConfirmed(mid);
				}
				ProcessCommonRewardPacket(data, EMode.MODE_CONFIRMGLOBALMAIL);
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;

				if(result == 1)
				{
					// 이미 처리된 mail
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.GlobalMailConfirmed(mid);
					}
				}
				else
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.GlobalMailConfirmFailed(mid);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SendGlobalMailConfirm: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Dialog callback for a failed friend match. Same routing as OnInCheckResult: the stage client
	/// if present, otherwise the char UI.
	/// </summary>
	void OnFriendPlayFailedResult(CLHSUIDialog.EModalResult result)
	{
		if(CGNStageClient.s_Singleton.m_Value != null)
		{
			CGNStageClient.s_Singleton.m_Value.m_Owner.ReturnToCharView(true);
		}
		else if(CGNCharUI.s_Singleton.m_Value != null)
		{
			CGNCharUI.s_Singleton.m_Value.ConnectionCanceled();
		}
	}

	/// <summary>
	/// Registers a friend match with its master address, invite key and friend id. The message is
	/// looked up before the request. Every failure, including version and session codes, shows the
	/// same friendplayfailed dialog, because the shared checks are not called here.
	/// </summary>
	public override IEnumerator FriendMatchCreate(string masterip, string gamename, string friendid)
	{
		string frieldplayfailed = CLHSOutStringManager.s_Singleton.GetOutString("friendplayfailed");
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&masterIP={0}", masterip);
		getParams.AppendFormat("&inviteKey={0}", gamename);
		getParams.AppendFormat("&inviteID={0}", friendid);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_FriendMatchCreate, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			ShowConnectionErrorMessage(frieldplayfailed, OnFriendPlayFailedResult);
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				ShowConnectionErrorMessage(frieldplayfailed, OnFriendPlayFailedResult);
				yield break;
			}

			int result = (int)data["result"];
			if(result != 0)
			{
				// 결과: 실패
				ShowConnectionErrorMessage(frieldplayfailed, OnFriendPlayFailedResult);
			}
		}
		catch(System.Exception excep)
		{
			ShowConnectionErrorMessage(frieldplayfailed, OnFriendPlayFailedResult);
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in FriendMatchCreate: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Only version and session codes cause any action. Every other outcome is silent.
	/// </summary>
	public override IEnumerator FriendMatchDelete()
	{
		StringBuilder getParams = CreateStoreParam();

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_FriendMatchDelete, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"];
			if(result != 0)
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in FriendMatchDelete: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// The main title framework is captured before the wait. Success passes "masterIP" and
	/// "inviteKey" to GoFriendMatch. Every other outcome except version and session codes ends in
	/// NoFriendMatch, with showmsg passed through.
	/// </summary>
	public override IEnumerator FriendMatchFind(bool showmsg)
	{
		CGNMainTitleFramework mainframework = CGNGame.s_Singleton.m_Value.m_MainTitleFramework;

		StringBuilder getParams = CreateStoreParam();

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_FriendMatchFind, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			mainframework.NoFriendMatch(showmsg);
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				mainframework.NoFriendMatch(showmsg);
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 친구 매치를 찾음
				mainframework.GoFriendMatch((string)data["masterIP"], (string)data["inviteKey"]);
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;

				if(result == -2)
				{
					// 정상적으로 친구매치없음
					mainframework.NoFriendMatch(showmsg);
				}
				else
				{
					// 서버에 문제가 있거나 한 경우.
					mainframework.NoFriendMatch(showmsg);
				}
			}
		}
		catch(System.Exception excep)
		{
			mainframework.NoFriendMatch(showmsg);
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in FriendMatchFind: {0}", excep.ToString());
		}
	}
	
	public override IEnumerator ProcessSkillLottery(int num)
	{
		CGNCharUI charui = CGNCharUI.s_Singleton.m_Value;
		if(charui == null)
			yield break;
	}

	public override IEnumerator GetSkillLotteryInfo()
	{
		CGNCharUI charui = CGNCharUI.s_Singleton.m_Value;
		if(charui == null)
			yield break;
	}
	
	/// <summary>
	/// The char UI is captured before the request and used after it, so each path reaches the same
	/// instance. Every non-success path reports failure with the player and callback, including
	/// after a version dialog or session restart. Success passes true when "isblock" is positive.
	/// </summary>
	public override IEnumerator CheckMessageBlock(CGNRankingPlayer player, CGNCharUI.OnCheckMessageBlock onresult)
	{
		CGNCharUI charui = CGNCharUI.s_Singleton.m_Value;
		if(charui == null)
			yield break;
				
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&friendID={0}", player.m_ID);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_IsMessageBlocked, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			charui.CheckMessageBlockFailed(player, onresult);
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				charui.CheckMessageBlockFailed(player, onresult);
				yield break;
			}

			CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				bool block = (int)data["isblock"] > 0 ? true : false;
				charui.CheckMessageBlockSuccess(player, onresult, block);
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
				{
					charui.CheckMessageBlockFailed(player, onresult);
					yield break;
				}
				if(CheckInvalidSession(result) == true)
				{
					charui.CheckMessageBlockFailed(player, onresult);
					yield break;
				}
				charui.CheckMessageBlockFailed(player, onresult);
			}
		}
		catch(System.Exception excep)
		{
			charui.CheckMessageBlockFailed(player, onresult);
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in CheckMessageBlock: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Sends 1 or 0, and reports success or failure to the char UI with the requested block value
	/// on every path.
	/// </summary>
	public override IEnumerator BlockMessage(bool block)
	{
		CGNCharUI charui = CGNCharUI.s_Singleton.m_Value;
		if(charui == null)
			yield break;
				
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&block={0}", block ? 1 : 0);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_BlockMessage, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			charui.BlockMessageFailed(block);
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				charui.BlockMessageFailed(block);
				yield break;
			}

			CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				charui.BlockMessageSuccess(block);
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
				{
					charui.BlockMessageFailed(block);
					yield break;
				}
				if(CheckInvalidSession(result) == true)
				{
					charui.BlockMessageFailed(block);
					yield break;
				}
				charui.BlockMessageFailed(block);
			}
		}
		catch(System.Exception excep)
		{
			charui.BlockMessageFailed(block);
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in BlockMessage: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Sends the number of emblems to exchange. Success takes emblem and gold totals from "EB" and
	/// "GD". On code 24 it reports failure, sets m_ShowGoldExchangeUIAfterBilling, and then opens
	/// the not-enough-emblem dialog.
	/// </summary>
	public override IEnumerator GoldExchange(int emblems)
	{
		CGNCharUI charui = CGNCharUI.s_Singleton.m_Value;
		if(charui == null)
			yield break;
				
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&emblems={0}", emblems);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_GoldExchange, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			charui.GoldExchangeFailed(emblems);
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				charui.GoldExchangeFailed(emblems);
				yield break;
			}

			CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				savedata.m_Emblem = (int)data["EB"];
				savedata.m_Gold = (int)data["GD"];
				charui.MySaveDataChanged(EMode.MODE_GOLDEXCHANGE);
				charui.GoldExchangeSuccess(emblems);
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
				{
					charui.GoldExchangeFailed(emblems);
					yield break;
				}
				if(CheckInvalidSession(result) == true)
				{
					charui.GoldExchangeFailed(emblems);
					yield break;
				}
				if(result == 24)
				{
					// 엠블렘이 모자라서 실패
					charui.GoldExchangeFailed(emblems);
					charui.m_ShowGoldExchangeUIAfterBilling = true;
					charui.ShowNoEmblemDlg(charui.m_ShowingUIAfterPurchase);
				}
				else
				{
					charui.GoldExchangeFailed(emblems);
				}
			}
		}
		catch(System.Exception excep)
		{
			charui.GoldExchangeFailed(emblems);
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in GoldExchange: {0}", excep.ToString());
		}
	}

	public override IEnumerator GoldCharge(int emblems)
	{
		yield break;
	}

	/// <summary>
	/// One request buys num of each of the four one-time items 30000 to 30003 with discount=1. On
	/// success each of the four local counters goes up by num, and gold comes from the reply. For
	/// example, num 2 adds 2 to each slot.
	/// </summary>
	public override IEnumerator BuyDiscountedPotions(int num)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&itemID1={0}", 30000);
		getParams.AppendFormat("&itemNum1={0}", num);
		getParams.AppendFormat("&itemID2={0}", 30001);
		getParams.AppendFormat("&itemNum2={0}", num);
		getParams.AppendFormat("&itemID3={0}", 30002);
		getParams.AppendFormat("&itemNum3={0}", num);
		getParams.AppendFormat("&itemID4={0}", 30003);
		getParams.AppendFormat("&itemNum4={0}", num);
		getParams.AppendFormat("&discount={0}", 1);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_BuyOneTimeItem, getParams.ToString())));
		// The discount buttons are re-enabled as soon as the reply arrives and before it is
		// parsed, so every outcome turns them back on.
		if(CGNCharUI.s_Singleton.m_Value != null)
		{
			CGNCharUI.s_Singleton.m_Value.EnableDiscountBuyButtons();
		}
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedPotionsFail(num, true);
			}
			yield break;
		}

		try
		{
			CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedPotionsFail(num, true);
				}
				yield break;
			}
			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				savedata.m_Gold = (int)data["gold"];
				for(int i = 0; i < 4; ++i)
				{
					savedata.m_aOneTimeItems[i] += num;
				}
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_BUYITEM);
					CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedPotionsSuccess(num);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
				{
					// Version and session failures pass false as the second argument. Every other
					// failure passes true.
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedPotionsFail(num, false);
					}
					yield break;
				}
				if(CheckInvalidSession(result) == true)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedPotionsFail(num, false);
					}
					yield break;
				}
				if(result == 6)
				{
					// 잔액이 부족합니다.
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.ShowPotionDiscountUI);
					}
				}
				else
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedPotionsFail(num, true);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in BuyDiscountedPotions: {0}", excep.ToString());
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedPotionsFail(num, true);
			}
		}
	}

	/// <summary>
	/// Sends up to three equipment ids as one comma list with duration type 4 and discount=1. On
	/// success each non-zero id is added locally with the infinite duration's day count. Code 4
	/// takes the same steps as success, as the comment on that branch says. Codes 6 and 24 reopen
	/// the discount UI after their dialogs.
	/// </summary>
	public override IEnumerator BuyDiscountedEquip(int item1, int item2, int item3)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&itemList={0},{1},{2}", item1, item2, item3);
		getParams.AppendFormat("&durType={0}", 4);
		getParams.AppendFormat("&discount={0}", 1);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_BuyItem, getParams.ToString())));
		if(CGNCharUI.s_Singleton.m_Value != null)
		{
			CGNCharUI.s_Singleton.m_Value.EnableDiscountBuyButtons();
		}
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedEquipFail(item1, item2, item3, true);
			}
			yield break;
		}

		try
		{
			CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedEquipFail(item1, item2, item3, true);
				}
				yield break;
			}
			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				savedata.m_Emblem = (int)data["emblem"];
				savedata.m_Gold = (int)data["gold"];
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					// The day count for DUR_INFINITE is what EncodeMyItem receives, so these items
					// are stored like other non-expiring items.
					short dur = CGNShopBuyable.GetDurationDays(CGNShopBuyable.EDuration.DUR_INFINITE);
					if(item1 != 0)
						savedata.m_MyItems.Add(CGNSaveData.EncodeMyItem((ushort)item1, dur));
					if(item2 != 0)
						savedata.m_MyItems.Add(CGNSaveData.EncodeMyItem((ushort)item2, dur));
					if(item3 != 0)
						savedata.m_MyItems.Add(CGNSaveData.EncodeMyItem((ushort)item3, dur));
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_BUYITEM);
					CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedEquipSuccess(item1, item2, item3);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedEquipFail(item1, item2, item3, false);
					}
					yield break;
				}
				if(CheckInvalidSession(result) == true)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedEquipFail(item1, item2, item3, false);
					}
					yield break;
				}
				if(result == 6)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.ShowEquipDiscountUI);
					}
				}
				else if(result == 24)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ShowNoEmblemDlg(CGNCharUI.s_Singleton.m_Value.ShowEquipDiscountUI);
					}
				}
				else if(result == 4) // 실제로는 성공인데 서버 프로파일이 last 하지 않아 발생하는 오류
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						short dur = CGNShopBuyable.GetDurationDays(CGNShopBuyable.EDuration.DUR_INFINITE);
						if(item1 != 0)
							savedata.m_MyItems.Add(CGNSaveData.EncodeMyItem((ushort)item1, dur));
						if(item2 != 0)
							savedata.m_MyItems.Add(CGNSaveData.EncodeMyItem((ushort)item2, dur));
						if(item3 != 0)
							savedata.m_MyItems.Add(CGNSaveData.EncodeMyItem((ushort)item3, dur));
						CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_BUYITEM);
						CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedEquipSuccess(item1, item2, item3);
					}
				}
				else
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedEquipFail(item1, item2, item3, true);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in BuyDiscountedEquip: {0}", excep.ToString());
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedEquipFail(item1, item2, item3, true);
			}
		}
	}

	/// <summary>
	/// Sends only the common parameters. The reply is checked only for version and session codes,
	/// and nothing local changes.
	/// </summary>
	public override IEnumerator PaymentBonusCanceled()
	{
		StringBuilder getParams = CreateStoreParam();

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_PaymentBonusCancel, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0) // 성공시에는 처리하지 않음, 패킷을 받았다는 것 자체가 중요하기 때문
				yield break;
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in PaymentBonusCanceled: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// The message is encrypted and escaped for the request. On success the plain text is stored
	/// locally, but only when the char UI exists. On code 1 the server's "RT" timestamp and its
	/// current encrypted message replace the local values, the UI's current save data copy is
	/// updated, and the ridicule time check runs. If that decryption throws, the catch still calls
	/// SetRidiculeFailed.
	/// </summary>
	public override IEnumerator SetRidiculeMessage(string msg)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&ridicule={0}", WWW.EscapeURL(m_AES.AESEncrypt256(msg)));

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_SetRidiculeMessage, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.SetRidiculeFailed();
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.SetRidiculeFailed();
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0) // 성공
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					// 결과: 정상적으로 처리한 건
					CGNGame.s_Singleton.m_Value.m_SaveData.m_CustomRidiculeMessage = msg;
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_SETRIDICULEMSG);
					CGNCharUI.s_Singleton.m_Value.SetRidiculeSuccess();
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.SetRidiculeFailed();
					}
					yield break;
				}
				if(CheckInvalidSession(result) == true)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.SetRidiculeFailed();
					}
					yield break;
				}

				if(result == 1)
				{
					// 도배산이 걸린 시간이 아직 완료되지 않음. 응답으로온 RT 와 Ridicule 을 새로 저장해야 함
					CGNSaveData.s_StaticRidiculeMessageTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(data["RT"].ToString());
					CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
					savedata.m_CustomRidiculeMessage = m_AES.AESDecrypt256((string)data["Ridicule"]);
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.m_CurrentSaveData.m_CustomRidiculeMessage = savedata.m_CustomRidiculeMessage;
						CGNCharUI.s_Singleton.m_Value.SetRidiculeFailed();
						CGNCharUI.s_Singleton.m_Value.CheckStaticRidiculeMessageTime();
					}
				}
				else
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.SetRidiculeFailed();
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.SetRidiculeFailed();
			}
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SetRidiculeMessage: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Identifies the user only by the given index, with no session or version. The reply is
	/// checked only for version and session codes.
	/// </summary>
	public override IEnumerator Unregister(long myindex)
	{
		StringBuilder getParams = new StringBuilder();
		getParams.AppendFormat("userID={0}", myindex);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_Unregister, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
			yield break;

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0) // 성공시에는 처리하지 않음, 패킷을 받았다는 것 자체가 중요하기 때문
				yield break;
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;
			}
		}
		catch(System.Exception excep)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in Unregister: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// The stored nickname is encrypted and escaped. Title, email and message are escaped only when
	/// non-empty, and an empty or null value goes through as an empty field. Version and session
	/// failures end without calling SendInquiryFailed.
	/// </summary>
	public override IEnumerator SendInquiry(string title, string email, string msg)
	{
		CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&nn={0}", WWW.EscapeURL(m_AES.AESEncrypt256(savedata.m_NickName)));
		getParams.AppendFormat("&nnfont={0}", savedata.m_NickFont);
		getParams.AppendFormat("&title={0}", string.IsNullOrEmpty(title) ? title : WWW.EscapeURL(title));
		getParams.AppendFormat("&email={0}", string.IsNullOrEmpty(email) ? email : WWW.EscapeURL(email));
		getParams.AppendFormat("&inquiry={0}", string.IsNullOrEmpty(msg) ? msg : WWW.EscapeURL(msg));

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_SendInquiry, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.SendInquiryFailed();
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.SendInquiryFailed();
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.SendInquirySuccess();
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
					yield break;

				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.SendInquiryFailed();
				}
			}
		}
		catch(System.Exception excep)
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.SendInquiryFailed();
			}
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SendInquiry: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// Like EnterStore, it uses the raw user id and fixed version with rollback=1 and no session.
	/// On success it clears the login flag and starts a fresh EnterStore without waiting, so the
	/// profile reloads in the background. A version code ends without RollbackUnregisterFailed,
	/// while a session code still calls it.
	/// </summary>
	public override IEnumerator RollbackUnregister()
	{
		CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

		StringBuilder getParams = new StringBuilder();
		getParams.AppendFormat("userID={0}", CLHSCommonDatum.s_UID);
		getParams.AppendFormat("&ver={0}", 16777217);
		getParams.AppendFormat("&rollback={0}", 1);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_RollbackUnregister, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.RollbackUnregisterFailed();
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.RollbackUnregisterFailed();
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				// 결과: 정상적으로 처리한 건
				s_BasicInfoSended = false;
				CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(EnterStore()));
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
					yield break;
				if(CheckInvalidSession(result) == true)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.RollbackUnregisterFailed();
					}
					yield break;
				}
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.RollbackUnregisterFailed();
				}
			}
		}
		catch(System.Exception excep)
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.RollbackUnregisterFailed();
			}
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in RollbackUnregister: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// On success the chained assignment writes the nickname into both the save data and the char
	/// UI's social nickname, and stores the font. On code 1 the server's "RT" and its encrypted
	/// "NN" nickname replace the local values, and the ridicule time check runs, as for
	/// SetRidiculeMessage.
	/// </summary>
	public override IEnumerator SetCustomNickname(string nickname, string nickfont)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&customnn={0}", WWW.EscapeURL(m_AES.AESEncrypt256(nickname)));
		getParams.AppendFormat("&font={0}", nickfont);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_SetCustomNickname, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.SetCustomNicknameFailed();
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.SetCustomNicknameFailed();
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0) // 성공
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					// 결과: 정상적으로 처리한 건
					CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
					savedata.m_NickName = CGNCharUI.s_Singleton.m_Value.m_SocialNickname = nickname;
					savedata.m_NickFont = nickfont;
					CGNCharUI.s_Singleton.m_Value.SetCustomNicknameSuccess();
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_SETCUSTOM_NICKNAME);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.SetCustomNicknameFailed();
					}
					yield break;
				}
				if(CheckInvalidSession(result) == true)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.SetCustomNicknameFailed();
					}
					yield break;
				}

				if(result == 1)
				{
					// 도배산이 걸린 시간이 아직 완료되지 않음. 응답으로온 RT 와 Nickname 을 새로 저장해야 함
					CGNSaveData.s_StaticRidiculeMessageTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(data["RT"].ToString());
					CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
					savedata.m_NickName = CGNCharUI.s_Singleton.m_Value.m_SocialNickname = m_AES.AESDecrypt256((string)data["NN"]);
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.m_CurrentSaveData.m_NickName = savedata.m_NickName;
						CGNCharUI.s_Singleton.m_Value.SetCustomNicknameFailed();
						CGNCharUI.s_Singleton.m_Value.CheckStaticRidiculeMessageTime();
					}
				}
				else
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.SetCustomNicknameFailed();
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.SetCustomNicknameFailed();
			}
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SetCustomNickname: {0}", excep.ToString());
		}
	}

	/// <summary>
	/// All six keys are required: the EXP boost counter, value and buy time, then the same three
	/// for the rank boost. A missing key throws into the caller's catch, which reports the boost
	/// purchase as failed.
	/// </summary>
	void SetupSpecialBoostResult(Dictionary<string, object> data)
	{
		CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
		savedata.m_EXPBoostCounter = (int)data["XBC"];
		savedata.m_EXPBoostValue = (int)data["XBCV"];
		savedata.m_EXPBoostBuyTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(data["XBCT"].ToString());
		savedata.m_RankBoostCounter = (int)data["RBC"];
		savedata.m_RankBoostValue = (int)data["RBCV"];
		savedata.m_RankBoostBuyTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(data["RBCT"].ToString());
	}

	/// <summary>
	/// The special id is the enum value plus one, so an enum value of 0 is sent as 1. The index
	/// picks the tier. Success reads the emblem total and the boost state. Code 24 opens the
	/// not-enough-emblem dialog. Code -10 still copies the boost state from the reply before
	/// reporting the expiry failure.
	/// </summary>
	public override IEnumerator BuySpecialBoost(CGNShopService.EService service, int index)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&specialID={0}", (int)service + 1);
		getParams.AppendFormat("&bindex={0}", index);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_BuySpecialBoost, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.BuySpecialBoostFailed();
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.BuySpecialBoostFailed();
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					// 결과: 정상적으로 처리한 건
					CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
					savedata.m_Emblem = (int)data["EB"];
					SetupSpecialBoostResult(data);
					CGNCharUI.s_Singleton.m_Value.BuySpecialBoostSuccess();
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_BUY_SPECIALBOOST);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.BuySpecialBoostFailed();
					}
					yield break;
				}
				if(CheckInvalidSession(result) == true)
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.BuySpecialBoostFailed();
					}
					yield break;
				}

				if(result == 24)
				{
					// 엠블렘이 고갈되어서 구매 실패
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ShowNoEmblemDlg(CGNCharUI.s_Singleton.m_Value.m_ShowingUIAfterPurchase);
					}
				}
				else
				{
					if(result == -10)
					{
						// 다른 곳에서 이미 구매했음
						SetupSpecialBoostResult(data);
						if(CGNCharUI.s_Singleton.m_Value != null)
						{
							CGNCharUI.s_Singleton.m_Value.BuySpecialBoostFailedDueToExpire();
						}
					}
					else
					{
						if(CGNCharUI.s_Singleton.m_Value != null)
						{
							CGNCharUI.s_Singleton.m_Value.BuySpecialBoostFailed();
						}
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.BuySpecialBoostFailed();
			}
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in BuySpecialBoost: {0}", excep.ToString());
		}
	}


	/// <summary>
	/// Sends the purchase count. Success refreshes gold, fatigue and the last game time from "GD",
	/// "FTG" and "LT". Version and session codes end without calling BuyHot7Failed. Code 6 opens
	/// the not-enough-gold dialog instead of the failure callback.
	/// </summary>
	public override IEnumerator BuyHot7(int num)
	{
		StringBuilder getParams = CreateStoreParam();
		getParams.AppendFormat("&num={0}", num);

		CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
		yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_BuyHot7, getParams.ToString())));
		string resultGet = postresult.m_ResultStr.Trim();
		if(string.IsNullOrEmpty(resultGet))
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.BuyHot7Failed(num);
			}
			yield break;
		}

		try
		{
			JsonReader reader = new JsonReader(resultGet);
			Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
			if(data.ContainsKey("result") == false)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					CGNCharUI.s_Singleton.m_Value.BuyHot7Failed(num);
				}
				yield break;
			}

			int result = (int)data["result"];
			if(result == 0)
			{
				if(CGNCharUI.s_Singleton.m_Value != null)
				{
					// 결과: 정상적으로 처리한 건
					CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
					savedata.m_Gold = (int)data["GD"];
					savedata.m_Fatigue = (int)data["FTG"];
					savedata.m_LastGameTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(data["LT"].ToString());
					CGNCharUI.s_Singleton.m_Value.BuyHot7Success(num);
					CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_BUY_HOT7);
				}
			}
			else
			{
				// 결과: 실패
				if(CheckInvalidVersionAndCheck(result) == true)
				{
					yield break;
				}
				if(CheckInvalidSession(result) == true)
				{
					yield break;
				}

				if(result == 6)
				{
					// 잔액이 부족합니다.
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.m_ShowingUIAfterGoldExchange);
					}
				}
				else
				{
					if(CGNCharUI.s_Singleton.m_Value != null)
					{
						CGNCharUI.s_Singleton.m_Value.BuyHot7Failed(num);
					}
				}
			}
		}
		catch(System.Exception excep)
		{
			if(CGNCharUI.s_Singleton.m_Value != null)
			{
				CGNCharUI.s_Singleton.m_Value.BuyHot7Failed(num);
			}
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in BuyHot7: {0}", excep.ToString());
		}
	}
}
