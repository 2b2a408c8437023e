/*
 * Loads an asset bundle's raw bytes from local storage as a coroutine, then builds the bundle from
 * those bytes in memory. With no GroupId, BundleId is looked up in the FileManager working area.
 * Otherwise GroupId is parsed as a FileManager.DataPath and the file is opened there. Each wait
 * yields LoaderError.None, and the outcome is yielded wrapped in an EndEnumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlavan {

	// AssetBundleをFileManagerから読み込む版です.
	public class AssetBundleFromFile : AssetBundleResource {
		/// <summary>
		/// Filled by _execBinaryLoad, read by _createAssetBundle, and cleared by
		/// onCreateAssetBundle.
		/// </summary>
		protected byte[] _binaryData;
	
	//-------------------------------------------------------------------------------
	// LoadProc.

		override protected IEnumerator _execBinaryLoad() {
			FileHandle file = null;
			if (string.IsNullOrEmpty(this.GroupId)) {
				// グループ指定なしなら、FileManagerの作業領域にあるアセットバンドルを探します.
				file = FileManager.CreateFileHandle(this.BundleId);
				if (file.Exists) {
					EnhancedEnumerator openEnum = file.OpenAsync(FileHandle.Access.ReadOnly);
					while (openEnum.MoveNext()) {
						yield return LoaderError.None;
					}
					if (!(openEnum.Current as bool? ?? false)) {
						// 失敗したらロードエラー.
						yield return new EndEnumerator(LoaderError.NotFound);
						yield break;	// エラーを返したらProcessEnumerator.MoveNext()がfalseを返し、死ぬ.
					}
				}
			} else {
				// グループ指定ありなら、任意のディレクトリ内にあるアセットバンドルを探します.
				object fileMgrPath = null;
				try {
					// Enum.Parse throws for a GroupId that does not parse as a DataPath. The catch
					// leaves fileMgrPath null, so the load ends as NotFound below.
					fileMgrPath = Enum.Parse(typeof(FileManager.DataPath), this.GroupId);
				}
				catch (Exception e) {
					AppDebug.DebugLog.PrintErrorZenlavan(e.ToString());
				}
				if (fileMgrPath != null) {
					EnhancedEnumerator openEnum = FileManager.OpenFileAsync((FileManager.DataPath)fileMgrPath, this.BundleId, FileHandle.Access.ReadOnly, null);
					while (openEnum.MoveNext()) {
						yield return LoaderError.None;
					}
					// The open call's final value is expected to be the opened handle; anything
					// else leaves file null.
					file = (openEnum.Current) as FileHandle;
				}
			}
			if (file == null) {
				// 失敗したらロードエラー.
				yield return new EndEnumerator(LoaderError.NotFound);
				yield break;	// エラーを返したらProcessEnumerator.MoveNext()がfalseを返し、死ぬ.
			}
			EnhancedEnumerator readEnum = file.ReadAsync();
			while (readEnum.MoveNext()) {
				yield return LoaderError.None;
			}
			this._binaryData = readEnum.Current as byte[];
			// The handle is closed before the data check, so it is closed even when the read
			// produced no bytes.
			EnhancedEnumerator closeEnum = file.CloseAsync();
			while (closeEnum.MoveNext()) {
				yield return LoaderError.None;
			}
			if (this._binaryData == null) {
				// 失敗したらロードエラー.
				yield return new EndEnumerator(LoaderError.NotFound);
				yield break;	// エラーを返したらProcessEnumerator.MoveNext()がfalseを返し、死ぬ.
			}
			yield return new EndEnumerator(LoaderError.None);
		}

		override protected IEnumerator _createAssetBundle() {
			return _createFromMemory(this._binaryData);
		}

		override protected void onCreateAssetBundle(LoaderError error) {
			// Clears the buffer after creation whether or not it succeeded, so this object no
			// longer holds the bytes.
			this._binaryData = null;
		}

	}
}
