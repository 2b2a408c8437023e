/*
 * Refers to a target character by unique id only, with -1 meaning no target. The character is
 * looked up through CharacterManager on every access, so the result reflects the manager's current
 * state. ChrTargetParam pairs such a reference with an arbitrary value.
 */
using System;
using UnityEngine;
using Zenlavan;

namespace App
{
	[Serializable]
	public class ChrTarget
	{
		public ChrTarget(){}
		public ChrTarget( CharacterCore target )
		{
			SetTarget( target );
		}
		public ChrTarget( int targetId )
		{
			mTargetId = targetId;
		}

		int mTargetId = -1;
		public int TargetId{ get{ return mTargetId;} }

		public CharacterCore Target
		{
			get {
				// A negative id returns null without querying the manager.
				if( mTargetId < 0 ) return null;
				return LocalSystem<CharacterManager>.Instance.GetCharacter( mTargetId );
			}
		}
		public GameObject TObj
		{
			get
			{
				if( Target == null ) return null;
				return Target.gameObject;
			}
		}
		// ターゲットの設定.
		public void SetTarget( CharacterCore chr )
		{
			if( chr == null )
			{
				ClearTarget();
				return;
			}
			mTargetId = chr.UniqueId;
		}
		// ターゲットの設定.
		public void SetTarget( int uniqueId )
		{
			// A negative id is ignored and the previous target is kept. Clearing needs ClearTarget
			// or SetTarget with null.
			if( uniqueId < 0 ) { return; }
			mTargetId = uniqueId;
		}

		// ターゲットをクリアする.
		public void ClearTarget()
		{
			mTargetId = -1;
		}

		// ターゲットの死亡確認(ターゲット消去オプション入り).
		public bool CheckDead( bool isRemove=true )
		{
			// A target the manager no longer returns counts as dead. With the default isRemove,
			// both dead and missing targets also clear the id.
			CharacterCore target = Target;
			if( target == null )
			{
				if( isRemove == true )
				{
					ClearTarget();
				}
				return true;
			}
			if( target.IsDead( false ) == true )
			{
				if( isRemove == true )
				{
					ClearTarget();
				}
				return true;
			}
			return false;
		}
	}
	// ターゲット付きのパラメーター.
	[Serializable]
	public class ChrTargetParam<T>
	{
		public ChrTarget m_ChrTarget;
		public T m_Param;

		public ChrTargetParam( ChrTarget tgt, T prm )
		{
			m_ChrTarget = tgt;
			m_Param = prm;
		}
	}
}
