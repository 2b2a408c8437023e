/*
 * Holds up to BIM_MAX (8) BimParam entries in insertion order. Add silently ignores entries past
 * that cap. GetBimParam logs a warning and returns null for an index past the end.
 */
using System.Collections.Generic;

namespace App{
	public class Pouch{

		public static readonly int BIM_MAX = 8;
		List<BimParam> mBimParamList = new List<BimParam>();

		/// <summary>
		/// 球抜いてきた
		/// </summary>
		public BimParam GetBimParam( int index ){
			if(mBimParamList.Count > index)
				return mBimParamList[index];
			
			AppDebug.Debug.LogWarning( "array over!!" );
			return null;
		}
		public int GetBimNum(){ return mBimParamList.Count; }
		
		public void Add(BimParam bim){
			if( mBimParamList.Count < BIM_MAX )
				mBimParamList.Add( bim );
		}
		public void Clear(){ mBimParamList.Clear(); }
		public void Remove(BimParam bim){
			mBimParamList.Remove(bim);
		}

	}

}
