/*
 * Wraps an IPackLoader so that Dispose, or the end of a using block, calls End on it; the
 * finalizer passes false and leaves the loader alone.
 */
using System;

namespace Zenlavan
{
    internal class AutoReleasePackLoader : IDisposable
    {
        protected IPackLoader _packLoader = null;

        public AutoReleasePackLoader(IPackLoader packLoader)
        {
            _packLoader = packLoader;
        }

        ~AutoReleasePackLoader()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public virtual void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources && _packLoader != null)
            {
                _packLoader.End();
                // Cleared so that a second Dispose skips End.
                _packLoader = null;
            }
        }
    }
}
