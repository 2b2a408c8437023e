/*
 * Reads the local player's input each frame into one reused ChrBehaviour and hands it to the
 * Character, first through NetSetChara and then through Move. When online and the PhotonView
 * belongs to another player, the component adds SyncControl and disables itself, so remote copies
 * are never driven by this machine's input. Movement is built relative to the camera, or to the
 * world axes when no camera exists.
 */
using UnityEngine;
using App.CrossPlatformInput;

namespace App
{
	/// <summary>
	/// Update calls m_Character without a null check, so this attribute ensures the Character
	/// component is present.
	/// </summary>
	[RequireComponent(typeof(Character))]
	public class UserControl : MonoBehaviour
	{
		Character m_Character;
		Transform m_Cam;                  // カメラの参照
		private PhotonView m_PV;
		ChrBehaviour m_ChrBehaviour = new ChrBehaviour();

		void Start()
		{
			if(PUNUtil.IsOnline())
			{
				m_PV = PhotonView.Get(this);
				if (m_PV != null && !m_PV.isMine)
				{
					this.gameObject.AddComponent<SyncControl>();
					// A disabled MonoBehaviour gets no Update calls, so input reading stops here
					// for remote characters.
					this.enabled = false;
				}
			}

			m_Character = GetComponent<Character>();
		}

		void Update()
		{
			// Because clearing comes first, the character still receives a neutral behaviour on
			// frames where input is invalid.
			m_ChrBehaviour.Clear();

			if (!CharacterManager.Instance.IsInvalidInput)
			{
				//カメラ
				if (Camera.main != null)
				{
					// This is re-read each frame to follow changes of main camera; if Camera.main
					// becomes null, m_Cam keeps the last camera it had.
					m_Cam = Camera.main.transform;
				}

				m_ChrBehaviour.m_Jump = CrsInputManager.Instance.GetButtonDown("Jump");

				//  横・前方向への移動を取得
				float h = CrsInputManager.Instance.GetAxis("Horizontal");
				float v = CrsInputManager.Instance.GetAxis("Vertical");

				m_ChrBehaviour.m_Vertical = v;

				//カメラ操作
				float aimHorizontal = CrsInputManager.Instance.GetAxis("AimX");
				float aimVertical = CrsInputManager.Instance.GetAxis("AimY");

				//反転
				if(CameraManager.Instance.GetUpDownReverse())
				{
					aimVertical *= -1.0f;
				}

				if(CameraManager.Instance.GetLRReverse())
				{
					aimHorizontal *= -1.0f;
				}

				m_ChrBehaviour.m_AimCamHorizontal = aimHorizontal;
				m_ChrBehaviour.m_AimCamVertical = aimVertical;

				if (m_Cam != null)
				{
					m_ChrBehaviour.m_CamForward = m_Cam.forward;
					m_ChrBehaviour.m_CamRight = m_Cam.right;
				}

				
				//移動量
				if (m_Cam != null)
				{
					// Dropping Y and normalizing keeps movement flat and full length when the
					// camera pitches; forward (0, 0.6, 0.8) becomes (0, 0, 1).
					Vector3 camForward = Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized;
					m_ChrBehaviour.m_Move = v * camForward + h * m_Cam.right;
				}
				else
				{
					m_ChrBehaviour.m_Move = v * Vector3.forward + h * Vector3.right;
				}

				m_ChrBehaviour.m_Throw = CrsInputManager.Instance.GetButton("Throw");
				m_ChrBehaviour.m_ThrowDown = CrsInputManager.Instance.GetButtonDown("Throw");

				m_ChrBehaviour.m_NearThrow = CrsInputManager.Instance.GetButtonDown("NearThrow");

				m_ChrBehaviour.m_Cancel = CrsInputManager.Instance.GetButtonDown("Cancel");

				//探索
				m_ChrBehaviour.m_Radar = CrsInputManager.Instance.GetButtonDown("Search");
				m_ChrBehaviour.m_SRadar = CrsInputManager.Instance.GetButtonDown("SSearch");

				//近接
				m_ChrBehaviour.m_NearAttack = CrsInputManager.Instance.GetButtonDown("NearAttack");

				//ギミック
				m_ChrBehaviour.m_UseGimmick = CrsInputManager.Instance.GetButtonDown("UseGimmick");

				m_ChrBehaviour.m_Escape = CrsInputManager.Instance.GetButtonDown("Escape");

				m_ChrBehaviour.m_GetReliefGoods = CrsInputManager.Instance.GetButtonDown("GetReliefGoods");

				// This flag comes from the character's synthesis controller, not from a button.
				m_ChrBehaviour.m_Synthesize = m_Character.GetSynthMatCtrl.IsReqBehaviour;

				//スキルボタン関連
				m_ChrBehaviour.m_Skill1 = CrsInputManager.Instance.GetButtonDown("Skill1");
				m_ChrBehaviour.m_Skill2 = CrsInputManager.Instance.GetButtonDown("Skill2");
				m_ChrBehaviour.m_Skill3 = CrsInputManager.Instance.GetButtonDown("Skill3");
				m_ChrBehaviour.m_Skill4 = CrsInputManager.Instance.GetButtonDown("Skill4");
			}

			m_Character.NetSetChara(m_ChrBehaviour);
			m_Character.Move(m_ChrBehaviour);
		}
	}
}
