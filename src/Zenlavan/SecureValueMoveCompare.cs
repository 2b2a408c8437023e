/*
 * Adds a second SecureValue<T>, _compare, holding a clone of the primary value under its own magic
 * callback. The pair counts as valid only when both fingerprints hold and the two values are
 * Equal. Every update changes the primary first and then copies a fresh clone into _compare, so
 * the two stay equal after each accepted change.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenlavan
{
    /// <summary>
    /// 簡易解析回避クラス.
    /// </summary>
    public class SecureValueMoveCompare<T> : SecureValueMove<T>
        where T : IEquatable<T>, ICloneable
    {
        public SecureValueMoveCompare(SecureValue<T>.GetMagicValueCallback getMagicValueCallback, SecureValue<T>.GetMagicValueCallback getMagicValueCompareCallback, [Optional] T val)
            : base(getMagicValueCallback, val)
        {
            _compare = new SecureValue<T>(getMagicValueCompareCallback, (T)val.Clone());
        }

        public SecureValueMoveCompare([Optional] T val)
            : this(null, null, val)
        {
        }

        public override T Value
        {
            get
            {
                return _value.Value;
            }
            set
            {
                bool isUpdate;
                // Assignment is applied only while the two copies are equal; otherwise it is
                // ignored without any signal.
                lock (this)
                    isUpdate = _value.Value.Equals(_compare.Value);

                if (isUpdate)
                {
                    UpdateData(() =>
                    {
                        return value;
                    });
                }
            }
        }

        public override bool IsValidValue()
        {
            lock (this)
            {
                return _value.IsValidValue() && _compare.IsValidValue()
                    && _value.Value.Equals(_compare.Value);
            }
        }

        public override void Reset()
        {
            lock (this)
            {
                _value.Reset();
                // _compare is reset before its Value is set, because that setter runs a verified
                // update that would be refused while _compare is marked invalid.
                _compare.Reset();
                _compare.Value = (T)_value.Value.Clone();
            }
        }

        public override bool UpdateDataEx(Func<T, T> func)
        {
            lock (this)
            {
                // 異常値の場合.
                if (!IsValidValue())
                    return false;

                if (!_value.UpdateDataEx(func))
                    return false;

                // If this second update is refused, the primary has already changed, so the copies
                // now differ and IsValidValue reports false.
                return _compare.UpdateData(() =>
                {
                    return (T)_value.Value.Clone();
                });
            }
        }   // unlock (this)

        public override bool UpdateSecurity()
        {
            lock (this)
            {
                // The compare copy is updated only after the primary side succeeded.
                if (!base.UpdateSecurity())
                    return false;

                return _compare.UpdateSecurity();
            }
        }   // unlock (this)

        private SecureValue<T> _compare;
    }   // public class SecureValueMoveCompare<T>
}
