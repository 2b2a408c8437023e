/*
 * Raises a skill unit's level limit with "LevelupSkillUnit", sending the inventory id of the unit.
 * The reply returns the unit's new level and exp, the cost of the next raise and the user's
 * updated level values.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// スキルレベル上限解放API
	/// </summary>
	public class API_LevelupSkillUnit : API_Base<API_LevelupSkillUnit.ResultList>
	{
		public API_LevelupSkillUnit() : base() {}
		public API_LevelupSkillUnit( string inventory_id, Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			m_InventoryId = inventory_id;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "LevelupSkillUnit"; } }

		private string m_InventoryId;

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );

			// Sent as stored; the parameterless constructor leaves it null.
			request.SetParam("inventory_id", m_InventoryId);	// inventoryId
		}

		[Serializable]
		public class ResultData
		{
			public string masterId;			// masterId
			public int skillUnitLevel;		// skillユニットLv
			public int skillUnitExp;		// skillユニットExp ※次のLv
            public int nextTc;				// skillユニット解放に必要なcost
			public int userExp;				// userExp
			public int userLevel;			// userレベル
			public int userNextExp;			// userNextExp
		}

		[Serializable]
		public class ResultList
		{
			/// <summary>
			/// One result object for the single unit raised.
			/// </summary>
			public ResultData dataList;
		}

		public struct ERR
		{
			public const int _ERR00 = 250000; // スキルLv上限解放Lv上限
			public const int _ERR01 = 250001; // スキルLv上限解放所持金不足
			public const int _ERR02 = 250003; // スキルLv上限解放スキル所持種類数不足
			public const int _ERR03 = 250004; // スキルLv上限解放数不足
		}
		
	}
}
