using System;
using System.Collections.Generic;
using UnityEngine;
using TALDELOR;

/// <summary>
/// What the shop sells: the common part of the items and the services (string-table keys of the
/// title, icon and detail, the prices and the sale flag).
/// </summary>
public class CGNShopBuyable
{
	/// <summary>
	/// Price slots of a buyable. The store list shows and sells slot DUR_INFINITE (4), so the
	/// price arrays hold five slots; slot 0 is also the single price of potions and services.
	/// </summary>
	public enum EDuration
	{
		DUR_7DAYS = 0,
		DUR_1MONTH = 1,
		DUR_INFINITE = 4,
	}

	public const int c_NumPrices = 5;

	/// <summary>
	/// Keys of the title prefixes. An item's m_Prefix counts from 1 (0 means none).
	/// </summary>
	public static string[] s_aPrefixs = { "prefix_fine", "prefix_rare", "prefix_legend" };

	public string m_Title = string.Empty;
	public string m_IconSpriteName = string.Empty;
	public string m_Detail = string.Empty;
	public int[] m_aGolds = new int[c_NumPrices];
	public int[] m_aEmblems = new int[c_NumPrices];
	public bool m_IsEvent = false;

	/// <summary>
	/// Days kept with an owned item (CGNSaveData.EncodeMyItem). -1 means it never expires.
	/// </summary>
	public static short GetDurationDays(EDuration duration)
	{
		switch (duration)
		{
			case EDuration.DUR_7DAYS:
				return 7;
			case EDuration.DUR_1MONTH:
				return 30;
		}
		return -1;
	}
}

public class CGNShopItem : CGNShopBuyable
{
	/// <summary>
	/// Part slots count from 1: slot = part - 1 in CGNSaveData.m_aPartItemIndices (body, head,
	/// hair, gloves, shoes as CGNCharacter.SetupPartTextures reads them). PART_NONE marks an item
	/// for all parts (the default item 1 and the all-in-one costumes).
	/// </summary>
	public enum EPart
	{
		PART_NONE = 0,
		PART_BODY,
		PART_HEAD,
		PART_HAIR,
		PART_GLOVES,
		PART_SHOES,
	}

	/// <summary>
	/// The four one-time items 30000 to 30003, in the order of CGNSaveData.m_aOneTimeItems.
	/// </summary>
	public enum EOneTime
	{
		ONETIME_KICKBOOSTER = 0,
		ONETIME_KICKACCURACY,
		ONETIME_CATCHBOOSTER,
		ONETIME_CATCHBIGHAND,
	}

	public enum EOption
	{
		OPTION_NONE = 0,
		OPTION_POWER,
		OPTION_AGILITY,
		OPTION_KICKSPEED,
		OPTION_KICKACCURACY,
		OPTION_KEEPERSCALE,
		OPTION_KEEPERSPEED,
	}

	/// <summary>
	/// Attribute bits. Bit 1u marks a payment-bonus item, which the store lists leave out.
	/// </summary>
	public enum EAttr : uint
	{
		ATTR_ADMIN = 2u,
	}

	public class CAttr
	{
		public uint m_Bits = 0;

		public bool IsAttrSet(uint attr)
		{
			return (m_Bits & attr) != 0;
		}

		public bool IsAttrSet(EAttr attr)
		{
			return IsAttrSet((uint)attr);
		}
	}

	public struct StrOption
	{
		public EOption m_Type;
		public int m_Value;
	}

	public const int c_NumParts = 5;
	public const int c_NumOptions = 2;
	public const int c_OneTimeItemBase = 30000;
	public const int c_NumOneTimeItems = 4;

	public ushort m_ID;
	public EPart m_Part = EPart.PART_NONE;
	public int m_Tier = 0;
	public int m_MinLevel = 1;
	public int m_MinPower = 1;
	public int m_MinAgility = 1;
	/// <summary>
	/// SEX_NONE: both sexes may wear it.
	/// </summary>
	public CGNSaveData.ESex m_Sex = CGNSaveData.ESex.SEX_NONE;
	public int m_Prefix = 0;
	public CAttr m_Attr = new CAttr();
	public string m_IconAtlasName = string.Empty;
	public UIAtlas m_UIAtlas = null;
	public bool m_Owned = false;
	public StrOption[] m_aOptions = new StrOption[c_NumOptions];
	/// <summary>
	/// Template of each part slot the item dresses (null or empty: the item leaves that slot).
	/// </summary>
	public string[] m_aPartTemplateNames = new string[c_NumParts];
	/// <summary>
	/// Texture files a player can switch between on each part slot (null: none).
	/// </summary>
	public List<string>[] m_aaPartTextureVariations = new List<string>[c_NumParts];

