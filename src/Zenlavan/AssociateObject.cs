/*
 * Tracks a set of objects through weak references, so tracking them does not keep them alive.
 * CheckAssociate prunes entries whose target has been collected and reports whether any remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Zenlavan
{
    public class AssociateObject
    {
        HashSet<WeakReference> _objects = new HashSet<WeakReference>();
        public HashSet<WeakReference> Objects { get { return _objects; } }

        /// <summary>
        /// Returns the new reference; keep it, since Unassociate removes by that exact instance,
        /// not by the target object.
        /// </summary>
        public WeakReference Associate(object obj)
        {
            WeakReference reference = new WeakReference(obj);
            if(_objects.Add(reference))
            {
                return reference;
            }
            return null;
        }

        public bool Unassociate(WeakReference reference)
        {
            return _objects.Remove(reference);
        }

        public bool CheckAssociate()
        {
            // Dead entries are gathered first because removing from the set while enumerating it
            // would throw; the list is created only if one is found.
            LinkedList<WeakReference> removeList = null;
            foreach(var reference in _objects)
            {
                if(!reference.IsAlive)
                {
                    if(null == removeList)
                    {
                        removeList = new LinkedList<WeakReference>();
                    }
                    removeList.AddLast(reference);
                }
            }
            if(null != removeList)
            {
                foreach(var reference in removeList)
                {
                    _objects.Remove(reference);
                }
            }
            return 0 < _objects.Count;
        }
    }
}
