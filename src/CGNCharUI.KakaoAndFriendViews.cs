/*
 * Connects the platform's social login and friends features to the character screen and builds the
 * friend-related NGUI widgets. CGNKakao overrides the callbacks of CLHSKakaoBase and forwards each
 * result to its owning CGNCharUI. It also copies three posting images into the temp data directory
 * and turns numeric error statuses into message keys. CFriendListUI shows one page of up to 25
 * players from the friends ranking list as CFriendOneUI rows, tracks the selected row and enables
 * the owner's gift, invite and play buttons to match it. The two grid-cell classes and
 * CSpecialOneUI instantiate templates, position them under a panel and fill in a portrait,
 * nickname or toggle, and each releases its object in Dispose.
 */
using UnityEngine;
using System;
using TALDELOR;

public partial class CGNCharUI : IDisposable {
    public partial class CGNKakao : CLHSKakaoBase {
        /// <summary>
        /// Holds a temp-directory path that is only set when a CGNKakao is constructed, so it stays
        /// null until then.
        /// </summary>
        public static string s_AchievementPostingImageFilename = null;

        /// <summary>
        /// The callback overrides do no work of their own; each passes the result straight to the
        /// owning CGNCharUI.
        /// </summary>
        public override void Logined() {
            m_Owner.KakaoLogined();
        }
        public override void LoginFailed() {
            m_Owner.KakaoLoginFailed();
        }
        public override void FriendsListGot() {
            m_Owner.BuildFriendList(m_Friends);
        }
        public override void LikeForPageConfirmed(string pageid) {
            m_Owner.LikeForPageConfirmed(pageid);
        }
        public override void LikeForPageFailed(string pageid) {
            m_Owner.LikeForPageFailed(pageid);
        }
        /// <summary>
        /// Logs the exec URL and keeps it in the static s_ExecURL, where later code can read it
        /// after the callback returns.
        /// </summary>
        public override void ProcessExecURL(string execurl) {
            Debug.Log("EXECURL: " + execurl);
            s_ExecURL = execurl;
        }

        /// <summary>
        /// Every construction rebuilds the three temp paths and copies the bundled images to them
        /// again, so the static filenames always point at fresh copies.
        /// </summary>
        public CGNKakao(CGNCharUI owner) {
            s_AchievementPostingImageFilename = CLHSSerializerBase.s_TempDataDir + "post_achievement.jpg";
            s_CouponPostingImageFilename = CLHSSerializerBase.s_TempDataDir + "post_coupon.jpg";
            s_GlobalMailPostingImageFilename = CLHSSerializerBase.s_TempDataDir + "post_event.jpg";
            CLHSUtilFuncs.CopyGameData2File("IMAGE/post_achievement.jpg", s_AchievementPostingImageFilename);
            CLHSUtilFuncs.CopyGameData2File("IMAGE/post_coupon.jpg", s_CouponPostingImageFilename);
            CLHSUtilFuncs.CopyGameData2File("IMAGE/post_event.jpg", s_GlobalMailPostingImageFilename);
            m_Owner = owner;
        }

        /// <summary>
        /// Maps a status string to a localization key, or returns null when there is no mapping.
        /// For example, "-30" and "-32" give the nomoreinvite key, "-31" gives alreadyinvite, "abc"
        /// gives null through the catch, and "5" gives null through the default case.
        /// </summary>
        public static string GetErrorMessage(string status, string _msg) {
            // This one literal status is checked before any number parsing, and the caller's
            // message is returned unchanged.
            if (status == "TALDELOR") return _msg;

            string errmsgcode = null;
            int nstatus = 0;
            // A non-numeric or out-of-range status makes Convert.ToInt32 throw. That exception is
            // caught, so such statuses yield null rather than an error.
            try {
                nstatus = Convert.ToInt32(status);
            } catch {
                return null;
            }
            // Paired cases share a key: -32 and -30 both mean no more invites, and -16 and -14
            // both mean the target has blocked messages.
            switch(nstatus) {
            case -32:
            case -30:
                errmsgcode = "kakaomsgerror_nomoreinvite"; break;
            case -31:
                errmsgcode = "kakaomsgerror_alreadyinvite"; break;
            case -17:
                errmsgcode = "kakaomsgerror_targetinvideblocked"; break;
            case -16:
            case -14:
                errmsgcode = "kakaomsgerror_targetmsgblocked"; break;
            default: return null;
            }
            return errmsgcode;
        }
    }