	public bool IsEquipable(int level, int power, int agility)
	{
		return level >= m_MinLevel && power >= m_MinPower && agility >= m_MinAgility;
	}

	public bool IsSexEquipable(CGNSaveData.ESex sex)
	{
		return m_Sex == CGNSaveData.ESex.SEX_NONE || m_Sex == sex;
	}

	/// <summary>
	/// One int per worn part: the item ID in the low 16 bits, the texture variation above.
	/// </summary>
	public static int EncodePartEquip(short itemid, short variation)
	{
		return (ushort)itemid + (variation << 16);
	}

	public static void DecodePartEquip(out short itemid, out short variation, int code)
	{
		itemid = (short)(code & 0xffff);
		variation = (short)(code >> 16);
	}

	public static void DecodePartEquip(out int itemid, out int variation, int code)
	{
		short id;
		short var;
		DecodePartEquip(out id, out var, code);
		itemid = id;
		variation = var;
	}

	/// <summary>
	/// One-time item 30000 + k starts buff k + 1; any other item starts none.
	/// </summary>
	public static CGNBuffBase.EType GetOneTimeItemBuffType(short itemid)
	{
		if (itemid < c_OneTimeItemBase || itemid >= c_OneTimeItemBase + c_NumOneTimeItems)
		{
			return CGNBuffBase.EType.NONE;
		}
		return (CGNBuffBase.EType)(itemid - c_OneTimeItemBase + 1);
	}
}

public class CGNShopService : CGNShopBuyable
{
	/// <summary>
	/// The value is also the service's index in CGNShopItemManager.GetShopService.
	/// </summary>
	public enum EService
	{
		SERVICE_EXPBOOSTER = 0,
		SERVICE_RANKBOOSTER,
		SERVICE_HOT7,
		SERVICE_CHANGEBACKNUMBER,
	}

	public EService m_ServiceType;
}

/// <summary>
/// A booster bought in steps: each step multiplies by m_Data for m_NumStackPerBuy games.
/// </summary>
public class CGNShopCountableService : CGNShopService
{
	public class COneData
	{
		public float m_Data;
		public int m_Emblem;
		public bool m_IsEvent;
		public int m_NumStackPerBuy;
	}

	public COneData[] m_aDatas = new COneData[(int)CGNShopSpData.EFixed.FIXED_NUM];

	/// <summary>
	/// A booster can be bought once a day, and the EXP booster not at the top level.
	/// </summary>
	public bool IsBuyable(CGNSaveData savedata)
	{
		DateTime buytime;
		switch (m_ServiceType)
		{
			case EService.SERVICE_EXPBOOSTER:
				if ((int)savedata.m_Level >= CGNSaveData.c_MaxLevel)
				{
					return false;
				}
				buytime = savedata.m_EXPBoostBuyTime;
				break;
			case EService.SERVICE_RANKBOOSTER:
				buytime = savedata.m_RankBoostBuyTime;
				break;
			default:
				return false;
		}
		return !CLHSUtilFuncs.IsSameDay(buytime, CLHSTime.GetCurrentDateTime());
	}
}

public class CGNShopSpData
{
	/// <summary>
	/// Steps of a countable (special) service.
	/// </summary>
	public enum EFixed
	{
		FIXED_NUM = 3,
	}
}

public class CGNEmoticon
{
	public int m_Code;
	public string m_SoundName = string.Empty;
}

/// <summary>
/// The shop catalogue (Resources/DATA/ShopItems.txt). One entry a line: a kind (item, service,
/// countable, emoticon), then key=value words; lists are comma-separated. '#' starts a comment.
/// </summary>
public class CGNShopItemManager
{
	public static CLHSSingleton<CGNShopItemManager> s_Singleton = new CLHSSingleton<CGNShopItemManager>();

	public const string c_CatalogueName = "DATA/ShopItems";

