/*
 * Plays sound through the CriAtom runtime from a singleton GameObject. InstallData downloads
 * archives, and BindCpk mounts them into one shared binder. RegistAcf and SetupCueSheet then read
 * the ACF and cue sheets through that binder and record each cue name in m_CueDic. Play looks a
 * cue up there, points one of three sources (BGM, SE or voice) at its sheet and wraps the result
 * in SoundPlayBack. ClearAll tears this down in reverse order, and SoundPlayer is a static front
 * that returns an empty playback when no manager exists.
 */
using Zenlavan;
using System;
using System.Collections;
using System.Collections.Generic;
using AppDebug;

namespace App
{
	public class AppSoundManager : SingletonGO<AppSoundManager>
	{
		CriFsBinder m_Binder;

		/// <summary>
		/// Maps each bound archive path to the id its bind request returned, so UnbindCpk can
		/// release one path or all of them.
		/// </summary>
		Dictionary<string,uint> m_BindIds = new Dictionary<string, uint>();
		/// <summary>
		/// Links a cue's info to the name of the sheet that holds it, since Play must set that
		/// sheet on a source before playing by cue name.
		/// </summary>
		public class PlayCueInfo
		{
			public CriAtomEx.CueInfo m_CueInfo;
			public string m_CueSheet;
		}
		/// <summary>
		/// Keyed by cue name over every registered sheet; when two sheets share a cue name the
		/// sheet registered first keeps it and the later one is logged.
		/// </summary>
		Dictionary<string,PlayCueInfo> m_CueDic = new Dictionary<string, PlayCueInfo>();
		public Dictionary<string,PlayCueInfo> GetCueDic()
		{
			return m_CueDic;
		}
		/// <summary>
		/// Lets UnRegister unregister the ACF only when RegistAcf has run since the last reset.
		/// </summary>
		bool m_IsRegisterACF = false;

		/// <summary>
		/// One source per channel, all created in Awake; each play on a channel reuses that source
		/// and only swaps its cue sheet.
		/// </summary>
		CriAtomSource m_AtmSrcBGM;
		CriAtomSource m_AtmSrcSE;
		CriAtomSource m_AtmSrcVoice;

		/// <summary>
		/// Created on first use and created again after ClearAll disposes it, so loads after a
		/// reset go into a fresh binder with no archives bound.
		/// </summary>
		CriFsBinder Binder
		{
			get
			{
				if (null == m_Binder)
				{
					m_Binder = new CriFsBinder();
				}
				return m_Binder;
			}
		}

		void Awake()
		{
			m_AtmSrcBGM = gameObject.AddComponent<CriAtomSource>();
			m_AtmSrcSE = gameObject.AddComponent<CriAtomSource>();
			m_AtmSrcVoice = gameObject.AddComponent<CriAtomSource>();
		}

		void OnDestroy()
		{
			ClearAll();
		}
	
		/// <summary>
		/// Cue sheets and the ACF, which were read through the binder, are removed before its
		/// archives are unbound and the binder is disposed; OnDestroy runs this too.
		/// </summary>
		public void	ClearAll()
		{
			UnRegister();
			UnbindCpk();

			if (null != m_Binder)
			{
				m_Binder.Dispose();
				m_Binder = null;
			}
		}
		void UnbindCpk()
		{
			foreach (var kv in m_BindIds)
			{
				var id = kv.Value;
				CriFsBinder.Unbind(id);
			}
			m_BindIds.Clear();
		}
		/// <summary>
		/// An unknown path is only logged; nothing is unbound.
		/// </summary>
		void UnbindCpk(string path)
		{
			if( false == m_BindIds.ContainsKey(path) )
			{
				Debug.LogError("path not found : {0}", path);
				return;
			}
			var id = m_BindIds[path];
			CriFsBinder.Unbind(id);
			m_BindIds.Remove(path);
		}

		/// <summary>
		/// Sets up the web installer with three installers and a 60-second inactivity timeout;
		/// InstallEnd finalizes the module.
		/// </summary>
		public void	InstallInit()
		{
			CriFsWebInstaller.ModuleConfig webConfig = CriFsWebInstaller.defaultModuleConfig;
			webConfig.numInstallers = 3;
			webConfig.inactiveTimeoutSec = 60;
			CriFsWebInstaller.InitializeModule(webConfig);
		}
		public void	InstallEnd()
		{
			CriFsWebInstaller.FinalizeModule();
		}

