/*
 * Radial blur post effect whose strength and tint follow a BlurAnime. ReqBlur aims the blur at a
 * world position, starts the animation and enables the component. Update advances the animation
 * and disables the component when it ends. OnRenderImage turns the animation's current rate and
 * colour into shader values and renders through three material passes over a downsampled copy of
 * the frame.
 */
namespace App
{
	[UnityEngine.AddComponentMenu( "Image Effects/RadialBlur" )]
	[UnityEngine.RequireComponent( typeof( UnityEngine.Camera ) )]
	public class RadialBlur : PostEffects
	{
		public struct BlurParam
		{
			public UnityEngine.Color	mColor;
			public float				mRate;
			public UnityEngine.Vector3	mInter;
			public float				mRange;
		}

		public enum Resolution
		{
			Low		= 0	,
			High			,
		}

		public enum eBlur
		{
			BOM_NORMAL	= 0	,
			LADER			,
			STRONG_LADER	,
		}

		//レズリゾリューション
		private Resolution resolution	= Resolution.Low;
		//シェーダー
		public UnityEngine.Shader shader;
		//マテリアル
		private UnityEngine.Material material;

		//視点位置
		private	UnityEngine.Vector3	mBlurRadius				= new UnityEngine.Vector3( 0.0f, 1.0f, 0.0f );
		private UnityEngine.Vector3 mViewPosition			= new UnityEngine.Vector3( 0.0f, 0.0f, 0.0f );
		public UnityEngine.Vector3 PositionTarget;
		public UnityEngine.Transform PositionTargetTrans;
		public float BlurRate = 0f;
		public UnityEngine.Color AddColor = new UnityEngine.Color();

		//演出カーブ
		private BlurAnime mBlurAnime		= new BlurAnime();

		private	int		_BlurRadius4;
		private	int		_SunPosition;
		private	int		_AddColor;

		/// <summary>
		/// Indexed by the integer value of eBlur, so entries must stay in the enum's order. The
		/// LADER entries have a zero hold time, so their blur starts fading out right after
		/// appearing.
		/// </summary>
		private static BlurParam[] ParamTemplate = new BlurParam[]
		{
			new BlurParam(){	// BOM_NORMAL
				mColor	= new UnityEngine.Color( 0.25f, 0, 0 )			,
				mRate	= 8.0f											,
				mInter	= new UnityEngine.Vector3( 0.1f, 0.1f, 0.1f )	,
				mRange	= 25.0f											,
			},
			new BlurParam(){	// LADER
				mColor	= new UnityEngine.Color( 0, 0.25f, 0 )			,
				mRate	= 2.0f											,
				mInter	= new UnityEngine.Vector3( 0.2f, 0.0f, 0.1f	)	,
				mRange	= 50.0f											,
			},
			new BlurParam(){	// STRONG_LADER
				mColor	= new UnityEngine.Color( 0.25f, 0, 0 )			,
				mRate	= 2.0f											,
				mInter	= new UnityEngine.Vector3( 0.2f, 0.0f, 0.1f	)	,
				mRange	= 50.0f											,
			},
		};

		public override bool CheckResources()
		{
			this.CheckSupport(false);
			this.material	= this.CheckShaderAndCreateMaterial( this.shader, this.material );

			if(!this.m_IsSupported)
				ReportAutoDisable();
			return this.m_IsSupported;
		}

		protected override void Start()
		{
			RemapShader( ref shader );
			base.Start();

			this._BlurRadius4	= UnityEngine.Shader.PropertyToID("_BlurRadius4");
			this._SunPosition	= UnityEngine.Shader.PropertyToID("_SunPosition");
			this._AddColor		= UnityEngine.Shader.PropertyToID("_AddColor");

			RegisterManager(false);
		}

		protected override void OnDisable()
		{
			// Also runs when Update sets enabled to false after the animation ends.
			if( material != null )
				UnityEngine.Object.DestroyImmediate( this.material );
		}

		protected void Update()
		{
			this.mBlurAnime.Update( UnityEngine.Time.deltaTime );
			if( this.mBlurAnime.IsEnd == true )
			{
				base.enabled	= false;
			}
		}
		
