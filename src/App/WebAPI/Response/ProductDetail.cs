/*
 * Serializable payment response shapes. ProductExData adds a type, generic integer and string
 * parameters and a date range to a product id. PaymentProductListEx attaches a count and an array
 * of these to PaymentProductList.
 */
using System;

using Zenlavan;
using Zenlavan.WebAPI;
using Zenlavan.WebAPI.Response;

namespace App.WebAPI.Response
{
	[Serializable]
	public class ProductExData
	{
		public string productId;
		public int type;
		public int iParam1;
		public int iParam2;
		public int iParam3;
		public int iParam4;
		public string sParam1;
		public string sParam2;
		public string sParam3;
		public string sParam4;
		public DateTimePHP startDate;
		public DateTimePHP endDate;
	}

	[Serializable]
	public class PaymentProductListEx : PaymentProductList
	{
		public int exDataNum;
		public ProductExData[] exDataList; // PaymentProductListのdataListと同じインデックスで対応
	}
}
