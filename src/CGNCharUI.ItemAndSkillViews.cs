/*
 * Builds the nested UI pieces of the character screen: item list rows, privacy, notice,
 * login-reward, skill and skill-lottery rank panels. Each piece creates or instantiates a
 * GameObject from a template and looks up its child widgets by name. It then fills labels and
 * sprites from its arguments, the save data or the out-string manager, and releases its references
 * in Dispose. Item rows send clicks back to their list through UIClicked. The shop and owned-item
 * lists hold their source list only while the base Setup runs. The lottery rows animate their
 * alpha from game time each time Update is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TALDELOR;
using JsonFx.Json;
public partial class CGNCharUI : IDisposable {
	#region Data structure for list UI
	private abstract partial class CItemListUIBase : CLHSNGUIListView {
		/// <summary>
		/// One row of an item list. It wraps a 3D object made from the row template and keeps
		/// handles to that object's named child widgets. m_IndexInList links the row back to its
		/// list for selection and clicks.
		/// </summary>
		public class CItemOneUI : CLHSNGUIListContentBase
		{
			/// <summary>
			/// The list that owns this row; its own m_Owner is the CGNCharUI that answers the
			/// ownership and equip queries in UpdateUIColor.
			/// </summary>
			private CItemListUIBase m_Owner;
			public CGNShopItem m_Item;
			public CLHS3DObject m_Panel;
			public GameObject m_BuyGroup;
			public GameObject m_OwnedGroup;
			public GameObject m_EquippedGroup;
			public CLHSUIComponent<UISprite> m_ItemIcon;
			public CLHSUIComponent<UISprite> m_GoldIcon;
			public CLHSUIComponent<UILabel> m_NameLabel;
			public CLHSUIComponent<UILabel> m_SpecLabel;
			public CLHSUIComponent<UILabel> m_ValueLabel;
			public CLHSUIComponent<UILabel> m_DurationLabel;
			public CLHSUIComponent<UILabel> m_DetailLabel;
			public CLHSUIComponent<UILabel> m_BuyLabel;
			public CLHSUIComponent<UILabel> m_OwnedLabel;
			public CLHSUIComponent<UILabel> m_EquippedLabel;
			public CLHSUIComponent<UISprite> m_OutlineSprite;
			public CLHSUIComponent<UISprite> m_BGSprite;
			public CLHSUIComponent<UIButton> m_BuyButton;
			/// <summary>
			/// Set once in the constructor and compared against the owner's m_SelectedIndex to
			/// decide the background sprite.
			/// </summary>
			public int m_IndexInList
			{
				get;
				private set;
			}
			/// <summary>
			/// The two background sprite names UpdateUIColor switches between, unselected and
			/// selected.
			/// </summary>
			private static string s_BGDefaultSpriteName = "Locker_ItemOne_01";
			private static string s_BGSelectedSpriteName = "Locker_ItemOne_02";
			/// <summary>
			/// The panel comes from the 3D object manager reached through three m_Owner steps:
			/// list, CGNCharUI, then that object's owner.
			/// </summary>
			public CItemOneUI(CItemListUIBase owner, int index, CLHS3DObjectTemplate templ) {
				m_Owner = owner;
				m_IndexInList = index;
				m_Panel = m_Owner.m_Owner.m_Owner.m_3DObjectManager.Create3DObject();
				m_Panel.SetTemplate(templ);
				GameObject gobj = m_Panel.m_Resource.m_GameObject;
				// A group that is not found leaves its field null, and UpdateUIColor then skips
				// it, so templates may omit any of the three groups. The searched names, including
				// "EquipedGroup", must match the hierarchy exactly.
				Transform buygroup = CLHSUtilFuncs.FindTransformRecursively(m_Panel.m_Resource.m_GameObject.transform, "BuyGroup");
				m_BuyGroup = (buygroup != null) ? buygroup.gameObject : null;
				Transform ownedgroup = CLHSUtilFuncs.FindTransformRecursively(m_Panel.m_Resource.m_GameObject.transform, "OwnedGroup");
				m_OwnedGroup = (ownedgroup != null) ? ownedgroup.gameObject : null;
				Transform equipped = CLHSUtilFuncs.FindTransformRecursively(m_Panel.m_Resource.m_GameObject.transform, "EquipedGroup");
				m_EquippedGroup = (equipped != null) ? equipped.gameObject : null;
				m_ItemIcon = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, "ItemIcon");
				m_GoldIcon = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, "GoldIcon", true);
				m_NameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "ItemNameLabel");
				m_SpecLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "ItemSpecLabel");
				m_ValueLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "ItemValueLabel", true);
				m_DurationLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "ItemDurationLabel", true);
				m_DetailLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "ItemDetailLabel");
				m_BuyButton = CLHSUIComponent<UIButton>.CreateUIComponent(gobj, "BuyButton", true);
				m_BuyLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "BuyLabel", true);
				m_OwnedLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "OwnedLabel", true);
				m_EquippedLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "EquipedLabel", true);
				m_OutlineSprite = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, "ItemOneOutline");
				m_BGSprite = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, "ItemOneBG");
				CLHSNGUIFuncs.AddOrChangeALLGUIText(gobj, m_Owner.m_ListViewCamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
				CGNCommon.ChangeLangAtlas(gobj);

				// Click listeners go on the root and on the icon, name, spec, value and duration
				// widgets, so clicking any of them reaches OnClick. The buy button, detail label
				// and group labels are not wired here.
				AddEventListenerComponent(gobj);
				AddEventListenerComponent<UISprite>(m_ItemIcon);
				AddEventListenerComponent<UISprite>(m_GoldIcon);
				AddEventListenerComponent<UILabel>(m_NameLabel);
				AddEventListenerComponent<UILabel>(m_SpecLabel);
				AddEventListenerComponent<UILabel>(m_ValueLabel);
				AddEventListenerComponent<UILabel>(m_DurationLabel);
			}

			/// <summary>
			/// Reuses an existing UIEventListener instead of adding a second one. onClick is
			/// assigned, not added to, so any handler already on that listener is replaced.
			/// </summary>
			private void AddEventListenerComponent(GameObject gobj)
			{
				UIEventListener evl = gobj.GetComponent<UIEventListener>();
				if (evl == null)
				{
					evl = gobj.AddComponent<UIEventListener>();
				}
				evl.onClick = OnClick;
			}

			/// <summary>
			/// Null components are skipped, so widgets that were not found simply get no listener.
			/// </summary>
			private void AddEventListenerComponent<T>(CLHSUIComponent<T> comp) where T : Component
			{
				if (comp == null)
				{
					return;
				}
				AddEventListenerComponent(comp.m_GameObject);
			}

			/// <summary>
			/// Clears the buy button's click handlers, drops every widget handle and resets the
			/// panel object before releasing it.
			/// </summary>
			public override void Dispose ()
			{
				base.Dispose ();

				if (m_BuyButton != null)
				{
					m_BuyButton.m_Component.onClick.Clear();
				}
				m_ItemIcon = m_GoldIcon = null;
				m_NameLabel = m_SpecLabel = m_ValueLabel = m_DurationLabel = m_DetailLabel = m_BuyLabel = m_OwnedLabel = m_EquippedLabel = null;
				m_BuyButton = null;
				m_BuyGroup = m_OwnedGroup = m_EquippedGroup = null;
				m_Panel.Reset ();
				m_Panel = null;
			}

			/// <summary>
			/// Refreshes the row's look from the owner's state. A m_SelectedIndex below zero means
			/// nothing is selected. Name and spec turn white and green when the item can be
			/// equipped and red otherwise. The buy group shows only for an item that is equipable
			/// and not owned.
			/// </summary>
			public void UpdateUIColor()
			{
				if (m_Owner.m_SelectedIndex >= 0 && m_Owner.m_SelectedIndex == m_IndexInList)
				{
					m_BGSprite.m_Component.spriteName = s_BGSelectedSpriteName;
				}
				else
				{
					m_BGSprite.m_Component.spriteName = s_BGDefaultSpriteName;
				}
				if (m_Owner.m_Owner.IsEquipable(m_Item.m_ID))
				{
					m_NameLabel.m_Component.color = Color.white;
					m_SpecLabel.m_Component.color = Color.green;
				}
				else
				{
					m_NameLabel.m_Component.color = Color.red;
					m_SpecLabel.m_Component.color = Color.red;
				}
				if (m_BuyGroup != null)
				{
					m_BuyGroup.SetActive(!m_Owner.m_Owner.IsOwned(m_Item) && m_Owner.m_Owner.IsEquipable(m_Item.m_ID));
				}
				// With a buy group, "owned" shows whenever the item is owned. Without one, it
				// shows only if the item is owned and not equipped. Example: an owned, equipped
				// item in a template without a buy group shows only the equipped group; with a buy
				// group it shows both owned and equipped.
				if (m_OwnedGroup != null)
				{
					if (m_BuyGroup != null)
					{
						m_OwnedGroup.SetActive(m_Owner.m_Owner.IsOwned(m_Item));
					}
					else
					{
						m_OwnedGroup.SetActive(m_Owner.m_Owner.IsOwned(m_Item) && !m_Owner.m_Owner.IsEquiped(m_Item));
					}
				}
				if (m_EquippedGroup != null)
				{
					m_EquippedGroup.SetActive(m_Owner.m_Owner.IsEquiped(m_Item));
				}
			}

			/// <summary>
			/// Clicks are ignored while any modal window is open. Otherwise the row passes its
			/// index, with true, to the list's UIClicked.
			/// </summary>
			private void OnClick(GameObject go)
			{
				if (CLHSNGUIModalWindowBase.s_CurrentModalWindow != null)
				{
					return;
				}
				m_Owner.UIClicked(m_IndexInList, true);
			}

            /// <summary>
            /// Gives the base list view the row's root GameObject.
            /// </summary>
            public override GameObject GetContentGameObject()
            {
                return m_Panel.m_Resource.m_GameObject;
            }
		}
	}

	/// <summary>
	/// Item list fed from shop items. Shop rows have no remaining duration.
	/// </summary>
	private class CShopItemListUI : CItemListUIBase {
		private List<CGNShopItem> m_Items;
		
		public CShopItemListUI(CGNCharUI owner, string name, string oneuiname, UICamera uicamera, CLHSNGUIListView.CParam param) : base(owner, name, oneuiname, uicamera, param)  {
		}

		/// <summary>
		/// The list is held only while Setup runs and cleared afterwards. GetNumItems and GetItem
		/// read m_Items, so they work only during Setup; later changes to the caller's list are not
		/// seen.
		/// </summary>
		public void SetupWithList(List<CGNShopItem> items)
		{
			m_Items = items;

			Setup();

			m_Items = null;
		}

		/// <summary>
		/// Refreshes every row already built, using each row's own m_Item, so it does not need
		/// m_Items. Every entry in m_Contents is cast to CItemOneUI.
		/// </summary>
		public void UpdateItemInfo()
		{
			for (int i = 0; i < m_Contents.Count; i ++)
			{
				var item = (CItemOneUI)m_Contents[i];
				SetOneUIValue(item);
				if (item.m_BuyGroup != null)
				{
					item.m_BuyGroup.SetActive(!m_Owner.IsOwned(item.m_Item) && m_Owner.IsEquipable(item.m_Item.m_ID));
				}
				item.UpdateUIColor();
			}
		}

        public override int GetNumItems()
        {
            return m_Items.Count;
        }

        protected override CGNShopItem GetItem(int index)
        {
            return m_Items[index];
        }

        /// <summary>
        /// Every shop row reports -1 remaining days.
        /// </summary>
        public override int GetRemainedDays(int index)
        {
            return -1;
        }
	}
	
	/// <summary>
	/// Item list fed from the player's own items. GetItem unwraps each entry's m_Item, and
	/// GetRemainedDays returns that entry's m_Duration.
	/// </summary>
	private class CMyItemListUI : CItemListUIBase
	{
		private List<CGNCharUI.CMyItem> m_Items;

		public CMyItemListUI(CGNCharUI owner, string name, string oneuiname, UICamera uicamera, CLHSNGUIListView.CParam param) : base(owner, name, oneuiname, uicamera, param)  {
		}

		/// <summary>
		/// As in the shop list, m_Items is valid only while Setup runs.
		/// </summary>
		public void SetupWithList(List<CGNCharUI.CMyItem> items)
		{
			m_Items = items;

			Setup();

			m_Items = null;
		}

        public override int GetNumItems()
        {
            return m_Items.Count;
        }

        protected override CGNShopItem GetItem(int index)
        {
			return m_Items[index].m_Item;
        }

        public override int GetRemainedDays(int index)
        {
			return m_Items[index].m_Duration;
        }
	}
	#endregion

	/// <summary>
	/// Finds the named panel under the master panel, then its "AgreeCheck" toggle and "Content"
	/// label. The event listener is fetched, not added, so it stays null if the panel has none.
	/// </summary>
	private class CPrivacyUI {
		public CLHSUIComponent<UIPanel> m_Panel;
		public CLHSUIComponent<UIToggle> m_Checkbox;
		public CLHSUIComponent<UILabel> m_ContentLabel;
		public UIEventListener m_EventListener;

public CPrivacyUI(GameObject masterpanel, string panelname) {
	m_Panel = CLHSUIComponent<UIPanel>.CreateUIComponent(masterpanel, panelname);
	m_Checkbox = CLHSUIComponent<UIToggle>.CreateUIComponent(m_Panel.m_GameObject, "AgreeCheck");
	m_ContentLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel.m_GameObject, "Content");

	m_EventListener = m_Panel.m_GameObject.GetComponent<UIEventListener>();
}
	}

	public class CNotice {
		/// <summary>
		/// Static, so the read-notice IDs are shared by all instances for the life of the process.
		/// </summary>
		public static List<int> s_ReadNotices = new List<int>();
		
		public int m_NoticeID;
		public string m_NoticeMessage;
		public string m_ImageURL1;
		public string m_ImageURL2;
	}

	/// <summary>
	/// One day's tile in the consecutive-login reward row. Init must run before Setup or Dispose
	/// touch its widgets.
	/// </summary>
	private class CSerialLoginOnePanel : IDisposable {
		private CGNCharUI m_Owner;
		public GameObject m_PanelGObject;
		public UIPanel m_Panel;
		public CLHSUIComponent<UISprite> m_CheckSprite;
		public CLHSUIComponent<UILabel> m_DayLabel;
		public CLHSUIComponent<UILabel> m_GoldLabel;

		/// <summary>
		/// The instantiated copy gets its local x and y set, with z kept, before it is attached to
		/// the parent. Text, language atlas and out-strings are then applied to the copy.
		/// </summary>
		public void Init(CGNCharUI owner, GameObject parent, GameObject templ, int day, int gold, float x, float y) {
			m_Owner = owner;
			m_PanelGObject = (GameObject)GameObject.Instantiate(templ);
			m_Panel = m_PanelGObject.GetComponent<UIPanel>();
			var pos = m_PanelGObject.transform.localPosition;
			pos.x = x;
			pos.y = y;
			m_PanelGObject.transform.localPosition = pos;
			CLHSUtilFuncs.AttachToParentWithoutTransformChange(parent, m_PanelGObject);
			CLHSNGUIFuncs.AddOrChangeALLGUIText(m_PanelGObject, m_Owner.m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
			CGNCommon.ChangeLangAtlas(m_PanelGObject);
			CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_PanelGObject);
			CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_PanelGObject, 1000);

			m_CheckSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_PanelGObject, "CheckSprite");
			m_DayLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_PanelGObject, "DayLabel");
			m_GoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_PanelGObject, "GoldLabel");

			// Every "1" in the "serialdays" out-string is replaced with the day number; for a text
			// "Day 1" and day 7 this gives "Day 7". If the string is missing, the day label is set
			// to null.
			var daystr = CLHSOutStringManager.s_Singleton.GetOutString("serialdays");
			if (daystr != null)
			{
				daystr = daystr.Replace("1", day.ToString());
			}

			m_DayLabel.m_Component.text = daystr;
			m_GoldLabel.m_Component.text = gold.ToString();
		}

		/// <summary>
		/// Drops the widget handles and destroys the instantiated GameObject through the ref
		/// helper.
		/// </summary>
		public void Dispose() {
			m_CheckSprite = null;
			m_DayLabel = m_GoldLabel = null;
			m_Panel = null;
			CLHSUtilFuncs.DestroyGameObject(ref m_PanelGObject);
			m_Owner = null;
		}

		/// <summary>
		/// A checked day is fully opaque with its check mark shown. An unchecked day is drawn at
		/// half alpha with no mark.
		/// </summary>
		public void Setup(bool check) {
			if (check) {
				m_Panel.alpha = 1f;
				m_CheckSprite.m_GameObject.SetActive(true);
			}
			else {
				m_Panel.alpha = 0.5f;
				m_CheckSprite.m_GameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// One skill tile with two sub-panels. SkillPanel is used for an unlocked skill and UnlockPanel
	/// for a locked one, and SetupWithSkill picks between them.
	/// </summary>
	public class CSkillUI : IDisposable {
		private CGNCharUI m_Owner;
		private CLHS3DObject m_OneUI;
		public CGNSkillBase.ESkillType m_SkillType;
		public CLHSUIComponent<UIPanel> m_SkillPanel;
		public CLHSUIComponent<UIPanel> m_UnlockPanel;
		public CLHSUIComponent<UIButton> m_Button;
		public CLHSUIComponent<UIButton> m_UnlockButton;
		public CLHSUIComponent<UILabel> m_LevelLabel;
		public CLHSUIComponent<UILabel> m_DetailLabel;
		public CLHSUIComponent<UILabel> m_UnlockDetailLabel;
		public CLHSUIComponent<UILabel> m_UnlockGoldLabel;
		public CLHSUIComponent<UISprite> m_UnlockSkillSprite;
		public CLHSUIComponent<UISprite> m_UnlockGoldSprite;
		public CLHSIndexedString m_BriefString;

		/// <summary>
		/// Looks the skill up by type in the saved skill system, names the GameObject after its
		/// title and places it at (x, y, -1) under the panel. The brief's indexed string is kept so
		/// SetupWithSkill can fetch the text again.
		/// </summary>
		public CSkillUI(CGNCharUI owner, CGNSkillBase.ESkillType skilltype, CLHS3DObjectTemplate templ, GameObject panel, float x, float y, int level) {
			var skill = CGNGame.s_Singleton.m_Value.m_SaveData.m_SkillSystem.GetSkill(skilltype);

			m_Owner = owner;
			m_SkillType = skilltype;
			if (m_OneUI == null)
			{
				m_OneUI = m_Owner.m_Owner.m_3DObjectManager.Create3DObject();
			}
			m_OneUI.SetTemplate(templ);
			CLHSUtilFuncs.AttachToParentWithoutTransformChange(panel, m_OneUI.m_Resource.m_GameObject);
			m_OneUI.m_Resource.m_GameObject.transform.localPosition = new Vector3(x, y, -1);
			m_OneUI.m_Resource.m_GameObject.name = skill.m_Title;
			m_SkillPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "SkillPanel");
			m_Button = CLHSUIComponent<UIButton>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "SkillButton");
			m_Button.m_Component.normalSprite = skill.m_SpriteName;
			m_LevelLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "SkillLevelLabel");
			m_LevelLabel.m_Component.text = level.ToString();
			m_BriefString = (CLHSIndexedString)skill.m_Brief;
			m_DetailLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "SkillDetailLabel");
			m_DetailLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString(m_BriefString);

			m_UnlockPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "UnlockPanel");
			m_UnlockButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "UnlockButton");
			m_UnlockSkillSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "SkillBG");
			m_UnlockSkillSprite.m_Component.spriteName = skill.m_SpriteName;
			m_UnlockDetailLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "UnlockLabel");
			m_UnlockGoldSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "UnlockGoldIcon");
			m_UnlockGoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "UnlockGoldLabel");
			CLHSNGUIFuncs.AddOrChangeALLGUIText(m_OneUI.m_Resource.m_GameObject, m_Owner.m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		}

		public void Dispose() {
			m_SkillPanel = m_UnlockPanel = null;
			m_LevelLabel = m_DetailLabel = m_UnlockDetailLabel = m_UnlockGoldLabel = null;
			m_Button = m_UnlockButton = null;
			m_UnlockSkillSprite = m_UnlockGoldSprite = null;
			if (m_OneUI != null)
			{
				m_OneUI.Reset();
			}
			m_OneUI = null;
		}

		/// <summary>
		/// Whether the skill is enabled, its level and its bonus are all read from the owner's
		/// m_CurrentSaveData.
		/// </summary>
		public void SetupWithSkill(CGNSkillBase skill) {
			if (skill.IsEnabled(m_Owner.m_CurrentSaveData)) {
				m_SkillPanel.m_GameObject.SetActive(true);
				m_UnlockPanel.m_GameObject.SetActive(false);
				int lv = skill.GetSkillLevel(m_Owner.m_CurrentSaveData);
				// Levels below c_MaxSkillLevel show as numbers; at or above it the master-level
				// string is shown instead.
				m_LevelLabel.m_Component.text = lv < CGNSkillBase.c_MaxSkillLevel ? lv.ToString() : CGNSkillBase.s_MasterLevelString;
				string brief = CLHSOutStringManager.s_Singleton.GetOutString(m_BriefString);
				if (brief == null)
				{
					brief = string.Empty;
				}
				brief = brief.Replace("\r\n", " ");
				// "/+200%" is removed before the "0%" replacement because it contains "0%" itself.
				// Example: with a bonus of 1.5 the value is (int)(150 - 100) = 50, so "+0%"
				// becomes "+50%". If "/+200%" were still there, it would turn into "/+2050%".
				brief = brief.Replace("/+200%", string.Empty);
				brief = brief.Replace("0%", string.Format("{0}%", (int)((skill.GetMySkillBonus(m_Owner.m_CurrentSaveData) * 100f) - 100f)));
				m_DetailLabel.m_Component.text = brief;
			}
			else {
				m_SkillPanel.m_GameObject.SetActive(false);
				m_UnlockPanel.m_GameObject.SetActive(true);
				m_UnlockButton.m_Component.isEnabled = true;
				string unlockmsg = CLHSOutStringManager.s_Singleton.GetOutString(skill.m_UnlockMessage);
				if (unlockmsg == null)
				{
					unlockmsg = string.Empty;
				}
				// "200%" in the unlock text becomes "+N%" with N = (int)(max bonus × 100 − 100). A
				// max bonus of 3.0 gives "+200%", and 1.255 truncates to "+25%".
				unlockmsg = unlockmsg.Replace("200%", string.Format("+{0}%", (int)((skill.GetMaxSkillBonus() * 100f) - 100f)));
				m_UnlockDetailLabel.m_Component.text = unlockmsg;
				// A positive gold cost shows the money icon and the gold amount. Otherwise the
				// emblem icon and the emblem cost are shown.
				if (skill.m_UnlockGold > 0)
				{
					m_UnlockGoldSprite.m_Component.spriteName = "icon_money";
					m_UnlockGoldLabel.m_Component.text = skill.m_UnlockGold.ToString();
				}
				else
				{
					m_UnlockGoldSprite.m_Component.spriteName = "emblem";
					m_UnlockGoldLabel.m_Component.text = skill.m_UnlockEmblem.ToString();
				}
			}
		}
	}

	/// <summary>
	/// One rank row of the skill lottery table. It shows the prize as a sprite or a gold amount,
	/// the remaining/max count and a ratio with an up or exclamation icon. Update must be called
	/// every frame to animate it.
	/// </summary>
	private class CSkillLotteryRankOneUI : IDisposable
	{
		private CGNCharUI m_Owner;
		private CLHS3DObject m_OneUI;
		private UIPanel m_Panel;
		private CLHSUIComponent<UISprite> m_ResultSprite;
		private CLHSUIComponent<UISprite> m_GoldSprite;
		private CLHSUIComponent<UISprite> m_BGSprite;
		private CLHSUIComponent<UISprite> m_UpSprite;
		private CLHSUIComponent<UISprite> m_ExclamSprite;
		private CLHSUIComponent<UILabel> m_RankLabel;
		private CLHSUIComponent<UILabel> m_GoldLabel;
		private CLHSUIComponent<UILabel> m_RatioLabel;
		private CLHSUIComponent<UILabel> m_RemainLabel;
		private GameObject m_BoundaryEffect;

		public int m_Remain;
		public int m_Max;

		/// <summary>
		/// r, g and b are 0–255 values drawn at half intensity with alpha 0.5, so r = 255 gives
		/// 0.5. "Effect_Rank" is used without a null check, so the template must contain it.
		/// </summary>
		public CSkillLotteryRankOneUI(CGNCharUI owner, CLHS3DObjectTemplate templ, GameObject panel, string name, int r, int g, int b, int rank, string resultspritename, int gold, int remain, int max, float y) {
			m_Owner = owner;
			if (m_OneUI == null)
			{
				m_OneUI = m_Owner.m_Owner.m_3DObjectManager.Create3DObject();
			}
			m_OneUI.SetTemplate(templ);
			CLHSUtilFuncs.AttachToParentWithoutTransformChange(panel, m_OneUI.m_Resource.m_GameObject);
			CLHSNGUIFuncs.AddOrChangeALLGUIText(m_OneUI.m_Resource.m_GameObject, m_Owner.m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
			m_OneUI.m_Resource.m_GameObject.transform.localPosition = new Vector3(0f, y, -5f);
			m_OneUI.m_Resource.m_GameObject.name = name;
			m_Panel = m_OneUI.m_Resource.m_GameObject.GetComponent<UIPanel>();
			m_ResultSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "Icon_Result");
			m_GoldSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "Icon_Gold");
			m_BGSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "LotteryRankOneBG");
			m_BGSprite.m_Component.color = new Color(r / 255f / 2f, g / 255f / 2f, b / 255f / 2f, 0.5f);
			m_UpSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "Icon_UP");
			m_ExclamSprite = CLHSUIComponent<UISprite>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "Icon_Exclam");
			m_ExclamSprite.m_GameObject.SetActive(false);
			m_UpSprite.m_GameObject.SetActive(false);
			m_RankLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "RankingLabel");
			m_GoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "GoldValue");
			m_RatioLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "RatioLabel");
			m_RemainLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_OneUI.m_Resource.m_GameObject, "RemainLabel");
			m_BoundaryEffect = CLHSUtilFuncs.FindTransformRecursively(m_OneUI.m_Resource.m_GameObject.transform, "Effect_Rank").gameObject;

			m_RankLabel.m_Component.text = rank.ToString();
			m_RatioLabel.m_Component.text = string.Empty;
			// A non-empty result sprite name shows that sprite and hides the gold icon and value.
			// Otherwise the gold amount is shown instead.
			if (!string.IsNullOrEmpty(resultspritename))
			{
				m_ResultSprite.m_GameObject.SetActive(true);
				m_ResultSprite.m_Component.spriteName = resultspritename;
				m_GoldSprite.m_GameObject.SetActive(false);
				m_GoldLabel.m_GameObject.SetActive(false);
			}
			else
			{
				m_ResultSprite.m_GameObject.SetActive(false);
				m_GoldSprite.m_GameObject.SetActive(true);
				m_GoldLabel.m_GameObject.SetActive(true);
				m_GoldLabel.m_Component.text = gold.ToString();
			}
			SetRemain(remain, max);
		}

		public void Dispose()
		{
			m_ResultSprite = m_GoldSprite = m_BGSprite = m_UpSprite = m_ExclamSprite = null;
			m_RankLabel = m_GoldLabel = m_RatioLabel = m_RemainLabel = null;
			m_BoundaryEffect = null;
			m_Panel = null;
			if (m_OneUI != null)
			{
				m_OneUI.Reset();
			}
			m_OneUI = null;
		}

		/// <summary>
		/// Alpha is sin(2π·f·t)·0.5 + 0.5, running from 0 to 1. The exclamation icon blinks at 2 Hz
		/// and takes priority over the up icon, which blinks at 1 Hz.
		/// </summary>
		public void Update()
		{
			float time = CGNGame.s_Singleton.m_Value.m_GameTime;
			Color color = Color.white;
			if (m_ExclamSprite.m_GameObject.activeInHierarchy)
			{
				color.a = (float)System.Math.Sin(2 * System.Math.PI * 2 * time) * 0.5f + 0.5f;
				m_ExclamSprite.m_Component.color = color;
			}
			else if (m_UpSprite.m_GameObject.activeInHierarchy)
			{
				color.a = (float)System.Math.Sin(2 * System.Math.PI * 1 * time) * 0.5f + 0.5f;
				m_UpSprite.m_Component.color = color;
			}
			// With max ≤ 0 the panel alpha and the remain colour are left untouched, matching the
			// "--" text set by SetRemain.
			if (m_Max > 0)
			{
				float rs = 0f;
				// With integer division and max = 20: remain 0 is fixed at 0.3 alpha; 1–5 pulse at
				// 1/rs = 2 Hz; 6–10 pulse at 1 Hz; 11 and above stay at alpha 1. A pulse is
				// remapped from 0..1 to 0.15..1.
				if (m_Remain <= m_Max / 4)
				{
					rs = 0.5f;
				}
				else if (m_Remain <= m_Max / 2)
				{
					rs = 1.0f;
				}
				if (m_Remain == 0)
				{
					m_Panel.alpha = 0.3f;
				}
				else if (rs > 0f)
				{
					m_Panel.alpha = (float)System.Math.Sin(2 * System.Math.PI / rs * time) * 0.5f + 0.5f;
					m_Panel.alpha = m_Panel.alpha * 0.85f + 0.15f;
				}
				else
				{
					m_Panel.alpha = 1f;
				}
				Color rc = Color.white;
				// Green and blue equal remain/max, so the label is white when full and red when
				// empty. Remain 5 of 20 gives (1, 0.25, 0.25).
				rc.g = rc.b = (float)m_Remain / (float)m_Max;
				m_RemainLabel.m_Component.color = rc;
			}
		}

		/// <summary>
		/// Stores the counts for Update. When max ≤ 0 the count shows "--" and the boundary effect
		/// is hidden. Nothing here turns the effect back on when max is positive.
		/// </summary>
		public void SetRemain(int remain, int max)
		{
			m_Remain = remain;
			m_Max = max;
			if (max <= 0)
			{
				m_RemainLabel.m_Component.text = "--";
				m_BoundaryEffect.SetActive(false);
			}
			else
			{
				m_RemainLabel.m_Component.text = string.Format("{0}/{1}", remain, max);
			}
		}

		/// <summary>
		/// Both icons are cleared first, so at most one is ever active. A ratio of 300 or more
		/// shows the exclamation, 200–299 shows the up icon, and 250 gives "250%" with the up icon.
		/// </summary>
		public void SetRatio(int ratio)
		{
			m_RatioLabel.m_Component.text = string.Format("{0}%", ratio);
			m_ExclamSprite.m_GameObject.SetActive(false);
			m_UpSprite.m_GameObject.SetActive(false);
			if (ratio >= 300)
			{
				m_ExclamSprite.m_GameObject.SetActive(true);
			}
			else if (ratio >= 200)
			{
				m_UpSprite.m_GameObject.SetActive(true);
			}
		}

	}

	public partial class CGNKakao : CLHSKakaoBase {
		/// <summary>
		/// These static strings are shared by every instance of this class.
		/// </summary>
		public static string s_CouponPostingImageFilename;
		public static string s_GlobalMailPostingImageFilename;
		public static string s_ExecURL;
		
		private CGNCharUI m_Owner;
	}
}
