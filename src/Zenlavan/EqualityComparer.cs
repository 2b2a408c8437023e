/*
 * Compares by reference identity and hashes with the runtime identity hash, ignoring overridden
 * Equals, GetHashCode and Unity's null overload; the two subclasses fix it to object and
 * UnityEngine.Object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlavan
{
    public class EqualityComparer<T> : IEqualityComparer<T>
    {
        public bool Equals(T x, T y)
        {
            return object.ReferenceEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }

    public class ObjectEqualityComparer : EqualityComparer<object>
    {
    }

    public class UnityObjectEqualityComparer : EqualityComparer<UnityEngine.Object>
    {
    }
}
