/*
 * Screen-space sweep around a target transform. ReqLader sets the tint, stores the target and
 * range, and queues the SEARCH step. After that, Update runs SEARCH, WAIT and FADEOUT and turns
 * the component off at the end. SEARCH grows a search radius up to the range, WAIT holds it, and
 * FADEOUT grows a fade radius and a fade rate over the same range. OnRenderImage passes those
 * values, the camera frustum corners and a per-channel lookup texture built from three curves into
 * a single material pass.
 */
using UnityEngine;

namespace App
{
	[UnityEngine.AddComponentMenu( "Image Effects/ScreenSpaceLaderFX" )]
	[UnityEngine.RequireComponent( typeof( UnityEngine.Camera ) )]
	public class ScreenSpaceLaderFX : PostEffects
	{
		public enum eColor
		{
			GREEN	= 0	,
			RED			,
			BLUE		,
		};

		private enum eStep
		{
			NONE	= 0	,
			SEARCH		,
			WAIT		,
			FADEOUT		,
		}

		private	eStep	mStep		= eStep.NONE;
		private	eStep	mStepOrder	= eStep.NONE;

		private eColor			m_PrevColor		= eColor.GREEN;
		private Vector3			mPosTarget		= Vector3.zero;
		private Transform		mPosTargetTrans	= null;
		/// <summary>
		/// When true the sweep follows the target's live position; when false it stays where it
		/// last was. Toggled by the SonarTrace button.
		/// </summary>
		private bool			mIsTraceTrans	= true;
		public UnityEngine.Color waveColor
		{
			get { return _waveColor; }
			set { _waveColor = value; }
		}

		public float saturation		= 1.0f;
		public bool updateTexturesOnStartup = true;

