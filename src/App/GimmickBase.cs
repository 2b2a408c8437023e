using UnityEngine;

namespace App
{
    //ギミックの基本
    [ExecuteInEditMode]
    public abstract class GimmickBase : MonoBehaviour
    {
        //ギミックの種類
        public enum eGimmickType
        {
            NONE = 0,
            LADDER,             //!< はしご
            CLIMB_UP,           //!< よじ登る（通常）
            CLIMB_OVER,         //!< よじ登る（乗り越える）
            BREAKABLE,          //!< 破壊可能ギミック
        }

        [SerializeField]
        private int m_UniqueId = 0;      	//ギミックを特定するためのID

        [Tooltip("起動時に非表示化する")]
        [SerializeField]
        private bool m_IsAwakeNonActive = false;

        [SerializeField]
        [Tooltip("判定 半径")]
        protected float judgeRadius = 0.0f;

        [Tooltip("判定 高さ")]
        [SerializeField]
        protected float judgeHeight = 0.0f;

        [SerializeField]
        private bool m_IsOnGround = true;

        //
        // 公開アクセサ
        //

        public int UniqueId
        {
            get { return this.m_UniqueId; }
            set { this.m_UniqueId = value; }
        }

        public bool IsActive
        {
            get { return this.gameObject.activeInHierarchy; }
        }

        //
        // 公開メソッド
        //

        public virtual bool RequireSyncManage() { return false; }
        public virtual void SyncEnable() { }
        public virtual void SyncDisable() { }

        /// <summary>
        /// ギミックの種類を取得する
        /// </summary>
        public virtual eGimmickType GetGimmickType()
        {
            return eGimmickType.NONE;
        }

        //
        // 内部定数
        //

        private const float CHECK_DOWN = 1.0f;

        //
        // 内部メソッド
        //

        // Use this for initialization
        protected virtual void Start()
        {
            // ギミックマネージャによって
            // 自身に重複しないIDがセットされていること
#if UNITY_EDITOR
            if (Application.isPlaying)
            {
#endif
                if (LocalSystem<GimmickManager>.Instance != null)
                {
                    LocalSystem<GimmickManager>.Instance.AddGimmick(this, this.m_UniqueId);
                }

                if (this.m_IsAwakeNonActive)
                {
                    this.gameObject.SetActive(false);
                }
#if UNITY_EDITOR
            }

#endif
        }

        // Update is called once per frame
        protected virtual void Update()
        {
        }

        /// <summary>
        /// ギミック当たり判定等をする
        /// </summary>
        /// <param name="chara">判断する対象</param>
        public virtual AnimBase.eANIMNO judgeGimmick(CharacterCore chara)
        {
            return AnimBase.eANIMNO.NONE;
        }
    }
}
