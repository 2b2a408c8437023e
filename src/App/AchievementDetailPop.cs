/*
 * Shows one mission's details in a popup. Awake finds the text fields, the close button and an
 * inactive reward item template under fixed paths, then hides the object. MenuIn disables the main
 * screen's input through the callback, fills the texts from the result data and clones the
 * template once per reward. MenuOut plays the out animation, then a serialized coroutine waits for
 * it to finish before restoring main input, hiding the popup and destroying the clones. SetScene
 * must be called before MenuIn with non-null data, because period and reward formatting go through
 * the main scene.
 */
using UnityEngine;
using UIUtil = App.UIUtil;
using UnityEngine.UI;
using System.Collections.Generic;
using Zenlavan;
using App.WebAPI;

namespace App
{
	public class AchievementDetailPop : MonoBehaviour
	{
		#region member variable
		private const string Path = "UI_Layout_POP_Achievement/Window/";
		private const string ContentPath = "ScrollView_All/ScrollView/Viewport/Content/";
		private Zenlavan.UIPartsRoot m_UIPartsRoot;
		private System.Action<bool> m_MainInteractable;
		private Animator m_InOutAnimator;
		private bool m_IsInteractable;
		private Text m_TitleText;
		private Text m_ConditionText;
		private Text m_AchieveText;
		private Text m_PeriodText;
		private Text m_RewardText;
		private GameObject m_RewardObj;
		private List<GameObject> m_RewardObjList;
		private App.Scene.AchievementMain m_MainScene;
		#endregion

		/// <summary>
		/// The callback is invoked with false when the popup opens and with true after the out
		/// animation ends, so the owner can block its own input in between.
		/// </summary>
		public void SetMainInteractable(System.Action<bool> cb)
		{
			m_MainInteractable = cb;
		}

		#region property method
		public bool IsInteractable { get { return m_IsInteractable; } }
		#endregion

		public void SetScene(App.Scene.AchievementMain scene)
		{
			m_MainScene = scene;
		}

		#region private method
		private void Awake()
		{
			m_RewardObjList = new List<GameObject>();
			// The parts root is added at runtime, and every later lookup resolves a path relative
			// to this object through it.
			m_UIPartsRoot = gameObject.AddComponent<Zenlavan.UIPartsRoot>();
			m_InOutAnimator = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Achievement");
			GameObject closeButton = m_UIPartsRoot.FindChildGameObject(Path + "Button_N");
			if (null != closeButton)
			{
				UIUtil.AddEventHandler(closeButton, OnCloseButton);
			}
			Text title = m_UIPartsRoot.FindComponent<Text>(Path + "Text_Title");
			if (title != null)
			{
				m_TitleText = title;
			}
			Text condition = m_UIPartsRoot.FindComponent<Text>(Path + ContentPath + "Text_Conditions");
			if (condition != null)
			{
				m_ConditionText = condition;
			}
			Text period = m_UIPartsRoot.FindComponent<Text>(Path + ContentPath + "Period/Text_Period");
			if (period != null)
			{
				m_PeriodText = period;
			}
			Text achieve = m_UIPartsRoot.FindComponent<Text>(Path + ContentPath + "Achieve/Text_Achieve");
			if (achieve != null)
			{
				m_AchieveText = achieve;
			}
			Text reward = m_UIPartsRoot.FindComponent<Text>(Path + ContentPath + "Reward/Text_Reward");
			if (reward != null)
			{
				m_RewardText = reward;
			}
			// The first reward item serves only as a template. It is deactivated here, and
			// SetDatailInfo shows copies of it instead.
			GameObject rewardItem = m_UIPartsRoot.FindChildGameObject(Path + ContentPath + "Reward/List_Reward/Item_Reward_01");
			if (rewardItem != null)
			{
				m_RewardObj = rewardItem;
				m_RewardObj.SetActive(false);
			}
			// Starts hidden; MenuIn activates it.
			gameObject.SetActive(false);
		}

		private object OnCloseButton(GameObject target, object[] param)
		{
			SoundPlayer.CANCEL();
			MenuOut();
			return null;
		}

		/// <summary>
		/// If data is null, SetDatailInfo calls MenuOut at once, so the popup opens and immediately
		/// animates back out.
		/// </summary>
		public void MenuIn(WebAPI.API_GetMissionList.ResultData data)
		{
			gameObject.SetActive(true);
			if (m_MainInteractable != null)
			{
				m_MainInteractable(false);
			}
			SetInteractable(true);
			SetDatailInfo(data);
			if (null == m_InOutAnimator)
			{
				return;
			}
			// The trigger is reset before it is set, so a pending trigger from an earlier call
			// does not linger.
			m_InOutAnimator.ResetTrigger("IN");
			m_InOutAnimator.SetTrigger("IN");
		}

