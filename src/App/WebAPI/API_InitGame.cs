/*
 * Sends the avatar setup chosen at game start with "InitGame". Values come from a dictionary keyed
 * by the request parameter names. setRequestParam copies only keys that exist, text values through
 * SetParamS and the seven scale values through SetParamF, so any field the caller omits is left
 * out of the request. The reply has no fields.
 */
using System;
using System.Collections.Generic;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// 初期化系API
	/// </summary>
	public class API_InitGame : API_Base<API_InitGame.ResultList>
	{
		public API_InitGame() : base() {}
		/// <summary>
		/// The dictionary is stored, not copied, so changes made by the caller before the request
		/// is built are sent.
		/// </summary>
		public API_InitGame(Dictionary<string, object> argDic, Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
			m_ArgDic = argDic;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "InitGame"; } }

		/// <summary>
		/// Starts empty so the parameterless constructor sends no avatar fields.
		/// </summary>
		private Dictionary<string, object> m_ArgDic = new Dictionary<string, object>();

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );

			SetParamS(request, "av_gender");
			SetParamS(request, "av_nickname");
			SetParamS(request, "av_hair_part");
			SetParamS(request, "av_face_part");
			
			
			SetParamF(request, "av_body_scale");
			SetParamF(request, "av_head_scale");
			SetParamF(request, "av_breast_scale");
			SetParamF(request, "av_spine_scale");
			SetParamF(request, "av_hip_scale");
			SetParamF(request, "av_arms_scale");
			SetParamF(request, "av_legs_scale");
			
			
			SetParamS(request, "av_hair_color");
			SetParamS(request, "av_skin_color");
			SetParamS(request, "av_eye_color");
			
			SetParamS(request, "av_voice");
			SetParamS(request, "op_voice");
		}

		/// <summary>
		/// Skips a key that is absent or whose value is null or empty; a non-string value throws
		/// InvalidCastException at the cast.
		/// </summary>
		private void SetParamS(APIRequest request, string index)
		{
			if(false == m_ArgDic.ContainsKey(index))
			{
				return;
			}

			string v = (string)m_ArgDic[index];

			if(string.IsNullOrEmpty(v))
			{
				return;
			}

			request.SetParam(index,v);
		}


		/// <summary>
		/// No emptiness check here; the unboxing cast needs the boxed value to be exactly a float,
		/// so a boxed double or int throws InvalidCastException.
		/// </summary>
		private void SetParamF(APIRequest request, string index)
		{
			if(false == m_ArgDic.ContainsKey(index))
			{
				return;
			}

			request.SetParam_float(index, (float)m_ArgDic[index]);
		}

		[Serializable]
		public class ResultList
		{
		}

		/// <summary>
		/// Validation error codes for the avatar values.
		/// </summary>
		public struct ERR
		{
			public const int _ERR00 = 121001; // 必須値なし
			public const int _ERR01 = 121002; // 存在しないボイス
			public const int _ERR02 = 121004; // 未来の誕生日
			public const int _ERR03 = 121005; // 上限より大きい値
			public const int _ERR04 = 121006; // 下限より小さい値
		}
	}
}
