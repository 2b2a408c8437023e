using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Zenlavan;

namespace App
{
	/// <summary>
	/// Common helpers: uint flags, localized text, time and colour strings, easing, secure values.
	/// </summary>
	public static class Utility
	{
		public enum TextType
		{
			COMMON = 0,
		}

		//--- flags
		public static bool tstFLAG(uint flag, uint mask) { return 0 != (flag & mask); }
		/// <summary>
		/// This returns the masked bits themselves, e.g. flag 0b0110 with mask 0b0011 gives 0b0010.
		/// </summary>
		public static uint tstFLAG2(uint flag, uint mask) { return flag & mask; }
		// also callable as extensions on uint fields: m_F.orFLAG(mask)
		public static void setFLAG(this ref uint flag, uint value) { flag = value; }
		public static void orFLAG(this ref uint flag, uint mask) { flag |= mask; }
		public static void clrFLAG(this ref uint flag, uint mask) { flag &= ~mask; }

		/// <summary>Names (split by '|', ',' or spaces) of uint consts in flagType, or'ed; cached.</summary>
		public static uint GetFlagFromStr(string str, Type flagType, ref uint cache, ref bool isInit)
		{
			// After the first call, str and flagType are ignored, so each cache and isInit pair
			// must belong to one field.
			if (isInit) return cache;
			uint result = 0;
			if (!string.IsNullOrEmpty(str))
			{
				foreach (var name in str.Split(new[] { '|', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					// Unknown names are skipped. A null or empty str gives 0, and that 0 is cached
					// too.
					var field = flagType.GetField(name.Trim());
					// A field holding a negative value makes Convert.ToUInt32 throw.
					if (null != field) result |= Convert.ToUInt32(field.GetValue(null));
				}
			}
			cache = result;
			isInit = true;
			return cache;
		}

		//--- text
		/// <summary>Text of the common category.</summary>
		public static string GetText(string textId)
		{
			return GetText((int)TextType.COMMON, textId);
		}

		/// <summary>Localized text; the id itself when the text is not loaded.</summary>
		public static string GetText(int category, string textId)
		{
			var text = Singleton<LocalizeManager>.GetInstance().TextMapper.GetText(category, textId);
			return text ?? textId;
		}

		//--- parse
		public static T GetEnumParse<T>(string str, ref T cache, ref bool isInit) where T : struct
		{
			if (isInit) return cache;
			// An unparsable string leaves default(T), and that value is cached.
			TryParse<T>(str, out cache);
			isInit = true;
			return cache;
		}

		public static T GetEnumParse<T>(int value, ref T cache, ref bool isInit) where T : struct, Enum
		{
			if (isInit) return cache;
			cache = (T)Enum.ToObject(typeof(T), value);
			isInit = true;
			return cache;
		}

		/// <summary>Server date as UTC DateTime, cached.</summary>
		public static DateTime GetEnumParse(Zenlavan.WebAPI.DateTimePHP date, ref DateTime cache, ref bool isInit)
		{
			if (isInit) return cache;
			// A null date gives DateTime.MinValue.
			cache = null != date ? date.Parse() : DateTime.MinValue;
			isInit = true;
			return cache;
		}

		public static bool TryParse<T>(string str, out T value) where T : struct
		{
			// Matching ignores case, and Enum.TryParse also takes numeric strings, so "7" gives
			// value 7 even when no member has it.
			if (!string.IsNullOrEmpty(str) && Enum.TryParse<T>(str.Trim(), true, out value)) return true;
			value = default(T);
			return false;
		}

		//--- time
		public static DateTime GetUtc2CurrentTZ(DateTime utc)
		{
			// SpecifyKind relabels the ticks without shifting them, so a Local or Unspecified
			// input is read as UTC.
			return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), TimeZoneInfo.Local);
		}

		/// <summary>Date and time as shown to the player, e.g. "2017/04/01 09:30".</summary>
		public static string ToPattern(this DateTime date)
		{
			// In a custom format string, '/' and ':' are the current culture's separators, so they
			// are not always a slash and a colon.
			return date.ToString("yyyy/MM/dd HH:mm");
		}