    /// <summary>
    /// A list view that shows one page of the friends ranking list. It keeps the owner's
    /// navigation, gift and play buttons in step with the current page and the selected row.
    /// </summary>
    public class CFriendListUI : CLHSNGUIListView {
        /// <summary>
        /// One row of the friend list. m_IndexInList must match the row's position in m_Contents,
        /// because selection and coloring compare against it.
        /// </summary>
        public class CFriendOneUI : CLHSNGUIListContentBase {
            private CFriendListUI m_Owner;
            public int m_IndexInList;
            public CGNRankingPlayer m_Friend;
            public CLHS3DObject m_Panel;
            public CLHSUIComponent<UISprite> m_Icon;
            public CLHSUIComponent<UITexture> m_IconTexture;
            public CLHSNGUIPortrait m_Portrait;
            public GameObject m_ScoreGroup, m_InviteEffect;
            public CLHSUIComponent<UILabel> m_NameLabel, m_LevelLabel, m_ScoreLabel, m_RankingLabel;
            public CLHSUIComponent<UISprite> m_BGSprite;
            public CLHSUIComponent<UIButton> m_InviteButton;
            public CLHSUIComponent<UILabel> m_ChangeLabel;
            public CLHSUIComponent<UISprite> m_DownSprite, m_UpSprite;

            /// <summary>
            /// UpdateUIColor chooses one of these background sprite names for each row.
            /// </summary>
            static private string s_BGDefaultSpriteName = "Friend_ListOne_01";
            static private string s_BGSelectedSpriteName = "Friend_ListOne_02";
            static private string s_BGMySpriteName = "Friend_ListOne_03";
            static private string s_GiftInvitableSpriteName = "Friend_ListOne_04";

            /// <summary>
            /// Reuses a UIEventListener that is already on the object. Assigning onClick replaces
            /// any earlier handler instead of adding a second one.
            /// </summary>
            private void AddEventListenerComponent(GameObject gobj) {
                UIEventListener listener = gobj.GetComponent<UIEventListener>();
                if (listener == null) listener = gobj.AddComponent<UIEventListener>();
                listener.onClick = OnClick;
            }
            /// <summary>
            /// Tolerates a null wrapper, so a child part that was not found is simply skipped.
            /// </summary>
            private void AddEventListenerComponent<T>(CLHSUIComponent<T> comp)
                where T : Component {
                if (comp == null) return;
                AddEventListenerComponent(comp.m_GameObject);
            }

