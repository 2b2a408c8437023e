/*
 * Plays the award sequence on the battle result screen. Four instances of an award prefab, one
 * main slot and three sub slots, show each award's name and reward while a NumberAnim counts the
 * cash up award by award. Init and SetAwardParts must run before ShowAward, and SetAwardList
 * supplies the awards and the final total. The coroutines advance m_AwardCnt and m_CurrentCash in
 * step, and EndGetAwardAnim skips ahead by stopping them and jumping the count to m_TotalCash;
 * IsEnd reports when either path is finished.
 */
using Zenlavan;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// 获得奖项显示的控制
	/// </summary>
	public class ResultAwardCtrl : MonoBehaviour
	{
		/// <summary>
		/// Wraps one instantiated award prefab; once m_IsEnd is set, DefaultAnim and PlayAnim do
		/// nothing, but Hide still fires the NOT trigger.
		/// </summary>
		public class AwardItem
		{
			public Animator m_Anm;
			public Text m_AwardName;
			public Text m_AwardTC;
			public bool m_IsEnd;

			public void Init(GameObject go)
			{
				m_IsEnd = false;
				m_Anm = go.GetComponent<Animator>();

				Transform trs = go.transform.FindChild("Text_All/Text_Award");
				if (trs != null)
					m_AwardName = trs.GetComponent<Text>();

				trs = go.transform.FindChild("Text_All/Text_TC");
				if (trs != null)
					m_AwardTC = trs.GetComponent<Text>();
			}

			public void DefaultAnim()
			{
				if (m_IsEnd)
					return;

				m_Anm.SetInteger("Shadow", 1);
				m_Anm.SetTrigger("Default");
			}

			public void PlayAnim(string name, int shadow)
			{
				if (m_IsEnd)
					return;

				m_Anm.SetTrigger(name);
				m_Anm.SetInteger("Shadow", shadow);
			}

			public void PlayAnim(string name)
			{
				if (m_IsEnd)
					return;

				m_Anm.SetTrigger(name);
			}

			public void Hide()
			{
				m_Anm.SetTrigger("NOT");
			}
		}


		const float ANM_WAIT_TIME = 0.5f;
		const float COUNT_TIME = 0.5f;

		List<AwardItem> m_AwardItemSubs = new List<AwardItem>();
		AwardItem m_AwardItemMain;

		List<AwardInfo> m_AwardList = new List<AwardInfo>();

		NumberAnim m_NowCashAnim = null;
		bool IsPlayAnimEnd = false;

		int m_CurrentCash = 0;
		int m_TotalCash = 0;
		int m_AwardCnt = 0;

		bool m_IsEnd = false;
		public bool IsEnd { get { return m_IsEnd; } }

		public void Init()
		{
			Transform trs = transform.FindChild("Bonus/Num/Text_Point_Num");
			if (trs) {
				// The displayed total starts at 0, and the NumberAnim added here is the one
				// StartCountUp drives, so Init must run before any count.
				trs.GetComponent<Text>().text = string.Format("{0}", 0);
				m_NowCashAnim = trs.gameObject.AddComponent<NumberAnim>();
			}
		}

		/// <summary>
		/// 设置奖项面板面板参数
		/// </summary>
		public void SetAwardParts(Zenlavan.UIPartsRoot root,GameObject item)
		{
			// Sub items are added in the order 01, 02, 03; ShowAward, MoveIn, MoveOut and End
			// index m_AwardItemSubs[0] to [2] directly, so all three anchors, and the main one,
			// must exist.
			Transform wkTr;

			// Mainの设置
			wkTr = root.FindChild("UI_Layout_BattleResult/Award/Award_All/Point_Award_Maine");
			if (wkTr != null)
			{
				GameObject go = GameObject.Instantiate(item, wkTr.position, wkTr.rotation, wkTr) as GameObject;
				m_AwardItemMain = new AwardItem();
				m_AwardItemMain.Init(go);
			}
			
			// Sub01の设置
			wkTr = root.FindChild("UI_Layout_BattleResult/Award/Award_All/Point_Award_Sub_01");
			if (wkTr != null)
			{
				GameObject go = GameObject.Instantiate(item, wkTr.position, wkTr.rotation, wkTr) as GameObject;

				AwardItem wk = new AwardItem();
				wk.Init(go);
				m_AwardItemSubs.Add(wk);
			}

			// Sub02の设置
			wkTr = root.FindChild("UI_Layout_BattleResult/Award/Award_All/Point_Award_Sub_02");
			if (wkTr != null)
			{
				GameObject go = GameObject.Instantiate(item, wkTr.position, wkTr.rotation, wkTr) as GameObject;

				AwardItem wk = new AwardItem();
				wk.Init(go);
				m_AwardItemSubs.Add(wk);
			}

			// Sub03の设置
			wkTr = root.FindChild("UI_Layout_BattleResult/Award/Award_All/Point_Award_Sub_03");
			if (wkTr != null)
			{
				GameObject go = GameObject.Instantiate(item, wkTr.position, wkTr.rotation, wkTr) as GameObject;

				AwardItem wk = new AwardItem();
				wk.Init(go);
				m_AwardItemSubs.Add(wk);
			}
		}

		public void SetAwardList(string[] awards)
		{
			if (awards == null)
				return;

			// Each award id is resolved through the MstAward master; every call appends to the
			// list and adds to m_TotalCash, so rewards of 100 and 50 give a total of 150.
			MstAward mstAward = Singleton<MasterDataManager>.Instance.GetAccessObject<MstAward>();
			for (int i = 0; i < awards.Length; ++i)
			{
				AwardInfo info = mstAward.GetAward(awards[i]);
				m_AwardList.Add(info);
				// 计算总共所获得的钱
				m_TotalCash += info.reward;
			}
		}

		#region 副 面板
		// 设置主面板显示奖励信息
		void SetAwardInfoMain()
		{
			// The main slot copies sub 0, which at this point still shows the award just counted.
			string name = m_AwardItemSubs[0].m_AwardName.text;
			m_AwardItemMain.m_AwardName.text = name;

			string tc = m_AwardItemSubs[0].m_AwardTC.text;
			m_AwardItemMain.m_AwardTC.text = tc;
		}

		// 设置 Sub(子)Award的显示信息
		void SetAwardInfoSub(int cnt)
		{
			for (int cntSub=0; cntSub < m_AwardItemSubs.Count; ++cntSub)
			{
				AwardItem target = m_AwardItemSubs[cntSub];
				
				// Sub slot k shows award cnt + k, and a slot past the end is hidden and marked
				// ended so later animations skip it; with four awards and cnt 2, slots 0 and 1
				// show awards 2 and 3 and slot 2 is hidden.
				int index = cnt + cntSub;
				if (index < m_AwardList.Count)
				{
					target.m_AwardName.text = m_AwardList[index].name;
					target.m_AwardTC.text = m_AwardList[index].reward.ToString();
				}
				else
				{
					target.m_IsEnd = true;
					target.Hide();
				}
			}
		}
		#endregion

		// 显示奖励动画	
		public void ShowAward()
		{
			// With no awards, End runs at once and counts from 0 to the total, which is also 0.
			if (m_AwardList.Count >= 1)
			{
				SetAwardInfoSub(m_AwardCnt);

				m_AwardItemSubs[0].DefaultAnim();
				m_AwardItemSubs[1].DefaultAnim();
				m_AwardItemSubs[2].DefaultAnim();

				First();
			}
			else
			{
				End();
			}
		}

		public void First()
		{
			StartCoroutine(FirstMove());
		}

		IEnumerator FirstMove()
		{
			yield return new WaitForSeconds(COUNT_TIME);

			// The first MoveIn passes true, so the main slot, which holds nothing yet, is not sent
			// to NOT.
			MoveIn(true);

			yield return new WaitForSeconds(COUNT_TIME);

			int reward = m_AwardList[m_AwardCnt].reward;
			int total = m_CurrentCash + reward;
			StartCountUp(m_CurrentCash, total, COUNT_TIME);	

			// m_CurrentCash moves to the new total as soon as the count starts, and
			// SetAwardInfoMain runs before the increment, so the main slot takes the counted award
			// while the subs shift up by one.
			m_CurrentCash = total;			
			SetAwardInfoMain();
			SetAwardInfoSub(++m_AwardCnt);
			MoveOut();

			yield return new WaitForSeconds(COUNT_TIME);

			Next();
		}


		public void Next()
		{
			StartCoroutine(_Next());
		}

		// 转移到奖励
		IEnumerator _Next()
		{
			// FirstMove has already counted the first award, so with one award this loop runs zero
			// times; with three awards, m_IsEnd is set about 4.5 seconds after ShowAward (1.5 in
			// FirstMove, 1.0 for each other award, then the final 1.0 wait).
			while (m_AwardCnt < m_AwardList.Count)
			{
				MoveIn();

				yield return new WaitForSeconds(COUNT_TIME);

				int reward = m_AwardList[m_AwardCnt].reward;
				int total = m_CurrentCash + reward;
				StartCountUp(m_CurrentCash, total, COUNT_TIME);	
				
				m_CurrentCash = total;				
				SetAwardInfoMain();
				SetAwardInfoSub(++m_AwardCnt);				
				
				MoveOut();
				
				yield return new WaitForSeconds(COUNT_TIME);
			}

			// Once this flag is set, a skip no longer stops the coroutine; End then sets m_IsEnd,
			// and the final wait here sets it again.
			IsPlayAnimEnd = true;

			yield return new WaitForSeconds(COUNT_TIME * 2.0f);
			m_IsEnd = true;
		}

		private void MoveIn(bool IsFirst = false)
		{
			// Sub 0 slides in from the right with shadow 0 while the other subs drop in; after the
			// first award, the main slot gets NOT before it receives the next one.
			m_AwardItemSubs[0].PlayAnim("Right_IN", 0);
			m_AwardItemSubs[1].PlayAnim("Down_IN");
			m_AwardItemSubs[2].PlayAnim("Down_IN");
			if (!IsFirst)
				m_AwardItemMain.PlayAnim("NOT");
		}
		private void MoveOut()
		{
			m_AwardItemMain.PlayAnim("Fade_Out");

			m_AwardItemSubs[0].DefaultAnim();
			m_AwardItemSubs[1].DefaultAnim();
			m_AwardItemSubs[2].PlayAnim("UP_IN");
		}


		public void EndGetAwardAnim()
		{
			// Coroutines are stopped only while awards are still being counted.
			if (!IsPlayAnimEnd)
			{
				StopAllCoroutines();
			}
			End();
		}

		void End()
		{
			m_AwardItemSubs[0].Hide();
			m_AwardItemSubs[1].Hide();
			m_AwardItemSubs[2].Hide();
			m_AwardItemMain.Hide();
			// A 0.1 second count closes any gap between the shown value and the full total.
			StartCountUp(m_CurrentCash, m_TotalCash, 0.1f);
			m_IsEnd = true;
		}

		#region 加减法
		void StartCountUp(int st,int ed,float time)
		{
			// Passes the range and time to the NumberAnim from Init, with 0 and the "{0}" format
			// as fixed arguments.
			m_NowCashAnim.StartAnim(st, ed, time, 0, "{0}");
		}
		#endregion
	}
}
