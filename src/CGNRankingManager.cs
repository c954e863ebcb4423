/*
 * Keeps two player ranking lists in step with a web ranking server: a friends list matched by user
 * ID and a global top list matched by numeric index. Each CRankingList holds live CGNRankingPlayer
 * objects and tracks the local player. It sorts players by points, with app users first, and
 * writes a flat snapshot of CRankingOneInfo records to an encrypted save file. The manager's
 * coroutines post the local profile and score, read back top rankers, friend profiles and friend
 * scores, then rebuild, sort and renumber the lists before handing them to the character UI.
 * SendMyRank first shows the global list from the cached file, then replaces it with the server's
 * answer.
 */
using Pathfinding.Serialization.JsonFx;
using TALDELOR;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CGNRankingManager : IDisposable
{
    #region Constants
    /// <summary>
    /// Used three ways: it caps the global top list after sorting, sets the number of filler
    /// entries added to that list, and sets the most friend IDs sent in one request.
    /// </summary>
    public const int c_NumGlobalRankings = 50;
    #endregion

    #region Variables
    /// <summary>
    /// One ranking list. m_UseUserID picks how two players count as the same: by string ID when
    /// true, by numeric index when false. m_IMustInList makes UpdateMyPlayer insert the local
    /// player when the list has no entry for them.
    /// </summary>
    public class CRankingList : ILHSSerializable
    {
        /// <summary>
        /// Flat per-player snapshot written to and read from the save file. It holds only display
        /// data and the point total, with no links back to the list.
        /// </summary>
        public class CRankingOneInfo : ILHSSerializable
        {
            /// <summary>
            /// Stays -1 until SetupWithRankingPlayer copies a current ranking in.
            /// </summary>
            public int m_Ranking = -1;
            public int m_RankingPoint;
            public int m_Level;
            public string m_Nickname = string.Empty;
            public string m_NickFont = string.Empty;
            public int m_PortraitCode;
            public string m_PortraitURL = string.Empty;

            public CRankingOneInfo()
            {
            }

            #region Virtual ILHSSerializable Interface
            public string GetFullFileName(string name)
            {
                return string.Empty;
            }

            /// <summary>
            /// The same Add chain runs for both loading and saving through ref parameters. Adding,
            /// removing or reordering a field therefore changes the file layout and makes older
            /// files read wrongly.
            /// </summary>
            public bool _Serialize_DontCall_(CLHSSerializerBase ser)
            {
                ser.Add(ref m_Ranking).Add(ref m_RankingPoint);
                ser.Add(ref m_Level).Add(ref m_Nickname).Add(ref m_NickFont).Add(ref m_PortraitCode).Add(ref m_PortraitURL);

                return true;
            }
            #endregion

            /// <summary>
            /// Copies the player's display fields and current ranking. The encrypted point value is
            /// cast to a plain int for storage.
            /// </summary>
            public void SetupWithRankingPlayer(CGNRankingPlayer player)
            {
                m_Ranking = player.m_CurrentRanking;
                m_RankingPoint = (int)player.m_Point7;
                m_Level = player.m_Level;
                m_Nickname = player.m_Nickname;
                m_NickFont = player.m_NickFont;
                m_PortraitCode = player.m_PortraitCode;
                m_PortraitURL = player.m_PortraitURL;
            }
        }

        #region Static Variables
        /// <summary>
        /// Four-byte header passed to both the load and save processors to mark this file type.
        /// </summary>
        private static byte[] s_FileHeader = new byte[4] { (byte)'R', (byte)'A', (byte)'N', (byte)'K' }; // Should be 4byte.
        #endregion

        #region Variables
        /// <summary>
        /// File name handed to the load and save processors. It starts empty and is set per user by
        /// SetName in SendMyRank, so Load and Save should not run before that.
        /// </summary>
        private string m_Name;
        private bool m_UseUserID;
        private bool m_IMustInList;

        /// <summary>
        /// The local player. After AddPlayer or GetMyPlayerFromFriendList it is the same object as
        /// one entry of m_RankingPlayers, so changes to it show up in the list.
        /// </summary>
        public CGNRankingPlayer m_MyPlayer;
        public List<CGNRankingPlayer> m_RankingPlayers = new List<CGNRankingPlayer>();
        /// <summary>
        /// Keyed by player index. It is rebuilt from m_RankingPlayers by ExportToRankingInfo on
        /// every save and filled from the file on load.
        /// </summary>
        public Dictionary<long, CRankingOneInfo> m_RankingInfos = new Dictionary<long, CRankingOneInfo>();
        public CRankingOneInfo m_MyRankingInfo = new CRankingOneInfo();
        #endregion

        #region Constructors
        public CRankingList(string name, bool useID, bool imustinlist)
        {
            m_Name = name;
            m_UseUserID = useID;
            m_IMustInList = imustinlist;
        }
        #endregion

        #region Virtual ILHSSerializable Interface
        public string GetFullFileName(string name)
        {
            return string.Format("SAVE/{0}.dat", name);
        }

        /// <summary>
        /// File layout: an entry count, then index and CRankingOneInfo pairs, then the local
        /// player's own record. Saving first rebuilds the dictionary from the live players, so the
        /// file always reflects the current list.
        /// </summary>
        public bool _Serialize_DontCall_(CLHSSerializerBase ser)
        {
            if (ser.m_IsLoading)
            {
                try
                {
                    long index = 0;
                    // Cleared first so entries from an earlier load do not survive alongside the
                    // file's contents.
                    m_RankingInfos.Clear();
                    int numranks = 0;
                    ser.Add(ref numranks);
                    for (int i = 0; i < numranks; i++)
                    {
                        CRankingOneInfo rank = new CRankingOneInfo();

                        ser.Add(ref index);
                        if (!ser.Serialize(ref rank))
                        {
                            return false;
                        }
                        // A repeated index in the file overwrites the earlier entry.
                        m_RankingInfos[index] = rank;
                    }
                    if (!ser.Serialize(ref m_MyRankingInfo))
                    {
                        return false;
                    }
                }
                catch (Exception exception)
                {
                    // After a caught exception the method still reaches return true, keeping
                    // whatever entries were read before the failure.
                    CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Ranking Info {0} load failed: {1}", m_Name, exception.ToString());
                    CLHSThrowCommon.s_ExceptionThrowed = false;
                }
            }
            else
            {
                // Also calls UpdateMyPlayer, which refreshes the local player's profile from save
                // data before it is exported.
                this.ExportToRankingInfo();
                int numranks = m_RankingInfos.Count;
                ser.Add(ref numranks);
                foreach (KeyValuePair<long, CRankingOneInfo> rank in m_RankingInfos)
                {
                    long index = rank.Key;
                    CRankingOneInfo rankinfo = rank.Value;
                    ser.Add(ref index);
                    if (!ser.Serialize(ref rankinfo))
                    {
                        return false;
                    }
                }
                if (!ser.Serialize(ref m_MyRankingInfo))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        public bool Load()
        {
            // Passes the file header, the current m_Name, this object as the serializer target and
            // the save-data AES key. It returns false without a message when the processor fails.
            if (!CLHSLoadProcessor.Load(s_FileHeader, m_Name, this, true, CGNSaveData.s_SaveDataAESKey, true))
            {
                return false;
            }
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "Ranking data {0} Loading Finished", m_Name);

            return true;
        }

        public bool Save()
        {
            // Same arguments as Load plus a value of 1 ahead of the name.
            if (!CLHSSaveProcessor.Save(s_FileHeader, 1, m_Name, this, true, CGNSaveData.s_SaveDataAESKey, true))
            {
                return false;
            }
            CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "Ranking data {0} Saving Finished", m_Name);

            return true;
        }

        public void SetName(string name)
        {
            m_Name = name;
        }

        /// <summary>
        /// For the friends list (ID mode) two entries match on m_ID. For the global list (index
        /// mode) they match on m_Index.
        /// </summary>
        public bool IsSamePlayer(CGNRankingPlayer p1, CGNRankingPlayer p2)
        {
            return (m_UseUserID && p1.m_ID == p2.m_ID) || (!m_UseUserID && p1.m_Index == p2.m_Index);
        }

        /// <summary>
        /// Merges duplicates instead of adding them. If a matching entry exists, the incoming data
        /// is copied into it and the passed object is dropped. A new entry that matches m_MyPlayer
        /// is added as the m_MyPlayer object itself, so the two stay one instance. Passing
        /// m_MyPlayer when it is already listed copies it onto itself.
        /// </summary>
        public void AddPlayer(CGNRankingPlayer player)
        {
            // Same player is in the list.
            for (int i = 0; i < m_RankingPlayers.Count; i++)
            {
                CGNRankingPlayer p = m_RankingPlayers[i];
                if (IsSamePlayer(p, player))
                {
                    p.CopySocialAndRankingDataFrom(player);
                    return;
                }
            }
            if (m_MyPlayer != null && IsSamePlayer(m_MyPlayer, player))
            {
                m_MyPlayer.CopySocialAndRankingDataFrom(player);
                m_RankingPlayers.Add(m_MyPlayer);
            }
            else
            {
                m_RankingPlayers.Add(player);
            }
        }

        /// <summary>
        /// Linear scan that returns the first player with this ID, or null.
        /// </summary>
        public CGNRankingPlayer GetPlayer(string id)
        {
            for (int i = 0; i < m_RankingPlayers.Count; i++)
            {
                if (m_RankingPlayers[i].m_ID == id)
                {
                    return m_RankingPlayers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan on the raw social ID that returns the first match, or null.
        /// </summary>
        public CGNRankingPlayer GetPlayerWithRawSocialID(string id)
        {
            for (int i = 0; i < m_RankingPlayers.Count; i++)
            {
                if (m_RankingPlayers[i].m_RawSocialID == id)
                {
                    return m_RankingPlayers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan on the numeric index that returns the first match, or null.
        /// </summary>
        public CGNRankingPlayer GetPlayer(long index)
        {
            for (int i = 0; i < m_RankingPlayers.Count; i++)
            {
                if (m_RankingPlayers[i].m_Index == index)
                {
                    return m_RankingPlayers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the local player with the same key this list uses for identity: the user ID in
        /// ID mode, the user index otherwise.
        /// </summary>
        private CGNRankingPlayer GetMyPlayerInList()
        {
            if (m_UseUserID)
            {
                return GetPlayer(CLHSCommonDatum.s_UID);
            }
            else
            {
                return GetPlayer(CLHSNetworkPlayerManagerBase.s_MyUserIndex);
            }
        }

        /// <summary>
        /// Finds the local player on first use: from the list if present, otherwise by creating one
        /// from the user index and UID. Every call then copies level, profile and win/loss stats
        /// from save data. The point total is left untouched here.
        /// </summary>
        public CGNRankingPlayer UpdateMyPlayer()
        {
            var savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
            if (m_MyPlayer == null)
            {
                m_MyPlayer = GetMyPlayerInList();
                // Did not have the data from server
                if (m_MyPlayer == null)
                {
                    m_MyPlayer = new CGNRankingPlayer(this, CLHSNetworkPlayerManagerBase.s_MyUserIndex, CLHSCommonDatum.s_UID);
                    m_MyPlayer.m_UsingThisApp = true;
                    if (m_IMustInList)
                    {
                        // The new entry is appended, so its ranking index is the current count,
                        // which is last place.
                        m_MyPlayer.m_RankingIndex = m_RankingPlayers.Count;
                        AddPlayer(m_MyPlayer);
                    }
                }
            }
            m_MyPlayer.m_Level = savedata.GetLevel();
            m_MyPlayer.m_Nickname = savedata.m_NickName;
            m_MyPlayer.m_NickFont = savedata.m_NickFont;
            m_MyPlayer.m_PortraitCode = savedata.m_PortraitCode;
            m_MyPlayer.m_PortraitURL = savedata.m_PortraitURL;
            m_MyPlayer.m_NumWin = (int)savedata.m_NumWin;
            m_MyPlayer.m_NumLose = (int)savedata.m_NumLose;
            m_MyPlayer.m_NumDraw = (int)savedata.m_NumDraw;
            m_MyPlayer.m_NumAbandon = (int)savedata.m_NumAbandon;
            m_MyPlayer.m_Power = (int)savedata.m_PowerLevel;
            m_MyPlayer.m_Agility = (int)savedata.m_AgilityLevel;
            m_MyPlayer.m_UsingThisApp = true;
            return m_MyPlayer;
        }

        public void SetMyRankPoint(int pt)
        {
            CGNRankingPlayer myplayer = UpdateMyPlayer();
            // Stored as an encrypted int. RandomEncrypt re-encrypts the stored value after the
            // assignment.
            myplayer.m_Point7 = (StrTALDELOREncryptedInt)pt;
            myplayer.m_Point7.RandomEncrypt();
        }

        /// <summary>
        /// Resets ranking state for every listed player. The local player is reset separately when
        /// not in the list, such as in the global list after trimming, so its state is still valid.
        /// </summary>
        public void InitRankings()
        {
            for (int i = 0; i < m_RankingPlayers.Count; i++)
            {
                m_RankingPlayers[i].InitRanking();
            }
            if (GetMyPlayerInList() == null)
            {
                UpdateMyPlayer();
                m_MyPlayer.InitRanking();
            }
        }

        public void UpdateRankings()
        {
            for (int i = 0; i < m_RankingPlayers.Count; i++)
            {
                m_RankingPlayers[i].UpdateRanking();
            }
        }

        /// <summary>
        /// App users get a bonus of 100,000,000 that outweighs any point total below it. For
        /// example, an app user with 10 points (100000010) ranks above a non-user with 5,000,000
        /// points.
        /// </summary>
        private int GetFriendPriority(CGNRankingPlayer p)
        {
            int pt = 0;
            if (p.m_UsingThisApp)
            {
                pt += 100000000;
            }
            return pt;
        }

        public void Sort()
        {
            // Sorts in descending order of bonus plus points. With p1 = 100000300 and p2 =
            // 100000500 the comparer returns 200, so p2 comes first. List.Sort is not stable, so
            // players with equal totals may swap places.
            m_RankingPlayers.Sort((p1, p2) =>
            {
                // bigger is higher
                int mypt = GetFriendPriority(p1) + (int)p1.m_Point7;
                int yourpt = GetFriendPriority(p2) + (int)p2.m_Point7;
                return yourpt - mypt;
            });

            // Renumbers each player's m_RankingIndex to its new position.
            for (int i = 0; i < m_RankingPlayers.Count; i++)
            {
                m_RankingPlayers[i].m_RankingIndex = i;
            }
        }

        /// <summary>
        /// Rebuilds the save snapshot. Only entries with a positive index are kept, keyed by that
        /// index. The global list's filler entries have indices above uint.MaxValue, so they are
        /// saved too.
        /// </summary>
        public void ExportToRankingInfo()
        {
            m_RankingInfos.Clear();
            int numplayers = m_RankingPlayers.Count;
            for (int i = 0; i < numplayers; i++)
            {
                CGNRankingPlayer p = m_RankingPlayers[i];

                // Not yet decided to make ranking
                if (p.m_Index > 0)
                {
                    CRankingOneInfo info = new CRankingOneInfo();
                    info.SetupWithRankingPlayer(p);
                    m_RankingInfos[p.m_Index] = info;
                }
            }
            UpdateMyPlayer();
            // Runs after UpdateMyPlayer, so m_MyPlayer is non-null and has fresh profile data.
            m_MyRankingInfo.SetupWithRankingPlayer(m_MyPlayer);
        }

        /// <summary>
        /// Checks every listed player for a ranking change, checks the local player separately when
        /// unlisted, and then saves the list.
        /// </summary>
        public void CheckRankChanges()
        {
            for (int i = 0; i < m_RankingPlayers.Count; i++)
            {
                m_RankingPlayers[i].CheckRankingChange();
            }
            if (GetMyPlayerInList() == null)
            {
                UpdateMyPlayer();
                m_MyPlayer.CheckRankingChange();
            }
            Save();
        }
    }

    /// <summary>
    /// Set by the constructor and cleared by Dispose.
    /// </summary>
    public static CLHSSingleton<CGNRankingManager> s_Singleton = new CLHSSingleton<CGNRankingManager>();
    /// <summary>
    /// Gates GetPlayersInfo, GetPlayersScore and SendUserMessage, and whether SendMyRank starts the
    /// friends info request.
    /// </summary>
    public static bool s_IsSocialEnabled = false;

    /// <summary>
    /// Base server address chosen by edition in the constructor. Each endpoint below is this base
    /// plus a script name.
    /// </summary>
    private static string s_URL;
    private static string s_URL_SetMyInfo;
    private static string s_URL_GetFriendsInfo;
    private static string s_URL_GetFriendsScore;
    private static string s_URL_AddMyScore;
    private static string s_URL_SendMessage;

    /// <summary>
    /// The friends list matches players by user ID and always includes the local player. The global
    /// list matches by index and does not insert the local player on its own. Both start without a
    /// file name until SendMyRank names them.
    /// </summary>
    public CRankingList m_FriendsRankingList = new CRankingList(string.Empty, true, true);
    public CRankingList m_GlobalTopRankingList = new CRankingList(string.Empty, false, false);

    /// <summary>
    /// Encrypts and decrypts nicknames, portrait URLs and the request payload exchanged with the
    /// ranking server.
    /// </summary>
    public CLHSAES256 m_AES;

    public bool m_MyScoreAdded;
    #endregion

    #region Constructors
    /// <summary>
    /// Registers this instance as the singleton and builds every endpoint URL from the edition's
    /// base address.
    /// </summary>
    public CGNRankingManager()
    {
        s_Singleton.Set(this);

        m_AES = new CLHSAES256("REPLACE_WITH_32_CHAR_AES_KEY_000");
        if (CGNCommon.s_Edition == CGNCommon.EEdition.ED_CHINA)
        {
            s_URL = "http://ranking-cn.example/chinasingle/";
        }
        else
        {
            s_URL = "http://203.0.113.10/kakao/";
        }

        s_URL_SetMyInfo = s_URL + "setrankinfo.php";
        s_URL_GetFriendsInfo = s_URL + "getfriendsinfo.php";
        s_URL_GetFriendsScore = s_URL + "getfriendspt7.php";
        s_URL_AddMyScore = s_URL + "updaterank2.php";
        s_URL_SendMessage = s_URL + "sendmessage.php";
    }
    #endregion

    #region Virtual IDisposable Interface
    public void Dispose()
    {
        s_Singleton.Reset();
    }
    #endregion

    #region Member functions (Rankings)
    /// <summary>
    /// Rebuilds the friends list from social friend data. The local player is looked up before the
    /// Clear, so it survives as the first entry when it was already listed. Then at most the last
    /// 300 friends are added, walking from the end. With 350 friends, i runs from 349 down to 50.
    /// </summary>
    public void BuildRankingPlayers(List<CLHSSocialBase.CFriendInfo> players)
    {
        // Get myself
        CGNRankingPlayer myRankingPlayer = GetMyPlayerFromFriendList();
        {
            m_FriendsRankingList.m_RankingPlayers.Clear();

            if (myRankingPlayer != null)
            {
                m_FriendsRankingList.AddPlayer(myRankingPlayer);
            }
        }
        {
            int numplayers = players.Count;
            if (numplayers > 300)
            {
                numplayers = 300;
            }
            for (int i = players.Count - 1; i >= players.Count - numplayers; i--)
            {
                // Friends are created with index 0. Their real index arrives later from
                // GetPlayersInfo.
                CGNRankingPlayer rankingplayer = new CGNRankingPlayer(m_FriendsRankingList, 0, players[i].m_ID);
                rankingplayer.m_RawSocialID = players[i].m_RawSocialID;
                rankingplayer.m_Nickname = players[i].m_Nickname;
                rankingplayer.m_PortraitURL = players[i].m_PortraitURL;
                rankingplayer.m_UsingThisApp = players[i].m_UsingThisApp;
                // The position this entry will take if AddPlayer appends it. The value is unused
                // when AddPlayer merges the entry into an existing one with the same ID.
                rankingplayer.m_RankingIndex = m_FriendsRankingList.m_RankingPlayers.Count;
                m_FriendsRankingList.AddPlayer(rankingplayer);
            }
        }
    }
    #endregion

    #region Member Functions

    /// <summary>
    /// Builds the global top list from the server response when data is given, or from the cached
    /// m_RankingInfos when data is null. It then adds 50 filler entries and the local player,
    /// sorts, trims the list to c_NumGlobalRankings and sends it to the UI.
    /// </summary>
    private void SetupTopRankersAndMyRank(Dictionary<string, object> data)
    {
        if (data != null)
        {
            // Each toprank element is an array in the order index, encrypted nickname, font,
            // encrypted portrait URL, level, points.
            object[] toprank = (object[])data["toprank"];
            m_GlobalTopRankingList.m_RankingPlayers.Clear();
            for (int i = 0; i < toprank.Length; i++)
            {
                object[] info = (object[])toprank[i];
                // Converting through ToString accepts the value whether the reader produced a
                // string or a number.
                long index = Convert.ToInt64(info[0].ToString());
                string nickname = (string)info[1];
                string nickfont = (string)info[2];
                string portraiturl = (string)info[3];
                int level = Convert.ToInt32(info[4].ToString());
                int rankingpt = Convert.ToInt32(info[5].ToString());

                CGNRankingPlayer player = new CGNRankingPlayer(m_GlobalTopRankingList, index, string.Empty);
                player.m_Index = index;
                player.m_Nickname = m_AES.AESDecrypt256(nickname);
                player.m_NickFont = nickfont;
                player.m_PortraitURL = m_AES.AESDecrypt256(portraiturl);
                player.m_Level = level;
                player.m_Point7 = (StrTALDELOREncryptedInt)rankingpt;
                player.m_UsingThisApp = true;
                m_GlobalTopRankingList.AddPlayer(player);
            }
        }
        else
        {
            m_GlobalTopRankingList.m_RankingPlayers.Clear();
            // Offline path: each cached record becomes a player again. The portrait code comes
            // from the cache here, unlike the server path.
            foreach (KeyValuePair<long, CRankingList.CRankingOneInfo> info in m_GlobalTopRankingList.m_RankingInfos)
            {
                long index = info.Key;
                CRankingList.CRankingOneInfo rankinfo = info.Value;
                CGNRankingPlayer player = new CGNRankingPlayer(m_GlobalTopRankingList, index, string.Empty);
                player.m_Index = index;
                player.m_Nickname = rankinfo.m_Nickname;
                player.m_NickFont = rankinfo.m_NickFont;
                player.m_PortraitCode = rankinfo.m_PortraitCode;
                player.m_PortraitURL = rankinfo.m_PortraitURL;
                player.m_Level = rankinfo.m_Level;
                player.m_Point7 = (StrTALDELOREncryptedInt)rankinfo.m_RankingPoint;
                player.m_UsingThisApp = true;
                m_GlobalTopRankingList.AddPlayer(player);
            }
        }
        if (data != null)
        {
            // PT7 is the local point total and total is the local world rank. Both lists receive
            // the same point value.
            int rankpoint = Convert.ToInt32(data["PT7"].ToString());
            m_FriendsRankingList.SetMyRankPoint(rankpoint);
            m_GlobalTopRankingList.SetMyRankPoint(rankpoint);
            // SetMyRankPoint has just run UpdateMyPlayer, so m_MyPlayer is non-null here.
            m_GlobalTopRankingList.m_MyPlayer.m_CurrentRanking = Convert.ToInt32(data["total"].ToString());
        }
        else
        {
            int myrankpt = m_GlobalTopRankingList.m_MyRankingInfo.m_RankingPoint;
            m_FriendsRankingList.SetMyRankPoint(myrankpt);
            m_GlobalTopRankingList.SetMyRankPoint(myrankpt);
            m_GlobalTopRankingList.m_MyPlayer.m_CurrentRanking = m_GlobalTopRankingList.m_MyRankingInfo.m_Ranking;
        }
        for (int i = 0; i < c_NumGlobalRankings; i++)
        {
            // Points rise in steps of 19 per power of ten. i=0 gives 1×50=50, i=18 gives
            // 19×50=950, i=19 gives 10×50=500, and i=49 gives 12×100×50=60000.
            int mainbit = ((i % 19) + 1) * (int)(Math.Pow(10, i / 19));
            int point7 = mainbit * c_NumGlobalRankings;
            // Set index to a invalid status
            long index = (long)uint.MaxValue + 1 + i;
            // Levels 1, 3, 5 and so on, capped at c_MaxLevel.
            int level = i * 2 + 1;
            if (level > CGNSaveData.c_MaxLevel)
            {
                level = CGNSaveData.c_MaxLevel;
            }
            CGNRankingPlayer player = new CGNRankingPlayer(m_GlobalTopRankingList, index, string.Empty);
            player.m_Index = index;
            // s_DummyRankUsers must hold at least c_NumGlobalRankings names.
            player.m_Nickname = CGNStageServerCommon.s_DummyRankUsers[i];
            player.m_NickFont = CGNGame.s_Singleton.m_Value.m_SaveData.m_NickFont;
            // Portrait codes cycle from 1 to 30.
            player.m_PortraitCode = i % 30 + 1;
            player.m_PortraitURL = string.Empty;
            player.m_Level = level;
            player.m_Point7 = (StrTALDELOREncryptedInt)point7;
            player.m_UsingThisApp = true;
            m_GlobalTopRankingList.AddPlayer(player);
        }
        // Makes sure the local player is in the list before sorting. If the server's top list
        // already holds the same index, AddPlayer merges instead of duplicating.
        m_GlobalTopRankingList.AddPlayer(m_GlobalTopRankingList.UpdateMyPlayer());
        m_GlobalTopRankingList.InitRankings();
        m_GlobalTopRankingList.Sort();
        if (m_GlobalTopRankingList.m_RankingPlayers.Count > c_NumGlobalRankings)
        {
            // Trimming comes after sorting, so the local player drops out when ranked below the
            // 50th place.
            m_GlobalTopRankingList.m_RankingPlayers.RemoveRange(c_NumGlobalRankings, m_GlobalTopRankingList.m_RankingPlayers.Count - c_NumGlobalRankings);
        }
        m_GlobalTopRankingList.UpdateRankings();
        CGNCharUI.s_Singleton.m_Value.SetupRankingUI(m_GlobalTopRankingList, 0);
    }

    private void SetupMyWorldRank()
    {
        CGNCharUI.s_Singleton.m_Value.SetupMyWorldRanking();
    }
    #endregion

    #region Web Interface Member Functions
    /// <summary>
    /// Names both save files after the user index. When rankings are requested, it shows the cached
    /// global list at once and then overwrites it with the server's data. The request always
    /// carries uid. Unless nosendmydata is set, it also carries the profile as AES-encrypted JSON
    /// with an MD5 of the plaintext. The reply must have result 0 and an encData whose MD5 matches
    /// before it is used.
    /// </summary>
    public IEnumerator SendMyRank(bool requestRankingAndFriendsinfo, bool nosendmydata)
    {
        m_FriendsRankingList.SetName(CLHSNetworkPlayerManagerBase.s_MyUserIndex.ToString() + "Social");
        m_GlobalTopRankingList.SetName(CLHSNetworkPlayerManagerBase.s_MyUserIndex.ToString() + "Global");
        if (requestRankingAndFriendsinfo)
        {
            m_GlobalTopRankingList.Load();
            SetupTopRankersAndMyRank(null);
            SetupMyWorldRank();
        }
        // Without basic server info the method stops after the cached list is shown.
        if (CGNTeamManager_ClientStore.s_BasicInfoReceivedFromServer == false)
        {
            yield break;
        }

        var savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        CGNTeamManagerBase tman = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
        string nickname;
        string nickfont;
        int portraitcode;
        string portraiturl;
        savedata.GetProfileForExport(out nickname, out nickfont, out portraitcode, out portraiturl);

        StringBuilder getParams = new StringBuilder();
        getParams.AppendFormat("&uid={0}", CLHSCommonDatum.s_UID);
        if (!nosendmydata)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["ix"] = CLHSNetworkPlayerManagerBase.s_MyUserIndex;
            data["lv"] = savedata.GetLevel();
            data["nn"] = m_AES.AESEncrypt256(nickname);
            data["nnfont"] = nickfont;
            data["pr"] = portraitcode;
            data["prurl"] = m_AES.AESEncrypt256(portraiturl);
            data["win"] = (int)savedata.m_NumWin;
            data["lose"] = (int)savedata.m_NumLose;
            data["draw"] = (int)savedata.m_NumDraw;
            data["abd"] = (int)savedata.m_NumAbandon;
            data["str"] = (int)savedata.m_PowerLevel;
            data["agl"] = (int)savedata.m_AgilityLevel;
            // Sent as 0 when rankings are requested and 1 otherwise.
            data["noranking"] = requestRankingAndFriendsinfo ? 0 : 1;	// to update with no ranking info
            // The score sent is the global list's local point total, which SetMyRankPoint keeps
            // equal in both lists.
            data["pt7"] = (int)m_GlobalTopRankingList.m_MyPlayer.m_Point7;
            string rawdata = JsonWriter.Serialize(data);
            var md5str = CLHSCommonDatum.ComputeMD5String(rawdata);
            var encdata = m_AES.AESEncrypt256(rawdata);
            // The encrypted payload passes through EscapeURL, while the MD5 string is appended as
            // is.
            getParams.AppendFormat("&encData={0}", UnityEngine.WWW.EscapeURL(encdata));
            getParams.AppendFormat("&md5={0}", md5str);
        }
        var postresult = new CLHSNetwork.CWWWPostResult();
        yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tman.WWWPost(postresult, s_URL_SetMyInfo, getParams.ToString())));
        string resultGet = postresult.m_ResultStr.Trim();
        if (resultGet != null)
        {
            try
            {
                var reader = new JsonReader(resultGet);
                var data = (Dictionary<string, object>)reader.Deserialize();
                if (!data.ContainsKey("result"))
                {
                    CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "My setrank is failed.");
                    yield break;
                }
                // This unboxing cast needs a boxed int. Any other type throws, and the catch below
                // reports it.
                int result = (int)data["result"];
                if (result != 0)
                {
                    CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "My setrank is failed: {0}", result);
                    yield break;
                }
                string decoded = m_AES.AESDecrypt256((string)data["encData"]);
                string md5 = (string)data["md5"];
                // Compared without regard to case, so upper- and lower-case hex digests both pass.
                if (string.Compare(md5, CLHSCommonDatum.ComputeMD5String(decoded), true) != 0)
                {
                    CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "My setrank is failed: md5 check");
                    yield break;
                }
                reader = new JsonReader(decoded);
                data = (Dictionary<string, object>)reader.Deserialize();

                if (requestRankingAndFriendsinfo)
                {
                    // Rankings info
                    SetupTopRankersAndMyRank(data);
                    SetupMyWorldRank();

                    if (s_IsSocialEnabled)
                    {
                        // Started as a separate coroutine and not awaited, so this method ends
                        // before friends info arrives.
                        CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(GetPlayersInfo()));
                    }
                }
            }
            catch (Exception exception)
            {
                CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in SendMyRank: {0}", exception.ToString());
                yield break;
            }
        }
    }

    /// <summary>
    /// Finds the local player in the friends list by user index. When found, it becomes the list's
    /// m_MyPlayer, so later updates go to the listed object.
    /// </summary>
    public CGNRankingPlayer GetMyPlayerFromFriendList()
    {
        CGNRankingPlayer player = m_FriendsRankingList.GetPlayer(CLHSNetworkPlayerManagerBase.s_MyUserIndex);
        if (player != null)
        {
            // Set Mine to the one in ranking list
            m_FriendsRankingList.m_MyPlayer = player;
        };
        return player;
    }

    /// <summary>
    /// Loads the cached friends snapshot into m_RankingInfos, then requests profiles for listed
    /// friends in blocks of up to c_NumGlobalRankings entries. For example, 120 entries go as
    /// blocks of 50, 50 and 20. Returned records update players matched by UID. A missing result, a
    /// nonzero result or a null info array ends the coroutine before the final init, sort and UI
    /// steps.
    /// </summary>
    public IEnumerator GetPlayersInfo()
    {
        if (!s_IsSocialEnabled)
        {
            yield break;
        }
        m_FriendsRankingList.Load();
        CGNTeamManagerBase tman = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
        int numplayers = 0;
        // The step numplayers is set inside the body to the size of the block just sent.
        for (int i = 0; i < m_FriendsRankingList.m_RankingPlayers.Count; i += numplayers)
        {
            numplayers = m_FriendsRankingList.m_RankingPlayers.Count - i;
            if (numplayers > c_NumGlobalRankings)
            {
                numplayers = c_NumGlobalRankings;
            }
            StringBuilder players = new StringBuilder();
            for (int j = 0; j < numplayers; j++)
            {
                CGNRankingPlayer player = m_FriendsRankingList.m_RankingPlayers[i + j];
                // The local user is skipped, so a block may carry one ID fewer than its size.
                if (player.m_ID == CLHSCommonDatum.s_UID)
                {
                    continue;
                }
                if (players.Length != 0)
                {
                    players.AppendFormat(",{0}", player.m_ID);
                }
                else
                {
                    players.Append(player.m_ID.ToString());
                }
            }

            StringBuilder getParams = new StringBuilder();
            getParams.AppendFormat("list={0}", players.ToString());
            // The loading message is set only while each request is waiting.
            CGNGame.s_CustomLoadingProgressMsg = CLHSOutStringManager.s_Singleton.GetOutString("ingetfriendsinfo");
            var postresult = new CLHSNetwork.CWWWPostResult();
            yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tman.WWWPost(postresult, s_URL_GetFriendsInfo, getParams.ToString())));
            CGNGame.s_CustomLoadingProgressMsg = string.Empty;
            string resultGet = postresult.m_ResultStr.Trim();
            if (resultGet != null)
            {
                try
                {
                    var reader = new JsonReader(resultGet);
                    var data = (Dictionary<string, object>)reader.Deserialize();
                    if (!data.ContainsKey("result"))
                    {
                        yield break;
                    }
                    int result = (int)data["result"];
                    if (result != 0)
                    {
                        yield break;
                    }
                    // Each entry is a dictionary with fields as strings. The loop reads its values
                    // with string casts.
                    object[] info = (object[])data["info"];
                    if (info == null)
                    {
                        yield break;
                    }
                    for (int j = 0; j < info.Length; j++)
                    {
                        Dictionary<string, object> playerinfo = (Dictionary<string, object>)info[j];
                        string id = (string)playerinfo["UID"];
                        if (string.IsNullOrEmpty(id))
                        {
                            continue;
                        }

                        CGNRankingPlayer player = m_FriendsRankingList.GetPlayer(id);
                        if (player == null)
                        {
                            continue;
                        }
                        string levelstr = (string)playerinfo["LV"];
                        // This is the first point at which a friend gains a real index, which
                        // GetPlayersScore requires.
                        player.m_Index = Convert.ToInt64((string)playerinfo["IX"]);
                        // An empty or missing level string becomes 0.
                        player.m_Level = string.IsNullOrEmpty(levelstr) ? 0 : Convert.ToInt32(levelstr);
                        player.m_Nickname = m_AES.AESDecrypt256((string)playerinfo["NN"]);
                        player.m_NickFont = (string)playerinfo["NNFont"];
                        player.m_PortraitCode = Convert.ToInt32((string)playerinfo["PR"]);
                        player.m_PortraitURL = m_AES.AESDecrypt256((string)playerinfo["PRURL"]);
                        player.m_NumWin = Convert.ToInt32((string)playerinfo["Win"]);
                        player.m_NumLose = Convert.ToInt32((string)playerinfo["Lose"]);
                        player.m_NumDraw = Convert.ToInt32((string)playerinfo["Draw"]);
                        player.m_NumAbandon = Convert.ToInt32((string)playerinfo["Abd"]);
                        player.m_Power = Convert.ToInt32((string)playerinfo["STR"]);
                        player.m_Agility = Convert.ToInt32((string)playerinfo["AGL"]);
                        player.m_Point7 = (StrTALDELOREncryptedInt)Convert.ToInt32((string)playerinfo["PT7"]);
                        player.m_Point7.RandomEncrypt();
                        player.m_UsingThisApp = true;
                    }
                }
                catch (Exception exception)
                {
                    CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in GetPlayersInfo: {0}", exception.ToString());
                }
            }
        }
        // Ranking state is reset before sorting, then updated from the new order.
        m_FriendsRankingList.InitRankings();
        m_FriendsRankingList.Sort();
        m_FriendsRankingList.UpdateRankings();
        // Change Ranking UI for the player's ranking
        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.CheckAllFriendsRankingChange();
        }
    }
    /// <summary>
    /// Sends point requests only for friends who use the app and have an index. Each batch holds up
    /// to c_NumGlobalRankings such players. Scores are matched back by index. Afterward it sorts
    /// and updates rankings without resetting them first.
    /// </summary>
    public IEnumerator GetPlayersScore()
    {
        if (!s_IsSocialEnabled)
        {
            yield break;
        }
        CGNTeamManagerBase tman = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
        for (int i = 0; i < m_FriendsRankingList.m_RankingPlayers.Count; )
        {
            StringBuilder players = new StringBuilder();
            int numplayers = 0;
            int j = 0;
            // j counts entries scanned, not entries sent. If 10 of the first 60 entries are
            // skipped, the first batch scans 60 and sends 50, and i advances by 60.
            for (; j < m_FriendsRankingList.m_RankingPlayers.Count - i; j++)
            {
                if (numplayers >= c_NumGlobalRankings)
                {
                    break;
                }
                CGNRankingPlayer player = m_FriendsRankingList.m_RankingPlayers[i + j];
                if (player.m_ID == CLHSCommonDatum.s_UID)
                {
                    continue;
                }
                if (player.m_Index == 0 || !player.m_UsingThisApp)
                {
                    continue;
                }
                if (players.Length != 0)
                {
                    players.AppendFormat(",{0}", player.m_ID);
                }
                else
                {
                    players.Append(player.m_ID.ToString());
                }
                numplayers++;
            }
            i += j;
            StringBuilder getParams = new StringBuilder();
            getParams.AppendFormat("list={0}", players.ToString());
            var postresult = new CLHSNetwork.CWWWPostResult();
            yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tman.WWWPost(postresult, s_URL_GetFriendsScore, getParams.ToString())));
            string resultGet = postresult.m_ResultStr.Trim();
            if (resultGet != null)
            {
                JsonReader reader = new JsonReader(resultGet);
                try
                {
                    var data = (Dictionary<string, object>)reader.Deserialize();
                    if (!data.ContainsKey("result"))
                    {
                        yield break;
                    }
                    int result = (int)data["result"];
                    if (result != 0)
                    {
                        yield break;
                    }
                    object[] scores = (object[])data["info"];
                    if (scores == null)
                    {
                        yield break;
                    }
                    // Reuses j after i has already advanced, so it no longer tracks the scan.
                    for (j = 0; j < scores.Length; j++)
                    {
                        Dictionary<string, object> score = (Dictionary<string, object>)scores[j];
                        long userindex = Convert.ToInt64((string)score["IX"]);
                        CGNRankingPlayer player = m_FriendsRankingList.GetPlayer(userindex);
                        if (player == null)
                        {
                            continue;
                        }
                        player.m_Point7 = (StrTALDELOREncryptedInt)Convert.ToInt32((string)score["PT7"]);
                        player.m_Point7.RandomEncrypt();
                    }
                }
                catch (Exception e)
                {
                    CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_EXCEPTION, "Exception is invoked in GetPlayersScore: {0}", e.ToString());
                }
            }
        }

        m_FriendsRankingList.Sort();
        m_FriendsRankingList.UpdateRankings();
        // Change Ranking UI for the player's ranking
        if (CGNCharUI.s_Singleton.m_Value != null)
        {
            CGNCharUI.s_Singleton.m_Value.CheckAllFriendsRankingChange();
        }
    }

    /// <summary>
    /// Adds score to the global list's local point total with a floor of 0, so 120 plus -200 gives
    /// 0. It updates both lists, re-sorts and trims the global list, refreshes the UI and saves.
    /// Nothing is sent to the server, and the work finishes on the first step of the iterator.
    /// </summary>
    public IEnumerator AddMyScore(int score, int level)
    {
        int point7 = (int)m_GlobalTopRankingList.m_MyPlayer.m_Point7 + score;
        if (point7 < 0)
        {
            point7 = 0;
        }
        m_FriendsRankingList.SetMyRankPoint(point7);
        m_GlobalTopRankingList.SetMyRankPoint(point7);
        // AddPlayer merges the local player if already listed, or puts it back if an earlier trim
        // removed it.
        m_GlobalTopRankingList.AddPlayer(m_GlobalTopRankingList.m_MyPlayer);
        m_GlobalTopRankingList.Sort();
        if (m_GlobalTopRankingList.m_RankingPlayers.Count > c_NumGlobalRankings)
        {
            m_GlobalTopRankingList.m_RankingPlayers.RemoveRange(c_NumGlobalRankings, m_GlobalTopRankingList.m_RankingPlayers.Count - c_NumGlobalRankings);
        }
        m_GlobalTopRankingList.UpdateRankings();
        CGNCharUI.s_Singleton.m_Value.SetupRankingUI(m_GlobalTopRankingList, 0);
        SetupMyWorldRank();
        m_GlobalTopRankingList.Save();
        yield break;
    }

    /// <summary>
    /// Sets the local point total to 100 in both lists, refreshes the UI and saves the global list,
    /// without re-sorting it.
    /// </summary>
    public void ResetMyScore()
    {
        int point7 = 100;
        m_FriendsRankingList.SetMyRankPoint(point7);
        m_GlobalTopRankingList.SetMyRankPoint(point7);
        CGNCharUI.s_Singleton.m_Value.SetupRankingUI(m_GlobalTopRankingList, 0);
        SetupMyWorldRank();
        m_GlobalTopRankingList.Save();
    }
    #endregion

    #region Social Member functions
    /// <summary>
    /// Posts a message to one friend, or to every listed app-using friend except the local user
    /// when friend is null. Recipients are sent in batches of up to c_NumGlobalRankings IDs. The
    /// nickname is encrypted and passed through EscapeURL before it goes into the query, and
    /// replies are read but not inspected.
    /// </summary>
    public IEnumerator SendUserMessage(CGNRankingPlayer friend, string msg, string url1, string url2)
    {
        if (!s_IsSocialEnabled)
        {
            yield break;
        }
        CGNTeamManagerBase tman = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
        var savedata = CGNGame.s_Singleton.m_Value.m_SaveData;
        string params1 = string.Format("sessionID={0}&userID={1}&nn={2}&nnfont={3}&msg={4}&url1={5}&url2={6}",
            CLHSNetworkPlayerManagerBase.s_MySessionID,
            CLHSNetworkPlayerManagerBase.s_MyUserIndex,
            UnityEngine.WWW.EscapeURL(m_AES.AESEncrypt256(savedata.m_NickName)),
            savedata.m_NickFont,
            msg,
            url1,
            url2);
        if (friend != null)
        {
            StringBuilder getParams = new StringBuilder();
            getParams.AppendFormat("{0}&flist={1}", params1, friend.m_ID);
            var postresult = new CLHSNetwork.CWWWPostResult();
            yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tman.WWWPost(postresult, s_URL_SendMessage, getParams.ToString())));
            string resultGet = postresult.m_ResultStr.Trim();
        }
        else
        {
            for (int i = 0; i < m_FriendsRankingList.m_RankingPlayers.Count; )
            {
                StringBuilder players = new StringBuilder();
                int numplayers = 0;
                int j = 0;
                // Uses the same scanned-versus-sent counting as GetPlayersScore, so i advances
                // past skipped entries as well.
                for (; j < m_FriendsRankingList.m_RankingPlayers.Count - i; j++)
                {
                    if (numplayers >= c_NumGlobalRankings)
                    {
                        break;
                    }
                    CGNRankingPlayer player = m_FriendsRankingList.m_RankingPlayers[i + j];
                    if (player.m_ID == CLHSCommonDatum.s_UID)
                    {
                        continue;
                    }
                    if (!player.m_UsingThisApp)
                    {
                        continue;
                    }
                    if (players.Length != 0)
                    {
                        players.AppendFormat(",{0}", player.m_ID);
                    }
                    else
                    {
                        players.Append(player.m_ID);
                    }
                    numplayers++;
                }
                i += j;
                StringBuilder getParams = new StringBuilder();
                getParams.AppendFormat("{0}&flist={1}", params1, players.ToString());
                var postresult = new CLHSNetwork.CWWWPostResult();
                yield return CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tman.WWWPost(postresult, s_URL_SendMessage, getParams.ToString())));
                string resultGet = postresult.m_ResultStr.Trim();
            }
        }
    }
    #endregion
};
