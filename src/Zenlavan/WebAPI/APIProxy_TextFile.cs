/*
 * Loads text for API proxies, either from a file reached through FileManager or from a group in
 * PackFileManager. Each public loader wraps a coroutine that runs the byte read to its end, then
 * decodes the bytes with the chosen encoding. The result is the final value of the returned
 * iterator, and it is null when no bytes could be read. Subclasses can override either coroutine
 * to change how data is fetched.
 */
#define UNITY_EDITOR_LOG

using UnityEngine;
using LitJson;

using System.Text;
using System.Collections;

using AppDebug;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// テキストファイルを読み込み代理処理クラス
	/// </summary>
	public abstract class APIProxy_TextFile : APIProxyBase
	{
		/// <summary>
		/// Selects the decoder in getStringFromBytes: UTF8, or UTF16 as .NET's little-endian
		/// Encoding.Unicode.
		/// </summary>
		public enum TextEncoding
		{
			UTF8,
			UTF16,
		}

		/// <summary>
		/// ctor
		/// </summary>
		protected APIProxy_TextFile() : base()	{}

		/// <summary>
		/// テキストファイルを非同期で読み込み
		/// </summary>
		/// <param name="dataPath"></param>
		/// <param name="filePath"></param>
		/// <param name="encoding"></param>
		/// <param name="useWWW"></param>
		/// <returns></returns>
		public EnhancedEnumerator LoadTextFromFile(FileManager.DataPath dataPath, string filePath, TextEncoding encoding, bool? useWWW = null)
		{
			return this._LoadTextFromFile(dataPath, filePath, encoding, useWWW).AsEnhanced();
		}

		/// <summary>
		/// テキスト読み込みコルーチン
		/// </summary>
		protected virtual IEnumerator _LoadTextFromFile(FileManager.DataPath dataPath, string filePath, TextEncoding encoding, bool? useWWW = null)
		{
			// The byte read runs to completion here, one null yield per step, before its final
			// value is inspected.
			EnhancedEnumerator iterator = this.loadDataFromFile(dataPath, filePath, useWWW).AsEnhanced();
			while (iterator.MoveNext()) yield return null;

			byte[] data = iterator.Current as byte[];
			// A failed read gives null, not an empty string, so callers can test for either with
			// IsNullOrEmpty.
			if (data == null)
			{
				DebugLog.PrintWarningZenlavan("APIProxy : Can't load file `{0}`", filePath);
				yield return new EndEnumerator(null); yield break;
			}

			string text = this.getStringFromBytes(encoding, data);
			yield return new EndEnumerator(text);
		}

		/// <summary>
		/// パックファイルからテキストファイルを非同期で読み込み
		/// </summary>
		/// <param name="group"></param>
		/// <param name="fileId"></param>
		/// <param name="encoding"></param>
		/// <returns></returns>
		public EnhancedEnumerator LoadTextFromPackFile(string group, string fileId, TextEncoding encoding)
		{
			return this._LoadTextFromPackFile(group, fileId, encoding).AsEnhanced();
		}

		/// <summary>
		/// パックテキスト読み込みコルーチン
		/// </summary>
		protected virtual IEnumerator _LoadTextFromPackFile(string group, string fileId, TextEncoding encoding)
		{
			PackFileManager pfMng = Singleton<PackFileManager>.GetInstance();
			EnhancedEnumerator iterator = pfMng.GetDataFromFileId(group, fileId);
			while (iterator.MoveNext()) yield return null;

			byte[] data = iterator.Current as byte[];
			if (data == null)
			{
				DebugLog.PrintWarningZenlavan("APIProxy : Can't load file `{0}`", fileId);
				yield return new EndEnumerator(null); yield break;
			}

			string text = this.getStringFromBytes(encoding, data);
			yield return new EndEnumerator(text);
		}

		/// <summary>
		/// 指定パスから読み込みコールチン
		/// </summary>
		protected IEnumerator loadDataFromFile(FileManager.DataPath dataPath, string filePath, bool? useWWW)
		{
			// FileManager may fail to resolve the path; that ends the read with null, just as a
			// failed read does.
			FileHandle hFile = FileManager.CreateHandle(dataPath, filePath, useWWW);
			if (hFile == null)
			{
				yield return new EndEnumerator(null); yield break;
			}

			EnhancedEnumerator iterator = IOUtility.OpenReadCloseFileAsync(hFile);
			while (iterator.MoveNext()) yield return null;

			// The final value of the async read is passed on unchanged; callers cast it to byte[].
			yield return new EndEnumerator(iterator.Current);
		}

		protected string getStringFromBytes(TextEncoding encoding, byte[] bytes)
		{
			string text = string.Empty;
			// An encoding value not listed here leaves the text as string.Empty rather than null.
			switch (encoding)
			{
				case TextEncoding.UTF8:
					text = Encoding.UTF8.GetString(bytes);
					break;
				case TextEncoding.UTF16:
					text = Encoding.Unicode.GetString(bytes);
					break;
			}

			return text;
		}
	}
}
