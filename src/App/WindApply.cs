/*
 * Registers this GameObject with the WindManager, retrying once per frame until an instance
 * exists, then ends the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace App
{
	public class WindApply : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			StartCoroutine (ApplyRegist ());
		}

		private IEnumerator ApplyRegist ()
		{
			while (true) {
				if (LocalSystem<WindManager>.Instance != null) {
					LocalSystem<WindManager>.Instance.AddWindApplyObj (gameObject);
					yield break;
				}
				// Waits one frame.
				yield return true;
			}
		}
	}
}
