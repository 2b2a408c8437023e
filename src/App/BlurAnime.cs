/*
 * Drives a timed fade of a colour and a blur rate. Init stores the targets and resets the current
 * values to black and zero. Each Update call then advances a step machine that waits an optional
 * delay, lerps up to the targets, holds, and lerps back to black and zero. Step changes are queued
 * in mStepOrder and applied at the start of the next Update, which snapshots the current values as
 * the start point of the new lerp.
 */
using UnityEngine;

namespace App
{
	[System.Serializable]
	public class BlurAnime
	{
		public UnityEngine.Color CurrentColor
		{
			get { return this.mCurrentColor; }
		}
		public float CurrentRate
		{
			get { return this.mCurrentRate; }
		}

		public bool IsEnd
		{
			get { return this.mStep == eStep.END; }
		}

		UnityEngine.Color	mTargetColor;
		float				mTargetRate;
		/// <summary>
		/// x, y and z are the seconds spent in START, DURATION and PRE_END.
		/// </summary>
		UnityEngine.Vector3	mInter;
		float				mTimeOfs;
		float				mTimer;
		float				mTimerCount;

		UnityEngine.Color	mStepInitColor;
		float				mStepInitRate;


		/// <summary>
		/// 演出タイミング
		/// </summary>
		enum eStep
		{
			NONE		,	//!< 未動作
			PRE_START	,	//!< 開始待ち
			START		,	//!< 開始
			DURATION	,	//!< 継続
			PRE_END		,	//!< 終了
			END			,	//!< 終了済
		}
		eStep	mStep		= eStep.NONE;
		eStep	mStepOrder	= eStep.NONE;

		UnityEngine.Color	mCurrentColor;
		float				mCurrentRate;


		public BlurAnime()
		{
		}

		public void Init( UnityEngine.Color	targetColor, float targetRate, UnityEngine.Vector3 inter, float timeOfs )
		{
			this.mTargetColor	= targetColor;
			this.mTargetRate	= targetRate;
			this.mInter			= inter;
			this.mTimeOfs		= timeOfs;

			this.mCurrentColor	= UnityEngine.Color.black;
			this.mCurrentRate	= 0.0f;

			this.mStep	= eStep.NONE;
			// Offsets of 0.0001 or less skip the waiting step.
			if( this.mTimeOfs > 0.0001f )
				this.mStepOrder	= eStep.PRE_START;
			else
				this.mStepOrder	= eStep.START;

		}

		/// <summary>
		/// Does nothing until Init has been called, since both steps start as NONE; once END is
		/// reached no case matches and the values stay at black and zero.
		/// </summary>
		public void Update( float deltaTime )
		{
			// ステップ更新
			if( this.mStepOrder != eStep.NONE )
			{
				this.mStep			= this.mStepOrder;
				this.mStepOrder		= eStep.NONE;
				this.mTimer			= 0.0f;
				this.mTimerCount	= 0.0f;

				this.mStepInitColor	= this.mCurrentColor;
				this.mStepInitRate	= this.mCurrentRate;

				InitStep();
			}

			UpdateStep( deltaTime );
		}

		private void InitStep()
		{
			switch( this.mStep )
			{
			case eStep.PRE_START:
				this.mTimer	= this.mTimeOfs;
				break;

			case eStep.START:
				this.mTimer	= this.mInter.x;
				break;

			case eStep.DURATION:
				this.mTimer	= this.mInter.y;
				break;

			case eStep.PRE_END:
				this.mTimer	= this.mInter.z;
				break;
			}
		}

		private void UpdateStep( float deltaTime )
		{
			// The counter is compared before it is advanced, so the next step is requested one
			// frame after the count reaches the timer; e.g. timer 0.1 at 0.05 per frame gives
			// rates 0.5, 1, 1, and the switch takes effect on the fourth Update.
			System.Action<System.Action>	StepTimeUpdate	=
			( end )=> 
			{
				if( this.mTimerCount >= this.mTimer )
				{
					end();
				}

				this.mTimerCount	+= deltaTime;
			};

			switch( this.mStep )
			{
			case eStep.PRE_START:
				StepTimeUpdate( ()=>{ this.mStepOrder = eStep.START; } );
				break;

			case eStep.START:	// 出現する
				// A hold time of 0.0001 or less goes straight to fading out.
				StepTimeUpdate( ()=>{ if( this.mInter.y > 0.0001f )	this.mStepOrder = eStep.DURATION;
									else							this.mStepOrder = eStep.PRE_END;
									} );

				float rate	= 1.0f;
				// A zero-length step jumps straight to the end value.
				if( this.mTimer > 0.0001f )
					rate	= UnityEngine.Mathf.Min( 1.0f, this.mTimerCount / this.mTimer );

				this.mCurrentColor	= UnityEngine.Color.Lerp( this.mStepInitColor, this.mTargetColor, rate );
				this.mCurrentRate	= UnityEngine.Mathf.Lerp( this.mStepInitRate, this.mTargetRate, rate );
				break;

			case eStep.DURATION:
				StepTimeUpdate( ()=>{ this.mStepOrder = eStep.PRE_END; } );
				break;

			case eStep.PRE_END:
				StepTimeUpdate( ()=>{ this.mStepOrder = eStep.END; } );

				rate	= 1.0f;
				if( this.mTimer > 0.0001f )
					rate	= UnityEngine.Mathf.Min( 1.0f, this.mTimerCount / this.mTimer );

				this.mCurrentColor	= UnityEngine.Color.Lerp( this.mStepInitColor, UnityEngine.Color.black, rate );
				this.mCurrentRate	= UnityEngine.Mathf.Lerp( this.mStepInitRate, 0.0f, rate );
				break;
			}
		}
	};
}
