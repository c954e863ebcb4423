/*
 * Builds and drives the character screen's item lists, the buy-option popup and the nickname,
 * taunt and profile inputs. InitItemsList creates the panels, one shop list and one owned-item
 * list per part slot, and fills them through InitShopItemList and InitFromItemListSaveData.
 * Wearing and removing items edits the part indices in m_CurrentSaveData. CheckMyEquips reconciles
 * those indices with the game's save data and sends them through the team manager coroutine.
 * UpdateItemListUI enables Revert only while the two save datas differ, and DisposeItemsList
 * releases everything InitItemsList built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using TALDELOR;

public partial class CGNCharUI : System.IDisposable
{
	//
	// Public Functions
	//
	#region Public Functions
	public void CustomNNSubmitted(string str)
	{
		// When this returns true, the field goes back to the saved nickname and nothing is checked
		// or sent.
		if (CheckStaticRidiculeMessageTime())
		{//도발 제한 중일때는 닉네임(도발을 포함하는) 바꿀 수 없게
			m_CustomNicknameInput.m_Component.value = m_CurrentSaveData.m_NickName;
			return;
		}
		// 큰따옴표 ""를 오버플로 방지를 위해 작은따옴표 ''로 바꿔줌
		str = str.Replace('"', '\'');//결심: 따옴표 하나만. 뭐는 막아도 여러가지로 우회 가능하니 안죽으면 됨
		m_CustomNicknameInput.m_Component.value = str;

		//특수문자 제한
		string invalidstring = null;
		// Validation works on the quote-replaced text that is already shown in the field.
		var charlist = str.ToCharArray();
		for (int i = 0; i < charlist.Length; i++)
		{
			char c = charlist[i];
			// Only ASCII characters are tested, so non-ASCII letters always pass; for example, "a
			// b" is rejected for its space, while "-" and "_" are allowed.
			if (c > '\0' && c < '\x0080' && !System.Char.IsLetterOrDigit(c) && // only ASCII set
				c != '-' && c != '_')
			{
				invalidstring = "nickname_invalid";
				break;
			}
		}

		// 너무 짧거나 너무 길 경우 경고하고 함수를 종료
		if (charlist.Length < 2)
		{
			invalidstring = "nickname_tooshort";
		}
		if (charlist.Length > 15)
		{
			invalidstring = "nickname_toolong";
		}

		// Runs before s_aBadNicknames is scanned.
		CheckBadNames();
		// 욕설 필터 (나쁜 이름에 걸림)
		for (int i = 0; i < CGNTeam.s_aBadNicknames.Length; ++i)
		{
			// string.Contains is an ordinal, case-sensitive substring match, so a bad word
			// anywhere inside the name rejects it.
			if (str.Contains(CGNTeam.s_aBadNicknames[i]))
			{
				invalidstring = "ridicule_badname";
				break;
			}
		}

		// On failure the guide label turns red with the localized message, and the field reverts
		// to the saved nickname.
		if (invalidstring != null) {
			m_CustomNicknameGuideLabel.m_Component.color = Color.red;
			m_CustomNicknameGuideLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString(invalidstring);
			m_CustomNicknameInput.m_Component.value = m_CurrentSaveData.m_NickName;
			return;
		}
		// A request is sent only when the name actually changed; the current GUI font name goes
		// with it.
		if (m_CurrentSaveData.m_NickName != m_CustomNicknameInput.m_Component.value)
		{
			CGNTeamManagerBase tm = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
			var nickname = m_CustomNicknameInput.m_Component.value;
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine( 
				tm.SetCustomNickname(nickname, string.IsNullOrEmpty(nickname) ? m_CurrentSaveData.m_NickFont : CLHSNGUIFuncs.s_CurrentGUIFont.m_Name.ToString() )));//폰트포함
		}
	}
	/// <summary>
	/// Same flow as CustomNNSubmitted for the taunt message, but with no character or length
	/// limits, only the bad-word list.
	/// </summary>
	public void RidiculeInputSubmitted(string str)
	{
		if (CheckStaticRidiculeMessageTime())
		{//도발 제한 중일때는 닉네임(도발을 포함하는) 바꿀 수 없게
			m_RidiculeInput.m_Component.value = m_CurrentSaveData.m_CustomRidiculeMessage;
			return;
		}
		// 큰따옴표 ""를 오버플로 방지를 위해 작은따옴표 ''로 바꿔줌
		str = str.Replace('"', '\'');//결심: 따옴표 하나만. 뭐는 막아도 여러가지로 우회 가능하니 안죽으면 됨
		m_RidiculeInput.m_Component.value = str;

		string invalidstring = null;

		// 욕설 필터 (나쁜 이름에 걸림)
		CheckBadRidicule();
		for (int i = 0; i < CGNTeam.s_BadRidicules.Length; ++i)
		{
			if (str.Contains(CGNTeam.s_BadRidicules[i]))
			{
				invalidstring = "ridicule_badname";
				break;
			}
		}

		if (invalidstring != null)
		{
			m_RidiculeGuideLabel.m_Component.color = Color.red;
			m_RidiculeGuideLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString(invalidstring);
			m_RidiculeInput.m_Component.value = m_CurrentSaveData.m_CustomRidiculeMessage;
			return;
		}
		// Compares the filtered text with the saved taunt, so submitting the unchanged message
		// sends nothing.
		if (str != m_CurrentSaveData.m_CustomRidiculeMessage)
		{
			CGNTeamManagerBase tm = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
				CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tm.SetRidiculeMessage(str)));
		}
	}

	public void ProfileConfirmClicked()
	{
	}

	/// <summary>
	/// The profile is sent only if the portrait code in m_CurrentSaveData differs from the game's
	/// save data; the panel closes either way.
	/// </summary>
	public void ProfileCloseClicked()
	{
		if (m_CurrentSaveData.m_PortraitCode != CGNGame.s_Singleton.m_Value.m_SaveData.m_PortraitCode)
		{//설정후 닫을때만 갱신, 취소하면 초기화
			CGNTeamManagerBase tm = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tm.SendMyProfile(m_CurrentSaveData.m_NickName, m_CurrentSaveData.m_NickFont, 
				m_CurrentSaveData.m_PortraitCode, m_CurrentSaveData.m_PortraitURL)));
		}
		m_ProfilePanel.SetActive(false);
		PopupClosed();
	}
    #endregion Public Functions

	
	//
	// Private Functions
	//
    #region Private Functions
    private bool IsDefaultItem(CGNShopItem item)
	{
		//parts only
		return (item.m_ID == 1);
	}
	/// <summary>
	/// Static, so list rows and the buy popup share one formatter. title gets an optional prefix,
	/// specstr lists requirements above 1 plus an all-in-one note, and detailstr lists stat
	/// options, each entry followed by three spaces.
	/// </summary>
	public static void GetUIItemName(out string title, out string specstr, out string detailstr, CGNShopItem item)
	{
		var outmanager = CLHSOutStringManager.s_Singleton;
		var powerkey = new CLHSIndexedString("power");
		var agilitykey = new CLHSIndexedString("agility");
		var kickspeedkey = new CLHSIndexedString("kickspeed");
		var kickaccuracykey = new CLHSIndexedString("kickaccuracy");
		var keeperscalekey = new CLHSIndexedString("keeperscale");
		var keeperspeedkey = new CLHSIndexedString("keeperspeed");
		var allstatkey = new CLHSIndexedString("allstat");
		title = CLHSOutStringManager.s_Singleton.GetOutString(item.m_Title);
		// m_Prefix is 1-based into s_aPrefixs; 0 means no prefix.
		if (item.m_Prefix != 0)
			title = string.Format("{0} {1}", outmanager.GetOutString(CGNShopBuyable.s_aPrefixs[item.m_Prefix - 1]), title);
		var mpkey = new CLHSIndexedString("minpower");
		var makey = new CLHSIndexedString("minagility");
		var mlkey = new CLHSIndexedString("minlevel");
		var sb = new StringBuilder();
		if (1 < item.m_MinPower)
			sb.AppendFormat("{0} {1}   ", outmanager.GetOutString(mpkey), item.m_MinPower);
		if (1 < item.m_MinAgility)
			sb.AppendFormat("{0} {1}   ", outmanager.GetOutString(makey), item.m_MinAgility);
		if (1 < item.m_MinLevel)
			sb.AppendFormat("{0} {1}   ", outmanager.GetOutString(mlkey), item.m_MinLevel);
		// An item with template names for more than one part is described with the allinone_detail
		// text.
		int numParts = 0;
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			if (!string.IsNullOrEmpty(item.m_aPartTemplateNames[i]))
				numParts++;
		}
		if (numParts > 1)
		{
			sb.Append(outmanager.GetOutString("allinone_detail"));
		}
		specstr = sb.ToString();
		var sb2 = new StringBuilder();
		// Needs at least two options. When option 0 is power and option 1 is agility with equal
		// values, e.g. both 5, only "allstat 5" is written, and options from index 2 on are not
		// listed.
		if (item.m_aOptions[0].m_Type == CGNShopItem.EOption.OPTION_POWER && item.m_aOptions[1].m_Type == CGNShopItem.EOption.OPTION_AGILITY &&
			item.m_aOptions[0].m_Value == item.m_aOptions[1].m_Value)
		{
			sb2.AppendFormat("{0} {1}   ", outmanager.GetOutString(allstatkey), item.m_aOptions[0].m_Value);
		}
		else
		{
			for (int i = 0; i < item.m_aOptions.Length; i++)
			{
				int val = item.m_aOptions[i].m_Value;
				// Option types without a case add nothing.
				switch (item.m_aOptions[i].m_Type)
				{
					case CGNShopItem.EOption.OPTION_POWER:
						sb2.AppendFormat("{0} {1}   ", outmanager.GetOutString(powerkey), val);
						break;
					case CGNShopItem.EOption.OPTION_AGILITY:
						sb2.AppendFormat("{0} {1}   ", outmanager.GetOutString(agilitykey), val);
						break;
					case CGNShopItem.EOption.OPTION_KICKSPEED:
						sb2.AppendFormat("{0} {1}   ", outmanager.GetOutString(kickspeedkey), val);
						break;
					case CGNShopItem.EOption.OPTION_KICKACCURACY:
						sb2.AppendFormat("{0} {1}   ", outmanager.GetOutString(kickaccuracykey), val);
						break;
					case CGNShopItem.EOption.OPTION_KEEPERSCALE:
						sb2.AppendFormat("{0} {1}   ", outmanager.GetOutString(keeperscalekey), val);
						break;
					case CGNShopItem.EOption.OPTION_KEEPERSPEED:
						sb2.AppendFormat("{0} {1}   ", outmanager.GetOutString(keeperspeedkey), val);
						break;
				}
			}
		}
		detailstr = sb2.ToString();
	}
	/// <summary>
	/// Order matters: the list UIs must exist before InitShopItemList and InitFromItemListSaveData
	/// call SetupWithList on them. The panel is hidden again at the end.
	/// </summary>
	private void InitItemsList()
	{
		GameObject charitempref = CLHSUtilFuncs.LoadResource<GameObject>("GUI/CharItemsPanel");

		m_ItemsViewPanel = (GameObject)GameObject.Instantiate(charitempref);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_ItemsViewPanel);

		CLHSNGUIFuncs.SetUICameraToAllAnchors(m_ItemsViewPanel, m_UICamera.GetComponent<UICamera>());
		CGNCommon.ChangeLangAtlas(m_ItemsViewPanel);

		m_ItemsPanel = CLHSUIComponent<UIPanel>.CreateUIComponent(m_ItemsViewPanel, ("ItemsPanel"));
		m_ItemsScrollBar = CLHSUIComponent<UIScrollBar>.CreateUIComponent(m_ItemsViewPanel, ("ItemScroll"));

		m_ItemPanelTopLeft = CLHSUtilFuncs.FindTransformRecursively(m_ItemsViewPanel.transform, "ItemPanelTopLeft");
		m_ItemPanelBottomRight = CLHSUtilFuncs.FindTransformRecursively(m_ItemsViewPanel.transform, "ItemPanelBottomRight");
		m_BuyGuideLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_ItemsViewPanel, "BuyGuideLabel");
		m_RevertButton = CLHSUIComponent<UIButton>.CreateUIComponent(m_ItemsViewPanel, ("ItemRevertButton"));
		m_RevertButton.m_Component.isEnabled = false;

		// The per-part lists are created on first use; on later calls they are reused.
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			if (m_aaMyItems[i] == null)
				m_aaMyItems[i] = new List<CMyItem>();
			if (m_aaShopItems[i] == null)
				m_aaShopItems[i] = new List<CGNShopItem>();
			m_aaShopItems[i].Clear();
		}

		m_ItemListMasterObject = new GameObject("ItemListViews");
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_ItemsViewPanel, m_ItemListMasterObject);

		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_ItemsViewPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_ItemsViewPanel);

		m_ItemListEventObject = CLHSUtilFuncs.FindTransformRecursively(m_ItemsViewPanel.transform, "CharItemEvent").gameObject;

		// One parameter object is passed to every list view. Each row is 270 by 79, and the grid
		// step of 79 equals the row height.
		var param = new CLHSNGUIListView.CParam();
		param.m_ParentObject = m_ItemListMasterObject;
		param.m_Horizental = false;
		param.m_ContentsPerLine = 1;
		param.m_SpringControl = true;
		param.m_Position = new Vector3(-80000, -40000, 0);
		param.m_GridOffset = new Vector3(0, 79, 0);
		param.m_ViewTopLeft = m_ItemPanelTopLeft;
		param.m_ViewBottomRight = m_ItemPanelBottomRight;
		param.m_CameraDepth = -10;// Item Views
		param.m_ContentSize = new Vector2(270, 79);
		param.m_Momentum = 50.0f;
		param.m_VerticalScrollBar = m_ItemsScrollBar.m_Component;
		param.m_BGTextureName = "Common/black";
		// Every part gets a shop list and an owned list, named ShopItems1.. and MyItems1.. and
		// hidden until PartChanged shows one.
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			m_aShopItemListUIs[i] = new CShopItemListUI(this, string.Format("ShopItems{0}", i + 1), "GUI/CharShopItemOnePanel", m_UICamera.GetComponent<UICamera>(), param);
			m_aShopItemListUIs[i].SetActive(false);
			m_aMyItemListUIs[i] = new CMyItemListUI(this, string.Format("MyItems{0}", i + 1), "GUI/CharMyItemOnePanel", m_UICamera.GetComponent<UICamera>(), param);
			m_aMyItemListUIs[i].SetActive(false);
		}
		InitShopItemList();
		InitFromItemListSaveData();
		m_ItemsViewPanel.SetActive(false);

		//Buy Item Option
		GameObject buyoptobj = CLHSUtilFuncs.LoadResource<GameObject>("GUI/BuyItemOptionPanel");
		m_BuyItemOptionPanel = (GameObject)GameObject.Instantiate(buyoptobj);
		CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_CharPanel, m_BuyItemOptionPanel);

		CLHSNGUIFuncs.AddOrChangeALLGUIText(m_BuyItemOptionPanel, m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		CLHSNGUIFuncs.SetUICameraToAllAnchors(m_BuyItemOptionPanel, m_UICamera.GetComponent<UICamera>());
		CGNCommon.ChangeLangAtlas(m_BuyItemOptionPanel);
		CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_BuyItemOptionPanel, 1000);

		var cancel = CLHSUIComponent<UIButton>.CreateUIComponent(m_BuyItemOptionPanel, ("CancelButton"));
		CLHSNGUIFuncs.ChangeAllStringsWithOutStrings (cancel.m_GameObject);

		m_BuyItemNameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_BuyItemOptionPanel, ("BuyItemNameLabel")); 
		m_BuyItemSpecLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_BuyItemOptionPanel, ("BuyItemSpecLabel")); 
		m_BuyItemDetailLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_BuyItemOptionPanel, "BuyItemDetailLabel"); 

		// One call per price button: the 7-day, 30-day and unlimited options.
		GetBuyOptionValueLabel(out m_7DValueLabel, out m_7DGoldIcon, "7DButton");
		GetBuyOptionValueLabel(out m_30DValueLabel, out m_30DGoldIcon, "30DButton");
		GetBuyOptionValueLabel(out m_InfValueLabel, out m_InfGoldIcon, "InfButton");
		m_BuyItemOptionPanel.SetActive(false);
	}

	/// <summary>
	/// DaysLabel is looked up as optional and localized only when it exists; ValueLabel and
	/// GoldSprite are expected under every button.
	/// </summary>
	private void GetBuyOptionValueLabel(out CLHSUIComponent<UILabel> label, out CLHSUIComponent<UISprite> icon, string buttonname)
	{
		var button = CLHSUIComponent<UIButton>.CreateUIComponent(m_BuyItemOptionPanel, buttonname);
		var dayslabel = CLHSUIComponent<UILabel>.CreateUIComponent(button.m_GameObject, "DaysLabel", true);
		if (dayslabel != null)
		{
			CLHSNGUIFuncs.ChangeAllStringsWithOutStrings (dayslabel.m_GameObject);
		}
		label = CLHSUIComponent<UILabel>.CreateUIComponent(button.m_GameObject, "ValueLabel");
		icon = CLHSUIComponent<UISprite>.CreateUIComponent(button.m_GameObject, "GoldSprite");
	}

	/// <summary>
	/// Rebuilds every part's shop list from the shop item manager, scanning indices 0 to
	/// GetMaxIndex inclusive.
	/// </summary>
	private void InitShopItemList()
	{
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			m_aaShopItems[i].Clear();
		}
		var manager = CGNShopItemManager.s_Singleton.m_Value;
		int end = manager.GetMaxIndex();
		for (int i = 0; i <= end; i++)
		{
			CGNShopItem item = manager.GetShopItem(i);
			if (item == null)
				continue;
			if (item.m_MinLevel > CGNSaveData.c_MaxLevel)
				continue;
			// The icon atlas is assigned before the attribute test, so items skipped on the next
			// check still get their atlas.
			GameObject atlas = UnityEngine.Resources.Load(item.m_IconAtlasName, typeof(GameObject)) as GameObject;
			item.m_UIAtlas = atlas != null ? atlas.GetComponent<UIAtlas>() : null;
			if (item.m_Attr.IsAttrSet(1u))
				continue;
			item.m_Owned = IsOwned(item);
			// Part 0 items go into every part slot they have a template for, or into every slot if
			// the item is the default item (ID 1).
			if ((int)item.m_Part == 0)
			{//allinone
				for (int j = 0; j < CGNShopItem.c_NumParts; j++)
				{
					if (item.IsSexEquipable(m_MyCharacter.m_Sex))
					{
						if (IsDefaultItem(item) || !string.IsNullOrEmpty(item.m_aPartTemplateNames[j]))
							m_aaShopItems[j].Add(item);
					}
				}
			}
			else
			{
				// Other parts are 1-based, so part 3 goes into list index 2.
				if (item.IsSexEquipable(m_MyCharacter.m_Sex))
					m_aaShopItems[(int)item.m_Part - 1].Add(item);
			}
		}
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			// Sorted by minimum level, then by tier*1000+ID; tier 1 ID 900 (1900) comes before
			// tier 2 ID 15 (2015).
			m_aaShopItems[i].Sort(delegate(CGNShopItem item1, CGNShopItem item2){
				if (item1.m_MinLevel == item2.m_MinLevel)
				{
					return ((item1.m_Tier * 1000 + item1.m_ID) - (item2.m_Tier * 1000 + item2.m_ID));
				}
				return item1.m_MinLevel - item2.m_MinLevel;
			});
			m_aShopItemListUIs[i].SetupWithList(m_aaShopItems[i]);
		}
	}

	/// <summary>
	/// Rebuilds the owned-item lists from the saved item entries, using the same part placement and
	/// sort as the shop lists.
	/// </summary>
	private void InitFromItemListSaveData()
	{
		var manager = CGNShopItemManager.s_Singleton.m_Value;
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			// A part index of 0 is replaced with 1, the default item.
			if (m_CurrentSaveData.m_aPartItemIndices[i] == 0)
				m_CurrentSaveData.m_aPartItemIndices[i] = 1;
			m_aaMyItems[i].Clear();
		}
		for (int i = 0; i < m_CurrentSaveData.m_MyItems.Count; i++)
		{
			ushort itemid;
			short duration;
			// Each saved entry decodes into an item ID and a duration; IDs the manager does not
			// know are reported and skipped.
			CGNSaveData.DecodeMyItem(out itemid, out duration, m_CurrentSaveData.m_MyItems[i]);
			CGNShopItem item = manager.GetShopItem(itemid);
			if (item == null)
			{
				CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Item {0} is not found.", itemid);
				continue;
			}
			var myitem = new CMyItem();
			myitem.m_Item = item;
			myitem.m_Duration = duration;
			// An all-in-one item adds the same CMyItem object to several part lists.
			if ((int)item.m_Part == 0)
			{//allinone
				for (int j = 0; j < CGNShopItem.c_NumParts; j++)
				{
					if (item.IsSexEquipable(m_MyCharacter.m_Sex))
					{
						if (IsDefaultItem(item) || !string.IsNullOrEmpty(item.m_aPartTemplateNames[j]))
							m_aaMyItems[j].Add(myitem);
					}
				}
			}
			else
			{
				if (item.IsSexEquipable(m_MyCharacter.m_Sex))
					m_aaMyItems[(int)item.m_Part - 1].Add(myitem);
			}
		}
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			m_aaMyItems[i].Sort(delegate(CMyItem item1, CMyItem item2){
				if (item1.m_Item.m_MinLevel == item2.m_Item.m_MinLevel)
				{
					return ((item1.m_Item.m_Tier * 1000 + item1.m_Item.m_ID) - (item2.m_Item.m_Tier * 1000 + item2.m_Item.m_ID));
				}
				return item1.m_Item.m_MinLevel - item2.m_Item.m_MinLevel;
			});
			m_aMyItemListUIs[i].SetupWithList(m_aaMyItems[i]);
		}
		UpdatePotionItemNumbers();
	}

	/// <summary>
	/// List UIs are disposed before their parent objects are destroyed, and every reference is
	/// nulled, so a later InitItemsList starts clean.
	/// </summary>
	private void DisposeItemsList()
	{
		m_ItemListEventObject = null;
		m_ItemsPanel = null;
		m_ItemsScrollBar = null;
		m_BuyGuideLabel = null;
		m_RevertButton = null;
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			if (m_aShopItemListUIs[i] != null)
				m_aShopItemListUIs[i].Dispose();
			m_aShopItemListUIs[i] = null;
			if (m_aMyItemListUIs[i] != null)
				m_aMyItemListUIs[i].Dispose();
			m_aMyItemListUIs[i] = null;
		}
		CLHSUtilFuncs.DestroyGameObject(ref m_ItemsViewPanel);
		CLHSUtilFuncs.DestroyGameObject(ref m_ItemListMasterObject);

		m_BuyItemNameLabel = m_BuyItemSpecLabel = m_BuyItemDetailLabel = null;
		m_7DValueLabel = m_30DValueLabel = m_InfValueLabel = null;
		m_7DGoldIcon = m_30DGoldIcon = m_InfGoldIcon = null;
		CLHSUtilFuncs.DestroyGameObject(ref m_BuyItemOptionPanel);
	}
	
	private void ShowItemList()
	{
		m_ItemsViewPanel.SetActive(true);
		m_ItemListMasterObject.SetActive(true);
	}
	
	private void HideItemList()
	{
		m_ItemsViewPanel.SetActive(false);
		m_ItemListMasterObject.SetActive(false);
	}

	//에러나서 체크하는 함수
	public void CheckMyEquips(bool quiting)
	{
		if (CLHSCommonDatum.GetPlatformFromUserID(m_CurrentSaveData.m_UserID) == CLHSCommonDatum.EPlatform.PF_DUMMYBOT)
		{
			if (quiting)
				return;
			if (m_Owner.m_IsClosing)
				m_Owner.GoMainTitle(false);
			return;
		}
		var mainsave = CGNGame.s_Singleton.m_Value.m_SaveData;
		bool needsend = false;
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			bool overriden = false;
			// CheckAndSetEquip reports whether this part must be reset and whether the whole set
			// must be overridden, given ownership and the game save data's equipment.
			bool shouldReset = mainsave.CheckAndSetEquip(out overriden, IsOwned(m_CurrentSaveData.m_aPartItemIndices[i]), ref m_CurrentSaveData.m_aPartItemIndices[i], ref m_CurrentSaveData.m_aPartItemVariations[i], 
				mainsave.m_aPartItemIndices[i], mainsave.m_aPartItemVariations[i]);
			// On override, all parts are copied from the game's save data and nothing is sent.
			if (overriden)
			{
				for (int j = 0; j < CGNShopItem.c_NumParts; j++)
				{
					m_CurrentSaveData.m_aPartItemIndices[j] = mainsave.m_aPartItemIndices[j];
					m_CurrentSaveData.m_aPartItemVariations[j] = mainsave.m_aPartItemVariations[j];
				}
				needsend = false;
				break;//싱크 안맞아서 초기화
			}
			needsend = needsend || shouldReset;
		}
		// If anything was reset, the equipment is sent with the quiting flag. Otherwise, when not
		// quitting, the character is re-equipped locally and a closing owner goes to the main
		// title.
		if (needsend)
		{
			var tm = (CGNTeamManagerBase)CLHSNetworkPlayerManagerBase.s_Singleton.m_Value;
			CLHSFrameworkBase.s_MasterBehaviour.StartCoroutine(CLHSFrameworkBase.FrameworkCoroutine(tm.SendMyEquips(m_CurrentSaveData, quiting)));
		}
		else
		{
			if (!quiting)
			{
				EquipCurrentParts();
				if (m_Owner.m_IsClosing)
					m_Owner.GoMainTitle(false);
			}
		}
	}

	/// <summary>
	/// Every part wearing this ID returns to item 1, so removing an all-in-one item clears all of
	/// its parts.
	/// </summary>
	public void TakeOffItem(int itemid)
	{
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			if (m_CurrentSaveData.m_aPartItemIndices[i] == itemid)
				m_CurrentSaveData.m_aPartItemIndices[i] = 1;
		}
		SetupStatValueLabels();
	}

	/// <summary>
	/// Sets the item on each part it has a template for, then clamps that part's variation.
	/// </summary>
	public void WearItem(int itemid)
	{
		CGNShopItem item = CGNShopItemManager.s_Singleton.m_Value.GetShopItem(itemid);
		if (item == null)
			return;
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			if (!string.IsNullOrEmpty(item.m_aPartTemplateNames[i]))
			{
				m_CurrentSaveData.m_aPartItemIndices[i] = item.m_ID;
				//변형번호 초기화
				int numvars;
                // For part 1 with item 1, the variation count is fixed at 4; otherwise it is the
                // item's texture variation count, or 0 when absent.
                if (i==1 && item.m_ID == 1) {
                    numvars = 4;
                } else {
                    numvars = item.m_aaPartTextureVariations[i] != null ? item.m_aaPartTextureVariations[i].Count : 0;
                }
				// An out-of-range variation resets to 1 on part 1 and 0 elsewhere; for example,
				// variation 3 with 2 variations becomes 0.
				if (m_CurrentSaveData.m_aPartItemVariations[i] >= numvars)
					m_CurrentSaveData.m_aPartItemVariations[i] = i == 1 ? 1 : 0;
			}
		}
		SetupStatValueLabels();
	}

	/// <summary>
	/// Cancel handler for the waiting dialog: it drops the box reference and, if the owner is
	/// closing, goes to the main title.
	/// </summary>
	private void WaitingSendMyEquipsCancelFunc(CLHSUIDialog.EModalResult result)
	{
		m_CharUIMessageBox = null;
		if (m_Owner.m_IsClosing)
			m_Owner.GoMainTitle(false);
	}
	public void ShowWaitingSendMyEquipsDlg()
	{
		// Any existing message box is destroyed first, so only one is open at a time.
		DestroyCharUIMessageBox();
		var msgparam = new CLHSNGUIMessageBox.StrParam();
		msgparam.Init();
		msgparam.m_UICamera = m_UICamera.GetComponent<UICamera>();
		msgparam.m_Z = -100;
		msgparam.m_Width = 350;
		msgparam.m_Height = 200;
		msgparam.m_Color = Color.green;
		msgparam.m_Modal = true;
		msgparam.m_CancelButton = true;
		msgparam.m_ConvertToOutString = true;
		m_CharUIMessageBox = CLHSNGUIMessageBox.ShowMessage("wating_for_response", msgparam, WaitingSendMyEquipsCancelFunc, null);
	}

	/// <summary>
	/// Ownership is looked up by ID in m_CurrentSaveData.
	/// </summary>
	private bool IsOwned(CGNShopItem item)
	{
		return IsOwned(item.m_ID);
	}

	private bool IsOwned(int itemid)
	{
		return m_CurrentSaveData.IsItemOwned(itemid);
	}

	private bool IsEquiped(CGNShopItem item)
	{
		// m_PartType is 1-based, like m_Part.
		return (item.m_ID == m_CurrentSaveData.m_aPartItemIndices[(int)m_PartType - 1]);
	}

	/// <summary>
	/// Checks sex and level/power/agility requirements against the game's save data, not
	/// m_CurrentSaveData; unknown IDs return false.
	/// </summary>
	public bool IsEquipable(int itemid)
	{
		var mysavedata = CGNGame.s_Singleton.m_Value.m_SaveData;
		CGNShopItem item = CGNShopItemManager.s_Singleton.m_Value.GetShopItem(itemid);
		if (item == null)
			return false;
		if (!item.IsSexEquipable(mysavedata.m_Sex))
			return false;
		if (!item.IsEquipable(mysavedata.m_Level, mysavedata.m_PowerLevel, mysavedata.m_AgilityLevel))
			return false;
		return true;
	}

	/// <summary>
	/// Hides all shop lists, shows Revert instead of the buy guide, and lets PartChanged show the
	/// current part's owned list.
	/// </summary>
	private void ShowMyItemsList()
	{
		m_ItemsViewPanel.SetActive(true);
		m_ItemListMasterObject.SetActive(true);
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			m_aShopItemListUIs[i].SetActive(false);
		}
		m_BuyGuideLabel.m_GameObject.SetActive(false);
		m_RevertButton.m_GameObject.SetActive(true);
		PartChanged();
	}

	private void ShowShopItemsList()
	{
		m_ItemsViewPanel.SetActive(true);
		m_ItemListMasterObject.SetActive(true);
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			m_aMyItemListUIs[i].SetActive(false);
		}
		m_BuyGuideLabel.m_GameObject.SetActive(true);
		m_RevertButton.m_GameObject.SetActive(false);
		PartChanged();
	}

	/// <summary>
	/// Copies the row's texts into the popup and records the item in m_CurrentBuyingItem.
	/// </summary>
	private void ShowBuyOptionDLG(CGNCharUI.CItemListUIBase.CItemOneUI itemui)
	{
		HideUIsForPopup();
		m_BuyItemOptionPanel.SetActive(true);
		m_BuyItemNameLabel.m_Component.text = itemui.m_NameLabel.m_Component.text;
		m_BuyItemSpecLabel.m_Component.text = itemui.m_SpecLabel.m_Component.text;
		m_BuyItemDetailLabel.m_Component.text = itemui.m_DetailLabel.m_Component.text;
		// A positive first gold price means gold pricing for all three buttons; otherwise emblem
		// prices are shown. Price indices 0, 1 and 4 feed the 7-day, 30-day and unlimited buttons.
		if (itemui.m_Item.m_aGolds[0] > 0)
		{
			m_7DGoldIcon.m_Component.spriteName = "icon_money";
			m_30DGoldIcon.m_Component.spriteName = "icon_money";
			m_InfGoldIcon.m_Component.spriteName = "icon_money";
			m_7DValueLabel.m_Component.text = itemui.m_Item.m_aGolds[0].ToString();
			m_30DValueLabel.m_Component.text = itemui.m_Item.m_aGolds[1].ToString();
			m_InfValueLabel.m_Component.text = itemui.m_Item.m_aGolds[4].ToString();
		}
		else
		{
			m_7DGoldIcon.m_Component.spriteName = "emblem";
			m_30DGoldIcon.m_Component.spriteName = "emblem";
			m_InfGoldIcon.m_Component.spriteName = "emblem";
			m_7DValueLabel.m_Component.text = itemui.m_Item.m_aEmblems[0].ToString();
			m_30DValueLabel.m_Component.text = itemui.m_Item.m_aEmblems[1].ToString();
			m_InfValueLabel.m_Component.text = itemui.m_Item.m_aEmblems[4].ToString();
		}
		m_CurrentBuyingItem = itemui.m_Item;
	}

	/// <summary>
	/// Applies m_CurrentSaveData to the team, then rebuilds the character.
	/// </summary>
	public void EquipCurrentParts()
	{
		m_MyTeam.SetupWithSaveData(m_CurrentSaveData);
		InitCharacter();
	}

	/// <summary>
	/// Does nothing while a popup is shown. Otherwise only the current part's list in the active
	/// window is left visible, recolored and scrolled back.
	/// </summary>
	public void PartChanged()
	{
		if (IsPopupShown())
			return;
		if (m_WindowType == EWindowType.WINDOW_EQUIP)
		{
			for (int i = 0; i < CGNShopItem.c_NumParts; i++)
			{
				m_aMyItemListUIs[i].SetActive(false);
			}
			m_aMyItemListUIs[(int)m_PartType - 1].SetActive(true);
			m_aMyItemListUIs[(int)m_PartType - 1].UpdateAllUIColors();
			m_aMyItemListUIs[(int)m_PartType - 1].InitScrollValue();
		}
		else if (m_WindowType == EWindowType.WINDOW_STORE)
		{
			for (int i = 0; i < CGNShopItem.c_NumParts; i++)
			{
				m_aShopItemListUIs[i].SetActive(false);
			}
			m_aShopItemListUIs[(int)m_PartType - 1].SetActive(true);
			m_aShopItemListUIs[(int)m_PartType - 1].UpdateAllUIColors();
			m_aShopItemListUIs[(int)m_PartType - 1].InitScrollValue();
		}
		CheckLeftRightButton();
	}

	/// <summary>
	/// Revert is enabled only while m_CurrentSaveData differs from the game's save data.
	/// </summary>
	public void UpdateItemListUI()
	{
		if (m_CurrentSaveData.IsSame(CGNGame.s_Singleton.m_Value.m_SaveData))
		{
			m_RevertButton.m_Component.isEnabled = false;
		}
		else
		{
			m_RevertButton.m_Component.isEnabled = true;
		}
	}
    #endregion Private Functions
}
