/*
 * Keeps four per-beam tallies (uses, conversions, damage and hits), each an int array with five
 * slots indexed by the integer value of BimDefine.eBimType. Every Add and Get checks the index
 * against its array, so a type outside 0–4 is ignored on add and reads as 0. Reset zeroes the
 * arrays in place without reallocating them.
 */
using UnityEngine;


namespace App
{
	//-------------------------------------------------------------
	// 戦闘記録
	//-------------------------------------------------------------
	[System.Serializable]
	public class ChrBimRecord
	{
		public ChrBimRecord()
		{
		}

		/// <summary>
		/// Five slots per array; a type whose integer value is 5 or above falls outside every
		/// array.
		/// </summary>
		private int[]	m_UsedCount		= new int[5];		//!< 各ビームの使用回数
		private int[]	m_ConvCount		= new int[5];		//!< 各ビームへの変置回数
		private int[]	m_TotalAddDmg	= new int[5];		//!< 各ビームの累積ダメージ量
		private int[]	m_TotalHit		= new int[5];		//!< 各ビームの累積ヒット回数
		
		/// <summary>
		/// num is not checked, so a negative value lowers the stored count.
		/// </summary>
		public void AddUsedCount( BimDefine.eBimType type, int num = 1 )
		{
			if(	0 > (int)type ) return;
			if( m_UsedCount.Length <= (int)type ) return;
			m_UsedCount[(int)type] += num;
		}

		public void AddConvCount( BimDefine.eBimType type, int num = 1 )
		{
			if(	0 > (int)type ) return;
			if( m_ConvCount.Length <= (int)type ) return;
			m_ConvCount[(int)type] += num;
		}

		/// <summary>
		/// Has no default amount, unlike the counting methods, since a damage value is always
		/// required.
		/// </summary>
		public void AddTotalAddDmg( BimDefine.eBimType type, int num )
		{
			if(	0 > (int)type ) return;
			if( m_TotalAddDmg.Length <= (int)type ) return;
			m_TotalAddDmg[(int)type] += num;
		}
		
		public void AddTotalHit( BimDefine.eBimType type, int num = 1 )
		{
			if(	0 > (int)type ) return;
			if( m_TotalHit.Length <= (int)type ) return;
			m_TotalHit[(int)type] += num;
		}
	
		/// <summary>
		/// Out-of-range types return 0, the same value an unused beam reads.
		/// </summary>
		public int GetUsedCount( BimDefine.eBimType type )
		{
			if(	0 > (int)type ) return 0;
			if( m_UsedCount.Length <= (int)type ) return 0;
			return m_UsedCount[(int)type];
		}

		public int GetConvCount( BimDefine.eBimType type )
		{
			if(	0 > (int)type ) return 0;
			if( m_ConvCount.Length <= (int)type ) return 0;
			return m_ConvCount[(int)type];
		}

		public int GetTotalAddDmg( BimDefine.eBimType type )
		{
			if(	0 > (int)type ) return 0;
			if( m_TotalAddDmg.Length <= (int)type ) return 0;
			return m_TotalAddDmg[(int)type];
		}
		
		public int GetTotalHit( BimDefine.eBimType type )
		{
			if(	0 > (int)type ) return 0;
			if( m_TotalHit.Length <= (int)type ) return 0;
			return m_TotalHit[(int)type];
		}

		/// <summary>
		/// Each array is zeroed in place with a loop over its own length.
		/// </summary>
		public void Reset()
		{
			for( int i = 0; i < m_UsedCount.Length; ++i ) m_UsedCount[i] = 0;
			for( int i = 0; i < m_ConvCount.Length; ++i ) m_ConvCount[i] = 0;
			for( int i = 0; i < m_TotalAddDmg.Length; ++i ) m_TotalAddDmg[i] = 0;
			for( int i = 0; i < m_TotalHit.Length; ++i ) m_TotalHit[i] = 0;
		}
	};
}
