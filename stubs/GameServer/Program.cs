// Stand-in for the game's web API and download server: answers POST /?api=<Name> on 127.0.0.1 from its data files and a small in-memory player state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		/// <summary>
		/// GameServer [--port N] [--data DIR]: serves until killed; prints its address once it listens.
		/// GameServer --pack DIR FILE: writes the pack of DIR's files to FILE (a built-in pack) and ends.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length == 3 && args[0] == "--pack")
			{
				Server.WritePack(args[1], args[2]);
				return 0;
			}
			int port = 8765;
			string data = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[++i]);
				else if (args[i] == "--data") data = args[++i];
			}
			Server server = Server.Start(port, data);
			Console.WriteLine("GameServer listening on " + server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}

	/// <summary>One player: the account the server issued and the user data seeded from data/player.json.</summary>
	class Player
	{
		public string Id, Password, SessionId, SessionId2, SessionKey;
		public JsonObject Data;
	}

	/// <summary>Thrown by an API to answer with that result_info.</summary>
	class ApiError : Exception
	{
		public ApiError(string info) : base(info) { }
	}

	/// <summary>The server; a test may also run it inside its own process with Start and Stop.</summary>
	public partial class Server
	{
		public readonly string BaseUrl;
		HttpListener _listener;
		readonly string _dataDir;
		readonly JsonObject _settings, _seed;
		readonly Dictionary<string, string> _master = new Dictionary<string, string>();	// table name -> decoded JSON
		readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
		readonly Dictionary<string, Player> _sessions = new Dictionary<string, Player>();
		static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// <summary>Listens on 127.0.0.1:port (0: a free port) and answers on a thread of its own; dataDir defaults to data/ beside the program.</summary>
		public static Server Start(int port, string dataDir = null)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			var server = new Server("http://127.0.0.1:" + port, dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
			server._listener = new HttpListener();
			server._listener.Prefixes.Add(server.BaseUrl + "/");
			server._listener.Start();
			new Thread(server.Serve) { IsBackground = true, Name = "GameServer" }.Start();
			return server;
		}

		public void Stop()
		{
			_listener.Close();
		}

		void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = _listener.GetContext(); }
				catch (Exception) { return; }
				try { Handle(ctx); }
				catch (Exception e)
				{
					Console.WriteLine(e);
					try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
				}
			}
		}

		Server(string baseUrl, string dataDir)
		{
			BaseUrl = baseUrl;
			_dataDir = dataDir;
			_settings = ReadJson(Path.Combine(dataDir, "server.json")).AsObject();
			_seed = ReadJson(Path.Combine(dataDir, "player.json")).AsObject();
			foreach (string file in Directory.GetFiles(Path.Combine(dataDir, "master"), "*.json"))
			{
				JsonObject table = ReadJson(file).AsObject();
				if (table["dataList"] is JsonArray list) table["dataNum"] = list.Count;
				_master[TableName(Path.GetFileNameWithoutExtension(file))] = table.ToJsonString(Plain);
			}
			BuildPacks();
		}

		static JsonNode ReadJson(string path)
		{
			// Data files start with a comment line saying what they stand in for.
			return JsonNode.Parse(File.ReadAllText(path), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
		}

		/// <summary>"GetMstMainMenu", "MstMainMenu", "GetMainMenu" and "MainMenu" all name the table in MstMainMenu.json.</summary>
		static string TableName(string name)
		{
			if (name.StartsWith("Get")) name = name.Substring(3);
			if (name.StartsWith("Mst")) name = name.Substring(3);
			return name;
		}

		void Handle(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			string api = req.QueryString["api"];
			byte[] body;
			if (req.HttpMethod == "POST" && api != null)
			{
				var form = new Dictionary<string, string>();
				string text = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
				foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
					form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
				JsonObject res = Answer(api, form);
				Console.WriteLine("{0} -> \"{1}\"", api, res["result_info"]);
				body = Encoding.UTF8.GetBytes(res.ToJsonString(Plain));
				ctx.Response.ContentType = "application/json; charset=utf-8";
			}
			else
			{
				// Download server: the packs, else files under data/files, by URL path (/download/..., /version/..., /material/...).
				if (!_downloads.TryGetValue(req.Url.AbsolutePath.Trim('/'), out body))
				{
					string path = Path.GetFullPath(Path.Combine(_dataDir, "files", req.Url.AbsolutePath.TrimStart('/')));
					if (!path.StartsWith(Path.GetFullPath(Path.Combine(_dataDir, "files"))) || !File.Exists(path))
					{
						ctx.Response.StatusCode = 404;
						ctx.Response.Close();
						Console.WriteLine("GET {0} -> 404", req.Url.AbsolutePath);
						return;
					}
					body = File.ReadAllBytes(path);
				}
				Console.WriteLine("GET {0} -> {1} bytes", req.Url.AbsolutePath, body.Length);
			}
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}

		/// <summary>The response in the shape APIResponse reads; the body starts with {"result.</summary>
		JsonObject Answer(string api, Dictionary<string, string> form)
		{
			var res = new JsonObject { ["result_info"] = "", ["result"] = "1", ["result_code"] = 0 };
			try
			{
				JsonNode data = Call(api, form, res);
				res["result_data"] = data == null ? "" : data.ToJsonString(Plain);
			}
			catch (ApiError e)
			{
				res["result_info"] = e.Message;
				res["result"] = "0";
				res["result_code"] = 1;
				res["error_text"] = api + ": " + e.Message;
			}
			res["version_info"] = _settings["version_info"].DeepClone();
			return res;
		}

		static string Get(Dictionary<string, string> form, string key)
		{
			string v;
			return form.TryGetValue(key, out v) ? v : null;
		}

		JsonNode Call(string api, Dictionary<string, string> form, JsonObject res)
		{
			switch (api)
			{
			case "GetApiEndpoint":
				return new JsonObject
				{
					["api_endpoint"] = BaseUrl, ["api_endpoint2"] = BaseUrl, ["photon_endpoint"] = "",
					["resource_path"] = BaseUrl + "/download", ["resource_version_path"] = BaseUrl + "/version",
					["material_path"] = BaseUrl + "/material", ["is_review"] = false, ["match_version"] = _settings["match_version"].DeepClone(),
				};
			case "GetPolicyInfo":
				return new JsonObject { ["dataList"] = _settings["policy"].DeepClone() };
			case "Login":
				return Login(form, res);
			case "Relogin":
				foreach (Player p in _players.Values)
				{
					if (p.SessionId2 != null && p.SessionId2 == Get(form, "session_id2")) { StartSession(p, res); return null; }
				}
				throw new ApiError("invalid_session");
			case "InitGame":
				return InitGame(form, res);
			case "GetUserData":
			{
				Player p = Session(form);
				JsonNode user = p.Data[api].DeepClone();
				user["gameuserId"] = p.Id;
				user["nowDate"] = Date(DateTime.UtcNow);
				return user;
			}
			case "GetAppearanceData":
				return new JsonObject { ["dataList"] = Owner(Session(form), api, form).DeepClone() };
			case "TutorialUnitClear":
			{
				// The cleared tutorial leaves the player's unachieved list; no reward is given here.
				JsonArray unachieved = Session(form).Data["GetUnachievedTutorial"]["dataList"].AsArray();
				foreach (JsonNode t in unachieved)
				{
					if ((int)t == int.Parse(Get(form, "tutorial_id"))) { unachieved.Remove(t); break; }
				}
				return new JsonObject { ["dataList"] = new JsonArray() };
			}
			case "StartTakeover":
				return StartTakeover(form);
			case "EndTakeover":
				return EndTakeover(form);
			case "GetCostumeList":
				return GetCostumeList(form);
			case "ExchangeCostume":
				return ExchangeCostume(form, res);
			case "PresentCostume":
				return PresentCostume(form, res);
			case "ResearchSponsor":
				return ResearchSponsor(form, res);
			case "ContactSponsor":
				return ContactSponsor(form, res);
			case "ContractSponsor":
				return ContractSponsor(form, res);
			case "GetSponsorData":
				return GetSponsorData(form);
			case "GetPresentList":
				return GetPresentList(form);
			case "GetPresent":
				return GetPresent(form, res);
			case "GetAchievementList":
				return GetAchievementList(form);
			case "GetMissionList":
				return GetMissionList(form);
			case "GetRankingList":
				return GetRankingList(form, res);
			case "GetRankingEventList":
				return GetRankingEventList(form);
			case "GetUserDataDetail":
				return GetUserDataDetail(form, res);
			case "GetBetaPointFromGarnorexId":
				return GetBetaPointFromGarnorexId(form, res);
			case "GetBetaPointFromTakeoverCode":
				return GetBetaPointFromTakeoverCode(form, res);
			case "Seed":
				return Seed(form);
			case "CheckXigncode":
				return CheckXigncode(form, res);
			case "SetDeckData":
				return SetDeckData(form, res);
			case "SetMainDeck":
				return SetMainDeck(form, res);
			case "LevelupSkillUnit":
				return LevelupSkillUnit(form, res);
			case "GetWatchList":
				return GetWatchList(form);
			case "SetWatch":
				return SetWatch(form, res);
			case "ReleaseWatch":
				return ReleaseWatch(form, res);
			case "GetSpecialIssuance":
				return GetSpecialIssuance(form, res);
			case "GetIssuance":
				return GetIssuance(form, res);
			case "LogOutPut":
				return LogOutPut(form);
			case "GetShopList":
				return GetShopList(form);
			case "ProductBuy":
				return ProductBuy(form, res);
			case "Gacha":
				return Gacha(form, res);
			case "SetAdultStatus":
				return SetAdultStatus(form, res);
			case "GetNoticeList":
				return GetNoticeList(form);
			case "NotDisplayNotice":
				return NotDisplayNotice(form);
			case "OpenCase":
				return OpenCase(form, res);
			case "ReleaseCase":
				return ReleaseCase(form, res);
			case "SetCostume":
				return SetCostume(form, res);
			case "LockCostume":
				return LockCostume(form, res);
			case "CombineCostume":
				return CombineCostume(form, res);
			case "SetAppearanceData":
				return SetAppearanceData(form, res);
			case "CreateBattleRoom":
				return CreateBattleRoom(form);
			case "StartBattle":
				return StartBattle(form);
			case "CheckBattleStatus":
				return CheckBattleStatus(form);
			case "AssuranceBattle":
				return AssuranceBattle(form);
			case "EndBattle":
				return EndBattle(form);
			case "GetCostumeData":
			{
				Player p = Session(form);
				JsonObject all = Owner(p, api, form).AsObject();
				var list = new JsonArray();
				foreach (JsonNode c in all["dataList"].AsArray())
				{
					// equip 2: only what is worn; otherwise every costume the owner has.
					if (Get(form, "equip") != "2" || (int)c["equip"] != 0) list.Add(c.DeepClone());
				}
				JsonObject result = all.DeepClone().AsObject();
				result["dataList"] = list;
				result["dataNum"] = list.Count;
				return result;
			}
			}
			string table;
			if (_master.TryGetValue(TableName(api), out table)) return MasterData(table, form, res);
			// Other user data: as data/player.json holds it under the API's name.
			if (_seed.ContainsKey(api)) return Session(form).Data[api].DeepClone();
			throw new ApiError("unknown");
		}

		/// <summary>Login: gameuser_id/password as this server issued them; no gameuser_id makes a new account (sent back in app_id/gameuser_id/password).</summary>
		JsonNode Login(Dictionary<string, string> form, JsonObject res)
		{
			string id = Get(form, "gameuser_id");
			Player p = string.IsNullOrEmpty(id) ? NewPlayer(form, res) : FindPlayer(id, Get(form, "password"));
			if (p == null) throw new ApiError("invalid_account");
			StartSession(p, res);
			res["login_date"] = Date(DateTime.UtcNow);
			return new JsonObject { ["gameuser_id"] = p.Id };
		}

		/// <summary>InitGame: sets the logged-in player's avatar from the av_* fields; without a session it first makes the account (as Login does) and logs it in.</summary>
		JsonNode InitGame(Dictionary<string, string> form, JsonObject res)
		{
			Player p;
			if (!_sessions.TryGetValue(Get(form, "session_id") ?? "", out p))
			{
				p = NewPlayer(form, res);
				StartSession(p, res);
			}
			JsonObject avatar = p.Data["GetAppearanceData"]["1"].AsObject();
			string[] names = { "gender", "nickname", "hair_part", "face_part", "hair_color", "skin_color", "eye_color", "voice",
				"body_scale", "head_scale", "breast_scale", "spine_scale", "hip_scale", "arms_scale", "legs_scale" };
			foreach (string name in names)
			{
				string v = Get(form, "av_" + name);
				if (v == null) continue;
				// av_hair_color -> hairColor; the scales are numbers.
				string field = name.Contains('_') ? name.Substring(0, name.IndexOf('_')) + char.ToUpper(name[name.IndexOf('_') + 1]) + name.Substring(name.IndexOf('_') + 2) : name;
				avatar[field] = name.EndsWith("_scale") ? JsonValue.Create(double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)) : JsonValue.Create(v);
			}
			if (Get(form, "av_nickname") != null) p.Data["GetUserData"]["nickname"] = Get(form, "av_nickname");
			if (Get(form, "op_voice") != null) p.Data["GetAppearanceData"]["2"]["voice"] = Get(form, "op_voice");
			return new JsonObject();
		}

		Player NewPlayer(Dictionary<string, string> form, JsonObject res)
		{
			string id = RandomNumberGenerator.GetInt32(100000000, 1000000000).ToString();
			Player p = FindPlayer(id, PasswordOf(id));
			res["app_id"] = string.IsNullOrEmpty(Get(form, "app_id")) ? (string)_settings["app_id"] : Get(form, "app_id");
			res["gameuser_id"] = p.Id;
			res["password"] = p.Password;
			return p;
		}

		/// <summary>
		/// The password of an account is a keyed hash of its id, so an account this server issued is still
		/// accepted after a restart; its state is then seeded again.
		/// </summary>
		string PasswordOf(string id)
		{
			using (var h = new HMACSHA256(Encoding.UTF8.GetBytes((string)_settings["account_secret"])))
				return Convert.ToHexString(h.ComputeHash(Encoding.UTF8.GetBytes(id))).Substring(0, 16).ToLowerInvariant();
		}

		/// <summary>A known player answers to its Password, which EndTakeover may have changed; a new one is seeded with its own userUid.</summary>
		Player FindPlayer(string id, string password)
		{
			Player p;
			if (!_players.TryGetValue(id, out p))
			{
				if (password != PasswordOf(id)) return null;
				p = new Player { Id = id, Password = password, Data = _seed.DeepClone().AsObject() };
				p.Data["GetUserData"]["userUid"] = UidOf(id);
				_players[id] = p;
			}
			return password == p.Password ? p : null;
		}

		void StartSession(Player p, JsonObject res)
		{
			if (p.SessionId != null) _sessions.Remove(p.SessionId);
			p.SessionId = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			p.SessionId2 = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			p.SessionKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
			_sessions[p.SessionId] = p;
			res["session_id"] = p.SessionId;
			res["session_id2"] = p.SessionId2;
			res["session_key"] = p.SessionKey;
		}

		/// <summary>The player of the request's session_id, checked against its session_key.</summary>
		Player Session(Dictionary<string, string> form)
		{
			Player p;
			if (!_sessions.TryGetValue(Get(form, "session_id") ?? "", out p)) throw new ApiError("invalid_session");
			if (Get(form, "session_key") != p.SessionKey) throw new ApiError("invalid_session_key");
			return p;
		}

		static JsonNode Owner(Player p, string api, Dictionary<string, string> form)
		{
			JsonNode data = p.Data[api][Get(form, "owner_id") ?? "1"];
			if (data == null) throw new ApiError("not_found");
			return data;
		}

		static JsonObject Date(DateTime utc)
		{
			return new JsonObject { ["date"] = utc.ToString("yyyy-MM-dd HH:mm:ss.000000"), ["timezone_type"] = 3, ["timezone"] = "UTC" };
		}

		/// <summary>
		/// A master table as MasterDataBase reads it: version, dataSize and dataStream, the table's JSON encoded with
		/// the key "version dataSize"; "same_version" when the client already has this version.
		/// </summary>
		static JsonNode MasterData(string json, Dictionary<string, string> form, JsonObject res)
		{
			string version = Crypt.Md5(Encoding.UTF8.GetBytes(json)).Substring(0, 8);
			if (Get(form, "version") == version)
			{
				res["result_info"] = "same_version";
				return null;
			}
			int size;
			string stream = Crypt.Encode(json, n => version + " " + n, out size);
			return new JsonObject { ["version"] = version, ["dataSize"] = size, ["dataStream"] = stream };
		}
	}
}
