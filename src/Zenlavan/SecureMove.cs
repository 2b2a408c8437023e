/*
 * Wraps a cloneable value for locked updates and can swap in a fresh clone of it. The last ten
 * replaced instances are kept in a ring, so references already handed out stay unchanged. The
 * UpdateData variants run a callback on the current value under a lock, while UpdateSecurity does
 * the cloning. SecureMove adds a Value property that reads and writes without the lock.
 */
using System;

namespace Zenlavan
{
	public class SecureMoveBase<T> : ICloneable, ISecureBase where T : ICloneable
	{
		// 旧値としてキープしておく主な理由は、参照されたまま上書きされると
		// 解析しづらくなってしまうため。
		private const int SECURE_OLD_VALUE_COUNT = 10;
		protected T _value;
		private int _oldIndex;
		private T[] _oldValues = new T[SECURE_OLD_VALUE_COUNT];

		public SecureMoveBase([System.Runtime.InteropServices.Optional] T val) :
			base()
		{
			_value = val;
		}

		/// <summary>
		/// 値を更新する.
		/// 新規にクローンしてまで更新してしまうと遅くなる場合に利用する.
		/// 内部保証はしない.
		/// </summary>
		/// <param name="func">値を更新する処理.更新した値を返す.</param>
		public virtual bool UpdateDataEx(Func<T, T> func)
		{
			lock(this)
			{
				if(null != func)
				{
					_value = func(_value);
				}
			}
			return true;
		}

		/// <summary>
		/// 値を更新する.
		/// 新規にクローンしてまで更新してしまうと遅くなる場合に利用する.
		/// </summary>
		/// <param name="action">値を更新する処理</param>
		public bool UpdateData(Action<T> action)
		{
			return UpdateDataEx((T arg) =>
			{
				action(arg); return arg;
			});
		}

		/// <summary>
		/// 値を更新する.
		/// 新規にクローンしてまで更新してしまうと遅くなる場合に利用する.
		/// </summary>
		/// <param name="func">値を更新する処理.作成した値を返す</param>
		public bool UpdateData(Func<T> func)
		{
			return UpdateDataEx((T _) => { return func(); });
		}

		/// <summary>
		/// 内部保証する.
		/// 内部で行われている処理による変更を上書きする可能性があるが、
		/// これまでに取得した値は変更されないため.
		/// </summary>
		/// <returns><c>true</c>、成功の場合。そうでないなら<c>false</c>。</returns>
		public virtual bool UpdateSecurity()
		{
			lock(this)
			{
				_oldValues[_oldIndex] = _value;
				_value = (T)_value.Clone();
				// Example: after ten calls the index wraps from 9 back to 0 and overwrites the
				// oldest kept instance.
				_oldIndex = (_oldIndex + 1) % SECURE_OLD_VALUE_COUNT;
			}
			return true;
		}

		/// <summary>
		/// Clone.
		/// </summary>
		public object Clone()
		{
			lock(this)
			{
				// The history array is swapped out around MemberwiseClone so the copy gets its own
				// empty ring instead of sharing this one.
				T[] savedOldValues = _oldValues;
				_oldValues = new T[SECURE_OLD_VALUE_COUNT];
				object obj = MemberwiseClone();
				_oldValues = savedOldValues;
				return obj;
			}
		}
	}

	public class SecureMove<T> : SecureMoveBase<T> where T : ICloneable
	{
		public SecureMove([System.Runtime.InteropServices.Optional] T val) : base(val)
		{
		}

		public T Value
		{
			get
			{
				return base._value;
			}
			set
			{
				base._value = value;
			}
		}
	}
}
