/*
 * Wraps a SecureValue<T> in SecureMoveBase and forwards value access, validity checks and updates
 * to it under a lock on the wrapper. Its members are virtual, so SecureValueMoveCompare can add a
 * second copy to each check.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenlavan
{
    /// <summary>
    /// 簡易解析回避クラス.
    /// (強参照保持でオブジェクト破棄を監視)
    /// </summary>
    public class SecureValueMove<T> : SecureMoveBase<SecureValue<T>>
    {
        public SecureValueMove(SecureValue<T>.GetMagicValueCallback getMagicValueCallback, [Optional] T val)
            : base(new SecureValue<T>(getMagicValueCallback, val))
        {
        }

        public SecureValueMove([Optional] T val)
            : base(new SecureValue<T>(null, val))
        {
        }

        public virtual T Value
        {
            get
            {
                return _value.Value;
            }
            set
            {
                // As with SecureValue, a refused update drops the assignment without any signal.
                UpdateData(() =>
                {
                    return value;
                });
            }
        }

        public virtual bool IsValidValue()
        {
            lock (this)
            {
                return _value.IsValidValue();
            }
        }

        public virtual void Reset()
        {
            lock (this)
            {
                _value.Reset();
            }
        }

        public virtual bool UpdateDataEx(Func<T, T> func)
        {
            // The virtual IsValidValue check lets SecureValueMoveCompare require its compare copy
            // to match before the inner update runs; the inner SecureValue then repeats its own
            // check.
            lock (this)
            {
                // 異常値の場合.
                if (!IsValidValue())
                    return false;

                return _value.UpdateDataEx(func);
            }
        }   // unlock (this)

        public bool UpdateData(Action<T> action)
        {
            return UpdateDataEx((arg) =>
            {
                action(arg);
                return arg;
            });
        }

        public bool UpdateData(Func<T> func)
        {
            return UpdateDataEx((_) =>
            {
                return func();
            });
        }

        public override bool UpdateSecurity()
        {
            lock (this)
            {
                // 異常値の場合.
                if (!_value.IsValidValue())
                    return false;

                // Both calls run when the inner value is valid, and the base call is made even if
                // the inner one failed; the result is true only if each succeeded.
                var value = _value.UpdateSecurity();
                var self = base.UpdateSecurity();
                return value && self;
            }
        }   // unlock (this)
    }   // public class SecureValueMove<T>
}
