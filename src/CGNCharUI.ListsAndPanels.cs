/*
 * Builds the character screen's scrolling item and achievement lists and the small shop, exchange,
 * charge and discount panels nested inside CGNCharUI. For the item list, a derived class supplies
 * the item count, each item and its remaining days, and Setup rebuilds one row per item from a
 * shared template. A row click runs UIClicked, then ChangeSelectedIndex, then WearCurrentItem, and
 * finally the owner's EquipCurrentParts. Achievement rows repaint their background from the
 * selection and award state. CBilling forwards store callbacks to the CGNCharUI singleton, and the
 * panel classes look up named child widgets and fill in their numbers.
 */
using UnityEngine;
using System;
using TALDELOR;

public partial class CGNCharUI : IDisposable{
	private abstract partial class CItemListUIBase : CLHSNGUIListView{
		/// <summary>
		/// Owning screen; rows use it for save data, wearing and taking off items, the buy-click
		/// event object and the sound manager.
		/// </summary>
		protected CGNCharUI m_Owner;

		/// <summary>
		/// Loaded once in the constructor; every row Setup creates is built from this same
		/// template.
		/// </summary>
		protected CLHS3DObjectTemplate m_OneUITemplate;

		public CItemListUIBase(CGNCharUI owner, string name, string oneuiname, UICamera uicamera, CParam param):base(name, uicamera, param){
			m_Owner = owner;
			m_OneUITemplate = CLHS3DObjectTemplate.GetOrLoadObject(oneuiname);
		}

		/// <summary>
		/// Derived lists supply the data per index. A negative GetRemainedDays result is shown as
		/// "--" rather than a number.
		/// </summary>
		public abstract int GetNumItems();
		protected abstract CGNShopItem GetItem(int index);
		public abstract int GetRemainedDays(int index);

