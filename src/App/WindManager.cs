/*
 * Turns the scene's WindZone into a pulsing constant wind vector for the VectorFieldManager. It
 * then passes wind to shaders as a "_Wind" vector holding the XZ direction in x and z and a
 * strength capped at 1 in w. With mIsGlobalOnly it sets one global shader value from the constant
 * wind. Otherwise each registered object samples the field at its bounds centre, smoothed over
 * frames, and is updated only within 20 units of the main camera or, up to 50 units, when the
 * frustum test does not reject it. Entries whose object was destroyed are removed as the list is
 * walked.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using static App.Utility.Ease;

namespace App
{
    [RequireComponent(typeof(WindZone))]
    public class WindManager : LocalSystem<WindManager>
    {

        /*
	 * 風の更新とオブジェクトへ適用
	 */
        public bool mIsGlobalOnly = false;

        private const float MaxPower = 1f;

        private WindZone mWindZone;
        /// <summary>
        /// One block reused for every renderer; it carries only _Wind, set just before each
        /// SetPropertyBlock.
        /// </summary>
        private MaterialPropertyBlock mMpb;

        [Serializable]
        public class WindApplyObj
        {
            public GameObject mObj;
            public Renderer mRenderer;
            public List<Material> mMaterials = new List<Material>();
            /// <summary>
            /// Last smoothed wind value for this object, starting at zero.
            /// </summary>
            public Vector4 mPrevParam;
        }

        [SerializeField]
        private List<WindApplyObj> mWindApplyList = new List<WindApplyObj>();

        /// <summary>
        /// Objects this close to the main camera are always updated; beyond mCullingLength they
        /// never are.
        /// </summary>
        private float mForceMoveLength = 20;
        private float mCullingLength = 50;

        /// <summary>
        /// Scratch value shared by both wind calculations.
        /// </summary>
        private Vector4 mWindParam = Vector4.zero;
        private Vector2 mConstantVec = Vector2.zero;

        // Use this for initialization
        void Start()
        {
            // このコンポーネントの取得 ※必ず付いている
            this.mWindZone = this.GetComponent<WindZone>();
            // プロパティブロックの作成
            this.mMpb = new MaterialPropertyBlock();
        }

        // Update is called once per frame
        void Update()
        {
            // The constant vector is refreshed before objects sample the field.
            this.UpdateWindToVectorField();
            this.UpdateWindApply();
        }

        public void OnDrawGizmos()
        {
        }

        public void AddWindApplyObj(GameObject obj)
        {
            // Only the first Renderer on the object itself is used; objects without one are not
            // registered, and registering twice adds two entries.
            Renderer[] renderers = obj.GetComponents<Renderer>();
            if (renderers.Length > 0 && renderers[0] != null)
            {
                WindApplyObj applyObj = new WindApplyObj();
                applyObj.mObj = obj;
                applyObj.mRenderer = renderers[0];
                mWindApplyList.Add(applyObj);
            }
        }

        private void UpdateWindApply()
        {
            if (LocalSystem<VectorFieldManager>.Instance == null)
            {
                return;
            }
            if (Camera.main == null)
            {
                return;
            }

            //当たり判定いれない版。
            if (this.mIsGlobalOnly)
            {
                Shader.SetGlobalVector("_Wind", GetWindParamGlobal());
                return;
            }

            Utility.Frustum frustum = LocalSystem<CameraManager>.Instance.GetFrustum;
            // The index advances by hand because a removal shifts the next entry into slot i.
            for (int i = 0; i < this.mWindApplyList.Count;)
            {
                WindApplyObj windApplyObj = this.mWindApplyList[i];
                if (windApplyObj.mObj == null)
                {
                    mWindApplyList.RemoveAt(i);
                    continue;
                }

                Vector3 centerPos = windApplyObj.mRenderer.bounds.center;
                Vector3 dif = Camera.main.transform.position - centerPos;
                float dow = dif.magnitude;
                if (dow <= mForceMoveLength)
                {
                    //カメラに近いやつはかならず動かす。
                    UpdateMaterial(windApplyObj, GetWindParam(windApplyObj, centerPos));
                    ++i;
                    continue;
                }

                // Between the two distances, only objects the frustum test does not reject get new
                // wind; skipped objects keep their last values.
                if (dow > mCullingLength)
                {
                    ++i;
                    continue;
                }

                if (IsCulling(frustum, windApplyObj.mRenderer.bounds))
                {
                    ++i;
                    continue;
                }
                UpdateMaterial(windApplyObj, GetWindParam(windApplyObj, centerPos));
                ++i;
            }
        }

        private Vector4 GetWindParam(WindApplyObj applyObj, Vector3 centerPos)
        {
            Vector2 vec = LocalSystem<VectorFieldManager>.Instance.GetVector(centerPos.x, centerPos.z);
            // Example: a sample of (3, 4) has length 5, capped to 1, giving (0.6, 0, 0.8, 1)
            // before smoothing.
            float len = Mathf.Min(vec.magnitude, MaxPower);
            if (len < 0.0001f)
            {
                // Near-zero wind returns zero without touching mPrevParam, so smoothing later
                // resumes from the old value.
                return Vector4.zero;
            }
            vec.Normalize();
            this.mWindParam.x = vec.x;
            this.mWindParam.y = 0;
            this.mWindParam.z = vec.y;
            this.mWindParam.w = len;
            // Moves 20% toward the new value per call, e.g. w goes 0, 0.2, 0.36 under a steady
            // strength of 1.
            applyObj.mPrevParam = Vector4.Lerp(applyObj.mPrevParam, this.mWindParam, 0.2f);
            return applyObj.mPrevParam;
        }

        private Vector4 GetWindParamGlobal()
        {
            Vector2 vec = LocalSystem<VectorFieldManager>.Instance.GetConstantVec();
            float len = Mathf.Min(vec.magnitude, MaxPower);
            if (len < 0.0001f)
            {
                return Vector4.zero;
            }

            vec.Normalize();
            this.mWindParam.x = vec.x;
            this.mWindParam.y = 0;
            this.mWindParam.z = vec.y;
            this.mWindParam.w = len;
            // The global value is not smoothed.
            return this.mWindParam;
        }

        private void UpdateMaterial(WindApplyObj applyObj, Vector4 windParam)
        {
            if (applyObj.mRenderer != null)
            {
                this.mMpb.SetVector("_Wind", windParam);
                applyObj.mRenderer.SetPropertyBlock(this.mMpb);
            }
        }

        private void UpdateWindToVectorField()
        {
            // Wind points along the zone's forward direction, flattened to XZ and scaled by
            // windMain.
            Vector3 windZero = this.mWindZone.transform.forward;
            this.mConstantVec.x = windZero.x * this.mWindZone.windMain;
            this.mConstantVec.y = windZero.z * this.mWindZone.windMain;
            // Pulse factor: the sine is shifted into 0.1 to 1.1, eased and capped at 1;
            // realtimeSinceStartup keeps it running when the time scale is 0.
            this.mConstantVec *= (Mathf.Min(1, EaseOut.Get((Mathf.Sin(Time.realtimeSinceStartup * this.mWindZone.windPulseFrequency)+1) * 0.5f + 0.1f) * 1));

            LocalSystem<VectorFieldManager>.Instance.SetConstantVec(this.mConstantVec);
        }

        /*
         * オブジェクトの包括矩形でカリングする。
         */
        private bool IsCulling(Utility.Frustum frustum, Bounds bounds)
        {
            // Bounds are treated as a sphere whose radius is the length of the extents, and each
            // FrustumVectors entry is dotted with its centre.
            Vector3[] temp = frustum.FrustumVectors;
            float len = bounds.extents.magnitude;
            int result = 0;
            for (int i = 0; i < temp.Length; ++i)
            {
                float dot = Vector3.Dot(temp[i], bounds.center);
                if (dot < -len)
                {
                    result = -1;
                    break;
                }
                else if (dot >= len)
                {
                    result |= (1 << (i & 31));
                }
            }

            // Culled only when some entry puts the sphere entirely on its negative side; that
            // entry also ends the loop early.
            if (result < 0)
            {
                return true;
            }
            return false;
        }

        //--------------------------------------------------------------------------------------

    }
}
