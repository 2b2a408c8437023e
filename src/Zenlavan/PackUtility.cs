/*
 * Reversible byte scrambling keyed by a string. The key string is hashed into a list of 31-bit
 * ints, and one hash picks a KeyData entry (tap offsets, round count, XOR byte) from c_cryptList.
 * Crypt applies a base XOR, an optional per-byte keystream from 16-bit shift registers seeded by
 * the hash list, and rounds of tapped XOR feedback, running the same steps in reverse order to
 * decrypt. CryptDataFromKey sends ranges above 0x8000 bytes to CryptBlockDataFromKey, which wraps
 * a generator-based XOR pass around Crypt applied to spaced blocks.
 */
using UnityEngine;
using System;
using System.IO;

namespace Zenlavan
{
	/// <summary>
	/// パック関連の処理をまとめた関数群
	/// </summary>
	public class PackUtility
	{
		/// <summary>
		/// Parameters for one Crypt call. _taps are offsets from the moving position whose bytes
		/// are XORed in, _round multiplies the number of steps, and _xor is the base byte applied
		/// to every byte.
		/// </summary>
		public class KeyData
		{
			public KeyData(int[] taps, int round, byte xor)
			{
				_taps  = taps;
				_round = round;
				_xor   = xor;
			}
			
			public int[] _taps;
			public int   _round;
			public byte  _xor;
		}
		
		/// <summary>
		/// Entries are selected by hash modulo table size in GetCryptKeyFromHash. Reordering,
		/// inserting or removing entries changes which parameters existing keys map to, and data
		/// written with the old table would no longer decrypt. C# has no octal literals, so leading
		/// zeros such as in 0226 do not change the value.
		/// </summary>
		public static readonly KeyData[] c_cryptList = new KeyData[] {
			new KeyData(new []{134, 135, 164, 165}, 07, 117),
			new KeyData(new []{ 17,  18, 124, 125}, 04, 083),
			new KeyData(new []{ 62,  63, 121, 122}, 08, 252),
			new KeyData(new []{ 42,  44, 105, 107}, 03, 033),
			new KeyData(new []{ 25,  27, 152, 154}, 05, 202),
			new KeyData(new []{ 54,  55,  69,  70}, 04, 120),
			new KeyData(new []{ 99, 101, 126, 128}, 06, 180),
			new KeyData(new []{ 45,  46, 115, 116}, 03, 061),
			new KeyData(new []{151, 153, 166, 168}, 09, 068),
			new KeyData(new []{ 39,  40, 148, 149}, 05, 198),
			new KeyData(new []{ 71,  72,  89,  90}, 05, 056),
			new KeyData(new []{  7,   8,  90,  91}, 05, 089),
			new KeyData(new []{ 79,  80,  91,  92}, 05, 0226),
			new KeyData(new []{ 47,  49,  94,  96}, 09, 0244),
			new KeyData(new []{ 52,  54,  97,  99}, 07, 070),
			new KeyData(new []{ 94,  95, 100, 101}, 07, 064),
			new KeyData(new []{ 35,  36, 101, 102}, 03, 023),
			new KeyData(new []{ 93,  94, 103, 104}, 03, 074),
			new KeyData(new []{102, 103, 108, 109}, 07, 0248),
			new KeyData(new []{ 97,  98, 109, 110}, 06, 0179),
			new KeyData(new []{ 67,  69, 110, 112}, 04, 0181),
			new KeyData(new []{ 32,  33, 113, 114}, 06, 052),
			new KeyData(new []{100, 101, 114, 115}, 03, 061),
			new KeyData(new []{ 97,  99, 115, 117}, 03, 084),
			new KeyData(new []{  2,   9, 113, 120}, 08, 0229),
			new KeyData(new []{ 89,  90, 125, 126}, 09, 216),
			new KeyData(new []{ 83,  84, 130, 131}, 05, 0250),
			new KeyData(new []{ 81,  82, 132, 133}, 03, 075),
			new KeyData(new []{ 10,  11, 135, 136}, 03, 0229),
			new KeyData(new []{130, 131, 137, 138}, 05, 0137),
			new KeyData(new []{131, 134, 136, 139}, 05, 0147),
			new KeyData(new []{109, 110, 140, 141}, 08, 070),
			new KeyData(new []{122, 123, 142, 143}, 06, 064),
			new KeyData(new []{ 74,  75, 143, 144}, 03, 0221),
			new KeyData(new []{ 86,  87, 151, 152}, 07, 0217),
			new KeyData(new []{123, 124, 154, 155}, 09, 0215),
			new KeyData(new []{ 40,  41, 155, 156}, 05, 057),
			new KeyData(new []{130, 131, 156, 157}, 04, 0174),
			new KeyData(new []{131, 132, 157, 158}, 06, 033),
			new KeyData(new []{141, 142, 159, 160}, 06, 036),
			new KeyData(new []{ 74,  75, 161, 162}, 07, 0160),
			new KeyData(new []{103, 104, 162, 163}, 09, 0175),
			new KeyData(new []{150, 151, 163, 164}, 05, 0177),
			new KeyData(new []{127, 128, 165, 166}, 05, 0178),
			new KeyData(new []{ 23,  24,  49,  50}, 04, 035),
			new KeyData(new []{ 35,  36,  50,  51}, 04, 0246),
			new KeyData(new []{ 37,  38,  52,  53}, 06, 0140),
			new KeyData(new []{ 17,  18,  53,  54}, 08, 095),
			new KeyData(new []{ 34,  35,  55,  56}, 08, 0218),
			new KeyData(new []{  5,   6,  61,  62}, 07, 0108),
		};
		