		/// <summary>"1d 02h 03m 04s": each number followed by head+unit+foot; leading zero units dropped.</summary>
		public static string GetTimeStr(TimeSpan time, bool withSec = true, string unitHead = null, string unitFoot = null, bool withDay = true)
		{
			// A negative span shows as zero.
			if (time < TimeSpan.Zero) time = TimeSpan.Zero;
			string h = unitHead ?? string.Empty, f = unitFoot ?? string.Empty;
			var sb = new System.Text.StringBuilder();
			// With withDay false, days are folded into the hours, e.g. 1 day 2 hours gives "26h".
			int hours = withDay ? time.Hours : (int)time.TotalHours;
			if (withDay && 0 < time.Days) sb.Append(time.Days).Append(h).Append("d").Append(f);
			if (0 < sb.Length || 0 < hours) sb.Append(hours).Append(h).Append("h").Append(f);
			// Once a larger unit has been written, minutes and seconds pad to two digits: 3725 s
			// gives "1h02m05s". With withSec false, minutes always appear, e.g. 30 s gives "0m".
			if (0 < sb.Length || 0 < time.Minutes || !withSec) sb.Append(time.Minutes.ToString(0 < sb.Length ? "00" : "0")).Append(h).Append("m").Append(f);
			if (withSec) sb.Append(time.Seconds.ToString(0 < sb.Length ? "00" : "0")).Append(h).Append("s").Append(f);
			return sb.ToString();
		}

		//--- colour ("RRGGBB" or "RRGGBBAA", '#' optional)
		public static string ColorToStr(Color col)
		{
			Color32 c = col;
			// Alpha is always included: opaque red gives "FF0000FF".
			return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
		}

		public static Color GetColorFromStr(string str, ref Color cache, ref bool isInit)
		{
			if (isInit) return cache;
			// A null string, a wrong length or a non-hex string gives white, which is cached like
			// any other result.
			cache = Color.white;
			var s = (str ?? string.Empty).Trim().TrimStart('#');
			uint v;
			if ((6 == s.Length || 8 == s.Length) && uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
			{
				// Six digits get an opaque alpha: "FF8000" becomes 0xFF8000FF.
				if (6 == s.Length) v = (v << 8) | 0xFF;
				cache = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
			}
			isInit = true;
			return cache;
		}

		public static bool CompColor(Color a, Color b)
		{
			// The colours are compared as 0–255 bytes, so floats that round to the same byte count
			// as equal.
			Color32 x = a, y = b;
			return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
		}

		//--- misc
		public static Sprite CreateSpriteFromTex2D(Texture2D tex)
		{
			if (null == tex) return null;
			return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		}

		/// <summary>Signed angle in degrees around Y from 'from' to 'to' (XZ plane).</summary>
		public static float CalcYAxisTargetAng(Vector3 from, Vector3 to)
		{
			// Atan2(x, z) measures from +Z toward +X, as Unity's Y rotation does. From (0,0,1) to
			// (1,0,0) gives 90, and DeltaAngle keeps the result within -180..180.
			float a = Mathf.Atan2(from.x, from.z) * Mathf.Rad2Deg;
			float b = Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg;
			return Mathf.DeltaAngle(a, b);
		}

		/// <summary>Position after time of a body given force over one fixed step (as AddForce), under gravity.</summary>
		public static Vector3 CalcPositionFromForce(Vector3 pos, Vector3 force, float time, Vector3 gravity, float mass)
		{
			// force/mass*fixedDeltaTime is the velocity that one step of AddForce gives. Gravity
			// adds 0.5·g·t², and drag is ignored.
			return pos + force / mass * Time.fixedDeltaTime * time + gravity * (0.5f * time * time);
		}

		/// <summary>Sum of the arithmetic series first, first+diff, ... (count terms).</summary>
		public static int CommonDifference(int first, int diff, int count)
		{
			// For example, first 2, diff 3, count 4 gives 2+5+8+11 = 26 = 8 + 18. count*(count-1)
			// is always even, so the /2 is exact. A count of 0 gives 0.
			return count * first + diff * count * (count - 1) / 2;
		}

		public static readonly Bounds BigBounds = new Bounds(Vector3.zero, Vector3.one * 100000f);

		public static string GetRandomString(int length)
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			var buf = new char[length];
			// Random.Range with ints excludes its upper bound, so the index stays inside chars.
			for (int i = 0; i < length; i++) buf[i] = chars[UnityEngine.Random.Range(0, chars.Length)];
			return new string(buf);
		}

		public static Vector4 SmoothTriangleWave(Vector4 v)
		{
			return new Vector4(smoothTri(v.x), smoothTri(v.y), smoothTri(v.z), smoothTri(v.w));
		}
		static float smoothTri(float x)
		{
			// The period is 1: the wave is 0 at whole numbers and 1 at halves, smoothed by
			// smoothstep. For example, x 0.25 gives t 0.5, which gives 0.5.
			float t = Mathf.Abs((x + 0.5f) - Mathf.Floor(x + 0.5f)) * 2f - 1f;
			t = Mathf.Abs(t);
			return t * t * (3f - 2f * t);
		}

		/// <summary>Unloads unused assets, then collects garbage.</summary>
		public static EnhancedEnumerator SafeUUAGC()
		{
			return safeUUAGC().AsEnhanced();
		}
		static IEnumerator safeUUAGC()
		{
			var unload = ResourceUtility.SafeUnloadUnusedAssets();
			while (unload.MoveNext()) yield return null;
			GC.Collect();
			yield return new EndEnumerator(true);
		}

