/*
 * Keeps the live config in memory and writes copies to save data in the background. ApplyConfig
 * makes a new ConfigSave live, pushes its volumes to AppSoundManager and runs the graphic-level
 * change, and the getters read the live copy, with fallbacks when none is set. Save queues a copy,
 * and Update hands it to SaveDataManager once no earlier save is running, then steps that save one
 * MoveNext per frame until it ends.
 */
using Zenlavan;
using System;
using System.Collections;
using System.Collections.Generic;

namespace App
{

	/// <summary>
	/// コンフィグマネージャー.
	/// </summary>
	public class ConfigManager : SingletonGO<ConfigManager>
	{
		private EnhancedEnumerator	m_SaveProc;
		/// <summary>
		/// A snapshot waiting for the next save; a newer Save replaces it, so only the latest
		/// queued snapshot gets written.
		/// </summary>
		private ConfigSave m_ReqSaveCache = null;
		private ConfigSave m_CurrentSaveCache = null;

		/// <summary>
		/// True only while a snapshot is queued; it turns false as soon as the save starts, not
		/// when the save finishes.
		/// </summary>
		public bool IsMoveSave
		{
			get{ return (null != m_ReqSaveCache); }
		}
		public ConfigSave Cache { get { return m_CurrentSaveCache; } }

		/// <summary>
		/// Makes a new ConfigSave live and returns it, so edits to the returned object show up in
		/// every getter.
		/// </summary>
		public ConfigSave ResetCache()
		{
			m_CurrentSaveCache = new ConfigSave();
			return m_CurrentSaveCache;
		}

		private void Update()
		{
			UpdateSaveCache();
		}

		private void UpdateSaveCache()
		{
			SaveDataManager m_SaveDataManager = SingletonGO<SaveDataManager>.Instance;
			if (null == m_SaveDataManager)
			{
				return;
			}

			// A queued snapshot starts only when no save is running, so two saves never overlap.
			if( (null == m_SaveProc) && (null != m_ReqSaveCache) )
			{
				m_SaveProc = m_SaveDataManager.Save<ConfigSave>( m_ReqSaveCache ) ;
				m_ReqSaveCache = null;
			}

			if( null != m_SaveProc )
			{
				if( !m_SaveProc.MoveNext() )
				{
					m_SaveProc = null;
				}
			}
		}

		/// <summary>
		/// Clears the all.
		/// </summary>
		public	void	ClearAll()
		{
			m_SaveProc = null;
			m_ReqSaveCache = null;
			m_CurrentSaveCache = null;
		}

		/// <summary>
		/// Saveで登録されたConfigをセーブデータに保存
		/// </summary>
		public void Save()
		{
			// The clone keeps later edits to Cache out of the queued data. Cache must be set by
			// ResetCache or ApplyConfig before this call.
			m_ReqSaveCache = m_CurrentSaveCache.Clone() as ConfigSave;
		}

		/// <summary>
		/// コンフィグの適用
		/// </summary>
		public EnhancedEnumerator	ApplyConfig(ConfigSave config , bool withFade = true )
		{
			return _ApplyConfig( config , true ).AsEnhanced();
		}

		private IEnumerator _ApplyConfig(ConfigSave config , bool withFade = true )
		{
			if( null == config )
			{
				yield break;
			}
			// When a live config exists and CheckUpdate reports false for the new one, nothing is
			// applied.
			if( (null != m_CurrentSaveCache) && ( false == m_CurrentSaveCache.CheckUpdate( config ) ) )
			{
				yield break;
			}

			// The new config becomes live before the save manager is checked, so the getters use
			// it even when the steps below are skipped.
			m_CurrentSaveCache = config;

			SaveDataManager saveMng = SingletonGO<SaveDataManager>.Instance;
			if (null == saveMng)
			{
				yield break;
			}

			ConfigSave orgData = saveMng.GetData<ConfigSave>();
			if( null == orgData )
			{
				yield break;
			}

			// Volumes and graphics are applied only when saved config data exists.
			ApplyVolume();

			EnhancedEnumerator coroutine = GraphicUtil.SetGraphicLevel(config.graphic_level, withFade);
			while (coroutine.MoveNext()) yield return coroutine.Current;

			yield break;
		}

