/*
 * Moves a character onto and off a ladder gimmick in four animations, each a per-frame step
 * machine driven by Exec through AnimStep and NextStep. The two start animations turn and slide
 * the character, over the ladder's RevisionTime, onto a point set back from the ladder origin
 * against its forward. The upward start then lifts the character by the ladder's YOffset. The two
 * end animations move the character over a fixed time to an end point fixed by a downward raycast
 * against the Map layer, then release movement and gravity in separate steps before AnimEndCheck.
 * All four set NO_GRAVITY in Init and request FALL on any frame the owner has no current gimmick.
 */
using UnityEngine;

namespace App
{
	//=========================================================================

	/// <summary>
	/// 終了（下方向）
	/// </summary>
	public class AnimGMK_LADDER_BOTTOMEND : AnimBase
	{
		//..............................................

		public override eANIMNO getAnimNo() { return eANIMNO.GMK_LADDER_BOTTOMEND; }

		//..............................................

		public override void Init()
		{
			base.Init();
			
			// member
			m_Gimmick = null;
			m_InitPoint = Vector3.zero;
			m_EndPoint = Vector3.zero;
			m_PrevPoint = Vector3.zero;
			m_TimeCount = 0;
			
			// Setup
			Owner.SET_ACTION_ANMF( ChrDefine.ACTION_F.MOVE_OFF );
			// Gravity stays off until the FALL step, so it does not pull against the interpolated
			// move to the end point.
			Utility.orFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_GRAVITY );
			Owner.PushCapsuleOff();
		}

		//..............................................

		enum STEP
		{
			START = 0,
			MOVE,
			FALL,
			END,
		}
		
		//落下までの時間
		private const float INTER = 0.416f;

		//落下までのそらチェック距離
		private const float CHECK_DOWN = 2.0f;
		
		//..............................................
		private GimmickLadder m_Gimmick;

		/// <summary>
		/// Seconds accumulated by UpdateMoveTarget; it is compared with INTER to decide when the
		/// move ends.
		/// </summary>
		private float m_TimeCount;	//内部タイマー

		/// <summary>
		/// Start of the move, taken from the owner's position in the START step.
		/// </summary>
		private Vector3 m_InitPoint = Vector3.zero;
		/// <summary>
		/// Target of the move: the raycast hit below the start point, or a ladder transform
		/// position when the ray misses.
		/// </summary>
		private Vector3 m_EndPoint = Vector3.zero;
		/// <summary>
		/// Interpolated point reached on the previous frame; UpdateMoveTarget applies only the
		/// change since then.
		/// </summary>
		private Vector3 m_PrevPoint = Vector3.zero;

		//..............................................

