/*
 * Holds a battle look camera and a camera shaker handed in from outside and forwards calls to
 * them. Getters return 0 or false while the battle camera is absent. The class also plays a damage
 * animation on the main camera's Animator and keeps a view frustum that RecalcFrustum refreshes.
 * It provides tilt math, where CalcTiltAngle gives a direction's elevation in degrees with
 * downward positive, and CalcTiltLimit rotates a direction back into a min/max tilt while keeping
 * its length.
 */
using UnityEngine;

namespace App
{
	//-----------------------------------------
	/// <summary>
	/// カメラ制御
	/// バトル用カメラ、演出用カメラの取得、更新、移行を行う
	/// </summary>
	//-----------------------------------------
	public class CameraManager : LocalSystem< CameraManager >
	{
		// カメラシェイク
		public enum eShake
		{
			/// <summary>
			/// Each value is used as an index into ParamTemplate, so the enum order must match the
			/// array.
			/// </summary>
			BOM_NORMAL,
		}

		public struct ShakeParam
		{
			public float mPower;
			public float mDuration;
			public int mCount;
			public float mRange;
		}	

		private CameraShake mCameraShaker;

		/// <summary>
		/// One template per eShake value: power 1, 0.3 seconds, 10 shakes, felt within 50 units of
		/// the source.
		/// </summary>
		private static ShakeParam[] ParamTemplate = new ShakeParam[]
		{
			new ShakeParam()
			{
				mPower = 1.0f,
				mDuration = 0.3f,
				mCount = 10,
				mRange = 50.0f
			},
		};

		private BattleLookCam m_BattleLookCamera;
		/// <summary>
		/// Looked up lazily from the main camera on the first damage request.
		/// </summary>
		private Animator m_CamAnm = null;
		private Utility.Frustum m_Frustum = new Utility.Frustum(); 

		public Utility.Frustum GetFrustum
		{ get { return m_Frustum; } }

		/// <summary>
		/// Calls that change the battle camera do nothing until SetBattleLookCamera has supplied
		/// one.
		/// </summary>
		public void SetBattleCamEnable( bool b )
		{
			if( null == m_BattleLookCamera ) return;
			m_BattleLookCamera.EnableCamera = b;
		}
		public void SetBattleLookCamera( BattleLookCam cam )
		{
			m_BattleLookCamera = cam;
		}

		public void ChangeTargetZoom( Vector3 targetPos )
		{
			if ( m_BattleLookCamera == null ) return;
			m_BattleLookCamera.SetLookPos( targetPos );
		}

		public void SetCameraTiltAngle( Vector3 targetDir )
		{
			if ( m_BattleLookCamera == null ) return;
			m_BattleLookCamera.SetTiltAngle( targetDir );
		}

		public float GetTurnSpeed()
		{
			if ( m_BattleLookCamera == null ) return 0.0f;
			return m_BattleLookCamera.TurnSpeed;
		}

		public float GetTiltMin()
		{
			if ( m_BattleLookCamera == null ) return 0.0f;
			return m_BattleLookCamera.TiltMin;
		}

		public float GetTiltMax()
		{
			if ( m_BattleLookCamera == null ) return 0.0f;
			return m_BattleLookCamera.TiltMax;
		}

		public float GetTiltAngle()
		{
			if ( m_BattleLookCamera == null ) return 0.0f;
			return m_BattleLookCamera.TiltAngle;
		}

		public bool GetUpDownReverse()
		{
			if ( m_BattleLookCamera == null ) return false;
			return m_BattleLookCamera.UpDownReverse;
		}

		public bool GetLRReverse()
		{
			if( m_BattleLookCamera == null ) return false;
			return m_BattleLookCamera.LRReverse;
		}

		public static void CalcTiltAngle( ref float angle, Vector3 dir )
		{
			Vector3 horiz = dir;
			horiz.y = 0.0f;
			// A near-vertical direction has no horizontal heading, so angle is left unchanged.
			if( horiz.sqrMagnitude < 0.0001f ) return;
			horiz.Normalize();

			if( dir.sqrMagnitude < 0.0001f ) return;
			Vector3 dirN = Vector3.Normalize( dir );

			float dotVal = Vector3.Dot( dirN, horiz );
			// 誤差で範囲を越える場合があるためクランプする
			dotVal = Mathf.Clamp( dotVal, -1.0f, 1.0f );
			// Worked example: dir (1,1,0) gives a dot of about 0.707 and an acos of 45 degrees.
			// Since y > 0 the result is -45, while (1,-1,0) gives +45.
			angle = Mathf.Acos( dotVal ) * Mathf.Rad2Deg;
			if( dir.y > 0.0f )
				angle = -angle;
		}

