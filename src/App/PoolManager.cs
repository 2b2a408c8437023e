/*
 * Forwards pool creation, lookup and removal to a single PoolContainer keyed by any object. Its
 * InstantiateFromPool overloads take an object from the pool found for a key. Preload, capacity
 * and reuse are handled by PoolContainer and ObjectPool.
 */
using AppDebug;
using UnityEngine;

namespace App
{
    /// <summary>
    /// オブジェクトプールマネージャー
    /// </summary>
    public class PoolManager : LocalSystem<PoolManager>
    {
        private PoolContainer m_PoolContainer = new PoolContainer();

        /// <summary>
        /// オブジェクトのオブジェクトプールを生成する
        /// </summary>
        public void CreatePool(GameObject obj, object key, int preload = 0, int capacity = 0, bool useSendMessage = false, bool isFixedCreateCapacity = false)
        {
            m_PoolContainer.CreatePool(obj, key, preload, capacity, useSendMessage, isFixedCreateCapacity);
        }

        /// <summary>
        /// オブジェクトプールを破棄する
        /// </summary>
        public void DestroyPool(object key)
        {
            m_PoolContainer.DestroyPool(key);
        }

        /// <summary>
        /// オブジェクトプールの存在を確認する
        /// </summary>
        public bool Contains(object key)
        {
            return m_PoolContainer.Contains(key);
        }

        /// <summary>
        /// オブジェクトプールを取得する
        /// </summary>
        public ObjectPool GetPool(object key)
        {
            return m_PoolContainer.GetPool(key);
        }

        /// <summary>
        /// オブジェクトプールからオブジェクトを取得する
        /// </summary>
        public GameObject InstantiateFromPool(object key, Transform parent = null)
        {
            // Both overloads log and return null for an unknown key instead of throwing, so
            // callers must check the result.
            ObjectPool pool = GetPool(key);
            if (pool == null)
            {
                AppDebug.Debug.LogError("InstantiateFromPool not found : ", key);
                return null;
            }

            return pool.Instantiate(parent);
        }

        /// <summary>
        /// オブジェクトプールからオブジェクトを取得する
        /// </summary>
        public GameObject InstantiateFromPool(object key, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            ObjectPool pool = GetPool(key);
            if (pool == null)
            {
                AppDebug.Debug.LogError("InstantiateFromPool not found : ", key);
                return null;
            }

            return pool.Instantiate(position, rotation, parent);
        }

        /// <summary>
        /// ゲームオブジェクトの破棄
        /// </summary>
        public void Clear()
        {
            // Clears every pool at once; DestroyPool removes a single one.
            m_PoolContainer.Clear();
        }
    }
}
