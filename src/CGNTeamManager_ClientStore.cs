/*
 * Keeps the player's save data in step with a remote store service over HTTP form posts and
 * applies most shop, upgrade and reward actions directly to the local save data. EnterStore is the
 * entry point: it uploads an encrypted, MD5-tagged snapshot, then replaces the local save and
 * several global game tables with the server's reply. The two static flags order the rest.
 * GetMessageList, CheckGlobalMail and SendGlobalMailConfirm return early until a reply has been
 * fully applied, and EnterStore runs at most once after its first post. Results reach the player
 * through CGNCharUI callbacks, which are skipped in most methods when that singleton is absent.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using TALDELOR;

public partial class CGNTeamManager_ClientStore : CGNTeamManagerBase
{
    /// <summary>
    /// Set as soon as EnterStore's post returns, whether or not the reply is usable. EnterStore
    /// exits at once while it is true, so later calls neither upload nor re-download.
    /// </summary>
    public static bool s_BasicInfoSended = false;
    /// <summary>
    /// Set only after EnterStore has applied a whole verified reply. The message-list and
    /// global-mail coroutines do nothing until it is true, so they never post with an unresolved
    /// user index.
    /// </summary>
    public static bool s_BasicInfoReceivedFromServer = false;

    /// <summary>
    /// These URLs are static but are assigned in the instance constructor, so they stay unset until
    /// a manager has been constructed. Each endpoint is the edition-dependent base with a script
    /// name appended.
    /// </summary>
    static string s_URL;
    static string s_URL_CheckSaveData;
    static string s_URL_GetMsgList;
    static string s_URL_CheckGlobalMsg;
    static string s_URL_ConfirmGlobalMsg;

    /// <summary>
    /// Picks the base store address by edition and then derives the four endpoint URLs from it.
    /// Constructing another instance overwrites the shared values for every instance.
    /// </summary>
    public CGNTeamManager_ClientStore()
    {
        if (CGNCommon.s_Edition == CGNCommon.EEdition.ED_CHINA)
        {
            s_URL = "http://store-cn.example/single/";
        }
        else
        {
            s_URL = "http://203.0.113.10/store/";
        }
        s_URL_CheckSaveData = s_URL + "checkuserdata.php";
        s_URL_GetMsgList = s_URL + "getmsglistonly.php";
        s_URL_CheckGlobalMsg = s_URL + "checkglobalmemo.php";
        s_URL_ConfirmGlobalMsg = s_URL + "confirmglobalmemo.php";
    }

    /// <summary>
    /// Shared by the lottery draws, so consecutive draws and bonus rolls within one
    /// ProcessSkillLottery call continue a single random sequence.
    /// </summary>
    System.Random m_Random = new System.Random();

    /// <summary>
    /// Dialog callback for a rejected client version. It sends an in-stage player back to the
    /// character view, or cancels the character UI's pending connection if there is no stage, and
    /// in both cases then opens the market.
    /// </summary>
    protected void OnInvalidVersionResult(CLHSUIDialog.EModalResult result)
    {
        if (CGNStageClient.s_Singleton.m_Value != null)
        {
            CGNStageClient.s_Singleton.m_Value.m_Owner.ReturnToCharView(true);
        }
        else if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.ConnectionCanceled();
        }
        CGNGame.GoMarket();
    }

    /// <summary>
    /// Returns true only for server result 22, after showing the invalid-version dialog whose
    /// callback is OnInvalidVersionResult. Callers stop on true and handle any other non-zero code
    /// themselves.
    /// </summary>
    bool CheckInvalidVersionAndCheck(int result)
    {
        CLHSOutStringManager osman = CLHSOutStringManager.s_Singleton;
        if (result == 22)
        {
            ShowConnectionErrorMessage(osman.GetOutString("err_invalid_version"), OnInvalidVersionResult);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads a flat price table by position. Index 0 is the one-time item gold cost, indices 1 and
    /// 2 are the default and event Hot7 costs, 3 to 5 are the three EXP-boost emblem tiers and 6 to
    /// 8 are the three rank-boost tiers. The array therefore needs at least nine entries. There is
    /// no key check, so a reply without "ItemPrice" throws into EnterStore's catch.
    /// </summary>
    void SetupCostData(Dictionary<string, object> data)
    {
        int[] itemprice = (int[])data["ItemPrice"];
        CGNGame.s_Cost_OnetimeItemGold = itemprice[0];
        CGNGame.s_Cost_Hot7Gold_Default = itemprice[1];
        CGNGame.s_Cost_Hot7Gold_Event = itemprice[2];
        // Each tier i takes its EXP price from i+3 and its rank price from i+6. For example, i = 2
        // reads itemprice[5] and itemprice[8].
        for (int i = 0; i < 3; ++i)
        {
            CGNGame.s_Cost_EXPBoostEmblem[i] = itemprice[i + 3];
            CGNGame.s_Cost_RankBoostEmblem[i] = itemprice[i + 6];
        }

        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.CostDataReceived();
        }
    }

    /// <summary>
    /// Optional block: settings change only when "GameFactors" is present. It is an array of five
    /// groups, read in order as item, player, AI, buff-skill and play factors, and each group is
    /// read by fixed position.
    /// </summary>
    void SetupGameData(Dictionary<string, object> data)
    {
        if (data.ContainsKey("GameFactors"))
        {
            object[] gamefactors = (object[])data["GameFactors"];
            int[] itemfactor = (int[])gamefactors[0];
            object[] playerfactor = (object[])gamefactors[1];
            int[] aifactor = (int[])gamefactors[2];
            int[] buffskillfactor = (int[])gamefactors[3];
            int[] playfactor = (int[])gamefactors[4];

            CGNGameSetting.s_AddFreeItemDiv = itemfactor[0];
            CGNGameSetting.s_AddFreeItemAdd = itemfactor[1];
            CGNGameSetting.s_AddMaxItemDiv = itemfactor[2];
            CGNGameSetting.s_AddMaxItemAdd = itemfactor[3];

            CGNGameSetting.s_KickSpeedBase = Convert.ToDouble(playerfactor[0].ToString());
            CGNGameSetting.s_KickSpeedPow = Convert.ToDouble(playerfactor[1].ToString());
            CGNGameSetting.s_KickRadiusBase = Convert.ToDouble(playerfactor[2].ToString());
            CGNGameSetting.s_KickRadiusPow = Convert.ToDouble(playerfactor[3].ToString());
            CGNGameSetting.s_KeeperScaleBase = Convert.ToDouble(playerfactor[4].ToString());
            CGNGameSetting.s_KeeperScalePow = Convert.ToDouble(playerfactor[5].ToString());
            CGNGameSetting.s_KeeperRunSpeedBase = Convert.ToDouble(playerfactor[6].ToString());
            CGNGameSetting.s_KeeperRunSpeedPow = Convert.ToDouble(playerfactor[7].ToString());
            CGNGameSetting.s_KeeperJumpSpeedBase = Convert.ToDouble(playerfactor[8].ToString());
            CGNGameSetting.s_KeeperJumpSpeedPow = Convert.ToDouble(playerfactor[9].ToString());
            CGNGameSetting.s_KickSpeedPowerFactor = Convert.ToDouble(playerfactor[10].ToString());

            CGNGameSetting.s_ComputingSlowHawkEyeMaxZ = aifactor[0];
            CGNGameSetting.s_ComputingSlowHawkEyeSpeed = aifactor[1];
            CGNGameSetting.s_ComputingSlowNormalMaxZ = aifactor[2];
            CGNGameSetting.s_ComputingSlowNormalDOffDiv = aifactor[3];
            CGNGameSetting.s_ComputingSlowNormalMinDPos = aifactor[4];
            CGNGameSetting.s_ComputingSlowNormalMaxDPos = aifactor[5];
            CGNGameSetting.s_ComputingSlowNormalSpeedAdd = aifactor[6];
            CGNGameSetting.s_ComputingSlowNormalMinSpeed = aifactor[7];

            CGNGameSetting.s_BuffKickBoosterMul = buffskillfactor[0];
            CGNGameSetting.s_BuffKickBoosterDiv = buffskillfactor[1];
            CGNGameSetting.s_BuffSharpKickMul = buffskillfactor[2];
            CGNGameSetting.s_BuffSharpKickDiv = buffskillfactor[3];
            CGNGameSetting.s_BuffMagicHandMul = buffskillfactor[4];
            CGNGameSetting.s_BuffMagicHandDiv = buffskillfactor[5];

            // Play factors are stored through the encrypted-int conversion, matching how gold
            // amounts are held elsewhere in the save data.
            CGNGameSetting.s_GameGold = (StrTALDELOREncryptedInt)playfactor[0];
            CGNGameSetting.s_BasicWinGameGold = (StrTALDELOREncryptedInt)playfactor[1];
            CGNGameSetting.s_GameGoldAddByRematch = (StrTALDELOREncryptedInt)playfactor[2];
            CGNGameSetting.s_SerialWinMultiplier = (StrTALDELOREncryptedInt)playfactor[3];
        }
    }

    /// <summary>
    /// Common query prefix for the message and global-mail requests. It starts with '&amp;' and
    /// identifies the user by the server-assigned index resolved in EnterStore, not by the device
    /// UID that EnterStore itself sends.
    /// </summary>
    StringBuilder CreateStoreParam()
    {
        int version = 0x01000001;
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("&userID={0}", CLHSNetworkPlayerManagerBase.s_MyUserIndex);
        sb.AppendFormat("&ver={0}", version);

        return sb;
    }

    /// <summary>
    /// Builds the upload payload in four parts: positional user data, inventory, achievements and
    /// skills. These are serialized to JSON. The MD5 of the plaintext JSON is returned through
    /// md5str, and the AES-encrypted JSON is the return value, so the receiver can decrypt and then
    /// compare hashes.
    /// </summary>
    string GetMySaveDataParam(out string md5str)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        CLHSAchievementManager aman = CGNGame.s_Singleton.m_Value.m_AchievementManager;

        Dictionary<string, object> data = new Dictionary<string, object>();
        // Each of the five equipment slots packs its item index and variation into one int via
        // EncodePartEquip. DecodePartEquip reverses this when the reply is read.
        int[] actualequips = new int[5];
        for (int i = 0; i < actualequips.Length; ++i)
        {
            actualequips[i] = CGNShopItem.EncodePartEquip((short)savedata.m_aPartItemIndices[i], (short)savedata.m_aPartItemVariations[i]);
        }
        int[] actualoneitems = new int[4];
        for (int i = 0; i < actualoneitems.Length; ++i)
        {
            actualoneitems[i] = (int)savedata.m_aOneTimeItems[i];
        }
        // Brings fatigue and win/lose counters up to the present before they are copied, so the
        // upload reflects the current time rather than the last stored state.
        savedata.AdjustFatigueAndWinLose();
        // The order of this array is the wire format, so inserting or moving an entry shifts every
        // later field for the receiver. Nickname, portrait URL and ridicule message are
        // AES-encrypted individually as well as inside the whole payload. The layout does not
        // match the one EnterStore reads back (there, index 2 is the save counter and index 3 is a
        // sex/back-number pair), so each side has to be changed with its own layout in mind.
        object[] userdataarr = new object[]
        {
            CGNSaveData.s_SaveCounter,
            (int)savedata.m_Sex,
            savedata.m_BackNumber,
            (int)CLHSUtilFuncs.GetUnixTimestampFromDateTime(savedata.m_LastGameTime),
            m_AES.AESEncrypt256(savedata.m_NickName),
            savedata.m_NickFont,
            savedata.m_PortraitCode,
            m_AES.AESEncrypt256(savedata.m_PortraitURL),
            (int)savedata.m_Emblem,
            (int)savedata.m_Gold,
            (int)savedata.m_EXP,
            (int)savedata.m_Level,
            (int)savedata.m_PowerLevel,
            (int)savedata.m_AgilityLevel,
            (int)savedata.m_AddStatPoint,
            (int)savedata.m_NumWin,
            (int)savedata.m_NumLose,
            (int)savedata.m_NumDraw,
            (int)savedata.m_NumAbandon,
            (int)savedata.m_NumMultiplayGames,
            (int)savedata.m_NumSerialWins,
            (int)savedata.m_NumSerialLoses,
            actualequips[0],
            actualequips[1],
            actualequips[2],
            actualequips[3],
            actualequips[4],
            actualoneitems[0],
            actualoneitems[1],
            actualoneitems[2],
            actualoneitems[3],
            m_AES.AESEncrypt256(savedata.m_CustomRidiculeMessage),
            (int)savedata.m_GameCounter,
            (int)savedata.m_EXPBoostCounter,
            (int)savedata.m_EXPBoostValue,
            (int)CLHSUtilFuncs.GetUnixTimestampFromDateTime(savedata.m_EXPBoostBuyTime),
            (int)savedata.m_RankBoostCounter,
            (int)savedata.m_RankBoostValue,
            (int)CLHSUtilFuncs.GetUnixTimestampFromDateTime(savedata.m_RankBoostBuyTime),
            (int)savedata.m_Fatigue,
            (int)savedata.m_NumCharges,
            (int)CLHSUtilFuncs.GetUnixTimestampFromDateTime(savedata.m_LastDailyBonusGoldChargeTime),
            (int)savedata.m_SerialEnterCount,
            (int)CLHSUtilFuncs.GetUnixTimestampFromDateTime(savedata.m_LastEnterTime),
        };
        // Only the item index of each owned item is uploaded; the variation is discarded.
        // EnterStore restores items with variation -1.
        object[] inventoryarr = new object[savedata.m_MyItems.Count];
        for (int i = 0; i < savedata.m_MyItems.Count; ++i)
        {
            ushort itemindex;
            short itemvariation;
            CGNSaveData.DecodeMyItem(out itemindex, out itemvariation, savedata.m_MyItems[i]);
            inventoryarr[i] = (int)itemindex;
        }
        // Each achievement becomes a two-element pair of its name and a five-int export.
        // EnterStore reads back the same shape and skips names it does not know.
        object[] achievementarr = new object[aman.m_Achievements.Count];
        for (int i = 0; i < aman.m_Achievements.Count; ++i)
        {
            CLHSAchievementBase ach = aman.m_Achievements[i];
            int[] achievementintarr = new int[5];
            ach.ExportToIntArray(achievementintarr, 0);
            achievementarr[i] = new object[]
            {
                ach.m_Name,
                achievementintarr,
            };
        }
        int[] skills = savedata.m_SkillSystem.MakeAndExportToIntArray();

        data["userData"] = userdataarr;
        data["Invens"] = inventoryarr;
        data["Achieve"] = achievementarr;
        data["Skill"] = skills;
        // The hash is taken over the plaintext JSON before encryption. This is the same order the
        // reply is checked in, where the text is decrypted first and then hashed.
        string jsonstr = JsonWriter.Serialize(data);
        md5str = TALDELOR.CLHSCommonDatum.ComputeMD5String(jsonstr);
        string encryptedstr = m_AES.AESEncrypt256(jsonstr);

        return encryptedstr;
    }

    /// <summary>
    /// Daily login streak. On the first call of a new day, the streak count either advances or
    /// restarts, and gold from s_SerialEnterGolds for the new count is added. For example, a last
    /// entry yesterday with count 3 and seven reward slots gives count 4 and adds
    /// s_SerialEnterGolds[3]. A gap of more than a day, a count below 1, or a count already at the
    /// table length restarts the streak at 1.
    /// </summary>
    void ProcessAfterCheckSaveData()
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

        DateTime currentTime = CLHSTime.GetCurrentDateTime();
        DateTime lasttime = savedata.m_LastEnterTime;
        if (!CLHSUtilFuncs.IsSameDay(lasttime, currentTime))
        {
            if (savedata.m_SerialEnterCount < 1)
            {
                savedata.m_SerialEnterCount = 1;
            }
            else if (savedata.m_SerialEnterCount >= CGNGame.s_SerialEnterGolds.Length)
            {
                savedata.m_SerialEnterCount = 1;
            }
            else
            {
                // Adding one day to the last entry and comparing calendar days tells "yesterday"
                // apart from a longer gap. Entries two days back fall to the reset branch.
                if (CLHSUtilFuncs.IsSameDay(lasttime.AddDays(1), currentTime))
                {
                    savedata.m_SerialEnterCount = savedata.m_SerialEnterCount + 1;
                }
                else
                {
                    savedata.m_SerialEnterCount = 1;
                }
            }
            // After the branches above, the count is between 1 and the table length, so the index
            // is in range as long as the table is not empty.
            savedata.m_Gold = (StrTALDELOREncryptedInt)(savedata.m_Gold + CGNGame.s_SerialEnterGolds[savedata.m_SerialEnterCount - 1]);
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.m_ShowSerialLoginUI = true;
            }
        }
        // Always stamped, even when no reward was given, so a second call on the same day grants
        // nothing.
        savedata.m_LastEnterTime = currentTime;
    }

    /// <summary>
    /// Posts the local save, then applies the server's verified reply in place of it. Whenever the
    /// reply is unusable (empty, no result, non-zero result or MD5 mismatch), the same fallback
    /// runs. With a negative save counter there is no local data to keep, so a connection error is
    /// shown. Otherwise the local data stays, the daily streak is processed and the UI is
    /// refreshed. An exception while applying the reply restores the backup taken before the post.
    /// </summary>
    public override IEnumerator EnterStore()
    {
        if (s_BasicInfoSended)
            yield break;
        if (null == CGNCharUI.s_Singleton.m_Value)
            yield break;

        // Loads the local save first. A non-negative save counter is taken as a usable local save,
        // whose stored user index becomes the session index before any reply arrives.
        CGNGame.LoadUserData();
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        if (CGNSaveData.s_SaveCounter >= 0)
        {
            CLHSNetworkPlayerManagerBase.s_MyUserIndex = savedata.m_UserIndex;
        }

        // Full copy taken before any server data is written. It is restored only in the exception
        // path, which undoes a partially applied reply.
        CGNSaveData backupSavedata = new CGNSaveData();
        backupSavedata.CopyDataFrom(savedata);

        // Unlike CreateStoreParam, this query starts without '&' and sends the device UID rather
        // than the server user index.
        StringBuilder getParams = new StringBuilder();
        getParams.AppendFormat("userID={0}", CLHSCommonDatum.s_UID);
        getParams.AppendFormat("&ver={0}", 0x01000001);
        CLHSAchievementManager aman = CGNGame.s_Singleton.m_Value.m_AchievementManager;

        string MD5Str;
        // The encrypted save and its hash are attached only when a local save exists. Otherwise
        // the server receives just the UID and version.
        if (CGNSaveData.s_SaveCounter >= 0)
        {
            getParams.AppendFormat("&encData={0}", WWW.EscapeURL(GetMySaveDataParam(out MD5Str)));
            getParams.AppendFormat("&md5={0}", MD5Str);
        }

        CGNGame.s_CustomLoadingProgressMsg = CLHSOutStringManager.s_Singleton.GetOutString("inenterstore");
        CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
        // Suspends until the framework's POST coroutine completes and fills postresult. The
        // loading message is shown only for the length of this wait.
        yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_CheckSaveData, getParams.ToString())));
        CGNGame.s_CustomLoadingProgressMsg = string.Empty;
        s_BasicInfoSended = true;

        string failstr = CLHSOutStringManager.s_Singleton.GetOutString("saverecoverfailed");
        string resultGet = postresult.m_ResultStr.Trim();
        if(string.IsNullOrEmpty(resultGet))
        {
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "CheckUserdata failed");
            if (CGNSaveData.s_SaveCounter < 0)
            {
                ShowConnectionErrorMessage(failstr, OnDisconnectedResult);
            }
            else
            {
                ProcessAfterCheckSaveData();
                CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_CHARVIEW);
            }
            yield break;
        }

        try
        {
            JsonReader reader = new JsonReader(resultGet);
            Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
            CLHSOutStringManager osman = CLHSOutStringManager.s_Singleton;

            if (!data.ContainsKey("result"))
            {
                CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "CheckUserdata failed");
                if (CGNSaveData.s_SaveCounter < 0)
                {
                    ShowConnectionErrorMessage(failstr, OnDisconnectedResult);
                }
                else
                {
                    ProcessAfterCheckSaveData();
                    CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_CHARVIEW);
                }
                yield break;
            }
            // The result code is unboxed directly as int, so the parser has to produce an int for
            // it. Any other type throws into the catch below.
            int result = (int)data["result"];
            if(0 != result)
            {
                if (CheckInvalidVersionAndCheck(result))
                    yield break;
                CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "CheckUserdata failed: {0}", result);
                if (CGNSaveData.s_SaveCounter < 0)
                {
                    ShowConnectionErrorMessage(failstr, OnDisconnectedResult);
                }
                else
                {
                    ProcessAfterCheckSaveData();
                    CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_CHARVIEW);
                }
                yield break;
            }
            string decoded = m_AES.AESDecrypt256((string)data["encData"]);
            MD5Str = (string)data["md5"];

            // The comparison ignores case, so upper- and lower-case hex digests both match.
            if (string.Compare(MD5Str, CLHSCommonDatum.ComputeMD5String(decoded), true) != 0)
            {
                CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "CheckUserdata failed: md5 check");
                if (CGNSaveData.s_SaveCounter < 0)
                {
                    ShowConnectionErrorMessage(failstr, OnDisconnectedResult);
                }
                else
                {
                    ProcessAfterCheckSaveData();
                    CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_CHARVIEW);
                }
                yield break;
            }
            // The decrypted payload replaces the outer reply in data. Everything below, including
            // SetupCostData and SetupGameData, reads from the inner object.
            reader = new JsonReader(decoded);
            data = (Dictionary<string, object>)reader.Deserialize();
            object[] userdata = (object[])data["userData"];
            int[] inven = (int[])data["Invens"];
            object[] achievement = (object[])data["Achieve"];
            object[] servers = (object[])data["server"];
            int[] skills = (int[])data["Skill"];

            long userindex;
            // The user index is wrapped in an object under "value" and goes through ToString
            // before Convert.ToInt64, so large values are not tied to the parser's choice of
            // numeric type.
            savedata.m_UserIndex = userindex = System.Convert.ToInt64(((Dictionary<string, object>)userdata[0])["value"].ToString());
            CLHSNetworkPlayerManagerBase.s_MyUserIndex = userindex;
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.m_EffectVolumeSlider.m_Component.value = CGNSaveData.s_EffectVolume;
                CGNCharUI.s_Singleton.m_Value.m_MusicVolumeSlider.m_Component.value = CGNSaveData.s_MusicVolume;
                CGNCharUI.s_Singleton.m_Value.SetStatViewType(CGNSaveData.s_ShowStatViewWithBar);
            }

            ECPNManager.s_UserID = CLHSNetworkPlayerManagerBase.s_MyUserIndex.ToString();

            // A server save counter ahead of the local one means the server holds newer data. The
            // UI is flagged so it can report the recovery.
            if (CGNSaveData.s_SaveCounter < (int)userdata[2])
            {
                if (CGNCharUI.s_Singleton.m_Value != null)
                {
                    CGNCharUI.s_Singleton.m_Value.m_UserdataRecovered = true;
                }
            }
            // Incoming user data layout by position: 2 is the save counter, 3 is a sex/back-number
            // pair, 15 is power/agility/extra points, 23 is five packed equips, 24 to 27 are
            // one-time items, 28 is the ridicule text, 31 to 43 are counters, boosts and times,
            // and 32 is a custom nickname. Positions 1, 12, 13, 29 and 30 are not read.
            savedata.m_Sex = (CGNSaveData.ESex)(((int[])userdata[3])[0]);
            savedata.m_BackNumber = ((int[])userdata[3])[1];
            savedata.m_LastGameTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(userdata[4].ToString());
            // Encrypted text fields fall back to an empty string if decryption throws, so one bad
            // field does not abort the whole restore.
            try
            {
                savedata.m_NickName = m_AES.AESDecrypt256((string)userdata[5]);
            }
            catch
            {
                savedata.m_NickName = string.Empty;
            }
            savedata.m_NickFont = (string)userdata[6];
            savedata.m_PortraitCode = (int)userdata[7];
            try
            {
                savedata.m_PortraitURL = m_AES.AESDecrypt256((string)userdata[8]);
            }
            catch
            {
                savedata.m_PortraitURL = string.Empty;
            }
            savedata.m_Emblem = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[9]);
            savedata.m_Gold = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[10]);
            savedata.m_EXP = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[11]);
            savedata.m_Level = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[14]);
            savedata.m_PowerLevel = (TALDELOR.StrTALDELOREncryptedInt)((int[])userdata[15])[0];
            savedata.m_AgilityLevel = (TALDELOR.StrTALDELOREncryptedInt)((int[])userdata[15])[1];
            savedata.m_AddStatPoint = (TALDELOR.StrTALDELOREncryptedInt)((int[])userdata[15])[2];

            // The level read from position 14 is replaced by the level derived from EXP, so the
            // stored EXP decides the level.
            savedata.m_Level = (TALDELOR.StrTALDELOREncryptedInt)CGNSaveData.GetLevelFromEXP((int)savedata.m_EXP);

            savedata.m_NumWin = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[16]);
            savedata.m_NumLose = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[17]);
            savedata.m_NumDraw = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[18]);
            savedata.m_NumAbandon = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[19]);
            savedata.m_NumMultiplayGames = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[20]);
            savedata.m_NumSerialWins = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[21]);
            savedata.m_NumSerialLoses = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[22]);
            int[] itemdata = (int[])userdata[23];
            for (int i = 0; i < 5; ++i)
            {
                short itemid, itemvar;
                CGNShopItem.DecodePartEquip(out itemid, out itemvar, itemdata[i]);
                savedata.m_aPartItemIndices[i] = itemid;
                savedata.m_aPartItemVariations[i] = itemvar;
            }
            for (int i = 0; i < 4; ++i)
            {
                savedata.m_aOneTimeItems[i] = (StrTALDELOREncryptedInt)((int)userdata[24 + i]);
            }
            try
            {
                savedata.m_CustomRidiculeMessage = m_AES.AESDecrypt256((string)userdata[28]);
            }
            catch
            {
                savedata.m_CustomRidiculeMessage = string.Empty;
            }
            savedata.m_GameCounter = (TALDELOR.StrTALDELOREncryptedInt)((int)userdata[31]);
            string customnn = (string)userdata[32];
            savedata.m_EXPBoostCounter = (StrTALDELOREncryptedInt)((int)userdata[33]);
            savedata.m_EXPBoostValue = (StrTALDELOREncryptedInt)((int)userdata[34]);
            savedata.m_EXPBoostBuyTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(userdata[35].ToString());
            savedata.m_RankBoostCounter = (StrTALDELOREncryptedInt)((int)userdata[36]);
            savedata.m_RankBoostValue = (StrTALDELOREncryptedInt)((int)userdata[37]);
            savedata.m_RankBoostBuyTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(userdata[38].ToString());
            savedata.m_Fatigue = (StrTALDELOREncryptedInt)((int)userdata[39]);
            savedata.m_NumCharges = (StrTALDELOREncryptedInt)((int)userdata[40]);
            savedata.m_LastDailyBonusGoldChargeTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(userdata[41].ToString());
            savedata.m_SerialEnterCount = (StrTALDELOREncryptedInt)((int)userdata[42]);
            savedata.m_LastEnterTime = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(userdata[43].ToString());

            // A non-empty custom nickname is written to the character UI with no null check, so
            // this step expects that UI to exist. Any exception here still lands in the catch.
            if (!string.IsNullOrEmpty(customnn))
            {
                CGNCharUI.s_Singleton.m_Value.m_SocialNickname = customnn;
            }
            // The inventory is rebuilt from indices alone. Every item gets variation -1, which
            // matches the index-only upload.
            savedata.m_MyItems.Clear();
            if (inven != null && inven.Length > 0)
            {
                for (int i = 0; i < inven.Length; ++i)
                {
                    int itemindex = inven[i];
                    savedata.m_MyItems.Add(CGNSaveData.EncodeMyItem((ushort)itemindex, -1));
                }
            }
            // The buffer is reused for every achievement. Only the first five values of each entry
            // are copied, and entries whose name the manager does not know are skipped.
            int[] intarr = new int[5];
            for (int i = 0; i < achievement.Length; ++i)
            {
                object[] achdata = (object[])achievement[i];
                TALDELOR.CLHSAchievementBase ach = aman.GetAchievement((string)achdata[0]);
                if (null == ach) continue;
                int[] dataarr = (int[])achdata[1];
                for (int j = 0; j < 5; ++j)
                {
                    intarr[j] = dataarr[j];
                }
                ach.ImportFromIntArray(intarr, 0);
                ach.ApplyChanges();
            }
            // The server list is replaced, not merged, so it holds exactly the addresses in this
            // reply.
            m_ServerIPs.Clear();
            for (int i = 0; i < servers.Length; ++i)
            {
                m_ServerIPs.Add((string)servers[i]);
            }
            savedata.m_SkillSystem.ImportFromIntArray(skills);
            SetupCostData(data);
            SetupGameData(data);
            // Each lottery table is filled up to the local array's length. A shorter array from
            // the server throws, which restores the backup through the catch.
            if (data.ContainsKey("LotterySetting"))
            {
                object[] lotterysettings = (object[])data["LotterySetting"];
                int[] randomnumbers = (int[])lotterysettings[0];
                int[] ratio1 = (int[])lotterysettings[1];
                int[] ratio2 = (int[])lotterysettings[2];
                int[] ratio3 = (int[])lotterysettings[3];
                for (int i = 0; i < CGNSaveData.s_LotteryRandomNumbers.Length; ++i)
                {
                    CGNSaveData.s_LotteryRandomNumbers[i] = (TALDELOR.StrTALDELOREncryptedInt)randomnumbers[i];
                }
                for (int i = 0; i < CGNSaveData.s_LotteryRatio_1.Length; ++i)
                {
                    CGNSaveData.s_LotteryRatio_1[i] = (TALDELOR.StrTALDELOREncryptedInt)ratio1[i];
                }
                for (int i = 0; i < CGNSaveData.s_LotteryRatio_2.Length; ++i)
                {
                    CGNSaveData.s_LotteryRatio_2[i] = (TALDELOR.StrTALDELOREncryptedInt)ratio2[i];
                }
                for (int i = 0; i < CGNSaveData.s_LotteryRatio_3.Length; ++i)
                {
                    CGNSaveData.s_LotteryRatio_3[i] = (TALDELOR.StrTALDELOREncryptedInt)ratio3[i];
                }
            }
            if (data.ContainsKey("SerialEnterSetting"))
            {
                int[] setting = (int[])data["SerialEnterSetting"];
                for (int i = 0; i < CGNGame.s_SerialEnterGolds.Length; ++i)
                {
                    CGNGame.s_SerialEnterGolds[i] = setting[i];
                }
            }
            // The save counter is adopted only after every field has parsed, so an exception
            // earlier leaves the old counter for the catch's negative-counter test. The streak
            // reward is applied after SaveUserData, so it is written only by a later save.
            CGNSaveData.s_SaveCounter = (int)userdata[2];
            s_BasicInfoReceivedFromServer = true;
            CGNGame.SaveUserData();
            ProcessAfterCheckSaveData();
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_CHARVIEW);
        }
        catch (Exception excep)
        {
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in EnterStore: {0}", excep.ToString());
            if (CGNSaveData.s_SaveCounter < 0)
            {
                ShowConnectionErrorMessage(failstr, OnDisconnectedResult);
            }
            else
            {
                savedata.CopyDataFrom(backupSavedata);
                ProcessAfterCheckSaveData();
                CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_CHARVIEW);
            }
        }
        yield break;
    }

    public IEnumerator BackupUserData()
    {
        yield break;
    }

    /// <summary>
    /// Purchases are settled locally. Item ids below 30000 are owned items, priced per duration in
    /// emblems and gold and rejected if already owned. Higher ids are bought by quantity at the
    /// first gold price with a bulk discount. A missing item or one with the admin attribute is
    /// reported as invalid before any price is read.
    /// </summary>
    public override IEnumerator BuyItem(short itemid, int num, CGNShopBuyable.EDuration duration)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        CGNShopItemManager sman = CGNShopItemManager.s_Singleton.m_Value;
        CGNShopItem item = sman.GetShopItem(itemid);
        if (null == item || item.m_Attr.IsAttrSet(CGNShopItem.EAttr.ATTR_ADMIN))
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.ProcessBuyResult(
                    CGNPacket.EReturnCode.RET_INVALID_ITEM,
                    itemid,
                    num,
                    duration,
                    (int)savedata.m_Emblem,
                    (int)savedata.m_Gold);
            }
            yield break;
        }
        if (itemid < 30000)
        {
            if (savedata.IsItemOwned(itemid))
            {
                if (CGNCharUI.s_Singleton.m_Value != null)
                {
                    CGNCharUI.s_Singleton.m_Value.ProcessBuyResult(
                        CGNPacket.EReturnCode.RET_ITEM_ALREADY_HAVE,
                        itemid,
                        num,
                        duration,
                        (int)savedata.m_Emblem,
                        (int)savedata.m_Gold);
                }
                yield break;
            }
            // The duration enum is used directly as an index into the per-duration emblem and gold
            // price arrays.
            int itememblem = item.m_aEmblems[(int)duration];
            int itemgold = item.m_aGolds[(int)duration];
            // Emblems are checked before gold, so a player short of both sees only the emblem
            // dialog. Nothing is deducted until both checks pass.
            if (savedata.m_Emblem < itememblem)
            {
                if (CGNCharUI.s_Singleton.m_Value != null)
                {
                    CGNCharUI.s_Singleton.m_Value.ShowNoEmblemDlg(CGNCharUI.s_Singleton.m_Value.m_ShowingUIAfterPurchase);
                }
                yield break;
            }
            if (savedata.m_Gold < itemgold)
            {
                if (CGNCharUI.s_Singleton.m_Value != null)
                {
                    CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.m_ShowingUIAfterGoldExchange);
                }
                yield break;
            }
            savedata.m_Emblem -= itememblem;
            savedata.m_Gold -= itemgold;

            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.ProcessBuyResult(
                    CGNPacket.EReturnCode.RET_OK,
                    itemid,
                    num,
                    duration,
                    (int)savedata.m_Emblem,
                    (int)savedata.m_Gold);
            }
            yield break;
        }

        // Quantity pricing: 10 or more pays 4/5 of the total and 3 to 9 pay 9/10, with integer
        // division. For example, 15 gold each times 3 is 45, and 45 * 9 / 10 = 40.
        int pergold = item.m_aGolds[0];
        int totalgold = pergold * num;
        if (num >= 10)
        {
            totalgold = totalgold * 4 / 5;
        }
        else if (num >= 3)
        {
            totalgold = totalgold * 9 / 10;
        }
        if (savedata.m_Gold < totalgold)
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.m_ShowingUIAfterGoldExchange);
            }
            yield break;
        }
        savedata.m_Gold -= totalgold;

        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.ProcessBuyResult(
                CGNPacket.EReturnCode.RET_OK,
                itemid,
                num,
                duration,
                (int)savedata.m_Emblem,
                (int)savedata.m_Gold);
        }
    }

    /// <summary>
    /// Copies only the equipment parts from the given save into the game's save. When quitting, the
    /// data is persisted and the UI is not notified, since it may be going away.
    /// </summary>
    public override IEnumerator SendMyEquips(CGNSaveData savedata, bool quiting)
    {
        CGNGame.s_Singleton.m_Value.m_SaveData.CopyPartsDataFrom(savedata);

        if (quiting)
        {
            CGNGame.SaveUserData();
            yield break;
        }

        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_SENDMYEQUIPS);
        }
    }

    /// <summary>
    /// Power and agility both start at level 1, so the points spent are (power - 1) + (agility -
    /// 1). For example, power 4 and agility 3 use 5 points, which must not exceed the total
    /// available, and the two levels may differ by at most c_MaxStatDiff. Rejections still send
    /// MODE_APPLYUPGRADE, so the UI can show the unchanged values.
    /// </summary>
    public override IEnumerator ApplyUpgrade(int power, int agility)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        int usedstatpoint = power - 1 + agility - 1;
        if(usedstatpoint > savedata.GetTotalStatPoint())
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_APPLYUPGRADE);
            }
            yield break;
        }
        if (power + CGNSaveData.c_MaxStatDiff < agility || power > agility + CGNSaveData.c_MaxStatDiff)
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_APPLYUPGRADE);
            }
            yield break;
        }
        savedata.m_PowerLevel = (TALDELOR.StrTALDELOREncryptedInt)power;
        savedata.m_AgilityLevel = (TALDELOR.StrTALDELOREncryptedInt)agility;

        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_APPLYUPGRADE);
        }
    }

    public override IEnumerator ApplyInitSetting(CGNSaveData.ESex sex, int backnumber)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        savedata.m_Sex = sex;
        savedata.m_BackNumber = backnumber;
        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_INITSETTING);
        }
        yield break;
    }

    public override IEnumerator ResetUpgrade()
    {
        yield break;
    }

    /// <summary>
    /// The back-number change is priced by shop service 3's first gold entry. The gold is deducted
    /// only once the check passes.
    /// </summary>
    public override IEnumerator ChangeBackNumber(int backnumber)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        CGNShopService ss = CGNShopItemManager.s_Singleton.m_Value.GetShopService(3);
        if (savedata.m_Gold < ss.m_aGolds[0])
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.ShowChangeBacknumberUI);
            }
            yield break;
        }
        savedata.m_Gold -= ss.m_aGolds[0];
        savedata.m_BackNumber = backnumber;
        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_CHANGEBACKNUMBER);
        }
    }

    /// <summary>
    /// Clears the sex selection without notifying the UI.
    /// </summary>
    public override IEnumerator ResetSex()
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        savedata.m_Sex = CGNSaveData.ESex.SEX_NONE;
        yield break;
    }

    public override void SessionIDReiceived()
    {
    }

    /// <summary>
    /// Accepts any response without inspecting it.
    /// </summary>
    public override bool ProcessStoreResponse(ExitGames.Client.Photon.OperationResponse operationResponse)
    {
        return true;
    }

    /// <summary>
    /// Applies each changed achievement locally; nothing is sent anywhere.
    /// </summary>
    public override IEnumerator SendChangedAchievements()
    {
        CLHSAchievementManager aman = CGNGame.s_Singleton.m_Value.m_AchievementManager;

        for (int i = 0; i < aman.m_Achievements.Count; ++i)
        {
            CLHSAchievementBase ach = aman.m_Achievements[i];
            ach.CheckChanged();
            if (!ach.m_Changed) continue;
            ach.ApplyChanges();
        }
        yield break;
    }

    /// <summary>
    /// Values are stored in plain form here. They are encrypted only when GetMySaveDataParam
    /// uploads them.
    /// </summary>
    public override IEnumerator SendMyProfile(string nick, string nickfont, int portraitcode, string portraiturl)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

        savedata.m_NickName = nick;
        savedata.m_NickFont = nickfont;
        savedata.m_PortraitCode = portraitcode;
        savedata.m_PortraitURL = portraiturl;

        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_UPDATEMYPROFILE);
        }
        yield break;
    }

    /// <summary>
    /// Shared reward path. Emblems and gold are added. Item ids of zero or below and items already
    /// owned are skipped, and new items get variation -1. One-time item counts are added slot by
    /// slot, so oneitems must not be longer than the save's one-time slots. The UI is shown the raw
    /// arrays, including skipped entries.
    /// </summary>
    void ProcessCommonRewardPacket(int emblem, int gold, int[] items, int[] oneitems, EMode mode)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        CGNShopItemManager sman = CGNShopItemManager.s_Singleton.m_Value;
        savedata.m_Emblem = (TALDELOR.StrTALDELOREncryptedInt)(savedata.m_Emblem + emblem);
        savedata.m_Gold = (TALDELOR.StrTALDELOREncryptedInt)(savedata.m_Gold + gold);

        if (null != items)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                int itemid = items[i];
                if (itemid <= 0) continue;
                if (!savedata.IsItemOwned(itemid))
                {
                    savedata.m_MyItems.Add(
                        CGNSaveData.EncodeMyItem(
                            (ushort)itemid,
                            -1));
                }
            }
        }
        if (null != oneitems)
        {
            for (int i = 0; i < oneitems.Length; ++i)
            {
                savedata.m_aOneTimeItems[i] = (StrTALDELOREncryptedInt)(savedata.m_aOneTimeItems[i] + oneitems[i]);
            }
        }

        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(mode);
            CGNCharUI.s_Singleton.m_Value.ShowReward(gold, emblem, items, oneitems);
        }
    }

    /// <summary>
    /// Grants an achievement reward at most once. The remaining award count is zeroed before the
    /// reward is applied, so a second call finds zero and stops. An unknown name does nothing.
    /// </summary>
    public override IEnumerator AwardAchievement(string achname, bool postbonus)
    {
        CGNAchievementBase ach = (CGNAchievementBase)CGNGame.s_Singleton.m_Value.m_AchievementManager.GetAchievement(achname);
        if (null != ach)
        {
            if (ach.m_CurrentData.m_RemainedAwardCount <= 0)
                yield break;
            ach.m_CurrentData.m_RemainedAwardCount = 0;
        }
        if (null == ach)
            yield break;
        ProcessCommonRewardPacket(ach.m_RewardEmblem, ach.m_RewardGold, ach.m_aRewardItems, ach.m_aRewardOneItems, EMode.MODE_AWARDACHIEVEMENT);
    }

    /// <summary>
    /// Reports success to the UI without contacting any service.
    /// </summary>
    public override IEnumerator ChangeID(string oldid, string newid)
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.ChangeIDSuccess(oldid, newid);
        }
        yield break;
    }

    public override IEnumerator ProcessPurchase(CLHSBillingBase.CBillingInfo billinfo)
    {
        yield break;
    }

    /// <summary>
    /// Coupons always fail here with code -1, and no request is made.
    /// </summary>
    public override IEnumerator CheckCoupon(string couponid)
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.ProcessCouponFailed(couponid, -1);
        }
        yield break;
    }

    public override IEnumerator ProcessCoupon(string couponid, bool postbonus)
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.ProcessCouponFailed(couponid, -1);
        }
        yield break;
    }

    /// <summary>
    /// Invitations always fail here, and no request is made.
    /// </summary>
    public override IEnumerator InviteFriend(string rawFriendID, string friendID, string nick, string nickfont)
    {
        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.InviteFailed(rawFriendID);
        }
        yield break;
    }

    public override IEnumerator SendGift(CGNRankingPlayer player)
    {
        yield break;
    }
    public override IEnumerator SendLike()
    {
        yield break;
    }

    /// <summary>
    /// Fetches notices, global memos and personal memos and loads them into the character UI and
    /// mail store. The language is sent as Korean or, for any other language, English. The OS is
    /// sent as ios only on the iPhone player and as android everywhere else. The request is made
    /// even if the UI is gone, but the reply is then ignored.
    /// </summary>
    public override IEnumerator GetMessageList()
    {
        if (!s_BasicInfoReceivedFromServer)
            yield break;

        StringBuilder getParams = CreateStoreParam();
        switch(CLHSCommonDatum.s_CurrentLanguage)
        {
            case SystemLanguage.Korean:
                {
                    string langcode = "KOR";
                    getParams.AppendFormat("&lang={0}", langcode);
                }
                break;
            default:
                {
                    string langcode = "ENG";
                    getParams.AppendFormat("&lang={0}", langcode);
                }
                break;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            getParams.AppendFormat("&os=ios");
        }
        else
        {
            getParams.AppendFormat("&os=android");
        }

        CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
        yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_GetMsgList, getParams.ToString())));

        string resultGet = postresult.m_ResultStr.Trim();
        if (string.IsNullOrEmpty(resultGet))
        {
            yield break;
        }

        try
        {
            JsonReader reader = new JsonReader(resultGet);
            Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();

            if (!data.ContainsKey("result"))
            {
                yield break;
            }
            int result = (int)data["result"];
            if (0 != result)
            {
                if (CheckInvalidVersionAndCheck(result))
                    yield break;
                // Do not have to show an error
                yield break;
            }
            // Unlike EnterStore, this reply is decrypted and parsed without an MD5 comparison.
            string decoded = m_AES.AESDecrypt256((string)data["encData"]);
            reader = new JsonReader(decoded);
            data = (Dictionary<string, object>)reader.Deserialize();

            object[] notices = (object[])data["notice"];
            // "gloablmemo" must match the key in the server's reply exactly.
            object[] globalmemolist = (object[])data["gloablmemo"];
            object[] memolist = (object[])data["memolist"];

            CGNCharUI charui = CGNCharUI.s_Singleton.m_Value;

            if (null != charui)
            {
                charui.m_Notices.Clear();
                for (int i = 0; i < notices.Length; ++i)
                {
                    CGNCharUI.CNotice notice = new CGNCharUI.CNotice();
                    object[] noticeone = (object[])notices[i];
                    notice.m_NoticeID = (int)noticeone[0];
                    notice.m_NoticeMessage = (string)noticeone[1];
                    charui.m_Notices.Add(notice);
                }
                charui.NoticesIsRetrieved();

                // Global memos are keyed objects, and any memo already rewarded, by MID, is
                // skipped. The sender index 0 marks the mail as coming from no user.
                for (int i = 0; i < globalmemolist.Length; ++i)
                {
                    Dictionary<string, object> memo = (Dictionary<string, object>)globalmemolist[i];
                    int mid = (int)memo["MID"];
                    if (CLHSMail.IsRewarded(mid))
                        continue;

                    CLHSMail mail = new CLHSMail();
                    mail.m_SenderUserIndex = 0;
                    mail.m_MailID = mid;
                    mail.m_Date = CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(memo["CT"].ToString());
                    string msg = (string)memo["TYPE"];
                    // The TYPE string is a comma list: the first part is the message and the rest
                    // are parameters. For example, "a,10,20" gives the message "a" and the
                    // parameters ["10","20"], while text with no comma gives null parameters.
                    string[] strs = msg.Split(',');
                    mail.m_Message = strs[0];
                    if (strs.Length > 1)
                    {
                        mail.m_Parameters = new string[strs.Length - 1];
                        for (int j = 0; j < mail.m_Parameters.Length; ++j)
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
                    if (memo.ContainsKey("EXMSG"))
                    {
                        mail.m_CustomMessage = (string)memo["EXMSG"];
                    }
                    mail.CheckURLAndSpriteAtlas();
                    CLHSMail.AddMail(mail);
                }
                charui.GlobalMailListRetrieved();

                // Personal memos are positional arrays: id, time, sender index, encrypted sender
                // nickname, font, message, two image URLs and an optional custom message at index
                // 8.
                for (int i = 0; i < memolist.Length; ++i)
                {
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
                    string[] strs = msg.Split(',');
                    mail.m_Message = strs[0];
                    if (strs.Length > 1)
                    {
                        mail.m_Parameters = new string[strs.Length - 1];
                        for (int j = 0; j < mail.m_Parameters.Length; ++j)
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
                    if (memo.Length >= 9)
                    {
                        mail.m_CustomMessage = (string)memo[8];
                    }
                    mail.CheckURLAndSpriteAtlas();
                    CLHSMail.AddMail(mail);
                }
                charui.MailListRetrieved();

                charui.MySaveDataChanged(EMode.MODE_MSGLIST);
            }
        }
        catch (Exception excep)
        {
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in GetMessageList: {0}", excep.ToString());
        }
    }

    /// <summary>
    /// Asks the server about one global memo. Result 0 marks it checked. Result 1 is handled as
    /// already confirmed so the UI can drop it. Result 22 shows the version dialog, and any other
    /// code reports a failed confirmation.
    /// </summary>
    public override IEnumerator CheckGlobalMail(int mid)
    {
        if (!s_BasicInfoReceivedFromServer)
            yield break;
        StringBuilder getParams = CreateStoreParam();
        getParams.AppendFormat("&memoID={0}", mid);

        CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
        yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_CheckGlobalMsg, getParams.ToString())));

        string resultGet = postresult.m_ResultStr.Trim();
        if (string.IsNullOrEmpty(resultGet))
        {
            yield break;
        }

        try
        {
            JsonReader reader = new JsonReader(resultGet);
            Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();

            if (!data.ContainsKey("result"))
            {
                yield break;
            }
            int result = (int)data["result"];
            if (0 != result)
            {
                if (CheckInvalidVersionAndCheck(result))
                    yield break;

                if (1 == result)
                {
                    // Invalid Global Memo
                    if (CGNCharUI.s_Singleton.m_Value != null)
                    {
                        CGNCharUI.s_Singleton.m_Value.GlobalMailConfirmed(mid);
                    }
                }
                else
                {
                    if (CGNCharUI.s_Singleton.m_Value != null)
                    {
                        CGNCharUI.s_Singleton.m_Value.GlobalMailConfirmFailed(mid);
                    }
                }
                // Do not have to show an error
                yield break;
            }
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.GlobalMailChecked(mid);
            }
        }
        catch (Exception excep)
        {
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in CheckGlobalMail: {0}", excep.ToString());
        }
    }

    /// <summary>
    /// Confirms a global memo and applies its reward. The post bonus flag is sent as 1 or 0. The
    /// error codes map as in CheckGlobalMail, and on success the reward arrays are passed to
    /// ProcessCommonRewardPacket.
    /// </summary>
    public override IEnumerator SendGlobalMailConfirm(int mid, bool postbonus)
    {
        if (!s_BasicInfoReceivedFromServer)
            yield break;
        StringBuilder getParams = CreateStoreParam();
        getParams.AppendFormat("&memoID={0}", mid);
        getParams.AppendFormat("&postbonus={0}", postbonus ? 1 : 0);

        CLHSNetwork.CWWWPostResult postresult = new CLHSNetwork.CWWWPostResult();
        yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(WWWPost(postresult, s_URL_ConfirmGlobalMsg, getParams.ToString())));

        string resultGet = postresult.m_ResultStr.Trim();
        if (string.IsNullOrEmpty(resultGet))
        {
            yield break;
        }

        try
        {
            JsonReader reader = new JsonReader(resultGet);
            Dictionary<string, object> data = (Dictionary<string, object>)reader.Deserialize();
            if (!data.ContainsKey("result"))
            {
                yield break;
            }
            int result = (int)data["result"];
            if (0 != result)
            {
                if (CheckInvalidVersionAndCheck(result))
                    yield break;

                if (1 == result)
                {
                    // Invalid Global Memo
                    if (CGNCharUI.s_Singleton.m_Value != null)
                    {
                        CGNCharUI.s_Singleton.m_Value.GlobalMailConfirmed(mid);
                    }
                }
                else
                {
                    if (CGNCharUI.s_Singleton.m_Value != null)
                    {
                        CGNCharUI.s_Singleton.m_Value.GlobalMailConfirmFailed(mid);
                    }
                }
                yield break;
            }
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.GlobalMailConfirmed(mid);
            }

            int[] goldemblem = (int[])data["AGP"];
            int[] items = (int[])data["AIT"];
            int[] oneitems = (int[])data["AOT"];
            // AGP holds gold first and emblems second, while the helper takes emblems first. For
            // example, AGP [500, 2] grants 500 gold and 2 emblems.
            ProcessCommonRewardPacket(goldemblem[1], goldemblem[0], items, oneitems, EMode.MODE_CONFIRMGLOBALMAIL);
        }
        catch (Exception excep)
        {
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SendGlobalMailConfirm: {0}", excep.ToString());
        }
    }

    public override IEnumerator FriendMatchCreate(string masterip, string gamename, string friendid)
    {
        yield break;
    }

    public override IEnumerator FriendMatchDelete()
    {
        yield break;
    }

    public override IEnumerator FriendMatchFind(bool showmsg)
    {
        yield break;
    }

    /// <summary>
    /// A remain of 0 blocks the reward, a positive value is used up one at a time, and a negative
    /// value is never decremented, so it means unlimited. Skill values are 1-based, which is why
    /// m_aSkills is indexed with skill - 1.
    /// </summary>
    void CheckAndAddSkill(ref int remain, List<int> lotterySkill, int skill)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        if (remain == 0)
        {
            return;
        }
        if (remain > 0)
        {
            remain = remain - 1;
        }
        lotterySkill.Add(skill);
        savedata.m_SkillSystem.m_aSkills[skill - 1].IncreaseSkillLevel();
    }

    /// <summary>
    /// Chooses which lottery table column applies from the current hour. During the lottery event
    /// the hour's parity picks 4 or 5, and otherwise the hour mod 5 picks 0 to 4. For example, at
    /// 13:00 this gives 3 normally and 5 during the event, so the lottery arrays need at least six
    /// entries.
    /// </summary>
    int GetLotteryRandomIndex()
    {
        if (CGNGameSetting.GetCurrentDailyEvent() == CGNGameSetting.EDailyEvent.EVENT_LOTTERY)
        {
            return (TALDELOR.CLHSTime.GetCurrentDateTime().Hour % 2) + 4;
        }
        return (TALDELOR.CLHSTime.GetCurrentDateTime().Hour % 5);
    }

    /// <summary>
    /// Runs num draws locally. The price per draw is 10 gold, 9 from 10 draws and 8 from 100; for
    /// example, 25 draws cost 225. The emblem cost here is zero. Potions and skills are granted
    /// during the loop, while gold is settled once afterwards as cost minus winnings.
    /// </summary>
    public override IEnumerator ProcessSkillLottery(int num)
    {
        CGNCharUI charui = CGNCharUI.s_Singleton.m_Value;
        if (null == charui)
            yield break;

        int emblem = 0;
        int gold = 0;
        if (num >= 100)
        {
            gold = num * 8;
        }
        else if (num >= 10)
        {
            gold = num * 9;
        }
        else
        {
            gold = num * 10;
        }

        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        if (savedata.m_Emblem < emblem)
        {
            charui.SkillLotteryFailed();
            charui.ShowNoEmblemDlg(CGNCharUI.s_Singleton.m_Value.ShowSkillLotteryUI);
            yield break;
        }
        if (savedata.m_Gold < gold)
        {
            charui.SkillLotteryFailed();
            charui.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.ShowSkillLotteryUI);
            yield break;
        }

        int[] lotnumber = {
                              1, 3, 5, 7, 9,
                          };

        int randomindex = GetLotteryRandomIndex();

        // The upper bound of each pick comes from the server-supplied table column chosen above.
        // It bounds how often an odd number below 10 is drawn.
        int randomnumber = (int)CGNSaveData.s_LotteryRandomNumbers[randomindex];
        List<int> lotteryresults = new List<int>();
        int[] potions = new int[4];
        int getgold = 0;
        // Each draw makes five picks in [1, randomnumber), with the upper bound excluded, and
        // counts those in {1,3,5,7,9}. With randomnumber 11, picks run 1 to 10 and each matches
        // half the time. The match count from 0 to 5 selects the tier below.
        for (int i = 0; i < num; ++i)
        {
            int matchCount = 0;
            for (int j = 0; j < lotnumber.Length; ++j)
            {
                int gotnumber = m_Random.Next(1, randomnumber);
                for (int k = 0; k < lotnumber.Length; ++k)
                {
                    if (lotnumber[k] == gotnumber)
                    {
                        ++matchCount;
                        break;
                    }
                }
            }
            switch (matchCount)
            {
                case 0:
                    break;
                // Each tier then rolls again: 1 match gives 10 gold half the time, 2 give one
                // random potion 20% of the time, 3 give an attack skill 25% of the time, 4 give a
                // free-kick skill half the time, and 5 always give the magic-hand skill.
                case 1: // gold
                    if (m_Random.Next(100) < 50)
                    {
                        getgold += 10;
                    }
                    break;
                case 2: // potion
                    if (m_Random.Next(100) < 20)
                    {
                        int potionindex = m_Random.Next(4);
                        potions[potionindex]++;
                        savedata.m_aOneTimeItems[potionindex]++;
                    }
                    break;
                case 3: // level 1 skill
                    if (m_Random.Next(100) < 25)
                    {
                        int remain = -1;
                        CheckAndAddSkill(ref remain, lotteryresults, (int)CGNSkillBase.ESkillType.SKILL_ATTACK);
                    }
                    break;
                case 4: // level 2 skill
                    if (m_Random.Next(100) < 50)
                    {
                        int remain = -1;
                        CheckAndAddSkill(ref remain, lotteryresults, (int)CGNSkillBase.ESkillType.SKILL_FREEKICK);
                    }
                    break;
                case 5: // level 3 skill
                    if (m_Random.Next(100) < 100)
                    {
                        int remain = -1;
                        CheckAndAddSkill(ref remain, lotteryresults, (int)CGNSkillBase.ESkillType.SKILL_MAGICHAND);
                    }
                    break;
            }
        }
        savedata.m_Emblem -= emblem;
        // Gold is settled once here. The affordability check above already ensured the cost is
        // covered before any winnings are added.
        savedata.m_Gold = savedata.m_Gold - gold + getgold;

        int[] getskills = new int[lotteryresults.Count];
        for (int i = 0; i < lotteryresults.Count; ++i)
        {
            getskills[i] = lotteryresults[i];
        }
        // The three ratio tables are read at the same hour-based column as the random number, so
        // the UI shows figures that match the draws just made.
        int[] ratios = {
                           (int)CGNSaveData.s_LotteryRatio_1[randomindex],
                           (int)CGNSaveData.s_LotteryRatio_2[randomindex],
                           (int)CGNSaveData.s_LotteryRatio_3[randomindex],
                       };
        int[] remains = { -1, -1, -1 };

        charui.SkillLotteryProcessed(num, getgold, getskills, potions, remains, ratios);

        charui.MySaveDataChanged(CGNTeamManagerBase.EMode.MODE_PROCESSLOTTERY);

        yield break;
    }

    /// <summary>
    /// Sends the UI the current ratio column, with -1 in every init and remain slot.
    /// </summary>
    public override IEnumerator GetSkillLotteryInfo()
    {
        CGNCharUI charui = CGNCharUI.s_Singleton.m_Value;
        if (null == charui)
            yield break;

        int randomindex = GetLotteryRandomIndex();
        int[] inits = { -1, -1, -1, -1, -1, -1 };
        int[] remains = { -1, -1, -1, -1, -1, -1 };
        int[] ratios = {
                           (int)CGNSaveData.s_LotteryRatio_1[randomindex],
                           (int)CGNSaveData.s_LotteryRatio_2[randomindex],
                           (int)CGNSaveData.s_LotteryRatio_3[randomindex],
                       };
        charui.SkillLotteryInfoReceived(inits, remains, ratios);
    }

    public override IEnumerator CheckMessageBlock(CGNRankingPlayer player, CGNCharUI.OnCheckMessageBlock onresult)
    {
        yield break;
    }

    public override IEnumerator BlockMessage(bool block)
    {
        yield break;
    }

    /// <summary>
    /// Converts emblems to gold at a tiered rate: 100 gold each, 105 from 30 emblems and 110 from
    /// 100. For example, 50 emblems become 5250 gold. A shortfall flags the UI to reopen the
    /// exchange after billing.
    /// </summary>
    public override IEnumerator GoldExchange(int emblems)
    {
        CGNCharUI charui = CGNCharUI.s_Singleton.m_Value;
        if (null == charui)
            yield break;
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

        if (savedata.m_Emblem < emblems)
        {
            charui.GoldExchangeFailed(emblems);
            charui.m_ShowGoldExchangeUIAfterBilling = true;
            charui.ShowNoEmblemDlg(charui.m_ShowingUIAfterPurchase);
            yield break;
        }

        int gold = 0;
        if (emblems >= 100)
        {
            gold = emblems * 110;
        }
        else if (emblems >= 30)
        {
            gold = emblems * 105;
        }
        else
        {
            gold = emblems * 100;
        }

        savedata.m_Emblem -= emblems;
        savedata.m_Gold += gold;

        charui.MySaveDataChanged(EMode.MODE_GOLDEXCHANGE);
        charui.GoldExchangeSuccess(emblems);
    }

    /// <summary>
    /// Applies a fixed charge table locally: 1 gives 200 gold, 3 give 630 and 5 give 1100, each
    /// adding a one-time skill level on the first charge. 10 gives 1440 gold plus one of every
    /// one-time item, but only while the daily bonus is enabled, and it stamps the bonus time. Any
    /// other value adds no gold but still counts a charge.
    /// </summary>
    public override IEnumerator GoldCharge(int emblems)
    {
        CGNCharUI charui = CGNCharUI.s_Singleton.m_Value;
        if (null == charui)
            yield break;

        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        bool first = savedata.IsFirstGoldCharge();
        bool enabledailygoldbonus = savedata.IsDailyGoldChargeBonusEnabled();
        int gold = 0;
        CGNSkillBase.ESkillType type = CGNSkillBase.ESkillType.SKILL_NONE;

        switch (emblems)
        {
            case 1:
                gold = 200;
                if (first)
                {
                    type = CGNSkillBase.ESkillType.SKILL_EXPUP;
                }
                break;
            case 3:
                gold = 630;
                if (first)
                {
                    type = CGNSkillBase.ESkillType.SKILL_RANKUP;
                }
                break;
            case 5:
                gold = 1100;
                if (first)
                {
                    type = CGNSkillBase.ESkillType.SKILL_ITEMUP;
                }
                break;
            case 10:
                if (!enabledailygoldbonus)
                {
                    charui.GoldChargeConfirmFailed(null);
                    yield break;
                }

                gold = 1440;
                for (int i = 0; i < savedata.m_aOneTimeItems.Length; ++i)
                {
                    savedata.m_aOneTimeItems[i]++;
                }
                savedata.m_LastDailyBonusGoldChargeTime = CLHSTime.GetCurrentDateTime();
                break;
        }
        savedata.m_Gold += (StrTALDELOREncryptedInt)gold;
        savedata.m_NumCharges++;

        if (type != CGNSkillBase.ESkillType.SKILL_NONE)
        {
            CGNSkillBase skill = savedata.m_SkillSystem.GetSkill(type);
            skill.IncreaseSkillLevel(null);
        }

        charui.MySaveDataChanged(EMode.MODE_GOLDEXCHANGE);
        charui.GoldChargeConfirmed(null);
    }

    /// <summary>
    /// Buys num sets of the four potion types, priced as num * 4 potions at shop item 30000's first
    /// gold price. Totals of 40 or more are halved, 12 or more pay 70%, and smaller orders pay 80%.
    /// For example, num 3 at 100 gold is 12 potions, so 1200 becomes 840 and each slot gains 3.
    /// </summary>
    public override IEnumerator BuyDiscountedPotions(int num)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

        int count = num * 4;
        CGNShopItem potion = CGNShopItemManager.s_Singleton.m_Value.GetShopItem(30000);
        int totalgold = count * potion.m_aGolds[0];
        if (count >= 40)
        {
            totalgold /= 2;
        }
        else if (count >= 12)
        {
            totalgold = totalgold * 7 / 10;
        }
        else
        {
            totalgold = totalgold * 4 / 5;
        }
        if (savedata.m_Gold < totalgold)
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.ShowPotionDiscountUI);
            }
            yield break;
        }
        savedata.m_Gold -= totalgold;
        for (int i = 0; i < 4; ++i)
        {
            savedata.m_aOneTimeItems[i] += num;
        }

        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(CGNTeamManagerBase.EMode.MODE_BUYITEM);
            CGNCharUI.s_Singleton.m_Value.ProcessBuyDiscountedPotionsSuccess(num);
        }
    }

    public override IEnumerator BuyDiscountedEquip(int item1, int item2, int item3)
    {
        yield break;
    }

    public override IEnumerator PaymentBonusCanceled()
    {
        yield break;
    }

    /// <summary>
    /// Unlike most methods here, this calls the character UI with no null check, so that singleton
    /// must exist.
    /// </summary>
    public override IEnumerator SetRidiculeMessage(string msg)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

        savedata.m_CustomRidiculeMessage = msg;

        CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_SETRIDICULEMSG);
        CGNCharUI.s_Singleton.m_Value.SetRidiculeSuccess();
        yield break;
    }

    public override IEnumerator Unregister(long myindex)
    {
        yield break;
    }
    public override IEnumerator SendInquiry(string title, string email, string msg)
    {
        yield break;
    }
    public override IEnumerator RollbackUnregister()
    {
        yield break;
    }

    /// <summary>
    /// The nickname is applied only when the character UI exists. Without it, nothing changes and
    /// no result is reported.
    /// </summary>
    public override IEnumerator SetCustomNickname(string nickname, string nickfont)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;

        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            savedata.m_NickName = CGNCharUI.s_Singleton.m_Value.m_SocialNickname = nickname;
            savedata.m_NickFont = nickfont;

            CGNCharUI.s_Singleton.m_Value.SetCustomNicknameSuccess();
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_SETCUSTOM_NICKNAME);
        }
        yield break;
    }

    /// <summary>
    /// Sets up an EXP or rank booster from the chosen countable service. A service that is missing
    /// or not buyable fails, and a booster of the same kind bought within the last 24 hours is
    /// refused with the expire message. Otherwise the entry at 1-based index sets the counter and
    /// value, replacing the earlier ones.
    /// </summary>
    public override IEnumerator BuySpecialBoost(CGNShopService.EService service, int index)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        CGNShopCountableService boostservice = (CGNShopCountableService)CGNShopItemManager.s_Singleton.m_Value.GetShopService((int)service);

        if (null == boostservice)
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.BuySpecialBoostFailed();
            }
            yield break;
        }
        if (!boostservice.IsBuyable(savedata))
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.BuySpecialBoostFailed();
            }
            yield break;
        }
        bool expired = false;
        switch(service)
        {
            case CGNShopService.EService.SERVICE_EXPBOOSTER:
                {
                    if (TALDELOR.CLHSTime.GetCurrentDateTime() < savedata.m_EXPBoostBuyTime.AddHours(24))
                    {
                        expired = true;
                    }
                }
                break;
            case CGNShopService.EService.SERVICE_RANKBOOSTER:
                {
                    if (TALDELOR.CLHSTime.GetCurrentDateTime() < savedata.m_RankBoostBuyTime.AddHours(24))
                    {
                        expired = true;
                    }
                }
                break;
        }
        if (expired)
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.BuySpecialBoostFailedDueToExpire();
            }
            yield break;
        }
        CGNShopCountableService.COneData onedata = boostservice.m_aDatas[index - 1];
        int counter = 0;
        // The fractional boost is stored as a whole percentage, truncated. For example, 0.5
        // becomes 50.
        int boostvalue = (int)(onedata.m_Data * 100);
        switch(service)
        {
            case CGNShopService.EService.SERVICE_EXPBOOSTER:
                {
                    savedata.m_EXPBoostBuyTime = CLHSTime.GetCurrentDateTime();
                    // The stack count doubles while the matching daily event is running. For
                    // example, 3 stacks per buy become a counter of 6.
                    if(CGNGameSetting.GetCurrentDailyEvent() == CGNGameSetting.EDailyEvent.EVENT_EXP2X)
                    {
                        counter = onedata.m_NumStackPerBuy * 2;
                    }
                    else
                    {
                        counter = onedata.m_NumStackPerBuy;
                    }
                    savedata.m_EXPBoostCounter = (StrTALDELOREncryptedInt)counter;
                    savedata.m_EXPBoostValue = (StrTALDELOREncryptedInt)boostvalue;
                }
                break;
            case CGNShopService.EService.SERVICE_RANKBOOSTER:
                {
                    savedata.m_RankBoostBuyTime = CLHSTime.GetCurrentDateTime();
                    if (CGNGameSetting.GetCurrentDailyEvent() == CGNGameSetting.EDailyEvent.EVENT_MORE_RANKBOOST)
                    {
                        counter = onedata.m_NumStackPerBuy * 2;
                    }
                    else
                    {
                        counter = onedata.m_NumStackPerBuy;
                    }
                    savedata.m_RankBoostCounter = (StrTALDELOREncryptedInt)counter;
                    savedata.m_RankBoostValue = (StrTALDELOREncryptedInt)boostvalue;
                }
                break;
        }

        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.BuySpecialBoostSuccess();
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_BUY_SPECIALBOOST);
        }
    }

    /// <summary>
    /// Buys off fatigue with gold. If there is no fatigue, success is reported without charging
    /// anything. Otherwise the count is capped at the current fatigue and priced at service 2's
    /// first gold entry with the same 3+ and 10+ discounts as quantity items. For example, 30 gold
    /// each with fatigue 4 and a request of 5 gives 4, and 120 * 9 / 10 = 108.
    /// </summary>
    public override IEnumerator BuyHot7(int num)
    {
        CGNSaveData savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        CGNShopService service = CGNShopItemManager.s_Singleton.m_Value.GetShopService(2);
        // Fatigue is brought up to date first, so the zero test and the cap use the current value
        // rather than a stale one.
        savedata.AdjustFatigueAndWinLose();
        if (savedata.m_Fatigue <= 0)
        {
            CGNCharUI.s_Singleton.m_Value.BuyHot7Success(num);
            CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_BUY_HOT7);
            yield break;
        }
        if (num > savedata.m_Fatigue)
        {
            num = (int)savedata.m_Fatigue;
        }
        int gold = service.m_aGolds[0] * num;
        if (num >= 10)
        {
            gold = gold * 4 / 5;
        }
        else if (num >= 3)
        {
            gold = gold * 9 / 10;
        }

        if (savedata.m_Gold < gold)
        {
            if (CGNCharUI.s_Singleton.m_Value != null)
            {
                CGNCharUI.s_Singleton.m_Value.ShowNoGoldDlg(CGNCharUI.s_Singleton.m_Value.m_ShowingUIAfterGoldExchange);
            }
            yield break;
        }
        savedata.m_Gold -= gold;
        savedata.m_Fatigue -= num;
        // The last game time is reset after paying, and the UI is told the capped count, not the
        // requested one.
        savedata.m_LastGameTime = TALDELOR.CLHSTime.GetCurrentDateTime();

        CGNCharUI.s_Singleton.m_Value.BuyHot7Success(num);
        CGNCharUI.s_Singleton.m_Value.MySaveDataChanged(EMode.MODE_BUY_HOT7);
    }
}
