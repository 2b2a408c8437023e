/*
 * Spreads a flame attack outward from the object's position. Init must be called to store the
 * attack data, size the TargetPoint and switch Update on. While active, Update extends each of
 * four diagonal directions by one step every INTERVAL_TIME, for up to FLAME_MAX steps, and stops a
 * direction once a line cast hits the map. Each new step adds a collision through the ShotCtrl and
 * widens that direction's TargetPoint scale. When the life runs out, EndExplosion plays the end
 * animation and sets the particle lifetime.
 */
using UnityEngine;

namespace App {
  public class FlameExplosion : MonoBehaviour {

    public const float INTERVAL_TIME = 0.02f;
    public const int FLAME_DIR_NUM = 4;
    public const int FLAME_MAX = 6;

    private AttackParam mAtkParam = null;
    private bool mbActive = false;
    /// <summary>
    /// The current tip of the flame in each direction. Start sets all four to the object's
    /// position, so spreading begins there.
    /// </summary>
    private Vector3[] mFlameEdgePos = new Vector3[App.FlameExplosion.FLAME_DIR_NUM] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
    private bool[] mbFlameEnd = new bool[App.FlameExplosion.FLAME_DIR_NUM] { false, false, false, false };
    private float mAtkColRadius = 1.0f;
    private float mCreateTimer = 0f;
    private int mExpCount = 0;

    private TargetPoint m_TargetPoint = null;
    private Animator m_Anim = null;
    private float m_Life = 0f;
    private float m_EndTime = 0f;
    private ParticleControl m_ParticleCtrl = null;
    private ShotCtrl m_ShotCtrl = null;

    /// <summary>
    /// 生成時に指定された方向に対しての配置調整用
    /// </summary>
    private int[] CUSTOM_SCALE_ID = new int[]{
      2,
      3,
      0,
      1
    };

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start() {
      for (int i = 0; i < (int)App.FlameExplosion.FLAME_DIR_NUM; i++) {
        mFlameEdgePos[i] = this.transform.position;
        mbFlameEnd[i] = false;
      }
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update() {
      if (false == mbActive) {
        return;
      }

      mCreateTimer += Time.deltaTime;
      // The timer resets to zero after each step instead of carrying over, so a slow frame yields
      // one step, never several.
      if (mCreateTimer >= App.FlameExplosion.INTERVAL_TIME && App.FlameExplosion.FLAME_MAX > mExpCount) {
        // 生成
        DuplicateFlame();
      }

      m_Life -= Time.deltaTime;
      if (m_Life <= 0.0f) {
        // 終了
        EndExplosion();
      }
    }

    /// <summary>
    /// Init
    /// </summary>
    public void Init(AttackParam param, CharacterCore owner, BimParam bimParam, ShotCtrl shot) {
      mAtkParam = param;
      m_ShotCtrl = shot;

      mAtkColRadius = mAtkParam.radius;

      m_TargetPoint = gameObject.GetComponent<TargetPoint>();
      if (null != m_TargetPoint) {
        // Sized for the full reach: the radius plus FLAME_MAX steps of one diameter each, so a
        // radius of 1 gives 13.
        m_TargetPoint.SideScale = mAtkColRadius + (int)(App.FlameExplosion.FLAME_MAX) * (mAtkColRadius * 2);
        m_TargetPoint.m_useCustomScale = true;
        m_TargetPoint.m_customScale = new float[App.FlameExplosion.FLAME_DIR_NUM];
        // 生成時に指定された方向に対して
        for (int i = 0, max = m_TargetPoint.m_customScale.Length; i < max; ++i) {
          m_TargetPoint.m_customScale[i] = mAtkColRadius;
        }
      }

      m_Anim = gameObject.GetComponent<Animator>();
      if (null != m_Anim) {
        m_Anim.Play("aimRingStart_mot");
      }

      m_Life = mAtkParam.duration;
      // Life is the attack duration, plus the owner's extra duration for this bomb type when both
      // owner and bimParam are given. m_EndTime keeps this starting value for EndExplosion.
      if (null != owner && null != bimParam) {
        ChrParam.BimParam chrBim = owner.ParamCurrent.GetCharBimParam(bimParam.EBimType);
        if (null != chrBim) {
          m_Life += chrBim.m_Duration;
        }
      }
      m_EndTime = m_Life;

      m_ParticleCtrl = gameObject.GetComponent<ParticleControl>();

      mbActive = true;
    }

    /// <summary>
    /// 炎拡散処理
    /// </summary>
    private void DuplicateFlame() {
      if (null == mAtkParam) {
        return;
      }
      for (int i = 0; i < (int)App.FlameExplosion.FLAME_DIR_NUM; i++) {
        if (true == mbFlameEnd[i]) {
          continue;
        }
        float degDir = 360.0f / (float)(App.FlameExplosion.FLAME_DIR_NUM);
        // Directions are 45, 135, 225 and 315 degrees from the object's right axis. Each step
        // advances one diameter, so a radius of 1 moves the tip 2 units per step.
        Vector3 flameDir = Quaternion.Euler(0, 45.0f + i * degDir, 0) * transform.right;
        Vector3 nextPos = mFlameEdgePos[i];
        nextPos += flameDir * (mAtkColRadius * 2);
        // 炎の備忘座標の取得
        Vector3 currentPos = mFlameEdgePos[i];
        // Linecastで当たり判定を取る
        if (Physics.Linecast(currentPos, nextPos, ObjectLayerMask.Map)) {
          // リニアキャストに引っかかった時は終端フラグを建てて以後拡散しない
          mbFlameEnd[i] = true;
        } else {
          // m_TargetPoint is optional, so the scale is only grown when Init found it.
          if (null != m_TargetPoint) {
            // CUSTOM_SCALE_ID maps direction i to its scale slot, so direction 0 widens slot 2 and
            // direction 2 widens slot 0.
            m_TargetPoint.m_customScale[CUSTOM_SCALE_ID[i]] += mAtkColRadius * 2;
          }
          GameObject go = new GameObject("flameExplosionChild");
          if (null == go) {
            continue;
          }
          // ダミーオブジェクト（当たり判定発行用オブジェクト）の生成
          go.transform.parent = this.gameObject.transform;
          go.transform.position = nextPos;
          mFlameEdgePos[i] = nextPos;
          // 当たり判定発行
          m_ShotCtrl.AddCollision(null, null, mAtkParam.radius, nextPos);
        }
      }
      // The step count rises even when every direction has ended, so spreading still stops after
      // FLAME_MAX ticks.
      mCreateTimer = 0f;
      ++mExpCount;
    }

    /// <summary>
    /// 足元の地面を取る
    /// </summary>
    /// <param name="pos"></param>
    private bool CheckGround(Vector3 pos, out RaycastHit hit) {
      if (Physics.Raycast(pos, Vector3.down, out hit, 100.0f)) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// 炎爆発終了
    /// </summary>
    private void EndExplosion() {
      // Clearing mbActive stops Update, so EndExplosion runs only once.
      mbActive = false;
      if (null != m_Anim) {
        m_Anim.Play("aimRingEnd_mot");
      }
      // Particles get the whole starting life plus half a second.
      m_ParticleCtrl.Life = m_EndTime + 0.5f;
    }
  }
}
