using System;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;

namespace App
{
	/// <summary>
	/// The settings panel of the options pop-up (SettingRoot): volume sliders, graphic level toggles and the
	/// camera settings. It shows ConfigManager's config and writes each change into it at once (volumes and
	/// graphic level are applied); OptionMain saves it on closing.
	/// </summary>
	public class OptionSetting : MonoBehaviour
	{
		Slider m_BgmSlider, m_SeSlider, m_VoiceSlider;
		Slider m_UDSensitive, m_LRSensitive, m_UDRate, m_LRRate, m_AimUDRate, m_AimLRRate;
		Toggle m_YRev, m_XRev, m_Assist, m_AutoLook, m_MapRotate, m_SwipeCam;
		readonly Toggle[] m_GraphicToggles = new Toggle[(int)GraphicUtil.eLevel.MAX];
		GameObject m_RetireConfirm = null;
		Action m_CBGraphicLevelChange = null;
		/// <summary>
		/// While show() writes values, the listeners do nothing. Showing never writes back to the
		/// config or re-applies volume or graphic level.
		/// </summary>
		bool m_IsSetting = false;

		/// <summary>Called after the graphic level was changed here.</summary>
		public void SetCBGraphicLevelChange(Action cb)
		{
			m_CBGraphicLevelChange = cb;
		}

		/// <summary>Closes a retire confirmation still open (the panel was left).</summary>
		public void OnRetire()
		{
			if (null != m_RetireConfirm) { m_RetireConfirm.SetActive(false); }
		}

		void Awake()
		{
			// Slider values are truncated to int.
			m_BgmSlider = slider("Sound/BGM/Slider", v => cfg().bgm_volume = (int)v, true);
			m_SeSlider = slider("Sound/SE/Slider", v => cfg().se_volume = (int)v, true);
			m_VoiceSlider = slider("Sound/Voice/Slider", v => cfg().voice_volume = (int)v, true);
			m_UDSensitive = slider("Camera/UDSensitive/Slider", v => cfg().cam_UDSensitive = (int)v, false);
			m_LRSensitive = slider("Camera/LRSensitive/Slider", v => cfg().cam_LRSensitive = (int)v, false);
			m_UDRate = slider("Camera/UDRate/Slider", v => cfg().cam_UDRate = (int)v, false);
			m_LRRate = slider("Camera/LRRate/Slider", v => cfg().cam_LRRate = (int)v, false);
			m_AimUDRate = slider("Camera/AimUDRate/Slider", v => cfg().cam_aimUDRate = (int)v, false);
			m_AimLRRate = slider("Camera/AimLRRate/Slider", v => cfg().cam_aimLRRate = (int)v, false);
			m_YRev = toggle("Camera/Toggle_YRev", b => cfg().cam_y_rev = b);
			m_XRev = toggle("Camera/Toggle_XRev", b => cfg().cam_x_rev = b);
			m_Assist = toggle("Camera/Toggle_Assist", b => cfg().cam_assist = b);
			m_AutoLook = toggle("Camera/Toggle_AutoLook", b => cfg().auto_look = b);
			m_MapRotate = toggle("Camera/Toggle_MapRotate", b => cfg().map_rotate = b);
			m_SwipeCam = toggle("Camera/Toggle_SwipeCam", b => cfg().swipe_cam = b);
			for (int i = 0; i < m_GraphicToggles.Length; i++)
			{
				var level = (GraphicUtil.eLevel)i;
				// Each toggle captures its own level. Turning a toggle off does nothing; only the
				// one turned on sets the level.
				m_GraphicToggles[i] = toggle("Graphic/Toggle_" + level, b => { if (b) { setGraphicLevel(level); } });
			}
			Transform retire = transform.Find("Retire/Confirm");
			if (null != retire) { m_RetireConfirm = retire.gameObject; }
		}

		void OnEnable()
		{
			// The panel shows the config every time it is enabled.
			show();
		}

		static ConfigSave cfg()
		{
			ConfigManager mgr = SingletonGO<ConfigManager>.Instance;
			// The cache is created when missing, so cfg() never returns the empty cache.
			return mgr.Cache ?? mgr.ResetCache();
		}

		Slider slider(string path, Action<float> set, bool isVolume)
		{
			Transform t = transform.Find(path);
			Slider s = null != t ? t.GetComponent<Slider>() : null;
			// A missing UI path gives null, and setValue and setOn skip null.
			if (null == s) { return null; }
			// Volumes run from 0. Camera values start at 1 because they pick ConfigDefine entries
			// 1-based.
			s.minValue = isVolume ? 0 : 1;
			s.maxValue = ConfigSave.PARAM_MAX;
			s.onValueChanged.AddListener(v =>
			{
				if (m_IsSetting) { return; }
				set(v);
				if (isVolume) { SingletonGO<ConfigManager>.Instance.ApplyVolume(); }
			});
			return s;
		}

		Toggle toggle(string path, Action<bool> set)
		{
			Transform t = transform.Find(path);
			Toggle tg = null != t ? t.GetComponent<Toggle>() : null;
			if (null == tg) { return null; }
			tg.onValueChanged.AddListener(b => { if (!m_IsSetting) { set(b); } });
			return tg;
		}

		void setGraphicLevel(GraphicUtil.eLevel level)
		{
			// Picking the current level again starts no graphic change and skips the callback.
			if (cfg().graphic_level == level) { return; }
			cfg().graphic_level = level;
			GraphicUtil.SetGraphicLevel(level).AsStart("GraphicLevel");
			if (null != m_CBGraphicLevelChange) { m_CBGraphicLevelChange(); }
		}

		/// <summary>Shows the config's values.</summary>
		void show()
		{
			ConfigSave c = cfg();
			m_IsSetting = true;
			setValue(m_BgmSlider, c.bgm_volume);
			setValue(m_SeSlider, c.se_volume);
			setValue(m_VoiceSlider, c.voice_volume);
			setValue(m_UDSensitive, c.cam_UDSensitive);
			setValue(m_LRSensitive, c.cam_LRSensitive);
			setValue(m_UDRate, c.cam_UDRate);
			setValue(m_LRRate, c.cam_LRRate);
			setValue(m_AimUDRate, c.cam_aimUDRate);
			setValue(m_AimLRRate, c.cam_aimLRRate);
			setOn(m_YRev, c.cam_y_rev);
			setOn(m_XRev, c.cam_x_rev);
			setOn(m_Assist, c.cam_assist);
			setOn(m_AutoLook, c.auto_look);
			setOn(m_MapRotate, c.map_rotate);
			setOn(m_SwipeCam, c.swipe_cam);
			for (int i = 0; i < m_GraphicToggles.Length; i++) { setOn(m_GraphicToggles[i], (int)c.graphic_level == i); }
			m_IsSetting = false;
		}

		static void setValue(Slider s, int v) { if (null != s) { s.value = v; } }
		static void setOn(Toggle t, bool b) { if (null != t) { t.isOn = b; } }
	}
}
