/*
 * Wraps an enum type together with one of its values so it can be created and compared from Lua by
 * type and by either a member name or a number. The numeric constructors first turn the input into
 * the narrowest of int, long or ulong through setIntValue, then build the enum value from it. The
 * other constructors keep the enum value and leave the number to be worked out on the first read
 * of IntValue. IntValue is the key for Equals and for the numeric IConvertible conversions, while
 * Name and ToString use the stored name or the enum's own text. Int32Value, DoubleValue and Name
 * cache what they compute in the protected fields.
 */
using System;

namespace SLua
{
    public class LuaEnumObject : IConvertible, IEquatable<LuaEnumObject>
    {
        /// <summary>
        /// Numeric form of Value, boxed. setIntValue makes it an int, long or ulong, while the
        /// (Type, object, object) constructor stores whatever it is given. It stays null until a
        /// constructor or IntValue fills it.
        /// </summary>
        protected object _intValue;
        /// <summary>
        /// Set only when the number fits in an int, so null here does not mean the number is
        /// unknown.
        /// </summary>
        protected int? _int32Value;
        protected double? _doubleValue;
        protected string _name;

        /// <summary>
        /// Example: value 3 gives an int 3 in both numeric fields and Value as the enum member for
        /// 3; Enum.ToObject does not require 3 to be a declared member.
        /// </summary>
        public LuaEnumObject(Type type, object value)
        {
            this.EnumType = type;
            this.setIntValue(value);
            this.Value = Enum.ToObject(type, this._intValue);
        }

        public LuaEnumObject(string type, object value)
        {
            // If Type.GetType cannot resolve the name, EnumType is null and Enum.ToObject on the
            // next lines throws.
            this.EnumType = Type.GetType(type);
            this.setIntValue(value);
            this.Value = Enum.ToObject(this.EnumType, this._intValue);
        }

        [DoNotToLua]
        public LuaEnumObject(Type type, int value, object obj)
        {
            this._intValue = value;
            this._int32Value = value;
            this.EnumType = type;
            this.Value = obj;
        }

        [DoNotToLua]
        public LuaEnumObject(Type type, object value, object obj)
        {
            this._intValue = value;
            this.EnumType = type;
            this.Value = obj;
        }

        /// <summary>
        /// Copies type and value from another wrapper, or treats obj itself as the enum value and
        /// takes EnumType from its runtime type; the number is derived from Value later.
        /// </summary>
        public LuaEnumObject(object obj)
        {
            LuaEnumObject value = obj as LuaEnumObject;

            if (value != null)
            {
                this.EnumType = value.EnumType;
                this.Value = value.Value;
            }
            else
            {
                this.EnumType = obj.GetType();
                this.Value = obj;
            }
        }

        public LuaEnumObject(Type type, string name)
        {
            this.EnumType = type;
            this.Value = Enum.Parse(type, name);
            this._name = name;
        }

        public LuaEnumObject(string type, string name)
        {
            this.EnumType = Type.GetType(type);
            this.Value = Enum.Parse(this.EnumType, name);
            this._name = name;
        }

        public Type EnumType { get; protected set; }

        public object Value { get; protected set; }

        /// <summary>
        /// Tries int, then long, then ulong, moving on when a Convert call throws. Example:
        /// 4000000000 overflows int, so it is stored as a long and _int32Value stays null; a ulong
        /// above long's range ends up as ulong. If the last conversion fails too, its exception
        /// leaves this method.
        /// </summary>
        protected void setIntValue(object value)
        {
            try
            {
                int v = Convert.ToInt32(value);
                this._intValue = v;
                this._int32Value = v;
            }
            catch
            {
                try
                {
                    this._intValue = Convert.ToInt64(value);
                }
                catch
                {
                    this._intValue = Convert.ToUInt64(value);
                }
            }
        }


        /// <summary>
        /// Lazy: when no constructor set the number, converts Value through setIntValue on first
        /// read and keeps the result.
        /// </summary>
        public object IntValue
        {
            get
            {
                if (this._intValue != null)
                    return _intValue;
                setIntValue(this.Value);
                return _intValue;
            }
        }

        [DoNotToLua]
        public int Int32Value
        {
            get
            {
                if (_int32Value != null)
                    return _int32Value.Value;
                // Throws OverflowException if IntValue holds a long or ulong outside the int
                // range, and nothing is cached then.
                int v = Convert.ToInt32(IntValue);
                _int32Value = v;

                return v;
            }

        }
        [DoNotToLua]
        public double DoubleValue
        {
            get
            {
                if (_doubleValue != null)
                    return _doubleValue.Value;
                double v = Convert.ToDouble(IntValue);
                _doubleValue = v;
                return v;
            }
        }

        public string Name
        {
            get
            {
                if (this._name == null)
                    _name = Value.ToString();
                return _name;
            }
        }

        /// <summary>
        /// Equal when both the enum type and the boxed number match. Boxed Equals also compares the
        /// boxed type, so an int 5 and a long 5 are not equal.
        /// </summary>
        public bool Equals(LuaEnumObject other)
        {
            if (other == null)
                return false;
            return this.EnumType.Equals(other.EnumType) && this.IntValue.Equals(other.IntValue);
        }

        public override bool Equals(object other)
        {
            if (other == null)
                return false;

            LuaEnumObject otherObj = other as LuaEnumObject;
            if (otherObj == null)
                return false;
            return this.EnumType.Equals(otherObj.EnumType) && this.IntValue.Equals(otherObj.IntValue);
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
            // True unless IntValue is the boxed int 0.
            return !this.IntValue.Equals(0);
        }

        [DoNotToLua]
        public byte ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(this.IntValue);
        }

        [DoNotToLua]
        public char ToChar(IFormatProvider provider)
        {
            return Convert.ToChar(this.IntValue);
        }

        [DoNotToLua]
        public DateTime ToDateTime(IFormatProvider provider)
        {
            return Convert.ToDateTime(this.IntValue);
        }

        [DoNotToLua]
        public decimal ToDecimal(IFormatProvider provider)
        {

            return Convert.ToDecimal(this.IntValue);
        }

        [DoNotToLua]
        public double ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(this.IntValue);
        }

        [DoNotToLua]
        public Int16 ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(this.IntValue);
        }

        [DoNotToLua]
        public Int32 ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(this.IntValue);
        }

        [DoNotToLua]
        public Int64 ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(this.IntValue);
        }

        [DoNotToLua]
        public SByte ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(this.IntValue);
        }

        [DoNotToLua]
        public Single ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(this.IntValue);
        }



        [DoNotToLua]
        public String ToString(IFormatProvider provider)
        {
            return Name;
        }

        [DoNotToLua]
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Asking for the enum type itself builds the enum from the number; other types convert
            // the number.
            if (conversionType == this.EnumType)
                return Enum.ToObject(conversionType, this.IntValue);
            // Convert.ChangeType throws InvalidCastException for target types the number cannot
            // convert to.
            return Convert.ChangeType(this.IntValue, conversionType);
        }

        [DoNotToLua]
        public UInt16 ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(this.IntValue);
        }

        [DoNotToLua]
        public UInt32 ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(this.IntValue);
        }

        [DoNotToLua]
        public UInt64 ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(this.IntValue);
        }

        #endregion
        [DoNotToLua]
        public override int GetHashCode()
        {
            // Combines the enum type's hash with the hash of the enum value.
            return this.EnumType.GetHashCode() ^ this.Value.GetHashCode();
        }

        [DoNotToLua]
        public override string ToString()
        {
            return Name;
        }
    }

}
