/*
 * Routes up to three touches, by fingerId 0 to 2, into per-finger slots of m_output and
 * m_outputPoint, which getFlickPow displays. On a finger's first held frame it raycasts from the
 * main camera. A hit on the main character on layer 9 attaches a getTapFlick to classify the
 * gesture, another layer-9 character is marked lock-on (code 10), a layer-8 hit is marked as map,
 * and other hits or misses reset the slot to (-1, -1). When the finger lifts, or all touches end,
 * its getTapFlick is flagged to write its result and remove itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static App.ChrDefine;
using App.CrossPlatformInput;
using AppDebug;
using Debug = AppDebug.Debug;




namespace App {
	public class tapCheker : MonoBehaviour {

		public enum objType{
			defalut,
			characterSelf,
			characterTarget,
			map
		}

		public bool m_TouchPad;//タッチパッド、マウスモード

		public int m_FingerID;//フリックの処理用 どのフレームか判別用

		public bool[] tapCheck = new bool[3];//フレーム消灯時にどのような処理をしたか
		public getTapFlick[] m_Flick = new getTapFlick[3];//フリックコンポーネント
		/// <summary>
		/// x holds the gesture code and y the flick speed; -1 in both means nothing is recorded.
		/// </summary>
		public Vector2[] m_output = new Vector2[3];//tap、フリック情報
		public Vector3[] m_outputPoint = new Vector3[3];//ロックオンタップ時のワールド座標
		public float maxRange = 1000;//ワールド座標のzの最大値
		[HideInInspector]
		public GameObject m_LockOnEffect;//ロックオン時に出すエフェクト
		public GameObject tempItem;
		GameObject m_PointAimEffect;//エフェクト　未実装
		public objType[] m_objType = new objType[3];//オブジェクト判定枠
		public bool LockTap;//ロックオンフラグ
		public bool m_useMoveCrouchEnd;//屈むキー押下後の処理　未実装
		public bool m_useTapCrouch;//しゃがみタップ時のジャンプ不許可フラグ
		public bool m_useFlicJump;//上フリック時に強制ジャンプ中のフラグ
		public bool m_useJoyPadCrouch;//しゃがみジョイパッド中のフラグ
		public bool m_useJoyPadJump;//ジャンプジョイパッド中のフラグ
		public bool m_useDummyStamina;//スタミナを回復するフラグ(デバッグで解除できる)

		public GameObject m_SkillSelect;//解析用
		public GameObject m_BimSelect;//解析用
		public GameObject m_BimCompose;//解析用
		int m_count;//指の数

		Touch m_touch;//タッチデータ
		Ray m_Ray;//レイ判定
		RaycastHit m_RayHit = new RaycastHit();//レイ結果

		bool reSetPos;//移動シーン時のワールド座標リセット

		void Awake () {

		}

		public void ChangeDummyStamina() {
			if(m_useDummyStamina){
				m_useDummyStamina = false;
			}else{
				m_useDummyStamina = true;
			}
		}

		void ResetAll(){//情報リセット
			for(int i = 0; i < m_output.Length; ++i){
				m_output[i] = new Vector2(-1,-1);
				m_outputPoint[i] = Vector3.zero;
			}
		}

		void Reset(int FingerID){//情報リセット
			m_output[FingerID] = new Vector2(-1,-1);
			m_outputPoint[FingerID] = Vector3.zero;
		}

		void RockOn(int FingerID){//ロックオン
			Debug.Log("lockon");
			tapCheck[m_FingerID] = true;
			m_output[FingerID] = new Vector2(10,-1);
		}

		/// <summary>
		/// Stores code 11 with the hit point, caps z at maxRange, and moves tempItem to that point
		/// when tempItem is set.
		/// </summary>
		void MapTap(int FingerID, Vector3 point){//ポイント指定
			m_output[FingerID] = new Vector2(11,-1);
			m_outputPoint[FingerID] = point;
			if(m_outputPoint[FingerID].z > maxRange) m_outputPoint[FingerID].z = maxRange;
			if(tempItem){
				tempItem.transform.position = m_outputPoint[FingerID];
			}
		}

		/// <summary>
		/// Without a main camera, m_Ray keeps the ray from the previous touch.
		/// </summary>
		void GetRay() {
			if(!Camera.main) return;
			m_Ray = Camera.main.ScreenPointToRay(new Vector3(m_touch.position.x, m_touch.position.y, 0));
		}

		/// <summary>
		/// Destroys the lock-on effect and clears the lock-on target of every Player-tagged object
		/// that has a Character, except the camera target.
		/// </summary>
		public void UnLock() {//ロック解除 
			if(m_LockOnEffect){
				Destroy(m_LockOnEffect);
			}
			GameObject[] objs = GameObject.FindGameObjectsWithTag("Player");
			foreach(GameObject obj in objs){
				if(!obj.GetComponent<Character>()){
					continue;

				}
				if(obj != LocalSystem<CharacterManager>.Instance.CameraTarget.gameObject){
					obj.GetComponent<Character>().LockonTarget.ClearTarget();
				}
			}
		}
		
		public void TapLockEvent() {
			StartCoroutine("goLockEvent");
		}

		/// <summary>
		/// LockTap stays true for one frame, because yield return 0 resumes on the next frame.
		/// During that frame, new touches skip their raycast in Update.
		/// </summary>
		IEnumerator goLockEvent() {//1フレーム後にフラグ解除
			LockTap = true;
			yield return 0;
			TapUnLockEvent();
		}
		
		public void TapUnLockEvent() {//フラグ解除
			LockTap = false;
		}

		public void BimWindowClose(){
			GameObject close = GameObject.Find("BimSelect");
			if(null == close){ return; }
			ToggleAnimation _closeToggle = close.GetComponent<ToggleAnimation>();
			if(_closeToggle.m_AcriveCheck.activeSelf){
				_closeToggle.CloseOnly();
			}
		}

		/// <summary>
		/// Closes whichever of the three panels is open. check is never changed, so the method
		/// returns false.
		/// </summary>
		bool Skill_BimWindowCheck() {//解析用
			bool check = false;
			if(m_SkillSelect.GetComponent<ToggleAnimation>().m_AcriveCheck.activeSelf)
			{			
				m_SkillSelect.GetComponent<ToggleAnimation>().CloseOnly();
			}
			if(m_BimSelect.GetComponent<ToggleAnimation>().m_AcriveCheck.activeSelf){
				m_BimSelect.GetComponent<ToggleAnimation>().CloseOnly();
			}
			if(m_BimCompose.GetComponent<ToggleAnimation>().m_AcriveCheck.activeSelf){
				m_BimCompose.GetComponent<ToggleAnimation>().CloseOnly();
			}
			return check;
		}

		void Update () {
			m_count = Input.touchCount;
			// With no touches, every slot's flag is cleared and each live getTapFlick is told to
			// finish, so its result lands in m_output on its next Update.
			if(0 == m_count){//フレーム消灯中
				for(int i = 0; i < tapCheck.Length; ++i){
					if(tapCheck[i]){
						tapCheck[i] = false;
					}
					if(m_Flick[i] != null){//getTapFlickをパージ
						m_Flick[i].m_delCheck = true;
					}
					m_FingerID = -1;
				}
			}else{//フレーム継続中
				for(int i = 0; i < m_count; ++i){
					// Stops only after the fifth touch; a touch whose fingerId falls outside the
					// three-slot arrays is skipped.
					if(i > 3){//管理対象外
						return;
					}
					m_touch = Input.GetTouch(i);
					if(m_touch.fingerId >= tapCheck.Length){//管理対象外
						continue;
					}
					// m_FingerID is pointed at the touch being processed, so the arrays below are
					// indexed by that touch's fingerId.
					if(m_FingerID == -1 || m_FingerID != m_touch.fingerId){
						m_FingerID = m_touch.fingerId;
					}
					if(m_FingerID == m_touch.fingerId){
						// Setting m_FingerID to -1 lets the next touch in the loop take it over.
						if(m_touch.phase == TouchPhase.Ended || m_touch.phase == TouchPhase.Canceled){//フレーム消灯時
							tapCheck[m_FingerID] = false;
							if(m_Flick[m_FingerID] != null){
								m_Flick[m_FingerID].m_delCheck = true;
							}
							m_FingerID = -1;
						}else if(tapCheck[m_FingerID] == false){//フレーム継続中(ロックオン又はフリック検出用)
							tapCheck[m_FingerID] = true;
							// Returning here, as at the other returns, ends Update for the
							// remaining touches of this frame as well.
							if(LockTap){//ロックオン中
								return;
							}
							bool uGuiTouch = Skill_BimWindowCheck();
							if(uGuiTouch){//UGuiを押下したら
								return;
							}
							reSetPos = false;
							GetRay();
							if (Physics.Raycast(m_Ray, out m_RayHit)){
								switch(m_RayHit.collider.gameObject.layer){
								case 9:
									m_objType[m_FingerID] = objType.characterSelf;
									if(LocalSystem<CharacterManager>.Instance.IsMainChr(m_RayHit.collider.gameObject)){
										// The new getTapFlick reads the touch by this fingerId and
										// takes the character's Animator for its crouch check.
										getTapFlick nowFlick = gameObject.AddComponent<getTapFlick>();
										m_Flick[m_FingerID] = nowFlick;
										nowFlick.m_FingerID = m_FingerID;
										nowFlick.m_TouchPad = m_TouchPad;
										nowFlick.m_Animator = m_RayHit.collider.gameObject.GetComponent<Animator>();
										tapCheck[m_FingerID] = true;
									}else{
										RockOn(m_FingerID);
									}
									break;
								case 8:
									m_objType[m_FingerID] = objType.map;
									break;
								default:
									m_objType[m_FingerID] = objType.defalut;
									// Resetting to (-1, -1) makes getFlickPow show "none".
									Reset(m_FingerID);
									break;
								}
							}else{
								Reset(m_FingerID);
							}
						}else if(reSetPos == true){
							// Only a hit on layer 5 records a map point here.
							GetRay();
							if (Physics.Raycast(m_Ray, out m_RayHit)){
								switch(m_RayHit.collider.gameObject.layer){
								case 5:
									MapTap(m_FingerID, m_RayHit.point);
									break;
								}
							}
						}
					}
				}
			}
		}
	}
}
