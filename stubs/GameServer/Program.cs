// Stand-in for the game's HTTP servers: the store (http://store-cn.example/single/: checkuserdata.php, getmsglistonly.php, checkglobalmemo.php, confirmglobalmemo.php) and the ranking (http://ranking-cn.example/chinasingle/: setrankinfo.php, getfriendsinfo.php, getfriendspt7.php, sendmessage.php).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// A console program on 127.0.0.1 answering both servers' pages (the page's file name picks the
/// answer). What the clients send is kept per user in DATADIR/users/INDEX.json; notices, global
/// mails and the settings the store hands out come from serverdata.json (in DATADIR, else beside
/// the program). Usage: GameServer PORT [DATADIR].
/// </summary>
public class CGameServer
{
	public const int c_ResultOK = 0;
	/// <summary>No such global mail, or already confirmed (the client takes it as confirmed); no save to give back.</summary>
	public const int c_ResultInvalid = 1;
	/// <summary>The data sent does not match its MD5 or can't be read.</summary>
	public const int c_ResultBadData = 2;
	public const int c_ResultInvalidVersion = 22;
	public const int c_NumTopRanks = 50;
	public const int c_NumDummyRankUsers = 50;

	static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	readonly CAES m_StoreAES = new CAES("AES256_KEY_PLACEHOLDER_32BYTES__");
	readonly CAES m_RankingAES = new CAES("REPLACE_WITH_32_CHAR_AES_KEY_000");
	readonly string m_DataDir;
	readonly JsonObject m_Setting;
	readonly Dictionary<long, JsonObject> m_Users = new Dictionary<long, JsonObject>();
	readonly HttpListener m_Listener = new HttpListener();
	long m_LastMemoID;

