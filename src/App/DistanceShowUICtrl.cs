/*
 * Places distance labels on a UI canvas in one of three modes chosen by m_showType. Awake pairs
 * each root in m_Root with its text, relief-goods component and name object. Update waits for the
 * main camera and main character before doing anything. Aim mode follows the throw landing point
 * with the first label, radar mode gives one label to each visible detected enemy in turn and
 * hides the rest, and relief-goods mode rewrites distance texts only for entries that show a
 * target. The main camera turns world points into screen points, which are then mapped into this
 * RectTransform's local space through m_TargetCamera.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace App
{
public class DistanceShowUICtrl : MonoBehaviour
{
    
    /// <summary>
    /// Per-label state built in Awake from one entry of m_Root.
    /// </summary>
    private class UiInfo
    {
        public  GameObject                  m_Go               = null ;
        public  Text                        m_Text             = null ;
        /// <summary>
        /// Last distance written to the text; -1 cannot match a real distance, so the first
        /// measurement is always written.
        /// </summary>
        public  float                       m_Distance         = -1.0f ;
        public  ReliefGoodsShowUIChild      m_ReliefUI         = null ;
        public  GameObject                  m_NameObjAll       = null ;

    }

    //
    public float        m_textWait_def      = 0.1f ;
    /// <summary>
    /// Countdown for throttled text refreshes; when it drops below zero, a refresh is flagged and
    /// the countdown restarts from m_textWait_def.
    /// </summary>
    public float        m_textWait          = 0.1f ;
    
    private List<UiInfo>                    m_UiInfoList   = new List<UiInfo>()  ;
    private Character   m_MainChr ;

    public  List<Transform> m_Root ;
    /// <summary>
    /// Used only in relief-goods mode and indexed by position in m_UiInfoList, so its order must
    /// follow the non-null roots in m_Root.
    /// </summary>
    public  List<Text>      m_Text ; 

    /// <summary>
    /// In aim mode this is added to the label's local y in UI units; in radar mode it is added to
    /// the target's height in world units.
    /// </summary>
    public  float           m_offset = 0.0f ;
	
    Camera                  m_MainCamera    = null  ;   //playerのview
    public  Camera          m_TargetCamera  = null  ;   //最終的に写す場所

    public  Text            m_DistanceText = null ;
    RectTransform           m_RectTransform = null ;

    public  enum showType
    {
        aimTarget = 0,
        radarTarget = 1,
        ReliefGoodsTarget = 2,
    }
    public  showType        m_showType  = showType.aimTarget ;

    //---------------------------------------------------------

    void getMainCamera()
    {
        m_MainCamera = Camera.main;
    }

    void getMainChr()
    {
        if (null == LocalSystem<CharacterManager>.Instance)
        {
            return;
        }
        GameObject playerChr = LocalSystem<CharacterManager>.Instance.MainCharacter;

        if (playerChr != null)
        {
            m_MainChr = playerChr.GetComponent<Character>();
        }
    }

	void Awake () 
    {
		m_RectTransform = transform as RectTransform ;
        //ui登録
        for( int i = 0 ; i < m_Root.Count ; i++ )
        {
            Transform   t_Root = m_Root[i] ;
            // Null roots are skipped, so later entries move up one index in m_UiInfoList.
            if( null == t_Root )
            {
                continue ;
            }

            //-------------

            UiInfo      t_UiInfo    = new UiInfo() ;
            
            t_UiInfo.m_Go   = t_Root.gameObject ;
            // Passing true includes inactive children, so hidden labels still get their text
            // component.
            t_UiInfo.m_Text = t_Root.GetComponentInChildren<Text>( true ) ;
            t_UiInfo.m_ReliefUI = t_Root.GetComponent<ReliefGoodsShowUIChild>() ;
            Transform t_TempTran = t_Root.Find("transform/NameObj_All") ;
            if( null != t_TempTran )
            {
                t_UiInfo.m_NameObjAll = t_TempTran.gameObject  ;
            }
            
            m_UiInfoList.Add( t_UiInfo ) ;

        }
    }

void Update () 
{
    if( m_MainCamera == null )
    {
        getMainCamera() ;
        return ;
    }
    if (m_MainChr == null)
    {
        getMainChr() ;
        return ;
    }

    //更新するかのチェク---

    bool    t_UpdateFlag = false   ;

    // Throttles text updates: with the default 0.1, texts in radar and relief modes refresh about
    // every 0.1 seconds plus one frame instead of every frame. Aim mode ignores this flag.
    if( m_textWait < 0.0f )
    {
        t_UpdateFlag = true ;
        m_textWait = m_textWait_def ;
    }
    else
    {
        m_textWait -= Time.deltaTime;
    }

    //-------------

    //update---
    
    Vector3     t_TargetPos             = Vector3.zero ;
    Vector3     t_ScreenPos             = Vector3.zero ;
    Vector2     t_ConvertScreenPos      = Vector2.zero ;
    float       t_Distance              = 0.0f ;

    //aimTarget
    if( m_showType == showType.aimTarget )
    {
        // Aim mode uses only the first label, so m_Root must yield at least one entry.
        UiInfo  t_UiInfo    = m_UiInfoList[ 0 ] ;

        if( m_MainChr.IsDrawAimThrowLine() == true )//投げる価は成功したか
        {
            if( false == t_UiInfo.m_Go.activeSelf )
            {
                t_UiInfo.m_Go.SetActive( true );
            }

            t_TargetPos = m_MainChr.GetThrowLandingPos();
            t_ScreenPos = m_MainCamera.WorldToScreenPoint( t_TargetPos );

            t_ConvertScreenPos = Vector2.zero ;
            // Converts the screen point into this object's local space as seen through
            // m_TargetCamera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle( m_RectTransform , t_ScreenPos , m_TargetCamera , out t_ConvertScreenPos );
            t_UiInfo.m_Go.transform.localPosition = new Vector3( t_ConvertScreenPos.x , t_ConvertScreenPos.y + m_offset , 0.0f );

            t_Distance = GetDistance( m_MainChr.gameObject.transform.position , t_TargetPos ) ;
            // Distances are already rounded to 0.1, so the text changes only when the rounded
            // value moves, which avoids rebuilding the string every frame.
            if( Mathf.Abs( t_Distance - t_UiInfo.m_Distance ) > 0.0001f )
            {
                t_UiInfo.m_Distance    = t_Distance ;
                t_UiInfo.m_Text.text        = ( t_Distance ).ToString("f1") +"<size=25>m</size>";
            }

        }
        else
        {
            if( t_UiInfo.m_Go.activeSelf == true )
            {
                t_UiInfo.m_Go.SetActive( false );
            }
        }
    }
    else if( m_showType == showType.radarTarget )
    {
        UiInfo          t_UiInfo    = null ;
        CharacterCore   t_Target    = null ;
        int             t_UiInfoIdx = 0 ;
        // One label per visible detected enemy, taken in order; enemies beyond the number of
        // labels are left unlabelled.
        for( int idx = 0 ; idx < LocalSystem<CharacterManager>.Instance.Characters.Count ; idx++ )
        {
            t_Target    = LocalSystem<CharacterManager>.Instance.Characters[ idx ] ;
            if( t_Target == null )
            {
                continue;
            }

            if( t_Target.GetDetectCtrl.IsDetected == false )//レーダーに映らない
            {
                continue;
            }

            if( t_Target == m_MainChr )//自分自身
            {
                continue;
            }

            // In team matches, teammates are skipped too, so only other teams get labels.
            if( PUNUtil.IsTeamMach() == true )//チーム戦だった時は自分のチーム以外につける
            {
                if( m_MainChr.TeamId == t_Target.TeamId )
                {
                    continue ;
                }
            }

            //位置情報
            t_TargetPos = t_Target.gameObject.transform.position ;
            Vector3 t_ViewPos = Camera.main.WorldToViewportPoint(t_TargetPos);

            //カメラから見えているか
            if (t_ViewPos.z <= 0)
            {
                continue;
            }

            //リストから情報を抜いてくる
            if( t_UiInfoIdx >= m_UiInfoList.Count )
            {
                break ;
            }
            t_UiInfo = m_UiInfoList[t_UiInfoIdx] ;

            // Anchors the label above the target, at its height plus m_offset in world units.
            Vector3 t_pos = new Vector3( 0.0f , m_offset + t_Target.Height , 0.0f );
            t_ScreenPos = m_MainCamera.WorldToScreenPoint( t_TargetPos + t_pos );

            t_ConvertScreenPos = Vector2.zero ;
            RectTransformUtility.ScreenPointToLocalPointInRectangle( m_RectTransform , t_ScreenPos , m_TargetCamera , out t_ConvertScreenPos );

            if( false == t_UiInfo.m_Go.activeSelf )
            {
                t_UiInfo.m_Go.SetActive( true );
            }
            t_UiInfo.m_Go.transform.localPosition = new Vector3( t_ConvertScreenPos.x , t_ConvertScreenPos.y , 0.0f );

            if( t_UpdateFlag == true )
            {
                t_Distance = GetDistance( m_MainChr.gameObject.transform.position , t_TargetPos ) ;
                if( Mathf.Abs( t_Distance - t_UiInfo.m_Distance ) > 0.0001f )
                {
                    t_UiInfo.m_Distance    = t_Distance ;
                    t_UiInfo.m_Text.text        = string.Format( "{0:f1}<size=25>m</size>" , t_Distance ) ;
                }
            }

            // Counts only the labels actually used, so the loop below can hide the rest.
            t_UiInfoIdx ++ ;


        }

        //余ったuiを閉じる
        for( ; t_UiInfoIdx < m_UiInfoList.Count ; t_UiInfoIdx++ )
        {
            // Any label not claimed this frame is hidden: with five labels and two visible
            // enemies, labels 2 to 4 go inactive.
            if( m_UiInfoList[ t_UiInfoIdx ].m_Go.activeSelf == true )
            {
                m_UiInfoList[ t_UiInfoIdx ].m_Go.SetActive( false );
            }
        }
    }
    else
    {
        if( t_UpdateFlag == true )
        {
            int t_UiInfoIdx = 0 ;
            for( int i = 0 ; i < m_UiInfoList.Count ; i++ )
            {
                UiInfo  t_UiInfo    = m_UiInfoList[i] ;

                //登録されているものだけ更新
                if( true == t_UiInfo.m_NameObjAll.activeSelf && null != t_UiInfo.m_ReliefUI.m_target )
                {
                    // Only entries whose name object is active and whose relief UI has a target
                    // are updated; the others keep their previous text.
                    t_TargetPos = t_UiInfo.m_ReliefUI.m_target.position ;

                    t_Distance = GetDistance( m_MainChr.gameObject.transform.position , t_TargetPos ) ;
                    if( Mathf.Abs( t_Distance - t_UiInfo.m_Distance ) > 0.0001f )
                    {
                        t_UiInfo.m_Distance    = t_Distance ;
                        // Shown in whole meters: 12.74 rounds to 12.7 in GetDistance and then to
                        // 13 here.
                        m_Text[ t_UiInfoIdx ].text  = string.Format( "{0}<size=23>m</size>" , Mathf.Round(t_Distance) ) ;
                    }
                }

                t_UiInfoIdx ++ ;


            }
        }
    }
}


float GetDistance( Vector3 v1 , Vector3 v2 )
{
    // Rounded to one decimal with System.Math.Round, so 3.14159 becomes 3.1; the change checks
    // compare against this rounded value.
    float t_OneDisc = Vector3.Distance( v1 , v2 ) ;
    return (float)System.Math.Round( t_OneDisc , 1 );
}

}
}