		/// <summary>
		/// Default is handled exactly like V2 by every branch in this class. V1 restricts the table
		/// to its first 10 entries and uses single-hash keys.
		/// </summary>
		public enum Version
		{
			Default,		// = Version2
			V1,			// 旧ファイル形式用
			V2
		};
		
		///<summary>
		/// DataPackFormatに固有の暗号化をかける
		///<param name="bytesData">暗号化対象データ</param>
		///<param name="startIndex">暗号化対象開始インデックス</param>
		///<param name="dataSize">暗号化対象</param>
		///</summary>
		public static void Crypt(bool encrypt, byte[] bytesData, int startIndex, int dataSize, int[] tapOrg, int roundCount, byte baseXOR, bool enableCryptEx, int[] exKeys, bool bit32)
		{
			// For decryption the taps are reversed on a clone, which leaves the caller's array,
			// such as a c_cryptList entry, untouched.
			int[] tap;
			if (encrypt) {
				tap = tapOrg;
			} else {
				// タップはコピーしたうえで反転
				tap = (int[])(tapOrg.Clone());
				System.Array.Reverse(tap);
			}
			
			////// このsectionでデータ破壊
			if (encrypt)
			{
				if (enableCryptEx)
				{
					// exKeys is cloned because each slot advances as bytes are processed. The
					// caller's list keeps its starting values, so encryption and decryption begin
					// from identical states.
					int[] crkey = (int[])exKeys.Clone();
					int keyLen = crkey.Length;
					if (bit32)
					{
						for (int j = 0; j < dataSize; j++)
						{
							bytesData[startIndex + j] ^= baseXOR;
							int key = crkey[j % keyLen];
							// Folds the high 16 bits into the low 16; after its first step a slot
							// already fits in 16 bits, so later folds change nothing. Each step
							// shifts a 16-bit register right, feeding back bits 0, 2, 3 and 5, and
							// XORs its low byte into the data. Slot j % keyLen is used, so with 3
							// keys, bytes 0, 3 and 6 share slot 0.
							key = (key >> 16 ^ key) & 0xFFFF;
							int bit = (key >> 0 & 0x0001) ^ (key >> 2 & 0x0001) ^ (key >> 3 & 0x0001) ^ (key >> 5 & 0x0001);
							key = ((key >> 1) | bit << 15) & 0xFFFF;
							bytesData[startIndex + j] ^= (byte)(key & 0xFF);
							crkey[j % keyLen] = key;
						}
					}
					else
					{
						for (int j = 0; j < dataSize; j++)
						{
							bytesData[startIndex + j] ^= baseXOR;
							int key = crkey[j % keyLen];
							int bit = (key >> 0 & 0x0001) ^ (key >> 2 & 0x0001) ^ (key >> 3 & 0x0001) ^ (key >> 5 & 0x0001);
							key = ((key >> 1) | bit << 15) & 0xFFFF;
							bytesData[startIndex + j] ^= (byte)(key & 0xFF);
							crkey[j % keyLen] = key;
						}
					}
				}
				else
				{
					for (int j = 0; j < dataSize; j++)
					{
						bytesData[startIndex + j] ^= baseXOR;
					}
				}
			}
			
			// xorのラウンド処理
			{
				// dataSize * roundCount steps. Each step rewrites the byte just before curIndex by
				// XORing in the bytes at curIndex plus each tap, modulo dataSize. Encryption walks
				// curIndex 0, n-1, n-2, and so on; because the step count is a multiple of n, its
				// last step used curIndex 1. Decryption starts there and walks upward, undoing
				// each step in reverse: with n = 4, encryption visits 0, 3, 2, 1 per round and
				// decryption visits 1, 2, 3, 0.
				int fullRound = dataSize * roundCount;
				
				// 暗号化：０から（暗号化側）、復号化：１から（現在データ側）
				int curIndex = encrypt ? 0 : 1;
				for (int i = 0; i < fullRound; i++)
				{
					// データ保持側
					int encIndex = (curIndex + dataSize - 1) % dataSize;
					byte encValue = bytesData[startIndex + encIndex];
					
					// タップ部に対して
					for (int j = 0; j < tap.Length; j++)
					{
						int tapIndex = (curIndex + tap[j]) % dataSize;
						// Taps landing on the target byte are skipped, because XORing a byte with
						// itself would zero it and could not be undone. With dataSize 1 every tap
						// lands there, so the rounds leave the byte unchanged.
						if (encIndex != tapIndex)
						{
							encValue ^= bytesData[startIndex + tapIndex];
						}
					}
					
					// 値の更新と、Index更新
					bytesData[startIndex + encIndex] = encValue;
					if (encrypt) {
						curIndex--;
						if (curIndex < 0) { curIndex = dataSize - 1; }
					} else {
						curIndex++;
						if (curIndex >= dataSize) { curIndex = 0; }
					}
				}
			}
			
			// Decryption removes the keystream and base XOR after the rounds, mirroring
			// encryption, which applied them before. The two XORs commute, so their order within a
			// byte does not matter.
			if (!encrypt)
			{
				if (enableCryptEx)
				{
					int[] crkey = (int[])exKeys.Clone();
					int keyLen = crkey.Length;
					if (bit32)
					{
						for (int j = 0; j < dataSize; j++)
						{
							int key = crkey[j % keyLen];
							key = (key >> 16 ^ key) & 0xFFFF;
							int bit = (key >> 0 & 0x0001) ^ (key >> 2 & 0x0001) ^ (key >> 3 & 0x0001) ^ (key >> 5 & 0x0001);
							key = ((key >> 1) | bit << 15) & 0xFFFF;
							bytesData[startIndex + j] ^= (byte)(key & 0xFF);
							bytesData[startIndex + j] ^= baseXOR;
							crkey[j % keyLen] = key;
						}
					}
					else
					{
						for (int j = 0; j < dataSize; j++)
						{
							int key = crkey[j % keyLen];
							int bit = (key >> 0 & 0x0001) ^ (key >> 2 & 0x0001) ^ (key >> 3 & 0x0001) ^ (key >> 5 & 0x0001);
							key = ((key >> 1) | bit << 15) & 0xFFFF;
							bytesData[startIndex + j] ^= (byte)(key & 0xFF);
							bytesData[startIndex + j] ^= baseXOR;
							crkey[j % keyLen] = key;
						}
					}
				}
				else
				{
					for (int j = 0; j < dataSize; j++) {
						bytesData[startIndex + j] ^= baseXOR;
					}
				}
			}
		}
		
		
		///<summary>
		/// 指定データとシードを使って XOR を計算し、その結果を使って bytesData の指定領域を暗号化する
		///<param name="bytesData">暗号化対象データ</param>
		///<param name="startIndex">暗号化対象開始インデックス</param>
		///<param name="dataSize">暗号化対象</param>
		///<param name="baseValue">keyとなるシード(uint)</param>
		///</summary>
		public static void CryptXOR(byte[] bytesData, int startIndex, int dataSize, uint baseValue)
		{
			// キーの初期値となるシード
			uint key = baseValue;
			
			// キー算出用の乱数
			uint rnd = 362436069;
			uint rnd1 = 521288629;
			uint rnd2 = 88675123;
			
			// 順次暗号化
			for (int i = 0; i < dataSize; i++) {
				// キー算出処理
				uint rtemp = (key ^ (key << 11)) & 0xFFFFFFFF;
				// The four words form a shift-and-XOR generator state, with the seed in the first
				// word and fixed values in the rest. Each byte advances the state once and takes
				// the low byte of the newest word. XOR is its own inverse, so calling again with
				// the same seed and range restores the data.
				key = rnd; rnd = rnd1; rnd1 = rnd2;
				rnd2 = (rnd2 ^ (rnd2 >> 19) ^ (rtemp ^ (rtemp >> 8))) & 0xFFFFFFFF;
				
				// XOR
				bytesData[startIndex + i] ^= (byte)(rnd2 & 0xFF);
			}
		}
		
