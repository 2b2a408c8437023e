/*
 * Ties a master data accessor to one response type TData, reporting that type and decoding a given
 * record as TData, or returning null for null input.
 */
using System;

namespace Zenlavan
{
	public abstract class MasterDataAccess <TData> : MasterDataAccessBase
		where TData : Zenlavan.WebAPI.Response.MasterDataBase
	{
		protected MasterDataAccess () : base ()
		{
		}

		public override Type MasterDataType {
			get{ return typeof( TData ); }
		}
		
		public override EnhancedEnumerator DecodeMasterData( Zenlavan.WebAPI.Response.MasterDataBase cryptedData )
		{
			if( null == cryptedData ){
				return null;
			}
			
			return cryptedData.Decode<TData>();
		}
	}
}
