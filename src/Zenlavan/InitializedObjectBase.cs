/*
 * Runs initializeObject once per instance, either from Awake or from an earlier CallInitialize
 * call.
 */
using UnityEngine;

namespace Zenlavan
{
    public abstract class InitializedObjectBase : InitializedObjectSealedBase
    {
        bool _initialized = false;

        public bool IsInitialized { get { return _initialized; } }

        public void CallInitialize()
        {
            if(_initialized)
            {
                return;
            }
            // Set before the call so a nested CallInitialize from initializeObject returns instead
            // of running it again.
            _initialized = true;
            initializeObject();
        }

        protected virtual void initializeObject() {}

        protected sealed override void Awake()
        {
            CallInitialize();
        }
    }
}
