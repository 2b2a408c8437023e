/*
 * Faces the object toward the camera on the vertical axis only. It registers with the
 * BillboardManager once one exists and tracks whether its renderer is visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App {
	public class BillboardObj : MonoBehaviour {

		/// <summary>
		/// Starts true and changes only through the renderer visibility callbacks below.
		/// </summary>
		private bool mIsVisibled = true;
		public bool IsVisibled {
			get { return (this.mIsVisibled); }
		}

		//-------------------------------------
		private void Start() {
			StartCoroutine(ApplyRegist());
		}

		/// <summary>
		/// Retries each frame until the manager instance exists, then registers once and ends.
		/// </summary>
		private IEnumerator ApplyRegist ()
		{
			while (true) {
				if (LocalSystem<BillboardManager>.Instance != null) {
					LocalSystem<BillboardManager>.Instance.AddBillboardObj(this);
					break;
				}
				yield return true;
			}
			yield break;
		}

		private void OnBecameInvisible() {
			this.mIsVisibled = false;
		}

		private void OnBecameVisible() {
			this.mIsVisibled = true;
		}

		/// <summary>
		/// dir keeps only the height difference, so the target is (camera.x, own y, camera.z). The
		/// object turns about Y and never tilts.
		/// </summary>
		public void UpdateLookAt(Camera camera) {
			var dir = camera.transform.position - this.transform.position;
			dir.x = dir.z = 0;
			this.transform.LookAt(camera.transform.position - dir );
		}
	}
}
