using UnityEngine;
using Zenlavan;

namespace App
{
	/// <summary>
	/// The battle camera: follows the own character from behind at a tilt (TiltMin..TiltMax), turned
	/// by the aim axes at TurnSpeed; the reverse settings come from the options (ConfigSave).
	/// </summary>
	public class BattleLookCam : MonoBehaviour
	{
		public float TurnSpeed = 120.0f;
		public float TiltMin = -30.0f;
		public float TiltMax = 60.0f;
		public float Distance = 4.0f;
		public float Height = 1.6f;

		private float m_TiltAngle = 15.0f;
		private float m_TurnAngle = 0.0f;
		private Vector3 m_LookPos;
		private bool m_IsLookPos = false;

		/// <summary>The camera follows (false: another camera work has it).</summary>
		public bool EnableCamera { get; set; }
		public float TiltAngle { get { return m_TiltAngle; } }

		public bool UpDownReverse
		{
			get { return null != SingletonGO<ConfigManager>.Instance && null != SingletonGO<ConfigManager>.Instance.Cache && SingletonGO<ConfigManager>.Instance.Cache.cam_y_rev; }
		}

		public bool LRReverse
		{
			get { return null != SingletonGO<ConfigManager>.Instance && null != SingletonGO<ConfigManager>.Instance.Cache && SingletonGO<ConfigManager>.Instance.Cache.cam_x_rev; }
		}

		private void Awake()
		{
			EnableCamera = true;
		}

		private void Start()
		{
			if (null != LocalSystem<CameraManager>.Instance)
			{
				LocalSystem<CameraManager>.Instance.SetBattleLookCamera(this);
			}
		}

		/// <summary>Looks at a point (a zoom on a target) instead of following.</summary>
		public void SetLookPos(Vector3 pos)
		{
			m_LookPos = pos;
			m_IsLookPos = true;
		}

		/// <summary>Tilts to look along dir.</summary>
		public void SetTiltAngle(Vector3 dir)
		{
			float horiz = new Vector2(dir.x, dir.z).magnitude;
			if (horiz < 0.0001f && Mathf.Abs(dir.y) < 0.0001f)
			{
				return;
			}
			m_TiltAngle = Mathf.Clamp(-Mathf.Atan2(dir.y, horiz) * Mathf.Rad2Deg, TiltMin, TiltMax);
		}

		/// <summary>Behind the own character, level.</summary>
		public void ResetTargetLook()
		{
			m_IsLookPos = false;
			m_TiltAngle = 15.0f;
			Transform target = Target();
			if (null != target)
			{
				m_TurnAngle = target.eulerAngles.y;
			}
		}

		/// <summary>In front of the own character, looking at it (the ladder going down).</summary>
		public void ResetTargetLookRev()
		{
			ResetTargetLook();
			m_TurnAngle += 180.0f;
		}

		private Transform Target()
		{
			CharacterManager mgr = LocalSystem<CharacterManager>.Instance;
			return null != mgr && null != mgr.MainCharacter ? mgr.MainCharacter.transform : null;
		}

		private void LateUpdate()
		{
			if (!EnableCamera)
			{
				return;
			}
			Transform target = Target();
			if (null == target)
			{
				return;
			}
			App.CrossPlatformInput.CrsInputManager input = LocalSystem<App.CrossPlatformInput.CrsInputManager>.Instance;
			if (null != input)
			{
				float x = input.GetAxis("AimX") * (LRReverse ? -1f : 1f);
				float y = input.GetAxis("AimY") * (UpDownReverse ? -1f : 1f);
				m_TurnAngle += x * TurnSpeed * Time.deltaTime;
				m_TiltAngle = Mathf.Clamp(m_TiltAngle - y * TurnSpeed * Time.deltaTime, TiltMin, TiltMax);
			}
			Vector3 look = m_IsLookPos ? m_LookPos : target.position + Vector3.up * Height;
			Quaternion rot = Quaternion.Euler(m_TiltAngle, m_TurnAngle, 0f);
			transform.rotation = rot;
			transform.position = look - rot * Vector3.forward * Distance;
		}
	}
}
