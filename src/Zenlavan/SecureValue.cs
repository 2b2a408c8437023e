/*
 * Holds a value together with a keyed fingerprint of it, so a change made outside the update
 * methods can be detected. The fingerprint is the value's bytes, or a hash of them, passed through
 * PackUtility.CryptXOR with the magic value XORed with a per-instance random key. resetIn picks a
 * new key and recomputes the fingerprint after every accepted change. UpdateDataEx and
 * UpdateSecurity first recompute and compare; on a mismatch they mark the ScrambleBoolFalse flag
 * invalid and refuse further updates until Reset. Reading Value returns the field directly without
 * a check; IsValidValue reports the flag.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Zenlavan
{
    /// <summary>
    /// 簡易解析回避クラス.
    /// </summary>
    public class SecureValue<T> : ICloneable, ISecureBase
    {
        public delegate uint GetMagicValueCallback();
        private static System.Random _random = new System.Random();
        private static readonly byte[] NULL_BYTES = { 192, 222, 0 };

        protected GetMagicValueCallback _getMagicValueCallback;
        private T _value;
        private uint _key;
        private byte[] _secureBytes;
        private ScrambleBoolFalse _verify;
        private ISecureHash _secureHash;
        /// <summary>
        /// True when T implements ISecureHash; the value then supplies its own fingerprint bytes.
        /// </summary>
        private bool _validSecureHash;
        /// <summary>
        /// Type code of T, not of the runtime value, so a value of a derived type is fingerprinted
        /// by T's code.
        /// </summary>
        private TypeCode _typeCode;

        public SecureValue(GetMagicValueCallback getMagicValueCallback, [Optional] T val)
        {
            _value = val;
            _getMagicValueCallback = getMagicValueCallback;
            // Without a callback, each instance gets a fixed random magic value captured in the
            // closure.
            if (_getMagicValueCallback == null)
            {
                uint secureKey;
                lock (typeof(T))
                    secureKey = (uint)_random.Next();

                _getMagicValueCallback = () =>
                {
                    return secureKey;
                };
            };

            _verify = new ScrambleBoolFalse(
                            () =>
                            {
                                return _getMagicValueCallback();
                            },
                            true);

            {
                Type type = typeof(T);
                _validSecureHash = typeof(ISecureHash).IsAssignableFrom(type);
                _typeCode = Type.GetTypeCode(type);
            };

            // Computes the first key and fingerprint and marks the value valid.
            Reset();
        }

        public SecureValue([Optional] T val)
            : this(null, val)
        {
        }

        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Goes through the verified update path; when the value is marked invalid, the
                // assignment is silently dropped because the bool result is discarded.
                UpdateData(() =>
                {
                    return value;
                });
            }
        }

        public object Clone()
        {
            lock (this)
            {
                // Produces a shallow copy: the clone shares _verify, _secureBytes and the
                // callbacks with this instance.
                return MemberwiseClone();
            }
        }

        public bool IsValidValue()
        {
            lock (this)
            {
                return _verify.IsData();
            }
        }

        public void Reset()
        {
            lock (this)
            {
                resetIn();
                // Accepts whatever _value holds now, even a value that failed verification, and
                // marks it valid again.
                _verify.SetData(true);
            }
        }

        public static byte[] GetDefaultSecureBytes(object obj)
        {
            return GetDefaultSecureBytes(obj, TypeCode.Empty);
        }

        private static byte[] GetDefaultSecureBytes(object obj, TypeCode hintTypeCode)
        {
            // Null maps to a copy of NULL_BYTES, because makeSecureBytes changes the returned
            // array in place and must not alter the shared one.
            if (obj == null)
                return (byte[])NULL_BYTES.Clone();

            if (hintTypeCode == TypeCode.Empty)
                hintTypeCode = Type.GetTypeCode(obj.GetType());

            // Example: an int 5 becomes its 4 BitConverter bytes. sbyte and byte are widened to 2
            // bytes, and decimal is first converted to double, so decimals that are equal as
            // doubles share a fingerprint.
            switch (hintTypeCode)
            {
                // Any other type is serialized with BinaryFormatterSerialize and reduced to an MD5
                // hash; a failed serialization returns null, which leaves the fingerprint null.
                case TypeCode.Object:       // byte[], Vector3, etc..
                default:
                    using (var cacheMS = CacheUtility.GetCache_MemoryStream())
                    {
                        var ms = cacheMS.Value;
                        if (!CommonUtility.BinaryFormatterSerialize(ms, obj))
                            return null;

                        ms.Seek(0, SeekOrigin.Begin);
                        return CommonUtility.MakeMD5Bytes(ms);
                    }
                case TypeCode.Boolean:
                    return BitConverter.GetBytes((bool)obj);
                case TypeCode.Char:
                    return BitConverter.GetBytes((char)obj);
                case TypeCode.SByte:
                    return BitConverter.GetBytes((short)(sbyte)obj);
                case TypeCode.Byte:
                    return BitConverter.GetBytes((short)(byte)obj);
                case TypeCode.Int16:
                    return BitConverter.GetBytes((short)obj);
                case TypeCode.UInt16:
                    return BitConverter.GetBytes((ushort)obj);
                case TypeCode.Int32:
                    return BitConverter.GetBytes((int)obj);
                case TypeCode.UInt32:
                    return BitConverter.GetBytes((uint)obj);
                case TypeCode.Int64:
                    return BitConverter.GetBytes((long)obj);
                case TypeCode.UInt64:
                    return BitConverter.GetBytes((ulong)obj);
                case TypeCode.Single:
                    return BitConverter.GetBytes((float)obj);
                case TypeCode.Double:
                    return BitConverter.GetBytes((double)obj);
                case TypeCode.Decimal:
                    return BitConverter.GetBytes((double)(decimal)obj);
                case TypeCode.DateTime:
                    return BitConverter.GetBytes(((DateTime)obj).ToBinary());
                case TypeCode.String:
                    byte[] bytes = Encoding.Unicode.GetBytes((string)obj);
                    // Strings of up to 8 UTF-16 characters (16 bytes) are used as they are, so
                    // "abc" gives 6 bytes; longer ones are hashed with MakeMD5Bytes.
                    if (bytes.Length <= 16)
                        return bytes;
                    else
                        return CommonUtility.MakeMD5Bytes(bytes, 0, 0);
            }   // switch (hintTypeCode)
        }

        protected byte[] makeSecureBytes()
        {
            byte[] bytes = null;
            // This path is used only when T implements ISecureHash and the value is non-null; a
            // value that does not cast turns the path off for this instance for good.
            if (_value != null && _validSecureHash)
            {
                // The ISecureHash reference is taken from the current value, so a replaced value
                // is fingerprinted as itself.
                _secureHash = _value as ISecureHash;

                if (_secureHash != null)
                    bytes = _secureHash.GetSecurityHash();
                else
                    _validSecureHash = false;
            }

            // Also covers a GetSecurityHash call that returned null.
            if (bytes == null)
                bytes = GetDefaultSecureBytes(_value, _typeCode);

            // The key passed is _getMagicValueCallback() ^ _key, so the stored bytes depend on
            // both the magic value and the key chosen by the last resetIn; verify recomputes with
            // the same pair.
            if (bytes != null)
                PackUtility.CryptXOR(bytes, 0, bytes.Length, _getMagicValueCallback() ^ _key);

            return bytes;
        }

        /**
		* 内部保護されている情報をリセットします.
		*/
        protected void resetIn()
        {
            // セキュアなキー情報.
            lock (typeof(T))
                _key = (uint)_random.Next();

            // 内容の複製作成.
            _secureBytes = makeSecureBytes();
        }

        /**
		* このオブジェクト情報を更新します.
		* (int)や(float)などの場合, ロック範囲内で実行されるため条件指定します.
		* 
		* @param func     [I] ロック内で実行する初期化メソッド
		* @returns Release not verify.
		*/
        public virtual bool UpdateDataEx(Func<T, T> func)
        {
            // Monitor locks are reentrant, so the nested lock in IsValidValue does not block.
            lock (this)
            {
                // 異常値の場合.
                if (!IsValidValue())
                    return false;

                // 1-3. 内容に矛盾があるか検査.
                if (!verify())
                {
                    // Once invalid, the flag stays false until Reset, and func is never applied to
                    // a value that failed the comparison.
                    _verify.SetData(false);
                    return false;
                }

                // 1-1. 初期化処理を実行して値を反映.
                if (func != null)
                    _value = func(_value);

                // 1-2. 値をセキュアにセットして複製.
                resetIn();

                // 1-4. 正常値で暗号化.
                _verify.Scramble();
            }   // unlock (this)

            return true;
        }

        public bool UpdateData(Action<T> action)
        {
            // Runs action on the current value and keeps the same reference, so a mutated
            // reference-type value is fingerprinted again after the change.
            return UpdateDataEx((arg) =>
            {
                action(arg);
                return arg;
            });
        }

        /// <summary>
        /// Replaces the value with func's result; the old value is ignored.
        /// </summary>
        public bool UpdateData(Func<T> func)
        {
            return UpdateDataEx((_) =>
            {
                return func();
            });
        }

        /**
		* 変更なしでセキュリティ情報を更新します.
		* 
		* @returns Release not verify.
		*/
        public virtual bool UpdateSecurity()
        {
            // Runs the same checks as UpdateDataEx, then sets a new key and fingerprint for the
            // unchanged value.
            lock (this)
            {
                // 異常値の場合.
                if (!_verify.IsData())
                    return false;

                // 1-3. 内容に矛盾があるか検査.
                if (!verify())
                {
                    _verify.SetData(false);
                    return false;
                }

                // 1-2. 値をセキュアにセットして複製.
                resetIn();

                // 1-4. 正常値で暗号化.
                _verify.Scramble();
            }   // unlock (this)

            return true;
        }

        /**
		* データを照合する.
		* @return [bool] true/false=正常/異常
		*/
        private bool verify()
        {
            // Equal means the value still matches what resetIn recorded under the current key.
            return makeSecureBytes().BytesCompare(_secureBytes) == 0;
        }
    }   // public class SecureValue<T>
}
