/*
 * Classifies one finger's gesture as a tap or a flick and reports it once. tapCheker adds this
 * component when a touch first lands on the main character, sets m_FingerID, and sets m_delCheck
 * when that finger lifts. Until then, Update samples the finger position every m_checkLength
 * seconds into newest-first lists capped at m_checkCount entries. On the next Update after
 * release, OutputResult turns those samples into a speed and direction, writes (code, speed) into
 * tapCheker.m_output and removes this component.
 */
using UnityEngine;
using System.Collections.Generic;
using App.CrossPlatformInput;
using AppDebug;
using static App.ChrDefine;
using Debug = AppDebug.Debug;


namespace App {
	public class getTapFlick : MonoBehaviour {
		public bool m_TouchPad;//タッチパッド、マウスモード
		public bool m_delCheck = false;
		public Vector2 m_basePoint = Vector2.zero;
		public Vector2 m_topPoint = Vector2.zero;
		public List<Vector2>m_CountMove = new List<Vector2>(){};//一定フレーム内の座標保存用
		public List<float> m_CountTime = new List<float>(){};//一定時間内の座標保存用
		public float m_moveTime = 0;

		public float m_checkLength = 0.033f;//リストへ座標を何秒ごとに追加するか(秒)
		public int m_checkCount = 3;//何フレーム分の座標を保存するか
		public int m_count = 0;
		public int m_tapCount = 0;

		public Vector3 m_wpos;//スクリーン座標をワールド座標変換
		Touch m_touch;//タップデータ

		public float m_totalDistance;
		public float m_totalTime;
		public float m_total;
		public Vector3 m_CountMove_min;//最低値
		public Vector3 m_CountMove_max;//最高値

		public int m_FingerID;//フリックの処理用

		public float m_flickPow = 0.75f;//フリック時の強さ
		public float m_tapMuve = 0.5f;//タップ時の強さ

		float m_totalTimer = 0;//フリックの処理用。fixedUpdateとUpdateのタイマー処理がズレるため
		float timer = 0;//フリックの処理用

		public Animator m_Animator;//キャラが屈んでいるか

		/// <summary>
		/// Speed is the distance between the newest and oldest samples, in screen-normalised units,
		/// divided by the summed sample intervals. For example, a 0.1 move over three stored 0.04 s
		/// intervals gives 0.1 / 0.12 ≈ 0.83, which is above m_flickPow 0.75, so it is a flick. A
		/// speed under m_tapMuve with less than 0.3 s of holding is a tap, and anything else stays
		/// code 0.
		/// </summary>
		void OutputResult() {//フリック計算
			float num = 0;

			if(m_CountMove.Count > 0){
				int num_max = m_CountMove.Count-1;
				m_CountMove_min = new Vector3(m_CountMove[0].x/Screen.width, m_CountMove[0].y/Screen.height, 0);
				m_CountMove_max = new Vector3(m_CountMove[num_max].x/Screen.width, m_CountMove[num_max].y/Screen.height, 0);
				m_totalDistance = Vector3.Distance(m_CountMove_min, m_CountMove_max);//フリック移動距離を求める
				m_totalTime = 0;
				foreach(float i in m_CountTime){//フリック時間を求める
					m_totalTime += i;
				}
				m_total = m_totalDistance / m_totalTime;//移動距離/時間　フリックのスピードを求める
				if(m_total > m_flickPow){//スピードが設定値より速い
					// Index 0 is the newest sample, so this is the movement vector, and its larger
					// axis decides the direction code.
					Vector2 flick = new Vector2(m_CountMove[0].x-m_CountMove[num_max].x, m_CountMove[0].y-m_CountMove[num_max].y);
					if(Mathf.Abs(flick.x) > Mathf.Abs(flick.y)){
						if(flick.x > 0){
							Debug.Log("右flick"+flick);
							num = 2;
						}else{
							Debug.Log("左flick"+flick);
							num = 3;
						}
					}else{
						if(flick.y > 0){
							Debug.Log("上flick"+flick);
							num = 4;
							// With m_useFlicJump set, an upward flick presses and releases Jump in
							// the same call.
							if(gameObject.GetComponent<tapCheker>().m_useFlicJump){
								LocalSystem<CrsInputManager>.Instance.SetButtonDown("Jump");
								LocalSystem<CrsInputManager>.Instance.SetButtonUp("Jump");
							}
						}else{
							Debug.Log("下flick"+flick);
							num = 5;
						}
					}
				}else if(m_totalTimer < 0.3f && m_total < m_tapMuve){//スピードが設定値より遅く、時間が0.3未満
					Debug.Log("tap");
					num = 1;
					if(gameObject.GetComponent<tapCheker>().m_useTapCrouch && m_Animator.GetBool(APROP.Crouch)){
						//しゃがみ中のタップもそのまま結果を格納する
					}
				}
			}
			// With no samples, num and m_total stay 0, so the slot reads (0, 0) and is shown as
			// NoType.
			gameObject.GetComponent<tapCheker>().m_output[m_FingerID] = new Vector2(num, m_total);//結果を格納
			Destroy(this);
		}

		void GetPosition(){
			m_wpos = new Vector3(m_touch.position.x, m_touch.position.y, 0);
		}

		void Update () {
			// Writes the result once released, whatever number of samples has been stored.
			if(m_delCheck){
				OutputResult();
			}else{
				// If the finger is not found this frame, m_touch keeps its last value.
				for(int i = 0; i < Input.touchCount; i++){
					if(Input.GetTouch(i).fingerId == m_FingerID){
						m_touch = Input.GetTouch(i);
						break;
					}
				}
				m_totalTimer += Time.deltaTime;
				if(m_tapCount == 0){
					m_tapCount = 1;
					GetPosition();
					m_basePoint = m_wpos;
					m_topPoint = m_wpos;
				}else{
					GetPosition();
					m_topPoint = m_wpos;
				}
				timer += Time.deltaTime;//フレーム間時間を求める
				if(timer > m_checkLength){//リストへ追加する設定値以上なら
					// Inserting at 0 keeps the newest sample first. Removing index m_checkCount
					// drops the oldest once the lists exceed the cap.
					m_CountMove.Insert(0, m_topPoint);
					m_CountTime.Insert(0, timer);
					timer = 0;
					if(m_CountMove.Count > m_checkCount){//リストが設定値以上なら
						m_CountMove.RemoveAt(m_checkCount);
						m_CountTime.RemoveAt(m_checkCount);
					}
				}
			}
		}

	}
}