		public override void Exec()
		{
			base.Exec();
			
			// Checked before every step, so losing the gimmick at any point aborts into FALL.
			if( null == Owner.CurrentGimmick )
			{
				Owner.AnimReq( eANIMNO.FALL, 0 );	//落ちる状態へ
				return;
			}

			switch( (STEP)AnimStep )
			{
				case STEP.START:
				{
					MotionPlay( "ladder_down_end", 0 );
					NextStep();
					
					m_Gimmick = Owner.CurrentGimmick as GimmickLadder;
					// NextStep above has already advanced AnimStep; this error path requests FALL
					// and returns without setting the end point.
					if( null == m_Gimmick.EndLadder )
					{
						AppDebug.Debug.LogError( "Error EndLaddar Empty!!!" );
						Owner.AnimReq( eANIMNO.FALL, 0 );	//落ちる状態へ
						return;
					}
					m_InitPoint = Owner.Position;
					m_PrevPoint = m_InitPoint;
					
					//終了位置は下方向にレイをとばし、ぶつかったところを終点として使用する
					RaycastHit hitInfo;
					// The ray reaches at most CHECK_DOWN (2.0) below the owner, so a hit gives an
					// end point straight under the character.
					if( Physics.Raycast(m_InitPoint, Vector3.down, out hitInfo, CHECK_DOWN, ObjectLayerMask.Map ) )
					{
						m_EndPoint = hitInfo.point;
					}
					else
					{
						//見つからなかったりすると、終点が無くなるので対策として登りか、降りかで表と裏どちらを使うかを決める
						if( m_Gimmick.UpLadder )
						{
							// For an up ladder the gimmick's own transform is the fallback,
							// otherwise the EndLadder transform; the upward end makes the opposite
							// choice.
							m_EndPoint = m_Gimmick.transform.position;
						}
						else
						{
							m_EndPoint = m_Gimmick.EndLadder.transform.position;
						}
					}
				}
				break;
				
				case STEP.MOVE:
				{
					// UpdateMoveTarget returns true only on the frame the owner is snapped to
					// m_EndPoint.
					if(UpdateMoveTarget())
					{
						// Both flags are cleared here whether or not this animation set them;
						// NO_GRAVITY is left set until the next step.
						Utility.clrFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_FAIL|ChrDefine.NOT_F.NO_MOVE );
						NextStep((int)STEP.FALL);
					}
				}
				break;
				
				case STEP.FALL:
				{
					// Waits while the owner still reports a TAKEON wait, then restores the gravity
					// Init turned off.
					if(!Owner.IsAnmWait(ChrDefine.eAnmWait.TAKEON))
					{
						Utility.clrFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_GRAVITY );
						NextStep((int)STEP.END);
					}
				}
				break;
				
