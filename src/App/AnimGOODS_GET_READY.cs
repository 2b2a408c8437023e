/*
 * Runs a character's approach to relief goods and its hold on them as a three-step animation that
 * Exec drives each frame. Init resets timers and sound handles, sets a flag on the owner, and
 * zeroes movement parameters. Exec drops to IDLE when the manager or goods are missing; otherwise
 * it reads the goods' claim result and moves from CHECK through REVISION to GET. Revision turns
 * the owner toward the goods and marks them as being taken. Destroy sends a cancel request to the
 * manager and stops the release sound, whichever step the animation reached.
 */
using UnityEngine;

namespace App
{
	/// <summary>
	/// ハマーパック取得用アニメーション.
	/// </summary>
	public class AnimGOODS_GET_READY : AnimBase
	{
		//==============================================================
		// 定数定義.
		//==============================================================
		//! ステップ
		private enum STEP
		{
			//! チェック.
			CHECK = 0,
			//! 修正.
			REVISION,
			//! 取得中.
			GET
		};

		//! 修正にかかる時間
		private const float	REVISION_TIME	= 1.5f;
		/// <summary>
		/// Distance at which Revision counts the character as arrived; REVISION_TIME caps the same
		/// step, so whichever is met first ends it.
		/// </summary>
		private const float REVISION_RADIUS = 1.5f;
		/// <summary>
		/// Seconds spent in GET before the voice is requested.
		/// </summary>
		private const float VOICE_WAIT = 3f;

		//==============================================================
		// 変数定義.
		//==============================================================
		private ChrBehaviour			m_ChrBehaviour	= null;
		/// <summary>
		/// Time spent in CHECK while the claim is pending; at 5 seconds the animation falls back to
		/// IDLE.
		/// </summary>
		private float					m_TimeOutTimer		= 0f;
		private float mRevisionTimer = 0f;
		private SoundPlayBack m_ReleaseSE;
		private SoundPlayBack m_ReleaseVoice;
		private float m_VoiceWaitTimer;
		/// <summary>
		/// Set once the voice has been requested, so GET asks for it only once per run.
		/// </summary>
		private bool m_ReqVoice;

		//==============================================================
		// 関数宣言.
		//==============================================================
		/// <summary>
		/// アニメNoの取得.
		/// </summary>
		public override eANIMNO getAnimNo() { return eANIMNO.GOODS_GET_READY; }

		/// <summary>
		/// アニメ開始処理.
		/// </summary>
		public override void		Init()
		{
			//---------------------------------------------.
			// 親処理開始.
			//---------------------------------------------.
			base.Init();

			//---------------------------------------------.
			// メンバ処理.
			//---------------------------------------------.
			m_TimeOutTimer		= 0f;
			mRevisionTimer = 0f;
			m_VoiceWaitTimer = 0f;
			m_ReqVoice = false;
			// Reset so a handle from an earlier run is not carried over; Destroy calls Stop on
			// m_ReleaseSE at any step.
			m_ReleaseSE = default(SoundPlayBack);
			m_ReleaseVoice = default(SoundPlayBack);

			// This flag stays set until CHECK sees a result of 1 and clears it.
			Utility.orFLAG(ref Owner.m_NotF, 33554432u);

			Owner.SET_ACTION_ANMF(258u);
			Owner.Anmt.SetFloat(ChrDefine.APROP.Forward, 0);
			Owner.Anmt.SetFloat(ChrDefine.APROP.Turn, 0);
			Owner.Anmt.SetFloat(ChrDefine.APROP.Moving, 0f);
			Owner.SET_NDMGTIMER(0f);

			// Cached for the m_Cancel checks in Exec.
			m_ChrBehaviour		= Owner.Behaviour as ChrBehaviour;
		}
		
