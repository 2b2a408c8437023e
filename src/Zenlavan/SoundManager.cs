using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Zenlavan
{
	/// <summary>
	/// サウンドマネージャー
	/// </summary>
	public class SoundManager : SingletonGO <SoundManager>
	{
		/// <summary>
		/// BGMのフェードに適用する時間 ( 秒 )
		/// </summary>
		const float BGM_FADE_TIME = 0.300f;

		/// <summary>
		/// Static so the resume window survives across instances; while set, tick skips jingle, BGM
		/// and SE updates until one second has passed.
		/// </summary>
		static bool _onResume = false;
		static float _onResumeTime = 0.0f;


		/// <summary>
		/// システム情報.
		/// </summary>
		SystemInfo								_systemInfo = null;

		/// <summary>
		/// 現在のリスナー情報への参照.
		/// </summary>
		AudioListener							_currentListener = null;
		/// <summary>
		/// マネージャの初期リスナー情報への参照.
		/// </summary>
		AudioListener							_defaultListener = null;

		/// <summary>
		/// サウンドオプションインターフェイス ( 外部から設定する ) .
		/// </summary>
		ISoundOption							_soundOption = null;

		/// <summary>
		/// サウンドファイル単位のサウンドデータ辞書 [ key = audioGroup ] .
		/// </summary>
		Dictionary < string, SoundData >	_soundDataInfo = new Dictionary < string, SoundData >();

		/// <summary>
		///現在のジングル情報.
		/// </summary>
		AudioPlayInfo							_jingleInfo = null;

		/// <summary>
		/// BGM用の AudioSource.
		/// </summary>
		AudioSource								_bgmVoice = null;

		/// <summary>
		/// SE用の AudioSource.
		/// </summary>
		AudioSource[]							_voiceList = null;

		/// <summary>
		/// ジングルの終了後に BGM を復帰するか ( true = 復帰します ).
		/// </summary>
		bool									_isResumeBGM = false;

		/// <summary>
		/// BGMのフェードオブジェクト.
		/// </summary>
		Fader									_bgmFader = null;

		/// <summary>
		/// 現在のBGM情報.
		/// </summary>
		AudioPlayInfo							_bgmInfo = null;

		/// <summary>
		/// 次に再生する BGM の情報.
		/// </summary>
		AudioPlayInfo							_nextBGMInfo = null;



		/// <summary>
		/// iPod の音楽再生を中断し game の BGM を再生するか .
		/// </summary>
		static bool enableChangeState = false;
		
		
		/// <summary>
		/// システム情報
		/// </summary>
		class SystemInfo
		{
			/// <summary>
			/// SEを有効にするか .
			/// </summary>
			public bool		enableSe = false;

			/// <summary>
			/// BGM を有効にするか .
			/// </summary>
			public bool		enableBGM = false;

			/// <summary>
			/// 音量設定値 .
			/// </summary>
			public Volume	volume;

			/// <summary>
			/// iPod の音楽が再生中か .
			/// </summary>
			public bool		isMusicPlaying = false;
		}


		/// <summary>
		/// 音声再生情報
		/// </summary>
		class AudioPlayInfo
		{
			/// <summary>
			/// 対象となるオーディオファイルのグループ.
			/// </summary>
			public		string		audioGroup;

			/// <summary>
			/// 対象となるオーディオクリップ名.
			/// </summary>
			public		string		clipName;

			/// <summary>
			/// 音量 .
			/// </summary>
			public		float		volume;

			/// <summary>
			/// ループフラグ ( true = ループ再生 ) .
			/// </summary>
			public		bool		isLoop;

			/// <summary>
			/// ステレオ定位 .
			/// </summary>
			public		float		pan;

			/// <summary>
			/// 再生時の音程 ( 高さ ) .
			/// </summary>
			public		float		pitch;

			/// <summary>
			/// 現在の再生時間 .
			/// </summary>
			public		float		playTime;

			/// <summary>
			/// 一時停止しているか .
			/// </summary>
			public		bool		isPause;



			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AudioPlayInfo ( string group , string clipname , float vol , bool loop , float _pan = 0.0f , float _pitch = 1.0f )
			{
				audioGroup	= group;
				clipName	= clipname;
				volume		= vol;
				isLoop		= loop;
				pan			= _pan;
				pitch		= _pitch;
				playTime	= 0.0f;
			}
		}


		/// <summary>
		/// BGM フェードクラス.
		/// </summary>
		class Fader
		{
			/// <summary>
			///   開始時のボリューム.
			/// </summary>
			public	float		startVolume;

			/// <summary>
			///   目標のボリューム.
			/// </summary>
			public	float		targetVolume;

			/// <summary>
			///   現在のボリューム.
			/// </summary>
			public	float		currentVolume;

			/// <summary>
			///   フェードに要する時間 ( 秒 ).
			/// </summary>
			public	float		fadeTime;

			/// <summary>
			///   フェードの経過時間 ( 秒 ).
			/// </summary>
			public	float		nowTime;

			/// <summary>
			///   対象となるオーディオ.
			/// </summary>
			AudioSource				voice;



			/// <summary>
			/// コンストラクタ
			/// </summary>
			public Fader ( AudioSource target , float tvol , float ftime )
				: this ( target , null != target ? target.volume : 0.0f , tvol , ftime )
			{
			}


			/// <summary>
			///   コンストラクタ.
			/// </summary>
			public Fader ( AudioSource target , float sv , float tv , float ft )
			{
				startVolume		= sv;
				targetVolume	= tv;
				currentVolume	= sv;
				fadeTime		= ft;
				nowTime			= 0.0f;
				voice			= target;

				// Setting the start volume right away keeps the source from playing one frame at
				// its old volume before the first Update.
				if ( null != voice ) {
					voice.volume	= startVolume;
				}
			}


			/// <summary>
			///   更新関数.
			/// </summary>
			public bool Update ( float dt )
			{
				float		time	= nowTime + dt;
				// Once the elapsed time reaches fadeTime the voice is set to the target volume and
				// the fade ends.
				if ( fadeTime <= time ) {
					currentVolume	= targetVolume;
					if ( null != voice ) {
						voice.volume	= currentVolume;
					}
					return true;
				}
				nowTime	= time;

				// Division by fadeTime is reached only when fadeTime exceeds the accumulated time,
				// so a zero fadeTime ends on the first Update without dividing.
				float		ratio		= Mathf.Min ( nowTime / fadeTime , 1.0f );
				currentVolume	= Mathf.Lerp ( startVolume , targetVolume , ratio );
				if ( null != voice ) {
					voice.volume	= currentVolume;
				}

				return ( 1.0f <= ratio );
			}
		}


		/// <summary>
		/// サウンドファイル単位のサウンドデータ情報
		/// </summary>
		class SoundData
		{
			/// <summary>
			/// オーディオクリップ情報 [ key = clipName ] .
			/// </summary>
			public Dictionary < string , AudioClip >	clipData;
		}


		/// <summary>
		/// 音量設定値
		/// </summary>
		struct Volume
		{
			/// <summary>
			/// BGM 音量 ( 0.0 ～ 1.0 ) .
			/// </summary>
			public float bgm;

			/// <summary>
			/// SE 音量 ( 0.0 ～ 1.0 ) .
			/// </summary>
			public float se;
		}



		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public SoundManager ()
		{
			// システム情報の取得
			_systemInfo			= new SystemInfo ();
			_systemInfo.enableSe	= true;
			_systemInfo.enableBGM	= true;
			_systemInfo.volume.bgm	= 1.0f;
			_systemInfo.volume.se	= 1.0f;
			// Read at construction so BGM starts out yielding if the device player is already
			// playing.
			_systemInfo.isMusicPlaying	= PluginInterface.IsiPodMusicPlaying ();

			_defaultListener	= gameObject.AddComponent < AudioListener >();
			_currentListener	= _defaultListener;
			// The default listener stays disabled until SetAudioListener picks one, keeping a
			// single listener active.
			_currentListener.enabled	= false;

			// 速度の更新を Update に合わせて動的に行う
			_currentListener.velocityUpdateMode	= AudioVelocityUpdateMode.Dynamic;

			PluginInterface.InitializeiPodMusic ( gameObject.name , "ChangeMusicPlayerState" );
		}



		static double resumePlaybackTime = -1;
		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize ( int numSources , AudioListener listener )
		{
			// サウンドリソースの作成
			createAudioSource ( numSources );

			// リスナーの設定
			SetAudioListener ( listener );
		}
		
		/// <summary>
		/// デフォルト以外 の AudioListener を設定する.
		/// 音量は、リスナー音量 と SE 音量 の掛け合わせになるので、
		/// SE 音量 を設定するこのオプションは注意してください.
		/// </summary>
		public void SetAudioListener ( AudioListener listener )
		{
			// IsNullObject is checked as well, so a destroyed listener that still compares equal
			// is replaced rather than kept.
			if ( !CommonUtility.IsNullObject ( _currentListener ) && listener == _currentListener ) {
				return;
			}

			// リスナーの無効化
			if ( null != _currentListener ) {
				_currentListener.enabled	= false;
			}

			// リスナーの設定
			_currentListener	= listener ?? _defaultListener;
			
			// リスナーの有効化
			_currentListener.enabled	= true;
		}


		/// <summary>
		/// サウンドオプションを設定する.
		/// </summary>
		public ISoundOption SetSoundOption ( ISoundOption newOption )
		{
			ISoundOption		old	= _soundOption;
			_soundOption	= newOption;

			return old;
		}
		


		/// <summary>
		/// マスター音量 ( 0.0 ～ 1.0 ).
		/// </summary>
		public float MasterVolume
		{
			get { return AudioListener.volume; }
			set { AudioListener.volume = value; }
		}

		/// <summary>
		/// BGM 音量 ( 0.0 ～ 1.0 ).
		/// </summary>
		public float BGMVolume
		{
			get { return _systemInfo.volume.bgm; }
			set { _systemInfo.volume.bgm = value; }
		}

		/// <summary>
		/// SE 音量 ( 0.0 ～ 1.0 ).
		/// </summary>
		public float SEVolume
		{
			get { return _systemInfo.volume.se; }
			set { _systemInfo.volume.se = value; }
		}



		/// <summary>
		/// SEを有効にするか
		/// マネージャの機能なので、OFF にすれば直ぐに音が出なくなる。
		/// </summary>
		public bool EnableSe
		{
			get	{ return _systemInfo.enableSe; }
			set
			{
				_systemInfo.enableSe = value;

				// SEを無効にする場合は、現在、再生中のサウンドも止める
				if ( value == false ) {
					StopAllVoice ();
				}
			}
		}

		/// <summary>
		/// BGM を有効にするか .
		/// マネージャの機能なので、OFF にすれば直ぐに音が出なくなる。
		/// </summary>
		public bool EnableBGM
		{
			get	{ return _systemInfo.enableBGM; }
			set
			{
				_systemInfo.enableBGM = value;

				if ( value ) {
					// BGM が停止していれば再開する
					SetEnableBGM ( false );
				} else {
					// BGM を無効にする場合は、現在、再生中の BGM を止める
					if ( null != _bgmVoice ) {
						_bgmVoice.Stop ();
					}
				}
			}
		}


		/// <summary>
		/// BGM が再生可能な状態になっているか .
		/// </summary>
		public bool IsAvailableBGM
		{
			get
			{
				// キー設定が ON なら、iPod の音楽再生状況に関係なく BGM を再生できる .
				// キー設定が OFF で、 現在 iPod の音楽が再生していないなら、 BGM を再生して良い.
				return _systemInfo.enableBGM || !_systemInfo.isMusicPlaying;
			}
		}

		/// <summary>
		/// iPod の音楽再生検出に関係無く、強制的に BGM を有効にする.
		/// </summary>
		public void ForceEnableBGM ()
		{
			_systemInfo.enableBGM	= true;
			_systemInfo.isMusicPlaying	= false;

			SetEnableBGM ( true );
		}


		/// <summary>
		/// ゲームの BGM を有効 / 無効にした場合の処理
		/// </summary>
		/// <param name="force">強制的に再生 / 停止させるか.</param>
		void SetEnableBGM ( bool force )
		{
			// iPod の音楽再生を一時停止する
			PluginInterface.iPodMusicPause ();

			if ( null == _bgmInfo ) {
				return;
			}

			// The fade starts from the voice's current volume and goes toward BGM volume times
			// clip volume, e.g. 0.8 * 0.5 = 0.4.
			_bgmFader	= new Fader ( _bgmVoice , _systemInfo.volume.bgm * _bgmInfo.volume , BGM_FADE_TIME );

			if ( force ) {
				if ( false == IsGameBGMPlay ) {
					RestartBGM ();
				}

			} else {
				if ( false == IsBGMPlay ) {
					RestartBGM ();
				}
			}
		}


		/// <summary>
		/// BGM が再生中か
		/// iPod の音楽再生も判定する
		/// </summary>
		public bool IsBGMPlay
		{
			get
			{
				bool		enableBGM	= false;

				// iPod が音楽を再生しているなら再生中
				if ( _systemInfo.isMusicPlaying ) {
					enableBGM	= true;
				} else if ( null != _bgmVoice ) {
					enableBGM	= _bgmVoice.isPlaying;
				}
				
				return enableBGM;
			}
		}


		/// <summary>
		/// ゲームの BGM が再生中か
		/// iPod の音楽再生は判定しない
		/// </summary>
		public bool IsGameBGMPlay
		{
			get
			{
				if ( null == _bgmVoice ) {
					return false;
				}

				return _bgmVoice.isPlaying;
			}
		}


		/// <summary>
		/// 再生中の BGM 名
		/// </summary>
		public string CurrentBGM
		{
			get	{ return ( null == _bgmInfo ? string.Empty : _bgmInfo.clipName ); }
		}


		/// <summary>
		/// 音声ファイルの読み込み
		/// 読み込んだ音声ファイルは AudioGorup名 で区分けされ、
		/// 複数個所で同じ AudioGorup名 を使用した場合は全て開放する
		/// </summary>
		/// <param name="audioGroup">音声ファイルのグループ名.</param>
		/// <param name="hAssetBundle">外部データへのハンドル.</param>
		/// <param name="withPreload">オーディオデータをロードしておくか.</param>
		public EnhancedEnumerator LoadAudioData ( string audioGroup , AssetBundleHandle hAssetBundle , bool withPreload = true )
		{
			return EnhancedEnumeratorExtensions.AsEnhanced ( _loadAudioData ( audioGroup , hAssetBundle , withPreload ));
		}
		
		/// <summary>
		/// 音声ファイルの読み込み.
		/// </summary>
		IEnumerator _loadAudioData ( string audioGroup , AssetBundleHandle hAssetBundle , bool withPreload )
		{
			// 引数が異常なら終了
			if ( string.IsNullOrEmpty ( audioGroup ) || null == hAssetBundle ) {
				AppDebug.DebugLog.PrintErrorZenlavan ( "audioGroup or hAssetBundle error" );
				yield return new EndEnumerator ( null );
				yield break;
			}

			// バンドル単位のオーディオクリップのコンテナを用意する
			SoundData	sd	= null;
			// An existing group is reused, so loading the same group twice merges clips into one
			// dictionary and a later clip with the same name replaces the earlier one.
			if ( !_soundDataInfo.TryGetValue ( audioGroup , out sd ) ) {
				sd			= new SoundData ();
				sd.clipData	= new Dictionary < string , AudioClip >();
				_soundDataInfo [ audioGroup ] = sd;
			}

			// load 完了まで待つ
			while ( false == hAssetBundle.IsLoadCompleted ) {
				yield return null;
			}

			// load に失敗した場合は登録削除
			if ( hAssetBundle.Error != AssetBundleHandle.RESULT_CODE.ERROR_NONE ) {
				// The group is removed even when it held clips from an earlier load, so a failed
				// reload drops them too.
				_soundDataInfo.Remove ( audioGroup );
				yield return new EndEnumerator ( null );
				yield break;
			}


			// AssetBundle からオーディオクリップを load
			var iterator	= hAssetBundle.LoadAllAssetsAsync ( typeof ( AudioClip ));
			while ( iterator.MoveNext ()) {
				yield return null;
			}


			// AssetBundle からから AudioClip 探す
			var			objects	= iterator.Current as AssetBundleAssetObjects;
			UnityEngine.Object[]	clips	= objects != null ? objects.Assets : null;
			
			// 引数をチェック
			if ( null == clips || 0 >= clips.Length ) {
				// load 失敗で登録削除
				_soundDataInfo.Remove ( audioGroup );
				AppDebug.DebugLog.PrintErrorZenlavan ( "AssetBundle is not contains AudioClip [ bundleId : {0} ]" , hAssetBundle.BundleId );
				yield return new EndEnumerator ( null );
				yield break;
			}
			
			// 音声ファイルを登録する
			foreach ( AudioClip clip in clips ) {
				// オーディオファイルを登録
				sd.clipData [ clip.name ] = clip;

				// オーディオデータもプリロードするか
				if ( withPreload ) {
					clip.LoadAudioData ();
				}
			}

			// 呼び出し元へ終了を返却
			yield return new EndEnumerator ( null );
		}


		/// <summary>
		/// 指定したオーディオグループを開放する
		/// </summary>
		public void ReleaseAudioData ( string audioGroup )
		{
			// 指定したオーディオグループを取得
			SoundData	sd	= null;
			if ( !_soundDataInfo.TryGetValue ( audioGroup , out sd ) ) {
				return;
			}

			// 再生中なら止める
			if ( null != _bgmInfo && audioGroup == _bgmInfo.audioGroup ) {
				StopBGM ();
			}

			// BGM のオーディオファイルを解放
			foreach ( AudioClip clip in sd.clipData.Values ) {
				if ( null == clip ) {
					continue;
				}

				// プリロード指定のクリップは何もしない
				if ( !clip.preloadAudioData ) {
					clip.UnloadAudioData ();
				}
			}

			// オーディオグループを解放
			sd.clipData.Clear ();
			sd.clipData	= null;
			_soundDataInfo.Remove ( audioGroup );
		}
		

		/// <summary>
		/// BGM を再生する
		/// </summary>
		/// <param name="audioGroup">グループ名.</param>
		/// <param name="clipName">クリップ名.</param>
		/// <param name="fadeTime">フェード時間 ( 秒 ).</param>
		public bool PlayBGM ( string audioGroup , string clipName , float fadeTime = BGM_FADE_TIME , float volume = 1.0f , bool isLoop = true )
		{
			bool		result	= true;

			if ( string.IsNullOrEmpty ( audioGroup ) || string.IsNullOrEmpty ( clipName )) {
				AppDebug.DebugLog.PrintErrorZenlavan ( "audioGroup or clipName is null or empty" );
				return false;
			}

			if ( null != _bgmInfo ) {
				
				// 指定したBGM情報が同じもので、再生中なら何もしない
				if (( audioGroup == _bgmInfo.audioGroup ) && ( clipName == _bgmInfo.clipName )) {
					return true;
				}

				// ジングルの再生指示中にBGMが上書きされた場合、ジングルの再生指示を削除
				if ( null != _jingleInfo ) {
					_jingleInfo	= null;
					// The jingle shares _bgmVoice, so stopping it here ends the jingle before the
					// new BGM is queued or started.
					_bgmVoice.Stop ();
				}
			}
			
			// BGM 再生情報を設定
			AudioPlayInfo info	= new AudioPlayInfo ( audioGroup , clipName , volume , isLoop );

			// 次の再生を指示する
			if ( null != _bgmInfo ) {

				// フェード情報が無い場合は、フェードアウト後に次の BGM へ切り替わるように、フェード情報を追加
				_bgmFader	= _bgmFader ?? new Fader ( _bgmVoice , 0.0f , BGM_FADE_TIME );

				// 次に再生する BGM に設定する
				_nextBGMInfo	= info;

			} else {

				// 新規に再生を指示する
				_bgmInfo	= info;
				
				// BGM の再生を開始する
				result	= _playBGM ( info , 0.0f );
			}
			
			return result;
		}

		/// <summary>
		/// BGM を再生する ( フェードイン処理付き ).
		/// </summary>
		/// <param name="audioGroup">グループ名 .</param>
		/// <param name="clipName">クリップ名 .</param>
		/// <param name="volume">ボリューム ( 0.0 ～ 1.0 ) .</param>
		/// <param name="fadeTime">フェードインに要する時間 ( 秒 ) .</param>
		public bool PlayBGMWithFadeIn ( string audioGroup , string clipName , float volume , float fadeTime , bool isLoop = true )
		{
			// A zero fade and zero volume are passed because the real fade-in fader is built below
			// and replaces any fader PlayBGM set up.
			bool		result	= PlayBGM ( audioGroup , clipName , 0 , 0 , isLoop );
			// Scaled by the BGM setting here, so _bgmInfo.volume holds the final level; e.g. 0.5
			// requested at BGM volume 0.8 gives 0.4.
			volume			*= _systemInfo.volume.bgm;

			if ( result ) {
				if ( null != _bgmInfo ) {
					_bgmInfo.volume	= volume;
				}

				// Zeroed after PlayBGM so the clip that just started does not sound at full volume
				// before the first fade step.
				_bgmVoice.volume	= 0.0f;
				_bgmFader			= new Fader ( _bgmVoice , 0.0f , volume , fadeTime );
			}

			return result;
		}


		/// <summary>
		/// ジングルを再生する.
		/// </summary>
		public bool PlayJingle ( string audioGroup , string clipName , bool isResumeBGM , float volume = 1.0f )
		{
			// 再生指定の内容が同じなら何もしない
			if (( null != _jingleInfo ) && ( _jingleInfo.audioGroup == audioGroup ) && ( _jingleInfo.clipName == clipName )) {
				return true;
			}


			// BGM を再生しているなら一時停止する
			if ( null != _bgmInfo ) {
				// Saves the play position before the jingle takes _bgmVoice, so ResumeBGM can
				// continue from there.
				PauseBGM ();
			}


			// ジングル再生情報を設定
			AudioPlayInfo	info	= new AudioPlayInfo ( audioGroup , clipName , volume , false );

			// BGM の再生を開始する
			bool			result	= _playBGM ( info , 0.0f );

			// 再生指示できたなら BGM 情報を登録
			if ( result ) {
				_jingleInfo		= info;
				_isResumeBGM	= isResumeBGM;
			}

			return result;
		}


		/// <summary>
		/// BGM を一時停止する.
		/// </summary>
		public void PauseBGM ()
		{
			if (( null == _bgmVoice ) || ( null == _bgmInfo ) || ( _bgmInfo.isPause )) {
				return;
			}

			// 一時停止情報を設定
			_bgmInfo.isPause	= true;
			// Read before Stop, because stopping the source resets its time.
			_bgmInfo.playTime	= _bgmVoice.time;

			// 一時停止
			_bgmVoice.Stop ();
		}

		/// <summary>
		/// 一時停止していた BGM を再生再開する.
		/// </summary>
		public bool ResumeBGM ()
		{
			if (( null == _bgmInfo ) || ( !_bgmInfo.isPause )) {
				return false;
			}

			// isPause is cleared even when playback fails, so _bgmTick will retry from playTime on
			// the following frames.
			bool	result	= _playBGM ( _bgmInfo , _bgmInfo.playTime );

			// 状態を戻す
			_bgmInfo.isPause	= false;

			return result;
		}

		/// <summary>
		/// BGM を頭から再生再開する.
		/// </summary>
		public bool RestartBGM ()
		{
			// 現在の BGM 情報が無い
			if ( null == _bgmInfo ) {
				return true;
			}

			return _playBGM ( _bgmInfo , 0.0f );
		}

		/// <summary>
		/// BGM を止める.
		/// </summary>
		public void StopBGM ()
		{
			if ( null != _bgmVoice ) {
				_bgmVoice.Stop ();
			}

			_bgmInfo			= null;
			_jingleInfo			= null;
			_bgmFader			= null;
		}


		/// <summary>
		/// BGM のフェードアウト.
		/// </summary>
		public void FadeOutBGM ( float fadeTime )
		{
			_bgmFader			= new Fader ( _bgmVoice , 0.0f , fadeTime );
			// Clearing _bgmInfo means that when the fade reaches zero, _bgmTick has nothing to
			// promote and music stays stopped.
			_bgmInfo			= null;
			_jingleInfo			= null;
			_nextBGMInfo	= null;
		}


		/// <summary>
		/// ゲーム最中の BGM のフェード設定
		/// </summary>
		public void SetFadeBGM ( float targetVolume , float fadeTime )
		{
			targetVolume	*= _systemInfo.volume.bgm;
			_bgmFader			= new Fader ( _bgmVoice , targetVolume , fadeTime );
		}



		/// <summary>
		/// 効果音を再生する.
		/// </summary>
		/// <param name="clipName">クリップ名.</param>
		/// <param name="portNo">ポート番号.</param>
		/// <param name="isLoop">ループ再生するか.</param>
		/// <param name="volume">音量.</param>
		/// <param name="pitch">音程.</param>
		public void PlaySE ( string audioGroup , string clipName , int portNo , bool isLoop = false , float volume = 1.0f , float pitch = 1.0f , float pan = 0.0f )
		{
			// ポートを取得
			AudioSource		src		= _getVoiceSource ( portNo );
			AudioClip		clip	= _getAudioClip ( audioGroup , clipName );

			// 再生
			if (( null != src ) && ( _systemInfo.enableSe )) {
				_playAudio ( src , clip , isLoop , volume , pitch , pan );
			}
		}


		/// <summary>
		/// 単発の効果音を再生する.
		/// </summary>
		/// <param name="clipName">クリップ名.</param>
		/// <param name="portNo">ポート番号.</param>
		/// <param name="volume">音量.</param>
		public void PlaySEOneShot ( string audioGroup , string clipName , int portNo , float volume = 1.0f )
		{
			// ポートを取得
			AudioSource		src		= _getVoiceSource ( portNo );
			AudioClip		clip	= _getAudioClip ( audioGroup , clipName );

			// 再生
			if (( null != src ) && ( _systemInfo.enableSe )) {
				src.PlayOneShot( clip , volume );
			}
		}


		/// <summary>
		/// 指定したポートで再生中のオーディオを止める.
		/// </summary>
		/// <param name="portNo">ポート番号.</param>
		public void StopSE ( int portNo )
		{
			// ポートを取得
			AudioSource		src		= _getVoiceSource ( portNo );
			
			// ポートが取得できているか
			if ( null == src) {
				return;
			}

			// オーディオを止める
			src.Stop ();
			src.clip	= null;
		}


		/// <summary>
		/// 指定した名前のオーディオを止める.
		/// </summary>
		/// <param name="clipName">クリップ名.</param>
		public void StopSE ( string clipName )
		{
			// 引数チェック
			if ( null == _voiceList ) {
				return;
			}

			// 一致するポートを検索
			foreach ( AudioSource src in _voiceList ) {

				// ポートのインスタンスチェック
				if (( null == src ) || ( null == src.clip )) {
					continue;
				}

				// 名前のチェック
				if ( clipName != src.clip.name ) {
					continue;
				}
				
				// チャネルストップのリクエスト
				src.Stop ();
				src.clip	= null;
			}
		}


		/// <summary>
		/// SE の発音を停止する.
		/// </summary>
		public void StopAllVoice ()
		{
			// 引数チェック
			if ( null == _voiceList ) {
				return;
			}

			// 一致するポートを検索
			foreach ( AudioSource src in _voiceList ) {

				// ポートのインスタンスチェック
				if ( null != src ) {
					// チャネルストップのリクエスト
					src.Stop ();
					src.clip	= null;
				}
			}
		}


		/// <summary>
		/// BGM / SE の再生を止める.
		/// </summary>
		public void StopAll ()
		{
			// BGM を止める
			StopBGM ();
			
			// 引数チェック
			if ( null == _voiceList ) {
				return;
			}

			// 一致するポートを検索
			foreach ( AudioSource src in _voiceList ) {
				
				// ポートのインスタンスチェック
				if ( null != src ) {
					// チャネルストップのリクエスト
					src.Stop ();
					src.clip	= null;
				}
			}
		}
		
		
		//---- ステート ----------------------------------
		/// <summary>
		/// アップデート
		/// </summary>
		void Update ()
		{
			tick ( Time.deltaTime );
		}


		/// <summary>
		/// ゲームアプリへのフォーカス状態
		/// </summary>
		void OnApplicationPause ( bool pause )
		{
			// ゲームアプリが起動した場合
			if ( pause == false ) {
				
				// アプリ再開時は最低限の更新処理以外を止める
				_onResume		= true;
				// Restarting the counter gives the device player one full second after resume
				// before its playback position is compared.
				_onResumeTime	= 0.0f;

				// iPod の音楽再生中割り込みチェック
				resumePlaybackTime	= PluginInterface.GetiPodMusicPlaybackTime ();

				// BGM を止める
				if ( null != _bgmVoice ) {
					_bgmVoice.Stop ();
				}

				// SE を止める
				if ( null != _voiceList ) {
					foreach ( AudioSource src in _voiceList ) {
						// Unlike StopAllVoice, clips stay assigned, so StopSE by name still finds
						// these ports.
						src.Stop ();
					}
				}

				// iPod の音楽再生が再開していない可能性があるため更新する
				_systemInfo.isMusicPlaying	= PluginInterface.IsiPodMusicPlaying ();

				// iPod の音楽か、game の BGM を再生する
				enableChangeState	= true;
			}
		}

		/// <summary>
		/// iPod の音楽再開検出
		/// </summary>
		public void ChangeMusicPlayerState ( string state )
		{
			// Any state other than "Stop" counts as the device player playing.
			_systemInfo.isMusicPlaying	= ( "Stop" == state ) ? false : true;

			// iPod の音楽か、game の BGM を再生する
			enableChangeState	= true;
		}
		

		/// <summary>
		/// アップデート処理
		/// </summary>
		/// <param name="deltaTime">前回コールからの経過時間.</param>
		void tick ( float deltaTime )
		{
			// リスナーが取得できないなら、デフォルトのリスナーを設定する
			if ( null == _currentListener ) {
				AppDebug.DebugLog.PrintWarningZenlavan ( "current AudioListener is null. set to default AudioListener" );

				SetAudioListener ( null );
			}

			// iPod の音楽か、game の BGM を再生する
			if ( enableChangeState ) {
				enableChangeState = false;

				// iPod の音楽再生を優先
				if ( _systemInfo.isMusicPlaying ) {

					// Goes through the property so the game BGM voice is actually stopped, not
					// only flagged.
					EnableBGM = false;

				} else {

					// オプション設定が ON なら BGM を再生
					if ( !EnableBGM && !CommonUtility.IsNullObject ( _soundOption ) ) {
						if ( _soundOption.IsEnableBGM ) {
							EnableBGM	= true;
						}
					}
				}
			}
			

			// アプリ復帰時の状態チェック
			if ( _onResume ) {
				_onResumeTime	+= deltaTime;

				// 1 秒経過するまではアプリ再開処理を継続する
				if ( _onResumeTime < 1.0f ) {
					return;
				}
				
				// アプリの再開処理終了
				_onResume	= false;

				// 再生位置が変わっていれば iPod の音楽が再生中と判断する
				bool	isInterrupt	= ( resumePlaybackTime != PluginInterface.GetiPodMusicPlaybackTime () );

				// 保持している状態と異なるなら状態を更新
				if ( isInterrupt != _systemInfo.isMusicPlaying ) {
					_systemInfo.isMusicPlaying	= isInterrupt;

					// iPod の音楽か、game の BGM を再生する
					enableChangeState		= true;

					AppDebug.DebugLog.PrintWarningZenlavan ( "different iPod Music Playing " + (( isInterrupt ) ? "[Play]" : "[Stop]" ));
				}
				
				// The frame that ends the resume window also skips the jingle and BGM updates;
				// they run again from the next frame.
				return;
			}

			
			// ジングルが再生可能か
			_jingleTick ( deltaTime );
			
			// BGM が再生可能か
			_bgmTick ( deltaTime );
			
			//SE
			_voiceTick ( deltaTime );
		}


		/// <summary>
		/// BGM のアップデート処理
		/// </summary>
		/// <param name="deltaTime">前回コールからの経過時間.</param>
		void _bgmTick ( float deltaTime )
		{
			// フェード処理終了判定
			if ( _bgmFader != null && _bgmFader.Update ( deltaTime ) ) {
				// フェードアウトなら BGM 停止
				if ( 0.0f >= _bgmFader.currentVolume ) {
					_bgmVoice.Stop ();
					// A fade that reaches zero promotes the queued BGM; when nothing is queued
					// this leaves _bgmInfo null and the BGM stays stopped.
					_bgmInfo	= _nextBGMInfo;
					_nextBGMInfo	= null;
				}

				// フェード解放
				_bgmFader	= null;
			}

			// 現在のサウンド情報が無い場合は何もしない
			if ( null == _bgmInfo ) {
				return;
			}


			// 現在の BGM 情報があり、BGM を再生しておらず、一時停止していない場合は、再生処理
			if ( _systemInfo.enableBGM && !IsBGMPlay && !_bgmInfo.isPause ) {

				// BGM の再生を開始する.
				_playBGM ( _bgmInfo , _bgmInfo.playTime );
			}
		}


		/// <summary>
		/// ジングルのアップデート処理.
		/// </summary>
		/// <param name="deltaTime">前回コールからの経過時間.</param>
		void _jingleTick ( float deltaTime )
		{
			// 現在のジングル情報が無い場合は何もしない
			if ( null == _jingleInfo ) {
				return;
			}
			
			// ジングルを再生していないなら、ジングル再生終了と判断する
			if ( false == IsBGMPlay ) {
				// ジングルを終了する
				_jingleInfo			= null;

				// ジングルを再生していたオーディオのクリップを除去する
				_bgmVoice.clip		= null;

				// ジングル終了時に BGM を復帰するか
				if ( _isResumeBGM ) {
					ResumeBGM ();
				}
				_isResumeBGM		= false;
			}
		}


		/// <summary>
		/// 効果音のアップデート処理
		/// </summary>
		/// <param name="deltaTime">前回コールからの経過時間.</param>
		void _voiceTick ( float deltaTime )
		{
			// 現在は特に何もしない
		}


		/// <summary>
		/// BGM の再生処理
		/// </summary>
		bool _playBGM ( AudioPlayInfo info , float startTime )
		{
			AudioClip		clip		= null;

			// 情報が無い場合は何もしない / BGM ボイスソースが無い場合は何もしない
			if ( null == info || null == _bgmVoice ) {
				return false;
			}

			// BGM ボイスを初期化する
			_bgmVoice.Stop ();
			_bgmVoice.clip		= null;

			// 再生する BGM のクリップを指定する
			clip		= _getAudioClip ( info.audioGroup , info.clipName );
			if ( null == clip ) {
				return false;
			}

			// BGM の再生を許可してあり、iPod の音楽再生を優先する状態でないなら再生指示
			if ( _systemInfo.enableBGM && !_systemInfo.isMusicPlaying ) {
				
				// 現在のフェード情報から音量を取得
				float		vol		= ( null != _bgmFader ) ? _bgmFader.currentVolume : _systemInfo.volume.bgm * info.volume;

				// 指定時間からの再生を試みる
				_playAudio ( _bgmVoice , clip , info.isLoop , vol , 1.0f , 0.0f , startTime );
			}

			return true;
		}


		/// <summary>
		/// Audio 再生
		/// </summary>
		void _playAudio ( AudioSource src , AudioClip clip , bool isLoop , float volume , float pitch , float pan , float startTime = 0.0f )
		{
			src.clip			= clip;
			// time is set after clip because the position applies to the assigned clip.
			src.time			= startTime;
			src.loop			= isLoop;
			src.volume			= volume;
			src.pitch			= pitch;
			src.panStereo		= pan;
			src.Play ();
		}


		/// <summary>
		/// オーディオクリップインターフェイスを取得する.
		/// </summary>
		/// <param name="audioGroup">グループ名.</param>
		/// <param name="clipName">クリップ名.</param>
		/// <returns>AudioClip インスタンス.</returns>
		AudioClip _getAudioClip ( string audioGroup , string clipName )
		{
			
			// 引数チェック
			if ( string.IsNullOrEmpty ( audioGroup ) || string.IsNullOrEmpty ( clipName )) {
				AppDebug.DebugLog.PrintErrorZenlavan ( "audioGroup or clipName is null or empty" );
				return null;
			}
			
			// 目的のクリップを検索する
			SoundData	group	= null;
			if ( !_soundDataInfo.TryGetValue ( audioGroup , out group )) {
				AppDebug.DebugLog.PrintWarningZenlavan ( "audioGroup `{0}` is not found" , audioGroup );
				return null;
			}
			
			// 目的のクリップを取得
			AudioClip	clip	= null;
			if ( null == group || !group.clipData.TryGetValue ( clipName , out clip )) {
				AppDebug.DebugLog.PrintWarningZenlavan ( "clipName `{0}` is not found" , clipName );
				return null;
			}
			
			return clip;
		}


		/// <summary>
		/// チャネル配列のサイズをチェック
		/// </summary>
		bool _checkPortRange ( int portNo )
		{
			// Returns false with no voices created, so every SE call on a port is ignored until
			// Initialize is given a count above zero.
			if ( null == _voiceList || portNo < 0 || _voiceList.Length <= portNo ) {
				AppDebug.DebugLog.PrintErrorZenlavan ( "out of voiceNo {0} [ max : {1} ]" , portNo , _voiceList != null ? _voiceList.Length - 1 : 0 );
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// 指定したポートの AudioSource を取得する.
		/// </summary>
		/// <param name="portNo">ポート番号.</param>
		/// <returns>AudioSource インスタンス.</returns>
		AudioSource _getVoiceSource ( int portNo )
		{
			if ( !_checkPortRange ( portNo ) ) {
				return null;
			}

			return _voiceList [ portNo ];
		}

		
		/// <summary>
		/// AudioSource にエフェクト設定
		/// </summary>
		void _setBypassEffector ( AudioSource source , bool effects , bool listenerEffects , bool reverb )
		{
			if ( null == source ) {
				return;
			}
			
			source.bypassEffects		= effects;
			source.bypassListenerEffects	= listenerEffects;
			source.bypassReverbZones	= reverb;
		}
		
		
		/// <summary>
		/// BGM / SE 用の AudioSouce を、指定したオブジェクトに取り付ける
		/// </summary>
		void createAudioSource ( int numVoices )
		{
			// BGM ボイスの準備
			if ( null == _bgmVoice ) {
				_bgmVoice	= gameObject.AddComponent < AudioSource >();
				// Priority 0 is the highest, so the BGM voice is the last the engine drops when
				// voices run short.
				_bgmVoice.priority	= 0;
				_bgmVoice.playOnAwake	= false;
				_setBypassEffector ( _bgmVoice , true , true , true );
			}

			// 効果音ボイスの準備
			if ( null == _voiceList && 0 < numVoices ) {
				_voiceList = new AudioSource [ numVoices ];
				for ( int i = 0; i < numVoices; ++i ) {
					AudioSource		src	= gameObject.AddComponent < AudioSource >();
					// SE priorities start at 128 and grow with the port up to 255, so lower ports
					// win over higher ones and all rank below the BGM.
					src.priority	= 128 + Mathf.Min ( i , 127 );	// 出来るだけ BGM 用のボイス枠は開けておく
					_voiceList [ i ]	= src;

					_setBypassEffector ( src , true , true , true );
				}
			}
		}
		
		/// <summary>
		/// 取り付けた AudioSouce を破棄する
		/// </summary>
		void destroyAudioSource ()
		{
			// BGM ボイスの削除
			if ( null != _bgmVoice ) {
				Destroy ( _bgmVoice );
				_bgmVoice = null;
			}
			
			// 効果音ボイスの削除
			if ( null != _voiceList ) {
				foreach ( AudioSource src in _voiceList ) {
					if ( null != src ) {
						Destroy ( src );
					}
				}
				_voiceList = null;
			}
		}
	}
}
