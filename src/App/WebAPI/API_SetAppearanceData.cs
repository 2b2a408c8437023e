/*
 * Saves an avatar's look with "SetAppearanceData" for an owner id. Values come from a positional
 * object array: strings at indexes 0 to 3 and 11 to 14, floats at 4 to 10, each cast in
 * setRequestParam and sent under its own key. The nickname is sent only when it is not empty, and
 * the reply lists the resulting nicknames.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// plauer外見情報API
	/// </summary>
	public class API_SetAppearanceData : API_Base<API_SetAppearanceData.ResultList>
	{
		public API_SetAppearanceData() : base() {}
		/// <summary>
		/// data is stored without a copy or a length check.
		/// </summary>
		public API_SetAppearanceData(int owner_id, object[] data, Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
			m_OwnerId = owner_id;
			m_Data = data;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "SetAppearanceData"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );

			// m_Data needs at least 15 entries or indexing throws IndexOutOfRangeException;
			// indexes 4 to 10 must be boxed floats, or the unboxing casts throw
			// InvalidCastException.
			string gen         = (string)m_Data[0];
			string nickname    = (string)m_Data[1];
			string hairPart    = (string)m_Data[2];
			string facePart    = (string)m_Data[3];
			float  bodyScale   = (float)m_Data[4];
			float  headScale   = (float)m_Data[5];
			float  breastScale = (float)m_Data[6];
			float  spineScale  = (float)m_Data[7];
			float  hipScale    = (float)m_Data[8];
			float  armsScale   = (float)m_Data[9];
			float  legsScale   = (float)m_Data[10];
			string hairColor   = (string)m_Data[11];
			string skinColor   = (string)m_Data[12];
			string eyeColor    = (string)m_Data[13];
			string voice       = (string)m_Data[14];

			request.SetParam("owner_id", m_OwnerId);													// ※自分（UserID)または今のスカウト先スポンサー(sponsorID)
			request.SetParam("gender", gen);															// 男性:male, 女性:female
			// A null or empty nickname is left out, so the request carries no nickname key at all.
			if( string.IsNullOrEmpty(nickname) == false ){ request.SetParam("nickname",nickname); }		// ※名称のバリデーションは保留。
			request.SetParam("hair_part", hairPart);													// ※所持テーブルにあるか
			request.SetParam("face_part", facePart);													// ※所持テーブルにあるか
			request.SetParam_float("body_scale", bodyScale);											// 中央は1
			request.SetParam_float("head_scale", headScale);											// 中央は0
			request.SetParam_float("breast_scale", breastScale);										// 中央は0
			request.SetParam_float("spine_scale", spineScale);											// 中央は0
			request.SetParam_float("hip_scale", hipScale);												// 中央は0
			request.SetParam_float("arms_scale", armsScale);											// 中央は0
			request.SetParam_float("legs_scale", legsScale);											// 中央は0
			request.SetParam("hair_color", hairColor);													// 64色コード
			request.SetParam("skin_color", skinColor);													// 64色コード
			request.SetParam("eye_color", eyeColor);													// 64色コード
			request.SetParam("voice", voice);															// 特定IDのみ（仕様未定）
		}

		/// <summary>
		/// Public, so a caller can fill both fields after the parameterless constructor.
		/// </summary>
		public int m_OwnerId;
		public object[] m_Data;


		[Serializable]
		public class ResultData
		{
			public string nickname;			// ニックネーム
		}

		[Serializable]
		public class ResultList
		{
			public ResultData[] dataList;
		}

		public struct ERR
		{
			public const int _ERR00 = 200045; // Ownerが存在しない
			public const int _ERR01 = 200046; // OwnerがUserIDだった場合自分でない
			public const int _ERR02 = 200048; // OwnerがsponsorIDだった場合進行中商談以外も対象
			public const int _ERR03 = 121000; // mannerがNULL nickname以外はNULL不可
			public const int _ERR04 = 121001; // 必須値がない
			public const int _ERR05 = 121002; // 存在しないボイス
			public const int _ERR06 = 121003; // 存在しないヘアスタイルパーツ
			public const int _ERR07 = 121004; // 存在しない顔パーツ
			public const int _ERR08 = 121005; // 上限より大きい値
			public const int _ERR09 = 121006; // 下限より小さい値
		}
		
	}
}
