// Stand-in for the game server's menu APIs: takeover, costume exchange and gifts, camp sponsors, present box, achievements, ranking, profiles, beta points.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>The menu APIs. What they change is kept in Player.Data under the name of the API that reads it back.</summary>
	partial class Server
	{
		const int Selling = 1, Contracted = 2;	// GetSponsorData status (eSalesStatus); 0 is none
		JsonObject _terms;
		JsonArray _others, _beta, _events;

		//---------------------------------------------------------------------------------------------
		// Data and value helpers

		/// <summary>The dataList of a data file beside player.json, read once.</summary>
		JsonArray Rows(ref JsonArray cache, string name)
		{
			if (cache == null) cache = ReadJson(Path.Combine(_dataDir, name + ".json"))["dataList"].AsArray();
			return cache;
		}

		/// <summary>data/terms.json: takeoverHours, contractSeconds.</summary>
		int Term(string name)
		{
			if (_terms == null) _terms = ReadJson(Path.Combine(_dataDir, "terms.json")).AsObject();
			return Int(_terms[name]);
		}

		/// <summary>The rows of a master table (data/master), as the client gets them from Get&lt;table&gt;.</summary>
		JsonArray Master(string table)
		{
			return JsonNode.Parse(_master[table])["dataList"].AsArray();
		}

		/// <summary>A number node, or a number in a string; 0 when missing.</summary>
		static int Int(JsonNode n)
		{
			if (n == null) return 0;
			string s = n.GetValueKind() == JsonValueKind.String ? (string)n : n.ToJsonString();
			double d;
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
		}

		static void Add(JsonObject obj, string field, int n)
		{
			obj[field] = Int(obj[field]) + n;
		}

		/// <summary>The UTC time of a date in the DateTimePHP shape.</summary>
		static DateTime ParseDate(JsonNode d)
		{
			return DateTime.Parse((string)d["date"], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		/// <summary>A seeded "limitDays" becomes the date field, that many days from now (the first time the row is served).</summary>
		static void Limit(JsonObject row, string field)
		{
			if (!row.ContainsKey("limitDays")) return;
			row[field] = Date(DateTime.UtcNow.AddDays(Int(row["limitDays"])));
			row.Remove("limitDays");
		}

		/// <summary>"3*7*12" (or one id, or comma separated) as a list of ids.</summary>
		static List<string> Ids(string text)
		{
			var ids = new List<string>();
			foreach (string id in (text ?? "").Split(new[] { '*', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) ids.Add(id);
			return ids;
		}

		/// <summary>An error the client tells apart by result_code; the caller has changed nothing yet.</summary>
		static JsonNode Fail(JsonObject res, string info, int code)
		{
			res["result_info"] = info;
			res["result"] = "0";
			res["result_code"] = code;
			return null;
		}

		static JsonObject User(Player p)
		{
			return p.Data["GetUserData"].AsObject();
		}

		/// <summary>GetCostumeData of an owner: "1" the player, "2" the navigator.</summary>
		static JsonObject Costumes(Player p, string owner)
		{
			return p.Data["GetCostumeData"][owner].AsObject();
		}

		/// <summary>totalShowyPoint is the sum of the owner's showyPoint.</summary>
		static void CountShowy(JsonObject costumes)
		{
			int sum = 0;
			foreach (JsonNode c in costumes["dataList"].AsArray()) sum += Int(c["showyPoint"]);
			costumes["totalShowyPoint"] = sum;
		}

		/// <summary>A costume of that MstAvatar row joins the player's own costumes (owner 1), not worn.</summary>
		static void AddCostume(Player p, JsonNode avatar)
		{
			int id = 0;
			foreach (KeyValuePair<string, JsonNode> owner in p.Data["GetCostumeData"].AsObject())
			{
				foreach (JsonNode c in owner.Value["dataList"].AsArray()) id = Math.Max(id, Int(c["costumeId"]));
			}
			JsonObject mine = Costumes(p, "1");
			mine["dataList"].AsArray().Add(new JsonObject
			{
				["costumeId"] = id + 1, ["masterId"] = (string)avatar["index"], ["part"] = (string)avatar["part"], ["type"] = Int(avatar["type"]),
				["rariry"] = Int(avatar["rarity"]), ["gender"] = (string)avatar["gender"], ["exp"] = 0, ["level"] = 1, ["cp"] = Int(avatar["cpDefault"]),
				["status"] = 0, ["equip"] = 0, ["priority"] = Int(avatar["priority"]), ["showyPoint"] = 0, ["recycleTicket"] = 0, ["moveFlag"] = Int(avatar["moveFlag"]),
			});
			CountShowy(mine);
		}

		//---------------------------------------------------------------------------------------------
		// Takeover

		/// <summary>The player's scrambled id (GetUserData.userUid): a keyed hash of the account id, 9 digits.</summary>
		ulong UidOf(string id)
		{
			using (var h = new HMACSHA256(Encoding.UTF8.GetBytes((string)_settings["account_secret"])))
				return 100000000 + BitConverter.ToUInt64(h.ComputeHash(Encoding.UTF8.GetBytes("uid " + id)), 0) % 900000000;
		}

		static ulong Uid(Player p)
		{
			return ulong.Parse(User(p)["userUid"].ToJsonString(), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// StartTakeover: the player's takeover code (uid, code, expiration), kept under "StartTakeover" until it is used.
		/// old_code still valid: that code again; no old_code, or auto_update with one no longer valid: a new code replaces it.
		/// </summary>
		JsonNode StartTakeover(Dictionary<string, string> form)
		{
			Player p = Session(form);
			JsonObject t = p.Data["StartTakeover"] as JsonObject;
			string old = Get(form, "old_code");
			bool valid = t != null && (string)t["code"] == old && ParseDate(t["expiration"]) > DateTime.UtcNow;
			if (!string.IsNullOrEmpty(old) && !valid && Get(form, "auto_update") != "true") throw new ApiError("invalid_old_code");
			if (!valid)
			{
				const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
				var code = new StringBuilder();
				for (int i = 0; i < 8; i++) code.Append(letters[RandomNumberGenerator.GetInt32(letters.Length)]);
				t = new JsonObject { ["uid"] = Uid(p), ["code"] = code.ToString(), ["expiration"] = Date(DateTime.UtcNow.AddHours(Term("takeoverHours"))) };
				p.Data["StartTakeover"] = t;
			}
			return t.DeepClone();
		}

		/// <summary>
		/// EndTakeover: the account of uid + code moves to the session's device. The code is used up, the account now accepts
		/// that device's password (the client keeps its own password and only swaps gameuser_id) and its old sessions end.
		/// </summary>
		JsonNode EndTakeover(Dictionary<string, string> form)
		{
			Player me = Session(form);
			string code = (Get(form, "code") ?? "").Trim();
			ulong uid;
			if (code.Length == 0 || !ulong.TryParse((Get(form, "uid") ?? "").Trim(), out uid)) throw new ApiError("invalid_param");
			Player from = null;
			foreach (Player q in _players.Values)
			{
				if (Uid(q) == uid) from = q;
			}
			if (from == me) throw new ApiError("same_user");
			JsonObject t = null == from ? null : from.Data["StartTakeover"] as JsonObject;
			if (t == null || !string.Equals((string)t["code"], code, StringComparison.OrdinalIgnoreCase)) throw new ApiError("not_found");
			if (ParseDate(t["expiration"]) <= DateTime.UtcNow) throw new ApiError("expiration");
			from.Data.Remove("StartTakeover");
			from.Password = me.Password;
			if (from.SessionId != null) _sessions.Remove(from.SessionId);
			from.SessionId = from.SessionId2 = from.SessionKey = null;
			return new JsonObject { ["gameuserId"] = from.Id };
		}

		//---------------------------------------------------------------------------------------------
		// Costume exchange and gifts

		/// <summary>GetCostumeList: the MstAvatar rows that recycle tickets buy (exchangeRt above 0).</summary>
		JsonNode GetCostumeList(Dictionary<string, string> form)
		{
			Session(form);
			var list = new JsonArray();
			foreach (JsonNode a in Master("Avatar"))
			{
				if (Int(a["exchangeRt"]) > 0) list.Add(a.DeepClone());
			}
			return new JsonObject { ["dataList"] = list };
		}

		/// <summary>ExchangeCostume: costume_ids is one MstAvatar index; its exchangeRt tickets are spent and the costume joins owner 1.</summary>
		JsonNode ExchangeCostume(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonNode avatar = null;
			foreach (JsonNode a in Master("Avatar"))
			{
				if ((string)a["index"] == Get(form, "costume_ids") && Int(a["exchangeRt"]) > 0) avatar = a;
			}
			if (avatar == null) return Fail(res, "not_found", 200003);
			JsonObject user = User(p);
			int tickets = Int(user["recycleTicket"]) - Int(avatar["exchangeRt"]);
			if (tickets < 0) return Fail(res, "not_enough_ticket", 200015);
			user["recycleTicket"] = tickets;
			AddCostume(p, avatar);
			return new JsonObject { ["dataList"] = new JsonObject { ["result"] = "TRUE", ["recycleTicket"] = tickets } };
		}

		/// <summary>
		/// PresentCostume: the player's costumes (owner 1, not worn, moveFlag 1) go to the navigator and are used up; each raises
		/// the hustle (GetCostumeData owner 1) by its showyPoint up to the sponsor maximum and pays back its recycleTicket.
		/// The answer holds the new hustle and ticket totals, which the client compares with what it had.
		/// </summary>
		JsonNode PresentCostume(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonObject mine = Costumes(p, "1");
			JsonArray list = mine["dataList"].AsArray();
			var gifts = new List<JsonNode>();
			foreach (string id in Ids(Get(form, "costume_ids")))
			{
				JsonNode c = null;
				foreach (JsonNode x in list)
				{
					if (Int(x["costumeId"]).ToString() == id) c = x;
				}
				if (c == null) return Fail(res, "not_found", 200043);
				if (Int(c["equip"]) != 0 || Int(c["moveFlag"]) != 1) return Fail(res, "not_presentable", 200044);
				if (!gifts.Contains(c)) gifts.Add(c);
			}
			if (gifts.Count == 0) return Fail(res, "not_found", 200043);
			JsonObject user = User(p);
			int max = Int(Sponsor(p)["hustle"]);
			foreach (JsonNode c in gifts)
			{
				list.Remove(c);
				mine["hustle"] = Math.Min(max, Int(mine["hustle"]) + Int(c["showyPoint"]));
				Add(user, "recycleTicket", Int(c["recycleTicket"]));
			}
			CountShowy(mine);
			return new JsonObject { ["dataList"] = new JsonObject { ["error"] = null, ["hustle"] = Int(mine["hustle"]), ["recycleTicket"] = Int(user["recycleTicket"]) } };
		}

		//---------------------------------------------------------------------------------------------
		// Camp sponsors

		static JsonObject Sponsor(Player p)
		{
			return p.Data["GetSponsorData"]["dataList"].AsObject();
		}

		/// <summary>The sponsor state: a contract past its endTime is over (status 0); nowHstle is the hustle of GetCostumeData owner 1.</summary>
		static JsonObject SponsorState(Player p)
		{
			JsonObject s = Sponsor(p);
			if (Int(s["status"]) == Contracted && ParseDate(s["endTime"]) <= DateTime.UtcNow)
			{
				s["status"] = 0;
				s["result"] = 0;
			}
			s["nowHstle"] = Int(Costumes(p, "1")["hustle"]);
			return s;
		}

		/// <summary>The MstHustleSuccess row of the player's stage (the highest needStage not above it).</summary>
		JsonNode HustleRow(Player p)
		{
			int stage = Int(User(p)["stage"]);
			JsonNode row = null;
			foreach (JsonNode r in Master("HustleSuccess"))
			{
				if (Int(r["needStage"]) <= stage && (row == null || Int(r["needStage"]) > Int(row["needStage"]))) row = r;
			}
			return row;
		}

		/// <summary>GetSponsorData: the player's sponsor state (one record under dataList).</summary>
		JsonNode GetSponsorData(Dictionary<string, string> form)
		{
			return new JsonObject { ["dataList"] = SponsorState(Session(form)).DeepClone() };
		}

		/// <summary>ResearchSponsor: with no sales running and the hustle the stage needs, the contact's cost (money) and time.</summary>
		JsonNode ResearchSponsor(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonObject s = SponsorState(p);
			JsonNode row = HustleRow(p);
			if (Int(s["status"]) == Selling || Int(s["status"]) == Contracted) return Fail(res, "invalid_state", 210001);
			if (row == null || Int(s["nowHstle"]) < Int(row["hustle"])) return Fail(res, "not_enough_hustle", 210000);
			s["contactTime"] = Int(row["needTime"]);
			s["cost"] = Int(row["cost"]);
			return new JsonObject { ["dataList"] = new JsonObject { ["contactTime"] = Int(row["needTime"]), ["cost"] = Int(row["cost"]), ["hustle"] = Int(s["nowHstle"]) } };
		}

		/// <summary>ContactSponsor: as ResearchSponsor, then the cost is paid from money and sales run (status 1) until now + contactTime.</summary>
		JsonNode ContactSponsor(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonObject s = SponsorState(p);
			JsonNode row = HustleRow(p);
			if (Int(s["status"]) == Selling || Int(s["status"]) == Contracted) return Fail(res, "invalid_state", 210001);
			if (row == null || Int(s["nowHstle"]) < Int(row["hustle"])) return Fail(res, "not_enough_hustle", 210000);
			JsonObject user = User(p);
			if (Int(user["money"]) < Int(row["cost"])) return Fail(res, "not_enough_money", 210002);
			Add(user, "money", -Int(row["cost"]));
			s["status"] = Selling;
			s["result"] = 0;
			s["contactTime"] = Int(row["needTime"]);
			s["cost"] = Int(row["cost"]);
			s["endTime"] = Date(DateTime.UtcNow.AddSeconds(Int(row["needTime"])));
			return new JsonObject();
		}

		/// <summary>
		/// ContractSponsor: once the sales time is over, one of the player's sponsors (sponsorIds, MstSponsor stage not above the
		/// player's) is drawn by its ratio and contracted (status 2, result 1) for data/terms.json contractSeconds.
		/// </summary>
		JsonNode ContractSponsor(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonObject s = SponsorState(p);
			if (Int(s["status"]) != Selling || ParseDate(s["endTime"]) > DateTime.UtcNow) return Fail(res, "invalid_state", 210001);
			int stage = Int(User(p)["stage"]), total = 0;
			var rows = new List<JsonNode>();
			foreach (JsonNode r in Master("Sponsor"))
			{
				bool listed = false;
				foreach (JsonNode id in s["sponsorIds"].AsArray())
				{
					if (Int(id) == Int(r["sponsorId"])) listed = true;
				}
				if (!listed || Int(r["stage"]) > stage || Int(r["ratio"]) <= 0) continue;
				rows.Add(r);
				total += Int(r["ratio"]);
			}
			if (rows.Count == 0) return Fail(res, "not_found", 210000);
			int pick = RandomNumberGenerator.GetInt32(total);
			JsonNode sponsor = rows[0];
			foreach (JsonNode r in rows)
			{
				pick -= Int(r["ratio"]);
				if (pick < 0) { sponsor = r; break; }
			}
			s["status"] = Contracted;
			s["result"] = 1;
			s["sponsorId"] = Int(sponsor["sponsorId"]);
			s["caseId"] = Int(sponsor["caseId"]);
			s["endTime"] = Date(DateTime.UtcNow.AddSeconds(Term("contractSeconds")));
			return new JsonObject { ["dataList"] = new JsonObject { ["result"] = 1, ["sponsorId"] = Int(sponsor["sponsorId"]), ["endTime"] = s["endTime"].DeepClone() } };
		}

		//---------------------------------------------------------------------------------------------
		// Present box

		/// <summary>The presents still in the box (seeded dates filled in, expired ones left out); GetUserData.newPresentNum follows it.</summary>
		static List<JsonObject> Box(Player p)
		{
			var box = new List<JsonObject>();
			foreach (JsonNode n in p.Data["GetPresentList"]["dataList"].AsArray())
			{
				JsonObject row = n.AsObject();
				if (row["receiveDate"] == null) row["receiveDate"] = Date(DateTime.UtcNow);
				if (row["viewDate"] == null) row["viewDate"] = ParseDate(row["receiveDate"]).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
				Limit(row, "receiveLimitDate");
				if (row["receiveLimitDate"] == null || ParseDate(row["receiveLimitDate"]) > DateTime.UtcNow) box.Add(row);
			}
			User(p)["newPresentNum"] = box.Count;
			return box;
		}

		/// <summary>GetPresentList: the presents in the box.</summary>
		JsonNode GetPresentList(Dictionary<string, string> form)
		{
			var list = new JsonArray();
			foreach (JsonObject row in Box(Session(form))) list.Add(row.DeepClone());
			return new JsonObject { ["dataNum"] = list.Count, ["dataList"] = list };
		}

		/// <summary>
		/// GetPresent: present_id, or present_ids "3*7*12". The presents taken leave the box and their contents go to the player:
		/// category 1 adds count to the GetUserData field named by itemId (money, unpaidPoint, recycleTicket, ...), category 2
		/// adds count costumes of the MstAvatar index itemId.
		/// </summary>
		JsonNode GetPresent(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			List<string> ids = Ids(Get(form, "present_ids") ?? Get(form, "present_id"));
			JsonObject user = User(p);
			JsonArray avatars = Master("Avatar");
			var taken = new List<JsonObject>();
			foreach (JsonObject row in Box(p))
			{
				if (!ids.Contains(Int(row["index"]).ToString())) continue;
				foreach (JsonNode item in row["present"].AsArray())
				{
					bool known = false;
					if (Int(item["category"]) == 1) known = user[(string)item["itemId"]] is JsonValue v && v.GetValueKind() == JsonValueKind.Number;
					foreach (JsonNode a in avatars)
					{
						if (Int(item["category"]) == 2 && (string)a["index"] == (string)item["itemId"]) known = true;
					}
					if (!known) return Fail(res, "invalid_present", 141001);
				}
				taken.Add(row);
			}
			if (taken.Count == 0) return Fail(res, "not_found", 141000);
			var idList = new JsonArray();
			var types = new List<string>();
			foreach (JsonObject row in taken)
			{
				foreach (JsonNode item in row["present"].AsArray())
				{
					string type = Int(item["category"]) == 1 ? "user" : "costume";
					if (type == "user") Add(user, (string)item["itemId"], Int(item["count"]));
					foreach (JsonNode a in avatars)
					{
						if (type != "costume" || (string)a["index"] != (string)item["itemId"]) continue;
						for (int i = 0; i < Int(item["count"]); i++) AddCostume(p, a);
					}
					if (!types.Contains(type)) types.Add(type);
				}
				p.Data["GetPresentList"]["dataList"].AsArray().Remove(row);
				idList.Add(new JsonObject { ["presentId"] = Int(row["index"]) });
			}
			Box(p);
			var typeList = new JsonArray();
			foreach (string type in types) typeList.Add(type);
			return new JsonObject
			{
				["presentIds"] = idList, ["presentTypeList"] = typeList,
				["userData"] = new JsonObject { ["money"] = Int(user["money"]), ["unpaidPoint"] = Int(user["unpaidPoint"]), ["paidPoint"] = Int(user["paidPoint"]) },
			};
		}

		//---------------------------------------------------------------------------------------------
		// Achievements and missions

		/// <summary>GetAchievementList: the player's achievements with their progress (count of countTotal).</summary>
		JsonNode GetAchievementList(Dictionary<string, string> form)
		{
			JsonArray list = Session(form).Data["GetAchievementList"]["dataList"].DeepClone().AsArray();
			return new JsonObject { ["dataNum"] = list.Count, ["dataList"] = list };
		}

		/// <summary>GetMissionList: the player's missions whose limitDate (if any) has not passed.</summary>
		JsonNode GetMissionList(Dictionary<string, string> form)
		{
			var list = new JsonArray();
			foreach (JsonNode m in Session(form).Data["GetMissionList"]["missionList"].AsArray())
			{
				Limit(m.AsObject(), "limitDate");
				if (m["limitDate"] == null || ParseDate(m["limitDate"]) > DateTime.UtcNow) list.Add(m.DeepClone());
			}
			return new JsonObject { ["dataNum"] = list.Count, ["missionList"] = list };
		}

		//---------------------------------------------------------------------------------------------
		// Ranking and profiles

		/// <summary>Every player this server knows and those of data/others.json, by btooomPoint (then stage), ranked from 1.</summary>
		List<JsonObject> Ranking()
		{
			var rows = new List<JsonObject>();
			foreach (Player q in _players.Values)
			{
				JsonObject u = User(q);
				rows.Add(new JsonObject { ["gameuserId"] = q.Id, ["nickname"] = (string)u["nickname"], ["stage"] = Int(u["stage"]), ["score"] = Int(u["btooomPoint"]) });
			}
			foreach (JsonNode o in Rows(ref _others, "others"))
			{
				rows.Add(new JsonObject { ["gameuserId"] = (string)o["gameuserId"], ["nickname"] = (string)o["nickname"], ["stage"] = Int(o["stage"]), ["score"] = Int(o["btooomPoint"]) });
			}
			rows.Sort((a, b) =>
			{
				if (Int(a["score"]) != Int(b["score"])) return Int(b["score"]).CompareTo(Int(a["score"]));
				if (Int(a["stage"]) != Int(b["stage"])) return Int(b["stage"]).CompareTo(Int(a["stage"]));
				return string.CompareOrdinal((string)a["gameuserId"], (string)b["gameuserId"]);
			});
			for (int i = 0; i < rows.Count; i++) rows[i]["rank"] = i + 1;
			return rows;
		}

		/// <summary>Whether the player watches that id (GetRankingList.watch).</summary>
		static bool Watches(Player p, string id)
		{
			foreach (JsonNode w in p.Data["GetRankingList"]["watch"].AsArray())
			{
				if ((string)w == id) return true;
			}
			return false;
		}

		/// <summary>GetRankingList: mode top (the first 50), my (the player's rank ±5) or watch (the players the player watches).</summary>
		JsonNode GetRankingList(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			string mode = Get(form, "mode");
			if (mode != "top" && mode != "my" && mode != "watch") return Fail(res, "invalid_param", 260000);
			List<JsonObject> all = Ranking();
			int me = all.FindIndex(r => (string)r["gameuserId"] == p.Id);
			var list = new JsonArray();
			for (int i = 0; i < all.Count; i++)
			{
				bool shown = mode == "top" ? i < 50 : mode == "my" ? Math.Abs(i - me) <= 5 : Watches(p, (string)all[i]["gameuserId"]);
				if (shown) list.Add(all[i]);
			}
			return new JsonObject { ["dataNum"] = list.Count, ["dataList"] = list };
		}

		/// <summary>
		/// GetUserDataDetail (API_GetUserProfile): the profile of user_id, a player of this server (built from its data) or one
		/// of data/others.json; rank is the ranking place, watchNum counts the players watching, relation is the session player's
		/// watch link (0 both ways, 1 watched by them, 2 watching them).
		/// </summary>
		JsonNode GetUserDataDetail(Dictionary<string, string> form, JsonObject res)
		{
			Player viewer = Session(form);
			string id = Get(form, "user_id") ?? "";
			int rank = 0, watchers = 0;
			foreach (JsonObject r in Ranking())
			{
				if ((string)r["gameuserId"] == id) rank = Int(r["rank"]);
			}
			foreach (Player q in _players.Values)
			{
				if (Watches(q, id)) watchers++;
			}
			JsonObject profile = null;
			Player p;
			if (_players.TryGetValue(id, out p))
			{
				JsonObject u = User(p), look = p.Data["GetAppearanceData"]["1"].AsObject(), mine = Costumes(p, "1"), detail = p.Data["GetUserDataDetail"].AsObject();
				profile = new JsonObject
				{
					["gameuserId"] = p.Id, ["userUid"] = Uid(p), ["stage"] = Int(u["stage"]), ["lastLogin"] = u["lastLoginDate"]?.DeepClone(),
					["nickname"] = (string)u["nickname"], ["level"] = Int(u["level"]), ["btooomPoint"] = Int(u["btooomPoint"]),
					["watchNum"] = watchers, ["battleNum"] = Int(detail["battleNum"]), ["prevRank"] = Int(detail["prevRank"]), ["maxRank"] = Int(detail["maxRank"]),
					["sumCp"] = Int(mine["totalShowyPoint"]), ["awardList"] = detail["awardList"].DeepClone(),
				};
				string[] looks = { "gender", "hairColor", "skinColor", "eyeColor", "hairPart", "facePart", "voice",
					"bodyScale", "headScale", "breastScale", "spineScale", "hipScale", "armsScale", "legsScale" };
				foreach (string f in looks) profile[f] = look[f]?.DeepClone();
				var worn = new JsonArray();
				foreach (JsonNode c in mine["dataList"].AsArray())
				{
					if (Int(c["equip"]) != 0) worn.Add(c.DeepClone());
				}
				profile["costume"] = worn;
				// The skill units of each deck role: panel inventoryId -> inventory mstId and level.
				var units = new JsonObject();
				for (int role = 0; role < 4; role++) units["skillRole" + role] = new JsonArray();
				foreach (JsonNode deck in p.Data["GetDeckList"]["dataList"].AsArray())
				{
					JsonArray slots = units["skillRole" + Int(deck["role"])] as JsonArray;
					if (slots == null) continue;
					foreach (JsonNode panel in deck["panelList"].AsArray())
					{
						foreach (JsonNode inv in p.Data["GetInventoryList"]["dataList"].AsArray())
						{
							if (Int(inv["userInventoryId"]) == Int(panel["inventoryId"])) slots.Add(new JsonObject { ["masterId"] = (string)inv["mstId"], ["level"] = Int(inv["level"]) });
						}
					}
				}
				profile["skillUnit"] = units;
			}
			foreach (JsonNode o in Rows(ref _others, "others"))
			{
				if ((string)o["gameuserId"] != id) continue;
				profile = o.DeepClone().AsObject();
				profile["watchNum"] = Int(o["watchNum"]) + watchers;
			}
			if (profile == null) return Fail(res, "not_found", 100004);
			profile["rank"] = rank;
			bool watching = Watches(viewer, id), watched = p != null && Watches(p, viewer.Id);
			if (watching || watched) profile["relation"] = watching && watched ? 0 : watched ? 1 : 2;
			return profile;
		}

		/// <summary>GetRankingEventList: the events of data/events.json shown now (dispStartDate to dispEndDate).</summary>
		JsonNode GetRankingEventList(Dictionary<string, string> form)
		{
			Session(form);
			var list = new JsonArray();
			foreach (JsonNode e in Rows(ref _events, "events"))
			{
				if (ParseDate(e["dispStartDate"]) <= DateTime.UtcNow && DateTime.UtcNow <= ParseDate(e["dispEndDate"])) list.Add(e.DeepClone());
			}
			return new JsonObject { ["dataList"] = list, ["dataNum"] = list.Count };
		}

		//---------------------------------------------------------------------------------------------
		// Beta points

		/// <summary>The player's beta claim: the Garnorex id linked to it (none here: the sign-in SDK is not available) and whether points were received.</summary>
		static JsonObject Beta(Player p)
		{
			JsonObject b = p.Data["GetBetaPoint"] as JsonObject;
			if (b == null)
			{
				b = new JsonObject { ["garnorexId"] = "", ["received"] = false };
				p.Data["GetBetaPoint"] = b;
			}
			return b;
		}

		/// <summary>The beta account's addPoint goes to the player's unpaidPoint, once per player and once per account.</summary>
		static JsonNode ClaimBeta(Player p, JsonNode account)
		{
			Add(User(p), "unpaidPoint", Int(account["addPoint"]));
			account["usedBy"] = p.Id;
			Beta(p)["received"] = true;
			return new JsonObject { ["addPoint"] = Int(account["addPoint"]) };
		}

		/// <summary>GetBetaPointFromGarnorexId: the points of the beta account with the player's linked Garnorex id (data/beta.json).</summary>
		JsonNode GetBetaPointFromGarnorexId(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonObject b = Beta(p);
			if ((bool)b["received"]) return Fail(res, "already_received", 290004);
			string gid = (string)b["garnorexId"];
			if (string.IsNullOrEmpty(gid)) return Fail(res, "not_linked", 290002);
			foreach (JsonNode a in Rows(ref _beta, "beta"))
			{
				if ((string)a["garnorexId"] == gid && a["usedBy"] == null) return ClaimBeta(p, a);
			}
			return Fail(res, "not_linked", 290003);
		}

		/// <summary>GetBetaPointFromTakeoverCode: the points of the beta account whose takeover code this is, unless already claimed.</summary>
		JsonNode GetBetaPointFromTakeoverCode(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			string code = (Get(form, "takeover_code") ?? "").Trim();
			if (code.Length == 0) throw new ApiError("invalid_param");
			if ((bool)Beta(p)["received"]) return Fail(res, "already_received", 290004);
			foreach (JsonNode a in Rows(ref _beta, "beta"))
			{
				if (string.Equals((string)a["takeoverCode"], code, StringComparison.OrdinalIgnoreCase) && a["usedBy"] == null) return ClaimBeta(p, a);
			}
			return Fail(res, "not_found", 290005);
		}
	}
}