		///<summary>
		/// 指定データとシードを使って XOR を計算し、その結果を使って bytesData の指定領域を暗号化する
		///<param name="memoryStream">暗号化対象データ</param>
		///<param name="startIndex">暗号化対象開始インデックス</param>
		///<param name="dataSize">暗号化対象</param>
		///<param name="baseValue">keyとなるシード(uint)</param>
		///</summary>
		public static void CryptXOR(MemoryStream memoryStream, int startIndex, int dataSize, uint baseValue)
		{
			// キーの初期値となるシード
			uint key = baseValue;
			
			// キー算出用の乱数
			uint rnd = 362436069;
			uint rnd1 = 521288629;
			uint rnd2 = 88675123;
			
			// 順次暗号化
			byte[] bytesData = memoryStream.ToArray();
			for (int i = 0; i < dataSize; i++) {
				// キー算出処理
				uint rtemp = (key ^ (key << 11)) & 0xFFFFFFFF;
				key = rnd; rnd = rnd1; rnd1 = rnd2;
				rnd2 = (rnd2 ^ (rnd2 >> 19) ^ (rtemp ^ (rtemp >> 8))) & 0xFFFFFFFF;
				
				// XOR
				bytesData[startIndex + i] ^= (byte)(rnd2 & 0xFF);
			}
			// ToArray returns a copy, so the scrambled copy is written back over the stream from
			// position 0. The position is left at the end of the written data.
			memoryStream.Seek(0, SeekOrigin.Begin);
			memoryStream.Write(bytesData, 0, bytesData.Length);
		}
		
