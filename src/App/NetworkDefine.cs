using UnityEngine;

namespace App
{
	public class NetworkDefine
	{
		/// <summary>
		/// The numeric values may be stored or compared, so keep the existing numbers when adding
		/// members.
		/// </summary>
		public enum MatchType
		{
			Free = 0,
			Rank = 1,
		}
		
		//対人ゲームモード
		public enum GameMode
		{
			Individual = 1,//個人戦
			Team = 2,//チーム戦
		}
		
		/// <summary>
		/// The steps run in numeric order from Room through EndWait; code may compare states by
		/// their values.
		/// </summary>
		public enum GameState
		{
			Room = 0,        // ルーム中
			StartWait = 1,   // ゲーム開始待ち
			Matching = 2,    // マッチング中
			MatchingWait = 3,// マッチング中（完了待ち）
			MasterSwich = 4, // マスタースイッチ中（プレイヤー）
			SpawnSet = 5,	 // 開始準備中
			SetUpOK = 6,	 // 開始準備終了（決着演出待機）
			Play = 7,        // プレイ中
			ResultWait = 8,  // 自分の終了待ち
			ResultSet = 9,   // 他プレイヤーの終了待ち
			Result = 10,     // 終了
			EndWait = 11	 // 終了完了待ち
		}
		
		public enum BattleState
		{
			InMatching = 0,      // マッチング中
			Idle = 1,			 // 待機
			Standing = 2,		 // スタンディング演出
			MasterSwitched = 3,  // マスタスイッチ演出中
			Ready = 4,	         // ゲーム開始準備中
			Play = 5,	         // プレイ中
			Result = 6,	         // 終了演出中
			End = 7,	         // 終了
		}

		/// <summary>
		/// This is a time in seconds.
		/// </summary>
		public const float TimeOut = 5.0f;
	};
};
