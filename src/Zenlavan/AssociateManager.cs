/*
 * Keeps a container of associated Unity objects for each source object, keyed with
 * UnityObjectEqualityComparer. Associate and Unassociate calls are forwarded to the source's
 * container, which is created on the first association. Each Update destroys a source object once
 * its key has been destroyed or its container's CheckAssociate returns false, and then forgets the
 * entry. The typed methods only narrow the source type and use the same storage.
 */
using UnityEngine;
using AppDebug;
using System.Collections.Generic;

namespace Zenlavan
{
    public class AssociateManager : SingletonGO<AssociateManager>
    {
        Dictionary<UnityEngine.Object, AssociateUnityObject> _unityObjects = new Dictionary<UnityEngine.Object, AssociateUnityObject>(new UnityObjectEqualityComparer());
        /// <summary>
        /// Reused each frame to hold the keys to drop, since the dictionary cannot change while it
        /// is being enumerated.
        /// </summary>
        LinkedList<UnityEngine.Object> _removeList = new LinkedList<UnityEngine.Object>();

        public AssociateManager()
        {
        }

        public bool AssociateUnityObject(UnityEngine.Object source, UnityEngine.Object reference)
        {
            AssociateUnityObject container;
            if (!this._unityObjects.TryGetValue(source, out container))
            {
                // The first association of a source creates its container.
                this._unityObjects[source] = container = new AssociateUnityObject();
                return container.Associate(reference);
            }
            return container.Associate(reference);
        }

        public bool UnassociateUnityObject(UnityEngine.Object source, UnityEngine.Object reference)
        {
            AssociateUnityObject container;
            if (!this._unityObjects.TryGetValue(source, out container))
            {
                // A source that was never associated reports false.
                return false;
            }
            return container.Unassociate(reference);
        }

        #region Texture

        public bool AssociateTexture(Texture source, UnityEngine.Object reference)
        {
            return AssociateUnityObject(source, reference);
        }

        public bool UnassociateTexture(Texture source, UnityEngine.Object reference)
        {
            return UnassociateUnityObject(source, reference);
        }

        #endregion

        #region Material

        public bool AssociateMeterial(Material source, UnityEngine.Object reference)
        {
            return AssociateUnityObject(source, reference);
        }

        public bool UnassociateMaterial(Material source, UnityEngine.Object reference)
        {
            return UnassociateUnityObject(source, reference);
        }

        #endregion

        #region Mesh

        public bool AssociateMesh(Mesh source, UnityEngine.Object reference)
        {
            return AssociateUnityObject(source, reference);
        }

        public bool UnassociateMesh(Mesh source, UnityEngine.Object reference)
        {
            return UnassociateUnityObject(source, reference);
        }

        #endregion

        private void Update()
        {
            foreach (var item in this._unityObjects)
            {
                // Unity's overloaded == makes a destroyed key compare equal to null.
                if (null == item.Key || !item.Value.CheckAssociate())
                {
                    this._removeList.AddLast(item.Key);
                }
            }
            foreach (var item in this._removeList)
            {
                this._unityObjects.Remove(item);
                // A key that is already destroyed is only removed from the map; a live one is also
                // destroyed.
                if (null != item)
                {
                    Object.Destroy(item);
                }
            }
            this._removeList.Clear();
        }
    }
}