		/// <summary>
		/// Chooses the price currency: if m_aGolds[0] is positive, the money icon and m_aGolds[4]
		/// are shown, otherwise the emblem icon and m_aEmblems[4]. For example, golds
		/// {100,0,0,0,80} show "80" with the money icon. Nothing is written when the row has no
		/// value label.
		/// </summary>
		protected void SetOneUIValue(CItemOneUI oneui){
			if(oneui.m_ValueLabel != null){
				if(oneui.m_Item.m_aGolds[0] > 0){
					oneui.m_GoldIcon.m_Component.spriteName = "icon_money";
					oneui.m_ValueLabel.m_Component.text = oneui.m_Item.m_aGolds[4].ToString();
				}else{
					oneui.m_GoldIcon.m_Component.spriteName = "emblem";
					oneui.m_ValueLabel.m_Component.text = oneui.m_Item.m_aEmblems[4].ToString();
				}
			}
		}
		/// <summary>
		/// Rebuilds the whole list: old rows are cleared first and row i is filled with GetItem(i),
		/// so content index and data index stay equal. GUI text, language atlas and
		/// AddContentsEnded run once over the master object after the loop.
		/// </summary>
		protected void Setup(){
			ClearContents();

			for(int i=0;i<GetNumItems();i++){
				CLHSOutStringManager snm = CLHSOutStringManager.s_Singleton;
				CItemOneUI one = new CItemOneUI(this, i, m_OneUITemplate);

				// The row is registered with the list before its widgets are filled; its index i
				// is what GetContent later maps back to.
				AddContent(one);

				CGNShopItem item = GetItem(i);
				one.m_Item = item;
				one.m_ItemIcon.m_Component.atlas = item.m_UIAtlas;
				one.m_ItemIcon.m_Component.spriteName = item.m_IconSpriteName;

				string itemname;
				string itemspec;
				string itemdetail;
				CGNCharUI.GetUIItemName(out itemname, out itemspec, out itemdetail, item);
				// An item with no detail text shows the localized "noequipoption" string in grey;
				// items with detail text are reset to white.
				if(string.IsNullOrEmpty(itemdetail)){
					itemdetail = snm.GetOutString("noequipoption");
					one.m_DetailLabel.m_Component.color = Color.grey;
				}else{
					one.m_DetailLabel.m_Component.color = Color.white;
				}


				one.m_NameLabel.m_Component.text = itemname;
				one.m_SpecLabel.m_Component.text = itemspec;
				one.m_DetailLabel.m_Component.text = itemdetail;

				SetOneUIValue(one);
				if(one.m_DurationLabel != null){
					int days = GetRemainedDays(i);
					// For example, 12 days shows "12", while -1 shows "--"; zero is still shown as
					// "0".
					one.m_DurationLabel.m_Component.text = (days >= 0) ? days.ToString() : "--";
				}


				// The buy, owned and equipped groups are optional in the template. Each buy button
				// routes to OnBuyClick on the owner's event object, which can map the sender back
				// to a row through GetContainsItemUI.
				if(one.m_BuyGroup != null){
					one.m_BuyLabel.m_Component.text = snm.GetOutString("buy");
					one.m_BuyButton.m_Component.onClick.Add(new EventDelegate(m_Owner.m_ItemListEventObject.GetComponent<GNCharViewNGUIEvent>(),"OnBuyClick"));

				}
				if(one.m_OwnedGroup != null){
					one.m_OwnedLabel.m_Component.text = snm.GetOutString("owned");
				}
				if(one.m_EquippedGroup != null){
					one.m_EquippedLabel.m_Component.text = snm.GetOutString("equipped");
				}
				
				// Runs after every label is set, so the row's colour reflects its final state.
				one.UpdateUIColor();
			}
			AddOrChangeALLGUITextForListView();
			CGNCommon.ChangeLangAtlas(m_MasterGameObject);

			AddContentsEnded();
		}
		/// <summary>
		/// Casts every content to CItemOneUI, so the list must hold only rows created by Setup.
		/// </summary>
		public void UpdateAllUIColors(){
			for(int i=0;i<m_Contents.Count;i++){
				CItemOneUI item = (CItemOneUI)m_Contents[i];
				item.UpdateUIColor();
			}
		}
		/// <summary>
		/// Returns null when GetContent yields no row for the index, e.g. when nothing is selected.
		/// </summary>
		public CGNShopItem GetShopItem(int index){
			CItemOneUI item = (CItemOneUI)GetContent(index);
			return (item != null) ? item.m_Item : null;
		}
		public CGNShopItem GetSelectedItem(){
			return GetShopItem(m_SelectedIndex);
		}
		/// <summary>
		/// Maps a clicked buy button back to its row by comparing game objects; returns null when
		/// no row owns the object.
		/// </summary>
		public CItemOneUI GetContainsItemUI(UnityEngine.Object obj){
			for(int i=0;i<m_Contents.Count;i++){
				CItemOneUI item = (CItemOneUI)m_Contents[i];
				if(item.m_BuyButton.m_GameObject == obj){
					return item;
				}
			}
			return null;
		}
		public CGNShopItem GetContainsItem(UnityEngine.Object obj){
			CItemOneUI it = GetContainsItemUI(obj);
			if(it != null){
				return it.m_Item;
			}
			return null;
		}
		/// <summary>
		/// Linear search by item ID returning the first matching row, or null when the equipped
		/// item is not in this list.
		/// </summary>
		public CItemOneUI FindItemUI(int itemid){
			for(int i=0;i<m_Contents.Count;i++){
				CItemOneUI item = (CItemOneUI)m_Contents[i];
				if(item.m_Item.m_ID == itemid){
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// Reads the equipped item ID for the screen's current part from m_aPartItemIndices at part
		/// type minus one, so part type 2 reads index 1. Returns false without changing anything
		/// when the row is missing or is already the equipped one.
		/// </summary>
		public bool WearCurrentItem(int equipindex){
			CItemOneUI newitem = (CItemOneUI)GetContent(equipindex);
			if(newitem == null){
				return false;
			}
			CItemOneUI takenoof = null;
			int takeoffitemid = m_Owner.m_CurrentSaveData.m_aPartItemIndices[(int)m_Owner.m_PartType-1];
			takenoof = FindItemUI(takeoffitemid);
			if(takenoof == newitem){
				return false;
			}
			// takeoffitemid is read from the save data before TakeOffItem and WearItem run. The old
			// row is repainted only after both calls, so its colour matches the new state.
			m_Owner.TakeOffItem(takeoffitemid);
			m_Owner.WearItem(newitem.m_Item.m_ID);
			if(takenoof != null){
				takenoof.UpdateUIColor();
			}
			newitem.UpdateUIColor();
			// Repaints every row after the two targeted repaints, so any other row that depended
			// on the old equipment state is also refreshed.
			UpdateAllUIColors();

			return true;
		}
		/// <summary>
		/// The old row is captured before the base call changes m_SelectedIndex; without that, the
		/// previously selected row would keep its highlight.
		/// </summary>
		public override void ChangeSelectedIndex(int index){
			CItemOneUI old = (CItemOneUI)GetContent(m_SelectedIndex);

			base.ChangeSelectedIndex(index);

			if(old != null){
				old.UpdateUIColor();
			}
			CItemOneUI neww = (CItemOneUI)GetContent(m_SelectedIndex);
			if(neww != null){
				neww.UpdateUIColor();
			}
		}
		/// <summary>
		/// The click sound is optional. EquipCurrentParts runs only when WearCurrentItem actually
		/// changed the equipment, so clicking the equipped row just selects it.
		/// </summary>
		public void UIClicked(int indexinlist, bool sound){
			if(sound){
				CLHSSoundObject soundobj = null;
				CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_Owner.m_SoundManager, "sound/game/button/maket_click", CGNSaveData.s_EffectVolume, false, false, 0.0f, 0.0f);
			}
			ChangeSelectedIndex(indexinlist);
			if(WearCurrentItem(indexinlist)){
				m_Owner.EquipCurrentParts();
			}
		}
	}

	private partial class CAchievementListUI : CLHSNGUIListView{
		
		/// <summary>
		/// Maps an award button sender to its achievement; returns null when no row's award button
		/// matches.
		/// </summary>
		public CGNAchievementBase GetAchievementWithObject(UnityEngine.Object obj){
			for(int i=0;i<m_Contents.Count;i++){
				CAchievementOneUI item = (CAchievementOneUI)m_Contents[i];
				if(item.m_AwardButton.m_GameObject == obj){
					return item.m_Achievement;
				}
			}
			return null;
		}
		public CGNAchievementBase GetSelectedAchievement(){
			return GetAchievement(m_SelectedIndex);
		}
		
		/// <summary>
		/// Returns the first row whose achievement name equals achname by ordinal string
		/// comparison, or null.
		/// </summary>
		public CAchievementOneUI FindAchievementUI(string achname){
			for(int i=0;i<m_Contents.Count;i++){
				CAchievementOneUI item = (CAchievementOneUI)m_Contents[i];
				if(item.m_Achievement.m_Name == achname){
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// Same repaint pattern as the item list: capture the old row, change the selection, then
		/// repaint the old and new rows.
		/// </summary>
		public override void ChangeSelectedIndex(int index){
			CAchievementOneUI old = (CAchievementOneUI)GetContent(m_SelectedIndex);
			
			base.ChangeSelectedIndex(index);
			
			if(old != null){
				old.UpdateUIColor();
			}
			CAchievementOneUI neww = (CAchievementOneUI)GetContent(m_SelectedIndex);
			if(neww != null){
				neww.UpdateUIColor();
			}
		}
		/// <summary>
		/// Unlike the item list, this always plays the click sound before changing the selection.
		/// </summary>
		public void UIClicked(int indexinlist){
			CLHSSoundObject soundobj = null;
			CLHSSoundObject.PlaySound(ref soundobj, m_Owner.m_Owner.m_SoundManager, "sound/game/button/maket_click", CGNSaveData.s_EffectVolume, false, false, 0.0f, 0.0f);
			ChangeSelectedIndex(indexinlist);
		}

		/// <summary>
		/// One achievement row, whose panel is created from the template by the 3D object manager
		/// three owners up.
		/// </summary>
		public class CAchievementOneUI : CLHSNGUIListContentBase{
			private CAchievementListUI m_Owner;
			private int m_IndexInList;

			public CGNAchievementBase m_Achievement;
			public CLHS3DObject m_Panel;
			public CLHSUIComponent<UISprite> m_Icon;
			public CLHSUIComponent<UILabel> m_NameLabel;
			public CLHSUIComponent<UILabel> m_TitleLabel;
			public CLHSUIComponent<UILabel> m_AwardLabel;
			public CLHSUIComponent<UILabel> m_GoldLabel;
			public CLHSUIComponent<UILabel> m_ItemsLabel;

			public CLHSUIComponent<UIButton> m_AwardButton;
			public CLHSUIComponent<UISprite> m_BGSprite;
			public CLHSUIComponent<UISprite> m_GoldSprite;
			public CLHSUIComponent<UISprite> m_ItemsSprite;
			public CLHSUIComponent<UISprite> m_ProgressBGSprite;
			public CLHSUIComponent<UILabel> m_ProgressLabel;

			/// <summary>
			/// The title label and award button are created with an extra true argument. Click
			/// listeners go on the panel and several child widgets, so clicking most of the row
			/// selects it. The award button gets no listener and instead routes to
			/// OnAchievementAwardClick.
			/// </summary>
			public CAchievementOneUI(CAchievementListUI owner, int index, CLHS3DObjectTemplate templ){
				m_Owner = owner;
				m_IndexInList = index;
				m_Panel = m_Owner.m_Owner.m_Owner.m_3DObjectManager.Create3DObject();
				m_Panel.SetTemplate(templ);

				GameObject gobj = m_Panel.m_Resource.m_GameObject;
								
				m_Icon = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, "AchieveIcon");
				m_NameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "AchieveNameLabel");
				m_TitleLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "AchieveSpecLabel", true);

				m_AwardButton = CLHSUIComponent<UIButton>.CreateUIComponent(gobj, "RecieveButton", true);
				m_AwardButton.m_Component.onClick.Add(new EventDelegate(m_Owner.m_Owner.m_AchievementEvent.GetComponent<GNCharViewNGUIEvent>(), "OnAchievementAwardClick"));
				m_AwardLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "RecieveLabel");
				m_BGSprite = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, "AchieveOneBG");

				m_ProgressBGSprite = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, "ProgressBG");
				m_ProgressLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "ProgressLabel");