		///<summary>
		/// 指定データとシードを使って XOR を計算し、その結果を使って bytesData の指定領域を暗号化する
		///<param name="bytesData">暗号化対象データ</param>
		///<param name="startIndex">暗号化対象開始インデックス</param>
		///<param name="dataSize">暗号化対象</param>
		///<param name="baseValue">keyとなるシード(int)</param>
		///</summary>
		public static void CryptXOR_Signed(byte[] bytesData, int startIndex, int dataSize, int baseValue)
		{
			// キーの初期値となるシード
			 int key = baseValue;
			
			// キー算出用の乱数
			 int rnd = 362436069;
			 int rnd1 = 521288629;
			 int rnd2 = 88675123;
			
			// 順次暗号化
			for (int i = 0; i < dataSize; i++) {
				// キー算出処理
				int rtemp = (key ^ (key << 11)) & 0x7FFFFFFF;
				key = rnd; rnd = rnd1; rnd1 = rnd2;
				// The 31-bit masks keep every word non-negative so that >> shifts in zeros, and
				// (rtemp >> 8) is cut to 8 bits. The keystream therefore differs from CryptXOR for
				// the same seed, and data must be decoded with the same variant that encoded it.
				rnd2 = (rnd2 ^ ((rnd2 >> 19) & 0x7FFFF) ^ (rtemp ^ ((rtemp >> 8) &0xFF))) & 0x7FFFFFFF;
				
				// XOR
				bytesData[startIndex + i] ^= (byte)(rnd2 & 0xFF);
			}
		}
		
		
		///<summary>
		/// bitの右回転
		///<param name="x">対象</param>
		///<param name="n">右シフト値</param>
		///</summary>
		public static uint BitRotate_r(uint x, int n)
		{
			// Rotates for n in 1..31. C# masks uint shift counts to 5 bits, so n = 0 and n = 32
			// both return x unchanged. Example: BitRotate_r(1, 1) is 0x80000000.
			uint right_maskbit = ((1u << (n+0)) - 1);
			return (x >> n & 0xFFFFFFFF) | ((right_maskbit & x) << (32 - n));
		}
		
