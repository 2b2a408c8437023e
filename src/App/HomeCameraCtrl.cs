/*
 * Finds the point image when the object wakes and lets callers switch whether that image receives
 * raycasts, turning pointer input on that area on or off. The Home setter stores nothing.
 */
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using AppDebug;

using Zenlavan;
using App.Scene;

namespace App
{
	public class HomeCameraCtrl : MonoBehaviour
	{
		// ルートのパーツ
		private UIPartsRoot		m_UIPartsRoot	= null;

		private Image			m_Image			= null;
		
		//------------------------------------------------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// 呼ばれてきたHomeを設定する
		/// </summary>
		public void SetHomeScene( App.Scene.Home home )
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake()
		{
			// ルートのパーツを設定
			m_UIPartsRoot = this.gameObject.AddComponent<UIPartsRoot>();

			m_Image = m_UIPartsRoot.FindComponent<Image>("UI_Layout_Point/Point");
		}
	   
		//------------------------------------------------------------------------------------------------------------------------------------------------------

		public void UseCameraCtrl( bool b )
		{
			// If Awake found no point image, the call does nothing.
			if( null == m_Image ) return;

			m_Image.raycastTarget = b;
		}
		
	}
}