		public Vector3 CalcTiltLimit( Vector3 dir, float minVal, float maxVal )
		{
			// A near-zero direction is returned as is.
			if( dir.sqrMagnitude < 0.0001f ) return dir;

			float angle = 0.0f;
			CameraManager.CalcTiltAngle( ref angle, dir );
			// An out-of-range direction is flattened and rotated by the limit about up × dir,
			// where a positive angle tilts downward. It is then scaled back to its length, so with
			// max 30 a direction 60 degrees down comes back pointing 30 degrees down.
			if( angle > maxVal )
			{
				float tempF = dir.magnitude;
				dir.y = 0.0f;
				dir.Normalize();
				Vector3 tempV = Vector3.Cross( Vector3.up, dir );
				return Quaternion.AngleAxis( maxVal, tempV ) * dir * tempF;
			}else
			if( angle < minVal )
			{
				float tempF = dir.magnitude;
				dir.y = 0.0f;
				dir.Normalize();
				Vector3 tempV = Vector3.Cross( Vector3.up, dir );
				return Quaternion.AngleAxis( minVal, tempV ) * dir * tempF;
			}
			
			return dir;
		}

		public float CalcNowCamTiltLimit( float currentAngle, float minVal, float maxVal )
		{
			// The window is relative to the current camera tilt. With tilt 10, min 20 and max 30
			// the window is -10..40, so currentAngle 50 returns 10, -15 returns -5 and values
			// inside return 0.
			float camTilt = m_BattleLookCamera.TiltAngle;
			float minVal2 = camTilt - minVal;
			float maxVal2 = camTilt + maxVal;

			if( minVal2 > currentAngle )
			{
				return currentAngle - minVal2;
			}else
			if( maxVal2 < currentAngle )
			{
				return currentAngle - maxVal2;
			}
			return 0.0f;
		}

		//-----------------------------------------
		/// <summary>
		/// カメラシェイクのセット
		/// </summary>
		//-----------------------------------------
		public void SetCameraShaker( CameraShake obj )
		{
			mCameraShaker = obj;
		}

		public void ReqCameraShake( eShake type, Vector3 pos, float timeOfs = 0.0f )
		{
			if( mCameraShaker == null )
			{
				AppDebug.Debug.LogWarning( "mCameraShaker is null" );
				return ;
			}
			// The enum value indexes the template array directly.
			ShakeParam param = ParamTemplate[ ( int )type ];

			//-----------------
			// 距離に応じて減衰
			//-----------------
			Vector3 diff = mCameraShaker.transform.position - pos;
			float ratio = diff.magnitude;
			// The shake vector points from the source toward the shaker; a source at the shaker's
			// own position gives a zero vector and so no visible shake.
			diff.Normalize();

			// Strength falls off with distance. At 25 units in a 50 range the scale is 0.5, and
			// its fourth power leaves 0.0625 of the power. Past the range no shake is requested.
			float range = param.mRange - ratio;
			if( range < 0.0f )
			{
				return;
			}
			
			float scale = range / param.mRange;

			Vector3 scaledPower = diff * param.mPower * scale * scale * scale * scale;

			//-----------------
			ReqCameraShake( param.mDuration, param.mCount, scaledPower, timeOfs );
		}

		//-----------------------------------------
		/// <summary>
		/// カメラシェイクのリクエスト
		/// 引数はそのまま適用する
		/// </summary>
		//-----------------------------------------
		public void ReqCameraShake( float duration, int count, Vector3 range, float timeOfs = 0.0f )
		{
			if( mCameraShaker == null )
			{
				AppDebug.Debug.LogWarning( "mCameraShaker is null" );
				return;
			}
			mCameraShaker.ShakeInit( duration, count, range, timeOfs);
		}

		//-----------------------------------------
		/// <summary>
		/// カメラへのダメージ表現のリクエスト
		/// </summary>
		//-----------------------------------------
		public void ReqCameraDamage()
		{
			// The Animator is fetched on demand, so this keeps returning early until a main camera
			// exists.
			GetCameraAnm();
			if( m_CamAnm == null )
			{
				AppDebug.Debug.LogWarning( "m_CamAnm is null" );
				return;
			}
			m_CamAnm.Play( "DamageFilter_mot" );
		}

		//-----------------------------------------
		/// <summary>
		/// カメラアニメーターの取得
		/// </summary>
		//-----------------------------------------
		private void GetCameraAnm()
		{
			if( m_CamAnm == null && Camera.main != null )
			{
				m_CamAnm = Camera.main.GetComponent<Animator>();
			}
		}

		//-----------------------------------------
		/// <summary>
		/// フラスタム再計算
		/// </summary>
		//-----------------------------------------
		public void RecalcFrustum( Camera cam )
		{
			if( cam == null ) return;
			m_Frustum.CalcFrustumVectors( cam );
		}

		//
		// バトルカメラのリセット
		//
		public void ResetCamera()
		{
			if( m_BattleLookCamera == null ) return;
			m_BattleLookCamera.ResetTargetLook();
		}
		public void ResetCameraRev()
		{
			if( m_BattleLookCamera == null ) return;
			m_BattleLookCamera.ResetTargetLookRev();
		}
	}
}
