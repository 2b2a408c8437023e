/*
 * Tracks Unity objects by identity and drops destroyed ones on each CheckAssociate call, returning
 * whether any tracked object is left.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Zenlavan
{
    public class AssociateUnityObject
    {
        /// <summary>
        /// Identity comparison keeps destroyed objects findable, so they can still be removed after
        /// Unity's equality treats them as null.
        /// </summary>
        HashSet<Object> _objects = new HashSet<Object>(new UnityObjectEqualityComparer());
        LinkedList<Object> _removeList = new LinkedList<Object>() ;

        public HashSet<Object> Objects { get { return _objects; } }

        public bool Associate(Object obj)
        {
            return _objects.Add(obj);
        }

        public bool Unassociate(Object obj)
        {
            return _objects.Remove(obj);
        }

        public bool CheckAssociate()
        {
            foreach(Object obj in _objects)
            {
                // Unity's overloaded == reports destroyed objects as null, which is what marks
                // them for removal.
                if(null == obj)
                {
                    _removeList.AddLast(obj);
                }
            }
            foreach(Object obj in _removeList)
            {
                _objects.Remove(obj);
            }
            _removeList.Clear();
            return 0 < _objects.Count ;
        }
    }
}
