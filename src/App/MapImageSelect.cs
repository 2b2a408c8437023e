/*
 * Places and scales the minimap, the all-area 2D map and their markers for the active scene, and
 * requests the stage's map sprites. mapSettingChange finds the active scene's index in m_SceneName
 * and uses it to pick entries from the parallel offset and scale arrays, while its type argument
 * picks which m_mapImage and m_MapPram pair is changed. Start applies StartTypeID once, and Update
 * reapplies it every frame while m_isDebug is set. The class also offers handlers that toggle
 * m_isMapNoRot and reset the movement pad's MoveCrouchCheck.
 */
namespace App {
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.SceneManagement;
    using AppDebug = AppDebug.Debug;
    public class MapImageSelect : MonoBehaviour {
        public int StartTypeID;
        public GameObject		m_2DAllMap;
        public ShowAllMapTargets m_AllMapIconCtrl = null;
        public TargetPos m_AllMapSelf = null;
        public string[]			m_SceneName;
        /// <summary>
        /// m_offset, m_offsetScale, m_mapScale, m_mapScale2, m_AllmapScale_icons and
        /// m_AllmapScale_self are indexed by scene position in m_SceneName, so each needs an entry
        /// per scene.
        /// </summary>
        public Vector2[]		m_offset;
        public float[]			m_offsetScale;

        public float[]			m_mapScale;
        public float[]			m_mapScale2;

        /// <summary>
        /// May hold one entry beyond m_SceneName, which is used when the active scene is not
        /// listed.
        /// </summary>
        public Vector2[] m_AllmapOffset;
        public float[] m_AllmapScale;
        public float[] m_AllmapScale_icons;
        public float[] m_AllmapScale_self;

        public float			m_allMapRadarScale = 1.0f;

        /// <summary>
        /// m_mapImage and m_MapPram are indexed by the type passed to mapSettingChange.
        /// </summary>
        public Image[]			m_mapImage;
        public GameObject[]		m_MapPram;
        public bool				m_isMapNoRot;
        public SystemMessageCtrl	m_systemMes;

        public Image m_ImageLU;
        public Image m_ImageLD;
        public Image m_ImageRU;
        public Image m_ImageRD;


        public bool m_isDebug;
        public Toggle m_MoveJoyPad;

        public int m_mapID;    // マップのテクスチャではなく、m_SceneName内の番号を表す

        void Start () {
            mapSettingChange(StartTypeID);

            // m_systemMes itself must be assigned; only its text log is null-checked.
            if ( null != m_systemMes.m_TextLog ){
                m_systemMes.m_TextLog.text = string.Empty;
            }
            gameObject.GetComponent<Animator>().Play("Control_alpha_normal");

        }


        //リセットコントロール、最後に押したコントロールに戻す。
        public void ResetControlUI()
        {
            if( null == m_MoveJoyPad ){
                return;
            }
            MoveCrouchCheck mcc = m_MoveJoyPad.GetComponent<MoveCrouchCheck>();
            AppDebug.Log("<■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■>");
            AppDebug.Log(mcc.m_isOn);


            // Movement power and press time are zeroed either way; Change is called only when
            // m_isOn is false.
            if( !mcc.m_isOn ){
                mcc.m_MovePow = 0;
                mcc.m_PressTime = 0;
                mcc.Change();
            }else{
                mcc.m_MovePow = 0;
                mcc.m_PressTime = 0;
            }
        }

        public void MapRollChange()
        {
            if( m_isMapNoRot ){
                m_isMapNoRot = false;
            }else{
                m_isMapNoRot = true;
            }
        }


        /// <summary>
        /// マップのオフセットと拡張率と拡張率調整と大きさを変える為のディバック処理専用
        /// </summary>

        protected void Update()
        {
            if (m_isDebug){
                // Uses StartTypeID, not the type from any later call, so edits to the arrays show
                // at once.
                mapSettingChange(StartTypeID);
        }
    }