		/// <summary>
		/// The request error, null on success, is the final EndEnumerator value, so callers check
		/// it after the enumerator ends.
		/// </summary>
		public EnhancedEnumerator	InstallData(string srcPath , string dstPath, Action<float,float> progress , int maxNum , int count)
		{
			return _InstallData(srcPath, dstPath, progress , maxNum , count).AsEnhanced();
		}

		private IEnumerator _InstallData(string srcPath , string dstPath, Action<float,float> progress , int maxNum , int count)
		{
			var request = CriFsUtility.WebInstall(srcPath, dstPath);
			while(!request.isDone)
			{
				if( null != progress )
				{
					// Adds count to the request's own progress and passes maxNum unchanged: with
					// count 2, maxNum 5 and request.progress 0.5 the callback gets (2.5, 5). It is
					// not called once the request is done.
					progress( request.progress + count , maxNum );
				}
				yield return null;
			}
			yield return new EndEnumerator( request.error );
		}

		/// <summary>
		/// Like InstallData, the error comes back as the final EndEnumerator value; the bind id is
		/// kept only when there is no error.
		/// </summary>
		public EnhancedEnumerator	BindCpk(string path)
		{
			return _BindCpk(path).AsEnhanced();
		}

		IEnumerator _BindCpk(string path)
		{
			var request = CriFsUtility.BindCpk(Binder,path);
			while(!request.isDone)
			{
				yield return null;
			}
			if( request.error == null)
			{
				// A path already bound is unbound first, so m_BindIds keeps one live id per path
				// and the older binding is not left mounted after its id is overwritten.
				if( true == m_BindIds.ContainsKey(path))
				{
					Debug.LogError("BindCpk bindid contains : {0}", path);
					UnbindCpk(path);
				}
				m_BindIds[path] = request.bindId;
			}
			yield return new EndEnumerator( request.error );
		}

		/// <summary>
		/// Reads the ACF through Binder, so the archive holding acfPath has to be bound first.
		/// </summary>
		public void	RegistAcf( string acfPath )
		{
			CriAtomEx.RegisterAcf(Binder, acfPath);
			m_IsRegisterACF = true;
		}

		public void	UnRegister()
		{
			// Cue sheets are removed only while a CriAtom component exists in the scene, but the
			// cue map is cleared either way.
			CriAtom atm = FindObjectOfType<CriAtom>();
			if(null != atm)
			{
				foreach( var cue in m_CueDic)
				{
					if(true == String.IsNullOrEmpty(cue.Value.m_CueSheet))
					{
						continue;
					}								
					CriAtom.RemoveCueSheet(cue.Value.m_CueSheet);
				}
			}
			m_CueDic.Clear();

			if(true == m_IsRegisterACF)
			{
				CriAtomEx.UnregisterAcf();
				m_IsRegisterACF = false;
			}
		}

		public void	SetupCueSheet(string cueSheetName)
		{
			// Both files take the sheet's name: "title" loads "title.acb" and "title.awb" through
			// Binder.
			AddCueSheet(cueSheetName, cueSheetName + ".acb", cueSheetName + ".awb");
		}

		void AddCueSheet(string cueSheetName, string acbPath, string awbPath)
		{
			if(true == String.IsNullOrEmpty(cueSheetName))
			{
				Debug.LogError("AddCueSheet cueSheetName is empty : {0}", cueSheetName);
				return;				
			}

			// A sheet name that is already loaded is refused before any file is read, so its cues
			// are not recorded twice.
			if(null != CriAtom.GetAcb(cueSheetName))
			{
				Debug.LogError("AddCueSheet ContainsKey : {0}", cueSheetName);
				return;
			}

			var cueSheet = CriAtom.AddCueSheet(cueSheetName, acbPath, awbPath,Binder);	
			if(null == cueSheet)
			{
				Debug.LogError("cueSheet is null : {0},{1},{2}",cueSheetName, acbPath,awbPath);
				return;
			}

			//cue check
			if( null != cueSheet.acb)
			{
				CriAtomEx.CueInfo[] cueList = cueSheet.acb.GetCueInfoList();
				for(int i=0 ; i<cueList.Length ; i++)
				{
					if( true == m_CueDic.ContainsKey(cueList[i].name))
					{
						Debug.LogError("same cue name : {0},{1},{2} cue:{3}",cueSheetName,acbPath, awbPath, cueList[i].name);
					}
					else
					{
						m_CueDic[cueList[i].name] = new PlayCueInfo{ m_CueInfo = cueList[i] , m_CueSheet = cueSheetName };						
					}
				}
			}
		}

