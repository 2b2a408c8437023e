/*
 * Applies a graphics tier to the running app by setting the Unity quality setting by name, the
 * screen resolution spec, the global shader LOD, bloom support in the post effect manager and the
 * shadow distance. SetGraphicLevel only builds a serialized sequence of steps and returns its
 * enumerator, so nothing changes until the caller runs it. When fading, the screen fades to black
 * first and fades back after the changes, with short waits around them. The per-tier values come
 * from switch statements and two shadow distance tables indexed by the enum's integer value.
 */
using UnityEngine;
using Zenlavan;
using AppDebug;


namespace App
{
    public static class GraphicUtil
    {
        /// <summary>
        /// The integer value of each tier indexes the shadow distance tables, so High, Middle and
        /// Low must stay 0, 1 and 2 in that order.
        /// </summary>
        public enum eLevel
        {
            High,
            Middle,
            Low,

            /// <summary>
            /// MAX matches no case, so it gets the fallback quality name and resolution, leaves
            /// shader LOD and bloom as they are, and fails the shadow table bounds check (3 &gt;=
            /// 3).
            /// </summary>
            MAX,
        }


        public static EnhancedEnumerator SetGraphicLevel( eLevel lv, bool withFade = true )
        {
            // Steps run in the order they are added, so the quality setting is applied before the
            // resolution change and before the shader LOD, bloom and shadow values are written.
            var co = CoroutineManager.BeginSerializer();

            // Both values are resolved now, at call time, and captured by the step lambdas below.
            string settingName      = GetQualitySettingName( lv );
            ScreenResolution.eSpecType resolutionSpec = GetResolutionSpec( lv );

            if( withFade )
            {
                // The fade is skipped quietly when no FadeBlack instance is registered, and the
                // sequence still runs.
                co.Add( CoroutineManager.Function(() =>
                {
                    if( null != LocalSystem<FadeBlack>.Instance )
                    { LocalSystem<FadeBlack>.Instance.StartFade(); }
                    return ( null );
                }));
                co.Add( CoroutineManager.WaitForSeconds( 0.2f ) );
            }

            co.Add( CoroutineManager.Function(() =>
            {
                SetQualityLevel( settingName );
                return ( null );
            }));
            co.Add( CoroutineManager.WaitForSeconds( 0.1f ) );

            co.Add( CoroutineManager.Coroutine(() =>
            {
                return ( SingletonGO<ScreenResolution>.GetInstance( true ).ScreenChange( resolutionSpec ) );
            }));

            co.Add( CoroutineManager.Function(() =>
            {
                SetShaderLOD( lv );
                SetPostEffect( lv );
                return ( null );
            }));

            // Shadow distance is written after the quality level change, so the value set here is
            // the one left in place.
            co.Add( CoroutineManager.Function(() =>
            {
                SetDefaultShadowDistance( lv );
                return ( null );
            }));

            // Waits again after the last change, then ends the fade and waits once more.
            if( withFade )
            {
                co.Add( CoroutineManager.WaitForSeconds( 0.2f ) );

                co.Add( CoroutineManager.Function(() =>
                {
                    if( null != LocalSystem<FadeBlack>.Instance )
                    { LocalSystem<FadeBlack>.Instance.EndFade(); }
                    return ( null );
                }));
                co.Add( CoroutineManager.WaitForSeconds( 0.2f ) );
            }

            return ( co.GetEnumerator() );
        }
        
        /// <summary>
        /// Only High enables BloomCustom; Middle and Low disable it, and any other value leaves the
        /// current setting untouched.
        /// </summary>
        private static void SetPostEffect( eLevel lv )
        {
            var pe  = SingletonGO<PostEffectManager>.GetInstance( true );
            switch( lv )
            {
            case eLevel.High:
                pe.SetSupported( typeof(BloomCustom), true );
                break;
            case eLevel.Middle:
                pe.SetSupported( typeof(BloomCustom), false );
                break;

            case eLevel.Low:
                pe.SetSupported( typeof(BloomCustom), false );
                break;
            }
        }

