/*
 * Takes an asset bundle's bytes directly from _exParam instead of loading them, then builds the
 * bundle from memory; the load step finishes on its first step with no waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlavan {
	// AssetBundleを直接バイトデータから読むバージョンです.
	public class AssetBundleFromMemory : AssetBundleResource {
		protected byte[] _binaryData;
	
	//-------------------------------------------------------------------------------
	// LoadProc.

		override protected IEnumerator _execBinaryLoad() {
			// Any _exParam that is not a byte array, including null, ends the load as NotFound.
			this._binaryData = this._exParam as byte[];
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
			this._binaryData = null;
		}

	}
}
