/*
 * Standing movement state. On every frame it raises the ON_MOVE trigger, eases the Animator's Turn
 * value, and switches between a run voice and a tired voice, each with its matching stamina
 * action. The two SoundPlayBack handles are kept across frames, so a voice starts only when its
 * handle reports it stopped, and Destroy stops both.
 */
using UnityEngine;

namespace App
{
	//=========================================================================
	/// <summary>
	/// 移動状態
	/// </summary>
	public class AnimMOVE_NORMAL : AnimBase
	{
		//..............................................

		public override eANIMNO getAnimNo() { return eANIMNO.MOVE_NORMAL; }

		//..............................................

		public override void Init()
		{
			base.Init();

			Utility.setFLAG( ref Owner.m_AnmF, ChrDefine.ANIM_F.MOVE|ChrDefine.ANIM_F.STAND );

			Utility.orFLAG( ref Owner.m_ChrF, ChrDefine.FLAG_CHR.LOCATION );			// 移動値を位置に反映させる
		}
		
		public override void Destroy()
		{
			m_RunVoice.Stop();
			m_TiredVoice.Stop();
		}

		//..............................................

		enum STEP
		{
			START = 0,
			LOOP,
		}
		
		private SoundPlayBack		m_RunVoice;
		private SoundPlayBack		m_TiredVoice;

		//..............................................

		public override void Exec()
		{
			base.Exec();

			//トリガーチェック用にTrrigerCtrlをチェックするように変更
			this.Owner.GetTriggerCtrl.SetTrg(SkillDefine.Trigger.ON_MOVE);

			switch( (STEP)AnimStep )
			{
				case STEP.START:
				{
					NextStep();
				}
				break;

				case STEP.LOOP:
				{
					// While the Animator on layer 0 is transitioning into Turn_L or Turn_R, Turn
					// is eased to 0 instead of to the behaviour's turn amount.
					if( !Owner.Anmt.GetNextAnimatorStateInfo( 0 ).IsName( "Turn_L" )
					&&	!Owner.Anmt.GetNextAnimatorStateInfo( 0 ).IsName( "Turn_R" ) )
					{
						Owner.Anmt.SetFloat( ChrDefine.APROP.Turn, Owner.Behaviour.m_TurnAmount, 0.1f, Time.deltaTime );
					}
					else
					{
						Owner.Anmt.SetFloat( ChrDefine.APROP.Turn, 0.0f, 0.1f, Time.deltaTime );
					}
					
					// A dash counts as running only when not tired; a tired dash falls to the else
					// branch and plays the tired voice with walk stamina.
					if( Owner.IsDash() && !Owner.IsTired() )
					{
						// The IsStop check keeps the run voice from restarting every frame, and
						// the tired voice is stopped first so the two do not overlap.
						if( m_RunVoice.IsStop() )
						{
							if( m_TiredVoice.IsPlay() )
							{
								m_TiredVoice.Stop();
							}
							
							m_RunVoice	= Owner.ReqVoice( "PB_0017", isMineOnly:true );		// 雑魚
						}
						
						// 纏いの移動スタミナ更新
						Owner.SetupStaminaFromAction( "chr_dash", 1.0f );
					}
					else
					{
						// Leaving the dash stops the run voice before the tired check.
						if( m_RunVoice.IsPlay() )
						{
							m_RunVoice.Stop();
						}
						
						if( Owner.IsTired() )
						{
							if( m_TiredVoice.IsStop() )
							{
								m_TiredVoice	= Owner.ReqVoice( "PB_0018", isMineOnly:true );		// 雑魚
							}
						}
						else if( m_TiredVoice.IsPlay() )
						{
							m_TiredVoice.Stop();
						}
						
						// 纏いの移動スタミナ更新
						Owner.SetupStaminaFromAction( "chr_walk", 1.0f );
					}
				}
				break;
			}
		}
	}
}
