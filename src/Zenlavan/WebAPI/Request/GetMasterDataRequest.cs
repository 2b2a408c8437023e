/*
 * Base request for data-fetch APIs that sends the API name and parameters plus a "version"
 * parameter when one is given.
 */
#define UNITY_EDITOR_LOG

using UnityEngine;
using LitJson;


using AppDebug;


namespace Zenlavan.WebAPI.Request
{
	/// <summary>
	/// データ取得 リクエスト
	/// </summary>
	public class GetMasterDataRequest : RequestBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="requestNotification">リクエスト前処理通知クラス</param>
		/// <param name="responseNotification">レスポンス通知クラス</param>
		public GetMasterDataRequest(string apiName,string version, APIParam[] paramList = null, IAPIRequestNotification requestNotification = null, IAPIResponseNotification responseNotification = null)
			: base(apiName, paramList, requestNotification: requestNotification, responseNotification: responseNotification, dummy: 0)
		{
			// A null or empty version sends no "version" key at all.
			if (!string.IsNullOrEmpty(version))
			{
				this.SetParam("version", version);
			}
		}
	}
}