		public	bool	IsCamYRev()
		{
			if (null == m_CurrentSaveCache)
			{
				return false;
			}
			return m_CurrentSaveCache.cam_y_rev;
		}

		public	bool	IsCamXRev()
		{
			if (null == m_CurrentSaveCache)
			{
				return false;
			}
			return m_CurrentSaveCache.cam_x_rev;
		}

		public	bool	IsCamAssist()
		{
			if (null == m_CurrentSaveCache)
			{
				return false;
			}
			return m_CurrentSaveCache.cam_assist;
		}

		public	bool	IsCamAutoLook()
		{
			if (null == m_CurrentSaveCache)
			{
				return false;
			}
			return m_CurrentSaveCache.auto_look;
		}

		public	bool	IsMapRotate()
		{
			if (null == m_CurrentSaveCache)
			{
				return false;
			}
			return m_CurrentSaveCache.map_rotate;
		}

		public	bool	IsSwipeCam()
		{
			if (null == m_CurrentSaveCache)
			{
				return false;
			}
			return m_CurrentSaveCache.swipe_cam;
		}

		public	float	GetCamLRRate()
		{
			if( null == m_CurrentSaveCache )
			{
				return 0.0f;
			}

			// Settings count from 1 and are clamped to the table: with 5 entries, a setting of 3
			// reads entry 2, 0 or less reads entry 0, and 9 reads entry 4.
			int idx = Math.Max( Math.Min( m_CurrentSaveCache.cam_LRRate - 1 , ConfigDefine.CamLRRate.Length-1) , 0 );

			return ConfigDefine.CamLRRate[ idx ];
		}

		public	float	GetCamUDRate()
		{
			if( null == m_CurrentSaveCache )
			{
				return 0.0f;
			}
			int idx = Math.Max( Math.Min( m_CurrentSaveCache.cam_UDRate - 1 , ConfigDefine.CamUDRate.Length-1) , 0 );
			return ConfigDefine.CamUDRate[ idx ];
		}

		public	float	GetCamLRSensitive()
		{
			if( null == m_CurrentSaveCache )
			{
				return 0.0f;
			}
			int idx = Math.Max( Math.Min( m_CurrentSaveCache.cam_LRSensitive - 1 , ConfigDefine.CamLRSensitive.Length-1) , 0 );
			return ConfigDefine.CamLRSensitive[ idx ];
		}

		public	float	GetCamUDSensitive()
		{
			if( null == m_CurrentSaveCache )
			{
				return 0.0f;
			}
			int idx = Math.Max( Math.Min( m_CurrentSaveCache.cam_UDSensitive - 1 , ConfigDefine.CamUDSensitive.Length-1) , 0 );
			return ConfigDefine.CamUDSensitive[ idx ];
		}

		public	float	GetCamAimLRRate()
		{
			if( null == m_CurrentSaveCache )
			{
				return 0.0f;
			}
			int idx = Math.Max( Math.Min( m_CurrentSaveCache.cam_aimLRRate - 1 , ConfigDefine.CamAimLRRate.Length-1) , 0 );
			return ConfigDefine.CamAimLRRate[ idx ];
		}

		public	float	GetCamAimUDRate()
		{
			if( null == m_CurrentSaveCache )
			{
				return 0.0f;
			}
			int idx = Math.Max( Math.Min( m_CurrentSaveCache.cam_aimUDRate - 1 , ConfigDefine.CamAimUDRate.Length-1) , 0 );
			return ConfigDefine.CamAimUDRate[ idx ];
		}

		public void	ApplyVolume()
		{
			if( (null == m_CurrentSaveCache ) || (null == SingletonGO<AppSoundManager>.Instance) )
			{
				return;
			}

			// Stored volumes are divided by ten, so a stored 7 becomes 0.7.
			SingletonGO<AppSoundManager>.Instance.SetVolumeBGM(	m_CurrentSaveCache.bgm_volume / 10.0f);
			SingletonGO<AppSoundManager>.Instance.SetVolumeSE(	m_CurrentSaveCache.se_volume / 10.0f);
			SingletonGO<AppSoundManager>.Instance.SetVolumeVoice(m_CurrentSaveCache.voice_volume / 10.0f);
		}
	}
}