				m_GoldSprite = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, "GoldIcon");
				m_GoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "GoldLabel");
				m_ItemsSprite = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, "ItemIcon");
				m_ItemsLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, "ItemLabel");

				CLHSNGUIFuncs.AddOrChangeALLGUIText(gobj, m_Owner.m_ListViewCamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
				CGNCommon.ChangeLangAtlas(gobj);
				AddEventListenerComponent(gobj);
				AddEventListenerComponent(m_Icon);
				AddEventListenerComponent(m_NameLabel);
				AddEventListenerComponent(m_TitleLabel);
				AddEventListenerComponent(m_BGSprite);
				AddEventListenerComponent(m_ProgressBGSprite);
				AddEventListenerComponent(m_ProgressLabel);
			}

			/// <summary>
			/// Background sprite names chosen by UpdateUIColor for the default, selected and
			/// awardable states.
			/// </summary>
			private static string s_BGDefaultSpriteName = "Friend_ListOne_01";
			private static string s_BGSelectedSpriteName = "Friend_ListOne_02";
			private static string s_BGAwardableSpriteName = "Friend_ListOne_03";
			/// <summary>
			/// Reuses an existing UIEventListener and assigns onClick rather than adding to it, so
			/// repeated calls do not stack handlers.
			/// </summary>
			private void AddEventListenerComponent(GameObject gobj){
				UIEventListener lis = gobj.GetComponent<UIEventListener>();
				if(lis == null){
					lis = gobj.AddComponent<UIEventListener>();
				}
				lis.onClick = OnClick;
			}
			/// <summary>
			/// Null components are skipped, so optional widgets need no check at the call site.
			/// </summary>
			private void AddEventListenerComponent<T>(CLHSUIComponent<T> comp) where T : Component{
				if(comp == null){
					return;
				}
				AddEventListenerComponent(comp.m_GameObject);
			}
			/// <summary>
			/// Clears the award button's handlers before dropping the widget references, then
			/// resets the panel so the 3D object can be released.
			/// </summary>
			public override void Dispose(){
				base.Dispose();

				m_AwardButton.m_Component.onClick.Clear();
				m_Icon = null;
				m_NameLabel = m_TitleLabel = m_AwardLabel = m_GoldLabel = m_ItemsLabel = null;
				m_BGSprite = m_GoldSprite = m_ItemsSprite = null;
				m_ProgressBGSprite = null;
				m_ProgressLabel = null;

				
				m_Panel.Reset();
				m_Panel = null;
			}
			/// <summary>
			/// Priority runs selected, then awardable, then default. For example, if the selection
			/// is 3 and row 3 has two remaining awards, it shows the selected sprite. A selection
			/// of -1 matches no row.
			/// </summary>
			public void UpdateUIColor(){
				if(m_Owner.m_SelectedIndex >= 0 && m_Owner.m_SelectedIndex == m_IndexInList){
					m_BGSprite.m_Component.spriteName = s_BGSelectedSpriteName;
				}else if(m_Achievement.m_CurrentData.m_RemainedAwardCount > 0){
					m_BGSprite.m_Component.spriteName = s_BGAwardableSpriteName;
				}else{
					m_BGSprite.m_Component.spriteName = s_BGDefaultSpriteName;
				}
			}
			/// <summary>
			/// Clicks are ignored while any modal window is open.
			/// </summary>
			private void OnClick(GameObject go){
				if(CLHSNGUIModalWindowBase.s_CurrentModalWindow != null){
					return;
				}
				m_Owner.UIClicked(m_IndexInList);
			}
			public override GameObject GetContentGameObject(){
				return m_Panel.m_Resource.m_GameObject;
			}
		}
	}
	/// <summary>
	/// Passes a fixed package identifier and the given public key to the base, and routes every
	/// callback to the CGNCharUI singleton.
	/// </summary>
	private class CBilling : CLHSBillingBase{
		public CBilling(string publickey):base("com.example.thefinalduelkakao", publickey){
		}
		/// <summary>
		/// Refreshes the billing UI first, then runs the team manager's ProcessPurchase as a
		/// framework coroutine on the master behaviour.
		/// </summary>
		protected override void _ProcessConfirmBilling(CLHSBillingBase.CBillingInfo billinfo){
			CGNCharUI.s_Singleton.m_Value.UpdateBillingUI();
			CGNTeamManagerBase teamman = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(teamman.ProcessPurchase(billinfo)));
		}
		protected override void StoreListBuilt(){
			CGNCharUI.s_Singleton.m_Value.StoreListBuilt();
		}
		/// <summary>
		/// PurchaseSucceeded does nothing here.
		/// </summary>
		protected override void PurchaseSucceeded(string itemcode){
			// nothing to do currently.
		}
		protected override void PurchaseFailed(string error){
			CGNCharUI.s_Singleton.m_Value.ShowBillingMessageUI("purchase_fail", false);
		}
		protected override void UnprocessedItemsArePresent(){
			CGNCharUI.s_Singleton.m_Value.ShowBillingMessageUI("have_unconfirmed_billing", true);
		}
	}

	/// <summary>
	/// Setup finds the panel by name under gobj and writes only the caption; the price label is
	/// left for the caller to fill.
	/// </summary>
	private class CBillingOnePanel{
		public string m_ItemCode;

		public CLHSUIComponent<UIPanel> m_Panel;
		public CLHSUIComponent<UILabel> m_EmblemLabel;
		public CLHSUIComponent<UILabel> m_PriceLabel;
		public CLHSUIComponent<UIButton> m_BuyButton;

		public void Setup(string itemcode, GameObject gobj, string panelname, string caption){
			m_ItemCode = itemcode;
			m_Panel = CLHSUIComponent<UIPanel>.CreateUIComponent(gobj, panelname);
			m_EmblemLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel.m_GameObject, "EmblemValue");
			m_EmblemLabel.m_Component.text = caption;
			m_PriceLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel.m_GameObject, "PayValue");
			m_BuyButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_Panel.m_GameObject, "PaymentButton");
		}
	}

	/// <summary>
	/// The emblem count is kept in m_Emblems for later use; the gold and emblem labels are written
	/// once and no reference to them is kept.
	/// </summary>
	private class CGoldExchangeOnePanel{
		public CLHSUIComponent<UIPanel> m_Panel;
		public CLHSUIComponent<UIButton> m_ExchangeButton;
		public int m_Emblems;

		public void Setup(GameObject gobj, string panelname, int gold, int emblem){
			m_Panel = CLHSUIComponent<UIPanel>.CreateUIComponent(gobj, panelname);
			m_ExchangeButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_Panel.m_GameObject, "ExchangeButton");

			m_Emblems = emblem;
			CLHSUIComponent<UILabel> goldlab = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel.m_GameObject, "GoldValue");
			goldlab.m_Component.text = gold.ToString();
			CLHSUIComponent<UILabel> exchlab = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel.m_GameObject, "ExchangeValue");
			exchlab.m_Component.text = emblem.ToString();
		}
	}

	/// <summary>
	/// Both labels start empty until a reward is assigned.
	/// </summary>
	private class CItemRewardUI{
		public CLHSUIComponent<UILabel> m_RewardTitleLabel;
		public CLHSUIComponent<UILabel> m_NumRewardLabel;

		public CItemRewardUI(GameObject gobj, string titlename, string numname){
			m_RewardTitleLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, titlename);
			m_NumRewardLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, numname);
			m_RewardTitleLabel.m_Component.text = string.Empty;
			m_NumRewardLabel.m_Component.text = string.Empty;
		}
	}

	/// <summary>
	/// Owns an instantiated copy of the template, destroyed in Dispose. Setup shows either the
	/// normal group or the first-charge group.
	/// </summary>
	private class CGoldChargeDirectOnePanel : IDisposable{
		private CGNCharUI m_Owner;

		public GameObject m_PanelGObject;
		public string m_PurchaseCode;
		public UIPanel m_Panel;
		public GameObject m_NormalGroup;
		public GameObject m_FirstGroup;
		public CLHSUIComponent<UIButton> m_ChargeButton;
		public CLHSUIComponent<UIButton> m_FirstChargeButton;

		public int m_Emblem;
		public int m_Gold;
		public CGNSkillBase.ESkillType m_FirstBonusSkill;

		/// <summary>
		/// The same value labels and icon are filled in each group; the icon is made square at
		/// goldspritesize.
		/// </summary>
		public void InitGroup(GameObject group, string goldspritename, int goldspritesize){
			CLHSUIComponent<UILabel> emblab = CLHSUIComponent<UILabel>.CreateUIComponent(group, "EmblemValue");
			emblab.m_Component.text = m_Emblem.ToString();
			CLHSUIComponent<UILabel> goldlab = CLHSUIComponent<UILabel>.CreateUIComponent(group, "GoldValue");
			goldlab.m_Component.text = m_Gold.ToString();
			CLHSUIComponent<UISprite> goldicon = CLHSUIComponent<UISprite>.CreateUIComponent(group, "GoldIcon");
			goldicon.m_Component.spriteName = goldspritename;
			goldicon.m_Component.width = goldicon.m_Component.height = goldspritesize;
		}
		public void Init(CGNCharUI owner, GameObject parent, GameObject templ, string code, int emblem, int gold, string goldsprname, int goldspritesize, string bonusspritename, CGNSkillBase.ESkillType bonusskill, float x, float y){

			m_Owner = owner;

			// The clone's local x and y are set before it is attached to the parent.
			m_PanelGObject = (GameObject)GameObject.Instantiate(templ);
			m_Panel = m_PanelGObject.GetComponent<UIPanel>();

			m_PurchaseCode = code;

			Vector3 vec = m_PanelGObject.transform.localPosition;
			vec.x = x;
			vec.y = y;
			m_PanelGObject.transform.localPosition = vec;

			CLHSUtilFuncs.AttachToParentWithoutTransformChange(parent, m_PanelGObject);
			CLHSNGUIFuncs.AddOrChangeALLGUIText(m_PanelGObject, m_Owner.m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);

			CGNCommon.ChangeLangAtlas(m_PanelGObject);
			CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_PanelGObject);
			CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_PanelGObject, 1000);

			m_NormalGroup = CLHSUtilFuncs.FindTransformRecursively(m_PanelGObject.transform, "NormalGroup").gameObject;
			m_FirstGroup = CLHSUtilFuncs.FindTransformRecursively(m_PanelGObject.transform, "FirstGroup").gameObject;

			m_ChargeButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_NormalGroup, "ChargeButton");
			m_FirstChargeButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_FirstGroup, "ChargeButton");

			// m_Emblem and m_Gold must be assigned before the InitGroup calls below, which read
			// them.
			m_Emblem = emblem;
			m_Gold = gold;
			m_FirstBonusSkill = bonusskill;

			InitGroup(m_NormalGroup, goldsprname, goldspritesize);
			InitGroup(m_FirstGroup, goldsprname, goldspritesize);
			CLHSUIComponent<UISprite> bonus = CLHSUIComponent<UISprite>.CreateUIComponent(m_PanelGObject, "BonusSprite");
			// The bonus sprite is hidden when the name is null or empty and gets a sprite only
			// when shown.
			bonus.m_GameObject.SetActive(!string.IsNullOrEmpty(bonusspritename));
			if(bonus.m_GameObject.activeSelf){
				bonus.m_Component.spriteName = bonusspritename;
			}
			CLHSUIComponent<UISprite> icon = CLHSUIComponent<UISprite>.CreateUIComponent(m_FirstGroup, "SkillIcon");
			// The first-charge group's skill icon comes from the bonus skill in the owner's
			// current save data.
			icon.m_Component.spriteName = m_Owner.m_CurrentSaveData.m_SkillSystem.GetSkill(bonusskill).m_SpriteName;
		}
		public void Dispose(){
			m_ChargeButton = m_FirstChargeButton = null;
			m_NormalGroup = m_FirstGroup = null;
			m_Panel = null;
			CLHSUtilFuncs.DestroyGameObject(ref m_PanelGObject);
			m_Owner = null;
		}
		/// <summary>
		/// Exactly one of the two groups is active after this call.
		/// </summary>
		public void Setup(bool first){
			if(first){
				m_NormalGroup.SetActive(false);
				m_FirstGroup.SetActive(true);
			}else{
				m_NormalGroup.SetActive(true);
				m_FirstGroup.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Stores the set count and finds the widgets; none of the labels are written here.
	/// </summary>
	private class CPotionDiscountOnePanel{
		public int m_NumSets;
		public CLHSUIComponent<UIPanel> m_Panel;
		public CLHSUIComponent<UILabel> m_NumLabel;
		public CLHSUIComponent<UILabel> m_OldGoldLabel;
		public CLHSUIComponent<UILabel> m_GoldLabel;
		public CLHSUIComponent<UIButton> m_BuyButton;

		public void Setup(int num, GameObject gobj, string panelname){
			m_NumSets = num;
			m_Panel = CLHSUIComponent<UIPanel>.CreateUIComponent(gobj, panelname);
			m_NumLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel.m_GameObject, "NumItemsLabel");
			m_OldGoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel.m_GameObject, "OldGoldValue");
			m_GoldLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel.m_GameObject, "GoldValue");
			m_BuyButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_Panel.m_GameObject, "BuyButton");
		}
	}

	private class CEquipDiscountOnePanel : IDisposable{
		private CGNCharUI m_Owner;
		private int m_Index;

		public CGNShopItem m_Item;

		public GameObject m_Panel;
		public CLHSUIComponent<UISprite> m_GoldIcon;
		public CLHSUIComponent<UILabel> m_NameLabel;
		public CLHSUIComponent<UILabel> m_DetailLabel;
		public CLHSUIComponent<UILabel> m_ValueLabel;

		public CLHSUIComponent<UIButton> m_PreviousButton;
		public CLHSUIComponent<UIButton> m_NextButton;
		public GameObject m_PreviousEffect;
		public GameObject m_NextEffect;

		/// <summary>
		/// Instantiates the template under parent, binds anchors and text to the owner's UI camera,
		/// finds the widgets and their attached effect objects, then sets the vertical position.
		/// </summary>
		public void Setup(CGNCharUI owner, int index, GameObject templ, GameObject parent, float y){
			m_Owner = owner;
			m_Index = index;
			m_Panel = (GameObject)GameObject.Instantiate(templ);
			CLHSUtilFuncs.AttachToParentWithoutTransformChange(parent, m_Panel);
			CLHSNGUIFuncs.SetUICameraToAllAnchors(m_Panel, owner.m_UICamera.GetComponent<UICamera>());
			CLHSNGUIFuncs.AddOrChangeALLGUIText(m_Panel, owner.m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
			m_GoldIcon = CLHSUIComponent<UISprite>.CreateUIComponent(m_Panel, "GoldIcon");
			m_NameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel, "ItemNameLabel");
			m_DetailLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel, "ItemDetailLabel");
			m_ValueLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_Panel, "ItemValueLabel");
			m_PreviousButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_Panel, "PreviousButton");
			m_PreviousEffect = m_Owner.GetAttachedEffectObject(m_PreviousButton.m_GameObject);
			m_NextButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_Panel, "NextButton");
			m_NextEffect = m_Owner.GetAttachedEffectObject(m_NextButton.m_GameObject);

			SetPosition(y);
		}
		/// <summary>
		/// An unknown code hides the panel and returns with m_Item null. Otherwise it fills the
		/// labels using the same currency rule as the item list, then swaps the item into its part
		/// slot and re-equips, previewing it on the character.
		/// </summary>
		public void SetItem(int itemcode){
			m_Item = CGNShopItemManager.s_Singleton.m_Value.GetShopItem(itemcode);
			if(m_Item == null){
				m_Panel.SetActive(false);
				return;
			}
			string name;
			string spec;
			string detail;
			CGNCharUI.GetUIItemName(out name, out spec, out detail, m_Item);
			m_NameLabel.m_Component.text = name;
			m_DetailLabel.m_Component.text = detail;

			if(m_Item.m_aGolds[0] > 0){
				m_GoldIcon.m_Component.spriteName = "icon_money";
				m_ValueLabel.m_Component.text = m_Item.m_aGolds[4].ToString();
			}else{
				m_GoldIcon.m_Component.spriteName = "emblem";
				m_ValueLabel.m_Component.text = m_Item.m_aEmblems[4].ToString();
			}


			int oldindex = m_Owner.m_CurrentSaveData.m_aPartItemIndices[(int)(m_Item.m_Part) - 1];
			m_Owner.TakeOffItem(oldindex);
			m_Owner.WearItem(m_Item.m_ID);
			m_Owner.EquipCurrentParts();

			// A direction counts as available when the neighbour lookup returns a different code.
			// For example, if stepping -1 returns itemcode itself, the previous button is disabled
			// and its effect hidden.
			m_PreviousButton.m_Component.isEnabled = (m_Owner.GetNextOrPreDiscountedEquip(m_Index, itemcode, -1) != itemcode);
			m_NextButton.m_Component.isEnabled = (m_Owner.GetNextOrPreDiscountedEquip(m_Index, itemcode, +1) != itemcode);
			m_PreviousEffect.SetActive(m_PreviousButton.m_Component.isEnabled);
			m_NextEffect.SetActive(m_NextButton.m_Component.isEnabled);
		}
		public void SetPosition(float y){
			Vector3 pos = m_Panel.transform.localPosition;
			pos.y = y;
			m_Panel.transform.localPosition = pos;
		}

		/// <summary>
		/// Destroys the instantiated panel; the owner reference is kept.
		/// </summary>
		public void Dispose(){
			m_GoldIcon = null;
			m_NameLabel = m_DetailLabel = m_ValueLabel = null;
			m_PreviousButton = m_NextButton = null;
			m_PreviousEffect = m_NextEffect = null;
			CLHSUtilFuncs.DestroyGameObject(ref m_Panel);
		}
	}

	/// <summary>
	/// Pairs a shop item with a duration stored as a short.
	/// </summary>
	private class CMyItem{
		public CGNShopItem m_Item;
		public short m_Duration;
		public CMyItem(){
		}
	}
}