            /// <summary>
            /// Creates the row's 3D object from the screen's object manager, applies the template
            /// and looks up each child widget by name. It wires the invite button to OnInviteClick
            /// on the owner's friend event object and applies the current font and language.
            /// Finally it routes clicks on the root and its main parts to OnClick, so a tap
            /// anywhere on the row selects it.
            /// </summary>
            public CFriendOneUI(CFriendListUI owner, int index, CGNRankingPlayer friend, CLHS3DObjectTemplate templ) {
                m_Owner = owner;
                m_IndexInList = index;
                m_Friend = friend;
                m_Panel = m_Owner.m_Owner.m_Owner.m_3DObjectManager.Create3DObject();
                m_Panel.SetTemplate(templ);
                GameObject root = m_Panel.m_Resource.m_GameObject;
                m_Icon = CLHSUIComponent<UISprite>.CreateUIComponent(root, "FriendIcon");
                m_IconTexture = CLHSUIComponent<UITexture>.CreateUIComponent(root, "FriendIconTexture");
                CGNTeam.SetupPortraitSprite(m_Icon.m_Component, friend.m_PortraitCode, friend.m_PortraitURL);
                m_Portrait = new CLHSNGUIPortrait(CGNGame.s_Singleton.m_Value, m_Icon.m_Component, m_IconTexture.m_Component, CGNGame.s_Singleton.m_Value.m_DefaultPortrait);
                m_NameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(root, "FriendNameLabel");
                m_LevelLabel = CLHSUIComponent<UILabel>.CreateUIComponent(root, "LevelLabel");
                m_ScoreLabel = CLHSUIComponent<UILabel>.CreateUIComponent(root, "FriendScoreLabel");
                m_RankingLabel = CLHSUIComponent<UILabel>.CreateUIComponent(root, "RankingLabel");
                m_ScoreGroup = CLHSUtilFuncs.FindTransformRecursively(root.transform, "FriendScoreGroup").gameObject;
                m_InviteButton = CLHSUIComponent<UIButton>.CreateUIComponent(root, "InviteButton");
                // Looks up the invite effect object; its visibility later follows whether the
                // invite button is enabled.
                m_InviteEffect = CLHSUtilFuncs.FindTransformRecursively(root.transform, "Effect_invitefreegold").gameObject;

                m_NameLabel.m_Component.text = m_Friend.m_Nickname;
                m_InviteButton.m_Component.onClick.Add(new EventDelegate(m_Owner.m_Owner.m_FriendEventObject.GetComponent<GNCharViewNGUIEvent>(), "OnInviteClick"));
                CLHSNGUIFuncs.AddOrChangeALLGUIText(root, m_Owner.m_ListViewCamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
                CGNCommon.ChangeLangAtlas(root);
                CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(root);
                // Adds 1000 to the render queue of every particle system under the row.
                CLHSNGUIFuncs.AddRenderQueueForAllParticles(root, 1000);
                CLHSNGUIFuncs.SetupLabelFont(m_NameLabel.m_Component, m_Friend.m_NickFont);
                m_BGSprite = CLHSUIComponent<UISprite>.CreateUIComponent(root, "FriendOneBG");

                m_ChangeLabel = CLHSUIComponent<UILabel>.CreateUIComponent(root, "ChangeLabel");
                m_UpSprite = CLHSUIComponent<UISprite>.CreateUIComponent(root, "Upward");
                m_DownSprite = CLHSUIComponent<UISprite>.CreateUIComponent(root, "Downward");
                // The ranking-change label and arrows start hidden, and CheckRankingChange decides
                // later which of them to show.
                m_ChangeLabel.m_GameObject.SetActive(false);
                m_UpSprite.m_GameObject.SetActive(false);
                m_DownSprite.m_GameObject.SetActive(false);

                AddEventListenerComponent(root);
                AddEventListenerComponent(m_Icon);
                AddEventListenerComponent(m_IconTexture);
                AddEventListenerComponent(m_NameLabel);
                AddEventListenerComponent(m_ScoreLabel);
                AddEventListenerComponent(m_BGSprite);
                // Fills in the labels, portrait and invite state once all the widgets above exist.
                UpdateFromFriendData();
            }
            /// <summary>
            /// Clears the invite button's onClick before dropping the reference, then resets the
            /// panel object. No other member should be called afterwards, because every widget
            /// field is null by then.
            /// </summary>
            public override void Dispose() {
                base.Dispose();
                m_InviteButton.m_Component.onClick.Clear();
                m_Icon = null;
                m_IconTexture = null;
                m_ScoreGroup = m_InviteEffect = null;
                m_NameLabel = m_LevelLabel = m_ScoreLabel = m_RankingLabel = null;
                m_BGSprite = null;
                m_InviteButton = null;
                m_ChangeLabel = null;
                m_UpSprite = m_DownSprite = null;
                m_Panel.Reset();
                m_Panel = null;
            }
            /// <summary>
            /// Chooses the background by priority: the player's own row first, then the selected
            /// row, then a giftable or invitable friend, then the default. So the player's own row
            /// keeps its sprite even while it is selected.
            /// </summary>
            public void UpdateUIColor() {
                if(m_Friend.m_Index == CLHSNetworkPlayerManagerBase.s_MyUserIndex)
                    m_BGSprite.m_Component.spriteName = s_BGMySpriteName;
                else if(m_Owner.m_SelectedIndex >= 0 && m_Owner.m_SelectedIndex == m_IndexInList)
                    m_BGSprite.m_Component.spriteName = s_BGSelectedSpriteName;
                else if(m_Owner.m_Owner.IsGiftable(m_Friend) || m_Owner.m_Owner.IsInvitable(m_Friend))
                    m_BGSprite.m_Component.spriteName = s_GiftInvitableSpriteName;
                else
                    m_BGSprite.m_Component.spriteName = s_BGDefaultSpriteName;
            }
            /// <summary>
            /// Refreshes every visible field from m_Friend. A portrait code of 0 shows the texture
            /// loaded from the URL, and any other code shows the sprite.
            /// </summary>
            public void UpdateFromFriendData() {
                CGNTeam.SetupPortraitSprite(m_Icon.m_Component, m_Friend.m_PortraitCode, m_Friend.m_PortraitURL);
                m_Portrait.SetURL(m_Friend.m_PortraitURL);
                if(m_Friend.m_PortraitCode == 0) m_Portrait.ShowTexture();
                else m_Portrait.ShowSprite();

                m_NameLabel.m_Component.text = m_Friend.m_Nickname;
                // Level and score show real values only when m_Index is nonzero. With index 0, an
                // app user shows "--" and anyone else shows an empty string. The ranking label
                // uses the same pattern, but tests for a non-negative rank instead.
                m_LevelLabel.m_Component.text = m_Friend.m_Index != 0 ? m_Friend.m_Level.ToString()
                    : m_Friend.m_UsingThisApp ? "--" : string.Empty;
                m_ScoreLabel.m_Component.text = m_Friend.m_Index != 0 ? m_Friend.m_Point7.ToString()
                    : m_Friend.m_UsingThisApp ? "--" : string.Empty;
                m_RankingLabel.m_Component.text = m_Friend.m_CurrentRanking >= 0 ? m_Friend.m_CurrentRanking.ToString()
                    : m_Friend.m_UsingThisApp ? "--" : string.Empty;

                // App users get the score group, and everyone else gets the invite button. That
                // button is enabled only when IsInvitable allows it, and the invite effect is
                // shown only while the button is enabled.
                m_ScoreGroup.SetActive(m_Friend.m_UsingThisApp);
                m_InviteButton.m_GameObject.SetActive(!m_Friend.m_UsingThisApp);
                m_InviteButton.m_Component.isEnabled = m_Owner.m_Owner.IsInvitable(m_Friend);
                m_InviteEffect.SetActive(m_InviteButton.m_Component.isEnabled);
            }
            public void CheckRankingChange() {
                CGNRankingPlayer.CheckRankingChangeAndUpdateUI(m_Friend.m_CurrentRanking, m_ChangeLabel, m_UpSprite, m_DownSprite, m_Friend.m_New, m_Friend.m_Diff);
            }
            /// <summary>
            /// Clicks are ignored while any modal window is open.
            /// </summary>
            private void OnClick(GameObject go) {
                if(CLHSNGUIModalWindowBase.s_CurrentModalWindow != null) return;
                m_Owner.UIClicked(m_IndexInList);
            }

            public override GameObject GetContentGameObject() {
                return m_Panel.m_Resource.m_GameObject;
            }
        }

