/*
 * Spawns a burst of point particles at a position and flies each one to the main character's left
 * hand, then plays an arrival effect and sound there. CreateEffect sets the position, type and
 * count, then calls goGenerate. goGenerate makes one start effect plus one particle per count, and
 * each particle gets its own MovePoint coroutine. All coroutines share the hand transform and
 * character core, which getMoveTarget looks up the first time they are needed. The chip or data
 * type picks the effect and sound names at every stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AppDebug;

namespace App
{
	public class PointEffectCtrl : MonoBehaviour
	{
		public enum GetEftType
		{
			Chip = 0,
			CData,
		}

		/// <summary>
		/// m_movePow is the starting forward speed once a particle homes in, and m_movePowAdd
		/// multiplies it each frame. m_delTimer is the number of seconds a particle may fly,
		/// counted across both movement phases, before it is made to finish.
		/// </summary>
		public float m_movePow;
		public float m_movePowAdd;
		public float m_delTimer;
		public GetEftType getType = GetEftType.CData;
		public Vector2 m_XZrange = new Vector2(-2, 2);
		public Vector2 m_Yrange = new Vector2(2, 5);
		/// <summary>
		/// m_AttenuationRate multiplies the X and Z drift once per frame. m_AttenuationY is taken
		/// off the vertical speed each frame while falling, and m_returnY is the vertical speed at
		/// which the particle turns toward the target.
		/// </summary>
		public float m_AttenuationRate = 0.8f;
		public float m_AttenuationY = 0.95f;
		public float m_returnY = -0.5f;
		/// <summary>
		/// m_rotPow scales the Slerp step toward the target; in the final homing loop it grows by
		/// m_rotPowAdd per second.
		/// </summary>
		public float m_rotPow = 0.5f;
		public float m_rotPowAdd = 5.0f;

		public int m_CrateCount = 10;

		private Transform m_MoveTarget;
		private CharacterCore m_ChrCore;
		private SoundCtrl m_SoundCtrl = null;

		private void Awake()
		{
			// Added here so ReqSound has a player; ReqSound returns an empty SoundPlayBack when it
			// is missing.
			m_SoundCtrl = gameObject.AddComponent<SoundCtrl>();
		}

		public void CreateEffect(Vector3 pos, GetEftType type, int createCnt)
		{
			transform.position = pos;
			getType = type;
			m_CrateCount = createCnt;
			goGenerate();
		}

		public void goGenerate()
		{
			GameObject obj = null;
			if (getType == GetEftType.CData)
			{
				var eft = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("eft_getPoint_GetCData", null);
				eft.Life = 0.9f;
				obj = eft.gameObject;
			}
			else
			{
				var eft = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("eft_getPoint_GetChip", null);
				eft.Life = 0.9f;
				obj = eft.gameObject;
			}
			obj.transform.position = gameObject.transform.position;
			obj.SetActive(true);
			obj.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);

			// Creation stops at the first null effect, so fewer than m_CrateCount particles may be
			// launched.
			for (int i = 0; i < m_CrateCount; i++)
			{
				GameObject tgtObj = null;
				if (getType == GetEftType.CData)
				{
					var eft = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("eft_getPoint_CData", null);
					if (null == eft)
						break;
					// The particle's Life stays at -1 until MovePoint sets it to 0.01 after the
					// flight ends.
					eft.Life = -1.0f;
					tgtObj = eft.gameObject;
				}
				else
				{
					var eft = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("eft_getPoint_Chip", null);
					if (null == eft)
						break;
					eft.Life = -1.0f;
					tgtObj = eft.gameObject;
				}
				tgtObj.transform.position = transform.position;
				tgtObj.SetActive(true);

				// Passing the coroutine name as a string lets the transform go in as its one
				// argument; the coroutines run on this component and stop if it is destroyed or
				// its object is deactivated.
				StartCoroutine("MovePoint", tgtObj.transform);
			}

		}

		/// <summary>
		/// Caches the main character's CharacterCore and its left-hand bone transform. m_MoveTarget
		/// stays null when there is no character manager, no main character, no animator or no such
		/// bone.
		/// </summary>
		private void getMoveTarget()
		{
			if(null == LocalSystem<CharacterManager>.Instance)
			{
				// TipsTrainingでは、キャラマネージャが生成されない。
				return;
			}

			var main = LocalSystem<CharacterManager>.Instance.MainCharacter;

			if (main != null)
			{
				m_ChrCore = main.GetComponent<CharacterCore>();
				if (null != m_ChrCore.Anmt)
				{
					Transform waistBone = m_ChrCore.Anmt.GetBoneTransform(HumanBodyBones.LeftHand);

					if (null != waistBone)
					{
						m_MoveTarget = waistBone.gameObject.transform;
					}
				}
			}
		}

		private IEnumerator MovePoint(Transform trans)
		{
			// Each particle retries the lookup until a target is found; if there is still none,
			// the particle is destroyed and never reaches the end effect.
			if (m_MoveTarget == null)
			{
				getMoveTarget();
			}
			if (m_MoveTarget == null)
			{
				Destroy(trans.gameObject);
				yield break;
			}
			float delTimer = m_delTimer;
			float rotPow = this.m_rotPow;
			float movePow = this.m_movePow;
			// With the default ranges, X and Z start in -2..2 and Y in 2..5.
			float Xpow = Random.Range(m_XZrange.x, m_XZrange.y);
			float Ypow = Random.Range(m_Yrange.x, m_Yrange.y);
			float Zpow = Random.Range(m_XZrange.x, m_XZrange.y);
			bool change = false;	// 目標地点と行動を変えるフラグ
			while (trans != null)
			{
				// Trace with Ypow 3 and m_AttenuationY 0.95: Ypow goes 2.05, 1.1, 0.15, -0.8. On
				// that fourth frame -0.8 is below -0.5, so the particle faces the hand and change
				// is set. Ypow then rises by 0.475 per frame, and the loop leaves once Ypow is
				// above zero, the particle is within 0.3 units, or the timer runs out.
				if (delTimer < 0.0f)
					break;

				Xpow *= m_AttenuationRate;

				if (change == false)
				{
					Ypow -= m_AttenuationY;
					if (Ypow < m_returnY)
					{
						trans.LookAt(m_MoveTarget.position);
						change = true;
					}
				}
				else
				{
					Ypow += m_AttenuationY * 0.5f;
					if (Ypow > 0)
						break;
				}
				Zpow *= m_AttenuationRate;

				if (change)
				{
					Quaternion targetRotation = Quaternion.LookRotation(m_MoveTarget.position - trans.position);
					trans.rotation = Quaternion.Slerp(trans.rotation, targetRotation, Time.deltaTime * rotPow);
					movePow *= m_movePowAdd;
					trans.Translate(Vector3.forward * Time.deltaTime * movePow);
					trans.position += new Vector3(Xpow * Time.deltaTime, Ypow * Time.deltaTime, Zpow * Time.deltaTime);
					float distance = Vector3.Distance(trans.position, m_MoveTarget.position);
					if (distance < 0.3f)
						break;
				}
				else
				{
					trans.position += new Vector3(Xpow * Time.deltaTime, Ypow * Time.deltaTime, Zpow * Time.deltaTime);
				}

				delTimer -= Time.deltaTime;
				yield return 0;
			}
			// Pure homing: the turn rate grows each second, and speed is multiplied until it
			// reaches 10. The loop ends within 0.3 units of the target or when delTimer is spent.
			while (trans != null)
			{
				Quaternion targetRotation = Quaternion.LookRotation(m_MoveTarget.position - trans.position);
				trans.rotation = Quaternion.Slerp(trans.rotation, targetRotation, Time.deltaTime * rotPow);
				trans.Translate(Vector3.forward * Time.deltaTime * movePow);
				float distance = Vector3.Distance(trans.position, m_MoveTarget.position);

				if (distance < 0.3f || delTimer < 0.0f)
					break;
				rotPow += m_rotPowAdd * Time.deltaTime;
				if (movePow < 10.0f)
				{
					movePow *= m_movePowAdd;
				}
				delTimer -= Time.deltaTime;
				yield return 0;
			}

			// Reached after either loop ends, including on timeout, so the arrival effect and
			// sound play even if the particle never got close.
			GameObject destroy = null;
			if (getType == GetEftType.CData)
			{
				var eft = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("eft_getPoint_EndCData", null);
				eft.Life = 0.9f;
				destroy = eft.gameObject;
				ReqSound("CDataGet");
			}
			else
			{
				var eft = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("eft_getPoint_EndChip", null);
				eft.Life = 0.9f;
				destroy = eft.gameObject;
				ReqSound("ChipGet");
			}
			// The end effect is parented to the left-hand bone at zero local position, so it plays
			// on the hand.
			if(null != m_ChrCore)
			{
				m_ChrCore.AttachToBone(HumanBodyBones.LeftHand, destroy);
				destroy.transform.localPosition = Vector3.zero;
				destroy.SetActive(true);
			}
			else
			{
				Destroy(destroy);
			}


			// Setting Life to 0.01 on the particle's ParticleControl ends the particle that was
			// left at -1 when created.
			trans.GetComponent<ParticleControl>().Life = 0.01f;

			yield break;
		}

		/// <summary>
		/// サウンド再生リクエスト
		/// </summary>
		/// <param name="index">再生するサウンドの名前</param>
		public SoundPlayBack ReqSound(string index)
		{
			// Callers always receive a SoundPlayBack: an empty one when there is no player or no
			// name.
			if (null == m_SoundCtrl)
			{
				return new SoundPlayBack();
			}

			if (string.IsNullOrEmpty(index))
			{
				AppDebug.Debug.LogWarning("ReqSound index is null");
				return new SoundPlayBack();
			}

			return m_SoundCtrl.ReqSE(index);
		}

	}

}