	public static int Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.Error.WriteLine("usage: GameServer PORT [DATADIR]");
			return 1;
		}
		string datadir = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
		CGameServer server = new CGameServer(int.Parse(args[0]), datadir);
		Console.WriteLine("GameServer on http://127.0.0.1:{0}/ data {1}", args[0], Path.GetFullPath(datadir));
		server.Run();
		return 0;
	}

	public CGameServer(int port, string datadir)
	{
		m_DataDir = datadir;
		Directory.CreateDirectory(Path.Combine(m_DataDir, "users"));
		string settingfile = Path.Combine(m_DataDir, "serverdata.json");
		if (!File.Exists(settingfile))
		{
			settingfile = Path.Combine(AppContext.BaseDirectory, "serverdata.json");
		}
		m_Setting = JsonNode.Parse(File.ReadAllText(settingfile)).AsObject();
		foreach (string file in Directory.GetFiles(Path.Combine(m_DataDir, "users"), "*.json"))
		{
			m_Users[long.Parse(Path.GetFileNameWithoutExtension(file))] = JsonNode.Parse(File.ReadAllText(file)).AsObject();
		}
		m_Listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
		m_Listener.Start();
	}

	/// <summary>Answers requests, one at a time, until Stop.</summary>
	public void Run()
	{
		while (m_Listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = m_Listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			string reply;
			try
			{
				reply = Answer(Path.GetFileName(context.Request.Url.AbsolutePath), ReadForm(context.Request));
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("{0}: {1}", context.Request.Url.AbsolutePath, e);
				reply = null;
			}
			if (reply == null)
			{
				context.Response.StatusCode = 404;
				reply = string.Empty;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	/// <summary>Runs Run on a background thread (for a test in the same process).</summary>
	public void Start()
	{
		new Thread(Run) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		m_Listener.Close();
	}

	static Dictionary<string, string> ReadForm(HttpListenerRequest request)
	{
		string text = request.Url.Query.TrimStart('?');
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
		{
			text = text + "&" + reader.ReadToEnd();
		}
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return form;
	}

	string Answer(string page, Dictionary<string, string> form)
	{
		switch (page)
		{
		case "checkuserdata.php":
		case "getmsglistonly.php":
		case "checkglobalmemo.php":
		case "confirmglobalmemo.php":
			if (Int(form, "ver") < (int)m_Setting["MinVersion"])
			{
				return Reply(new JsonObject { ["result"] = c_ResultInvalidVersion });
			}
			break;
		}
		switch (page)
		{
		case "checkuserdata.php":
			return CheckUserData(form);
		case "getmsglistonly.php":
			return GetMessageList(form);
		case "checkglobalmemo.php":
		case "confirmglobalmemo.php":
			return ConfirmGlobalMemo(form, page == "confirmglobalmemo.php");
		case "setrankinfo.php":
			return SetRankInfo(form);
		case "getfriendsinfo.php":
		case "getfriendspt7.php":
			return GetFriendsInfo(form, page == "getfriendspt7.php");
		case "sendmessage.php":
			return SendMessage(form);
		}
		return null;
	}

	// ---------------------------------------------------------------- store

	/// <summary>
	/// Login: keeps the save sent (unless the one kept has a higher save counter) and gives back
	/// the kept one in the reply layout, with the settings the client takes from the server.
	/// </summary>
	string CheckUserData(Dictionary<string, string> form)
	{
		string uid = form.GetValueOrDefault("userID", string.Empty);
		long index = FindUser(uid);
		JsonObject sent = null;
		if (form.ContainsKey("encData"))
		{
			sent = Decode(m_StoreAES, form["encData"], form.GetValueOrDefault("md5"));
			if (sent == null)
			{
				return Reply(new JsonObject { ["result"] = c_ResultBadData });
			}
		}
		JsonObject user = index < 0 ? null : m_Users[index];
		JsonObject kept = user == null ? null : (JsonObject)user["save"];
		if (sent == null && kept == null)
		{
			return Reply(new JsonObject { ["result"] = c_ResultInvalid });
		}
		if (user == null)
		{
			index = m_Users.Count == 0 ? 1 : m_Users.Keys.Max() + 1;
			user = m_Users[index] = new JsonObject { ["uid"] = uid };
		}
		if (sent != null && (kept == null || (int)sent["userData"][0] >= (int)kept["userData"][0]))
		{
			user["save"] = kept = sent;
			SaveUser(index);
		}

		// The reply's userData (CGNTeamManager_ClientStore.EnterStore): [0] {value: user index}, [2] save counter,
		// [3] [sex, back number], [15] [power, agility, stat points], [23] the 5 equips, [32] custom nickname
		// (set only on the device: none here); 1, 12, 13, 29, 30 unused; the other sent values in order.
		JsonArray u = (JsonArray)kept["userData"];
		JsonArray userdata = new JsonArray
		{
			new JsonObject { ["value"] = index }, 0, Copy(u[0]), new JsonArray(Copy(u[1]), Copy(u[2])),
			Copy(u[3]), Copy(u[4]), Copy(u[5]), Copy(u[6]), Copy(u[7]), Copy(u[8]), Copy(u[9]), Copy(u[10]), 0, 0, Copy(u[11]),
			new JsonArray(Copy(u[12]), Copy(u[13]), Copy(u[14])),
		};
		for (int i = 15; i <= 21; ++i)
		{
			userdata.Add(Copy(u[i]));
		}
		userdata.Add(new JsonArray(Copy(u[22]), Copy(u[23]), Copy(u[24]), Copy(u[25]), Copy(u[26])));
		for (int i = 27; i <= 30; ++i)
		{
			userdata.Add(Copy(u[i]));
		}
		userdata.Add(Copy(u[31]));
		userdata.Add(0);
		userdata.Add(0);
		userdata.Add(Copy(u[32]));
		userdata.Add(string.Empty);
		for (int i = 33; i <= 43; ++i)
		{
			userdata.Add(Copy(u[i]));
		}
		JsonObject data = new JsonObject
		{
			["userData"] = userdata,
			// The client reads an empty list as object[], not int[]: none is sent as null.
			["Invens"] = ((JsonArray)kept["Invens"]).Count == 0 ? null : Copy(kept["Invens"]),
			["Achieve"] = Copy(kept["Achieve"]),
			["Skill"] = Copy(kept["Skill"]),
		};
		foreach (string key in new[] { "server", "ItemPrice", "GameFactors", "LotterySetting", "SerialEnterSetting" })
		{
			data[key] = Copy(m_Setting[key]);
		}
		return Encoded(m_StoreAES, data, true);
	}

	/// <summary>
	/// Notices in the language asked for, the global mails this user has not confirmed, and the
	/// messages sent to this user since the last time (given once).
	/// </summary>
	string GetMessageList(Dictionary<string, string> form)
	{
		long index = Long(form, "userID");
		JsonObject notices = (JsonObject)m_Setting["notice"];
		string lang = form.GetValueOrDefault("lang", "ENG");
		JsonArray globals = new JsonArray();
		foreach (JsonNode memo in (JsonArray)m_Setting["globalmemo"])
		{
			if (!IsConfirmed(index, (int)memo["MID"]))
			{
				JsonObject one = new JsonObject();
				foreach (string key in new[] { "MID", "CT", "TYPE", "URL1", "URL2", "EXMSG" })
				{
					if (memo[key] != null)
					{
						one[key] = Copy(memo[key]);
					}
				}
				// The client reads both image URLs of every message.
				one["URL1"] ??= string.Empty;
				one["URL2"] ??= string.Empty;
				globals.Add(one);
			}
		}
		JsonArray memos = new JsonArray();
		if (m_Users.ContainsKey(index) && m_Users[index]["memos"] != null)
		{
			memos = (JsonArray)m_Users[index]["memos"];
			m_Users[index].Remove("memos");
			SaveUser(index);
		}
		JsonObject data = new JsonObject
		{
			["notice"] = Copy(notices[lang] ?? notices["ENG"]),
			["gloablmemo"] = globals,
			["memolist"] = memos,
		};
		return Encoded(m_StoreAES, data, false);
	}

	/// <summary>
	/// Check: result 0 while the global mail exists and this user has not confirmed it, else 1.
	/// Confirm: the same, and on 0 records it and gives its reward (plus its bonus when posted).
	/// </summary>
	string ConfirmGlobalMemo(Dictionary<string, string> form, bool confirm)
	{
		long index = Long(form, "userID");
		int mid = Int(form, "memoID");
		JsonNode memo = ((JsonArray)m_Setting["globalmemo"]).FirstOrDefault(m => (int)m["MID"] == mid);
		if (memo == null || IsConfirmed(index, mid))
		{
			return Reply(new JsonObject { ["result"] = c_ResultInvalid });
		}
		if (!confirm)
		{
			return Reply(new JsonObject { ["result"] = c_ResultOK });
		}
		if (!m_Users.ContainsKey(index))
		{
			m_Users[index] = new JsonObject();
		}
		JsonObject user = m_Users[index];
		if (user["confirmed"] == null)
		{
			user["confirmed"] = new JsonArray();
		}
		((JsonArray)user["confirmed"]).Add(mid);
		SaveUser(index);

		int gold = (int)memo["gold"];
		int emblem = (int)memo["emblem"];
		if (Int(form, "postbonus") != 0 && memo["postbonus"] != null)
		{
			gold += (int)memo["postbonus"][0];
			emblem += (int)memo["postbonus"][1];
		}
		JsonArray items = (JsonArray)memo["items"];
		JsonArray oneitems = (JsonArray)memo["oneitems"];
		return Reply(new JsonObject
		{
			["result"] = c_ResultOK,
			["AGP"] = new JsonArray(gold, emblem),
			["AIT"] = items == null || items.Count == 0 ? null : Copy(items),
			["AOT"] = oneitems == null || oneitems.Count == 0 ? null : Copy(oneitems),
		});
	}

	bool IsConfirmed(long index, int mid)
	{
		return m_Users.ContainsKey(index) && m_Users[index]["confirmed"] != null
			&& ((JsonArray)m_Users[index]["confirmed"]).Any(c => (int)c == mid);
	}

	// ---------------------------------------------------------------- ranking

	/// <summary>
	/// Keeps the rank info sent and answers the top ranks of all users heard from (by points), my
	/// points and my place among them and the client's dummy rank users.
	/// </summary>
	string SetRankInfo(Dictionary<string, string> form)
	{
		string uid = form.GetValueOrDefault("uid", string.Empty);
		long index = FindUser(uid);
		JsonObject sent = null;
		if (form.ContainsKey("encData"))
		{
			sent = Decode(m_RankingAES, form["encData"], form.GetValueOrDefault("md5"));
			if (sent == null)
			{
				return Reply(new JsonObject { ["result"] = c_ResultBadData });
			}
			if (index < 0)
			{
				index = (long)sent["ix"];
				if (m_Users.ContainsKey(index) && m_Users[index]["uid"] != null)
				{
					return Reply(new JsonObject { ["result"] = c_ResultBadData });
				}
				if (!m_Users.ContainsKey(index))
				{
					m_Users[index] = new JsonObject();
				}
				m_Users[index]["uid"] = uid;
			}
			m_Users[index]["rank"] = sent;
			SaveUser(index);
		}
		List<JsonObject> ranked = RankedUsers();
		JsonObject mine = index < 0 ? null : (JsonObject)m_Users[index]["rank"];
		int mypt = mine == null ? 0 : (int)mine["pt7"];
		int myrank = -1;
		if (mine != null)
		{
			myrank = 1 + ranked.Count(r => (int)r["rank"]["pt7"] > mypt);
			for (int i = 0; i < c_NumDummyRankUsers; ++i)
			{
				// CGNRankingManager adds these dummy users (CGNStageServerCommon.s_DummyRankUsers) to the top ranks itself.
				if (((i % 19) + 1) * (int)Math.Pow(10, i / 19) * c_NumTopRanks > mypt)
				{
					myrank++;
				}
			}
		}
		JsonObject data = new JsonObject { ["PT7"] = mypt, ["total"] = myrank };
		if (sent == null || (int)sent["noranking"] == 0)
		{
			JsonArray toprank = new JsonArray();
			foreach (JsonObject user in ranked.Take(c_NumTopRanks))
			{
				JsonNode r = user["rank"];
				toprank.Add(new JsonArray(Copy(r["ix"]), Copy(r["nn"]), Copy(r["nnfont"]), Copy(r["prurl"]), Copy(r["lv"]), Copy(r["pt7"])));
			}
			data["toprank"] = toprank;
		}
		return Encoded(m_RankingAES, data, true);
	}

	List<JsonObject> RankedUsers()
	{
		return m_Users.Values.Where(u => u["rank"] != null)
			.OrderByDescending(u => (int)u["rank"]["pt7"]).ThenBy(u => (long)u["rank"]["ix"]).ToList();
	}

	/// <summary>The kept rank info (or only the points) of the users in list (user ids), all values as strings.</summary>
	string GetFriendsInfo(Dictionary<string, string> form, bool pointsonly)
	{
		JsonArray info = new JsonArray();
		foreach (string uid in form.GetValueOrDefault("list", string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			long index = FindUser(uid);
			JsonNode r = index < 0 ? null : m_Users[index]["rank"];
			if (r == null)
			{
				continue;
			}
			JsonObject one = new JsonObject { ["IX"] = r["ix"].ToString(), ["PT7"] = r["pt7"].ToString() };
			if (!pointsonly)
			{
				string[,] names = { { "UID", null }, { "LV", "lv" }, { "NN", "nn" }, { "NNFont", "nnfont" }, { "PR", "pr" }, { "PRURL", "prurl" },
					{ "Win", "win" }, { "Lose", "lose" }, { "Draw", "draw" }, { "Abd", "abd" }, { "STR", "str" }, { "AGL", "agl" } };
				for (int i = 0; i < names.GetLength(0); ++i)
				{
					one[names[i, 0]] = names[i, 1] == null ? uid : r[names[i, 1]]?.ToString() ?? string.Empty;
				}
			}
			info.Add(one);
		}
		return Reply(new JsonObject { ["result"] = c_ResultOK, ["info"] = info });
	}

	/// <summary>Keeps a message for each user in flist (user ids), given with the store's mail list.</summary>
	string SendMessage(Dictionary<string, string> form)
	{
		string nick = m_StoreAES.Encrypt(m_RankingAES.Decrypt(form.GetValueOrDefault("nn", string.Empty)));
		foreach (string uid in form.GetValueOrDefault("flist", string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			long index = FindUser(uid);
			if (index < 0)
			{
				continue;
			}
			if (m_Users[index]["memos"] == null)
			{
				m_Users[index]["memos"] = new JsonArray();
			}
			m_LastMemoID = Math.Max(m_LastMemoID + 1, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			((JsonArray)m_Users[index]["memos"]).Add(new JsonArray(m_LastMemoID, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Long(form, "userID"), nick,
				form.GetValueOrDefault("nnfont", string.Empty), form.GetValueOrDefault("msg", string.Empty),
				form.GetValueOrDefault("url1", string.Empty), form.GetValueOrDefault("url2", string.Empty)));
			SaveUser(index);
		}
		return Reply(new JsonObject { ["result"] = c_ResultOK });
	}

	// ---------------------------------------------------------------- common

	long FindUser(string uid)
	{
		foreach (KeyValuePair<long, JsonObject> user in m_Users)
		{
			if (!string.IsNullOrEmpty(uid) && (string)user.Value["uid"] == uid)
			{
				return user.Key;
			}
		}
		return -1;
	}

	void SaveUser(long index)
	{
		File.WriteAllText(Path.Combine(m_DataDir, "users", index + ".json"), m_Users[index].ToJsonString(s_JsonOptions));
	}

	/// <summary>The JSON object sent AES-encrypted, or null when it doesn't match its MD5 or can't be read.</summary>
	static JsonObject Decode(CAES aes, string encdata, string md5)
	{
		try
		{
			string json = aes.Decrypt(encdata);
			if (!string.Equals(md5, MD5String(json), StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			return JsonNode.Parse(json).AsObject();
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>{result 0, encData: AES of the JSON of data, md5: its MD5 when withmd5}.</summary>
	static string Encoded(CAES aes, JsonObject data, bool withmd5)
	{
		string json = data.ToJsonString(s_JsonOptions);
		JsonObject reply = new JsonObject { ["result"] = c_ResultOK, ["encData"] = aes.Encrypt(json) };
		if (withmd5)
		{
			reply["md5"] = MD5String(json);
		}
		return Reply(reply);
	}

	static string Reply(JsonObject reply)
	{
		return reply.ToJsonString(s_JsonOptions);
	}

	static JsonNode Copy(JsonNode node)
	{
		return node == null ? null : node.DeepClone();
	}

	static int Int(Dictionary<string, string> form, string key)
	{
		int value;
		return int.TryParse(form.GetValueOrDefault(key), out value) ? value : 0;
	}

	static long Long(Dictionary<string, string> form, string key)
	{
		long value;
		return long.TryParse(form.GetValueOrDefault(key), out value) ? value : -1;
	}

	/// <summary>32 lower-case hex digits of the MD5 of the UTF-8 text.</summary>
	static string MD5String(string text)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	/// <summary>AES-256-CBC, PKCS7, key = the 32 characters' UTF-8, IV = the key's first 16 bytes, Base64 text.</summary>
	class CAES
	{
		readonly byte[] m_Key;

		public CAES(string key)
		{
			m_Key = Encoding.UTF8.GetBytes(key);
		}

		public string Encrypt(string plain)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = m_Key;
				return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), m_Key.AsSpan(0, 16)));
			}
		}

		public string Decrypt(string encrypted)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = m_Key;
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(encrypted), m_Key.AsSpan(0, 16)));
			}
		}
	}
}