		///<summary>
		/// bitの左回転
		///<param name="x">対象</param>
		///<param name="n">左シフト値</param>
		///</summary>
		public static uint BitRotate_l(uint x, int n)
		{
			// Mirror of BitRotate_r: left_maskbit keeps the top n bits, which wrap around to the
			// bottom. n = 0 also returns x.
			uint left_maskbit = (0xFFFFFFFF & ~((1u << (32 - n)) - 1));
			return (x << n & 0xFFFFFFFF) | ((left_maskbit & x) >> (32 - n));
		}
		
		///<summary>
		/// 文字列からハッシュ値を求める（かなりアルファベットに偏ったハッシュ値になるので注意）
		///<param name="text">対象文字列</param>
		///</summary>
		public static int GetIntHashFromText(string text)
		{
			uint seed  = 0;
			int  tLen = text.Length;
			for (int i = 0; i < tLen; i++) {
				// Sums each character rotated right by (i+1) % 32 and masks to 31 bits, so the
				// result is never negative and an empty string gives 0. Example: "A" (65) rotates
				// by 1 to 0x80000020, which masks to 32.
				seed = ((seed  + BitRotate_r((uint)text[i], ((i+1) % 32))) & 0x7FFFFFFF);
			}
			return (int)seed;
		}
		
		public static int[] GetIntHashListFromText(string text)
		{
			int tLen = text.Length;
			// An empty key still yields one entry, since callers index the last element and Crypt
			// takes j % length.
			if (tLen <= 0) {
				// 存在しない場合の鍵列生成
				return new int[] { 1 };
			}
			
			int[] keyU = new int[tLen];
			
			uint seed = 0;
			for (int i = 0; i < tLen; i++) {
				// Entry i is the running XOR of the rotated characters up to i, so the last entry
				// covers the whole string.
				seed = ((seed ^ BitRotate_r((uint)text[i], ((i+1) % 32))) & 0x7FFFFFFF);
				keyU[i] = (int)seed;
			}
			
			// 先頭のインデックスは、tLenをmod32した値を利用して回転して、xorを取る
			keyU[ 0 ] = (int)(seed ^ BitRotate_r((uint)text[0], ((tLen ) % 32))) & 0x7FFFFFFF;
			return keyU;
		}
		
		
		
		/// <summary>
		/// バイト配列にintをリトルエンディアンで出力
		/// </summary>
		public static void SetBytesFromInt_LE(byte[] bytes, int index, int dataValue)
		{
			// Lowest byte first: 0x12345678 at index 0 writes 78 56 34 12.
			bytes[index+0] = (byte)((dataValue >>  0) & 0xFF);
			bytes[index+1] = (byte)((dataValue >>  8) & 0xFF);
			bytes[index+2] = (byte)((dataValue >> 16) & 0xFF);
			bytes[index+3] = (byte)((dataValue >> 24) & 0xFF);
		}