		public void MenuOut()
		{
			if (null == m_InOutAnimator)
			{
				return;
			}
			m_InOutAnimator.ResetTrigger("Out");
			m_InOutAnimator.SetTrigger("Out");
			var builder = Zenlavan.CoroutineManager.BeginSerializer()
				// 開始を 1 フレーム遅らせる
				.Add(Zenlavan.CoroutineManager.WaitForFrames(1))
				// アウトアニメが終わってから（アウト状態になるのを 1 フレーム待ってから）
				.Add(Zenlavan.CoroutineManager.While(() =>
					{
						// アウトアニメが終わったかどうか
						if (IsMenuOut())
						{
							return null;
						}
						return true;
					})
				)
				.Add(Zenlavan.CoroutineManager.Function(() =>
					{
						if (m_MainInteractable != null)
						{
							m_MainInteractable(true);
						}
						gameObject.SetActive(false);
						// These are the clones created by SetDatailInfo for the rewards just
						// shown.
						for (int i = 0; i < m_RewardObjList.Count; i++)
						{
							Destroy(m_RewardObjList[i]);
						}
						return null;
					})
				);
			builder.AsStart("MenuOut");
		}

		public bool IsMenuIn()
		{
			return gameObject.activeSelf;
		}

		/// <summary>
		/// Returns false only while layer 0's current state is named "Out". It returns true when
		/// there is no animator, so the wait in MenuOut ends immediately.
		/// </summary>
		private bool IsMenuOut()
		{
			if (null == m_InOutAnimator)
			{
				return true;
			}
			var state = m_InOutAnimator.GetCurrentAnimatorStateInfo(0);
			if (state.IsName("Out"))
			{
				return false;
			}
			return true;
		}

		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot)
			{
				return;
			}

			m_IsInteractable = b;

			// Applies to every Button under the root, the close button included.
			m_UIPartsRoot.ApplyComponentAction<Button>((comp) => { (comp as Button).interactable = b; });
		}

		private void SetDatailInfo(WebAPI.API_GetMissionList.ResultData data)
		{
			if (data == null)
			{
				MenuOut();
				return;
			}

			//タイトル
			if (m_TitleText)
			{
				m_TitleText.text = data.title;
			}
			//説明
			if (m_ConditionText)
			{
				m_ConditionText.text = data.explanation;
			}
			//達成状況
			if (m_AchieveText)
			{
				// Progress is clamped to the target. For example, value 7 with targetCount 5 shows
				// "5/5".
				int cur = Mathf.Min(data.value, data.targetCount);
				m_AchieveText.text = string.Format("{0}/{1}", cur, data.targetCount);
			}
			//期間
			if (m_PeriodText)
			{
				// A null limitDate means no deadline. Otherwise the remaining time is DLimitDate
				// minus the adjusted UTC now, formatted by the main scene and inserted into the
				// "LimitDate" text.
				if (data.limitDate == null)
				{
					m_PeriodText.text = Utility.GetText(2400, "NoLimit");
				}
				else
				{
					System.TimeSpan leftTime = data.DLimitDate - Zenlavan.WebAPI.DateTimePHP.AdjustUtcNow;
					string timeStr = m_MainScene.GetAchievementTimeStr(leftTime);
					m_PeriodText.text = string.Format(Utility.GetText(2400, "LimitDate"), timeStr);
				}
			}
			//報酬
			if (m_RewardText)
			{
				m_RewardText.text = m_MainScene.GetRewardListStr(data.RewardList);
			}
			if (m_RewardObj)
			{
				// One clone per reward, parented beside the template with the same local position
				// and scale, and recorded in m_RewardObjList for later destruction.
				for (int i = 0; i < data.RewardList.Length; i++)
				{
					GameObject obj = UnityEngine.Object.Instantiate(m_RewardObj);
					obj.transform.SetParent(m_RewardObj.transform.parent);
					obj.transform.localPosition = m_RewardObj.transform.localPosition;
					obj.transform.localScale = m_RewardObj.transform.localScale;
					obj.SetActive(true);
					m_RewardObjList.Add(obj);
					SetReward(obj, data.RewardList[i]);
				}
			}
		}
		/// <summary>
		/// Fills the clone's "Icon" image and "Text_Reward" label through the main scene. A missing
		/// child or component is skipped.
		/// </summary>
		private void SetReward(GameObject obj, RewardInfo info)
		{
			Transform it = obj.transform.Find("Icon");
			if (it)
			{
				Image image = it.GetComponent<Image>();
				if (image)
				{
					m_MainScene.SetIcon(image, info);
				}
			}
			it = obj.transform.Find("Text_Reward");
			if (it)
			{
				Text text = it.GetComponent<Text>();
				if (text != null)
				{
					text.text = m_MainScene.GetRewardStr(info);
				}
			}
		}
		#endregion
	}
}
