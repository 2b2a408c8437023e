using System;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Collections.Generic;

using UnityEngine;

namespace Zenlavan
{
	//-----------------------------------------------------------------------
	/// <summary>
	///		共通処理.
	/// </summary>
	public class CommonUtility
	{
		//-----------------------------------------------------------------------
		/// <summary>
		///		Idle 状態設定用 Cache Map.
		/// </summary>
		private static Dictionary<string, int> IdleTimerDisabledMap = new Dictionary<string, int>();
		//-----------------------------------------------------------------------
		/// <summary>
		///		Idle 状態追加処理.
		/// </summary>
		/// <param name="id"> 指定ID. </param>
		/// <param name="disabled"> Disable にするか. </param>
		public static void IdleTimerDisabledWithId(string id, bool disabled)
        {
			// The map acts as a set of IDs; the value stored is never used.
			if( IdleTimerDisabledMap.ContainsKey(id))
            {
				// Re-disabling an ID already present does nothing, and re-enabling removes it;
				// sleep is allowed again only when the last ID goes.
				if (!disabled)
				{
					IdleTimerDisabledMap.Remove(id);
					if (0 == IdleTimerDisabledMap.Count)
					{
						PluginInterface.IdleTimerDisabled(false);
					}
				}
				return;
			}
			if( !disabled)
            {
				return;
            }
			// The plugin is called only on the change from no IDs to one, not once per ID.
			if(0 == IdleTimerDisabledMap.Count)
            {
				PluginInterface.IdleTimerDisabled(true);
			}
			IdleTimerDisabledMap.Add(id, 0);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Idle Map の全クリア.
		/// </summary>
		public static void ClearAllIdleTimerDisabled()
		{
			// This drops every ID at once and allows sleep regardless of who asked to keep the
			// screen on.
			IdleTimerDisabledMap.Clear();
			PluginInterface.IdleTimerDisabled(false);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		パラメータのデコード文字列処理.
		/// </summary>
		/// <param name="paramStr"> パラメータ文字列. </param>
		/// <param name="delimiter_Split"> 分割文字. </param>
		/// <param name="delimiter_Param"> パラメータ分割文字. </param>
		/// <returns> 解析したデータ文字列. </returns>
		public static Dictionary<string, string> DecodeGeneralStrOptionParam( string paramStr, char delimiter_Split = '|', char delimiter_Param = '=')
        {
			var result = new Dictionary<string, string>();
			if( null == paramStr || string.Empty == paramStr)
            {
				return result;
			}
			var strs = paramStr.Split(delimiter_Split);
			foreach( var str in strs)
            {
				// A piece without the parameter delimiter becomes a key with an empty value; text
				// after a second delimiter is dropped. Example: "a=1|b|c=2=3" gives a→"1", b→"",
				// c→"2".
				var paramStrs = str.Split(delimiter_Param);

				var key = paramStrs[0].Trim();
				var val = string.Empty;
				if( 2 <= paramStrs.Length)
                {
					val = paramStrs[1].Trim();
				}

				// A repeated key keeps the last value and logs a warning.
				if( result.ContainsKey(key))
                {
					result[key] = val;
					AppDebug.DebugLog.PrintWarningZenlavan("decodeGeneralStrOptionParam overwrite key[" + key + "] value[" + val + "]");
				}
				else
                {
					result.Add(key, val);
				}
            }

			return result;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Dictionary 値を Int にする処理.
		/// </summary>
		/// <param name="before"> 変換前. </param>
		/// <returns> 変換後. </returns>
		public static Dictionary<string, int> DictionaryValueToInt(Dictionary<string, string> before)
        {
			var after = new Dictionary<string, int>();
			foreach( var key in before.Keys)
            {
				var str = before[key];
				int num = 0;
				try
                {
					// Values that fail to convert are logged and left out of the result rather
					// than stored as zero.
					num = System.Convert.ToInt32(str);
				}
				catch(System.Exception e)
                {
					AppDebug.DebugLog.PrintErrorZenlavan(e.ToString());
					continue;
                }
				after.Add(key, num);
			}
			return after;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Dictionary 値を Float にする処理.
		/// </summary>
		/// <param name="before"> 変換前. </param>
		/// <returns> 変換後. </returns>
		public static Dictionary<string, float> DictionaryValueToFloat(Dictionary<string, string> before)
        {
			var after = new Dictionary<string, float>();
			foreach( var key in before.Keys)
            {
				var str = before[key];
				float num = 0.0f;
				try
                {
					num = System.Convert.ToSingle(str);
				}
				catch(System.Exception e)
                {
					AppDebug.DebugLog.PrintErrorZenlavan(e.ToString());
					continue;
                }
				after.Add(key, num);
			}
			return after;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Md5 文字列生成処理.
		/// </summary>
		/// <param name="data"> 変換元の Byte 配列.  </param>
		/// <param name="size"> 変換元の Size. </param>
		/// <returns> 変換後の文字列. </returns>
		public static string MakeMD5String(byte[] data, int size = 0)
		{
			return PluginInterface.CalcMD5(data, size);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Md5 生成処理.
		/// </summary>
		/// <param name="data"> 変換元 Byte 配列. </param>
		/// <param name="offset"> 変換元のオフセット. </param>
		/// <param name="size"> 変換元の Size. </param>
		/// <returns> 変換結果の配列. </returns>
		public static byte[] MakeMD5Bytes(byte[] data, int offset = 0, int size = 0)
		{
			// A size of zero or less means hashing from the offset to the end of the array.
			if (0 >= size)
			{
				size = data.Length - offset;
			}
			// The provider is taken from the pool and given back when the using block ends, even
			// on the early return.
			using(var autoRelease = CacheUtility.GetCache_MD5Provider())
            {
				return autoRelease.Value.ComputeHash(data, offset, size);
			}
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Md5 生成処理.
		/// </summary>
		/// <param name="stream"> ファイルストリーム. </param>
		/// <returns> 変換結果の配列. </returns>
		public static byte[] MakeMD5Bytes(Stream stream)
        {
			using( var autoRelease = CacheUtility.GetCache_MD5Provider())
			{
				return autoRelease.Value.ComputeHash(stream);
			}
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		バイナリフォーマッタを使っての Serialize 処理.
		/// </summary>
		/// <param name="stream"> 格納するメモリストリーム. </param>
		/// <param name="graph"> シリアライズ対象. </param>
		/// <returns> 処理が成功したら true. それ以外は false. </returns>
		public static bool BinaryFormatterSerialize(Stream stream, System.Object graph)
        {
			using( var autoRelease = CacheUtility.GetCache_BinaryFormatter())
            {
				var bf = autoRelease.Value;
				try
				{
					bf.Serialize(stream, graph);
					return true;
				}
				catch (SerializationException e)
				{
					AppDebug.DebugLog.PrintExceptionZenlavan(e);
				}
				return false;
			}
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		バイナリフォーマッタを使っての Deserialize 処理.
		/// </summary>
		/// <param name="stream"> Deserialize 対象の Stream. </param>
		/// <returns> Deserialzie した結果のデータ. 失敗時は nul. </returns>
		public static object BinaryFormatterDeserialize(Stream stream)
		{
			using( var autoRelease = CacheUtility.GetCache_BinaryFormatter())
            {
				var bf = autoRelease.Value;
				try
				{
					return bf.Deserialize(stream);
				}
				catch(SerializationException e)
                {
					AppDebug.DebugLog.PrintExceptionZenlavan(e);
                }
				return null;
			}
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		NEW した UTF8 の XmlDocument.
		///		（DocType の読み込みで外部 DTD を XmlResolver が読みに行き通信できない場合に怒られる為）.
		/// </summary>
		/// <returns> UTF8 の XmlDocument. </returns>
		public static XmlDocument newXmlDocument()
		{
			// With no resolver, external DTDs named in a DocType are not fetched, so loading works
			// without network access.
			return new XmlDocument() { XmlResolver = null };
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		NGUI上の UILabel の指定部分のテキスト幅取得処理.
		///		NGUI上では改行コードを使わず[br]を使用する.
		///		改行コードを使用してしまうと正確な幅を見る事が出来ない.
		/// </summary>
		/// <param name="label"> 対象の UILabel. </param>
		/// <returns> テキスト幅. </returns>
		public static float GetTextWidth(UILabel label)
        {
			float scale;
			return GetTextWidthIn(label, out scale);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		NGUI上の UILabel の指定部分のテキスト幅取得処理.
		///		NGUI上では改行コードを使わず[br]を使用する.
		///		改行コードを使用してしまうと正確な幅を見る事が出来ない.
		/// </summary>
		/// <param name="label"> 対象の UILabel. </param>
		/// <param name="scale"> Label にかかる scale 値. 戻り値として返ってくる. </param>
		/// <returns> テキスト幅. </returns>
		private static float GetTextWidthIn(UILabel label, out float scale)
		{
			var mat = label.bitmapFont.bmFont;
			// A charSize of zero or less falls back to a scale of 1 to avoid dividing by zero.
			scale = (0 < mat.charSize) ? 1.0f / mat.charSize : 1.0f;
			var trans = label.transform;
			var size = NGUIText.CalculatePrintedSize(label.text) / scale;
			// Example: charSize 20 gives scale 0.05; a printed width of 10 becomes 200, and with
			// localScale.x 20 the result is 200 × 20 / 20 = 200.
			return size.x * ((0 < mat.charSize) ? trans.localScale.x / mat.charSize : 1.0f);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		NGUI上の UILabel の指定部分のテキスト幅が引数指定の幅以下になるように調整する処理.
		///		NGUI上では改行コードを使わず[br]を使用する.
		///		改行コードを使用してしまうと正確な幅を見る事が出来ない.
		/// </summary>
		/// <param name="label"> 対象の UILabel. </param>
		/// <param name="width"> 調整後の上限幅. </param>
		/// <returns> 設定した Scale 値. </returns>
		public static float AdjustTextWidth(UILabel label, float width)
        {
			var trans = label.transform;
			float scale;
			var measuredWidth = GetTextWidthIn(label, out scale);
			scale = 1.0f;
			// The label is only ever shrunk, never enlarged. Example: measured 300 against width
			// 240 multiplies localScale by 0.8.
			if(measuredWidth > width)
            {
				scale = width / measuredWidth;
				trans.localScale = trans.localScale * scale;
            }
			return scale;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		指定の型のコンポーネントで指定のコンポーネント以外のあったらオブジェクトを破棄する処理.
		/// </summary>
		/// <typeparam name="T"> コンポーネントの型. </typeparam>
		/// <param name="exclusiveBehaviour"> このコンポーネントが存在するのなら残しておくコンポーネント. </param>
		public static void DestroyDuplicatedBehaviour<T>(MonoBehaviour exclusiveBehaviour) where T : MonoBehaviour
        {
			var objs = UnityEngine.Object.FindObjectsOfType<T>();
			foreach (var item in objs)
			{
				// Only the given component is kept; every other instance has its whole GameObject
				// destroyed.
				if ( item == exclusiveBehaviour)
                {
					continue;
                }
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		指定の型のコンポーネントで指定のコンポーネント以外のあったらオブジェクトを破棄する処理.
		/// </summary>
		/// <param name="type"> コンポーネントの型. </param>
		/// <param name="exclusiveBehaviour"> このコンポーネントが存在するのなら残しておくコンポーネント. </param>
		public static void DestroyDuplicatedBehaviour(Type type, MonoBehaviour exclusiveBehaviour)
        {
			var objs = UnityEngine.Object.FindObjectsOfType(type);
			foreach (var item in objs)
			{
				if ( item == exclusiveBehaviour)
                {
					continue;
                }
				var mb = item as MonoBehaviour;
				if( null == mb)
                {
					continue;
                }
				UnityEngine.Object.Destroy(mb.gameObject);
			}
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		GameObject をパス指定の Scene 階層に配置する処理.
		/// </summary>
		/// <param name="pathName"> GameObject の配置 path. </param>
		/// <param name="separator"> GameObject 名の区切り文字. </param>
		/// <param name="createAllList"> 作成した GameObject を格納する LinkedList. </param>
		/// <returns> 末端の GameObject. </returns>
		public static UnityEngine.GameObject GetCreateGameObjectPath(string pathName, string separator, out LinkedList<UnityEngine.GameObject> createAllList)
		{
			// list を生成.
			createAllList = new LinkedList<UnityEngine.GameObject>();

			// パスを区切った文字で分割する.
			var strArray = pathName.Split(new string [] { separator }, System.StringSplitOptions.None);

			// 末端の GameObject.
			UnityEngine.GameObject gameObject = null;
			// パスの数だけループさせる.
			foreach( var objName in strArray)
			{
				// The first path element is looked up among root objects only, hence the leading
				// "/".
				if (null == gameObject)
				{
					// gameObject が null の時は 階層1
					gameObject = UnityEngine.GameObject.Find("/" + objName);
					if (null != gameObject)
					{
						// オブジェクトを発見したらコンテニュー
						continue;
					}
				}
				else
				{
					// gameObject が null でない時は 階層2
					var child = gameObject.transform.FindChild(objName);
					if (null != child)
					{
						// 子要素を発見すれば下層に進んで　コンティニュー
						gameObject = child.gameObject;
						continue;
					}
				}

				// ターゲットのオブジェクトがなかったのでゲームオブジェクトを生成する.
				var item = new UnityEngine.GameObject(objName);
				// Objects that already existed are not added; the list holds only newly made ones,
				// in creation order.
				if( null != createAllList)
				{
					createAllList.AddLast(item);
				}

				if (null != gameObject)
				{
					// When even the root element is missing, it is created at the scene root with
					// no parent.
					item.transform.SetParent(gameObject.transform);
				}
				gameObject = item;

			}
			return gameObject;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		指定参照が UnityEngine 上で null なのかどうか.
		/// </summary>
		/// <param name="target"> 対象のオブジェクト参照. </param>
		/// <returns> null の際は true. それ以外は false. </returns>
		public static bool IsNullObject(System.Object target)
        {
			if( target is UnityEngine.Object)
            {
				// Unity objects that have been destroyed compare equal to null through Unity's
				// overloaded operator, unlike a plain reference check.
				return (UnityEngine.Object)null == target as UnityEngine.Object;
			}
			return null == target;
        }
		//-----------------------------------------------------------------------
		/// <summary>
		///		Byte 配列を比較する処理.
		///		UnityEditor 上で IComparable テンポラリファイルが作成されて発生するエラーの回避の為.
		///		Delegate などでオーバーロードを作成しようとした時にテンポラリファイルが作成される.
		///		複数のアセンブリを使用する場合がないのなら UnityEngine.Mathf クラスなどを使用すること.
		/// </summary>
		/// <param name="x"> 比較する対象. </param>
		/// <param name="offsetX"> 比較対象の offset. </param>
		/// <param name="y"> 比較する対象. </param>
		/// <param name="offsetY"> 比較対象の offset. </param>
		/// <param name="size"> 比較するサイズ. </param>
		/// <returns> 小さかったら負の値。大きかったら正の値。一緒なら 0. </returns>
		public static int BytesCompare(byte[] x, int offsetX, byte[] y, int offsetY, int size)
		{
			// A null array sorts before any non-null array, and two nulls are equal.
			if (x == null)
			{
				if (y == null)
				{
					return 0;
				}
				return -1;
			}
			if ( y == null)
            {
				if (x == null)
				{
					return 0;
				}
				return 1;
			}

			// If either range is shorter than size, a result is returned before any bytes are
			// compared.
			if ( x.Length - offsetX < size)
            {
				return -1;
            }

			if( y.Length - offsetY < size)
            {
				return 1;
			}

			for(int i = 0;i < size;i++)
            {
				if( x[i + offsetX] != y[i + offsetY])
                {
					// The difference of the first unequal bytes gives the sign, e.g. 0x10 against
					// 0x30 returns -32.
					return x[i + offsetX] - y[i + offsetY];
				}
            }

			return 0;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Byte 配列を比較する処理.
		///		<see cref="BytesCompare(byte[], int, byte[], int, int)"/>を参照.
		/// </summary>
		/// <param name="x"> 比較する対象. </param>
		/// <param name="y"> 比較する対象. </param>
		/// <returns> 小さかったら負の値。大きかったら正の値。一緒なら 0. </returns>
		public static int BytesCompare(byte[] x, byte[] y)
        {
			if (x == null)
			{
				if (y == null)
				{
					return 0;
				}
				return -1;
			}
			if (y == null)
			{
				if (x == null)
				{
					return 0;
				}
				return 1;
			}
			var xLen = x.Length;
			var yLen = y.Length;
			// Arrays of different length are ordered by length before content, so {9} sorts before
			// {0,0}.
			if( xLen < yLen)
            {
				return -1;
			}
			if( xLen > yLen)
            {
				return 1;
			}
			for (int i = 0; i < xLen; i++)
			{
				if (x[i] != y[i])
				{
					return x[i] - y[i];
				}
			}

			return 0;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		通常の AssetBundle 形式のバイナリではない生の AssetBundle か確認をする.
		/// </summary>
		/// <param name="bytes"> 確認対象のバイナリ. </param>
		/// <returns> 生の AssetBundle 形式の時は true. それ以外は false. </returns>
		public static bool CheckRawAssetBandleBinary(byte[] bytes)
        {
			//----------------------------
			// 最低バイト数も満たしていない
			//----------------------------
			if (9 > bytes.Length)
			{
				return false;
			}
			//----------------------------
			// Unity で始まるか？
			//----------------------------
			byte[] ASSETBUNDLE_FILE_HEADER_STRING = new byte[] { (byte)'U', (byte)'n', (byte)'i', (byte)'t', (byte)'y' };
			for (int i = 0; i < ASSETBUNDLE_FILE_HEADER_STRING.Length; ++i)
			{
				if (ASSETBUNDLE_FILE_HEADER_STRING[i] != bytes[i])
				{
					return false;
				}
			}
			//----------------------------
			// ヘッダ直後（5バイト目以降）を比べる
			//----------------------------
			byte[] TITLE_00 =
			{
				(byte)'F',
				(byte)'S',
				(byte)'\0'
			};
			byte[] TITLE_01 =
			{
				(byte)'R',
				(byte)'a',
				(byte)'w',
				(byte)'\0'
			};
			byte[] TITLE_02 =
			{
				(byte)'W',
				(byte)'e',
				(byte)'b',
				(byte)'\0'
			};
			byte[][] TITLES =
			{
				TITLE_00,
				TITLE_01,
				TITLE_02
			};
			var headerSize = ASSETBUNDLE_FILE_HEADER_STRING.Length;
			foreach (var title in TITLES)
			{
				bool outloop = false;
				for (int i = 0; i < title.Length; ++i)
				{
					// Suffixes are compared right after the header, at offset 5; the nine-byte
					// minimum keeps this inside the array.
					if (title[i] != bytes[i + headerSize])
					{
						outloop = true;
						break;
					}
				}
				if (outloop)
				{
					continue;
				}
				return true;
			}
			return false;
		}
        //-----------------------------------------------------------------------
        /// <summary>
        ///		最上位 Scene 上の GameObject を検索する処理.
        /// </summary>
        public static GameObject[] FindRootObject()
        {
            return Array.FindAll(UnityEngine.Object.FindObjectsOfType<GameObject>(), (item) =>
            {
                // Objects without a parent are the scene roots; FindObjectsOfType returns only
                // active objects.
                return null == item.transform.parent;
            });
        }
	}
}