				case STEP.END:
				{
					// END does nothing but call AnimEndCheck on each frame.
					AnimEndCheck();
				}
				break;
			}
		}

		//..............................................
		/// <summary>
		/// ギミックの階段位置までのワープ更新（プレイヤー）
		/// </summary>
		/// <returns></returns>
		bool UpdateMoveTarget()
		{
			// The lerp fraction m_TimeCount/INTER grows from 0 to 1 over INTER seconds.
			m_TimeCount += Time.deltaTime;
			
			Vector3 LerpPos = Vector3.Lerp(m_InitPoint, m_EndPoint, m_TimeCount/INTER);
			
			// The 0.0001 margin lets accumulated float error still finish; with steady 0.1 s
			// frames the counts 0.1 to 0.4 give fractions 0.24 to 0.96, and the fifth frame at 0.5
			// snaps to m_EndPoint.
			if( m_TimeCount >= INTER - 0.0001f )
			{
				Owner.Position = m_EndPoint;
				return true;
			}
			else
			{
				Vector3 Pos = Owner.Position;	//プレイヤーの現在位置

				// Only the change of the interpolated point since last frame is added, so any
				// other movement applied to the owner during the move is kept rather than
				// overwritten.
				Pos += (LerpPos - m_PrevPoint);
				
				Owner.Position = Pos;

				m_PrevPoint = LerpPos;
				
				return false;
			}
		}
	}

	/// <summary>
	/// 開始（下方向）
	/// </summary>
	public class AnimGMK_LADDER_DOWNSTART : AnimBase
	{
		//..............................................

		public override eANIMNO getAnimNo() { return eANIMNO.GMK_LADDER_DOWNSTART; }

		//..............................................

		public override void Init()
		{
			base.Init();
			
			// member
			m_Gimmick = null;
			m_InitPos = Vector3.zero;
			m_OldAngle = 0;
			m_ResultAngle = 0;
			m_SumTime = 0;
			
			// Setup
			Owner.SET_ACTION_ANMF( ChrDefine.ACTION_F.MOVE_OFF );
			// NO_MOVE is cleared once the owner is aligned with the ladder; this class never
			// clears NO_GRAVITY.
			Utility.orFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_GRAVITY|ChrDefine.NOT_F.NO_MOVE );
			Owner.PushCapsuleOff();
			
			AnimReqName = eANIMNO.GMK_LADDER;
		}

		//..............................................

		enum STEP
		{
			START = 0,
			REVISION,
			END,
		}

		//..............................................
		private GimmickLadder m_Gimmick;

		/// <summary>
		/// Owner position when the correction starts, used as the start of the position lerp.
		/// </summary>
		Vector3 m_InitPos;
		/// <summary>
		/// Yaw already applied by UpdateCorrect, so each frame rotates only by the difference.
		/// </summary>
		float	m_OldAngle;

		/// <summary>
		/// Signed yaw in degrees that turns the owner's forward onto the ladder's forward.
		/// </summary>
		float	m_ResultAngle;
		/// <summary>
		/// Correction time so far, clamped to RevisionTime and reset to 0 when the correction
		/// completes.
		/// </summary>
		float m_SumTime;

		//..............................................

		public override void Exec()
		{
			base.Exec();
			
			if( null == Owner.CurrentGimmick )
			{
				Owner.AnimReq( eANIMNO.FALL, 0 );	//落ちる状態へ
				return;
			}

			switch( (STEP)AnimStep )
			{
				case STEP.START:
				{
					// InitCorrect must run first, because UpdateCorrect reads m_Gimmick, m_InitPos
					// and m_ResultAngle.
					InitCorrect();
					
					MotionPlay( "HumanoidWalk_Ladder", 0, 0.2f );
					NextStep();
				}
				break;
				
				case STEP.REVISION:
				{
					// Repeats for as many frames as RevisionTime needs; the step advances to END
					// only on the finishing frame.
					if(UpdateCorrect())
					{
						NextStep();
						
						//登る前のアニメーションを再生
						MotionPlay( "ladder_down_start", 0 );
						// Movement is released only after the owner stands aligned at the ladder.
						Utility.clrFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_MOVE );

						// カメラを背中に
						if ( LocalSystem<CharacterManager>.Instance.IsMainChr( Owner.gameObject ) )
						{
							LocalSystem<CameraManager>.Instance.ResetCameraRev();
						}
					}
				}
				break;

				case STEP.END:
				{
					AnimEndCheck();
				}
				break;
			}
		}

		//..............................................
		/// <summary>
		/// 初期姿勢補正値をセットする
		/// </summary>
		void InitCorrect()
		{
			m_Gimmick = Owner.CurrentGimmick as GimmickLadder;
			m_InitPos = Owner.Position;
			
			// Vector3.Angle is unsigned (0 to 180), so the sign is chosen below.
			m_ResultAngle = Vector3.Angle( Owner.transform.forward, m_Gimmick.transform.forward );
			
			//右方向か左補正かを判定する
			float Z = Owner.transform.forward.x * m_Gimmick.transform.forward.z - m_Gimmick.transform.forward.x * Owner.transform.forward.z;
			// Z is the Y part of the cross product of the ladder's forward with the owner's.
			// Example: an owner facing +X at a ladder facing +Z gives angle 90 and Z = 1, so the
			// result is -90, and rotating +X by -90 about Y gives +Z.
			if( Z >= 0 )	//左補正方向
			{
				m_ResultAngle *= -1;
			}
			
			//時間カウリセット
			m_SumTime = 0.0f;
			m_OldAngle = 0;
		}
		
		//--------------------------------------------------
		/// <summary>
		/// 姿勢をかぶせる
		/// </summary>
		/// <returns></returns>
		const float REVZOfs = 0.16f;
		/// <summary>
		/// Called once per frame. The position lerps from m_InitPos to a point REVZOfs (0.16) back
		/// from the ladder origin against its forward, and the yaw lerps from 0 to m_ResultAngle
		/// with the same fraction.
		/// </summary>
		bool UpdateCorrect()
		{
			float BlendTime = m_Gimmick.RevisionTime;			//補正にかける時間
			
			//目標位置（武器にぶつかるころのはしごの坂の補正結果位置）
			Vector3 LegTarget = m_Gimmick.transform.position - m_Gimmick.transform.forward * REVZOfs;
			
			//時間更新・補正
			m_SumTime += Time.deltaTime;	//＋補正ベースの相対時間
			// The clamp keeps the fraction at 1 at most when the last frame overshoots.
			if( m_SumTime > BlendTime )
			{
				m_SumTime = BlendTime;
			}
			Owner.Position = Vector3.Lerp( m_InitPos, LegTarget, m_SumTime/BlendTime );
			
			//正面の方向補正をかける
			float Result = Mathf.Lerp( 0, m_ResultAngle, m_SumTime/BlendTime );	//補正の答え
			// Rotate is relative, so applying only the change from last frame makes the total turn
			// equal m_ResultAngle; e.g. -90 over 0.5 s with 0.1 s frames turns -18 per frame.
			float Dif = Result - m_OldAngle;		//差分
			Owner.transform.Rotate( 0, Dif, 0 );	//向きを補正する
			m_OldAngle = Result;
			
			//計算終了
			if( m_SumTime >= BlendTime )
			{
				// On the last frame the position and rotation are set exactly, so no rounding from
				// the incremental turns remains.
				Owner.Position = LegTarget;
				Owner.Rotation = m_Gimmick.transform.rotation;
				
				// Resets the timer so any later timed correction starts from 0.
				m_SumTime = 0.0f;
				return true;
			}
			
			return false;
		}
	}

	/// <summary>
	/// 開始（上方向）
	/// </summary>
	public class AnimGMK_LADDER_START : AnimBase
	{
		//..............................................

		public override eANIMNO getAnimNo() { return eANIMNO.GMK_LADDER_START; }

		//..............................................

		public override void Init()
		{
			base.Init();
			
			// member
			m_Gimmick = null;
			m_InitPos = Vector3.zero;
			m_OldAngle = 0;
			m_ResultAngle = 0;
			m_SumTime = 0;
			
			// Setup
			Owner.SET_ACTION_ANMF( ChrDefine.ACTION_F.MOVE_OFF );
			// NO_MOVE is cleared only after the lift in the MOVE step; this class never clears
			// NO_GRAVITY.
			Utility.orFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_GRAVITY|ChrDefine.NOT_F.NO_MOVE );
			Owner.PushCapsuleOff();
			
			AnimReqName = eANIMNO.GMK_LADDER;
			
			// ON_CLIMB:ladderに登ると発動するスキル
			this.Owner.GetTriggerCtrl.SetTrg(SkillDefine.Trigger.ON_CLIMB);
		}

		//..............................................

		enum STEP
		{
			START = 0,
			REVISION,
			MOVE,
			END,
		}

		//..............................................
		private GimmickLadder m_Gimmick;

		/// <summary>
		/// Start of the current position lerp; it is set again before the MOVE step.
		/// </summary>
		Vector3 m_InitPos;
		float	m_OldAngle;

		/// <summary>
		/// Signed yaw that turns the owner onto the ladder's forward, found in InitCorrect.
		/// </summary>
		float	m_ResultAngle;
		/// <summary>
		/// Shared by UpdateCorrect and UpdateCorrect_Move, each of which resets it to 0 when it
		/// finishes.
		/// </summary>
		float m_SumTime;

		//..............................................

		public override void Exec()
		{
			base.Exec();
			
			if( null == Owner.CurrentGimmick )
			{
				Owner.AnimReq( eANIMNO.FALL, 0 );	//落ちる状態へ
				return;
			}

			switch( (STEP)AnimStep )
			{
				case STEP.START:
				{
					InitCorrect();
					
					MotionPlay( "HumanoidWalk_Revision", 0, 0.2f );
					NextStep();
				}
				break;
				
				case STEP.REVISION:
				{
					// When the turn-and-slide ends, the step advances to MOVE and ladder_start
					// plays.
					if(UpdateCorrect())
					{
						NextStep();
						
						//登る前のアニメーションを再生
						MotionPlay( "ladder_start", 0 );
						// Reseeds the lerp start with the same point UpdateCorrect just snapped
						// to, so UpdateCorrect_Move starts where the owner stands; m_SumTime is
						// already 0.
						m_InitPos = m_Gimmick.transform.position - m_Gimmick.transform.forward * REVZOfs;

						// カメラを正面に固定
						if ( LocalSystem<CharacterManager>.Instance.IsMainChr( Owner.gameObject ) )
						{
							LocalSystem<CameraManager>.Instance.ResetCamera();
						}
					}
				}
				break;
				
				case STEP.MOVE:
				{
					// Movement is released only when the lift onto the ladder is done.
					if(UpdateCorrect_Move())
					{
						NextStep();
						Utility.clrFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_MOVE );
					}
				}
				break;

				case STEP.END:
				{
					// Logs the owner's horizontal position on every frame spent in END.
					AppDebug.Debug.Log( "_ "+Owner.Position.x+","+Owner.Position.z );
					AnimEndCheck();
				}
				break;
			}
		}

		//..............................................
		/// <summary>
		/// 初期姿勢補正値をセットする
		/// </summary>
		void InitCorrect()
		{
			m_Gimmick = Owner.CurrentGimmick as GimmickLadder;
			m_InitPos = Owner.Position;
			
			// The same unsigned angle and cross-product sign rule as in the downward start.
			m_ResultAngle = Vector3.Angle( Owner.transform.forward, m_Gimmick.transform.forward );
			
			//右方向か左補正かを判定する
			float Z = Owner.transform.forward.x * m_Gimmick.transform.forward.z - m_Gimmick.transform.forward.x * Owner.transform.forward.z;
			if( Z >= 0 )	//左補正方向
			{
				m_ResultAngle *= -1;
			}
			
			//時間カウリセット
			m_SumTime = 0.0f;
			m_OldAngle = 0;
		}
		
		//--------------------------------------------------
		/// <summary>
		/// 姿勢をかぶせる
		/// </summary>
		const float REVZOfs = 0.35f;
		/// <summary>
		/// The same turn-and-slide as the downward start, but the target is 0.35 back from the
		/// ladder origin.
		/// </summary>
		bool UpdateCorrect()
		{
			float BlendTime = m_Gimmick.RevisionTime;			//補正にかける時間
			
			//目標位置（武器にぶつかるころのはしごの坂の補正結果位置）
			Vector3 LegTarget = m_Gimmick.transform.position - m_Gimmick.transform.forward * REVZOfs;
			
			//時間更新・補正
			m_SumTime += Time.deltaTime;	//＋補正ベースの相対時間
			if( m_SumTime > BlendTime )
			{
				m_SumTime = BlendTime;
			}
			Owner.Position = Vector3.Lerp( m_InitPos, LegTarget, m_SumTime/BlendTime );
			
			//正面の方向補正をかける
			float Result = Mathf.Lerp( 0, m_ResultAngle, m_SumTime/BlendTime );	//補正の答え
			float Dif = Result - m_OldAngle;		//差分
			Owner.transform.Rotate( 0, Dif, 0 );	//向きを補正する
			m_OldAngle = Result;
			
			//計算終了
			if( m_SumTime >= BlendTime )
			{
				Owner.Position = LegTarget;
				Owner.Rotation = m_Gimmick.transform.rotation;
				
				m_SumTime = 0.0f;
				return true;
			}
			
			return false;
		}
		
		//--------------------------------------------------
		/// <summary>
		/// 姿勢をかぶせる
		/// </summary>
		/// <returns></returns>
		bool UpdateCorrect_Move()
		{
			//戦闘時アニメーションで接地してるっぽいし指定の戦闘アニメーションでの補正値
			float BlendTime = 0.3f;			//補正にかける時間
			
			//目標位置
			//	補正値 
			//	YはLadderSプレハブに設定している補正値を使用
			Vector3 LegTarget 
				= m_Gimmick.transform.position - m_Gimmick.transform.forward * REVZOfs 
				+ m_Gimmick.transform.up * m_Gimmick.YOffset;
			
			//時間更新・補正
			m_SumTime += Time.deltaTime;	//＋補正ベースの相対時間
			if( m_SumTime > BlendTime )
			{
				m_SumTime = BlendTime;
			}
			// A fixed 0.3 s blend toward the REVZOfs point raised along the ladder's up by
			// YOffset; only the position changes, and the rotation stays on the ladder's.
			Owner.Position = Vector3.Lerp( m_InitPos, LegTarget, m_SumTime/BlendTime );
			
			//計算終了
			if( m_SumTime >= BlendTime )
			{
				// Snaps to the exact target and resets the shared timer.
				Owner.Position = LegTarget;
				
				m_SumTime = 0.0f;
				return true;
			}
			
			return false;
		}
	}

	/// <summary>
	/// 終了（上方向）
	/// </summary>
	public class AnimGMK_LADDER_TOPEND : AnimBase
	{
		//..............................................

		public override eANIMNO getAnimNo() { return eANIMNO.GMK_LADDER_TOPEND; }

		//..............................................

		public override void Init()
		{
			base.Init();
			
			// member
			m_Gimmick = null;
			m_InitPoint = Vector3.zero;
			m_EndPoint = Vector3.zero;
			m_PrevPoint = Vector3.zero;
			m_TimeCount = 0;
			
			// Setup
			Owner.SET_ACTION_ANMF( ChrDefine.ACTION_F.MOVE_OFF );
			// Gravity stays off until the FALL step, so it does not act on the scripted climb over
			// the top.
			Utility.orFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_GRAVITY );
			Owner.PushCapsuleOff();
		}

		//..............................................

		enum STEP
		{
			START = 0,
			MOVE,
			FALL,
			END,
		}
		
		//上り初めから終了までの時間
		private const float INTER = 1.162f;

		//落下までのそらチェック距離
		private const float CHECK_DOWN = 2.0f;
		
		//避けるスロープの登りきり平面とプレイヤーが避けるスロープの登りきり平面と当たり判定する距離のベース値
		private const float CHECK_FORWARD = 0.5f;
		
		//下向きに当たり判定チェックする高さを少し持ち上げるチェック
		private const float CHECK_YOFS = 0.5f;
		
		//..............................................
		private GimmickLadder m_Gimmick;

		/// <summary>
		/// Seconds accumulated by UpdateMoveTarget against INTER.
		/// </summary>
		private float m_TimeCount;	//内部タイマー

		private Vector3 m_InitPoint = Vector3.zero;
		/// <summary>
		/// The ladder transform position chosen by UpLadder, with its height replaced by the
		/// raycast hit when there is one.
		/// </summary>
		private Vector3 m_EndPoint = Vector3.zero;
		private Vector3 m_PrevPoint = Vector3.zero;

		//..............................................
	
		public override void Exec()
		{
			base.Exec();
			
			// Checked before every step, so losing the gimmick at any point aborts into FALL.
			if( null == Owner.CurrentGimmick )
			{
				Owner.AnimReq( eANIMNO.FALL, 0 );	//落ちる状態へ
				return;
			}

			switch( (STEP)AnimStep )
			{
				case STEP.START:
				{
					MotionPlay( "ladder_end", 0 );
					NextStep();
					
					m_Gimmick = Owner.CurrentGimmick as GimmickLadder;
					// NextStep above has already advanced AnimStep; this error path requests FALL
					// and returns without setting the end point.
					if( null == m_Gimmick.EndLadder )
					{
						AppDebug.Debug.LogError( "Error EndLaddar Empty!!!" );
						Owner.AnimReq( eANIMNO.FALL, 0 );	//落ちる状態へ
						return;
					}
					
					//初期位置
					m_InitPoint = Owner.Position;
					m_PrevPoint = m_InitPoint;
					
					//終了位置はスロープの頂点を登りきる位置
					//ここからReyを飛ばして坂を補正した終了位置を決める
					
					//終了位置を算出する(登った先にぶつかる壁にひっかかる)
					if(m_Gimmick.UpLadder)
					{
						// For an up ladder the EndLadder transform is the end, otherwise the
						// gimmick's own transform.
						m_EndPoint = m_Gimmick.EndLadder.transform.position;
					}
					else
					{
						m_EndPoint = m_Gimmick.transform.position;
					}
				
					//登った先にぶつかる壁にひっかかる
					//実測で一番よかった位置が壁から前に0.5の位置下に0.5で当たり判定チェック
					//つまりEndPointより前に0.5、上に0.5ゆけばレイを投げられる
			
					//ベース位置
					Vector3 BasePos 
						= m_EndPoint 
						+ Owner.transform.forward * CHECK_FORWARD;
					
					//上方向に余裕をもたせる
					BasePos.y += CHECK_YOFS;
					
					//判定
					RaycastHit hitInfo;
					// The ray starts CHECK_FORWARD (0.5) ahead along the owner's forward and
					// CHECK_YOFS (0.5) above the end point, and runs CHECK_DOWN (2.0) down, so it
					// finds ground from 0.5 above to 1.5 below the end point.
					if( Physics.Raycast(BasePos, Vector3.down, out hitInfo, CHECK_DOWN, ObjectLayerMask.Map ) )
					{
						// Only the height is taken from the hit; X and Z stay at the ladder
						// transform, and on a miss the end point is left unchanged.
						m_EndPoint.y = hitInfo.point.y;
					}
				}
				break;
				
				case STEP.MOVE:
				{
					if(UpdateMoveTarget())
					{
						// Both flags are cleared whether or not this animation set them; gravity
						// returns only in the next step.
						Utility.clrFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_FAIL|ChrDefine.NOT_F.NO_MOVE );
						NextStep((int)STEP.FALL);
					}
				}
				break;
				
				case STEP.FALL:
				{
					// Waits while the owner still reports a TAKEON wait, then restores gravity.
					if(!Owner.IsAnmWait(ChrDefine.eAnmWait.TAKEON))
					{
						Utility.clrFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_GRAVITY );
						NextStep((int)STEP.END);
					}
				}
				break;
				
				case STEP.END:
				{
					// END does nothing but call AnimEndCheck on each frame.
					AnimEndCheck();
				}
				break;
			}
		}

		//..............................................
		/// <summary>
		/// ギミックの階段位置までのワープ更新（プレイヤー）
		/// </summary>
		/// <returns></returns>
		bool UpdateMoveTarget()
		{
			// Read before the update, so this frame's change is added to where the owner is now.
			Vector3 Pos = Owner.Position;	//プレイヤーの現在位置

			m_TimeCount += Time.deltaTime;
			
			Vector3 LerpPos = Vector3.Lerp(m_InitPoint, m_EndPoint, m_TimeCount/INTER);
			
			// With INTER 1.162 and 0.1 s frames, the twelfth frame at 1.2 is the first past the
			// limit and snaps to m_EndPoint.
			if( m_TimeCount >= INTER - 0.0001f )
			{
				//最後は終点を代入
				Owner.Position = m_EndPoint;
				
				return true;
			}
			else
			{
				Pos += (LerpPos - m_PrevPoint);
				// The height follows the interpolated path exactly, while X and Z receive only the
				// frame's change.
				Pos.y = LerpPos.y;
				
				Owner.Position = Pos;

				m_PrevPoint = LerpPos;
				
				return false;
			}
		}
	}
}
