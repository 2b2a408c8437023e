/*
 * Resolves the server endpoints when the API address is not fixed. On start it shows a loading
 * indicator and runs the endpoint request as a named background coroutine. Its callback copies
 * each non-empty URL from the response into the current network settings and points Photon at
 * either a self-hosted address or Photon Cloud. It then sets up the web API and a default network
 * error handler, and exits to the AgreePolicy scene.
 */
using UnityEngine;
using SLua;
using Zenlavan;

namespace App.Scene
{
	/// <summary>
	/// エンドポイント取得.
	/// API先が決まっていない時に使用.
	/// </summary>
	[SLua.DoNotToLua]
	public class EndPoint : SceneBase
	{
		protected override void StartScene()
		{
			// The request starts as soon as the scene starts, and UpdateScene stays empty because
			// all further progress comes from the response callback.
			this.CallAPI();
		}

		protected override void UpdateScene()
		{
		}

		private void CallAPI()
		{
			LocalSystem<NowLoading>.Instance.StartLoadingL();

			// The request runs in a serializer started in the background under the name
			// "EndPoint", so the scene does not wait for it in its update loop.
			CoroutineManager.BeginSerializer()
			.Add(
				CoroutineManager.Coroutine(() => {
					return new App.WebAPI.API_GetApiEndpoint(this.ApiEndpointCBComplete).CallCoroutine();
				})
			)
			.AsStartBG("EndPoint")
			;
		}

		/// <summary>
		/// result_info and result_code are not checked here; only the response data is passed on.
		/// </summary>
		private void ApiEndpointCBComplete(string result_info, int result_code, App.WebAPI.GetApiEndpointData result)
		{
			LocalSystem<NowLoading>.Instance.EndLoading();
			this.CompleteProc(result);
		}

		private void CompleteProc(App.WebAPI.GetApiEndpointData data)
		{
			LocalSystem<NowLoading>.Instance.EndLoading();
			var network             = Settings.SettingObject.GetInstance().Current.NetworkSetting;
			// Each URL is replaced only when the response holds a non-empty value, so an empty
			// field keeps the value already in the settings.
			if(!string.IsNullOrEmpty(data.api_endpoint)) {
				network.ServerURL       = data.api_endpoint;
			}
			if(!string.IsNullOrEmpty(data.api_endpoint2)) {
				network.ServerURL_SSL   = data.api_endpoint2;
			}
			if(!string.IsNullOrEmpty(data.photon_endpoint)) {
				network.PhotonServerURL = data.photon_endpoint;
			}
			if(!string.IsNullOrEmpty(data.resource_path)) {
				network.DownloadURL     = data.resource_path;
			}
			if(!string.IsNullOrEmpty(data.resource_version_path)) {
				network.VersionURL      = data.resource_version_path;
			}
			if(!string.IsNullOrEmpty(data.material_path)) {
				network.MaterialURL     = data.material_path;
			}
			// These two values are copied even when they are empty or zero.
			network.IsReview        = data.is_review;
			network.MatchingVersion = data.match_version;
			AppDebug.DebugLog.PrintNC("EndPoint {0},\n{1},\n{2},\n{3},\n{4},\n{5},\n{6}",
				network.ServerURL,
				network.ServerURL_SSL,
				network.PhotonServerURL,
				network.DownloadURL,
				network.VersionURL,
				network.MaterialURL,
				network.IsReview
			);
			// A non-empty photon_endpoint makes Photon self-hosted at that address. Without one,
			// Photon goes back to Photon Cloud, even if an older self-hosted URL is still stored.
			if(!string.IsNullOrEmpty(data.photon_endpoint)) {
				if(PhotonNetwork.PhotonServerSettings.HostType != ServerSettings.HostingOption.SelfHosted) {
					PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.SelfHosted;
				}
				PhotonNetwork.PhotonServerSettings.ServerAddress = network.PhotonServerURL;
			} else {
				PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.PhotonCloud;
			}

			// This runs only after every endpoint above has been written to the settings.
			AppInterface.SetupWebAPI();
			var scene = Zenlavan.Singleton<Zenlavan.SceneManager>.Instance.RootScene;
			// The handler is attached to the root scene object and becomes the default response
			// notification for web API calls.
			var networkErrorHandler = scene.gameObject.AddComponent<DefaultNetworkErrorHandler>();
			Zenlavan.WebAPI.APICallInterface.SetDefaultResponseNotification(networkErrorHandler);

			AppDebug.DebugLog.PrintNC("EndPoint end");
			this.Exit(new EntrySceneController<AgreePolicy>());
		}

	}
}
