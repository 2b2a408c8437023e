/*
 * Builds the request for the GetPaymentProductList API, adding the environment's provider ID to
 * the common parameters.
 */
#define UNITY_EDITOR_LOG

using UnityEngine;
using LitJson;


using AppDebug;


namespace Zenlavan.WebAPI.Request
{
	/// <summary>
	/// 課金製品情報取得 リクエスト
	/// </summary>
	public class GetPaymentProductList : RequestBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="requestNotification">リクエスト前処理通知クラス</param>
		/// <param name="responseNotification">レスポンス通知クラス</param>
		public GetPaymentProductList(APIParam[] paramList, IAPIRequestNotification requestNotification, IAPIResponseNotification responseNotification)
			: base("GetPaymentProductList", paramList, requestNotification: requestNotification, responseNotification: responseNotification, dummy: 0)
		{
		}

		/// <summary>
		/// APIコール時にパラメータを初期化する
		/// </summary>
		/// <returns>変更が成功したらtrue</returns>
		public override bool InitParam()
		{
			// Runs during construction, after RequestBase has set its common parameters, so
			// provider_id joins app_id, session_id and kpi_platform.
			if (!base.InitParam()) { return false; }

			SetParam("provider_id", APIEnvironment.ProviderId);

			return true;
		}
	}
}