		/// <summary>
		/// アニメ実行から終了.
		/// </summary>
		public override void Exec()
		{
			//---------------------------------------------.
			// 親処理.
			//---------------------------------------------.
			base.Exec();

			// Both guards run before the step switch, so missing data ends the animation from any
			// step.
			if ( null == LocalSystem<ReliefGoodsManager>.Instance )
			{
				Owner.AnimReq(eANIMNO.IDLE);
				return;
			}

			ReliefGoods goods = LocalSystem<ReliefGoodsManager>.Instance.GetReliefGoods( Owner.GettingGoodsId );
			if( null == goods )
			{
				Owner.AnimReq(eANIMNO.IDLE);
				return;
			}

			// Read once per frame and used by every step: 1 means the claim was accepted, 0
			// refused, and -1 pending.
			int check = (int)goods.IsGettingMyself(Owner.UniqueId);

			switch ((STEP)AnimStep)
			{
					case STEP.CHECK:		//アイテムを取っているかどうかチェック
				if( null != goods )
				{
					if(check==1){	//状態チェックしてOKならば次へ進む
						Utility.clrFLAG(ref Owner.m_NotF, 33554432u);
						if(!Owner.IsCrouch())	MotionPlay("HumanoidWalk_Goods", 0, 0.2f, 1);			//アニメーション開始
						NextStep(AnimStep + 1);
						Owner.GetTriggerCtrl.SetTrg(SkillDefine.Trigger.ON_GOODS_START);
					}else if(check==0){	//取れなければIDLEへ
						Owner.AnimReq(eANIMNO.IDLE);
					}else if(check==-1){	//確認待ち
							// Example: at 60 fps each frame adds about 0.0167, so roughly 300
							// pending frames pass before IDLE.
							m_TimeOutTimer		+= Time.deltaTime;				//取り直しチェック.
							if ( m_TimeOutTimer >= 5.0f )
							{
								Owner.AnimReq(eANIMNO.IDLE);
							}
					}
				}
				else
				{
						Owner.AnimReq(eANIMNO.IDLE);
				}
				break;

					case STEP.REVISION:		//位置修正ステップ

				// The walk motion is started only when no state or a different state is playing.
				if(string.IsNullOrEmpty(StateName))
				{
					MotionPlay("HumanoidWalk_Goods", 0, 0.2f, 1);			//アニメーション開始
				}
				else if(StateName != "HumanoidWalk_Goods")
				{
					MotionPlay("HumanoidWalk_Goods", 0, 0.2f, 1);			//アニメーション開始
				}

				if(Owner.IsCrouch()) Owner.Anmt.SetFloat( ChrDefine.APROP.Moving, 0.7f );

				if( null != goods && check==1)	//状態チェックしてOKならば次へ進む
				{
					// A result of 0 stays in this step for the next frame, 1 advances to GET, and
					// -1 ends in IDLE.
					int result = Revision(goods);
					if (result == 1)
					{
						m_ReleaseSE = Owner.ReqSound("GoodsRelease", true);		//再生完了を通知.
						NextStep(AnimStep + 1);
					}
					else if(result == -1)
					{
						Owner.AnimReq(eANIMNO.IDLE);
					}
				}
				else
				{
					Owner.AnimReq(eANIMNO.IDLE);
				}
					break;
					case STEP.GET:		//取得ステップ
						if (!m_ReqVoice)
						{
							if (m_VoiceWaitTimer >= VOICE_WAIT)
							{
								m_ReqVoice = true;
								m_ReleaseVoice = Owner.ReqVoice("PB_0021", true);       //再生完了を通知.
							}

							// The timer advances after the test, so the voice starts on the first
							// frame after 3 seconds have built up.
							m_VoiceWaitTimer += Time.deltaTime;
						}

						if (null == goods || goods.IsEnd() || m_ChrBehaviour.m_Cancel || check != 1)
						{
							Owner.AnimReq(eANIMNO.IDLE);
						}
						break;
			}

			// Checked after the switch, so a cancel ends the animation from every step.
			if( m_ChrBehaviour.m_Cancel )
			{
				Owner.AnimReq(eANIMNO.IDLE);
			}
		}

		/// <summary>
		/// アニメ終了時の破棄処理.
		/// </summary>
		public override void Destroy()
		{
			if(null != LocalSystem<ReliefGoodsManager>.Instance)
			{
				// Sent on every exit, including after a successful get.
				LocalSystem<ReliefGoodsManager>.Instance.RequestCancel(Owner.GettingGoodsId,Owner.UniqueId);//キャンセル通知.
			}

			m_ReleaseSE.Stop();
		}

		/// <summary>
		/// 位置修正処理.
		/// </summary>
		public int Revision( ReliefGoods goods )
		{
			// Returns -1 when no character, or a different character, is recorded as getting the
			// goods.
			if( null == goods.GettingChr || goods.GettingChrID != Owner.UniqueId )
			{
				return -1;
			}

			mRevisionTimer += Time.deltaTime;

			//座標修正.
			Vector3 dir = goods.transform.position - Owner.transform.position;
			Quaternion qua = Quaternion.LookRotation(dir);
			qua.x = 0;
			qua.z = 0;
			Owner.Rotation = qua;

			//距離か時間の条件を満たしたら.
			if (Vector3.Distance(Owner.transform.position, goods.transform.position) < REVISION_RADIUS || mRevisionTimer >= REVISION_TIME)
			{
				mRevisionTimer = 0f;
				goods.SetGettingState();

				//本体を取得自分がアイテムを場合は、本体が完了したことを通知するため.
				if( Owner.IsOnline() && !Owner.IsMine() )
				{
					return 1;
				}

				//自身が対象のアイテムなら記憶.
				LocalSystem<ReliefGoodsManager>.Instance.UICtrl.m_RecoveryGoods = goods;//UIでアイテム獲得が検出できるように

				return 1;
			}

			return 0;
		}
	}
}
