// Stand-in for the game server's battle APIs: a battle log per battle (CreateBattleRoom), its start with the members, chip checks and the assurance of held chips, and its end with the players' results.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The battle APIs. A battle log belongs to the player who made it; its end gives the player the
	/// B-points of their result line and keeps their chips (l_chip) in GetUserData.
	/// </summary>
	partial class Server
	{
		/// <summary>One battle log.</summary>
		class BattleLog
		{
			public int Id, Mode, EndCondition = -1;
			public Player Owner;
			public string Members = "";
			public bool Started, Ended;
		}

		readonly Dictionary<int, BattleLog> _battles = new Dictionary<int, BattleLog>();
		int _lastBattleId = 0;

		/// <summary>The battle log of battle_log_id, which must be the session player's own and not ended.</summary>
		BattleLog Battle(Dictionary<string, string> form, Player p)
		{
			int id;
			BattleLog log;
			if (!int.TryParse(Get(form, "battle_log_id"), out id) || !_battles.TryGetValue(id, out log)) throw new ApiError("battle_not_found");
			if (log.Owner != p) throw new ApiError("battle_user_mismatch");
			if (log.Ended) throw new ApiError("battle_already_ended");
			return log;
		}

		static int FormInt(Dictionary<string, string> form, string key)
		{
			int v;
			return int.TryParse(Get(form, key), out v) ? v : 0;
		}

		/// <summary>CreateBattleRoom(battle_mode): a new battle log; the field is the first stage.</summary>
		JsonNode CreateBattleRoom(Dictionary<string, string> form)
		{
			Player p = Session(form);
			var log = new BattleLog { Id = ++_lastBattleId, Mode = FormInt(form, "battle_mode"), Owner = p };
			_battles[log.Id] = log;
			return new JsonObject { ["battleLogId"] = log.Id, ["fieldId"] = "stg001_001" };
		}

		/// <summary>StartBattle(battle_log_id, battle_mode, user_data_list "gameuserId:team*..."): the battle starts with these members.</summary>
		JsonNode StartBattle(Dictionary<string, string> form)
		{
			Player p = Session(form);
			BattleLog log = Battle(form, p);
			if (log.Started) throw new ApiError("battle_already_started");
			log.Started = true;
			log.Mode = FormInt(form, "battle_mode");
			log.Members = Get(form, "user_data_list") ?? "";
			return new JsonObject();
		}

		/// <summary>
		/// CheckBattleStatus(battle_log_id, l_chip, time_clear_flag): the player's B-points now, and whether the
		/// chips held in battle are more than the player has on record (then they may be assured).
		/// </summary>
		JsonNode CheckBattleStatus(Dictionary<string, string> form)
		{
			Player p = Session(form);
			Battle(form, p);
			JsonNode user = p.Data["GetUserData"];
			return new JsonObject
			{
				["decreasePoint"] = (int)user["btooomPoint"],
				["assuranceFlag"] = FormInt(form, "l_chip") > (int)user["lChip"],
			};
		}

		/// <summary>AssuranceBattle(battle_log_id, l_chip): the chips held in battle are kept on record; answers the B-points before.</summary>
		JsonNode AssuranceBattle(Dictionary<string, string> form)
		{
			Player p = Session(form);
			Battle(form, p);
			int chip = FormInt(form, "l_chip");
			if (chip < 0) throw new ApiError("invalid_chip");
			JsonNode user = p.Data["GetUserData"];
			user["lChip"] = chip;
			return new JsonObject { ["decreasePoint"] = (int)user["btooomPoint"] };
		}

		/// <summary>
		/// EndBattle(battle_log_id, user_data_list "gameuserId:rank:point:cdata:death*...", l_chip, award_list, end_condition):
		/// the player's own line gives B-points (points plus c-data, double for first place), the chips are kept.
		/// </summary>
		JsonNode EndBattle(Dictionary<string, string> form)
		{
			Player p = Session(form);
			BattleLog log = Battle(form, p);
			log.Ended = true;
			log.EndCondition = FormInt(form, "end_condition");
			int get = 0;
			foreach (string line in (Get(form, "user_data_list") ?? "").Split('*', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] v = line.Split(':');
				if (v.Length < 5 || v[0] != p.Id) continue;
				int rank, point, cdata;
				int.TryParse(v[1], out rank);
				int.TryParse(v[2], out point);
				int.TryParse(v[3], out cdata);
				get = Math.Max(0, point + cdata) * (rank == 1 ? 2 : 1);
			}
			JsonNode user = p.Data["GetUserData"];
			int before = (int)user["btooomPoint"];
			user["btooomPoint"] = before + get;
			int chip = FormInt(form, "l_chip");
			if (chip >= 0) user["lChip"] = chip;
			return new JsonObject
			{
				["getBtooomPoint"] = get, ["beforeBtooomPoint"] = before, ["stage"] = (int)user["stage"],
				["caseResult"] = "", ["firstStageUp"] = false, ["caseId"] = -1,
			};
		}
	}
}
