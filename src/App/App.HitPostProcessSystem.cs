/*
 * Runs a collision pass every LateUpdate over CollisionManager's lists, pairing each CollisionDef
 * entry with each CollisionAtk entry. When a pair's shapes overlap, OnRegistHitNode is sent to the
 * CollisionAtk entry's owner, which is recorded as mAtkColInfo in the shared mHitInfo. Nodes
 * passed to AddHitNode after the start-of-pass clear are merged by owner pair, sorted by priority,
 * and their callbacks run. Finally CollisionManager's checked owners are cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.EventSystems;


namespace App
{
	public class HitPostProcessSystem : LocalSystem<HitPostProcessSystem>
	{
		/// <summary>
		/// ヒット情報ノードを追加する。
		/// </summary>
		/// <param name="caller">拡張メソッドExecuteEvents.Execute&lt;T&gt;の第一引数に指定する。</param>
		/// <param name="hitInfo">当たり情報。</param>
		/// <param name="priority">優先順位,数値が高いほど優先される。</param>
		/// <param name="callback">拡張メソッドExecuteEvents.Execute&lt;T&gt;の第三引数に指定する。</param>
		public void AddHitNode(GameObject caller, HitInfo hitInfo, int priority, ExecuteEvents.EventFunction<IHitMessage> callback)
		{
			// Nodes are only appended here. Nodes for the same owner pair are merged later by
			// MergeSortHitNode, and the list is cleared at the start of each pass.
			HitNode node = new HitNode();
			node.mCaller = caller;
			node.mHitInfo = hitInfo;
			node.mPriority = priority;
			node.mCallback = callback;

			mHitNodeList.Add(node);
		}

		/// <summary>
		/// 投下処理にて、衝突情報ノードを生成し、優先順位に従い反映するコールバックを実行させるクラス。
		/// </summary>
		public class HitNode
		{
			public GameObject mCaller;
			public HitInfo mHitInfo;
			public int mPriority;
			public ExecuteEvents.EventFunction<IHitMessage> mCallback;

			public bool IsSame(HitNode node)
			{
				// Two nodes count as the same when both the attack-side and defence-side owners
				// match, whatever their shapes or callbacks.
				return mHitInfo.mAtkColInfo.m_Owner == node.mHitInfo.mAtkColInfo.m_Owner
					&& mHitInfo.mDefColInfo.m_Owner == node.mHitInfo.mDefColInfo.m_Owner;
			}
		}

		/// <summary>
		/// 衝突情報リスト。
		/// </summary>
		private List<HitNode> mHitNodeList = new List<HitNode>();

		/// <summary>
		/// Scratch values reused by every check in a pass and overwritten on each hit.
		/// </summary>
		private AppCollision.HIT_RESULT mHitResult = new AppCollision.HIT_RESULT();
		private HitInfo mHitInfo = new HitInfo();
		


		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void LateUpdate()
		{
			ExecSolveCollision();
		}

		private void ExecSolveCollision()
		{
			if (CollisionManager.Instance == null)
			{
				return;
			}

			// Clearing before any hit is reported limits the node list to hits from this pass.
			mHitNodeList.Clear();

			for (int i = 0; i < CollisionManager.Instance.CollisionDef.Count; i++)
			{
				CollisionManager.CollisionList atkList = CollisionManager.Instance.CollisionDef[i];

				for (int j = 0; j < atkList.m_List.Count; j++)
				{
					CollisionInfo atkInfo = atkList.m_List[j];
					if (atkInfo.m_Owner == null)
					{
						continue;
					}

					for (int k = 0; k < CollisionManager.Instance.CollisionAtk.Count; k++)
					{
						CollisionManager.CollisionList defList = CollisionManager.Instance.CollisionAtk[k];

						for (int l = 0; l < defList.m_List.Count; l++)
						{
							CollisionInfo defInfo = defList.m_List[l];
							// Entries without an owner, and CollisionAtk entries without an
							// enabled m_AtkCtrl, take part in no check.
							if (defInfo.m_Owner == null)
							{
								continue;
							}

							if (defInfo.m_AtkCtrl == null
								|| !defInfo.m_AtkCtrl.IsEnable())
							{
								continue;
							}

							//攻撃判定のグループが設定されていて、同じグループの時は判定を行わない
							//攻撃判定のグループIDが-1の場合はすべて判定を行う
							if (atkInfo.m_Group >= 0
								&& defInfo.m_Group >= 0)
							{
								// Groups only exclude a pair when both are set: groups 2 and 2
								// skip the pair, while -1 and 2, or 3 and 2, are checked.
								if (atkInfo.m_Group == defInfo.m_Group)
								{
									continue;
								}
							}

							// Shape pairs are tried in a fixed order: capsule–capsule,
							// sphere–capsule, sphere–sphere, capsule–sphere. The first hit breaks
							// out of the loop over this CollisionAtk list, so its remaining
							// entries are skipped for this CollisionDef entry.
							if (defInfo.m_Capsule != null
								&& atkInfo.m_Capsule != null
								)
							{
								if (ExecSolveCapsuleVsCapsule(defInfo, atkInfo, defInfo.m_Capsule, atkInfo.m_Capsule))
								{
									break;
								}
							}

							if (defInfo.m_Capsule != null
								&& atkInfo.m_Sphere != null)
							{
								if (ExecSolveSphereVsCapsule(defInfo, atkInfo, atkInfo.m_Sphere, defInfo.m_Capsule))
								{
									break;
								}
							}

							if (defInfo.m_Sphere != null
								&& atkInfo.m_Sphere != null)
							{
								if (ExecSolveSphereVsSphere(defInfo, atkInfo, defInfo.m_Sphere, atkInfo.m_Sphere))
								{
									break;
								}
							}

							if (defInfo.m_Sphere != null
								&& atkInfo.m_Capsule != null
								)
							{
								if (ExecSolveSphereVsCapsule(defInfo, atkInfo, defInfo.m_Sphere, atkInfo.m_Capsule))
								{
									break;
								}
							}
						}
					}
				}
			}

			UpdateHitNode();

			// 当たり判定を検査した対象を登録解除。
			CollisionManager.Instance.ClearCheckOwnerAll();
		}



		private bool ExecSolveCapsuleVsCapsule(
			CollisionInfo atkInfo,										// 攻撃者
			CollisionInfo defInfo,										// 被攻撃者
			List<AppCollision.GeomCapsule> list1,						// 被攻撃者カプセル判定リスト
			List<AppCollision.GeomCapsule> list2)						// 攻撃者カプセル判定リスト
		{
			for (int i = 0; i < list1.Count; i++)
			{
				var col1 = list1[i];
				for (int j = 0; j < list2.Count; j++)
				{
					var col2 = list2[j];

					// Every shape on one side is tested against every shape on the other. Only the
					// first overlapping pair is reported before returning true, so each call
					// reports at most one hit.
					if (AppCollision.CheckCapsule(ref mHitResult, col1, col2))
					{
						//新システム（Node登録）
						mHitInfo.mAtkColInfo = atkInfo;
						mHitInfo.mDefColInfo = defInfo;
						mHitInfo.mResult = mHitResult;
	
						ExecuteEvents.Execute<IHitMessage>(atkInfo.m_Owner, null,
							(tgt, y) => tgt.OnRegistHitNode(mHitInfo));
						return true;
					}
				}
			}

			return false;
		}

		private bool ExecSolveSphereVsSphere(
			CollisionInfo atkInfo,										// 攻撃者
			CollisionInfo defInfo,										// 被攻撃者
			List<AppCollision.GeomSphere> list1,						// 被攻撃者球判定リスト
			List<AppCollision.GeomSphere> list2)						// 攻撃者球判定リスト
		{
			for (int i = 0; i < list1.Count; i++)
			{
				var col1 = list1[i];
				for (int j = 0; j < list2.Count; j++)
				{
					var col2 = list2[j];

					if (AppCollision.CheckSphere(ref mHitResult, col1, col2))
					{
						//新システム（Node登録）
						if (atkInfo.m_UseWallIntercept
							&& CheckWallIntercept(col1, col2))
						{
							// When the first CollisionInfo uses wall intercept and the line of
							// sight is blocked, this sphere pair is skipped and the search
							// continues with the next pair.
							continue;
						}

						mHitInfo.mAtkColInfo = atkInfo;
						mHitInfo.mDefColInfo = defInfo;
						mHitInfo.mResult = mHitResult;
	
						ExecuteEvents.Execute<IHitMessage>(atkInfo.m_Owner, null,
							(tgt, y) => tgt.OnRegistHitNode(mHitInfo));

						return true;
					}
				}
			}

			return false;
		}

		private bool ExecSolveSphereVsCapsule(
			CollisionInfo atkInfo,										// 攻撃者
			CollisionInfo defInfo,										// 被攻撃者
			List<AppCollision.GeomSphere> list1,						// 被攻撃者球判定リスト
			List<AppCollision.GeomCapsule> list2)						// 攻撃者カプセル判定リスト
		{
			for (int i = 0; i < list1.Count; i++)
			{
				var col1 = list1[i];
				for (int j = 0; j < list2.Count; j++)
				{
					var col2 = list2[j];

					if (AppCollision.CheckSphereCapsule(ref mHitResult, col1, col2))
					{
						//新システム（Node登録）
						mHitInfo.mAtkColInfo = atkInfo;
						mHitInfo.mDefColInfo = defInfo;
						mHitInfo.mResult = mHitResult;
	
						ExecuteEvents.Execute<IHitMessage>(atkInfo.m_Owner, null,
							(tgt, y) => tgt.OnRegistHitNode(mHitInfo));
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 射線が障害物に遮られているかどうかの判定
		/// </summary>
		private bool CheckWallIntercept(AppCollision.GeomSphere col1, AppCollision.GeomSphere col2,int layer = -1)
		{
			// A negative layer, the default, means the Map layer mask from ObjectLayerMask.
			if(layer < 0)
			{
				layer = ObjectLayerMask.Map;
			}

			Vector3 sub = col2.mWPos - col1.mWPos;
			float mag = sub.magnitude;
			// Coincident centres count as not blocked, which also avoids dividing by zero below.
			if (mag < 0.0001f)
			{
				return false;
			}

			//線で判定
			if (!Physics.Linecast(col1.mWPos, col2.mWPos, layer))
			{
				return false;
			}

			//線で判定する。障害物の向こう側が見えている状態なら殴る

			Vector3 baseAxis = Vector3.left;

			//視点から対象までの正面となる線
			Vector3 nAxisX = Vector3.forward;

			//中心線と当たり判定との角度を計測
			float relativeAngle = Mathf.Clamp(col2.radius / mag, -1.0f, 1.0f);
			// angle is the half-angle the target sphere covers as seen from col1's centre. Radius
			// 1 at distance 2 gives asin(0.5), which is 30 degrees. The clamp keeps Asin valid
			// when the radius exceeds the distance, giving 90.
			float angle = Mathf.Asin(relativeAngle) * Mathf.Rad2Deg;

			Vector3 sub_unit = sub.normalized;

			//内積を求めて傾き具合を調べる
			float dot = Mathf.Clamp(Vector3.Dot(sub_unit, Vector3.up), -1.0f, 1.0f);
			// When the line is nearly vertical, its cross product with up is near zero, so the
			// default left and forward axes are kept.
			if (Mathf.Abs(dot) < 0.9999f)
			{
				baseAxis = Vector3.Cross(sub_unit, Vector3.up);
				nAxisX = Vector3.Cross(sub_unit, baseAxis);
			}

			// The offset is tilted by plus and minus angle about two axes perpendicular to it,
			// aiming at four edges of the target sphere. If any of these lines is clear, false is
			// returned. So true means the centre line and all four edge lines hit the layer.
			Quaternion r1 = Quaternion.AngleAxis(angle, baseAxis);
			if (!Physics.Linecast(col1.mWPos, col1.mWPos + (r1 * sub), layer))
			{
				return false;
			}
			Quaternion r2 = Quaternion.AngleAxis(-angle, baseAxis);
			if (!Physics.Linecast(col1.mWPos, col1.mWPos + (r2 * sub), layer))
			{
				return false;
			}


			Quaternion r3 = Quaternion.AngleAxis(angle, nAxisX);
			if (!Physics.Linecast(col1.mWPos, col1.mWPos + (r3 * sub), layer))
			{
				return false;
			}
			Quaternion r4 = Quaternion.AngleAxis(-angle, nAxisX);
			if (!Physics.Linecast(col1.mWPos, col1.mWPos + (r4 * sub), layer))
			{
				return false;
			}

			return true;
		}

		private void UpdateHitNode()
		{
			// Merging runs before sorting and dispatch, so each owner pair's callback runs once,
			// in descending priority. List.Sort is not stable, so nodes of equal priority may run
			// in any order.
			MergeSortHitNode();
			SolveHitNode();
		}

		private void MergeSortHitNode()
		{
			// 衝突情報のうち、同始点か終点のものを削除する。
			if (1 < mHitNodeList.Count)
			{
				int nextStackCount = 0;

				// Each node absorbs every later node with the same owner pair: pos, way and
				// hitRange are summed, the higher priority is kept, and the later node is removed.
				// i2 is not advanced after a removal, since the next node shifts into its slot.
				for (int i1 = 0; i1 < mHitNodeList.Count - 1; ++i1)
				{
					HitNode node1 = mHitNodeList[i1];
					nextStackCount = 0;

					for (int i2 = i1 + 1; i2 < mHitNodeList.Count; )
					{
						HitNode node2 = mHitNodeList[i2];

						if (node1.IsSame(node2))
						{
							node1.mHitInfo.mResult.pos += node2.mHitInfo.mResult.pos;
							node1.mHitInfo.mResult.way += node2.mHitInfo.mResult.way;
							node1.mHitInfo.mResult.hitRange += node2.mHitInfo.mResult.hitRange;
							if (node1.mPriority < node2.mPriority)
							{
								node1.mPriority = node2.mPriority;
							}
							++nextStackCount;

							mHitNodeList.Remove(node2);
						}
						else
						{
							++i2;
						}
					}

					if (0 < nextStackCount)
					{
						// Turns the sums into averages: three matching nodes with hitRange 1, 2
						// and 3 give nextStackCount 2, mf one third, and hitRange 2.
						float mf = 1.0f / (nextStackCount + 1);
						node1.mHitInfo.mResult.pos *= mf;
						node1.mHitInfo.mResult.way *= mf;
						node1.mHitInfo.mResult.hitRange *= mf;
					}
				}
			}

			// 衝突情報を優先度順に配置する。
			mHitNodeList.Sort((HitNode a, HitNode b) => { return b.mPriority - a.mPriority; });
		}

		private void SolveHitNode()
		{
			foreach (var node in mHitNodeList)
			{
				// Each remaining node's own callback runs on its caller GameObject, highest
				// priority first.
				ExecuteEvents.Execute<IHitMessage>(node.mCaller, null, node.mCallback);
			}
		}

	}
}