		/// <summary>
		/// バイト配列にshortをリトルエンディアンで出力
		/// </summary>
		public static void SetBytesFromShort_LE(byte[] bytes, int index, short dataValue)
		{
			bytes[index+0] = (byte)((dataValue >>  0) & 0xFF);
			bytes[index+1] = (byte)((dataValue >>  8) & 0xFF);
		}

		/// <summary>
		/// バイト配列からintをリトルエンディアンで取得
		/// </summary>
		public static int GetIntFromBytes_LE(byte[] data, int index)
		{
			// Inverse of SetBytesFromInt_LE. The top byte shifted by 24 reaches the sign bit, so
			// bytes FF FF FF FF read back as -1.
			return  (((int)data[index+3])<<24) +
			        (((int)data[index+2])<<16) +
			        (((int)data[index+1])<< 8) +
			        (((int)data[index+0])<< 0);
		}
		
		/// <summary>
		/// バイト配列からshortをリトルエンディアンで取得
		/// </summary>
		public static short GetShortFromBytes_LE(byte[] data, int index)
		{
			// The cast to short keeps the low 16 bits, so FF FF reads back as -1.
			return (short)((((int)data[index+1])<< 8) +
			               (((int)data[index+0])<< 0));
		}
		
		///<summary>
		/// ハッシュ値から暗号解除情報を生成
		///<param name="intHash">対象intHash</param>
		///</summary>
		public static KeyData GetCryptKeyFromHash(int intHash, Version version = Version.Default)
		{
			int max;
			// V1 reaches only the first 10 entries, and other versions use the whole table. The
			// hashes built in this class are masked to 31 bits, so the remainder is a valid index;
			// a negative intHash would give a negative index and fail.
			if (version == Version.V1) {
				max = 10;
			}
			else {
				// Version2
				max = c_cryptList.Length;
			}
			return c_cryptList[intHash % max];
		}
		
		///<summary>
		/// keyを文字列からから暗号情報を取得してDataPackFormatに固有の暗号の処理を行う
		///<param name="encrypt">暗号化するか否か</param>
		///<param name="data">暗号対象</param>
		///<param name="startIndex">暗号化開始インデックス</param>
		///<param name="endSize">暗号化終了サイズ</param>
		///<param name="key">元となる文字列</param>
		///</summary>
		public static bool CryptDataFromKey(bool encrypt, byte[] data, int startIndex, int endSize, string key, bool enableCryptEx = true, Version version = Version.Default)
		{
			if (version == Version.V2 || version == Version.Default) {
				// Ranges over 0x8000 (32768) bytes go to the block path, which does not take
				// enableCryptEx.
				if (endSize > 0x8000) {
					return CryptBlockDataFromKey(encrypt, data, startIndex, endSize, key, version);
				}
				
				int[] intHashList = GetIntHashListFromText(key);
				// V2 selects KeyData by the last hash, which covers the whole key, and passes the
				// full list as keystream seeds with the 32-bit fold.
				KeyData cryptKey = PackUtility.GetCryptKeyFromHash(intHashList[intHashList.Length - 1], version);
				Crypt(encrypt, data, startIndex, endSize, cryptKey._taps, cryptKey._round, cryptKey._xor, enableCryptEx, intHashList, true);
				return true;
			}
			else if (version == Version.V1) {
				int intHash = GetIntHashFromText(key);
				KeyData cryptKey = PackUtility.GetCryptKeyFromHash(intHash, version);
				// V1 uses one hash, with its high half folded into the low 16 bits up front, as
				// the only keystream seed. bit32 is false because that seed already fits in 16
				// bits.
				Crypt(encrypt, data, startIndex, endSize, cryptKey._taps, cryptKey._round, cryptKey._xor, enableCryptEx, new Int32[] { ((intHash >> 16) ^ intHash) & 0xFFFF }, false);
				return true;
			}
			
			// Reached only for values outside the declared enum members, such as a cast integer.
			AppDebug.DebugLog.PrintErrorZenlavan("Invalid cryptDataFromKey version [{0}]", version);
			return false;
		}
		
		
		
