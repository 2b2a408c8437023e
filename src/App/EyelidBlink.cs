/*
 * Drives one eyelid bone's X rotation through five discrete poses, either blinking at random on
 * its own or following explicit open and close requests. Update picks the pose, through AutoBlink
 * in auto mode and UpdateEyelid otherwise, and LateUpdate writes the matching angle to the
 * transform. SetClose and SetOpen switch to manual mode, and SetAuto returns to random blinking.
 * mTimeRemining is shared by both modes: in auto mode it counts a blink down, and in manual mode
 * it ramps between 0 and mTimeBlink.
 */
using System;
using UnityEngine;

namespace App
{
	[Serializable]
	public class EyelidBlink
	{
		
		float mTimeBlink = 0.4f; //まぶたを閉じてから開くまでの時間

		Transform		mEyelidTrans;

		public Transform EyelidTrans
		{
			set{ mEyelidTrans = value; }
		}

		bool			mTimerStarted = false;
		bool			mIsBlink = false;
		
		bool			mIsAuto = true;
		public bool IsAuto
		{
			get{ return mIsAuto; }
		}

		public float	mThreshold = 0.30f;	//まばたきする閾値　1.0だと絶対しない　0.0だと絶対する
		public float	mInterval = 3.00f;		//まばたきするかどうか調べるインターバル
		
		float			mTimeRemining;
		float			mTargetTime;
		float			mTimeCount;

		/// <summary>
		/// Never assigned in this class, so the Open pose writes its default of 0 degrees.
		/// </summary>
		float			mOpenAng;

		float mQuartOpenAng = 6.0f;

		float mHalfCloseAng = 12.0f;

		float mQuartCloseAng = 18.0f;

		float mCloseAng = 26.0f;

		enum Status
		{
			Open,
			QuartOpen,
			HalfClose,
			QuartClose,
			Close,
			Max,
		};
		
		Status eyeStatus;
		
		
		public void SetClose()
		{
			mIsAuto = false;
			mTargetTime = mTimeBlink;
			// The ramp restarts from open only when no blink is in progress, so a close request
			// during a blink continues from its current point.
			if ( mIsBlink == false )
				mTimeRemining = 0f;
			mIsBlink = true;
		}
		public void SetOpen()
		{
			mIsAuto = false;
			mTargetTime = 0f;
		}
		public void SetAuto()
		{
			// Leaving manual mode sets mIsBlink, so LateUpdate keeps applying poses until an Open
			// pose is reached.
			if ( mIsAuto == false ) mIsBlink = true;
			mIsAuto = true;
		}

		public void Init()
		{
			ResetTimer();
		}
		
		void ResetTimer()
		{
			mTimeRemining = mTimeBlink;
			mTimerStarted = false;
		}
		
		public void Update()
		{
			if ( mIsAuto == true )
				AutoBlink();
			else
				UpdateEyelid();
		}
		
		void AutoBlink()	//自動でまばたきを行う
		{
			RandomChange(); //タイマーを参照しつつランダムにまばたきするかどうか決める
			
			// The pose cycle restarts every mTimeBlink seconds whether or not a blink was rolled.
			// mIsBlink, set by RandomChange, decides in LateUpdate whether the cycle is shown.
			if ( mTimerStarted == false )
			{
				eyeStatus = Status.Close;
				mTimerStarted = true;
			}
			
			if ( mTimerStarted == true )
			{
				mTimeRemining = Mathf.Max( mTimeRemining - Time.deltaTime , 0f );
				// With mTimeBlink 0.4: Close is shown above 0.24 s left, QuartClose at or below
				// 0.24, HalfClose at or below 0.12, QuartOpen at or below 0.04, and Open at 0.
				if ( mTimeRemining <= 0f )
				{
					eyeStatus = Status.Open;
					ResetTimer();
				}
				else if (mTimeRemining <= mTimeBlink * 0.1f)
				{
					eyeStatus = Status.QuartOpen;
				}
				else if ( mTimeRemining <= mTimeBlink * 0.3f )
				{
					eyeStatus = Status.HalfClose;
				}
				else if ( mTimeRemining <= mTimeBlink * 0.6f )
				{
					eyeStatus = Status.QuartClose;
				}
			}
		}
		
		void UpdateEyelid()
		{
			float startRatio = 0f;
			float middleRatio = 0f;
			float endRatio = 0f;

			// The sign of step picks the direction. Closing, toward mTimeBlink, uses thresholds
			// 0.4, 0.7 and 0.9. With 0.4 these give QuartOpen up to 0.16, HalfClose up to 0.28,
			// QuartClose up to 0.36, then Close. Opening uses the auto-mode ratios.
			float step = mTargetTime - mTimeRemining;
			if ( Mathf.Abs( step ) <= 0.0001f)
			{
				mTimeRemining = mTargetTime;
			}
			else if ( step > 0f )
			{
				mTimeRemining = Mathf.Min( mTimeRemining + Time.deltaTime , mTargetTime );
				startRatio = 0.4f;
				middleRatio = 0.7f;
				endRatio = 0.9f;
			}else{
				mTimeRemining = Mathf.Max( mTimeRemining - Time.deltaTime , 0f );

				startRatio = 0.1f;
				middleRatio = 0.3f;
				endRatio = 0.6f;
			}

			if ( mTimeRemining <= 0f )
			{
				eyeStatus = Status.Open;
			}
			else if ( mTimeRemining <= mTimeBlink * startRatio)
			{
				eyeStatus = Status.QuartOpen;
			}
			else if ( mTimeRemining <= mTimeBlink * middleRatio )
			{
				eyeStatus = Status.HalfClose;
			}
			else if ( mTimeRemining <= mTimeBlink * endRatio )
			{
				eyeStatus = Status.QuartClose;
			}
			else
			{
				eyeStatus = Status.Close;
			}
		}
		
		public void LateUpdate()
		{
			// In manual mode the pose is applied every frame. In auto mode it is applied only
			// during a rolled blink, which ends when the Open pose is written.
			if( mIsBlink == true || !mIsAuto )
			{
				switch( eyeStatus )
				{
				case Status.Close:
					SetEyes( mCloseAng );
					break;
				case Status.QuartClose:
					SetEyes( mQuartCloseAng );
					break;
				case Status.HalfClose:
					SetEyes( mHalfCloseAng );
					break;
				case Status.QuartOpen:
					SetEyes( mQuartOpenAng );
					break;
				case Status.Open:
					SetEyes( mOpenAng );
					mIsBlink = false;
					break;
				}
			}
			
		}
		
		void SetEyes( float angle )
		{
			if( mEyelidTrans == null )
				return;

			Vector3 angles = mEyelidTrans.localRotation.eulerAngles;
			angles.x = angle;
			mEyelidTrans.localRotation = Quaternion.Euler(angles);
		}
		
		void RandomChange()	//タイマーを参照しつつランダムにまばたきするかどうか決める
		{
			//タイマーが回っていれば抜ける
			if ( mTimeCount > 0f )
			{
				mTimeCount = Mathf.Max( mTimeCount - Time.deltaTime , 0f );
				return;
			}
			
			// One roll is made per interval, 3 s by default. A threshold of 0.3 starts a blink
			// when the roll exceeds 0.3, which is roughly 70% of intervals.
			float randomValue = UnityEngine.Random.Range( 0.00f , 1.00f );
			if ( mIsBlink == false && randomValue > mThreshold )
			{
				mIsBlink = true;
			}
			
			mTimeCount = mInterval;
		}
		
	}
	
}
