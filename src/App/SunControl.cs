/*
 * Makes a Light repeatedly dim and recover: it holds full intensity, eases down to half, eases
 * back up, and starts over. The three phase lengths are drawn once in Start (steady 10–20 s,
 * dimming 2–6 s, brightening 2–6 s) and reused in every cycle.
 */
using UnityEngine;
using static App.Utility.Ease;

namespace App
{
    [RequireComponent( typeof( Light ) )]
    public class SunControl : MonoBehaviour
    {
        /// <summary>
        /// Phases in cycle order; the default value DURATION means the cycle starts in the steady
        /// phase.
        /// </summary>
        private enum eStep
        {
            DURATION,
            HIDE,
            SHOW,
        }

        /// <summary>
        /// Dimmed intensity as a fraction of the starting one, e.g. 1.2 becomes 0.6.
        /// </summary>
        private const float HideIntensityRate = 0.5f;

        private Light mLight;
        /// <summary>
        /// Min and max seconds of the steady phase; the next two ranges give the dimming and
        /// brightening lengths.
        /// </summary>
        private Vector2 mDurationRange = new Vector2( 10 , 20 );
        private Vector2 mHideTimeIntervalRange = new Vector2( 2 , 6 );
        private Vector2 mHideTimeRange = new Vector2( 2 , 6 );

        private float mDuration;
        private float mHideTimeInterval;
        private float mHideTime;

        /// <summary>
        /// Time spent in the current phase, compared against mInterval, the current phase's length.
        /// </summary>
        private float mTimeCount;
        private float mInterval;

        private eStep mStep;

        private float mDefaultIntensity;
        private float mHideIntensity;

        // Use this for initialization
        void Start()
        {
            this.mLight = this.GetComponent<Light>();

            this.InitHideTime();
            // Captured once, so intensity changes made elsewhere are overwritten by the next
            // Update.
            this.mDefaultIntensity = this.mLight.intensity;
            this.mHideIntensity = this.mLight.intensity * HideIntensityRate;
        }

        // Update is called once per frame
        void Update()
        {
            switch( this.mStep )
            {
                //! 通常時
                case eStep.DURATION:
                    {
                        // Reasserted every frame of the steady phase.
                        this.mLight.intensity = this.mDefaultIntensity;

                        this.mTimeCount += Time.deltaTime;
                        if( this.mTimeCount > this.mInterval )
                        {
                            this.mTimeCount = 0;
                            this.mInterval = this.mHideTimeInterval;
                            this.mStep = eStep.HIDE;
                        }
                    }
                    break;

                //! 隠れていく
                case eStep.HIDE:
                    {
                        // Progress is elapsed time over phase length, read before the count
                        // advances, so the first frame of the phase uses progress 0.
                        this.mLight.intensity = Mathf.Lerp( mDefaultIntensity , mHideIntensity , EaseIn.Get( this.mTimeCount / this.mInterval ) );
                        this.mTimeCount += Time.deltaTime;

                        if( this.mTimeCount > this.mInterval )
                        {
                            // Snaps to the exact target, since the last eased frame can stop short
                            // of it.
                            this.mLight.intensity = mHideIntensity;
                            this.mTimeCount = 0.0f;
                            this.mInterval = this.mHideTime;
                            this.mStep = eStep.SHOW;
                        }
                    }
                    break;

                //! 姿を現す
                case eStep.SHOW:
                    {
                        this.mLight.intensity = Mathf.Lerp( mHideIntensity , mDefaultIntensity , EaseIn.Get( this.mTimeCount / this.mInterval ) );
                        this.mTimeCount += Time.deltaTime;

                        if( this.mTimeCount > this.mInterval )
                        {
                            this.mLight.intensity = mDefaultIntensity;
                            this.mTimeCount = 0.0f;
                            // Returns to the steady phase with the same duration drawn in Start.
                            this.mInterval = this.mDuration;
                            this.mStep = eStep.DURATION;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// レイヤー明るさを変化させる時間の取得
        /// </summary>
        private void InitHideTime()
        {
            // Float Random.Range can return either end of the range.
            this.mDuration = UnityEngine.Random.Range( mDurationRange.x , mDurationRange.y );
            this.mHideTimeInterval = UnityEngine.Random.Range( mHideTimeIntervalRange.x , mHideTimeIntervalRange.y );
            this.mHideTime = UnityEngine.Random.Range( mHideTimeRange.x , mHideTimeRange.y );

            this.mTimeCount = 0.0f;
            this.mInterval = this.mDuration;
        }
    }
}