		//--- easing
		public class Ease
		{
			readonly Func<float, float> m_Func;
			Ease(Func<float, float> func) { m_Func = func; }
			/// <summary>
			/// t is clamped, so Get(1.5) equals Get(1).
			/// </summary>
			public float Get(float t) { return m_Func(Mathf.Clamp01(t)); }

			public static readonly Ease Linear = new Ease(t => t);
			public static readonly Ease EaseIn = new Ease(t => t * t);
			public static readonly Ease EaseOut = new Ease(t => t * (2f - t));
			public static readonly Ease EaseInOut = new Ease(t => t * t * (3f - 2f * t));
			/// <summary>
			/// Both halves meet at 0.5 with the value 0.5.
			/// </summary>
			public static readonly Ease EaseInOut2 = new Ease(t => t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f);
		}

		/// <summary>Camera frustum corner directions at the far plane, world space.</summary>
		public class Frustum
		{
			public Vector3[] FrustumVectors = new Vector3[4];
			public Vector3 TopLeft { get { return FrustumVectors[0]; } }
			public Vector3 TopRight { get { return FrustumVectors[1]; } }
			public Vector3 BottomRight { get { return FrustumVectors[2]; } }
			public Vector3 BottomLeft { get { return FrustumVectors[3]; } }

			public void CalcFrustumVectors(Camera cam)
			{
				float far = cam.farClipPlane;
				// fieldOfView is vertical. The vectors are offsets from the camera that reach the
				// far plane; they are not normalized.
				float halfH = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) * far;
				float halfW = halfH * cam.aspect;
				var tr = cam.transform;
				Vector3 fwd = tr.forward * far, up = tr.up * halfH, right = tr.right * halfW;
				// The order TL, TR, BR, BL must match the properties above.
				FrustumVectors[0] = fwd + up - right;
				FrustumVectors[1] = fwd + up + right;
				FrustumVectors[2] = fwd - up + right;
				FrustumVectors[3] = fwd - up - right;
			}
		}

		//--- model merge (headless: parts children move under the bone root)
		public static class ModelMerge
		{
			public static void DoMerge(GameObject src, GameObject boneRoot, bool isNoCombine)
			{
				// The children are copied into a list first, because reparenting while iterating a
				// Transform changes its child list.
				foreach (var part in children(src.transform))
				{
					// The bone root itself is skipped, so its own children stay where they are.
					if (part == boneRoot.transform) continue;
					foreach (var child in children(part))
						child.SetParent(boneRoot.transform, false);
				}
			}
		}

		public static class AcceComponentCombiner
		{
			public static void DoCombine(GameObject root, GameObject target, GameObject[] parts)
			{
				foreach (var part in parts)
				{
					if (null == part || part == target || part == root) continue;
					foreach (var child in children(part.transform))
						child.SetParent(target.transform, false);
				}
			}
		}

		static List<Transform> children(Transform t)
		{
			var list = new List<Transform>();
			foreach (Transform c in t) list.Add(c);
			return list;
		}

		//--- secure values (a value changed behind the setter is caught)
		public interface ISecureValue
		{
			bool CheckIllegal();
		}

		public static bool CheckCryptValueIllegal(List<ISecureValue> list)
		{
			bool illegal = false;
			// |= is used instead of ||, so CheckIllegal runs on every value instead of stopping at
			// the first hit.
			foreach (var v in list) illegal |= v.CheckIllegal();
			return illegal;
		}

		public class SecureParam<T> : ISecureValue
		{
			readonly SecureValue<T> m_Value;
			public SecureParam() : this(default(T)) { }
			public SecureParam(T val) { m_Value = new SecureValue<T>(val); }
			public T Param { get { return m_Value.Value; } set { m_Value.Value = value; } }
			public void Copy(SecureParam<T> src) { Param = src.Param; }
			/// <summary>True when the held value no longer matches its fingerprint.</summary>
			public bool CheckIllegal() { return !m_Value.UpdateSecurity(); }
		}

		public class CheckFloat : SecureParam<float> { public CheckFloat() { } public CheckFloat(float v) : base(v) { } }
		public class CheckInt : SecureParam<int> { public CheckInt() { } public CheckInt(int v) : base(v) { } }
		public class CheckUInt : SecureParam<uint> { public CheckUInt() { } public CheckUInt(uint v) : base(v) { } }
		public class CheckBool : SecureParam<bool> { public CheckBool() { } public CheckBool(bool v) : base(v) { } }
		public class CryptFloat : SecureParam<float> { public CryptFloat() { } public CryptFloat(float v) : base(v) { } }
		public class CryptInt : SecureParam<int> { public CryptInt() { } public CryptInt(int v) : base(v) { } }
	}
}
