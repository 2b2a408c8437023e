/*
 * Fetches an asset bundle's bytes from a pack file through the PackFileManager singleton, yielding
 * LoaderError.None while the fetch runs, then builds the bundle from memory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlavan {
	// AssetBundleをパックファイルから読み込む版です.
	public class AssetBundleFromPackFile : AssetBundleResource {
		protected byte[] _binaryData;
	
	//-------------------------------------------------------------------------------
	// LoadProc.

		override protected IEnumerator _execBinaryLoad() {
			PackFileManager packMng = Singleton<PackFileManager>.GetInstance(true);
			byte[] data = null;
			// GroupId and BundleId together name the entry. A null result, such as from a failed
			// extraction, ends the load as NotFound.
			EnhancedEnumerator getter = packMng.GetDataFromFileId(this.GroupId, this.BundleId);
			while (getter.MoveNext()) {
				yield return LoaderError.None;
			}
			data = getter.Current as byte[];
			this._binaryData = data;
			if (this._binaryData == null) {
				// 展開失敗したらロードエラー.
				yield return new EndEnumerator(LoaderError.NotFound);
				yield break;	// エラーを返したらProcessEnumerator.MoveNext()がfalseを返し、死ぬ.
			}
			yield return new EndEnumerator(LoaderError.None);
		}

		override protected IEnumerator _createAssetBundle() {
			return _createFromMemory(this._binaryData);
		}

		override protected void onCreateAssetBundle(LoaderError error) {
			// Drops the bytes after creation regardless of the error value.
			this._binaryData = null;
		}

	}
}
