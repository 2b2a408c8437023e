/*
 * Holds boolean input requests for a non-player character on top of BehaviourBase's state; Clear
 * resets them and Copy takes them from another behaviour. The Serializable attribute lets Unity
 * serialize the public fields.
 */
namespace App {
	using UnityEngine;

	/// <summary>
	/// プレイヤー以外の操作.
	/// </summary>
	[System.Serializable]
	public class NpcBehaviour : BehaviourBase {
		public bool m_Throw;        //!< ホールドキー投げ.
		public bool m_ThrowDown;    //!< ホールドキー下投げ.
		public bool m_NearThrow;    //!< 近距離投げ.
		public bool m_Radar;        //!< レーダー.
		public bool m_SRadar;       //!< 拡大レーダー.
		public bool m_Cancel;       //!< キャンセル.
		public bool m_Escape;       //!< 脱出.
		public bool m_GetReliefGoods;   //!< 物資回収.
		public bool m_Synthesize;       //!< 合成.

		//持ち物スキル.
		public bool m_Skill1;   //!< 持ち物スキル1.
		public bool m_Skill2;   //!< 持ち物スキル2.
		public bool m_Skill3;   //!< 持ち物スキル3.
		public bool m_Skill4;   //!< 持ち物スキル4.

		/// <summary>
		/// Calls base.Clear first so inherited state is reset too, then sets each of the thirteen
		/// flags to false.
		/// </summary>
		public override void Clear() {
			base.Clear();
			m_Throw = false;
			m_ThrowDown = false;
			m_NearThrow = false;
			m_Radar = false;
			m_SRadar = false;
			m_Cancel = false;
			m_Escape = false;
			m_GetReliefGoods = false;
			m_Synthesize = false;
			//持ち物スキルを初期化.
			m_Skill1 = false;
			m_Skill2 = false;
			m_Skill3 = false;
			m_Skill4 = false;
		}
		
		public override void Copy(BehaviourBase behav) {
			base.Copy(behav);
			// When behav is some other BehaviourBase type, the as cast gives null. Only the base
			// fields are then copied, and this class's flags keep their previous values.
			NpcBehaviour bev = behav as NpcBehaviour;
			if(bev == null) {
				return;
			}
			m_Throw = bev.m_Throw;
			m_ThrowDown = bev.m_ThrowDown;
			m_NearThrow = bev.m_NearThrow;
			m_Radar = bev.m_Radar;
			m_SRadar = bev.m_SRadar;
			m_Cancel = bev.m_Cancel;
			m_Escape = bev.m_Escape;
			m_GetReliefGoods = bev.m_GetReliefGoods;
			m_Synthesize = bev.m_Synthesize;
			//持ち物.
			m_Skill1 = bev.m_Skill1;
			m_Skill2 = bev.m_Skill2;
			m_Skill3 = bev.m_Skill3;
			m_Skill4 = bev.m_Skill4;
		}
	}
}
