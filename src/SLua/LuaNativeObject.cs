/*
 * Pairs a value with an explicit CLR type, so a null of a given type, an array type or a primitive
 * of a specific width can be passed where the runtime type alone would not say. The static
 * factories build each case. The two constructors unwrap an already wrapped value, so nesting is
 * flattened by one level. Equality and hashing take both the declared type and the value into
 * account. The IConvertible members convert Value itself, mostly through System.Convert, ignoring
 * the format provider.
 */
using System;

namespace SLua
{
    public class LuaNativeObject : IConvertible, IEquatable<LuaNativeObject>
    {
        [DoNotToLua]
        public LuaNativeObject(Type type, object o)
        {
            LuaNativeObject ln = o as LuaNativeObject;
            if (ln != null)
            {
                this.Value = ln.Value;
            }
            else
            {
                this.Value = o;
            }
            this.ValueType = type;
        }

        [DoNotToLua]
        public LuaNativeObject(Type elementType, object array, int dummy)
        {
            LuaNativeObject ln = array as LuaNativeObject;
            if (ln != null)
            {
                this.Value = ln.Value;
            }
            else
            {
                this.Value = array;
            }
            this.ValueType = elementType.MakeArrayType();
        }

        /// <summary>
        /// Together these cache the class's own type hash on the first GetHashCode call; the flag
        /// records that the cache is filled.
        /// </summary>
        static bool _enableNativeObjectHash = false;
        static int _nativeObjectHash;

        public object Value { get; protected set; }

        public Type ValueType { get; protected set; }

        static int getNativeObjectHash()
        {
            if (_enableNativeObjectHash)
                return _nativeObjectHash;
            _enableNativeObjectHash = true;
            return _nativeObjectHash = typeof(LuaNativeObject).GetHashCode();
        }

        protected bool _Equals(LuaNativeObject other)
        {
            // Declared types must match first, so Int32(5) and Int64(5) are unequal even though
            // both hold 5.
            if (this.ValueType != other.ValueType)
                return false;
            // Two wrappers of the same type that both hold null are equal.
            if (this.Value == null)
                return null == other.Value;
            return this.Value.Equals(other.Value);
        }

        public bool Equals(LuaNativeObject other)
        {
            // Comparing with null counts as equal when this wrapper holds a null value, e.g.
            // Null(typeof(string)).Equals(null) is true.
            if (other == null)
                return null == this.Value;
            return this._Equals(other);
        }

        public override bool Equals(object other)
        {
            if (other == null)
                return null == this.Value;
            LuaNativeObject o = other as LuaNativeObject;
            // A raw value such as a plain boxed 5 never equals a wrapper, even one holding 5.
            if (o == null)
                return false;
            return this._Equals(o);
        }

        #region IConvertible
        [DoNotToLua]
        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        [DoNotToLua]
        public bool ToBoolean(IFormatProvider provider)
        {
            return System.Convert.ToBoolean(Value);
        }

        [DoNotToLua]
        public byte ToByte(IFormatProvider provider)
        {
            return System.Convert.ToByte(Value);
        }

        [DoNotToLua]
        public char ToChar(IFormatProvider provider)
        {
            return System.Convert.ToChar(Value);
        }

        [DoNotToLua]
        public DateTime ToDateTime(IFormatProvider provider)
        {
            return System.Convert.ToDateTime(Value);
        }

        [DoNotToLua]
        public decimal ToDecimal(IFormatProvider provider)
        {
            return System.Convert.ToDecimal(Value);
        }

        [DoNotToLua]
        public double ToDouble(IFormatProvider provider)
        {
            return System.Convert.ToDouble(Value);
        }

        [DoNotToLua]
        public Int16 ToInt16(IFormatProvider provider)
        {
            return System.Convert.ToInt16(Value);
        }

        [DoNotToLua]
        public Int32 ToInt32(IFormatProvider provider)
        {
            return System.Convert.ToInt32(Value);
        }

        [DoNotToLua]
        public Int64 ToInt64(IFormatProvider provider)
        {
            return System.Convert.ToInt64(Value);
        }

        [DoNotToLua]
        public SByte ToSByte(IFormatProvider provider)
        {
            return System.Convert.ToSByte(Value);
        }

        [DoNotToLua]
        public Single ToSingle(IFormatProvider provider)
        {
            return System.Convert.ToSingle(Value);
        }

