/*
 * A step gimmick the character climbs over. It exposes inspector-set timing, step height,
 * front-check distance and climb time, and tells a character when to start the climb-over
 * animation.
 */
using UnityEngine;

namespace App
{
	public class GimmickClimbOver : GimmickBase
	{
		[Tooltip("位置まで補間する時間")]
		[SerializeField]
		private float revisionTime;
		[Tooltip("段差の高さ")]
		[SerializeField]
		private float stepHeight;
		[SerializeField]
		[Tooltip("段差の前方向のチェック距離")]
		private float checkFront = 0.5f;
		[SerializeField]
		[Tooltip("段差登る時間")]
		private float stepMoveTime = 0.3f;

		public float RevisionTime
		{
			get { return revisionTime; }
		}
		public float StepHeight
		{
			get { return stepHeight; }
		}
		public float CheckFront
		{
			get { return checkFront; }
		}
		public float StepMoveTime
		{
			get { return stepMoveTime; }
		}

		public override eGimmickType GetGimmickType()
		{
			return eGimmickType.CLIMB_OVER;
		}

		/// <summary>
		/// The vertical gap is checked against the inherited judgeHeight first, then the horizontal
		/// distance with y dropped. For example, with judgeHeight 0.5 and judgeRadius 1.5, a
		/// character 0.3 higher and 1.2 away gets GMK_CLIMB_OVER. Exactly judgeRadius away fails.
		/// </summary>
		public override AnimBase.eANIMNO judgeGimmick(CharacterCore chara)
		{
			float len = Mathf.Abs(chara.Position.y - transform.position.y);
			if (len > judgeHeight)
			{
				return AnimBase.eANIMNO.NONE;
			}
			Vector3 pos = chara.Position;
			pos.y = 0;
			Vector3 pos2 = transform.position;
			pos2.y = 0;
			len = Vector3.Distance(pos, pos2);
			if (len < judgeRadius)
			{
				return AnimBase.eANIMNO.GMK_CLIMB_OVER;
			}
			return AnimBase.eANIMNO.NONE;
		}
	}
}