		/// <summary>
		/// The default curves match GREEN, which is also m_PrevColor's start value.
		/// </summary>
		private UnityEngine.AnimationCurve redChannel	= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 0.5f) );
		private UnityEngine.AnimationCurve greenChannel	= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 1f) );
		private UnityEngine.AnimationCurve blueChannel	= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 0.5f) );

		public UnityEngine.Shader shader;
		private UnityEngine.Material material;

		/// <summary>
		/// Durations in seconds of SEARCH, WAIT and FADEOUT.
		/// </summary>
		private float		mSearchTime		= 0.5f;
		private float		mWaitTime		= 0.3f;
		private float		mFadeTime		= 1.5f;
		public  float		mSearchSizeMax	= 40.0f;
		private float		mSearchSize;
		private float		mFadeSize;
		private float		mFadeRate;

		private float		mTimeMax;
		private float		mCounter;
		private float		mTimeRate;

		/// <summary>
		/// Alpha starts at 0, and SetColor only changes red, green and blue.
		/// </summary>
		UnityEngine.Color	_waveColor = new UnityEngine.Color( 0.2f, 1.0f, 0.2f, 0.0f );

		private int		_FrustumCornersWS;
		private int		_CameraWS;
		private int		_WaveColor;
		private int		_PosTarget;
		private int		_RgbTex;
		private int		_Saturation;
		private int		_SearchSize;
		private int		_FadeSize;
		private int		_FadeRate;
		private	int		_SearchSizeMax;

		/// <summary>
		/// Row 0 holds the red curve, row 1 green and row 2 blue, one column per input level from 0
		/// to 255.
		/// </summary>
		private UnityEngine.Texture2D rgbChannelTex;

		public override bool CheckResources()
		{
			CheckSupport( true );

			material = CheckShaderAndCreateMaterial( shader, material );

			if( rgbChannelTex == null )
			{
				// 256 by 4 ARGB32, no mipmaps, linear colour; created once and then reused.
				rgbChannelTex = new UnityEngine.Texture2D( 256, 4, UnityEngine.TextureFormat.ARGB32, false, true);
			}

			rgbChannelTex.hideFlags = UnityEngine.HideFlags.DontSave;
			// Clamp keeps lookups at the ends of a row from wrapping to the other end.
			rgbChannelTex.wrapMode  = UnityEngine.TextureWrapMode.Clamp;

			if(!m_IsSupported)
				ReportAutoDisable();
			return m_IsSupported;
		}

		protected override void Start()
		{
			RemapShader( ref shader );
			base.Start();
			this._FrustumCornersWS	= UnityEngine.Shader.PropertyToID("_FrustumCornersWS");
			this._CameraWS			= UnityEngine.Shader.PropertyToID("_CameraWS");
			this._WaveColor			= UnityEngine.Shader.PropertyToID("_WaveColor");
			this._PosTarget			= UnityEngine.Shader.PropertyToID("_PosTarget");
			this._RgbTex			= UnityEngine.Shader.PropertyToID("_RgbTex");
			this._Saturation		= UnityEngine.Shader.PropertyToID("_Saturation");
			this._SearchSize		= UnityEngine.Shader.PropertyToID("_SearchSize");
			this._FadeSize			= UnityEngine.Shader.PropertyToID("_FadeSize");
			this._FadeRate			= UnityEngine.Shader.PropertyToID("_FadeRate");
			this._SearchSizeMax		= UnityEngine.Shader.PropertyToID("_SearchSizeMax");

			RegisterManager(false);

			updateTexturesOnStartup = true;
	    }


	    protected override void OnDisable()
	    {
	        if( material != null )
	            DestroyImmediate( material );
	    }

		protected void Update()
		{
			// デバッグコマンド
			if( LocalSystem<App.CrossPlatformInput.CrsInputManager>.Instance.GetButtonDown( "SonarTrace" ) )
			{
				this.mIsTraceTrans	= !this.mIsTraceTrans;
			}

			// ステップ更新
			if( this.mStepOrder != eStep.NONE )
			{
				this.mStep		= this.mStepOrder;
				this.mStepOrder	= eStep.NONE;

				InitStep();
			}

			UpdateStep();
		}


		private void InitStep()
		{
			switch( this.mStep )
			{
			// Starting SEARCH clears both radii and the fade rate, so a repeated request sweeps
			// from nothing.
			case eStep.SEARCH:
				mCounter	= 0.0f;
				mTimeMax	= mSearchTime;
				mSearchSize	= 0.0f;
				mFadeSize	= 0.0f;
				mFadeRate	= 0.0f;
				break;

			case eStep.WAIT:
				mCounter	= 0.0f;
				mTimeMax	= mWaitTime;
				break;

			case eStep.FADEOUT:
				mCounter	= 0.0f;
				mTimeMax	= mFadeTime;
				break;
			}
		}


		private void UpdateStep()
		{
			switch( this.mStep )
			{
			case eStep.SEARCH:
				mCounter	+= UnityEngine.Time.deltaTime;
				mSearchSize	= mSearchSizeMax * Utility.Ease.EaseIn.Get( mCounter / mTimeMax );
				// The counter overshoots by up to one frame, so the size is snapped to the exact
				// maximum on the last frame.
				if( mTimeMax <= mCounter )
				{
					mSearchSize		= mSearchSizeMax;
					this.mStepOrder	= eStep.WAIT;
				}
				break;

			case eStep.WAIT:
				mCounter		+= UnityEngine.Time.deltaTime;
				if( mTimeMax <= mCounter )
				{
					this.mStepOrder	= eStep.FADEOUT;
				}
				break;

			case eStep.FADEOUT:
				mCounter	+= UnityEngine.Time.deltaTime;
				// The fade rate rises eased from 0 to 1 over mFadeTime while the fade radius grows
				// to the search range; the component disables itself on the frame the counter
				// reaches the limit.
				mFadeRate	= Utility.Ease.EaseInOut.Get( mCounter / mTimeMax );
				mFadeSize	= mSearchSizeMax * mFadeRate;
				if( mTimeMax <= mCounter )
				{
					mFadeSize	= mSearchSizeMax;
					base.enabled	= false;
				}
				break;
			}

		}

		private	void UpdateParameters()
		{
			// Also makes sure rgbChannelTex exists before it is written.
			CheckResources(); // sanity checks
			// Samples each curve in steps of 1/255, clamps the result to 0..1 and writes it as
			// grey into its row; e.g. the default red curve gives 0.5 in the last column. Apply
			// uploads the pixels.
			if( redChannel != null && greenChannel != null && blueChannel != null )
			{
				for( float i = 0.0f; i <= 1.0f; i += 1.0f / 255.0f )
				{
					float rCh	= UnityEngine.Mathf.Clamp( redChannel.Evaluate( i )	, 0.0f, 1.0f );
					float gCh	= UnityEngine.Mathf.Clamp( greenChannel.Evaluate( i ) , 0.0f, 1.0f );
					float bCh	= UnityEngine.Mathf.Clamp( blueChannel.Evaluate( i )	, 0.0f, 1.0f );

					rgbChannelTex.SetPixel( (int) Mathf.Floor(i * 255.0f), 0, new UnityEngine.Color(rCh, rCh, rCh) );
					rgbChannelTex.SetPixel( (int) Mathf.Floor(i * 255.0f), 1, new UnityEngine.Color(gCh, gCh, gCh) );
					rgbChannelTex.SetPixel( (int) Mathf.Floor(i * 255.0f), 2, new UnityEngine.Color(bCh, bCh, bCh) );
				}
	        	rgbChannelTex.Apply();
	    	}
		}

		/// <summary>
		/// Rebuilds the lookup texture by delegating to UpdateParameters.
		/// </summary>
		private void UpdateTextures()
		{
			UpdateParameters();
		}

		void OnRenderImage (UnityEngine.RenderTexture source, UnityEngine.RenderTexture destination)
		{
			// Before the first ReqLader there is no target, so the frame is copied through
			// unchanged.
			if( this.mPosTargetTrans == null )
			{
				UnityEngine.Graphics.Blit ( source, destination );
				return;
			}

			if( CheckResources() == false)
			{
				UnityEngine.Graphics.Blit( source, destination );
				return;
			}

			// The lookup texture is built on the first rendered frame after Start; later colour
			// changes rebuild it in SetColor.
			if( updateTexturesOnStartup)
			{
				UpdateParameters();
				updateTexturesOnStartup = false;
			}

			UnityEngine.Camera cam = m_Camera;

			// Rows 0 to 3 hold the top-left, top-right, bottom-right and bottom-left corners, in
			// that order.
			Utility.Frustum	frustum	= LocalSystem<CameraManager>.Instance.GetFrustum;
			UnityEngine.Matrix4x4 frustumCorners = UnityEngine.Matrix4x4.identity;
			frustumCorners.SetRow( 0, frustum.TopLeft );
			frustumCorners.SetRow( 1, frustum.TopRight );
			frustumCorners.SetRow( 2, frustum.BottomRight );
			frustumCorners.SetRow( 3, frustum.BottomLeft );
			material.SetMatrix( this._FrustumCornersWS, frustumCorners );

			material.SetVector	( this._CameraWS, cam.transform.position );
			material.SetColor	( this._WaveColor, this._waveColor );

			// Otherwise the position captured by ReqLader or by the last traced frame is used.
			if( this.mIsTraceTrans )
				this.mPosTarget	= this.mPosTargetTrans.position;

            material.SetVector	( this._PosTarget, this.mPosTarget );
            material.SetTexture	( this._RgbTex, this.rgbChannelTex );
            material.SetFloat	( this._Saturation, this.saturation );
			material.SetFloat	( this._SearchSize, this.mSearchSize );
			material.SetFloat	( this._FadeSize, this.mFadeSize );
			material.SetFloat	( this._FadeRate, this.mFadeRate );
			material.SetFloat	( this._SearchSizeMax, this.mSearchSizeMax );
			UnityEngine.Graphics.Blit ( source, destination, material );
		}

		/// <summary>
		/// range becomes the maximum radius for all three steps, and the step itself starts on the
		/// next Update. posTarget must not be null, since its position is read at once.
		/// </summary>
		public void ReqLader( UnityEngine.Transform posTarget, float range, eColor color = eColor.GREEN )
		{
			SetColor( color );

			this.mStepOrder	= eStep.SEARCH;
			this.mPosTargetTrans	= posTarget;
			this.mPosTarget	= this.mPosTargetTrans.position;

			this.mSearchSizeMax	= range;
			this.mSearchSize	= 0.0f;
			this.mFadeSize		= 0.0f;
			this.mFadeRate		= 0.0f;

			base.enabled	= true;
		}

		private void SetColor( eColor color )
		{
			// 同色要求なら何もしない
			if( this.m_PrevColor == color )
				return ;

			this.m_PrevColor	= color;

			// The chosen channel's curve rises to 1 and the other two rise to 0.5; the wave colour
			// is 1 on that channel and 0.2 on the others.
			switch( color )
			{
			case eColor.GREEN:
				_waveColor.r = 0.2f;			_waveColor.g = 255.0f / 255;	_waveColor.b = 0.2f;
				redChannel	= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 0.5f) );
				greenChannel= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 1f) );
				blueChannel	= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 0.5f) );
				break;
			case eColor.RED:
				_waveColor.r = 255.0f / 255;	_waveColor.g = 0.2f;			_waveColor.b = 0.2f;
				redChannel	= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 1f) );
				greenChannel= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 0.5f) );
				blueChannel	= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 0.5f) );
				break;
			case eColor.BLUE:
				_waveColor.r = 0.2f;			_waveColor.g = 0.2f;			_waveColor.b = 255.0f / 255;
				redChannel	= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 0.5f) );
				greenChannel= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 0.5f) );
				blueChannel	= new UnityEngine.AnimationCurve( new UnityEngine.Keyframe(0, 0), new UnityEngine.Keyframe(1, 1f) );
				break;
			}

			// Rebuilds the lookup texture at once, so the next frame uses the new curves.
			UpdateParameters();
		}
	};
}