        /// <summary>
        /// High, Middle and Low map to 3000, 2000 and 1000; other values keep the current global
        /// LOD.
        /// </summary>
        private static void SetShaderLOD( eLevel lv )
        {
            switch( lv )
            {
            case eLevel.High:
                Shader.globalMaximumLOD = 3000;
                break;
            case eLevel.Middle:
                Shader.globalMaximumLOD = 2000;
                break;

            case eLevel.Low:
                Shader.globalMaximumLOD = 1000;
                break;
            }
        }

        /// <summary>
        /// Maps a tier to a quality setting name, falling back to the High name for values outside
        /// the three tiers.
        /// </summary>
        private static string GetQualitySettingName( eLevel lv )
        {
            switch( lv )
            {
            case eLevel.High:   return "Android_High";
            case eLevel.Middle: return "Android_Middle";
            case eLevel.Low:    return "Android_Low";
            }
            return ( "Android_High" );
        }

        /// <summary>
        /// Only High uses HD720p; Middle, Low and any other value use qHD960.
        /// </summary>
        private static ScreenResolution.eSpecType GetResolutionSpec( eLevel lv )
        {
            switch( lv )
            {
            case eLevel.High:   return ScreenResolution.eSpecType.HD720p;
            case eLevel.Middle: return ScreenResolution.eSpecType.qHD960;
            case eLevel.Low:    return ScreenResolution.eSpecType.qHD960;
            }
            return ( ScreenResolution.eSpecType.qHD960 );
        }


        /// <summary>
        /// Finds the quality setting by name with a linear search and switches to it only when it
        /// differs from the current one. Passing false skips Unity's expensive changes such as
        /// anti-aliasing. An unknown name changes nothing and logs nothing.
        /// </summary>
        private static void SetQualityLevel( string name )
        {
            string[] qualitySettingNames  = QualitySettings.names;
            for( int i = 0; qualitySettingNames.Length > i; ++i )
            {
                if( qualitySettingNames[i] != name )
                { continue; }
                if( QualitySettings.GetQualityLevel() != i )
                {
                    AppDebug.Debug.Log( "SetQualityLevel : {0}", name );
                    QualitySettings.SetQualityLevel( i, false );
                }
                break;
            }
        }
        /// <summary>
        /// True only when the name exists and is the active quality level; an unknown name gives
        /// false.
        /// </summary>
        private static bool IsSameQualityLevel( string name )
        {
            string[] qualitySettingNames  = QualitySettings.names;
            for( int i = 0; qualitySettingNames.Length > i; ++i )
            {
                if( qualitySettingNames[i] != name )
                { continue; }
                return ( QualitySettings.GetQualityLevel() == i );
            }
            return ( false );
        }


        /// <summary>
        /// Indexed by (int)eLevel: High 40, Middle 30, Low 0.
        /// </summary>
        private static readonly float[] ShadowDistanceDefault = new float[]
        {
            40.0f,
            30.0f,
            0.0f,
        };
        public static void SetDefaultShadowDistance( eLevel lv )
        {
            int level = (int)lv;
            // Bounds check so MAX or any out-of-range value leaves the shadow distance unchanged.
            if( ShadowDistanceDefault.Length <= level )
            { return; }
            AppDebug.Debug.Log( "SetDefaultShadowDistance : {0} -> {1}", QualitySettings.shadowDistance, ShadowDistanceDefault[ level ] );
            QualitySettings.shadowDistance = ShadowDistanceDefault[ level ];
        }


        /// <summary>
        /// Same indexing as the default table: High 10, Middle 10, Low 0.
        /// </summary>
        private static readonly float[] ShadowDistanceHome = new float[]
        {
            10.0f,
            10.0f,
            0.0f,
        };
        /// <summary>
        /// Works like SetDefaultShadowDistance but uses the home table. SetGraphicLevel never calls
        /// it, so callers apply it on their own.
        /// </summary>
        public static void SetHomeShadowDistance( eLevel lv )
        {
            int level = (int)lv;
            if( ShadowDistanceHome.Length <= level )
            { return; }
            AppDebug.Debug.Log( "SetHomeShadowDistance : {0} -> {1}", QualitySettings.shadowDistance, ShadowDistanceHome[ level ] );
            QualitySettings.shadowDistance = ShadowDistanceHome[ level ];
        }


    }
}
