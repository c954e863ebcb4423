/*
 * Builds the pieces of a character screen that show booster offers, derived-stat bars and a paged
 * world ranking, plus a few shared enums and delegates. The special-offer row turns save-data
 * counters into a status string and a coloured count label. The ranking list view turns one page
 * of a ranking list into rows, each a panel made from a template. A click on a row goes through
 * OnClick, then UIClicked, then ChangeSelectedIndex, and the affected rows repaint with
 * UpdateUIColor. Presses and clicks are ignored while any modal window is open.
 */
using TALDELOR;
using System;
using UnityEngine;

public partial class CGNCharUI : IDisposable
{
    public partial class CSpecialOneUI : IDisposable
    {
        public void SetService(CGNShopService service)
        {
            // The exact type is compared, so a subclass of CGNShopCountableService takes the gold
            // branch. In each branch the visible group copies the check box's active state, and
            // the other group is hidden.
            if (service.GetType() == typeof(CGNShopCountableService))
            {
                m_GoldGroup.SetActive(false);
                m_CountGroup.SetActive(m_CheckBox.m_GameObject.activeSelf);
            }
            else
            {
                m_GoldGroup.SetActive(m_CheckBox.m_GameObject.activeSelf);
                m_CountGroup.SetActive(false);
            }
        }

        /// <summary>
        /// Returns the detail text, or null when none is needed, and sets the effect and count
        /// label to match. Any service type other than the two boosters returns null at once and
        /// leaves the UI untouched.
        /// </summary>
        public string SetupCountableServiceUIAndGetDetailString(CGNShopCountableService service)
        {
            int countervalue = 0;
            int servicevalue = 0;
            bool serviceused = false;
            bool serviceavailable = false;

            switch (service.m_ServiceType)
            {
                case CGNShopService.EService.SERVICE_EXPBOOSTER:
                    // For this booster, availability, the counter and the value all come from the
                    // owner's current save data, converted to int.
                    countervalue = (int)m_Owner.m_CurrentSaveData.m_EXPBoostCounter;
                    serviceavailable = service.IsBuyable(m_Owner.m_CurrentSaveData);
                    servicevalue = (int)m_Owner.m_CurrentSaveData.m_EXPBoostValue;
                    // A booster counts as in use while its counter is above zero. This check wins
                    // over availability in the branches below.
                    serviceused = countervalue > 0;
                    break;

                case CGNShopService.EService.SERVICE_RANKBOOSTER:
                    countervalue = (int)m_Owner.m_CurrentSaveData.m_RankBoostCounter;
                    serviceavailable = service.IsBuyable(m_Owner.m_CurrentSaveData);
                    servicevalue = (int)m_Owner.m_CurrentSaveData.m_RankBoostValue;
                    serviceused = countervalue > 0;
                    break;


                default:
                    return null;
            }

            var strmng = CLHSOutStringManager.s_Singleton;
            string rstr = null;
            string expstr = null;

            // There are three outcomes. If the booster is neither in use nor buyable, the text is
            // an expiry message and the label is marked expired. If it is in use, the text is the
            // title followed by the in-use string. If it is buyable but unused, the result is
            // null.
            if(!serviceused && !serviceavailable)
            {
                // An EXP booster that can't be used because the save is at or above c_MaxLevel
                // gets the max-level message instead of the generic expiry one.
                if (service.m_ServiceType == CGNShopService.EService.SERVICE_EXPBOOSTER && m_Owner.m_CurrentSaveData.m_Level >= CGNSaveData.c_MaxLevel)
                    rstr = strmng.GetOutString("expboost_cannot_use_maxlevel");
                else
                    rstr = strmng.GetOutString("special_expired_today");
                // The key is kept here and looked up later, and only when the expired label is
                // drawn. A non-null value also serves as the flag for the early return below.
                expstr = "special_expired";
            }
            else if(serviceused)
            {
                rstr = string.Format(
                    "{0}{1}",
                    strmng.GetOutString(service.m_Title),
                    strmng.GetOutString("special_using"));
            }
            else
            {
                rstr = null;
            }


            // The effect shows only while the booster can be bought, whatever the in-use state.
            m_Effect.gameObject.SetActive(serviceavailable);

            if (expstr != null)
            {
                // In the expired case the count label shows grey expiry text even when the counter
                // is zero.
                m_CountGroup.SetActive(m_CheckBox.m_GameObject.activeSelf);
                m_CountLabel.m_Component.color = Color.grey;
                m_CountLabel.m_Component.text = strmng.GetOutString(expstr);
                return rstr;
            }

            // With nothing counted and nothing expired, the count group is hidden.
            if(countervalue == 0)
            {
                m_CountGroup.SetActive(false);
                return rstr;
            }

            m_CountGroup.SetActive(m_CheckBox.m_GameObject.activeSelf);
            m_CountLabel.m_Component.color = Color.green;
            // Integer division drops the remainder. For example, servicevalue 250 with counter 3
            // gives "2" + times text + "(3)".
            m_CountLabel.m_Component.text = string.Format(
                "{0}{1}({2})",
                (servicevalue / 100),
                strmng.GetOutString("times"),
                countervalue.ToString());
            return rstr;
        }
    };