        /// <summary>
        /// Page size used by Setup for both slicing the list and counting pages.
        /// </summary>
        public const int c_NumShowingFriends = 25;

        protected CGNCharUI m_Owner;
        protected CLHS3DObjectTemplate m_OneUITemplate;

        /// <summary>
        /// Stays at -1 until Setup runs for the first time.
        /// </summary>
        public int m_CurrentPage = -1;

        public CFriendListUI(CGNCharUI owner, string name, string oneuiname, UICamera uicamera, CParam param)
            : base(name, uicamera, param) {
            m_Owner = owner;
            m_OneUITemplate = CLHS3DObjectTemplate.GetOrLoadObject(oneuiname);
        }

        /// <summary>
        /// Passing m_Contents.Count before AddContent gives the new row an index equal to its
        /// position in the list.
        /// </summary>
        private void AddFriend(CGNRankingPlayer friend) {
            CFriendOneUI ui = new CFriendOneUI(this, m_Contents.Count, friend, m_OneUITemplate);
            AddContent(ui);
        }
        /// <summary>
        /// Rebuilds the list for one page. It clamps a negative page to 0 and adds up to 25 players
        /// starting at page*25. Example with 60 players and page 2: i runs from 50 to 59, so there
        /// are 10 rows, and lastpage = 59/25 = 2, so Next is disabled and Previous is enabled.
        /// </summary>
        public void Setup(int page) {
            CGNRankingManager rankman = CGNRankingManager.s_Singleton.m_Value;

            ClearContents();
            // Clears the selection after ClearContents. This disables the gift and play buttons,
            // because no row exists to select.
            ChangeSelectedIndex(-1);
            if (page < 0)
                page = 0;
            int i = 0, j = 0;
            for (i = page * c_NumShowingFriends; i < rankman.m_FriendsRankingList.m_RankingPlayers.Count; i++) {
                if (j >= c_NumShowingFriends)
                    break;
                CGNRankingPlayer friend = rankman.m_FriendsRankingList.m_RankingPlayers[i];
                AddFriend(friend);
                j++;
            }
            AddOrChangeALLGUITextForListView();
            CGNCommon.ChangeLangAtlas(m_MasterGameObject);
            AddContentsEnded();
            m_CurrentPage = page;

            // With an empty list, (0-1)/25 truncates to 0, so Next is disabled on page 0. A page
            // past the end produces no rows but still enables Previous.
            int lastpage = (rankman.m_FriendsRankingList.m_RankingPlayers.Count - 1) / c_NumShowingFriends;
            m_Owner.m_FriendPreviousButton.m_Component.isEnabled = m_CurrentPage > 0;
            m_Owner.m_FriendNextButton.m_Component.isEnabled = m_CurrentPage < lastpage;
            m_Owner.m_FriendPreviousEffect.SetActive(m_Owner.m_FriendPreviousButton.m_Component.isEnabled);
            m_Owner.m_FriendNextEffect.SetActive(m_Owner.m_FriendNextButton.m_Component.isEnabled);
            // Rows are recolored after AddContentsEnded, and ranking-change markers are shown only
            // after that.
            UpdateAllUIs();

            for (i = 0; i < m_Contents.Count; i++) {
                CFriendOneUI one = (CFriendOneUI)m_Contents[i];
                one.CheckRankingChange();
            }
        }
        public void UpdateAllUIs() {
            for(int i = 0; i < m_Contents.Count; i++) {
                CFriendOneUI content = (CFriendOneUI)m_Contents[i];
                content.UpdateUIColor();
            }
        }
        /// <summary>
        /// Returns null when GetContent finds no row at that index, which includes a selection of
        /// -1.
        /// </summary>
        public CGNRankingPlayer GetFriend(int index) {
            CFriendOneUI one = (CFriendOneUI)GetContent(index);
            return one != null ? one.m_Friend : null;
        }
        public CGNRankingPlayer GetSelectedFriend() { return GetFriend(m_SelectedIndex); }
        public CFriendOneUI GetSelectedUI() { return (CFriendOneUI) GetContent(m_SelectedIndex); }
        /// <summary>
        /// Returns the first row whose m_ID equals friendid, or null if none matches. Only the
        /// current page is searched.
        /// </summary>
        public CFriendOneUI FindFriendUI(string friendid) {
            CFriendOneUI result = null;
            for(int i = 0; i < m_Contents.Count; i++) {
                CFriendOneUI one = (CFriendOneUI) m_Contents[i];
                if(one.m_Friend.m_ID == friendid) { result = one; break; }
            }
            return result;
        }
        public CFriendOneUI FindFriendUIWithRawID(string rawid) {
            CFriendOneUI result = null;
            for (int i = 0; i < m_Contents.Count; i++) {
                CFriendOneUI one = (CFriendOneUI)m_Contents[i];
                if (one.m_Friend.m_RawSocialID == rawid) { result = one; break; }
            }
            return result;
        }
        /// <summary>
        /// An index of 0 returns null at once, because rows with m_Index 0 are treated throughout
        /// as having no index.
        /// </summary>
        public CFriendOneUI FindFriendUI(long userindex) {
            if(userindex == 0) return null;
            CFriendOneUI result = null;
            for(int i = 0; i < m_Contents.Count; i++) {
                CFriendOneUI one = (CFriendOneUI) m_Contents[i];
                if(one.m_Friend.m_Index == userindex) { result = one; break; }
            }
            return result;
        }

