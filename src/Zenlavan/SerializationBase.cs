/*
 * Serializes every instance field of the concrete type by name through ISerializable, and on
 * deserialization writes the stored values back by reflection. Where the stored type differs from
 * the field type, it converts the value. Fields without a matching or convertible value are left
 * unchanged, and stored values that fit no field go to unknownField. Subclasses can change the
 * conversion in mismatchType or collect leftovers in unknownField.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Zenlavan {

	/// <summary>
	/// フィールドを自動でシリアライズする基底クラス
	/// </summary>
	[Serializable]
	public abstract class SerializationBase : ISerializable {
		[SLua.DoNotToLua]
		public SerializationBase() {
		}

		/// <summary>
		/// デシリアライズ用コンストラクタ
		/// </summary>
		[SLua.DoNotToLua]
		public SerializationBase(SerializationInfo info, StreamingContext context) {
			// Fills fields from info instead of relying on member-wise construction; subclasses
			// can override defaultConstructor to change this.
			defaultConstructor(info, context);
		}

		/// <summary>
		/// シリアライズ情報からフィールドへ値を設定
		/// </summary>
		[SLua.DoNotToLua]
		protected virtual void defaultConstructor(SerializationInfo info, StreamingContext context) {
			Dictionary<string, SerializationEntry>	entryHash	= new Dictionary<string, SerializationEntry>();
			SerializationInfoEnumerator	it	= info.GetEnumerator();
			while(it.MoveNext()) {
				entryHash.Add(it.Name, it.Current);
			}
			// Fields come from the runtime type, so a derived class is filled by this base code;
			// private fields declared in a base class are not returned by this call.
			FieldInfo[]	fields	= GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField);
			SerializationEntry	entry;
			foreach(FieldInfo fi in fields) {
				if(!entryHash.TryGetValue(fi.Name, out entry)) {
					continue;
				}
				// An exact type match is assigned directly. Otherwise mismatchType gets a chance,
				// and a value it cannot convert stays in entryHash and reaches unknownField.
				if(fi.FieldType == entry.ObjectType) {
					fi.SetValue(this, entry.Value);
					entryHash.Remove(fi.Name);
				}
				else if(mismatchType(fi, entry)) {
					entryHash.Remove(fi.Name);
				}
			}
			// 対応するフィールドが無かったもの
			foreach(string name in entryHash.Keys) {
				entry	= entryHash[name];
				unknownField(entry);
			}
		}

		/// <summary>
		/// フィールドをシリアライズ情報に書き出す
		/// </summary>
		[SLua.DoNotToLua]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			FieldInfo[]	fields	= GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField);
			object	value;
			foreach(FieldInfo fi in fields) {
				// Skips readonly, const, [NonSerialized] and static fields, so none of these are
				// written.
				if(fi.IsInitOnly || fi.IsLiteral || fi.IsNotSerialized || fi.IsStatic) {
					continue;
				}
				value	= fi.GetValue(this);
				info.AddValue(fi.Name, value, fi.FieldType);
			}
		}

		/// <summary>
		/// 対応するフィールドが無い値
		/// </summary>
		protected virtual void unknownField(SerializationEntry entry) {
		}

		/// <summary>
		/// 型が一致しない値を変換して設定
		/// </summary>
		protected virtual bool mismatchType(FieldInfo fi, SerializationEntry entry) {
			// A null conversion result means failure, so a stored null value is never assigned
			// through this path.
			object	value	= castValueObject(fi.FieldType, entry.Value);
			bool	ret;
			if(null==value) {
				ret	= false;
			}
			else {
				ret	= true;
				fi.SetValue(this, value);
			}
			return ret;
		}

		/// <summary>
		/// 値を指定の型へ変換
		/// </summary>
		private static object castValueObject(Type toType, object fromValue) {
			try {
				// Values with the same TypeCode are returned unchanged. Float and double are
				// unboxed and cast to each other, and other targets of Single, Double, bool or
				// string go through Convert. All remaining cases are read as a long and narrowed.
				TypeCode	toCode		= Type.GetTypeCode(toType);
				TypeCode	fromCode	= Convert.GetTypeCode(fromValue);
				if(toCode==fromCode) {
					return fromValue;
				}
				if(toCode==TypeCode.Boolean) {
					return Convert.ToBoolean(fromValue);
				}
				if(toCode==TypeCode.String) {
					return Convert.ToString(fromValue);
				}
				if(fromCode==TypeCode.Double || fromCode==TypeCode.Single) {
					if(toCode==TypeCode.Double) {
						return (double)(float)fromValue;
					}
					if(toCode==TypeCode.Single) {
						return (float)(double)fromValue;
					}
				}
				if(toCode==TypeCode.Single) {
					return Convert.ToSingle(fromValue);
				}
				if(toCode==TypeCode.Double) {
					return Convert.ToDouble(fromValue);
				}
				// Convert.ToInt64 rounds to the nearest even number, so a stored 3.7 for an int
				// field becomes 4 and 2.5 becomes 2. Negative values for unsigned targets give
				// null, and in the default unchecked context narrowing keeps the low bits, so 300
				// into a byte gives 44.
				long	value	= Convert.ToInt64(fromValue);
				switch(toCode) {
				case TypeCode.SByte:
					return (sbyte)value;
				case TypeCode.Byte:
					if(0L>value) {
						return null;
					}
					return (byte)value;
				case TypeCode.Int16:
					return (short)value;
				case TypeCode.UInt16:
					if(0L>value) {
						return null;
					}
					return (ushort)value;
				case TypeCode.Int32:
					return (int)value;
				case TypeCode.UInt32:
					if(0L>value) {
						return null;
					}
					return (uint)value;
				case TypeCode.Int64:
					return value;
				case TypeCode.UInt64:
					if(0L>value) {
						return null;
					}
					return (ulong)value;
				case TypeCode.Char:
					return (char)value;
				default:
					break;
				}
			}
			catch {
			}
			// Reached for target codes without a case, such as Decimal, and for any exception
			// thrown by a conversion; both are reported as null.
			return null;
		}
	}

}
