/*
 * Builds the request for the GetLocalizedTextList API. Either the caller's parameter list is
 * passed on, or a "list" value when given, or else a category and subcategory pair.
 */
#define UNITY_EDITOR_LOG

using UnityEngine;
using LitJson;


using AppDebug;


namespace Zenlavan.WebAPI.Request
{
	/// <summary>
	/// データ取得（多言語テキスト） リクエスト
	/// </summary>
	public class GetLocalizedTextList : GetMasterDataRequest
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="requestNotification">リクエスト前処理通知クラス</param>
		/// <param name="responseNotification">レスポンス通知クラス</param>
		public GetLocalizedTextList(string version, APIParam[] paramList, IAPIRequestNotification requestNotification = null, IAPIResponseNotification responseNotification = null) :
			base("GetLocalizedTextList", version, paramList, requestNotification: requestNotification, responseNotification: responseNotification)
		{
		}
		/// <summary>
		/// This overload never passes a parameter list, so only the values set in the body are
		/// added beyond the common ones.
		/// </summary>
		public GetLocalizedTextList(string version, int category, string subcategory, string list, IAPIRequestNotification requestNotification = null, IAPIResponseNotification responseNotification = null) :
			base("GetLocalizedTextList", version, paramList:null, requestNotification: requestNotification, responseNotification: responseNotification)
		{
			// A non-empty list takes priority; category and subcategory are sent only when list is
			// null or empty.
			if (!string.IsNullOrEmpty(list)) {
				SetParam("list", list);
			} else {
				SetParam("category", category);
				SetParam("subcategory", subcategory);
			}
		}
	}
}
