/*
 * Declares parameter classes derived from LocalParamBase that hold tuning values: home voice
 * intervals and a maximum order count, shop entry limits and price, and a voice-navigation entry
 * whose gender string is turned into an enum on demand.
 */
using UnityEngine;
using Zenlavan;

namespace App
{
	//=============================================================================
	/**
	*	拠点
	*/
	//=============================================================================
	public class HomeParam :LocalParamBase
	{
		public int operatorHustleVoice1;		//一つ目の発注ボイス間隔
		public int operatorHustleVoice2;		//二つ目の発注ボイス間隔
		public int operatorHustleVoice3;		//三つ目の発注ボイス間隔
		public int operatorPresentVoice1;		//一つ目のプレゼントボイス間隔
		public int operatorPresentVoice2;		//二つ目のプレゼントボイス間隔
		public int operatorCostumeVoice1;		//一つ目のコスチュームボイス間隔
		public int operatorCostumeVoice2;		//二つ目のコスチュームボイス間隔

		public int hustleMax;					//最大発注数
	}

	//=============================================================================
	/**
	*	ショップに出す物
	*/
	//=============================================================================
	public class ShopUnitParam :LocalParamBase
	{
		public int buyLimNum;	//買える回数
		public int buyPrice;	//値段
		public int maxStockNum;	//最大在庫数
	}
	//=============================================================================
	/**
	*	ボイスナビ
	*/
	//=============================================================================
	public class VoiceNavParam :LocalParamBase
	{
		public string gender;	//性別
		public string name;		//呼び名

		/// <summary>
		/// Backing value for EGender, which is only meaningful after the getter has run.
		/// </summary>
		ChrDefine.eGender m_EGender;
		bool m_EGenderInit = false;
		public ChrDefine.eGender EGender
		{
			get
			{
				// The cached value and its init flag are passed by reference, so
				// Utility.GetEnumParse can update them between calls; how an unparsable string is
				// handled is up to that helper.
				return App.Utility.GetEnumParse<ChrDefine.eGender>(gender, ref m_EGender, ref m_EGenderInit);
			}
		}
	}
}
