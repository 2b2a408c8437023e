/*
 * Holds the per-rarity shop table for player units and two price calculations that read it. Both
 * use rare directly as an index into UnitPrm, so rare must be 0 to 6.
 */
using UnityEngine;

namespace App
{
	public class ShopDefine
	{
		// プレイヤーユニット割引テーブル
		public static readonly Unit[] UnitPrm = new Unit[]{
				default(Unit),
				new Unit(){	BuyLimNum = 100,	BuyPrice = 3,		MaxStockNum = 100},		// R
				new Unit(){	BuyLimNum = 100,	BuyPrice = 3,		MaxStockNum = 100},		// B
				new Unit(){	BuyLimNum = 50,		BuyPrice = 30,		MaxStockNum = 10},		// R+
				new Unit(){	BuyLimNum = 50,		BuyPrice = 30,		MaxStockNum = 10},		// B+
				new Unit(){	BuyLimNum = 20,		BuyPrice = 3000,	MaxStockNum = 2},		// E
				new Unit(){	BuyLimNum = 20,		BuyPrice = 3000,	MaxStockNum = 1},		// K
			};

		// プレイヤーユニットの購入価格計算
		public static int CalcUnitSumPrice(int rare, int buyCount)
		{
			// BuyPrice is passed as both of CommonDifference's first two arguments, together with
			// buyCount.
			return Utility.CommonDifference(UnitPrm[rare].BuyPrice, UnitPrm[rare].BuyPrice, buyCount);
		}

		// プレイヤーユニットを購入した際の支払い金額を計算する
		public static int CalcUnitBuyPrice(int rare, int buyCount)
		{
			// Flat price per unit: rare 3 with buyCount 4 gives 30 × 4 = 120.
			return UnitPrm[rare].BuyPrice * buyCount;
		}

		// プレイヤーユニット割引テーブルデータ
		public struct Unit
		{
			public	int		BuyLimNum;					//所持可能数
			public	int		BuyPrice;					//提供価格
			public	int		MaxStockNum;				//OptionItem最大在庫数
		}

	}
}