        /// <summary>
        /// Captures the previously selected row before the base class changes the index, so both
        /// the old row and the new row are recolored. Without a selection, gift and play are
        /// disabled. The invite button is updated only on the selected row, and the gift effect
        /// follows the gift button's state.
        /// </summary>
        public override void ChangeSelectedIndex(int index) {
            CFriendOneUI previousui = (CFriendOneUI) GetContent(m_SelectedIndex);
            base.ChangeSelectedIndex(index);
            if(previousui != null) previousui.UpdateUIColor();
            CFriendOneUI selectedui = (CFriendOneUI) GetContent(m_SelectedIndex);
            if(selectedui != null) {
                selectedui.UpdateUIColor();
                m_Owner.m_GiftButton.m_Component.isEnabled = m_Owner.IsGiftable(selectedui.m_Friend);
                selectedui.m_InviteButton.m_Component.isEnabled = m_Owner.IsInvitable(selectedui.m_Friend);
                m_Owner.m_FriendPlayButton.m_Component.isEnabled = m_Owner.IsPlayableFriend(selectedui.m_Friend);
            }
            else {
                m_Owner.m_GiftButton.m_Component.isEnabled = false;
                m_Owner.m_FriendPlayButton.m_Component.isEnabled = false;
            }
            m_Owner.m_GiftEffect.SetActive(m_Owner.m_GiftButton.m_Component.isEnabled);
        }

