// Stand-in for the game server's APIs of the cross-cutting jobs: anti-cheat seed and cookie, deck and skill units, the
// watch list, chip issuance (special scout) and the debug log; answered from the request's values and the player state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The hours the stand-in waits after a special scout before the next one.</summary>
		const int SPECIAL_ISSUANCE_HOURS = 24;

		/// <summary>Player -> the anti-cheat seed last issued to it.</summary>
		readonly Dictionary<Player, string> _xcSeeds = new Dictionary<Player, string>();
		/// <summary>Player -> its last issuance record (GetIssuance answers with it).</summary>
		readonly Dictionary<Player, JsonObject> _issuances = new Dictionary<Player, JsonObject>();

		/// <summary>Seed: a new seed for the anti-cheat engine of the session's player.</summary>
		JsonNode Seed(Dictionary<string, string> form)
		{
			Player p = Session(form);
			string seed = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
			_xcSeeds[p] = seed;
			return new JsonObject { ["seed"] = seed };
		}

		/// <summary>
		/// CheckXigncode: the engine's cookie "seed:status" must carry the seed last issued to the player and status 0
		/// (nothing found); else 330000.
		/// </summary>
		JsonNode CheckXigncode(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			string seed;
			string[] cookie = (Get(form, "cookie") ?? "").Split(':');
			if (!_xcSeeds.TryGetValue(p, out seed) || cookie.Length != 2 || cookie[0] != seed || cookie[1] != "0") return Fail(res, "xigncode_refused", 330000);
			return new JsonObject();
		}

		/// <summary>
		/// SetDeckData: deck_id (from 1, up to the decks the player has) gets the panels of panel_list
		/// ("type-inventoryId-socketDir-socketNo" joined by "*", "null" for an empty place); each chip must be owned (181002).
		/// </summary>
		JsonNode SetDeckData(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonArray decks = p.Data["GetDeckList"]["dataList"].AsArray();
			int deckId;
			if (!int.TryParse(Get(form, "deck_id"), out deckId) || deckId < 1 || deckId > decks.Count) return Fail(res, "invalid_deck", 181001);
			var panels = new JsonArray();
			string list = Get(form, "panel_list");
			foreach (string panel in string.IsNullOrEmpty(list) ? new string[0] : list.Split('*'))
			{
				if (panel == "null") { panels.Add(null); continue; }
				string[] v = panel.Split('-');
				JsonNode owned = null;
				if (v.Length == 4)
				{
					foreach (JsonNode item in p.Data["GetInventoryList"]["dataList"].AsArray())
					{
						if (Int(item["userInventoryId"]).ToString() == v[1]) owned = item;
					}
				}
				if (owned == null) return Fail(res, "invalid_panel", 181002);
				panels.Add(new JsonObject
				{
					["type"] = v[0], ["socketDir"] = int.Parse(v[2]), ["socketNo"] = int.Parse(v[3]),
					["inventoryId"] = int.Parse(v[1]), ["level"] = Int(owned["level"]),
				});
			}
			decks[deckId - 1]["panelList"] = panels;
			return new JsonObject();
		}

		/// <summary>SetMainDeck: deck_id (one the player has) becomes the main deck (GetUserData.mainDeckId); else 120001.</summary>
		JsonNode SetMainDeck(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			int deckId;
			if (!int.TryParse(Get(form, "deck_id"), out deckId) || deckId < 1 || deckId > p.Data["GetDeckList"]["dataList"].AsArray().Count) return Fail(res, "invalid_deck", 120001);
			p.Data["GetUserData"]["mainDeckId"] = deckId;
			return new JsonObject();
		}

		/// <summary>
		/// LevelupSkillUnit: the owned unit inventory_id goes one level up, paying the cost of MstSkillUnitLevel's row of its
		/// level for its rarity (tcR&lt;rare&gt;) from the player's money; no row for the next level: 250000, too little money: 250001.
		/// </summary>
		JsonNode LevelupSkillUnit(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonNode item = null;
			foreach (JsonNode i in p.Data["GetInventoryList"]["dataList"].AsArray())
			{
				if (Int(i["userInventoryId"]).ToString() == Get(form, "inventory_id")) item = i;
			}
			if (item == null) return Fail(res, "not_found", 250003);
			int rare = 1;
			foreach (JsonNode unit in Master("SkillUnit"))
			{
				if ((string)unit["index"] == (string)item["mstId"]) rare = Int(unit["rare"]);
			}
			int level = Int(item["level"]);
			JsonNode now = null, next = null;
			foreach (JsonNode row in Master("SkillUnitLevel"))
			{
				if (Int(row["level"]) == level) now = row;
				if (Int(row["level"]) == level + 1) next = row;
			}
			if (now == null || next == null) return Fail(res, "level_max", 250000);
			JsonObject user = p.Data["GetUserData"].AsObject();
			int cost = Int(now["tcR" + rare]);
			if (Int(user["money"]) < cost) return Fail(res, "money_shortage", 250001);
			user["money"] = Int(user["money"]) - cost;
			item["level"] = level + 1;
			item["exp"] = 0;
			return new JsonObject
			{
				["dataList"] = new JsonObject
				{
					["masterId"] = (string)item["mstId"], ["skillUnitLevel"] = level + 1, ["skillUnitExp"] = Int(next["expR" + rare]),
					["nextTc"] = Int(next["tcR" + rare]), ["userExp"] = Int(user["exp"]), ["userLevel"] = Int(user["level"]), ["userNextExp"] = Int(user["nextExp"]),
				},
			};
		}

		/// <summary>
		/// GetWatchList: the players the session's player watches (GetRankingList.watch) as the other players' data shows them;
		/// relation 1 when the other player watches back, watchedCount the players watching this one.
		/// </summary>
		JsonNode GetWatchList(Dictionary<string, string> form)
		{
			Player p = Session(form);
			var list = new JsonArray();
			int both = 0, watched = 0;
			foreach (JsonNode id in p.Data["GetRankingList"]["watch"].AsArray())
			{
				foreach (JsonNode o in Rows(ref _others, "others"))
				{
					if ((string)o["gameuserId"] != (string)id) continue;
					bool mutual = o["watch"] is JsonArray w && w.ToJsonString().Contains("\"" + p.Id + "\"");
					if (mutual) both++;
					list.Add(new JsonObject
					{
						["gameuserId"] = (string)o["gameuserId"], ["nickname"] = (string)o["nickname"], ["stage"] = Int(o["stage"]),
						["btooomPoint"] = Int(o["btooomPoint"]), ["relation"] = mutual ? 1 : 0,
					});
				}
			}
			foreach (Player q in _players.Values)
			{
				if (q != p && q.Data["GetRankingList"]["watch"].ToJsonString().Contains("\"" + p.Id + "\"")) watched++;
			}
			return new JsonObject { ["watchList"] = list, ["watchedCount"] = watched, ["bothNum"] = both };
		}

		/// <summary>SetWatch: watch_id (another player of the others' data, not yet watched) joins the watch list; else 200020.</summary>
		JsonNode SetWatch(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			string id = Get(form, "watch_id");
			JsonArray watch = p.Data["GetRankingList"]["watch"].AsArray();
			bool known = false;
			foreach (JsonNode o in Rows(ref _others, "others")) known |= (string)o["gameuserId"] == id;
			if (!known || watch.ToJsonString().Contains("\"" + id + "\"")) return Fail(res, "invalid_watch_id", 200020);
			watch.Add(id);
			return new JsonObject { ["dataList"] = true };
		}

		/// <summary>ReleaseWatch: the ids of watch_ids ("*"-joined) leave the watch list; one not on it: 200021.</summary>
		JsonNode ReleaseWatch(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonArray watch = p.Data["GetRankingList"]["watch"].AsArray();
			var keep = new List<string>();
			foreach (JsonNode w in watch) keep.Add((string)w);
			foreach (string id in (Get(form, "watch_ids") ?? "").Split('*'))
			{
				if (!keep.Remove(id)) return Fail(res, "already_released", 200021);
			}
			watch.Clear();
			foreach (string id in keep) watch.Add(id);
			return new JsonObject { ["dataList"] = true };
		}

		/// <summary>
		/// GetSpecialIssuance: once GetUserData.getEnableTime has passed, the player gets a skill unit (MstSkillUnit's rows in
		/// turn) into the inventory and the next special scout waits SPECIAL_ISSUANCE_HOURS; before that, 210004.
		/// </summary>
		JsonNode GetSpecialIssuance(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonObject user = p.Data["GetUserData"].AsObject();
			DateTime enable = DateTime.Parse((string)user["getEnableTime"]["date"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
			if (DateTime.UtcNow < enable) return Fail(res, "not_yet", 210004);
			JsonArray units = Master("SkillUnit");
			JsonArray inventory = p.Data["GetInventoryList"]["dataList"].AsArray();
			int row = inventory.Count % units.Count;
			int newId = 1;
			foreach (JsonNode i in inventory) newId = Math.Max(newId, Int(i["userInventoryId"]) + 1);
			inventory.Add(new JsonObject { ["userInventoryId"] = newId, ["mstId"] = (string)units[row]["index"], ["level"] = 1, ["exp"] = 0 });
			p.Data["GetInventoryList"]["dataNum"] = inventory.Count;
			user["getEnableTime"] = Date(DateTime.UtcNow.AddHours(SPECIAL_ISSUANCE_HOURS));
			var record = new JsonObject
			{
				["error"] = "", ["masterId"] = row + 1, ["type"] = 1, ["status"] = 2, ["stage"] = Int(user["stage"]),
				["getGem"] = Int(user["unpaidPoint"]), ["units"] = new JsonArray(new JsonObject { ["userInventoryId"] = newId, ["mstId"] = (string)units[row]["index"] }),
				["getMoney"] = Int(user["money"]), ["route"] = 0, ["presentGem"] = 0, ["presentMoney"] = 0,
			};
			_issuances[p] = record;
			return new JsonObject { ["dataList"] = record.DeepClone() };
		}

		/// <summary>GetIssuance: the player's last issuance record; none yet: 210008.</summary>
		JsonNode GetIssuance(Dictionary<string, string> form, JsonObject res)
		{
			JsonObject record;
			if (!_issuances.TryGetValue(Session(form), out record)) return Fail(res, "not_found", 210008);
			return new JsonObject { ["dataList"] = record.DeepClone() };
		}

		/// <summary>LogOutPut: the client's log_type is written to the server's log.</summary>
		JsonNode LogOutPut(Dictionary<string, string> form)
		{
			Player p = Session(form);
			Console.WriteLine("LogOutPut {0} {1}", p.Id, Get(form, "log_type"));
			return new JsonObject();
		}
	}
}