		/// <summary>
		/// Records the cues of sheets already attached to a CriAtom component, under each sheet's
		/// own name. A null entry logs its index and ends the whole loop, so the sheets after it
		/// are not recorded.
		/// </summary>
		public void	AddCueSheetAll(CriAtom criAtom)
		{
			for( int i = 0 ; i < criAtom.cueSheets.Length ; i++)
			{
				var cueSheet = criAtom.cueSheets[i];
				if(null == cueSheet)
				{
					Debug.LogError("acb is null : {0}",i);
					return;
				}

				if( null != cueSheet.acb)
				{
					CriAtomEx.CueInfo[] cueList = cueSheet.acb.GetCueInfoList();
					for( int j=0 ; j < cueList.Length ; j++ )
					{
						if( true == m_CueDic.ContainsKey(cueList[j].name))
						{
							Debug.LogError("same cue name : {0} cue:{1}",cueSheet.name, cueList[j].name);
						}
						else
						{
							m_CueDic[cueList[j].name] = new PlayCueInfo{ m_CueInfo = cueList[j] , m_CueSheet = cueSheet.name };							
						}
					}
				}
			}
		}

		/// <summary>
		/// PlayBGM, PlaySE and PlayVoice differ only in the source they hand to Play; a missing
		/// source gives an empty SoundPlayBack.
		/// </summary>
		public SoundPlayBack	PlayBGM(string cueName)
		{
			if(null == m_AtmSrcBGM)
			{
				Debug.LogError("PlayBGM , AtomSource is null : {0}", cueName);
				return new SoundPlayBack();
			}
			return Play(cueName, m_AtmSrcBGM);
		}

		public void StopBGM()
		{
			if(null == m_AtmSrcBGM)
			{
				Debug.LogError("StopBGM , AtomSource is null");
				return;
			}
			Stop(m_AtmSrcBGM);
		}

		public SoundPlayBack	PlaySE(string cueName)
		{
			if(null == m_AtmSrcSE)
			{
				Debug.LogError("PlayBGM , AtomSource is null : {0}", cueName);
				return new SoundPlayBack();
			}
			return Play(cueName, m_AtmSrcSE);
		}

		public void StopSE()
		{
			if(null == m_AtmSrcSE)
			{
				Debug.LogError("StopSE , AtomSource is null");
				return;
			}
			Stop(m_AtmSrcSE);
		}

		public SoundPlayBack	PlayVoice(string cueName)
		{
			if(null == m_AtmSrcVoice)
			{
				Debug.LogError("PlayVoice , AtomSource is null : {0}", cueName);
				return new SoundPlayBack();
			}
			return Play(cueName, m_AtmSrcVoice);
		}

		public void StopVoice()
		{
			if(null == m_AtmSrcVoice)
			{
				Debug.LogError("StopVoice , AtomSource is null");
				return;
			}
			Stop(m_AtmSrcVoice);
		}

		public SoundPlayBack	Play(string cueName , CriAtomSource src)
		{
			if(null == src)
			{
				Debug.LogWarning("Play source is null : {0}", cueName);
				return new SoundPlayBack();
			}
			if(false == m_CueDic.ContainsKey(cueName))
			{
				Debug.LogWarning("Play cueName not found : {0}", cueName);
				return new SoundPlayBack();
			}
			var info = m_CueDic[cueName];
			// The source plays by cue name within its current sheet, so the sheet has to be set
			// first.
			src.cueSheet = info.m_CueSheet;
			return new SoundPlayBack(src.Play(cueName));
		}

		public void Stop(CriAtomSource src)
		{
			if(null == src)
			{
				Debug.LogWarning("Stop source is null");
				return;
			}

			src.Stop();
		}