        [DoNotToLua]
        public String ToString(IFormatProvider provider)
        {
            // With a null Value this throws NullReferenceException, whereas ToString() returns an
            // empty string.
            return Value.ToString();
        }

        [DoNotToLua]
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Converts by the value's runtime type; ValueType plays no part.
            return System.Convert.ChangeType(Value, conversionType);
        }

        [DoNotToLua]
        public UInt16 ToUInt16(IFormatProvider provider)
        {
            return System.Convert.ToUInt16(Value);
        }

        [DoNotToLua]
        public UInt32 ToUInt32(IFormatProvider provider)
        {
            return System.Convert.ToUInt32(Value);
        }

        [DoNotToLua]
        public UInt64 ToUInt64(IFormatProvider provider)
        {
            return System.Convert.ToUInt64(Value);
        }
        #endregion
        [DoNotToLua]
        public override int GetHashCode()
        {
            // A null value adds nothing to the hash, so typed nulls hash by their declared type
            // alone, which matches _Equals treating them as equal.
            if (this.Value == null)
                return getNativeObjectHash() ^ this.ValueType.GetHashCode();
            return getNativeObjectHash() ^ this.Value.GetHashCode() ^ this.ValueType.GetHashCode();
        }

        [DoNotToLua]
        public override string ToString()
        {
            if (this.Value == null)
                return string.Empty;
            return this.Value.ToString();
        }


        /// <summary>
        /// Each factory below fixes ValueType to its parameter's own type, e.g. Int16(5) stores a
        /// boxed short 5 with ValueType short.
        /// </summary>
        public static LuaNativeObject Boolean(bool s)
        {
            return new LuaNativeObject(typeof(bool), s);
        }

        public static LuaNativeObject Char(char c)
        {
            return new LuaNativeObject(typeof(char), c);
        }

        public static LuaNativeObject SByte(sbyte b)
        {
            return new LuaNativeObject(typeof(sbyte), b);
        }

        public static LuaNativeObject Byte(byte b)
        {
            return new LuaNativeObject(typeof(byte), b);
        }

        public static LuaNativeObject Int16(short i)
        {
            return new LuaNativeObject(typeof(short), i);
        }

        public static LuaNativeObject UInt16(ushort i)
        {
            return new LuaNativeObject(typeof(ushort), i);
        }

        public static LuaNativeObject Int32(int i)
        {
            return new LuaNativeObject(typeof(int), i);
        }

        public static LuaNativeObject UInt32(uint i)
        {
            return new LuaNativeObject(typeof(uint), i);
        }

        public static LuaNativeObject Int64(long i)
        {
            return new LuaNativeObject(typeof(long), i);
        }

        public static LuaNativeObject UInt64(ulong i)
        {
            return new LuaNativeObject(typeof(ulong), i);
        }

        public static LuaNativeObject Single(float f)
        {
            return new LuaNativeObject(typeof(float), f);
        }

        public static LuaNativeObject Double(double d)
        {
            return new LuaNativeObject(typeof(double), d);
        }

        public static LuaNativeObject Decimal(decimal d)
        {
            return new LuaNativeObject(typeof(decimal), d);
        }

        public static LuaNativeObject DateTime(DateTime d)
        {
            return new LuaNativeObject(typeof(DateTime), d);
        }

        public static LuaNativeObject String(string s)
        {
            return new LuaNativeObject(typeof(string), s);
        }

        public static LuaNativeObject Type(Type t)
        {
            return new LuaNativeObject(typeof(Type), t);
        }

        public static LuaNativeObject Null(Type t)
        {
            // Holds a null value while still recording t as its type.
            return new LuaNativeObject(t, null);
        }

        public static LuaNativeObject NullArray(Type elementType)
        {
            // Gives ValueType elementType[] with a null value.
            return new LuaNativeObject(elementType, null, 0);
        }

        public static LuaNativeObject Object(object o)
        {
            // ValueType is object whatever the runtime type of o, so this does not equal a wrapper
            // of the same value made with its exact type.
            return new LuaNativeObject(typeof(object), o);
        }

        public static LuaNativeObject Object(Type type, object o)
        {
            return new LuaNativeObject(type, o);
        }

        public static LuaNativeObject Array(Type elementType, object array)
        {
            return new LuaNativeObject(elementType, array, 0);
        }
    }
}