	/// <summary>
	/// Part items by ID: index = m_ID, IDs with no item hold null.
	/// </summary>
	public List<CGNShopItem> m_ShopItems = new List<CGNShopItem>();
	private CGNShopItem[] m_aOneTimeItems = new CGNShopItem[CGNShopItem.c_NumOneTimeItems];
	private List<CGNShopService> m_ShopServices = new List<CGNShopService>();
	private List<CGNEmoticon> m_Emoticons = new List<CGNEmoticon>();

	/// <summary>
	/// Reads the catalogue and makes it the singleton. Null when it is missing, empty (no part
	/// item) or has a line it cannot read.
	/// </summary>
	public static CGNShopItemManager Load()
	{
		TextAsset asset = CLHSUtilFuncs.LoadResource<TextAsset>(c_CatalogueName);
		if (asset == null)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Shop catalogue {0} not found.", c_CatalogueName);
			return null;
		}

		CGNShopItemManager manager = new CGNShopItemManager();
		try
		{
			string[] lines = asset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < lines.Length; i++)
			{
				manager.AddEntry(lines[i]);
			}
		}
		catch (Exception e)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Shop catalogue {0}: {1}", c_CatalogueName, e.Message);
			return null;
		}

		if (manager.m_ShopItems.Count == 0)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Shop catalogue {0} is empty.", c_CatalogueName);
			return null;
		}

		s_Singleton.Set(manager);
		return manager;
	}

	private void AddEntry(string line)
	{
		int comment = line.IndexOf('#');
		if (comment >= 0) { line = line.Substring(0, comment); }
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) { return; }

		Dictionary<string, string> values = new Dictionary<string, string>();
		for (int i = 1; i < words.Length; i++)
		{
			int eq = words[i].IndexOf('=');
			if (eq <= 0) { throw new FormatException("no key=value: " + words[i]); }
			values[words[i].Substring(0, eq)] = words[i].Substring(eq + 1);
		}

		switch (words[0])
		{
			case "item":
				AddItem(values);
				break;
			case "service":
				AddService(new CGNShopService(), values);
				break;
			case "countable":
				AddCountableService(values);
				break;
			case "emoticon":
				CGNEmoticon emoticon = new CGNEmoticon();
				emoticon.m_Code = int.Parse(values["code"]);
				emoticon.m_SoundName = values["sound"];
				m_Emoticons.Add(emoticon);
				break;
			default:
				throw new FormatException("unknown entry " + words[0]);
		}
	}

	private static void ReadBuyable(CGNShopBuyable buyable, Dictionary<string, string> values)
	{
		buyable.m_Title = values["title"];
		buyable.m_IconSpriteName = GetValue(values, "icon", string.Empty);
		buyable.m_Detail = GetValue(values, "detail", string.Empty);
		ReadInts(buyable.m_aGolds, GetValue(values, "gold", null));
		ReadInts(buyable.m_aEmblems, GetValue(values, "emblem", null));
	}

	private void AddItem(Dictionary<string, string> values)
	{
		CGNShopItem item = new CGNShopItem();
		item.m_ID = ushort.Parse(values["id"]);
		ReadBuyable(item, values);
		item.m_Part = (CGNShopItem.EPart)Enum.Parse(typeof(CGNShopItem.EPart), GetValue(values, "part", "PART_NONE"));
		item.m_Tier = int.Parse(GetValue(values, "tier", "0"));
		item.m_MinLevel = int.Parse(GetValue(values, "level", "1"));
		item.m_MinPower = int.Parse(GetValue(values, "power", "1"));
		item.m_MinAgility = int.Parse(GetValue(values, "agility", "1"));
		item.m_Sex = (CGNSaveData.ESex)Enum.Parse(typeof(CGNSaveData.ESex), GetValue(values, "sex", "SEX_NONE"));
		item.m_Prefix = int.Parse(GetValue(values, "prefix", "0"));
		item.m_Attr.m_Bits = uint.Parse(GetValue(values, "attr", "0"));
		item.m_IconAtlasName = GetValue(values, "atlas", string.Empty);

		// opt=OPTION_POWER:2,OPTION_AGILITY:2
		string options = GetValue(values, "opt", null);
		if (options != null)
		{
			string[] aoptions = options.Split(',');
			for (int i = 0; i < aoptions.Length && i < item.m_aOptions.Length; i++)
			{
				string[] typeandvalue = aoptions[i].Split(':');
				item.m_aOptions[i].m_Type = (CGNShopItem.EOption)Enum.Parse(typeof(CGNShopItem.EOption), typeandvalue[0]);
				item.m_aOptions[i].m_Value = int.Parse(typeandvalue[1]);
			}
		}

		// tpl1..tpl5 and tex1..tex5 for the part slots 0..4
		for (int i = 0; i < CGNShopItem.c_NumParts; i++)
		{
			item.m_aPartTemplateNames[i] = GetValue(values, "tpl" + (i + 1), null);
			string textures = GetValue(values, "tex" + (i + 1), null);
			if (textures != null)
			{
				item.m_aaPartTextureVariations[i] = new List<string>(textures.Split(','));
			}
		}

		if (item.m_ID >= CGNShopItem.c_OneTimeItemBase)
		{
			m_aOneTimeItems[item.m_ID - CGNShopItem.c_OneTimeItemBase] = item;
			return;
		}
		while (m_ShopItems.Count <= item.m_ID)
		{
			m_ShopItems.Add(null);
		}
		m_ShopItems[item.m_ID] = item;
	}

	private void AddService(CGNShopService service, Dictionary<string, string> values)
	{
		ReadBuyable(service, values);
		service.m_ServiceType = (CGNShopService.EService)Enum.Parse(typeof(CGNShopService.EService), values["type"]);
		while (m_ShopServices.Count <= (int)service.m_ServiceType)
		{
			m_ShopServices.Add(null);
		}
		m_ShopServices[(int)service.m_ServiceType] = service;
	}

	private void AddCountableService(Dictionary<string, string> values)
	{
		CGNShopCountableService service = new CGNShopCountableService();
		// data=2,3,5 stepemblem=10,20,30 stack=10,10,10: one value per step
		string[] datas = values["data"].Split(',');
		int[] emblems = new int[service.m_aDatas.Length];
		int[] stacks = new int[service.m_aDatas.Length];
		ReadInts(emblems, GetValue(values, "stepemblem", null));
		ReadInts(stacks, GetValue(values, "stack", null));
		for (int i = 0; i < service.m_aDatas.Length; i++)
		{
			service.m_aDatas[i] = new CGNShopCountableService.COneData();
			service.m_aDatas[i].m_Data = float.Parse(datas[i], System.Globalization.CultureInfo.InvariantCulture);
			service.m_aDatas[i].m_Emblem = emblems[i];
			service.m_aDatas[i].m_NumStackPerBuy = stacks[i];
		}
		AddService(service, values);
	}

	private static string GetValue(Dictionary<string, string> values, string key, string defaultvalue)
	{
		string value;
		return values.TryGetValue(key, out value) ? value : defaultvalue;
	}

	private static void ReadInts(int[] target, string list)
	{
		if (list == null) { return; }
		string[] alist = list.Split(',');
		for (int i = 0; i < alist.Length && i < target.Length; i++)
		{
			target[i] = int.Parse(alist[i]);
		}
	}

	/// <summary>
	/// Part items by ID, one-time items from 30000. Null for an ID with no item.
	/// </summary>
	public CGNShopItem GetShopItem(int itemid)
	{
		if (itemid >= CGNShopItem.c_OneTimeItemBase)
		{
			int index = itemid - CGNShopItem.c_OneTimeItemBase;
			return index < m_aOneTimeItems.Length ? m_aOneTimeItems[index] : null;
		}
		if (itemid < 0 || itemid >= m_ShopItems.Count)
		{
			return null;
		}
		return m_ShopItems[itemid];
	}

	/// <summary>
	/// Highest part item ID (inclusive).
	/// </summary>
	public int GetMaxIndex()
	{
		return m_ShopItems.Count - 1;
	}

	public CGNShopService GetShopService(int index)
	{
		if (index < 0 || index >= m_ShopServices.Count)
		{
			return null;
		}
		return m_ShopServices[index];
	}

	public CGNEmoticon GetEmoticon(int code)
	{
		for (int i = 0; i < m_Emoticons.Count; i++)
		{
			if (m_Emoticons[i].m_Code == code)
			{
				return m_Emoticons[i];
			}
		}
		return null;
	}
}
