/*
 * A pouch slot icon that can be pressed, dragged out to discard its pouch, or tapped to select it.
 * PouchDelete starts a press timer. While the timer runs, Update keeps the icon centred for the
 * first 0.1 s, then makes it follow the pointer, plays the dust icon animation after 0.2 s and
 * sets m_DelCheck after 0.3 s. Change runs on release and stops the timer. If the icon ended far
 * enough from centre, the main character's BimCtrl casts the pouch; otherwise the slot is shown as
 * equipped and its sprite and amount are copied to the target images. Start calls Reset, which
 * caches the main character that Update reads.
 */
using UnityEngine;
using App;
using UnityEngine.UI;
using AppDebug;

namespace App
{
	public class ChangeIcon : MonoBehaviour {
		
		/// <summary>
		/// Index into m_equipIcons, also passed to CastPouch and SetCurrentPouchId.
		/// </summary>
		public int PouchID;
        
		public enum useType
		{
			skill,
			bim
		}
		/// <summary>
		/// Only bim makes Change end with SetCurrentPouchId.
		/// </summary>
		public useType m_useType = useType.skill;
		//↓
		//インスペクタで設定
		public Image m_toImage;
		public Image m_toImage2;
		public Text m_toAmout;
		

		public Image m_fromImage;
		public GameObject m_dustIcon;

		public GameObject m_powUpObj;

		//装備中アイコン
		public GameObject[] m_equipIcons;
		//BG
		public Image[] m_backImage;

		/// <summary>
		/// アイテム個数代入変数
		/// </summary>
		string m_text;

		/// <summary>
		/// アイテム個数を表示するタイミング用
		/// </summary>
		public bool m_useAmout = false;

		//↓

		public testSkillUse m_skillPram;
		public float coolTime;
		public GameObject m_CloseToggle;
		public int m_SkillID = 0;
		public SystemMessageCtrl m_sysMesCtrl = null;


		/// <summary>
		/// Set once a press lasts past 0.3 s; a short-distance release then returns without
		/// reselecting the slot.
		/// </summary>
		public bool m_DelCheck = false;

		/// <summary>
		/// カウント用、押してる間伸びる時間
		/// </summary>
		float m_tapTime = 0f;
		/// <summary>
		/// カウントするか
		/// </summary>
		bool isCount = false;
		/// <summary>
		/// メインキャラクター情報取得用
		/// </summary>
		Character m_MainChr = null;
		// Use this for initialization
		void Start () {
			Reset ();
		}

		/// <summary>
		/// シーンリセット用
		/// </summary>
		public void Reset()
		{
			// If CharacterManager has no main character yet, m_MainChr stays null; Change fetches
			// it again later.
			getMainChr ();
			m_DelCheck = false;
			isCount = false;
			m_tapTime = 0f;
		}

		/// <summary>
		/// メィンキャラ取得
		/// </summary>
		private void getMainChr()
		{
			GameObject tmp = LocalSystem<CharacterManager>.Instance.MainCharacter;
			if (tmp != null) {
				m_MainChr = tmp.GetComponent<Character>();
			}
		}

		public void PouchDelete()
		{
			m_tapTime = 0f;
			// Restarts the count from zero, so every new press goes through the 0.1/0.2/0.3 s
			// steps again.
			isCount = true;
			m_DelCheck = false;
		}

		/// <summary>
		/// camera取得
		/// </summary>
		private void getCamera()
		{
			m_MainCamera = Camera.main;
		}
		/// <summary>
		/// メインカメラ情報取得用
		/// </summary>
		private Camera m_MainCamera = null;
		/// <summary>
		/// 行先カメラ
		/// </summary>
		public Camera m_TargetCamera = null;
		private BimUICtrl m_BimUICtrl = null;

