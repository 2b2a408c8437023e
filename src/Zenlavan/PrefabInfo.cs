/*
 * Holds a prefab either directly or through an asynchronous Resources load request, and clones it
 * once it is available. Reading IsLoadComplete also copies the finished request's asset into the
 * stored object. Instantiate and OriginalObject both read it first, so both return null until
 * loading is done.
 */
using System;
using UnityEngine;


namespace Zenlavan
{
    public class PrefabInfo
    {
        // ****************************************
        // Member variable
        // ****************************************
        protected UnityEngine.Object _object;       // Origin of instance.
        /// <summary>
        /// Null when the prefab was passed in directly; loading then counts as complete and
        /// progress as 1.
        /// </summary>
        protected ResourceRequest _request;         // ResourceRequest class.


        // ****************************************
        // Public method
        // ****************************************
        // Constructor.
        public PrefabInfo(UnityEngine.Object prefab)
        {
            this._object = prefab;
            this._request = null;
        }

        // Constructor.
        public PrefabInfo(ResourceRequest req)
        {
            this._object = null;
            this._request = req;
        }


        // Instantiate.
        public virtual GameObject Instantiate(GameObject parent)
        {
            if (!this.IsLoadComplete)
            {
                return null;
            }

            if (null == this._object)
            {
                return null;
            }

            // Only GameObject assets can be cloned here; any other asset type yields null.
            if (!(this._object is GameObject))
            {
                return null;
            }

            GameObject obj = UnityEngine.Object.Instantiate(this._object) as GameObject;
            if (null == obj)
            {
                return null;
            }

            // Keeps the source name instead of the "(Clone)" suffix Unity adds.
            obj.name = this._object.name;
            if (null != parent)
            {
                // Passing false keeps the clone's local position, rotation and scale rather than
                // its world placement.
                obj.transform.SetParent(parent.transform, false);
            }

            return obj;
        }


        // Original object.
        public UnityEngine.Object OriginalObject
        {
            get
            {
                if (!this.IsLoadComplete)
                {
                    return null;
                }
                if (null == this._object)
                {
                    return null;
                }
                return this._object;
            }
        }


        // Loading progress rate.
        public float Progress
        {
            get
            {
                if (null == this._request)
                {
                    return 1.0f;
                }

                return this._request.progress;
            }
        }

        // Complete load.
        public bool IsLoadComplete
        {
            get
            {
                if (null == this._request)
                {
                    return true;
                }
                if (!this._request.isDone)
                {
                    return false;
                }

                // Once the request is done, every read copies its asset into _object; the asset is
                // null if the load found nothing.
                this._object = this._request.asset;

                return true;
            }
        }
    }
}
