/*
 * During model setup, finds the face skinned mesh under model/MergeMesh, zeroes its blend shapes,
 * and gives it an Animator. That Animator gets the female or male controller, chosen from the
 * gender on ChrModelCtrl. ReqFaceAnim then plays or cross-fades states on it, and only logs a
 * warning until setup has found a face.
 */
using AppDebug;
using UnityEngine;
using UnityEngine.EventSystems;

namespace App
{
	/// <summary>
	/// 表情管理
	/// </summary>
	public class FaceCtrl : MonoBehaviour, IEventSystemHandler, App.IChrModelSetupMessage
	{
		/** 顔 */
		Transform			m_Face				= null;

		/** 顔のアニメーター */
		Animator			m_HeadAnmt			= null;

		/** 男アニメーター */
		[SerializeField]
		RuntimeAnimatorController m_MaleAnmt;

		/** 女アニメーター */
		[SerializeField]
		RuntimeAnimatorController m_FemaleAnmt;

		/// ------------------------------------------------
		/// <summary>
		/// 顔のAnimator
		/// </summary>
		public Animator GetHeadAnmt
		{
			get{ return m_HeadAnmt; }
		}

		void Start () {
		}
		
		void Update () {
		}

		/// <summary>
		/// 事前モデル変更開始処理.
		/// </summary>
		public void OnModelSetupPreEnd()
		{
			// Setup stops only when both controllers are missing. If just one is set, the other
			// gender's model can be given a null controller.
			if( null == m_MaleAnmt &&
				null == m_FemaleAnmt ){
				AppDebug.Debug.LogError( "animator is null : " + this.gameObject );
				return;
			}

			//----------------------------------------

			ChrModelCtrl chrMdlCtrl = GetComponentInChildren<ChrModelCtrl>(true);

			//----------------------------------------

			Transform trModel = transform.Find("model/MergeMesh");

			if(trModel != null )
			{
				SkinnedMeshRenderer[] smr_list = trModel.GetComponentsInChildren<SkinnedMeshRenderer>();

				if(smr_list != null )
				{
					//----------------------------------------

					for(int i=0;i<smr_list.Length;i++)
					{
						// Only the first mesh whose name contains this text is used, and all of
						// its blend shape weights are reset to 0.
						if(smr_list[i].name.Contains("face__Pt"))
						{
							m_Face = smr_list[i].transform;

							for(int j=0;j<smr_list[i].sharedMesh.blendShapeCount;j++)
							{
								smr_list[i].SetBlendShapeWeight(j,0.0f);
							}
							break;
						}
					}

					//----------------------------------------

					if( m_Face != null )
					{
						m_HeadAnmt = m_Face.GetComponent<Animator>();

						if(m_HeadAnmt == null )
						{
							m_HeadAnmt = m_Face.gameObject.AddComponent<Animator>();
						}

						// With no ChrModelCtrl, or with any gender other than female, the male
						// controller is used.
						if( null != chrMdlCtrl && chrMdlCtrl.Gender == ChrDefine.eGender.FEMALE ){
							m_HeadAnmt.runtimeAnimatorController = m_FemaleAnmt;
						}else{
							m_HeadAnmt.runtimeAnimatorController = m_MaleAnmt;
						}
					}

					//----------------------------------------
				}
			}
			
		}

		/// <summary>
		/// モデル切り替え完了.
		/// </summary>
		public void OnModelSetupEnd()
		{
		}

		/// ------------------------------------------------
		/// <summary>
		/// アニメーションリクエスト
		/// </summary>
		public void ReqFaceAnim( string stateName, float inter = 0.0f ){
			if( null == m_HeadAnmt ){
				AppDebug.Debug.LogWarning ("m_HeadAnmt not found : " + this.gameObject);
				return;
			}

			// During a transition on layer 0, the requested blend time is dropped and the state is
			// played immediately.
			if( m_HeadAnmt.IsInTransition(0) ){
				inter = 0.0f;
			}

			if( inter > 0.0f ){
				m_HeadAnmt.CrossFadeInFixedTime( stateName, inter );
			}else{
				m_HeadAnmt.PlayInFixedTime( stateName );
			}
		}

	}

}