        /// <summary>
        /// Plays the click sound, then selects the row.
        /// </summary>
        public void UIClicked(int indexinlist) {
            CLHSSoundObject obj = null;
            CLHSSoundObject.PlaySound(ref obj, m_Owner.m_Owner.m_SoundManager, "sound/game/button/maket_click", CGNSaveData.s_EffectVolume, false, false);
            ChangeSelectedIndex(indexinlist);
        }
        /// <summary>
        /// Refreshes the player's own row if it appears on the current page; otherwise it does
        /// nothing.
        /// </summary>
        public void UpdateMyPlayer() {
            CFriendOneUI ui = FindFriendUI(CLHSCommonDatum.s_UID);
            if(ui != null) ui.UpdateFromFriendData();
        }
        /// <summary>
        /// Resets each row's m_IndexInList to its current position before refreshing. This keeps
        /// clicks and UpdateUIColor consistent with the order in m_Contents.
        /// </summary>
        public void UpdateFriends() {
            for(int i = 0; i < m_Contents.Count; i++) {
                CFriendOneUI ui = (CFriendOneUI) m_Contents[i];
                ui.m_IndexInList = i;
                ui.UpdateFromFriendData();
            }
        }

        /// <summary>
        /// Recomputes ranks and rebuilds the owner's m_ReversingFriends list. A player is added
        /// when they have a rank, now rank ahead of the local player, and were not ahead before,
        /// meaning their old rank is unknown or is no better than the local player's old rank.
        /// Example: the local player's old rank is 3 and current rank is 5, and a friend's old rank
        /// is 4 and current rank is 2. Since 3 &lt;= 4 and 5 &gt; 2, the friend is added.
        /// </summary>
        public void CheckAllRankingChange() {
            CGNRankingManager rankman = CGNRankingManager.s_Singleton.m_Value;
            rankman.m_FriendsRankingList.CheckRankChanges();

            m_Owner.m_ReversingFriends.Clear();
            CGNRankingPlayer myplayer = rankman.GetMyPlayerFromFriendList();
            // The list stays empty when the local player is not among the friends or has no
            // earlier rank to compare with.
            if(myplayer == null) return;
            if (myplayer.m_OldRankingBackup < 0) return;
            for(int i = 0; i < rankman.m_FriendsRankingList.m_RankingPlayers.Count; i++) {
                CGNRankingPlayer player = rankman.m_FriendsRankingList.m_RankingPlayers[i];
                if (player.m_CurrentRanking < 0) continue;
                if(player.m_OldRankingBackup < 0 || myplayer.m_OldRankingBackup <= player.m_OldRankingBackup) {
                    if (myplayer.m_CurrentRanking > player.m_CurrentRanking) {
                        m_Owner.m_ReversingFriends.Add(player);
                    }
                }
            }
            // The reversing friends are shown only while the friend panel is active in the
            // hierarchy. Otherwise the list is simply kept on the owner.
            if (m_Owner.m_FriendPanel.activeInHierarchy) {
                m_Owner.CheckAndShowReversingFriends();
            }
        }

