/*
 * Serves pack reads from a byte array already held in memory, so Begin and End have no work to do
 * and each async method yields a single EndEnumerator carrying its result.
 */
using AppDebug;
using System;
using System.Collections;

namespace Zenlavan
{
    public class PackLoader_ByteArray : IPackLoader
    {
        private byte[] _data = null;
        public PackLoader_ByteArray(byte[] data)
        {
            _data = data;
        }

        public bool Begin()
        {
            return true;
        }

        public void End()
        {
        }

        public EnhancedEnumerator BeginAsync()
        {
            return _beginAsync().AsEnhanced();
        }

        protected IEnumerator _beginAsync()
        {
            // Yields true as the completion result, matching the synchronous Begin.
            yield return new EndEnumerator(true);
        }

        public EnhancedEnumerator EndAsync()
        {
            return _endAsync().AsEnhanced();
        }

        protected IEnumerator _endAsync()
        {
            yield return new EndEnumerator(null);
        }

        public EnhancedEnumerator LoadCopyByte(int pos, int size)
        {
            return _loadCopyByte(pos, size).AsEnhanced();
        }

        protected IEnumerator _loadCopyByte(int pos, int size)
        {
            // Rejects ranges that run past the array end. For example, Length 100, pos 90 and size
            // 20 give 110 > 100, so the enumerator stops without yielding any EndEnumerator.
            if (_data.Length < pos + size)
            {
                DebugLog.PrintWarningZenlavan("Error PackLoader Length=" + _data.Length + " pos=" + pos + " size=" + size);
                yield break;
            }
            byte[] ret = new byte[size];
            Array.Copy(_data, pos, ret, 0, size);
            yield return new EndEnumerator(ret);
        }

        public EnhancedEnumerator LoadRefByte(int pos, int size)
        {
            return _loadRefByte(pos, size).AsEnhanced();
        }

        protected IEnumerator _loadRefByte(int pos, int size)
        {
            if (_data.Length < pos + size)
            {
                DebugLog.PrintWarningZenlavan("Error PackLoader Length=" + _data.Length + " pos=" + pos + " size=" + size);
                yield break;
            }
            // Yields the whole backing array rather than a slice; pos and size are only checked
            // against its length, and no copy is made.
            yield return new EndEnumerator(_data);
        }
    }
}
