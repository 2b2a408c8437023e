// Stand-in for the game server's payload encoding: "md5:json", raw deflate, the keyed byte scrambling the client undoes, base64.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	static class Crypt
	{
		public static string Md5(byte[] data)
		{
			return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
		}

		/// <summary>Encodes json; size is the inflated byte count (dataSize), keyOf(size) the text key.</summary>
		public static string Encode(string json, Func<int, string> keyOf, out int size)
		{
			byte[] plain = Encoding.UTF8.GetBytes(Md5(Encoding.UTF8.GetBytes(json)) + ":" + json);
			size = plain.Length;
			var ms = new MemoryStream();
			using (var z = new DeflateStream(ms, CompressionLevel.Optimal, true)) z.Write(plain, 0, plain.Length);
			byte[] data = ms.ToArray();
			Scramble(data, keyOf(size));
			return Convert.ToBase64String(data);
		}

		// (taps, rounds, xor) chosen by the key's hash; the client holds the same table.
		static readonly int[][] Keys =
		{
			new[]{134,135,164,165,7,117}, new[]{17,18,124,125,4,83}, new[]{62,63,121,122,8,252}, new[]{42,44,105,107,3,33},
			new[]{25,27,152,154,5,202}, new[]{54,55,69,70,4,120}, new[]{99,101,126,128,6,180}, new[]{45,46,115,116,3,61},
			new[]{151,153,166,168,9,68}, new[]{39,40,148,149,5,198}, new[]{71,72,89,90,5,56}, new[]{7,8,90,91,5,89},
			new[]{79,80,91,92,5,226}, new[]{47,49,94,96,9,244}, new[]{52,54,97,99,7,70}, new[]{94,95,100,101,7,64},
			new[]{35,36,101,102,3,23}, new[]{93,94,103,104,3,74}, new[]{102,103,108,109,7,248}, new[]{97,98,109,110,6,179},
			new[]{67,69,110,112,4,181}, new[]{32,33,113,114,6,52}, new[]{100,101,114,115,3,61}, new[]{97,99,115,117,3,84},
			new[]{2,9,113,120,8,229}, new[]{89,90,125,126,9,216}, new[]{83,84,130,131,5,250}, new[]{81,82,132,133,3,75},
			new[]{10,11,135,136,3,229}, new[]{130,131,137,138,5,137}, new[]{131,134,136,139,5,147}, new[]{109,110,140,141,8,70},
			new[]{122,123,142,143,6,64}, new[]{74,75,143,144,3,221}, new[]{86,87,151,152,7,217}, new[]{123,124,154,155,9,215},
			new[]{40,41,155,156,5,57}, new[]{130,131,156,157,4,174}, new[]{131,132,157,158,6,33}, new[]{141,142,159,160,6,36},
			new[]{74,75,161,162,7,160}, new[]{103,104,162,163,9,175}, new[]{150,151,163,164,5,177}, new[]{127,128,165,166,5,178},
			new[]{23,24,49,50,4,35}, new[]{35,36,50,51,4,246}, new[]{37,38,52,53,6,140}, new[]{17,18,53,54,8,95},
			new[]{34,35,55,56,8,218}, new[]{5,6,61,62,7,108},
		};

		/// <summary>The per-character key list of a text key (31-bit values).</summary>
		static int[] KeyList(string text)
		{
			if (text.Length == 0) return new[] { 1 };
			var keys = new int[text.Length];
			uint seed = 0;
			for (int i = 0; i < text.Length; i++)
			{
				seed = (seed ^ RotR(text[i], (i + 1) % 32)) & 0x7FFFFFFF;
				keys[i] = (int)seed;
			}
			keys[0] = (int)(seed ^ RotR(text[0], text.Length % 32)) & 0x7FFFFFFF;
			return keys;
		}

		static uint RotR(uint x, int n)
		{
			return (x >> n) | ((((1u << n) - 1) & x) << (32 - n));
		}

		/// <summary>Scrambles data in place with the text key: whole for up to 32 KiB, else in spaced blocks under a running XOR.</summary>
		public static void Scramble(byte[] data, string key)
		{
			int[] keys = KeyList(key);
			int n = keys.Length;
			if (data.Length <= 0x8000)
			{
				Block(data, 0, data.Length, Keys[keys[n - 1] % Keys.Length], keys);
				return;
			}
			ScrambleBlocks(data, key);
		}

		/// <summary>Scrambles data in place with the text key in spaced blocks under a running XOR, whatever its size (pack entries).</summary>
		public static void ScrambleBlocks(byte[] data, string key)
		{
			if (data.Length == 0) return;
			int[] keys = KeyList(key);
			int n = keys.Length;
			XorStream(data, keys[0]);
			int blockSize = keys[n - 1] % 0x65 + 0x3E8;
			int gap = Math.Max(blockSize, data.Length / (keys[n - 1 - 1 % n] % 7 + 0x1E));
			int[] k = Keys[keys[n - 1 - 2 % n] % Keys.Length];
			for (int index = 0; index < data.Length; index += gap)
			{
				Block(data, index, Math.Min(blockSize, data.Length - index), k, keys);
			}
		}

		/// <summary>One block: XOR with the key byte and a 16-bit shift register per key slot, then the tap rounds going backwards.</summary>
		static void Block(byte[] d, int start, int size, int[] k, int[] exKeys)
		{
			int[] reg = (int[])exKeys.Clone();
			for (int j = 0; j < size; j++)
			{
				d[start + j] ^= (byte)k[5];
				int r = reg[j % reg.Length];
				r = (r >> 16 ^ r) & 0xFFFF;
				int bit = (r & 1) ^ (r >> 2 & 1) ^ (r >> 3 & 1) ^ (r >> 5 & 1);
				r = ((r >> 1) | bit << 15) & 0xFFFF;
				d[start + j] ^= (byte)r;
				reg[j % reg.Length] = r;
			}
			int cur = 0;
			for (int i = 0; i < size * k[4]; i++)
			{
				int enc = (cur + size - 1) % size;
				byte v = d[start + enc];
				for (int t = 0; t < 4; t++)
				{
					int tap = (cur + k[t]) % size;
					if (tap != enc) v ^= d[start + tap];
				}
				d[start + enc] = v;
				cur = cur == 0 ? size - 1 : cur - 1;
			}
		}

		/// <summary>XOR with a 31-bit xorshift stream seeded by key.</summary>
		static void XorStream(byte[] d, int key)
		{
			int a = 362436069, b = 521288629, c = 88675123;
			for (int i = 0; i < d.Length; i++)
			{
				int t = (key ^ (key << 11)) & 0x7FFFFFFF;
				key = a; a = b; b = c;
				c = (c ^ ((c >> 19) & 0x7FFFF) ^ (t ^ ((t >> 8) & 0xFF))) & 0x7FFFFFFF;
				d[i] ^= (byte)c;
			}
		}
	}
}
