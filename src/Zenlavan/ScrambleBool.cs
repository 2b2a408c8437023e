/*
 * Stores a boolean without keeping it as a plain flag. Each value is encoded as a random _magic
 * plus a _code that is compared with _magic XOR a value supplied by the caller's callback. In
 * ScrambleBoolTrue, a code that differs from that XOR means true and a code equal to it means
 * false; ScrambleBoolFalse reverses this. Scramble re-encodes the current value with fresh random
 * numbers. The callback must return the same value between SetData and later reads, or the decoded
 * value changes.
 */
#define UNITYDISABLED

using System;

namespace Zenlavan
{
	/// 基底クラス
	public abstract class BaseScrambleBool
	{
		public delegate uint GetMagicValueCallback();

		protected uint _code;
		protected uint _magic;

		public abstract bool IsData();
		public abstract void SetData(bool val);
		public abstract void Scramble();

		protected GetMagicValueCallback _getMagicValueCallback;

		/// デフォルトコンストラクター
		protected BaseScrambleBool()
		{
		}

		private static Random _random = null;
		protected static uint GenRandInt32()
		{
			lock(typeof(BaseScrambleBool))
			{
				if(null == _random)
				{
					_random = new Random();
				}
				// The sum of two non-negative ints can pass int.MaxValue and wrap, so the cast
				// covers the full uint range.
				return (uint)(_random.Next() + _random.Next());
			}
		}
		protected static uint GenRandInt31()
		{
			lock(typeof(BaseScrambleBool))
			{
				if(null == _random)
				{
					_random = new Random();
				}
				return (uint)_random.Next();
			}
		}
	}

	public class ScrambleBoolTrue : BaseScrambleBool
	{
		public ScrambleBoolTrue(GetMagicValueCallback getMagicValueCallback, bool val = false)
			: base()
		{
			_getMagicValueCallback = getMagicValueCallback;
			SetData(val);
		}

		/// <summary>
		/// データを確認します.
		/// </summary>
		/// <returns>val</returns>
		public override bool IsData()
		{
			return (_code != (_magic ^ _getMagicValueCallback()));
		}

		/// <summary>
		/// データを設定します.
		/// </summary>
		/// <param name="val">true or false</param>
		public override void SetData(bool val)
		{

			_magic = GenRandInt32();
			if(val)
			{
				do
				{
					// Next() plus 1 is between 1 and 2^31 - 1, so the offset is never zero modulo
					// 2^32 even with uint wraparound, and the loop ends on its first pass.
					_code = (_magic ^ _getMagicValueCallback()) + GenRandInt31() + 1u;
				}
				while(!IsData());
			}
			else
			{
				_code = _magic ^ _getMagicValueCallback();
			}
		}

		/// <summary>
		/// 難読化します.
		/// </summary>
		public override void Scramble()
		{
			// Decodes with the current magic first, then re-encodes the same value under a new
			// random magic.
			SetData(IsData());
		}
	}

	public class ScrambleBoolFalse : BaseScrambleBool
	{
		public ScrambleBoolFalse(GetMagicValueCallback getMagicValueCallback, bool val = true)
			: base()
		{
			_getMagicValueCallback = getMagicValueCallback;
			SetData(val);
		}

		/// <summary>
		/// データを確認します.
		/// </summary>
		/// <returns>val</returns>
		public override bool IsData()
		{
			return (_code == (_magic ^ _getMagicValueCallback()));
		}

		/// <summary>
		/// データを設定します.
		/// </summary>
		/// <param name="val">true or false</param>
		public override void SetData(bool val)
		{
			_magic = GenRandInt32();
			if(val)
			{
				_code = _magic ^ _getMagicValueCallback();
			}
			else
			{
				do
				{
					_code = (_magic ^ _getMagicValueCallback()) + GenRandInt31() + 1u;
				}
				while(IsData());
			}
		}

		/// <summary>
		/// 難読化します.
		/// </summary>
		public override void Scramble()
		{
			SetData(IsData());
		}
	}
}
