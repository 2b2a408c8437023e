/*
 * Builds the request for the StartBattle web API. The constructor stores the battle log id and
 * battle mode and packs every character into one user data string. setRequestParam sends those
 * three values after the base parameters. The result has no fields.
 */
using System;
using System.Text;
using System.Linq;
using UnityEngine;
using Photon;
using Zenlavan;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	// バトル開始
	public class API_StartBattle : API_Base<API_StartBattle.ResultData>
	{
		private int m_BattleLogId;
		private int m_BattleMode;
		private string m_UserDataListStr;

		public API_StartBattle()
		{
			// WebStorage用
		}

		/// <summary>
		/// Each character adds "userId:teamId", with "*" between entries. The real team id is sent
		/// only in MULTI_16 mode and 0 otherwise. Example: users 5 and 9 in another mode give
		/// "5:0*9:0", and in MULTI_16 with teams 1 and 2 they give "5:1*9:2". An empty list gives
		/// "".
		/// </summary>
		public API_StartBattle(int battleLogId, int battleMode, CharacterCore[] characterList,
			                    Action<string, int, ResultData> cbComplete, Func<string, int, EnhancedEnumerator> cbError)
		{
			m_BattleLogId = battleLogId;
			m_BattleMode = battleMode;

			// ユーザIDを成形
			System.Text.StringBuilder stb = new System.Text.StringBuilder();
			for (int index = 0; index < characterList.Length; ++index)
			{
				Character character = characterList[index] as Character;
				if (index != 0)
				{
					stb.Append("*");
				}

				stb.Append(character.UserId);
				stb.Append(":");
				if (m_BattleMode == (int)BATTLE_MODE.MULTI_16)
				{
					stb.Append(character.TeamId);
				}
				else
				{
					stb.Append(0);
				}
			}
			m_UserDataListStr = stb.ToString(); 

			OnComplete = cbComplete;
			OnError = cbError;
		}

		public override string APIName { get { return "StartBattle"; } }

		protected override void setRequestParam(APIRequest request)
		{
			// Base parameters go first, then the values captured at construction.
			base.setRequestParam(request);
			request.SetParam("battle_log_id", m_BattleLogId);
			request.SetParam("battle_mode", m_BattleMode);
            request.SetParam("user_data_list", m_UserDataListStr, false);
		}

		[Serializable]
		public class ResultData
		{
		}

		// API内で使用するエラーコード
		public struct ERR
		{
			// 正常
			public const int _ERR00 = 231001;
			// バトル情報が不正
			public const int _ERR01 = 231002;
			// ルーム情報が不正
			public const int _ERR02 = 231003;
		}
	}
}
