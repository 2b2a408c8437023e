/*
 * Serves API calls from local JSON text instead of the network: the API name picks a file, which
 * is read either from a pack group or from a data path, with the choice made by the current
 * network setting. The text is decoded by the inherited text loaders and handed back as a
 * successful APIResponse. A missing API name or an empty read ends the coroutine with a failed
 * response instead. Subclasses can change how a request maps to a file by overriding the two
 * filename methods.
 */
#define UNITY_EDITOR_LOG

using UnityEngine;
using LitJson;

using System.Collections;

using AppDebug;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// JSONファイルを読み込み代理処理クラス
	/// </summary>
	public class APIProxy_JsonFile : APIProxy_TextFile
	{
		/// <summary>
		/// ctor
		/// </summary>
		public APIProxy_JsonFile() : base() {}

		//-----------------------------------------------------------------
		/// <summary>
		/// 通信コルーチン
		/// 継承先でオーバーライドして使う
		/// </summary>
		/// <param name="context">API実行コンテキスト</param>
		/// <returns>コルーチン</returns>
		protected override IEnumerator _StartConnect(APIContext context)
		{
			// A null context or request leaves apiName null, so the call ends with "api_not_found"
			// before any file is touched.
			APIRequest request = context != null ? context.Request : null;
			string apiName = request != null ? request.APIName : null;
			Settings.EnvironmentSetting.APIProxySetting_JsonFile setting = Settings.SettingObject.GetInstance().Current.NetworkSetting.ApiProxySetting;
			if (string.IsNullOrEmpty(apiName))
			{
				yield return new EndEnumerator(new APIResponse(
					code: APIResponse.CODE_FAILED,
					info: "api_not_found"));
				yield break;
			}

			// With pack files on, the bare name is the file ID inside PackGroup; otherwise a full
			// relative path with extension is read from JsonDataPath. Each step of the loader
			// yields null so that this coroutine advances one step at a time with it.
			EnhancedEnumerator iterator = setting.UsePackFile ?
				this.LoadTextFromPackFile(setting.PackGroup, this.getJsonFilename(request), setting.TextEncoding) :
				this.LoadTextFromFile(setting.JsonDataPath, this.getJsonFilenameWithExtension(request), setting.TextEncoding);
			while (iterator.MoveNext()) yield return null;
			string text = iterator.Current as string;
			// Both a failed read (null) and a zero-length file end here, with jsonNotFound set so
			// callers can tell this case from an API failure.
			if (string.IsNullOrEmpty(text))
			{
				APIResponse result = new APIResponse(
					code: APIResponse.CODE_FAILED,
					info: "file_not_found");
				result.jsonNotFound = true;
				yield return new EndEnumerator(result);
				yield break;
			}
			// The empty info string is what DefaultNetworkHandler routes to its success branch.
			APIResponse response = new APIResponse(
				code: APIResponse.CODE_SUCCESS,
				info: string.Empty);
			response.result_data = iterator.Current as string;
			response.isFromJson = true;

			yield return new EndEnumerator(response);
		}

		/// <summary>
		/// ファイルを解決する為のIDを取得
		/// </summary>
		/// <returns>The json filename.</returns>
		/// <param name="request"></param>
		protected virtual string getJsonFilename(APIRequest request)
		{
			// Pack lookups use this name unchanged; the file path below also builds on it.
			return request != null ? request.APIName : null;
		}

		/// <summary>
		/// ファイルパスの拡張子までを解決する処理
		/// </summary>
		/// <returns>The json filename with extension.</returns>
		/// <param name="request"></param>
		protected virtual string getJsonFilenameWithExtension(APIRequest request)
		{
			Settings.EnvironmentSetting.APIProxySetting_JsonFile setting = Settings.SettingObject.GetInstance().Current.NetworkSetting.ApiProxySetting;
			// For FilePath "json", API name "Login" and FileExtension "json" this gives
			// "json/Login.json"; with an empty extension the dot is left out, giving "json/Login".
			return string.Format("{0}/{1}{2}{3}",
				setting.FilePath,
				this.getJsonFilename(request),
				string.IsNullOrEmpty(setting.FileExtension) ? string.Empty : ".",
				setting.FileExtension);
		}
	}
}
