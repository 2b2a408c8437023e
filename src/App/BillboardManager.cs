/*
 * Each frame, turns every registered billboard toward the main camera. The camera is cached once
 * found, and frames are skipped while none exists. Destroyed entries are removed during the pass,
 * and hidden ones are left as they are.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App {
	public class BillboardManager : LocalSystem< BillboardManager >
	{
		[ SerializeField ]
		List<BillboardObj> mBillboardObjList = new List<BillboardObj>();

		Camera mCameraToLookAt;

		void Update()
		{
			if( mCameraToLookAt == null )
			{
				mCameraToLookAt = Camera.main;
				if( mCameraToLookAt == null )
				{
					return;
				}
			}

			for( var i = 0; i < mBillboardObjList.Count; ++i )
			{
				if( mBillboardObjList[ i ] == null )
				{
					// Decrementing i keeps the loop on the element that shifted into the removed
					// slot.
					mBillboardObjList.RemoveAt( i-- );
					continue;
				}
				if( !mBillboardObjList[i].IsVisibled ) continue;
				mBillboardObjList[ i ].UpdateLookAt( mCameraToLookAt );
			}
		}

		public void AddBillboardObj( BillboardObj obj )
		{
			mBillboardObjList.Add( obj );
		}
	}
}
