/*
 * A ladder gimmick. It holds the rung count and spacing, the first-handrail offset, the blend time
 * and a linked end ladder. Its judgement starts either the climbing or the descending ladder
 * animation, depending on upLadder.
 */
using UnityEngine;

namespace App
{
	public class GimmickLadder : GimmickBase
	{
		[SerializeField]
		[Tooltip("最初の手すりまでの高さ")]
		public float YOffset;
		private float ZOffset = 0.35f;
		[Tooltip("位置まで補間する時間")]
		[SerializeField]
		private float revisionTime;
		[Tooltip("登りの梯子か?")]
		[SerializeField]
		private bool upLadder = true;
		[Tooltip("梯子の段数")]
		[SerializeField]
		private int stepNum;
		[Tooltip("梯子の段の長さ")]
		[SerializeField]
		private float between;
		[Tooltip("終点ギミックを登録")]
		[SerializeField]
		private GimmickLadder endLadder;

		public float RevisionTime
		{
			get { return revisionTime; }
		}
		public GimmickLadder EndLadder
		{
			get { return endLadder; }
		}
		public int StepNum
		{
			get { return stepNum; }
		}
		public float Between
		{
			get { return between; }
		}
		public bool UpLadder
		{
			get { return upLadder; }
		}

		public override eGimmickType GetGimmickType()
		{
			return eGimmickType.LADDER;
		}

		/// <summary>
		/// Uses the same checks as the step gimmicks: vertical gap within judgeHeight, then
		/// horizontal distance strictly below judgeRadius with y ignored. Once both pass, upLadder
		/// alone picks the start animation, so a descending ladder must have upLadder cleared in
		/// the inspector.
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
				if (upLadder)
				{
					return AnimBase.eANIMNO.GMK_LADDER_START;
				}
				else
				{
					return AnimBase.eANIMNO.GMK_LADDER_DOWNSTART;
				}
			}
			return AnimBase.eANIMNO.NONE;
		}
	}
}