		// Update is called once per frame
		void Update () {
			if (isCount) {
				// While the power-up object is shown, the icon stays centred and the timer does
				// not advance.
				if (m_powUpObj.activeSelf) {
					m_fromImage.rectTransform.localPosition = Vector3.zero;
				} else {
					m_tapTime += Time.deltaTime;
					// During the first 0.1 s the icon stays centred, so a quick tap gives a
					// distance of 0 in Change.
					if (m_tapTime > 0.1f) {
						if (m_tapTime > 0.2f) {
							if(!m_MainChr.Anmt.GetBool(ChrDefine.APROP.IsSynthesize))
							{
								// Starts the dust animation only when the dust Image is not
								// already enabled, so it is not restarted every frame.
								if(!m_dustIcon.GetComponent<Image>().enabled) m_dustIcon.GetComponent<Animator>().Play("DustIcon_start_mot");
							}
						}
						if (m_tapTime > 0.3f) {
							m_DelCheck = true;
						}

						// The frame that finds no cached camera only fetches one and skips the
						// position update.
						if (m_MainCamera == null) {
							getCamera ();
							return;
						}
						Vector2 localPos = Vector2.zero;
						// Converts the pointer into the parent's local space, so localPosition
						// becomes the offset from the slot centre.
						RectTransformUtility.ScreenPointToLocalPointInRectangle (m_fromImage.transform.parent.GetComponent<RectTransform> (), Input.mousePosition, m_TargetCamera, out localPos);
						m_fromImage.rectTransform.localPosition = new Vector3 (localPos.x, localPos.y, 0);
					} else {
						m_fromImage.rectTransform.localPosition = Vector3.zero;
					}
				}
			} else {
				m_fromImage.rectTransform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// アイテム使用確認用関数
		/// </summary>
		public void Change(){
			
			if (null == m_BimUICtrl) {
				BimUICtrl bimui = GetComponentInParent<BimUICtrl> ();
				m_BimUICtrl = bimui;
			}
			// Releases are ignored when there is no parent BimUICtrl or when its strengthen window
			// is open.
			if (null == m_BimUICtrl || m_BimUICtrl.m_strengthenWindow.activeSelf) {
				return;
			}

			// Manhattan distance from centre; for example, an offset of (30, 20) gives 50, which
			// is above 45 and counts as a drag out.
			float sa = Mathf.Abs(m_fromImage.rectTransform.localPosition.x) + 
				Mathf.Abs(m_fromImage.rectTransform.localPosition.y);
			
			isCount = false;
			
			if(m_dustIcon.GetComponent<Image>().enabled) m_dustIcon.GetComponent<Animator>().Play("DustIcon_end_mot");
			
			// The drag-out path returns in every branch, so selection below never runs after a
			// discard attempt.
			if (sa > 45) {
				if (!(bool)m_MainChr || !LocalSystem<CharacterManager>.Instance.IsMainChr(m_MainChr.gameObject)) {
					getMainChr();
				}
				if (!(bool)m_MainChr) {
					return;
				}
				// Casting is blocked while synthesizing; a system message is shown instead if a
				// controller is set.
				if(!m_MainChr.Anmt.GetBool(ChrDefine.APROP.IsSynthesize))
				{
					BimCtrl bimCtrl = m_MainChr.GetBimCtrl;
					bimCtrl.CastPouch(PouchID, false);
				}else{
					if(m_sysMesCtrl!=null){
						m_sysMesCtrl.customMessage = "合成中はBIMを\n捨てられません";
						m_sysMesCtrl.goMessageTime(-2); //2でお知らせ最上段
					}

				}
				return;
			}

			// 削除チェックされてる場合は再表示しない
			if( m_DelCheck ){
                return;
			}

			if (!(bool)m_MainChr) {
				getMainChr();
			}
			// Fetches the character again if the cached one is no longer the main character.
			if (!LocalSystem<CharacterManager>.Instance.IsMainChr(m_MainChr.gameObject)) {
				getMainChr();
			}

			int count = 0;
			// count follows the foreach index, so m_backImage[count] pairs with each icon; the
			// icon at PouchID is activated and tinted green, and the others are hidden and reset
			// to white.
			foreach( GameObject equipIcon in m_equipIcons )
			{
				AppDebug.Debug.Log(count);
				if (equipIcon == m_equipIcons [PouchID]) {
					if (!equipIcon.activeSelf) {
						equipIcon.SetActive(true);
					}

					m_backImage[count].color = new Color(0f,0.8f,0.1f,1f);

					//もしアイテムなら　
					if(m_useAmout){
						// Reads a sibling "Amount" Text; when m_useAmout is false, m_text keeps
						// its previous value.
						m_text = equipIcon.transform.parent.transform.Find("Amount").GetComponent<Text>().text;
					}

				} else {
					equipIcon.SetActive(false);
					m_backImage[count].color = Color.white;
				}
				count++;
			}
			if (m_toImage) {
				m_toImage.sprite = m_fromImage.sprite;
			}
			if (m_toImage2) {
				m_toImage2.sprite = m_fromImage.sprite;
			}
			if (m_toAmout) {
				m_toAmout.text = m_text;
			}

			//使用時のエフェクト用のアニメーション
			m_toImage.transform.parent.GetComponent<Animator>().Play("BimCtrl_Set_mot",0,0);

			m_CloseToggle.GetComponent<ToggleAnimation>().CloseOnly();

			if (m_useType == useType.bim)
			{
				m_MainChr.GetBimCtrl.SetCurrentPouchId(PouchID);
			}
		}
	}
}
