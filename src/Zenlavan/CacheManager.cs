/*
 * Pools instances of T in a LIFO stack guarded by a lock. GetCache pops a pooled instance or calls
 * the supplied allocator. ReleaseCache pushes an instance back, up to an optional size limit.
 * AutoRelease wraps a fetched instance so that Dispose returns it to the pool.
 * CacheManagerClassNew supplies an allocator that uses the parameterless constructor.
 */
using System;
using System.Collections.Generic;

namespace Zenlavan
{
    public class CacheManager<T> where T : class
    {
        protected object _accessLO = new object();
        protected Stack<T> _inactiveStack = new Stack<T>();

        public CacheManager()
        {
        }

        public int InactiveCount { get { return _inactiveStack.Count; } }

        public class AutoRelease : IDisposable
        {
            protected CacheManager<T> _cacheManager;
            protected T _value;
            protected int _maxCacheSize;

            public AutoRelease(CacheManager<T> cacheManager, T value, int maxCacheSize = -1)
            {
                this._cacheManager = cacheManager;
                this._value = value;
                this._maxCacheSize = maxCacheSize;
            }

            public T Value { get { return this._value; } }

            ~AutoRelease()
            {
                // Finalization calls Dispose(false), which returns nothing to the pool; only an
                // explicit Dispose does.
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
            }

            public void Dispose(bool disposeManagedResources)
            {
                if (disposeManagedResources && null != this._cacheManager && null != this._value)
                {
                    this._cacheManager.ReleaseCache(ref this._value, this._maxCacheSize);
                    // Cleared so a second Dispose does not push the same instance again.
                    this._cacheManager = null;
                }
            }
        }

        public AutoRelease GetAutoReleaseCache(Func<T> allocFunc, int maxCacheSize = -1)
        {
            return new AutoRelease(this, GetCache(allocFunc), maxCacheSize);
        }

        public T GetCache(Func<T> allocFunc)
        {
            lock (_accessLO)
            {
                if (0 < this._inactiveStack.Count)
                {
                    return this._inactiveStack.Pop();
                }
            }
            // Allocation runs outside the lock when the pool is empty.
            return allocFunc();
        }

        public void ReleaseCache(ref T cache, int maxCacheSize = -1)
        {
            if (null == cache)
            {
                return;
            }
            lock (_accessLO)
            {
                // A negative limit means unbounded. Otherwise the push happens only while the
                // count is below the limit: limit 4 with 4 pooled drops the instance, and limit 0
                // never pools.
                if (this._inactiveStack.Count < maxCacheSize || 0 > maxCacheSize)
                {
                    this._inactiveStack.Push(cache);
                }
                // The caller's reference is cleared even when the instance was not pooled.
                cache = null;
            }
        }
    }

    public class CacheManagerClassNew<T> : CacheManager<T> where T : class, new()
    {
        protected Func<T> _allocFunc;

        public CacheManagerClassNew() : base()
        {
            this._allocFunc = () => new T();
        }

        public AutoRelease GetAutoReleaseCache(int maxCacheSize = -1)
        {
            return GetAutoReleaseCache(this._allocFunc, maxCacheSize);
        }
    }
}
