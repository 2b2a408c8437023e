/*
 * Drives the post-battle popup that lists ranking-event points. GetRankingEventList fetches the
 * event list into m_RankingEventDic, and SetEndBattleInfo stores the battle's BP and chip totals
 * and the per-event point data; both must happen before PopIn. PopIn shows the popup only when
 * IsNeedDisp finds an event that is both known and scored. It then builds the text, enables the
 * buttons and plays the IN trigger. The close button, or PopOut itself, plays Out, waits for the
 * animator, runs the stored callback and hides the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Zenlavan;
using Enum = System.Enum;

namespace App
{
	/// <summary>
	/// Awake adds a UIPartsRoot and finds children by path under UI_Layout_POP_Event_Ranking. Any
	/// part that is not found leaves its field null, and the methods that use that field return
	/// early.
	/// </summary>
	public class ResultRankingEventPop : MonoBehaviour
	{
		UIPartsRoot m_UIPartsRoot = null;
		bool m_IsInteractable = false;
		Animator m_PopAnim = null;
		Text m_PopText = null;
		Action m_OutAct = null;
		/// <summary>
		/// Set true by the first PopIn that actually shows the popup, and never reset here.
		/// </summary>
		bool m_IsOpenOnce = false;
		/// <summary>
		/// Battle totals kept as baselines for GetBonus; a point value above the matching total
		/// counts as bonus.
		/// </summary>
		int m_GetBP = 0;
		int m_GetChip = 0;
		WebAPI.API_EndBattle.GetPointData[] m_GetPointData = null;
		/// <summary>
		/// Keyed by eventId and filled only by the API completion handler.
		/// </summary>
		Dictionary<int, WebAPI.API_GetRankingEventList.RankingEventData> m_RankingEventDic = new Dictionary<int, WebAPI.API_GetRankingEventList.RankingEventData>();
		MstRankingEventScore m_MstRankingEventScore = null;

		//チュートリアルコンポーネント用プロパティ
		public bool IsInteractable
		{
			get { return m_IsInteractable; }
		}

		public bool IsOpenOnce
		{
			get { return m_IsOpenOnce; }
		}

		//=============================================================================
		/**
		*   Awake
		*/
		//=============================================================================
		void Awake()
		{
			//Root紐づけ
			m_UIPartsRoot = this.gameObject.AddComponent<UIPartsRoot>();

			Animator anim = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Event_Ranking");
			if(anim != null)
			{
				// Without an animator, InAnim, OutAnim and PopOut do nothing.
				m_PopAnim = anim;
			}

			GameObject closeObj = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Event_Ranking/Window/Point/Button_Close");
			if(closeObj != null)
			{
				Button[] btn = closeObj.GetComponentsInChildren<Button>();
				// Every Button under the close object routes to OnPopCloseButton.
				UIUtil.AddEventHandler(btn, new UIManager.EventCallback(this.OnPopCloseButton));
			}

			Text popText = m_UIPartsRoot.FindComponent<Text>("UI_Layout_POP_Event_Ranking/Window/Point/ScrollView/Viewport/Content/Text");
			if(popText != null)
			{
				m_PopText = popText;
			}

			// The score master is fetched once here; if it is missing, SetPopText leaves the text
			// untouched.
			m_MstRankingEventScore = MasterDataManager.Instance.GetAccessObject<MstRankingEventScore>();
		}

		//=============================================================================
		/**
		*   インタラクタブル制御
		*/
		//=============================================================================
		public void SetInteractable(bool b)
		{
			// If this runs before Awake there is no root, so it returns without changing
			// m_IsInteractable.
			if (null == m_UIPartsRoot)
			{
				return;
			}
			m_IsInteractable = b;
			// Applies the same interactable state to every Button found under the root.
			m_UIPartsRoot.ApplyComponentAction<Button>((Behaviour comp) =>
			{
				(comp as Button).interactable = b;
			}, false);
		}

		//=============================================================================
		/**
		*   アニメスタート
		*/
		//=============================================================================
		private void InAnim()
		{
			if(m_PopAnim != null)
			{
				// Both triggers are reset before IN is set, so an Out trigger still pending from
				// an earlier close cannot fire right after the popup opens.
				m_PopAnim.ResetTrigger("Out");
				m_PopAnim.ResetTrigger("IN");
				m_PopAnim.SetTrigger("IN");
			}
		}

		//=============================================================================
		/**
		*   アウトアニメスタート
		*/
		//=============================================================================
		private void OutAnim()
		{
			if(m_PopAnim != null)
			{
				// Mirrors InAnim, so a pending IN trigger cannot reopen the popup during the
				// close.
				m_PopAnim.ResetTrigger("IN");
				m_PopAnim.ResetTrigger("Out");
				m_PopAnim.SetTrigger("Out");
			}
		}

		//=============================================================================
		/**
		*   結果設定
		*/
		//=============================================================================
		public void SetEndBattleInfo(int bp, int chip, WebAPI.API_EndBattle.GetPointData[] getPointData)
		{
			// Only stores the values; PopIn reads them later, and a null point array keeps the
			// popup hidden.
			m_GetBP = bp;
			m_GetChip = chip;
			m_GetPointData = getPointData;
		}

		//=============================================================================
		/**
		*   演出を開始します
		*/
		//=============================================================================
		public void PopIn( Action inAct = null, Action outAct = null )
		{
			//フィルタで演出が不要なら呼ばない
			if(!IsNeedDisp())
			{
				// On this early return inAct is not called and outAct is not stored, so a caller
				// waiting on outAct gets no call.
				return;
			}

			// The object is activated before the animator trigger is set, so the trigger reaches
			// an active animator.
			base.gameObject.SetActive(true);

			//InのActionが登録されていたら呼び出す
			if( null != inAct )
			{
				// inAct runs before the text is built and before the IN animation starts.
				inAct();
			}
			//OutのActionを登録しておく
			m_OutAct = outAct;
			//操作はできるように
			SetInteractable(true);

			//ポップテキストセット
			SetPopText();

			//演出開始
			InAnim();

			//一度表示したフラグ
			m_IsOpenOnce = true;
		}

		//=============================================================================
		/**
		*   演出を終了します
		*/
		//=============================================================================
		public void PopOut()
		{
			if(m_PopAnim == null)
			{
				// Without an animator, PopOut returns at once: outAct never runs and the object
				// stays active.
				return;
			}

			OutAnim();

			// アニメーションが終了するのを待ってからOutのAction呼ぶ
			CoroutineManager.BeginSerializer()
				.Add(CoroutineManager.WaitForFrames(1))
				.Add(CoroutineManager.While(() => {
					// The step returns null once IsMenuOut is true, that is once animator layer 0
					// is no longer in the state named Out, and true while it still is. The
					// one-frame wait before it gives the Out trigger time to move the animator.
					if( IsMenuOut() ) {
						return null;
					}
					return true;
				}))
				.Add(CoroutineManager.Function(() => {
					// outAct runs before the buttons are disabled and the object is hidden.
					if( null != m_OutAct )
					{
						m_OutAct();
					}
					SetInteractable(false);
					base.gameObject.SetActive(false);
					return null;
				}))
				.AsStart("PopOut");
		}

		//=============================================================================
		/**
		*   メニュー消し中か
		*/
		//=============================================================================
		public bool IsMenuOut()
		{
			// Returns false while layer 0 is in the Out state and true at any other time, so true
			// means the close animation has finished.
			if (m_PopAnim.GetCurrentAnimatorStateInfo(0).IsName("Out"))
			{
				return false;
			}
			return true;
		}

		//=============================================================================
		/**
		*   OkBtn
		*/
		//=============================================================================
		public System.Object OnPopCloseButton( GameObject target, System.Object[] cbParams )
		{
			// Presses while non-interactable are ignored, and disabling here stops a second press
			// from starting another PopOut during the animation.
			if( !m_IsInteractable ) { return null; }
			SetInteractable(false);
			SoundPlayer.CANCEL();
			PopOut();
			return null;
		}

		/// <summary>
        /// ポップアップのReqしていないテキストをセットする
        /// </summary>
        private void SetPopText()
		{
			if(m_PopText == null)
			{
				return;
			}

			if(m_MstRankingEventScore == null)
			{
				return;
			}

			//ポップテキスト
			m_PopText.text = string.Empty;
			// Each shown event adds one formatted entry.
			StringBuilder sb = new StringBuilder();

			int countNum = 0;
			int i = 0;
			// PopIn calls this only after IsNeedDisp has confirmed m_GetPointData is not null.
			for(i = 0; i < m_GetPointData.Length; i++)
			{
				WebAPI.API_EndBattle.GetPointData getData = m_GetPointData[i];
				// Uses the same filter as IsNeedDisp: the event is in the fetched list and its
				// point is above zero.
				if(m_RankingEventDic.ContainsKey(getData.eventId) == true)//対象イベントデータあるかチェック
				{
					if(getData.point > 0)
					{
						//該当イベントデータ取得
						WebAPI.API_GetRankingEventList.RankingEventData eventData = m_RankingEventDic[getData.eventId];

						//インフォ取得
						RankingEventScoreInfo info = m_MstRankingEventScore.GetRankingEventScoreInfo(eventData.scoreId);
						//一回でも表示データがあったら改行
						if(info != null)
						{
							// A blank line separates entries, so the first entry has no leading
							// newlines.
							if(countNum != 0)
							{
								sb.Append("\n\n");
							}
							string bonusText = string.Empty;
							// For a BP-type score with point 150 and m_GetBP 100, the bonus is 50
							// and the bonus text is filled with 50; with a bonus of 0 the text
							// stays empty.
							int bonus = GetBonus(info, getData.point);
							if(bonus > 0)
							{
								bonusText = string.Format(Utility.GetText(1600, "BattleResult_RankingEventPopBonus"), bonus);
							}
							// The format arguments are, in order: event name, point, unit, bonus
							// text.
							sb.Append(string.Format(Utility.GetText(1600, "BattleResult_RankingEventPopText"), eventData.name, getData.point, info.unit, bonusText));
							countNum++;
						}
					}
				}
			}

			m_PopText.text = sb.ToString();
		}
		
		/// <summary>
		/// 取得したボーナス数取得
		/// </summary>
		private int GetBonus(RankingEventScoreInfo scoreInfo, int getPoint)
		{
			if(scoreInfo == null)
			{
				return 0;
			}

			// Enum.ToObject does not validate the integer, so a stored scoreType outside 0 to 3,
			// or NONE, falls through to default and gives 0.
			switch ((MstRankingEventScore.eScoreType)Enum.ToObject(typeof(MstRankingEventScore.eScoreType), scoreInfo.scoreType))
			{
				case MstRankingEventScore.eScoreType.NORMAL:
				case MstRankingEventScore.eScoreType.BP:
					// NORMAL and BP both measure against BP: point 120 with BP 100 gives 20, while
					// point 80 breaks out and gives 0.
					if(getPoint > m_GetBP)//Pだけボーナスあり
					{
						return getPoint - m_GetBP;
					}
					break;
				case MstRankingEventScore.eScoreType.CHIP:
					// CHIP measures against the chip total in the same way.
					if(getPoint > m_GetChip)//Pだけボーナスあり
					{
						return getPoint - m_GetChip;
					}
					break;
				default:
					return 0;
			}
			return 0;
		}

		/// <summary>
        /// フィルタ処理
        /// </summary>
        public bool IsNeedDisp()
		{
			if(m_RankingEventDic == null)
			{
				return false;
			}

			// Without point data there is nothing to show, so the popup stays hidden.
			if(m_GetPointData == null)
			{
				return false;
			}

			//表示するデータがないか探す
			for(int i = 0; i < m_GetPointData.Length; i++)
			{
				WebAPI.API_EndBattle.GetPointData getData = m_GetPointData[i];
				// Returns true at the first entry whose event is known and whose point is
				// positive.
				if(m_RankingEventDic.ContainsKey(getData.eventId) == true)
				{
					if(getData.point > 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		//=============================================================================
		/**
		*   イベント情報取得
		*/
		//=============================================================================
		public IEnumerator GetRankingEventList()
		{
			//イベント一覧取得してデータを持っておく
			WebAPI.API_GetRankingEventList api = new WebAPI.API_GetRankingEventList(this.ApiGetRankingEventListCBComplete, this.ApiGetRankingEventListCBError);

			// Clearing first matters because the completion handler uses Add, which throws on a
			// key that is already present.
			m_RankingEventDic.Clear();

			// Each step of the API call is yielded onward, so the caller's coroutine waits until
			// the request has finished.
			EnhancedEnumerator ator = api.CallCoroutine(false);
			while (ator.MoveNext())
			{
				yield return ator.Current;
			}
		}

		//=============================================================================
		/**
		*   Api ランキングイベント一覧の取得完了
		*/
		//=============================================================================
		private void ApiGetRankingEventListCBComplete(string result_info, int result_code, WebAPI.API_GetRankingEventList.ResultList result)
		{
			// A null result leaves the dictionary empty, which makes IsNeedDisp return false.
			if (result == null)
			{
				return;
			}

			for (int i = 0; i < result.dataList.Length; i++)
			{
				WebAPI.API_GetRankingEventList.RankingEventData rankingEventData = result.dataList[i];
				// Adds each event under its eventId. The same eventId appearing twice in one
				// result would make Add throw.
				m_RankingEventDic.Add(rankingEventData.eventId, rankingEventData);
			}
		}

		//=============================================================================
		/**
		*   エラー処理
		*/
		//=============================================================================
		private EnhancedEnumerator ApiGetRankingEventListCBError(string result_info, int result_code)
		{
			// Returns null and records nothing, so m_RankingEventDic keeps only what the
			// completion handler added.
			return null;
		}
	}
}
