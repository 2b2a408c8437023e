/*
 * Predicts a throw's arc and shows it as a line plus a landing marker. CalcLine steps the
 * trajectory forward in time and linecasts between successive points against the Attackable layer.
 * It stores the points up to the first hit, and GetLandingPosition returns the last of them.
 * DrawLine copies those points into a 40-vertex LineRenderer and places the ring or box marker at
 * the landing point, or hides the line and plays the marker's end motion. Start must run before
 * Setup or SetTargetPoint, because the effects they create are parented under the shared object
 * that Start finds or creates.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App
{
/// <summary>
/// 投擲の軌跡を計算し、着弾予測線とターゲットポイントを表示するコンポーネント.
/// </summary>
public class AimThrowTarget : MonoBehaviour
{
    #region メンバ変数
    /// <summary>
    /// Trajectory points from the last CalcLine: the start position first and the hit point, if
    /// any, last. DrawLine and GetLandingPosition both read this list.
    /// </summary>
    private List<Vector3> mPosList = new List<Vector3>();

    /// <summary>
    /// Name of the shared parent object; every instance looks it up by this name, so all their
    /// effects end up under one object.
    /// </summary>
    private const string m_Launch = "AimThrowTarget";

    [SerializeField]
    private TargetPoint m_TargetPoint;

    private Animator m_TargetPointAnm;

    [SerializeField]
    private LineRenderer m_LineRenderer;

    private GameObject m_ParentGo;

    private ParticleControl m_AimRing;

    private ParticleControl m_AimBox;

    private BimDefine.eTargetPointType m_TargetPointType;

    /// <summary>
    /// Upper bound on CalcLine iterations for a path that never hits anything.
    /// </summary>
    private const int MAX_SEARCH_COUNT = 350;

    /// <summary>
    /// Vertex count of the line; points beyond the first 40 are not drawn.
    /// </summary>
    private const int MAX_LINE_COUNT = 40;
    #endregion
    /// <summary>
    /// ターゲットポイントゲームオブジェクト.
    /// </summary>
    public TargetPoint GetTargetPoint { get { return m_TargetPoint; } }

    /// Use this for initialization.
    void Start()
    {
        GameObject parentGo = GameObject.Find(m_Launch);
        if (parentGo == null)
        {
            parentGo = new GameObject(m_Launch);
        }
        m_ParentGo = parentGo;
    }
	
    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// セットアップ.
    /// </summary>
    public void Setup()
    {
        // When no marker is assigned, one is created from the stored type, which is the enum's
        // default value on the first call.
        if (m_TargetPoint == null)
        {
            SetTargetPoint(m_TargetPointType);
        }
        else if (m_TargetPointAnm == null)
        {
            m_TargetPointAnm = m_TargetPoint.GetComponent<Animator>();
        }

        // 線描画に必要なものを作成する.
        if (m_LineRenderer == null)
        {
            // The line comes from an effect only when none is assigned in the inspector; its
            // vertex count is fixed here once, and DrawLine writes exactly that many positions.
            ParticleControl eft = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("BimLine", m_ParentGo.transform);
            if (eft != null)
            {
                m_LineRenderer = eft.GetComponent<LineRenderer>();
                m_LineRenderer.SetVertexCount(MAX_LINE_COUNT);
            }
        }
    }

    /// <summary>
    /// ターゲットポイントの設定.
    /// </summary>
    /// <param name="type"></param>
    public void SetTargetPoint(BimDefine.eTargetPointType type)
    {
        // Both marker effects are created once and hidden, so a later change of type only swaps
        // references.
        if (m_AimRing == null)
        {
            m_AimRing = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("aimRing", m_ParentGo.transform);
            if (m_AimRing != null)
            {
                m_AimRing.gameObject.SetActive(false);
            }
        }
        if (m_AimBox == null)
        {
            m_AimBox = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("aimBox", m_ParentGo.transform);
            if (m_AimBox != null)
            {
                m_AimBox.gameObject.SetActive(false);
            }
        }

        switch(type)
        {
        case BimDefine.eTargetPointType.RING:
        // Any type other than BOX falls through to the ring. If the chosen effect could not be
        // created, the previous marker and type stay.
        default:
            if (m_AimRing != null)
            {
                m_TargetPointType = BimDefine.eTargetPointType.RING;
                m_TargetPoint = m_AimRing.GetComponent<TargetPoint>();
                m_TargetPointAnm = m_AimRing.GetComponent<Animator>();
            }
            break;
        case BimDefine.eTargetPointType.BOX:
            if (m_AimBox != null)
            {
                m_TargetPointType = BimDefine.eTargetPointType.BOX;
                m_TargetPoint = m_AimBox.GetComponent<TargetPoint>();
                m_TargetPointAnm = m_AimBox.GetComponent<Animator>();
            }
            break;
        }
    }

    /// <summary>
    /// 着弾予測線を引くかどうか設定する.
    /// </summary>
    /// <param name="b">true:描画する false:描画しない</param>
    public void DrawLine(bool b)
    {
        if (m_TargetPoint == null
        ||  m_LineRenderer == null) { return; }

        // Renderer を非表示にするだけ.
        if (b == false)
        {
            m_LineRenderer.enabled = false;
            m_TargetPointAnm.Play("aimRingEnd_mot");
            return;
        }
        m_LineRenderer.enabled = true;

        // Copies at most 40 points. When the path is shorter, every remaining vertex is set to the
        // landing point so the line collapses there instead of keeping stale positions. For
        // example, 12 points fill vertices 0 to 11, and vertices 12 to 39 repeat point 11.
        int i = 0;
        foreach (Vector3 pos in mPosList)
        {
            if (MAX_LINE_COUNT <= i) { break; }
            m_LineRenderer.SetPosition(i, pos);
            i++;
        }
        if (i < MAX_LINE_COUNT)
        {
            for (int j = i; j < MAX_LINE_COUNT; j++)
            {
                m_LineRenderer.SetPosition(j, GetLandingPosition());
            }
        }

        m_TargetPoint.gameObject.SetActive(true);
        m_TargetPointAnm.Play("aimRingStart_mot");
        // The marker takes this object's rotation, not the surface normal at the hit.
        m_TargetPoint.transform.position = GetLandingPosition();
        m_TargetPoint.transform.rotation = transform.rotation;
    }

    /// <summary>
    /// 線が描かれているかどうか.
    /// </summary>
    /// <returns></returns>
    public bool IsDrawLine()
    {
        if (null == m_LineRenderer) { return false; }

        return m_LineRenderer.enabled;
    }

    /// <summary>
    /// 着弾ポイントの座標を返します.
    /// </summary>
    /// <returns></returns>
    public Vector3 GetLandingPosition()
    {
        // With no calculated path, the landing point is the world origin.
        if (mPosList.Count == 0) { return Vector3.zero; }

        return mPosList[mPosList.Count - 1];
    }

    private void OnDestroy()
    {
        if (m_TargetPoint != null)
        {
            // The marker and line live under the shared parent rather than under this object, so
            // they are destroyed explicitly here.
            Destroy(m_TargetPoint.gameObject);
        }

        if (m_LineRenderer != null)
        {
            Destroy(m_LineRenderer.gameObject);
        }
    }

    /// <summary>
    /// 軌跡を計算する.
    /// </summary>
    /// <param name="posSt">開始位置.</param>
    /// <param name="force">方向ベクトル.</param>
    /// <param name="gravity">重力ベクトル.</param>
    public void CalcLine(Vector3 posSt, Vector3 force, Vector3 gravity)
    {
        // Each call replaces the previous path.
        mPosList.Clear();

        Vector3 posEd = posSt;
        Vector3 posSt2 = posSt;
        RaycastHit hitInfo;
        int max = 1;

        mPosList.Add(posSt);
    
        float time = 0;
        while (true)
        {
            // Time advances by two physics steps per iteration, and the position is always
            // computed from the original start and the total time, so step errors do not
            // accumulate; only the linecast segment starts at the previous point. With a fixed
            // step of 0.02 s, each iteration covers 0.04 s.
            time += Time.fixedDeltaTime * 2f;
            posEd = Utility.CalcPositionFromForce(posSt, force, time, gravity, 1);

            // The first segment that hits an Attackable collider ends the path at the exact hit
            // point.
            if (Physics.Linecast(posSt2, posEd, out hitInfo, ObjectLayerMask.Attackable))
            {
                posEd = hitInfo.point;
                mPosList.Add(hitInfo.point);
                break;
            }

            mPosList.Add(posEd);
            posSt2 = posEd;

            // max is compared before it grows, so the 350th miss returns with 351 points stored.
            if (max++ >= MAX_SEARCH_COUNT) { return; }
        }
    }
}
}