		public	void	SetVolumeBGM(float volume)
		{
			SetValumeCategory("BGM", volume);
		}
		public void SetVolumeSE(float volume)
		{
			SetValumeCategory("SE", volume);
		}
		public void SetVolumeVoice(float volume)
		{
			SetValumeCategory("VOICE", volume);
		}

		/// <summary>
		/// The names "BGM", "SE" and "VOICE" have to match categories defined in the registered
		/// ACF.
		/// </summary>
		public void SetValumeCategory( string category, float volume)
		{
			CriAtomExCategory.SetVolume(category, volume);
		}
	}

	/// <summary>
	/// Looks the manager up on each call; with no manager, play calls return an empty SoundPlayBack
	/// and stop calls do nothing.
	/// </summary>
	static class SoundPlayer
	{
		public static SoundPlayBack BGM(string cueName)
		{
			if(null == SingletonGO<AppSoundManager>.Instance)
			{
				return new SoundPlayBack();
			}

			return SingletonGO<AppSoundManager>.Instance.PlayBGM(cueName);
		}
		
		public static void BGMStop()
		{
			if(null == SingletonGO<AppSoundManager>.Instance)
			{
				return;
			}
			SingletonGO<AppSoundManager>.Instance.StopBGM();
		}
		
		public static SoundPlayBack SE(string cueName)
		{
			if(null == SingletonGO<AppSoundManager>.Instance)
			{
				return new SoundPlayBack();
			}
			return SingletonGO<AppSoundManager>.Instance.PlaySE(cueName);
		}
		
		public static void SEStop()
		{
			if(null == SingletonGO<AppSoundManager>.Instance)
			{
				return;
			}
			SingletonGO<AppSoundManager>.Instance.StopSE();
		}

		public static SoundPlayBack Voice(string cueName)
		{
			if(null == SingletonGO<AppSoundManager>.Instance)
			{
				return new SoundPlayBack();
			}
			return SingletonGO<AppSoundManager>.Instance.PlayVoice(cueName);
		}
		
		public static void VoiceStop()
		{
			if(null == SingletonGO<AppSoundManager>.Instance)
			{
				return;
			}
			SingletonGO<AppSoundManager>.Instance.StopVoice();
		}

		public static SoundPlayBack Play(string cueName , CriAtomSource src)
		{
			if(null == SingletonGO<AppSoundManager>.Instance)
			{
				return new SoundPlayBack();
			}
			return SingletonGO<AppSoundManager>.Instance.Play(cueName,src);
		}

		public static void Stop(CriAtomSource src)
		{
			if(null == SingletonGO<AppSoundManager>.Instance)
			{
				return;
			}
			SingletonGO<AppSoundManager>.Instance.Stop(src);
		}

		/// <summary>
		/// These system cues discard the returned playback, so only SEStop, which stops the whole
		/// SE source, can end them.
		/// </summary>
		public static void	DECIDE()
		{
			SE("SE_SYS_0000");//決定音
		}

		public	static void	OK()
		{
			SE("SE_SYS_0001");//OK音
		}

		public	static void	CANCEL()
		{
			SE("SE_SYS_0002");//キャンセル音 ＝ No
		}

		public static void	NG()
		{
			SE("SE_SYS_0003");//使用不可
		}
	}

	public struct SoundPlayBack
	{
		CriAtomExPlayback	m_ExPlayBack;
		
		public SoundPlayBack(CriAtomExPlayback pb)
		{
			m_ExPlayBack = pb;	
		}
		public bool IsPlay()
		{
			return ( this.m_ExPlayBack.status == CriAtomExPlayback.Status.Playing );
		}
		/// <summary>
		/// Only the Removed status counts as stopped, so a sound in any status other than Playing
		/// or Removed reports false from both checks.
		/// </summary>
		public	bool	IsStop()
		{
			return ( this.m_ExPlayBack.status == CriAtomExPlayback.Status.Removed );
		}
		public	void	Stop()
		{
			this.m_ExPlayBack.Stop();
		}

		public	void	Pause()
		{
			this.m_ExPlayBack.Pause();
		}
		public	void	Resume()
		{
			this.m_ExPlayBack.Resume( CriAtomEx.ResumeMode.PausedPlayback );
		}
	}
}