    /// <summary>
    /// Holds the labels and the event sprite of one purchase button.
    /// </summary>
    private class CBuyCountableServiceButton
    {
        public CLHSUIComponent<UIButton> m_Button; //이미지 포함한 버튼 자체.
        public CLHSUIComponent<UILabel> m_ValueLabel;
        public CLHSUIComponent<UILabel> m_RatioLabel;
        public CLHSUIComponent<UILabel> m_BuyLabel;
        public CLHSUIComponent<UISprite> m_EventSprite; //이벤트용 스프라이트

        public CBuyCountableServiceButton()
        {
        }

        /// <summary>
        /// Looks up the button named name under gobj. It then looks up each child label and sprite
        /// by fixed names under the button's own object, so those children must exist in the
        /// button's hierarchy.
        /// </summary>
        public void Set(GameObject gobj, string name)
        {
            m_Button = CLHSUIComponent<UIButton>.CreateUIComponent(gobj, name);
            m_ValueLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Button.m_GameObject, "Value");
            m_RatioLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Button.m_GameObject, "RatioLabel");
            m_BuyLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Button.m_GameObject, "PurchaseLabel");
            m_EventSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_Button.m_GameObject, "Event_sprite");
        }
    };

    /// <summary>
    /// One derived-stat widget: a panel, an icon button and a fill bar. A press on any of the three
    /// reports this widget to the owner.
    /// </summary>
    public class CDerivedStatUI
    {
        private CGNCharUI m_Owner = null;
        public CLHSUIComponent<UIPanel> m_Panel = null;
        public CLHSUIComponent<UIButton> m_IconButton = null;
        public CLHSUIComponent<UISprite> m_Bar = null;

        public CDerivedStatUI(CGNCharUI owner)
        {
            m_Owner = owner;
        }

        /// <summary>
        /// Adds a new listener on each call without checking for an existing one. Any earlier
        /// onPress handler on that listener is replaced.
        /// </summary>
        void AddEventListener(GameObject gobj)
        {
            var el = gobj.AddComponent<UIEventListener>();

            el.onPress = this.OnPress;
        }

        /// <summary>
        /// Child names are uiname plus a fixed suffix. For example, uiname "X" looks up "XPanel",
        /// "XButton" and "XBar" under gobj.
        /// </summary>
        public void Setup(GameObject gobj, string uiname)
        {
            m_Panel = CLHSUIComponent<UIPanel>.CreateUIComponent(gobj, uiname + "Panel");
            AddEventListener(m_Panel.m_GameObject);
            m_IconButton = CLHSUIComponent<UIButton>.CreateUIComponent(gobj, uiname + "Button");
            AddEventListener(m_IconButton.m_GameObject);
            m_Bar = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, uiname + "Bar");
            AddEventListener(m_Bar.m_GameObject);
        }

        /// <summary>
        /// Passes val to the sprite's fillAmount unchanged. The caller is responsible for the
        /// scale.
        /// </summary>
        public void SetBar(float val)
        {
            m_Bar.m_Component.fillAmount = val;
        }

        /// <summary>
        /// Acts only on press-down (state true), and only when no modal window is open, so a
        /// release never triggers DerivedStatPressed.
        /// </summary>
        private void OnPress(GameObject go, bool state)
        {
            if (CLHSNGUIModalWindowBase.s_CurrentModalWindow != null)
                return;
            if (state)
                m_Owner.DerivedStatPressed(this);
        }
    }

    public class CWorldRankingListUI : CLHSNGUIListView
    {
        /// <summary>
        /// The page size. It sets how many rows one Setup call adds and is also used to work out
        /// the last page.
        /// </summary>
        public const int c_NumShowingRankers = 100;

        protected CGNCharUI m_Owner = null;
        protected CLHS3DObjectTemplate m_OneUITemplate = null;
        public CGNRankingManager.CRankingList m_RankingList = null;
        /// <summary>
        /// Stays at -1 until the first Setup call.
        /// </summary>
        public int m_CurrentPage = -1;

        public CWorldRankingListUI(CGNCharUI owner, string name, string oneuiname, UICamera uicamera, CLHSNGUIListView.CParam param) : base(name, uicamera, param)
        {
            m_Owner = owner;
            m_OneUITemplate = CLHS3DObjectTemplate.GetOrLoadObject(oneuiname);
        }

        void AddRanker(CGNRankingPlayer ranker)
        {
            // The row's index in the list is the content count before the row is added, so rows
            // are numbered 0, 1, 2… in order of adding.
            var ui = new CRankingOneUI(this, this.m_Contents.Count, ranker, this.m_OneUITemplate);
            AddContent(ui);
        }

        /// <summary>
        /// Rebuilds the view for one page. The steps, in order, are: clear the rows, add up to
        /// c_NumShowingRankers rows, apply fonts and atlas, finish adding, set the paging buttons,
        /// check ranking changes, then colour and mark each row. A negative page is treated as page
        /// 0.
        /// </summary>
        public void Setup(CGNRankingManager.CRankingList rankinglist, int page)
        {
            m_RankingList = rankinglist;
            this.ClearContents();
            this.ChangeSelectedIndex(-1);

            if (page < 0)
                page = 0;

            int numranked = 0;
            // For example, page 2 with 250 players starts at index 200 and adds players 200 to
            // 249.
            int start = page * c_NumShowingRankers;
            for (int i=start; i < rankinglist.m_RankingPlayers.Count; ++i)
            {
                if (numranked >= c_NumShowingRankers)
                    break;

                var ranker = rankinglist.m_RankingPlayers[i];
                AddRanker(ranker);
                numranked++;
            }


            AddOrChangeALLGUITextForListView();
            CGNCommon.ChangeLangAtlas(m_MasterGameObject);

            AddContentsEnded();

            m_CurrentPage = page;
            // (250 - 1) / 100 = 2, so on page 2 the next button is disabled. With an empty list,
            // (0 - 1) / 100 truncates to 0, which disables both buttons on page 0.
            int maxpage = (rankinglist.m_RankingPlayers.Count - 1) / c_NumShowingRankers;
            this.m_Owner.m_RankerPreviousButton.m_Component.isEnabled = this.m_CurrentPage > 0;
            this.m_Owner.m_RankerNextButton.m_Component.isEnabled = this.m_CurrentPage < maxpage;

            // The list-wide rank check runs before each row's CheckRankingChange, which reads the
            // ranker's m_New and m_Diff.
            CheckAllRankingChange();
            UpdateAllUIs();

            for (int i=0; i < this.m_Contents.Count; ++i)
            {
                var ui = (CRankingOneUI)this.m_Contents[i];
                ui.CheckRankingChange();
            }

            // Scrolls back to the top after a page change.
            this.m_VerticalScrollBar.value = 0;
        }

        public void UpdateAllUIs()
        {
            for (int i = 0; i < this.m_Contents.Count; ++i)
            {
                var ui = (CRankingOneUI)this.m_Contents[i];
                ui.UpdateUIColor();
            }
        }

        public CGNRankingPlayer GetRanker(int index)
        {
            var ui = (CRankingOneUI)this.GetContent(index);
            // Returns null when GetContent gives no row for that index, for example while nothing
            // is selected.
            return ui != null ? ui.m_Ranker : null;
        }

        public CGNRankingPlayer GetSelectedRanker()
        {
            return this.GetRanker(this.m_SelectedIndex);
        }

        public CRankingOneUI GetSelectedUI()
        {
            return (CRankingOneUI)this.GetContent(this.m_SelectedIndex);
        }

        /// <summary>
        /// Linear search of the current page by m_ID. Rankers on other pages are not found.
        /// </summary>
        public CRankingOneUI FindRakingUI(string rankerid)
        {
            for (int i = 0; i < this.m_Contents.Count; ++i)
            {
                var ui = (CRankingOneUI)this.m_Contents[i];
                if (ui.m_Ranker.m_ID == rankerid)
                    return ui;
            }

            return null;
        }

        public CRankingOneUI FindRakingUIWithRawID(string rawid)
        {
            for (int i = 0; i < this.m_Contents.Count; ++i)
            {
                var ui = (CRankingOneUI)this.m_Contents[i];
                if (ui.m_Ranker.m_RawSocialID == rawid)
                    return ui;
            }

            return null;
        }

        /// <summary>
        /// Returns null for index 0 without searching, so a ranker whose m_Index is 0 is never
        /// matched.
        /// </summary>
        public CRankingOneUI FindRakingUI(long userindex)
        {
            if (userindex == 0)
                return null;

            for (int i = 0; i < this.m_Contents.Count; ++i)
            {
                var ui = (CRankingOneUI)this.m_Contents[i];
                if (ui.m_Ranker.m_Index == userindex)
                    return ui;
            }

            return null;
        }

        public override void ChangeSelectedIndex(int index)
        {
            // The previous row is read before the base call changes m_SelectedIndex, so both the
            // old and the new row get recoloured.
            var prev = (CRankingOneUI)this.GetContent(this.m_SelectedIndex);

            base.ChangeSelectedIndex(index);

            if (prev != null)
                prev.UpdateUIColor();

            var curr = (CRankingOneUI)this.GetContent(this.m_SelectedIndex);
            if (curr != null)
                curr.UpdateUIColor();
        }

        public void UIClicked(int indexinlist)
        {
            CLHSSoundObject soundobj = null;
            // Plays the click sound first, at the saved effect volume, then selects the row.
            CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_Owner.m_SoundManager, "sound/game/button/maket_click", CGNSaveData.s_EffectVolume);

            ChangeSelectedIndex(indexinlist);
        }

        public void UpdateMyPlayer()
        {
            // Matches the row by the string ID in CLHSCommonDatum.s_UID, and refreshes only that
            // row if it is on this page.
            var ui = this.FindRakingUI(CLHSCommonDatum.s_UID);

            if(ui != null)
                ui.UpdateFromRankerData();
        }

        public void UpdateRankers()
        {
            for(int i = 0; i < this.m_Contents.Count; ++i)
            {
                var ui = (CRankingOneUI)this.m_Contents[i];
                // Renumbers each row to its current position. Selection colouring and click
                // handling compare against m_IndexInList, so it must match the list order.
                ui.m_IndexInList = i;
                ui.UpdateFromRankerData();
            }
        }

        public void CheckAllRankingChange()
        {
            m_RankingList.CheckRankChanges();
        }

        /// <summary>
        /// One ranking row. It keeps its ranker, its own 3D panel, and the labels and sprites
        /// looked up inside that panel.
        /// </summary>
        public class CRankingOneUI : CLHSNGUIListContentBase
        {
            private static string s_BGDefaultSpriteName = "Rank_ListOne_01";
            private static string s_BGSelectedSpriteName = "Rank_ListOne_02";
            private static string s_BGMySpriteName = "Rank_ListOne_03";
            private static string s_FriendSpriteName = "Rank_ListOne_04";
            private CWorldRankingListUI m_Owner = null;

            public int m_IndexInList;
            public CGNRankingPlayer m_Ranker = null;
            public CLHS3DObject m_Panel = null;

            public CLHSUIComponent<UISprite> m_Icon = null;
            public CLHSUIComponent<UITexture> m_IconTexture = null;
            public CLHSNGUIPortrait m_Portrait = null;

            public GameObject m_ScoreGroup = null;
            public CLHSUIComponent<UILabel> m_NameLabel = null;
            public CLHSUIComponent<UILabel> m_LevelLabel= null;
            public CLHSUIComponent<UILabel> m_ScoreLabel = null;
            public CLHSUIComponent<UILabel> m_RankingLabel = null;

            public CLHSUIComponent<UISprite> m_BGSprite = null;

            //for ranking change UI
            public CLHSUIComponent<UILabel> m_ChangeLabel = null;
            public CLHSUIComponent<UISprite> m_DownSprite = null;
            public CLHSUIComponent<UISprite> m_UpSprite = null;

            public CRankingOneUI(CWorldRankingListUI owner, int index, CGNRankingPlayer ranker, CLHS3DObjectTemplate templ) 
            {
                m_Owner = owner;
                m_IndexInList = index;
                m_Ranker = ranker;

                // Goes up from the list to the character UI to that UI's owner to create the panel
                // object. The template is set before any children are looked up.
                m_Panel = m_Owner.m_Owner.m_Owner.m_3DObjectManager.Create3DObject();
                m_Panel.SetTemplate(templ);

                var panelobj = m_Panel.m_Resource.m_GameObject;
                m_Icon = CLHSUIComponent<UISprite>.CreateUIComponent(panelobj, "PlayerIcon");
                m_IconTexture = CLHSUIComponent<UITexture>.CreateUIComponent(panelobj, "PlayerIconTexture");

                CGNTeam.SetupPortraitSprite(m_Icon.m_Component, ranker.m_PortraitCode, ranker.m_PortraitURL);
                m_Portrait = new CLHSNGUIPortrait(CGNGame.s_Singleton.m_Value, m_Icon.m_Component, m_IconTexture.m_Component ,CGNGame.s_Singleton.m_Value.m_DefaultPortrait);

                m_NameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(panelobj, "PlayerNameLabel");
                m_LevelLabel = CLHSUIComponent<UILabel>.CreateUIComponent(panelobj, "LevelLabel");
                m_ScoreLabel = CLHSUIComponent<UILabel>.CreateUIComponent(panelobj, "PlayerScoreLabel");
                m_RankingLabel = CLHSUIComponent<UILabel>.CreateUIComponent(panelobj, "RankingLabel");
                m_ScoreGroup = CLHSUtilFuncs.FindTransformRecursively(panelobj.transform ,"PlayerScoreGroup").gameObject;

                // The nickname is set before the font and text pass below, and the nickname font
                // is applied after that pass.
                m_NameLabel.m_Component.text = m_Ranker.m_Nickname;

                CLHSNGUIFuncs.AddOrChangeALLGUIText(panelobj, m_Owner.m_ListViewCamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
                CGNCommon.ChangeLangAtlas(panelobj);
                CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(panelobj);
                CLHSNGUIFuncs.AddRenderQueueForAllParticles(panelobj, 1000);

                CLHSNGUIFuncs.SetupLabelFont(m_NameLabel.m_Component, m_Ranker.m_NickFont);

                m_BGSprite = CLHSUIComponent<UISprite>.CreateUIComponent(panelobj, "PlayerOneBG");

                m_ChangeLabel = CLHSUIComponent<UILabel>.CreateUIComponent(panelobj, "ChangeLabel");
                m_UpSprite = CLHSUIComponent<UISprite>.CreateUIComponent(panelobj, "Upward");
                m_DownSprite = CLHSUIComponent<UISprite>.CreateUIComponent(panelobj, "Downward");

                // The change indicators stay hidden until CheckRankingChange decides which to
                // show.
                m_ChangeLabel.m_GameObject.SetActive(false);
                m_UpSprite.m_GameObject.SetActive(false);
                m_DownSprite.m_GameObject.SetActive(false);

                // The panel and several of its children all get the same click handler, so a click
                // on any of them selects this row.
                AddEventListenerComponent(panelobj);
                AddEventListenerComponent<UISprite>(m_Icon);
                AddEventListenerComponent<UITexture>(m_IconTexture);
                AddEventListenerComponent<UILabel>(m_NameLabel);
                AddEventListenerComponent<UILabel>(m_ScoreLabel);
                AddEventListenerComponent<UISprite>(m_BGSprite);

                // Fills the portrait, level, score and ranking labels, which the constructor has
                // not set yet.
                UpdateFromRankerData();
            }

            void AddEventListenerComponent(GameObject gobj)
            {
                // Reuses an existing listener so that an object is not given a second one.
                // Assigning onClick replaces any earlier handler.
                var el = gobj.GetComponent<UIEventListener>();
                if(el == null)
                    el = gobj.AddComponent<UIEventListener>();

                el.onClick = this.OnClick;
            }

            void AddEventListenerComponent<T>(CLHSUIComponent<T> comp) where T : Component
            {
                if (comp == null)
                    return;

                AddEventListenerComponent(comp.m_GameObject);
            }

            public override void Dispose()
            {
                base.Dispose();
                m_Icon = null;
                m_IconTexture = null;
                m_ScoreGroup = null;
                m_NameLabel = m_LevelLabel = m_ScoreLabel = m_RankingLabel = null;
                m_BGSprite = null;
                m_ChangeLabel = null;
                m_UpSprite = m_DownSprite = null;

                // The panel is reset after the base Dispose and after the child references are
                // dropped, and then released.
                m_Panel.Reset();
                m_Panel = null;
            }

            /// <summary>
            /// Chooses the background by priority: the player's own row, then the selected row,
            /// then a friend, then the default. The player's own row keeps its background even when
            /// selected.
            /// </summary>
            public void UpdateUIColor()
            {   
                if (m_Ranker.m_Index == CLHSNetworkPlayerManagerBase.s_MyUserIndex)
                {
                    this.m_BGSprite.m_Component.spriteName = s_BGMySpriteName;
                    return;
                }

                // The >= 0 check keeps the -1 "nothing selected" value from matching a row.
                if (m_Owner.m_SelectedIndex >= 0 && m_Owner.m_SelectedIndex == m_IndexInList)
                {
                    this.m_BGSprite.m_Component.spriteName = s_BGSelectedSpriteName;
                    return;
                }

                // A row counts as a friend if the friends ranking list holds a player with the
                // same m_Index.
                if(CGNRankingManager.s_Singleton.m_Value.m_FriendsRankingList.GetPlayer(m_Ranker.m_Index) != null)
                {
                    this.m_BGSprite.m_Component.spriteName = s_FriendSpriteName;
                    return;
                }

                this.m_BGSprite.m_Component.spriteName = s_BGDefaultSpriteName;
            }

            public void UpdateFromRankerData()
            {
                CGNTeam.SetupPortraitSprite(m_Icon.m_Component, m_Ranker.m_PortraitCode, m_Ranker.m_PortraitURL);
                m_Portrait.SetURL(m_Ranker.m_PortraitURL);
                // Portrait code 0 shows the texture loaded from the URL. Any other code shows the
                // sprite set just above.
                if (m_Ranker.m_PortraitCode == 0)
                    m_Portrait.ShowTexture();
                else
                    m_Portrait.ShowSprite();


                m_NameLabel.m_Component.text = m_Ranker.m_Nickname;
                m_LevelLabel.m_Component.text = m_Ranker.m_Level.ToString();
                // The score label shows m_Point7.
                m_ScoreLabel.m_Component.text = m_Ranker.m_Point7.ToString();
                m_RankingLabel.m_Component.text = m_Ranker.m_CurrentRanking.ToString();
            }

            public void CheckRankingChange()
            {
                // Passes the ranker's current ranking together with its new flag and difference.
                // The shared helper sets the change label and the up and down arrows.
                CGNRankingPlayer.CheckRankingChangeAndUpdateUI(m_Ranker.m_CurrentRanking, m_ChangeLabel, m_UpSprite, m_DownSprite, m_Ranker.m_New, m_Ranker.m_Diff);
            }

            void OnClick(GameObject go)
            {
                if (CLHSNGUIModalWindowBase.s_CurrentModalWindow != null)
                    return;

                // Reports this row's stored position, so m_IndexInList must match the row's place
                // in the list.
                m_Owner.UIClicked(m_IndexInList);
            }

            public override GameObject GetContentGameObject()
            {
                // The list view places this panel object as the row's content.
                return m_Panel.m_Resource.m_GameObject;
            }
        }

    };

    /// <summary>
    /// Status values and result fields for a skill lottery.
    /// </summary>
    private enum ESkillLotteryStatus { READY, START, ROLLING, RESULTING, RESULT };
    private struct StrSkillLotteryResult
    {
        public int m_SkillCode;
        public int m_PotionItemCode;
        public int m_Gold;
        public int m_Num;
    };

    public enum EWindowType
    {
        /// <summary>
        /// Set to -1 so that it falls outside the real windows, which number 0 to 4 in declaration
        /// order.
        /// </summary>
        WINDOW_NONE = -1,
        WINDOW_EQUIP,
        WINDOW_UPGRADE,
        WINDOW_STORE,
        WINDOW_SPECIAL,
        WINDOW_SKILL
    };

    /// <summary>
    /// Callback signatures: one takes a ranking player and a block value, the other takes no
    /// arguments and shows a UI.
    /// </summary>
    public delegate void OnCheckMessageBlock(CGNRankingPlayer player , int block);
    public delegate void ShowUIFuncType();
}
