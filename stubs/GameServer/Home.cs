// Stand-in for the game server's Home APIs: reward cases, notices, costumes (wear, lock, combine), appearance, the shop, the avatar gacha and the age flag.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The Home APIs. What they change is kept in Player.Data under the name of the API that reads it back
	/// (GetCaseData, GetCostumeData, GetAppearanceData, GetUserData, GetInventoryList); the shop's own record is
	/// kept under "GetShopList" (bought counts, the adult flag) and the notices hidden for today under "GetNoticeList".
	/// </summary>
	partial class Server
	{
		const int CaseLock = 1, CaseRelease = 2;	// GetCaseData status (CaseState); 0 is an empty slot
		const int CostumeLocked = 3;				// costume status set by LockCostume
		const int CostGem = 1, CostMoney = 2;		// shop costType
		static readonly int[] UnitPrice = { 0, 3, 3, 30, 30, 3000, 3000 };	// TC per skill unit by rarity (the client's ShopDefine.UnitPrm)
		JsonObject _shop, _notices;

		//---------------------------------------------------------------------------------------------
		// Helpers

		/// <summary>data/shop.json: the catalog, by list name of GetShopList.</summary>
		JsonObject Shop()
		{
			if (_shop == null) _shop = ReadJson(Path.Combine(_dataDir, "shop.json")).AsObject();
			return _shop;
		}

		/// <summary>The player's shop record: "bought" (shopType_shopId -> count) and "adultFlag".</summary>
		static JsonObject ShopRecord(Player p)
		{
			if (!(p.Data["GetShopList"] is JsonObject rec))
			{
				rec = new JsonObject { ["bought"] = new JsonObject(), ["adultFlag"] = 0 };
				p.Data["GetShopList"] = rec;
			}
			return rec;
		}

		/// <summary>Gems: paid ones are spent first, then the free ones; false (nothing spent) when there are too few.</summary>
		static bool PayGem(JsonObject user, int gem)
		{
			int paid = Int(user["paidPoint"]), unpaid = Int(user["unpaidPoint"]);
			if (paid + unpaid < gem) return false;
			int fromPaid = Math.Min(paid, gem);
			user["paidPoint"] = paid - fromPaid;
			user["unpaidPoint"] = unpaid - (gem - fromPaid);
			return true;
		}

		static int Gems(JsonObject user)
		{
			return Int(user["paidPoint"]) + Int(user["unpaidPoint"]);
		}

		static JsonNode Row(JsonArray rows, string field, string value)
		{
			foreach (JsonNode r in rows)
			{
				if (r[field] != null && r[field].ToJsonString().Trim('"') == value) return r;
			}
			return null;
		}

		static JsonObject CaseRow(Player p, int caseId)
		{
			foreach (JsonNode c in p.Data["GetCaseData"]["dataList"].AsArray())
			{
				if (Int(c["caseId"]) == caseId) return c.AsObject();
			}
			return null;
		}

		/// <summary>Skill units join the player's inventory; they are also the "units" of the answer.</summary>
		static JsonArray AddUnits(Player p, List<string> mstIds)
		{
			JsonObject inventory = p.Data["GetInventoryList"].AsObject();
			JsonArray list = inventory["dataList"].AsArray();
			int id = 0;
			foreach (JsonNode inv in list) id = Math.Max(id, Int(inv["userInventoryId"]));
			var units = new JsonArray();
			foreach (string mstId in mstIds)
			{
				var row = new JsonObject { ["userInventoryId"] = ++id, ["mstId"] = mstId, ["level"] = 1, ["exp"] = 0 };
				list.Add(row);
				units.Add(row.DeepClone());
			}
			inventory["dataNum"] = list.Count;
			return units;
		}

		/// <summary>
		/// A case opens: its money (the middle of the case's range) and getNum skill units (the unit master in turn)
		/// go to the player, and the case leaves its slot. The answer's present* are the totals after it.
		/// </summary>
		JsonObject OpenCaseReward(Player p, JsonNode mst, int caseId, int cost)
		{
			JsonObject user = User(p);
			int money = (Int(mst["minGetMoney"]) + Int(mst["maxGetMoney"])) / 2;
			Add(user, "money", money);
			var ids = new List<string>();
			JsonArray units = Master("SkillUnit");
			for (int i = 0; i < Int(mst["getNum"]) && units.Count > 0; i++) ids.Add((string)units[(caseId + i) % units.Count]["index"]);
			return new JsonObject
			{
				["caseId"] = caseId, ["openTerm"] = Int(mst["openTerm"]), ["openCost"] = cost, ["units"] = AddUnits(p, ids),
				["getGem"] = 0, ["getMoney"] = money, ["openTime"] = Date(DateTime.UtcNow), ["status"] = 0,
				["presentGem"] = Gems(user), ["presentMoney"] = Int(user["money"]), ["error"] = "",
			};
		}

		//---------------------------------------------------------------------------------------------
		// Reward cases

		/// <summary>ReleaseCase: a locked case starts unlocking now (one at a time).</summary>
		JsonNode ReleaseCase(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonObject row = CaseRow(p, Int(JsonValue.Create(Get(form, "case_id"))));
			if (row == null || Int(row["status"]) != CaseLock) return Fail(res, "invalid_case", 200030);
			foreach (JsonNode c in p.Data["GetCaseData"]["dataList"].AsArray())
			{
				if (Int(c["status"]) == CaseRelease) return Fail(res, "already_releasing", 200018);
			}
			row["status"] = CaseRelease;
			row["openTime"] = Date(DateTime.UtcNow);
			return new JsonObject { ["dataList"] = new JsonObject { ["error"] = "", ["status"] = CaseRelease } };
		}

		/// <summary>
		/// OpenCase: price 0 opens a case whose unlock time is over; price 1 opens a locked or unlocking case at once
		/// for gems, one per started 10 minutes left plus one (the client's HomeCaseCtrl.CalcUnlockGemNum).
		/// </summary>
		JsonNode OpenCase(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			int caseId = Int(JsonValue.Create(Get(form, "case_id")));
			JsonObject row = CaseRow(p, caseId);
			JsonNode mst = row == null ? null : Row(Master("Case"), "caseId", Int(row["masterId"]).ToString());
			if (row == null || mst == null || Int(row["status"]) < CaseLock) return Fail(res, "invalid_case", 200030);
			TimeSpan left = TimeSpan.FromSeconds(Int(mst["openTerm"]));
			if (Int(row["status"]) == CaseRelease) left = ParseDate(row["openTime"]).AddSeconds(Int(mst["openTerm"])) - DateTime.UtcNow;
			int cost = 0;
			if (Get(form, "price") == "1")
			{
				if (left > TimeSpan.Zero) cost = (int)(left.TotalMinutes / 10) + 1;
				if (!PayGem(User(p), cost)) return Fail(res, "gem_short", 200031);
			}
			else if (Int(row["status"]) != CaseRelease || left > TimeSpan.Zero)
			{
				return Fail(res, "not_released", 200032);
			}
			p.Data["GetCaseData"]["dataList"].AsArray().Remove(row);
			p.Data["GetCaseData"]["dataNum"] = p.Data["GetCaseData"]["dataList"].AsArray().Count;
			return new JsonObject { ["dataNum"] = 1, ["dataList"] = OpenCaseReward(p, mst, caseId, cost) };
		}

		//---------------------------------------------------------------------------------------------
		// Notices

		/// <summary>GetNoticeList: data/notices.json; the banner pictures not when the player hid them for today.</summary>
		JsonNode GetNoticeList(Dictionary<string, string> form)
		{
			Player p = Session(form);
			if (_notices == null) _notices = ReadJson(Path.Combine(_dataDir, "notices.json")).AsObject();
			JsonObject list = _notices.DeepClone().AsObject();
			if ((string)p.Data["GetNoticeList"]?["hiddenDay"] == DateTime.UtcNow.ToString("yyyy-MM-dd")) list["pictureList"] = new JsonArray();
			return list;
		}

		/// <summary>NotDisplayNotice: the banner pictures are not shown again today.</summary>
		JsonNode NotDisplayNotice(Dictionary<string, string> form)
		{
			Player p = Session(form);
			p.Data["GetNoticeList"] = new JsonObject { ["hiddenDay"] = DateTime.UtcNow.ToString("yyyy-MM-dd") };
			return new JsonObject { ["dataList"] = true };
		}

		//---------------------------------------------------------------------------------------------
		// Costumes and appearance

		/// <summary>SetCostume: the owner (1 the player, 2 the navigator) wears exactly the listed costumes of his own.</summary>
		JsonNode SetCostume(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			string owner = Get(form, "owner_id") ?? "1";
			if (p.Data["GetCostumeData"][owner] == null) return Fail(res, "not_found", 200003);
			List<string> ids = Ids(Get(form, "costume_ids"));
			JsonArray list = Costumes(p, owner)["dataList"].AsArray();
			foreach (string id in ids)
			{
				if (Row(list, "costumeId", id) == null) return Fail(res, "not_owned", 200003);
			}
			foreach (JsonNode c in list) c["equip"] = ids.Contains(Int(c["costumeId"]).ToString()) ? int.Parse(owner) : 0;
			return new JsonObject { ["dataList"] = new JsonArray { new JsonObject { ["result"] = "TRUE" } } };
		}

		/// <summary>LockCostume: the listed costumes are the owner's locked set (not fed to a combine); the others are unlocked.</summary>
		JsonNode LockCostume(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			string owner = Get(form, "owner_id") ?? "1";
			if (p.Data["GetCostumeData"][owner] == null) return Fail(res, "not_found", 200003);
			JsonArray list = Costumes(p, owner)["dataList"].AsArray();
			var rows = new List<JsonNode>();
			foreach (string id in Ids(Get(form, "costume_ids")))
			{
				JsonNode c = Row(list, "costumeId", id);
				if (c == null) return Fail(res, "not_owned", 200003);
				rows.Add(c);
			}
			foreach (JsonNode c in list) if (Int(c["status"]) == CostumeLocked) c["status"] = 0;
			foreach (JsonNode c in rows) c["status"] = CostumeLocked;
			return new JsonObject { ["dataList"] = new JsonArray { new JsonObject { ["result"] = "TRUE" } } };
		}

		/// <summary>
		/// CombineCostume: the feed costumes (the player's own, not worn, not locked) are used up; each gives the base its
		/// experience and costs money by its level and rarity (MstCostumeExpUp); the base's level follows MstCostumeLevelUp
		/// and its CP MstCostumePoint.
		/// </summary>
		JsonNode CombineCostume(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			JsonObject mine = Costumes(p, "1");
			JsonArray list = mine["dataList"].AsArray();
			JsonNode baseRow = Row(list, "costumeId", Get(form, "base_id") ?? "");
			if (baseRow == null) return Fail(res, "not_owned", 200005);
			var feeds = new List<JsonNode>();
			foreach (string id in Ids(Get(form, "feed_ids")))
			{
				JsonNode c = Row(list, "costumeId", id);
				if (c == null || c == baseRow || Int(c["equip"]) != 0 || Int(c["status"]) == CostumeLocked) return Fail(res, "not_owned", 200005);
				if (!feeds.Contains(c)) feeds.Add(c);
			}
			if (feeds.Count == 0) return Fail(res, "no_feed", 200041);
			int exp = 0, cost = 0;
			foreach (JsonNode c in feeds)
			{
				JsonNode up = Row(Master("CostumeExpUp"), "level", Int(c["level"]).ToString()) ?? Master("CostumeExpUp")[0];
				int rarity = Math.Clamp(Int(c["rariry"]), 1, 5);
				exp += Int(up["expRarity" + rarity]);
				cost += Int(up["costRarity" + rarity]);
			}
			JsonObject user = User(p);
			if (Int(user["money"]) < cost) return Fail(res, "money_short", 200042);
			Add(user, "money", -cost);
			foreach (JsonNode c in feeds) list.Remove(c);
			Add(baseRow.AsObject(), "exp", exp);
			int baseRarity = Math.Clamp(Int(baseRow["rariry"]), 1, 3);
			foreach (JsonNode lv in Master("CostumeLevelUp"))
			{
				if (Int(lv["exp" + baseRarity]) <= Int(baseRow["exp"]) && Int(lv["level"]) > Int(baseRow["level"])) baseRow["level"] = Int(lv["level"]);
			}
			JsonNode point = Row(Master("CostumePoint"), "rarityLevel", Int(baseRow["rariry"]) + "_" + Int(baseRow["level"]));
			if (point != null) baseRow["cp"] = Int(point["cp1"]);
			CountShowy(mine);
			return new JsonObject { ["exp"] = Int(baseRow["exp"]), ["level"] = Int(baseRow["level"]), ["cp"] = Int(baseRow["cp"]), ["cost"] = cost };
		}

		/// <summary>
		/// SetAppearanceData: the owner's appearance from the request (a nickname only when sent). Remaking the player's
		/// own avatar uses one avatar ticket.
		/// </summary>
		JsonNode SetAppearanceData(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			string owner = Get(form, "owner_id") ?? "1";
			if (!(p.Data["GetAppearanceData"][owner] is JsonObject avatar)) return Fail(res, "not_found", 200003);
			JsonObject user = User(p);
			if (owner == "1")
			{
				if (Int(user["avatarTicket"]) <= 0) return Fail(res, "no_ticket", 200015);
				Add(user, "avatarTicket", -1);
				avatar["avatarTicket"] = Int(user["avatarTicket"]);
			}
			string[] names = { "gender", "nickname", "hair_part", "face_part", "hair_color", "skin_color", "eye_color", "voice",
				"body_scale", "head_scale", "breast_scale", "spine_scale", "hip_scale", "arms_scale", "legs_scale" };
			foreach (string name in names)
			{
				string v = Get(form, name);
				if (string.IsNullOrEmpty(v)) continue;
				// hair_color -> hairColor; the scales are numbers.
				int us = name.IndexOf('_');
				string field = us < 0 ? name : name.Substring(0, us) + char.ToUpper(name[us + 1]) + name.Substring(us + 2);
				avatar[field] = name.EndsWith("_scale") ? JsonValue.Create(double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)) : JsonValue.Create(v);
			}
			if (owner == "1" && !string.IsNullOrEmpty(Get(form, "nickname"))) user["nickname"] = Get(form, "nickname");
			return new JsonObject { ["dataList"] = new JsonArray { new JsonObject { ["nickname"] = (string)avatar["nickname"] } } };
		}

		//---------------------------------------------------------------------------------------------
		// Shop

		/// <summary>GetShopList: the catalog of data/shop.json with the player's bought counts and adult flag; the places change at the next midnight (UTC).</summary>
		JsonNode GetShopList(Dictionary<string, string> form)
		{
			Player p = Session(form);
			JsonObject rec = ShopRecord(p);
			JsonObject list = Shop().DeepClone().AsObject();
			foreach (KeyValuePair<string, JsonNode> group in list)
			{
				if (!(group.Value is JsonArray rows)) continue;
				foreach (JsonNode r in rows)
				{
					if (r["shopType"] != null) r["buyCount"] = Int(rec["bought"][Int(r["shopType"]) + "_" + Int(r["shopId"])]);
				}
			}
			list["changePlacesDate"] = Date(DateTime.UtcNow.Date.AddDays(1));
			list["adultFlag"] = Int(rec["adultFlag"]);
			return list;
		}

		/// <summary>The catalog row of this shop type and id, and the name of its list.</summary>
		JsonNode ShopRow(int shopType, int shopId, out string listName)
		{
			foreach (KeyValuePair<string, JsonNode> group in Shop())
			{
				if (!(group.Value is JsonArray rows)) continue;
				foreach (JsonNode r in rows)
				{
					if (Int(r["shopType"]) == shopType && Int(r["shopId"]) == shopId) { listName = group.Key; return r; }
				}
			}
			listName = null;
			return null;
		}

		/// <summary>Pays a price in gems or travel coins; the error code of the shortage, 0 when paid.</summary>
		static int Pay(JsonObject user, int costType, int price)
		{
			if (costType == CostGem) return PayGem(user, price) ? 0 : 242101;
			if (Int(user["money"]) < price) return 242100;
			Add(user, "money", -price);
			return 0;
		}

		/// <summary>
		/// ProductBuy: buy_num of a catalog product for its price (a skill unit by its rarity, else needCost each), within
		/// its stock. Skill units join the inventory, travel coins the money, a ticket its user field; a case opens at once.
		/// </summary>
		JsonNode ProductBuy(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			int shopType = Int(JsonValue.Create(Get(form, "shop_type"))), shopId = Int(JsonValue.Create(Get(form, "shop_id")));
			int num = Math.Max(1, Int(JsonValue.Create(Get(form, "buy_num"))));
			string listName;
			JsonNode row = ShopRow(shopType, shopId, out listName);
			if (row == null || listName == "gachaList" || listName == "paymentList") return Fail(res, "not_found", 242003);
			JsonObject rec = ShopRecord(p);
			string key = shopType + "_" + shopId;
			int bought = Int(rec["bought"][key]);
			if (Int(row["stockType"]) == 1 && bought + num > Int(row["stockNum"])) return Fail(res, "sold_out", 242002);
			JsonNode unit = listName == "skillUnitList" ? Row(Master("SkillUnit"), "index", (string)row["itemId"]) : null;
			JsonNode caseMst = listName == "caseList" || listName == "pickUpList" ? Row(Master("Case"), "caseId", (string)row["itemId"]) : null;
			if ((listName == "skillUnitList" && unit == null) || ((listName == "caseList" || listName == "pickUpList") && caseMst == null)) return Fail(res, "not_found", 242005);
			int price = unit != null ? UnitPrice[Math.Clamp(Int(unit["rare"]), 0, UnitPrice.Length - 1)] * num : Int(row["needCost"]) * num;
			JsonObject user = User(p);
			int error = Pay(user, Int(row["costType"]), price);
			if (error != 0) return Fail(res, "cost_short", error);
			rec["bought"][key] = bought + num;
			var result = new JsonObject();
			switch (listName)
			{
			case "skillUnitList":
				var ids = new List<string>();
				for (int i = 0; i < num * Math.Max(1, Int(row["itemNum"])); i++) ids.Add((string)row["itemId"]);
				AddUnits(p, ids);
				break;
			case "moneyList":
				Add(user, "money", Int(row["itemNum"]) * num);
				break;
			case "itemList":
				Add(user, (string)row["itemId"], Int(row["itemNum"]) * num);
				break;
			case "caseList":
			case "pickUpList":
				result["caseResult"] = OpenCaseReward(p, caseMst, Int(caseMst["caseId"]), price);
				break;
			}
			return result;
		}

		/// <summary>
		/// Gacha (the avatar gacha: shop_type, shop_id): for the gacha's price, itemNum costumes of the avatar master
		/// (tops, bottoms, accessories in turn) join the player's costumes; isNew when he had none of that kind.
		/// </summary>
		JsonNode Gacha(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			string listName;
			JsonNode row = ShopRow(Int(JsonValue.Create(Get(form, "shop_type"))), Int(JsonValue.Create(Get(form, "shop_id"))), out listName);
			if (row == null || listName != "gachaList") return Fail(res, "not_found", 151000);
			var pool = new List<JsonNode>();
			foreach (JsonNode a in Master("Avatar"))
			{
				// The costumes a remade avatar starts in (index ..._default) are not drawn.
				string part = (string)a["part"];
				if ((part == "TOP" || part == "BTM" || part == "ACC") && !((string)a["index"]).EndsWith("_default")) pool.Add(a);
			}
			if (pool.Count == 0) return Fail(res, "no_avatar", 151000);
			JsonObject user = User(p);
			JsonObject mine = Costumes(p, "1");
			if (mine["dataList"].AsArray().Count + Math.Max(1, Int(row["itemNum"])) > Int(user["maxCostume"])) return Fail(res, "costume_limit", 151001);
			int error = Pay(user, Int(row["costType"]), Int(row["needCost"]));
			if (error != 0) return Fail(res, "gem_short", 151002);
			JsonObject rec = ShopRecord(p);
			int drawn = Int(rec["gachaDrawn"]);
			var results = new JsonArray();
			for (int i = 0; i < Math.Max(1, Int(row["itemNum"])); i++)
			{
				JsonNode avatar = pool[drawn++ % pool.Count];
				bool isNew = Row(mine["dataList"].AsArray(), "masterId", (string)avatar["index"]) == null;
				AddCostume(p, avatar);
				JsonArray list = mine["dataList"].AsArray();
				results.Add(new JsonObject { ["userCostumeId"] = Int(list[list.Count - 1]["costumeId"]), ["mstId"] = (string)avatar["index"], ["isNew"] = isNew ? 1 : 0, ["level"] = 1 });
			}
			rec["gachaDrawn"] = drawn;
			return new JsonObject { ["dataNum"] = results.Count, ["dataList"] = results };
		}

		/// <summary>SetAdultStatus: the player is of age (adult_flag 1); the shop's age check is passed from now on.</summary>
		JsonNode SetAdultStatus(Dictionary<string, string> form, JsonObject res)
		{
			Player p = Session(form);
			if (Get(form, "adult_flag") != "1") return Fail(res, "invalid", 320000);
			ShopRecord(p)["adultFlag"] = 1;
			return new JsonObject { ["dataList"] = true };
		}
	}
}
