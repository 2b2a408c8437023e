/*
 * Shows a list of downloaded banner notices over the Home scene, one at a time, and opens a
 * banner's URL in a web view when it is tapped. SetAdData hands in the list and shows the first
 * banner, and MenuIN fades the panel in and takes input away from Home. The close button or the
 * device back button steps through the list. After the last banner, MenuOut fades out and, if the
 * checkbox is ticked, sends the not-display-notice request. It then deletes the banner textures,
 * unloads unused assets, gives input back to Home and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using AppDebug;

using Zenlavan;
using App.Scene;

namespace App
{
	public class HomeAdvertisement : MonoBehaviour
	{
		/// <summary>
		/// Prefix of every child path looked up in Awake.
		/// </summary>
		private const string Path = "UI_Layout_Advertisement/";
		
		private UIPartsRoot		m_UIPartsRoot	= null;
		
		/// <summary>
		/// Last value passed to SetInteractable; it stays false if SetInteractable runs before
		/// Awake, because that call returns early.
		/// </summary>
		private bool			m_IsInteractable = false;
		public bool IsInteractable{ get{ return m_IsInteractable; } }
		
		// 親のHome
		private App.Scene.Home		m_HomeScene	= null;
		// Animator
		private Animator			m_Animator	= null;
		// メニュー表示フラグ
		private bool				m_IsMenuIn	= false;
		
		// 広告表示情報
		private int								m_PictureIndex	= 0;
		/// <summary>
		/// Banners in display order; m_PictureIndex points into it and ends up one past the last
		/// element once MoveNextAdData runs off the end.
		/// </summary>
		private List<WebAPI.API_GetNoticeList.PictureData> 	m_PictureDataList = new List<WebAPI.API_GetNoticeList.PictureData>();
		/// <summary>
		/// Banner on screen, or null when the index is past the list or the entry is null; in that
		/// case OnImageButton only plays a sound.
		/// </summary>
		private WebAPI.API_GetNoticeList.PictureData 		m_CurrentData	= null;
		private Image			m_Image		= null;
		private Toggle			m_SuppressTgl = null;

		//------------------------------------------------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// 呼ばれてきたHomeを設定する
		/// </summary>
		public void SetHomeScene( App.Scene.Home home )
		{
			m_HomeScene = home;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake()
		{
			// ルートのパーツを設定
			m_UIPartsRoot = this.gameObject.AddComponent<UIPartsRoot>();
			
			// Animatorの設定はプレハブ化によるChildの変更で2重リンクしてしまった
			Animator anim = m_UIPartsRoot.GetComponentInChildren<Animator>(true);
			if( null != anim ){
				m_Animator = anim;
			}

			/////////////////////////////////////////////////////////////////////////////////////
			GameObject closeBtn = m_UIPartsRoot.FindChildGameObject(Path + "DownRoot/DownBG/Button_N");
			if( null != closeBtn ){
				UIUtil.AddEventHandler(closeBtn, OnCloseButton);
			}
			
			GameObject imageBtn = m_UIPartsRoot.FindChildGameObject(Path + "Image");
			if( null != imageBtn ){
				UIUtil.AddEventHandler(imageBtn, OnImageButton);
			}
			m_Image = imageBtn.GetComponent<Image>();

			m_SuppressTgl = m_UIPartsRoot.FindComponent<Toggle>(Path + "DownRoot/DownBG/Button_CheckBox");

			// The panel starts hidden; MenuIN activates it.
			this.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// 更新
		/// </summary>
		private void Update()
		{
			// The back button acts only while the panel is shown, and it does the same as pressing
			// the close button.
			if( false == m_IsMenuIn ){
				return;
			}
			
			if(! UIUtil.CheckBackButton() ){
				return;
			}
			
			OnCloseButton(null, null);
		}

		//------------------------------------------------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// 入力のON/OFF
		/// </summary>
		public void SetInteractable(bool b)
		{
			if( null == m_UIPartsRoot ) return;
			m_IsInteractable = b;
			m_UIPartsRoot.ApplyComponentAction<Button>( comp =>	(comp as Button).interactable = b, false ,true);
		}

		//------------------------------------------------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// メニューを表示する
		/// </summary>
		public void MenuIN() 
		{
			// Activation and the input hand-over happen on every call, even when the panel is
			// already shown; only the fade trigger is guarded by m_IsMenuIn.
			this.gameObject.SetActive(true);
			
			// 親のコンポーネントの入力をOFF
			m_HomeScene.SetInteractable(false);
			this.SetInteractable(true);

			if( m_IsMenuIn ){
				return;
			}
			// Resetting before setting leaves exactly one pending Fade_IN trigger.
			m_Animator.ResetTrigger("Fade_IN");
			m_Animator.SetTrigger("Fade_IN");
			
			m_IsMenuIn = true;
		}
		
		/// <summary>
		/// メニューを消す
		/// </summary>
		public void MenuOut() 
		{
			if( ! m_IsMenuIn ){
				return;
			}
			m_Animator.ResetTrigger("Fade_Out");
			m_Animator.SetTrigger("Fade_Out");
			
			// Input is cut at once, so no close or image press lands while the fade-out and
			// cleanup chain runs.
			this.SetInteractable(false);
			
			m_IsMenuIn = false;
			
			// The steps run strictly in order. The suppress request finishes before the banners
			// are deleted, and ClearAdData drops the sprite before unused assets are unloaded.
			// Home regains input only at the very end, together with this object being
			// deactivated.
			CoroutineExtensions.AsStart ( 
								CoroutineManager.BeginSerializer()
								.Add( CoroutineManager.Coroutine ( () => { return AdSuppress(); } ),null)
								.Add( CoroutineManager.Function ( () => { ClearAdData(); return null; }),null )
								.Add( CoroutineManager.Coroutine ( () => { return ResourceUtility.SafeUnloadUnusedAssets(); } ),null)
								.Add( CoroutineManager.Function ( () => { m_HomeScene.SetInteractable(true); this.gameObject.SetActive(false); return null; }),null ),
								"MenuOut" );
		}

		/// <summary>
		/// 広告を表示しないように送信
		/// </summary>
		private IEnumerator AdSuppress()
		{
			// The request is sent only when the checkbox exists and is ticked; otherwise the
			// coroutine ends at once and the chain moves on.
			if( null == m_SuppressTgl || ! m_SuppressTgl.isOn ){
				AppDebug.Debug.Log("AdSuppress Non");
				yield break;
			}
				
			var api = new WebAPI.API_NotDisplayNotice(
				ApiNotDisplayNoticeCBComplete, ApiNotDisplayNoticeCBError );
			
			// Pumping the API coroutine here and yielding its values makes the serializer wait for
			// the request to finish.
			var coroutine = api.CallCoroutine(false);
			while( coroutine.MoveNext() )
			{
				yield return coroutine.Current;
			}
		}
		/// <summary>
		/// The success callback only logs.
		/// </summary>
		private void ApiNotDisplayNoticeCBComplete(string result_info, int result_code, WebAPI.API_NotDisplayNotice.ResultList result)
		{
			AppDebug.Debug.Log("AdSuppress Complete");
		}
		private EnhancedEnumerator ApiNotDisplayNoticeCBError(string result_info, int result_code)
		{
			// Result code 160001 gets a no-op enumerator; any other code returns null to the API
			// caller.
			switch(result_code)
			{	
			case 160001:
				return EnhancedEnumerator.NOP();
			default:
				return null;
			}
		}

		/// <summary>
		/// 閉じるボタン
		/// </summary>
		private object OnCloseButton(GameObject target, object[] param)
		{
			// Close first tries the next banner. With three banners, the first two presses show
			// banners 1 and 2 with the OK sound. The third press moves the index to 3, gets false,
			// plays the cancel sound and closes.
			if( this.MoveNextAdData() ){
				SoundPlayer.OK();
				return null;
			}
			
			SoundPlayer.CANCEL();
			this.MenuOut();
			
			return null;
		}
		
		/// <summary>
		/// 画像ボタン
		/// </summary>
		private object OnImageButton(GameObject target, object[] param)
		{
			// The OK sound plays even when no banner is current.
			SoundPlayer.OK();
			// Webviewで者を開く
			if( m_CurrentData == null ){
				return null;
			}
			
			// withUid picks the Home web view call with the UID; otherwise the URL is passed to
			// the plain call.
			if( m_CurrentData.withUid ){
				m_HomeScene.CallWebviewWithUID(m_CurrentData.url);
			} else {
				m_HomeScene.CallWebview(m_CurrentData.url);
			}
			
			return null;
		}
		
		/// <summary>
		/// 広告データを設定する
		/// </summary>
		public void SetAdData( List<WebAPI.API_GetNoticeList.PictureData> list )
		{
			// The previous list is emptied, then the field takes the caller's list by reference.
			m_PictureDataList.Clear();
			m_PictureDataList = list;
			m_PictureIndex = 0;
			if( null != m_Image ){
				m_Image.gameObject.SetActive(true);
			}
			this.SetCurrentAdData();
		}
		
		/// <summary>
		/// 広告データを削除する
		/// </summary>
		private void ClearAdData()
		{
			// Textures are deleted by bannerName through Home's download store, and null entries
			// are skipped; the list itself is kept.
			if( null != m_Image ){
				m_Image.sprite = null;
				m_Image.gameObject.SetActive(false);
			}
			
			for( int i = 0; i < m_PictureDataList.Count; i ++ ){
				var data = m_PictureDataList[i];
				if( data == null ){
					continue;
				}
				m_HomeScene.GetDLTexture().DeleteResource( data.bannerName );
			}
		}
		
		/// <summary>
		/// 広告データを表示する
		/// </summary>
		private void SetCurrentAdData()
		{
			m_CurrentData = null;

			// An index at or past the end leaves m_CurrentData null and the image unchanged.
			if( m_PictureDataList.Count <= m_PictureIndex ){
				return;
			}
			m_CurrentData = m_PictureDataList[m_PictureIndex];
			
			if( m_CurrentData == null ){
				return;
			}

			Texture2D tex = m_HomeScene.GetDLTexture().GetResource( m_CurrentData.bannerName ); 
			
			// If the store has no texture for the banner, the previous sprite stays on screen.
			if( null != tex ){
				m_Image.sprite = Utility.CreateSpriteFromTex2D(tex);
			}
		}
		/// <summary>
		/// 広告データを次へ進める
		/// </summary>
		private bool MoveNextAdData()
		{
			// The index is advanced before the bounds check, so after a false return it sits past
			// the end until SetAdData resets it to 0.
			m_PictureIndex ++;
			
			if( m_PictureDataList.Count <= m_PictureIndex ){
				return false;
			}
			
			this.SetCurrentAdData();
			
			return true;
		}
	}
}