        /// <summary>
        /// Maps an invite button GameObject back to the row that owns it, or returns null if no row
        /// does.
        /// </summary>
        public CFriendOneUI GetContainsOneUI(GameObject gobj) {
            for (int i = 0; i < m_Contents.Count; i++) {
                CFriendOneUI c = (CFriendOneUI)m_Contents[i];
                if (c.m_InviteButton.m_GameObject == gobj)
                    return c;
            }
            return null;
        }
    }
    /// <summary>
    /// A portrait-and-nickname cell with a toggle, placed in a 5-column grid under the owner's
    /// multi-invite panel.
    /// </summary>
    private class CMultiInviteFriendOneUI : IDisposable {
        private CGNCharUI m_Owner;
        private int m_Index;
        public CGNRankingPlayer m_Friend;
        public GameObject m_GameObject;
        public UIToggle m_CheckBox;
        public CLHSNGUIPortrait m_Portrait;
        public CLHSUIComponent<UILabel> m_NicknameLabel;
        public CMultiInviteFriendOneUI(CGNCharUI owner, int index, GameObject templ) {
            m_Owner = owner;
            m_Index = index;
            m_GameObject = (GameObject) GameObject.Instantiate(templ);
            CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_Owner.m_MultiInvitePanel, m_GameObject);
            m_GameObject.AddOrChangeALLGUIText(m_Owner.m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
            m_CheckBox = m_GameObject.GetComponent<UIToggle>();
            var portraittex = CLHSUIComponent<UITexture>.CreateUIComponent(m_GameObject, "PortraitTexture");
            var portraitsprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_GameObject, "PortraitSprite");
            m_Portrait = new CLHSNGUIPortrait(CGNGame.s_Singleton.m_Value, portraitsprite.m_Component, portraittex.m_Component, CGNGame.s_Singleton.m_Value.m_DefaultPortrait);
            m_NicknameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_GameObject, "Nickname");
            Vector3 position = m_GameObject.transform.localPosition;
            // Columns are 90 apart starting at x = -180, and rows are 105 apart going down from y
            // = 120. For index 7: column 2 gives x = 0, and row 1 gives y = 15.
            position.x = -180 + (index % 5) * 90;
            position.y = 120 - (index / 5) * 105;
            m_GameObject.transform.localPosition = position;
        }
        /// <summary>
        /// Sets the portrait URL and chooses texture or sprite using the same code-0 rule as the
        /// list rows, then applies the friend's nickname font and text.
        /// </summary>
        public void SetFriend(CGNRankingPlayer friend) {
            m_Friend = friend;
            m_Portrait.SetURL(m_Friend.m_PortraitURL);
            if(m_Friend.m_PortraitCode == 0) m_Portrait.ShowTexture();
            else m_Portrait.ShowSprite();
            CLHSNGUIFuncs.SetupLabelFont(m_NicknameLabel.m_Component, friend.m_NickFont);
            m_NicknameLabel.m_Component.text = friend.m_Nickname;
        }
        /// <summary>
        /// Drops the widget references and destroys the instantiated GameObject.
        /// </summary>
        public void Dispose() {
            m_CheckBox = null;
            m_Portrait = null;
            m_NicknameLabel = null;
            CLHSUtilFuncs.DestroyGameObject(ref m_GameObject);
        }
    }
    /// <summary>
    /// A portrait-and-nickname cell placed in a 4-column grid under the owner's reversing-friend
    /// panel.
    /// </summary>
    private class CReversingFriendOneUI : IDisposable {
        private CGNCharUI m_Owner;
        private int m_Index;
        public CGNRankingPlayer m_Friend;
        public GameObject m_GameObject;
        public CLHSNGUIPortrait m_Portrait;
        public CLHSUIComponent<UILabel> m_NicknameLabel;
        public CReversingFriendOneUI(CGNCharUI owner, int index, GameObject templ) {
            m_Owner = owner;
            m_Index = index;
            m_GameObject = (GameObject) GameObject.Instantiate(templ);
            CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_Owner.m_ReversingFriendPanel, m_GameObject);
            m_GameObject.AddOrChangeALLGUIText(m_Owner.m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
            var portraittex = CLHSUIComponent<UITexture>.CreateUIComponent(m_GameObject, "PortraitTexture");
            var portraitsprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_GameObject, "PortraitSprite");
            m_Portrait = new CLHSNGUIPortrait(CGNGame.s_Singleton.m_Value, portraitsprite.m_Component, portraittex.m_Component, CGNGame.s_Singleton.m_Value.m_DefaultPortrait);
            m_NicknameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_GameObject, "Nickname");
            Vector3 position = m_GameObject.transform.localPosition;
            // Columns are 96 apart starting at x = -144, and rows are 110 apart going down from y
            // = 70. For index 5: column 1 gives x = -48, and row 1 gives y = -40.
            position.x = -144 + (index % 4) * 96;
            position.y = 70 - (index / 4) * 110;
            m_GameObject.transform.localPosition = position;
        }
        public void SetFriend(CGNRankingPlayer friend) {
            m_Friend = friend;
            m_Portrait.SetURL(m_Friend.m_PortraitURL);
            if(m_Friend.m_PortraitCode == 0) m_Portrait.ShowTexture();
            else m_Portrait.ShowSprite();
            CLHSNGUIFuncs.SetupLabelFont(m_NicknameLabel.m_Component, friend.m_NickFont);
            m_NicknameLabel.m_Component.text = friend.m_Nickname;
        }
        public void Dispose() {
            m_Portrait = null;
            m_NicknameLabel = null;
            CLHSUtilFuncs.DestroyGameObject(ref m_GameObject);
        }
    }
    public partial class CSpecialOneUI : IDisposable {
        private CGNCharUI m_Owner;
        private CLHS3DObject m_OneUI;
        public CLHSUIComponent<UIToggle> m_CheckBox;
        public CLHSUIComponent<UILabel> m_NumLabel, m_ValueLabel, m_CountLabel;
        public CLHSIndexedString m_DetailString;
        public GameObject m_GoldGroup, m_CountGroup;
        public ParticleRenderer m_Effect;
        public CLHSUIComponent<UISprite> m_EventSprite;
        /// <summary>
        /// Builds one selectable item from a template at (x, y) under the given panel and names it
        /// after name. Its toggle's onChange calls the handler whose name is formatted from name;
        /// for example, "Gold" binds "OnGoldActivate".
        /// </summary>
        public CSpecialOneUI(CGNCharUI owner, CLHS3DObjectTemplate templ, GameObject panel, string name, string spritename, string detail, float x, float y, int val, bool emblem) {
            m_Owner = owner;
            if(m_OneUI == null) m_OneUI = m_Owner.m_Owner.m_3DObjectManager.Create3DObject();
            m_OneUI.SetTemplate(templ);
            CLHSUtilFuncs.AttachToParentWithoutTransformChange(panel, m_OneUI.m_Resource.m_GameObject);
            m_OneUI.m_Resource.m_GameObject.transform.localPosition = new Vector3(x, y, 0);
            m_OneUI.m_Resource.m_GameObject.name = name;
            m_CheckBox = CLHSUIComponent<UIToggle>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "Check");
            m_CheckBox.m_GameObject.transform.localPosition = new Vector3(0, 0, -1);
            m_CheckBox.m_Component.value = false;
            // Every toggle here shares group 100, so in NGUI turning one item on turns the others
            // in that group off.
            m_CheckBox.m_Component.group = 100;
            m_CheckBox.m_Component.onChange.Add(new EventDelegate(m_Owner.m_SpecialEventGameObject.GetComponent<GNCharViewNGUIEvent>(), string.Format("On{0}Activate", name)));
            m_CheckBox.m_GameObject.GetComponent<UIButton>().normalSprite = spritename;
            UISprite[] sprites = m_CheckBox.m_GameObject.GetComponentsInChildren<UISprite>(true);
            for(int i = 0; i < sprites.Length; i++) {
                sprites[i].spriteName = spritename;
                // The checkmark sprite is sized 66x66, and every other sprite under the toggle is
                // sized 55x55.
                if (sprites[i].name == "Checkmark") { sprites[i].width = 66; sprites[i].height = 66; }
                else { sprites[i].width = 55; sprites[i].height = 55; }
            }
            // GoldGroup and CountGroup are optional in the template; when they are not found the
            // fields stay null. The count group starts hidden.
            Transform tr = m_OneUI.m_Resource.m_GameObject.transform.FindTransformRecursively("GoldGroup");
            m_GoldGroup = tr != null ? tr.gameObject : null;
            tr = m_OneUI.m_Resource.m_GameObject.transform.FindTransformRecursively("CountGroup");
            m_CountGroup = tr != null ? tr.gameObject : null;
            if(m_CountGroup != null) m_CountGroup.SetActive(false);
            m_NumLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "Num", true);
            var goldSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "gold_sprite");
            // The emblem flag chooses which currency icon is shown beside the value.
            goldSprite.m_Component.spriteName = emblem ? "emblem" : "icon_money";
            m_ValueLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "Value");
            m_ValueLabel.m_Component.text = val.ToString();
            m_CountLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "Label", true);
            m_EventSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "Event_sprite");
            m_Effect = m_OneUI.m_Resource.m_GameObject.GetComponentInChildren<ParticleRenderer>();
            // The particle effect, if the template has one, starts hidden.
            if(m_Effect != null) m_Effect.gameObject.SetActive(false);
            m_OneUI.m_Resource.m_GameObject.AddOrChangeALLGUIText(m_Owner.m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
            m_DetailString = detail;
        }
        /// <summary>
        /// Drops the widget references and resets the 3D object if one exists.
        /// </summary>
        public void Dispose() {
            m_GoldGroup = m_CountGroup = null;
            m_NumLabel = m_ValueLabel = m_CountLabel = null;
            m_CheckBox = null;
            m_Effect = null;
            m_EventSprite = null;
            if(m_OneUI != null) m_OneUI.Reset();
            m_OneUI = null;
        }
        /// <summary>
        /// Skips the update when the Num label is absent.
        /// </summary>
        public void SetNumber(int num) {
            if (m_NumLabel != null)
                m_NumLabel.m_Component.text = num.ToString();
        }
    }
}