		void OnRenderImage( UnityEngine.RenderTexture	source	, UnityEngine.RenderTexture destination )
		{
			// Without resources or a camera the frame is copied through unchanged.
			if(CheckResources()==false)
			{
				UnityEngine.Graphics.Blit( source, destination );
				return ;
			}
				
			if( m_Camera == null )
			{
				UnityEngine.Graphics.Blit( source, destination );
				return ;
			}

			// Low works at a quarter of the width and height, e.g. 1920x1080 becomes 480x270.
			int divider	= this.resolution == Resolution.Low ? 4 : 1;
			source.filterMode	= UnityEngine.FilterMode.Bilinear;
			int		rtW	= source.width / divider;
			int		rtH	= source.height / divider;
			UnityEngine.RenderTexture rt	= UnityEngine.RenderTexture.GetTemporary( rtW, rtH, 0, source.format);
			rt.filterMode					= UnityEngine.FilterMode.Bilinear;
			
			UnityEngine.Graphics.Blit( source, rt, this.material, 0 );

			// 視点の位置計算
			UnityEngine.Vector3 viewPos	= m_Camera.transform.InverseTransformPoint( mViewPosition );
			// Keeps the point at least 0.1 in front of the camera, so a target behind it still
			// maps to a usable screen point.
			viewPos.z					= UnityEngine.Mathf.Max( viewPos.z, 0.1f);
			viewPos						= m_Camera.transform.TransformPoint( viewPos );

			UnityEngine.Vector3 viewPort	= UnityEngine.Camera.main.WorldToViewportPoint( viewPos );
			// Clamping keeps the blur centre on screen.
			viewPort.x	= UnityEngine.Mathf.Clamp01( viewPort.x );
			viewPort.y	= UnityEngine.Mathf.Clamp01( viewPort.y );

			// Only x and y carry the rate; a current rate of 5.12 gives 0.0512.
			mBlurRadius.x	= mBlurRadius.y = mBlurAnime.CurrentRate / 100.0f;
			this.material.SetVector( this._BlurRadius4, this.mBlurRadius );
			this.material.SetVector( this._SunPosition, viewPort );
			this.material.SetColor( this._AddColor, this.mBlurAnime.CurrentColor );

			UnityEngine.RenderTexture rt2	= UnityEngine.RenderTexture.GetTemporary( rtW, rtH, 0, source.format);
			rt2.filterMode					= UnityEngine.FilterMode.Bilinear;

			// ブラーのかかった画像を描画
			UnityEngine.Graphics.Blit( rt, rt2, this.material, 1);
			// Each temporary texture is released right after its last use.
			UnityEngine.RenderTexture.ReleaseTemporary( rt );

			// カメラから描画
			UnityEngine.Graphics.Blit( rt2, destination, this.material, 2);
			UnityEngine.RenderTexture.ReleaseTemporary( rt2 );
		}

		/************************************************************//**
		*	@brief ブラー要求
		*	@param	type	(in)	種類
		*	@param	pos		(in)	位置
		*	@param	timeOfs	(in)	発動タイミング
		***************************************************************/
		public void ReqBlur( eBlur type, UnityEngine.Vector3 pos, float timeOfs = 0.0f )
		{
			BlurParam	param	= RadialBlur.ParamTemplate[ (int)type ];
			// Strength falls off with the square of the remaining range; e.g. BOM_NORMAL (range
			// 25) at 5 units gives (20/25)^2 = 0.64, a rate of 5.12 and a red of 0.16. Targets at
			// or beyond the range request nothing.
			UnityEngine.Vector3 vec		= m_Camera.transform.position - pos;
			float		mag		= vec.magnitude;
			vec.Normalize();

			float	a	= param.mRange - mag;
			if( a < 0.0f ) return ;
			float	rate	= a / param.mRange;
			rate			= rate * rate;

			ReqBlur( pos, param.mColor * rate, param.mRate * rate, param.mInter, timeOfs );
		}

		/// <summary>
		/// Restarts the animation from black and zero even if one is already running.
		/// </summary>
		public void ReqBlur( UnityEngine.Vector3 pos, UnityEngine.Color targetColor, float targetRate, UnityEngine.Vector3 inter, float ofsTime = 0.0f )
		{
			this.mViewPosition	= pos;
			this.mBlurAnime.Init( targetColor, targetRate, inter, ofsTime );
			base.enabled		= true;
		}
	};
}