        //typeは使用するマップ画像の番号
        public void mapSettingChange( int type )
        {
            // Index into m_SceneName, counted up while searching for the active scene.
            int tmpString = 0;
            bool isStageUseSmall = true; // 省略表示のフラグ
            // Defaults to true and takes IsStageUseLarge from GameFlowManager when one exists; the
            // value is passed to both image-name lookups.
            if ( LocalSystem<GameFlowManager>.Instance != null )
            {
                isStageUseSmall = LocalSystem<GameFlowManager>.Instance.IsStageUseLarge;
            }


            // Without the PUN object nothing is positioned and m_2DAllMap is not activated.
            if ( PUNUtil.GetPUN() == null )
            {
                return;
            }

            var stage = PUNUtil.GetPUN().StageParam;

            foreach(string d in m_SceneName)
            {

                UnityEngine.SceneManagement.Scene nowScene = SceneManager.GetActiveScene ();

                if ( d == nowScene.name)
                {
                    // Left unchanged when the active scene is not in m_SceneName.
                    m_mapID = tmpString;
                    // ステージIDからマスタを参照→マスタの情報を元にマップ画像を差し替える

                    // StageParamがnullの場合は画像を参照しない

                    if (stage != null && !m_isDebug)        //上の記述から現在のステージ情報を参照
                    {
                        
                        string iImageimgName = stage.GetMiniMapImageName( isStageUseSmall );
                        // A null or empty image name leaves the current sprite in place.
                        if (!string.IsNullOrEmpty(iImageimgName))
                        {
                            LocalSystem<InGameSpriteManager>.Instance.ReqApplyMapImage( m_mapImage[type], iImageimgName );
                        }
                    }

                    //mapofset開かれたマップに合わせてXY位置を合わせる
                    m_mapImage[type].transform.localPosition = new Vector3(m_offset[tmpString].x,	m_offset[tmpString].y,		0);
                    //mapの拡大縮小をmapofsetに合わせる
                    (((m_mapImage[type].transform.parent).transform.parent).transform).localScale	= new Vector3(m_offsetScale[tmpString],  m_offsetScale[tmpString],  m_offsetScale[tmpString]);
                    //mapimageの大きさを調整する
                    m_MapPram[type].GetComponent<TargetPos>().m_pow					= m_mapScale[tmpString];
                    m_mapImage[type].transform.localScale							= new Vector3(m_mapScale2[tmpString], m_mapScale2[tmpString], m_mapScale2[tmpString]);

                    m_AllMapIconCtrl.m_magnification = m_AllmapScale_icons[tmpString];

                    // 自機の点滅サイズ変更
                    m_AllMapSelf.m_pow = m_AllmapScale_self[tmpString];


                    // 肝心の他プレイヤのマッピング図
                    foreach( ShowRadarTargets.Target prm in m_MapPram[type].GetComponent<ShowRadarTargets>().m_Parents ){
                        // Every radar target list takes the same per-scene m_mapScale as the map's
                        // TargetPos.
                        prm.m_Pos.m_pow				= m_mapScale[tmpString];
                    }

                    foreach( ShowRadarTargets.FieldObj prm in m_MapPram[type].GetComponent<ShowRadarTargets>().m_ReliefGoodsInfo ){
                        prm.m_Pos.m_pow				= m_mapScale[tmpString];
                    }

                    foreach( ShowRadarTargets.FieldObj prm in m_MapPram[type].GetComponent<ShowRadarTargets>().m_BimMatInfo ){
                        prm.m_Pos.m_pow				= m_mapScale[tmpString];
                    }

                    foreach( ShowRadarTargets.FieldObj prm in m_MapPram[type].GetComponent<ShowRadarTargets>().m_DropItemInfo ){
                        prm.m_Pos.m_pow				= m_mapScale[tmpString];
                    }


                    // Breaking keeps tmpString at the matched index for the all-map offset below.
                    break;

                }
                tmpString++;
            }

            // With no match tmpString equals m_SceneName.Length; with three scenes and four
            // offsets entry 3 is the fallback, and with only three offsets the icon position is
            // left unchanged.
            if( m_AllmapOffset.Length > tmpString ){
                m_AllMapIconCtrl.transform.localPosition = new Vector3( m_AllmapOffset[tmpString].x,m_AllmapOffset[tmpString].y, 0 );
            }

            if( stage != null && !m_isDebug)
            {
                
                //全体マップ2D専用の制御
                string iImageimgName = stage.GetAllMapImageName( isStageUseSmall );
                if (!string.IsNullOrEmpty(iImageimgName))
                {
                    Image allMap2Dmat = m_2DAllMap.GetComponent<Image>();
                    if (allMap2Dmat != null) {
                        LocalSystem<InGameSpriteManager>.Instance.ReqApplyMapImage(allMap2Dmat, iImageimgName);
                    }
                }
            }
            // Activated on every call that gets past the PUN check, even when no scene matches.
            m_2DAllMap.SetActive(true);
        }

    }
}