		public static bool CryptBlockDataFromKey(bool encrypt, byte[] data, int startIndex, int endSize, string key, Version version = Version.Default)
		{
			int blockSize = endSize;
			// An empty or negative size leaves the data untouched and still reports success.
			if (blockSize <= 0)
			{
				return true;
			}
			
			int[] exKeyList;
			if (version == Version.V2 || version == Version.Default) {
				exKeyList = GetIntHashListFromText(key);
			}
			else if (version == Version.V1) {
				// V1 keeps a one-entry list, so every later index into exKeyList evaluates to 0.
				exKeyList = new int[] {GetIntHashFromText(key)};
			}
			else {
				AppDebug.DebugLog.PrintErrorZenlavan("Invalid cryptBlockDataFromKey version [{0}]", version);
				return false;
			}
			
			int exKeyCount = exKeyList.Length;
			
			// 暗号化方式が変わっていれば暗号化前の値を出力するようにしておく.
			if (encrypt)
			{
				// Encryption runs the whole-range generator XOR before the block pass, and
				// decryption runs it after, so the two passes unwind in reverse order.
				if (version == Version.V2 || version == Version.Default) {
					CryptXOR_Signed(data, startIndex, endSize, exKeyList[0]);
				}
				else {
					CryptXOR(data, startIndex, endSize, (uint)exKeyList[0]); // 失敗版...
				}
			}
			
			
			int cryptSize;
			int gapSize;
			if (version == Version.V2 || version == Version.Default) {
				// データ暗号
				cryptSize = exKeyList[exKeyCount - 1] % 0x65 + 0x03E8;
				gapSize   = blockSize / ((exKeyList[exKeyCount - 1 % exKeyCount - 1] % 0x7) + 0x1E);
			}
			else {
				// データ暗号
				cryptSize = exKeyList[exKeyCount - 1] % 0x33 + 0x190;
				gapSize   = blockSize / ((exKeyList[exKeyCount - 1 % exKeyCount - 1] % 0x7) + 0x14);
			}
			
			// 途中で端数が出てしまうのを回避
			if (gapSize < cryptSize) {
				// A stride shorter than the block would make blocks overlap. Raising it to
				// cryptSize makes them contiguous, so every byte goes through Crypt at most once.
				gapSize = cryptSize;
			}
			
			KeyData cryptKey  = PackUtility.GetCryptKeyFromHash(exKeyList[exKeyCount - 2 % exKeyCount - 1], version);
			int index = 0;
			while (true)
			{
				int tmpBlockSize = cryptSize;
				// The final block is cut to what remains, so Crypt never runs past startIndex +
				// endSize.
				if (index + tmpBlockSize > blockSize)
				{
					tmpBlockSize = blockSize - index;
				}
				
				// V1 blocks get only the base XOR and rounds; V2 blocks also get the keystream
				// from the full key list.
				if (version == Version.V1) {
					// cryptKey.tap, cryptKey.round, cryptKey.xor, true, intHashListについては、新データに含めているからこそできる形にしてあることに注意.
					Crypt(encrypt, data, startIndex + index, tmpBlockSize, cryptKey._taps, cryptKey._round, cryptKey._xor, false, null, false);
				}
				else {
					// cryptKey.tap, cryptKey.round, cryptKey.xor, true, intHashListについては、新データに含めているからこそできる形にしてあることに注意.
					Crypt(encrypt, data, startIndex + index, tmpBlockSize, cryptKey._taps, cryptKey._round, cryptKey._xor, true, exKeyList, true);
				}
				// Bytes between the end of one block and the start of the next stride get only the
				// whole-range XOR pass.
				index += gapSize;
				if (index >= blockSize)
				{
					break;
				}
			}
			
			// 暗号化方式が変わっていれば暗号化後の値を出力するようにしておく.
			if ( !encrypt )
			{
				if (version == Version.V2 || version == Version.Default) {
					CryptXOR_Signed(data, startIndex, endSize, exKeyList[0]);
				}
				else {
					CryptXOR(data, startIndex, endSize, (uint)exKeyList[0]); // 失敗版...
				}
			}
			
			return true;
		}
	}
}
