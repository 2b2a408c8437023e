/*
 * Drives the bim HUD for the main character. Each frame, Update refreshes the current-bim icon,
 * count and level text, and while the select window is open it lays out the pouch slots to match
 * BimCtrl's pouch count and current pouch. The main Character is looked up through
 * CharacterManager when missing and rechecked every two seconds. GoSynthesis starts a coroutine
 * that fills a timer bar from the synthesis progress, posts a message when synthesis ends, and
 * hides the timer once the animator's IsSynthesize flag clears. Cached counts, sprite names and
 * levels stop UI text and icons from being rewritten when nothing changed.
 */
namespace App
{
	using UnityEngine;
	using System.Collections;
	using App.CrossPlatformInput;
	using UnityEngine.UI;

	public class BimUICtrl : MonoBehaviour
	{
		Character m_MainChr = null;
		
		public Sprite m_BackGroundSprite;
		public Sprite m_BackGroundSpriteEmpty;


		/// <summary>
		/// Leaves m_MainChr unchanged when the manager or its main character is absent, so Update
		/// keeps retrying on later frames.
		/// </summary>
		void getMainChr()
		{
			if (null == LocalSystem<CharacterManager>.Instance) {
				return; 
			}

			GameObject goChr = LocalSystem <CharacterManager>.Instance.MainCharacter;
			if (goChr != null)
			{
				m_MainChr = goChr.GetComponent<Character>(); ;
			}
		}


		public GameObject m_selectWindow;
		public GameObject m_strengthenWindow;
		public string m_strengthenName;

		public Animator m_strengthenCheckWindow;
		public GameObject m_strengthenTimer;
		public SystemMessageCtrl m_sysMesCtrl;
		public Image m_strengthenTimerBar;
		public Image m_dustIcon;
		
		/// <summary>
		/// Waits 0.3 s after the close motion starts, then deactivates the window only if its
		/// layer-0 state is no longer StrengthenCheckWindow_mot, so a window reopened during the
		/// wait stays visible.
		/// </summary>
		IEnumerator CloseStrengthenWindow()
		{
			yield return new WaitForSeconds(0.3f);
			if (m_strengthenCheckWindow.GetCurrentAnimatorStateInfo(0).IsName("StrengthenCheckWindow_mot") == false)
			{//ポインタが外れてたらアクティブオフのまま
				m_strengthenCheckWindow.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// The close motion plays first; the coroutine then decides whether to deactivate the
		/// window.
		/// </summary>
		public void CloseOnlyStrengthenWindow()
		{
			m_strengthenCheckWindow.Play("StrengthenCheckWindowClose_mot");
			StartCoroutine("CloseStrengthenWindow");
		}


		public Image m_BimImageCurrent;
		string m_BimImageCurrentName;
		public Image m_BimCancelImageCurrent;
		
		public Text m_BimAmountCurrent;
		/// <summary>
		/// Starts at -1 so the first refresh writes the text for any count other than -1.
		/// </summary>
		int m_BimAmountNum = -1;

		public Text m_BimLvCurrent;
		int m_BimLvCurrentNum = -1;

		public GameObject[] m_BimPouch;
		public Transform m_addIcon;
		public Image[] m_BimImage;
		public Image[] m_BackGroundImage;
		public Text[] m_BimAmount;
		public Text[] m_BimEquip;
		public Text[] m_BimEmpty;
		public Image[] m_BimCheck;
		public Image[] m_BimButton_RayCast;

		/// <summary>
		/// Per-slot caches, created in Update at m_BimImage's length, that let Update skip
		/// reapplying icons and count text when a slot has not changed.
		/// </summary>
		int[] m_BimAmountNumList = null;
		string[] m_BimImageNameList = null;
		
		public void GoSynthesis()
		{
			StartCoroutine("GoSynthesisTimer");
		}
		
		/// <summary>
		/// Uses m_MainChr without a null check, so it must run only after Update has found the
		/// character.
		/// </summary>
		IEnumerator GoSynthesisTimer()
		{
			Animator _anm = m_MainChr.gameObject.GetComponent<Animator>();

			m_strengthenTimer.SetActive(true);
			m_strengthenTimer.GetComponent<Animator>().Play("ReliefGoodsButton_open");
			while (true)
			{
				if (m_MainChr.GetSynthMatCtrl.IsSynthesize)
				{
					float fillAmount = m_MainChr.GetSynthMatCtrl.GetSynthesizeProgress();
					// Progress is scaled by 0.75, so a finished synthesis fills three quarters of
					// the bar; for example, progress 0.5 gives a fillAmount of 0.375.
					m_strengthenTimerBar.fillAmount = fillAmount * 0.75f;

					if (UIUtil.CheckBackButton() == true)//一度フォーカスを外してスキップ
					{
						// Simulates a full press of the timer's RecoveryButton through its
						// ButtonHandler, down and then up in the same frame.
						m_strengthenTimer.gameObject.transform.Find("RecoveryButton").gameObject.GetComponent<ButtonHandler>().SetDownState();
						m_strengthenTimer.gameObject.transform.Find("RecoveryButton").gameObject.GetComponent<ButtonHandler>().SetUpState();
					}
				}
				else
				{
					break;
				}
				// Yields one frame per pass; the loop ends as soon as IsSynthesize turns false.
				yield return(0);
			}

			//アイテムゲットメッセージ
			if (m_MainChr.GetSynthMatCtrl.IsSynthesizeEnd())
			{
				// Only reached when IsSynthesizeEnd reports a finished synthesis, so a cancelled
				// one posts no message.
				m_sysMesCtrl.customMessage = "" + m_strengthenName + "\n を作成しました";
				m_sysMesCtrl.goMessageTime(-1);
			}
			StartCoroutine("CloseOnlyStrengthenWindow");
			m_strengthenTimer.GetComponent<Animator>().Play("ReliefGoodsButton_close");
			
			// Keeps the timer active until the animator's IsSynthesize flag clears, so it hides
			// only after the character's synthesize state ends.
			yield return new WaitForSeconds(0.3f);
			while (_anm.GetBool(ChrDefine.APROP.IsSynthesize))
			{
				yield return(0);
			}
			m_strengthenTimer.SetActive(false);
		}
		
		/// <summary>
		/// Countdown in seconds before checking again whether m_MainChr is still the manager's main
		/// character.
		/// </summary>
		float m_reGetTimer = 2.0f;
		
		void Update()
		{
			// Until a character is found, each frame only tries the lookup and returns.
			if (m_MainChr == null)
			{
				getMainChr();
				return;
			}

			// Replays the dust icon's end motion on every frame while the select window is closed
			// and the icon is still enabled.
			if (m_dustIcon && !m_selectWindow.activeSelf && m_dustIcon.enabled)
			{
				m_dustIcon.GetComponent<Animator>().Play("DustIcon_end_mot");
			}

			// At 60 fps the timer passes zero after about 120 frames and is then reset to 2.0.
			m_reGetTimer -= Time.deltaTime;
			if (m_reGetTimer < 0.0f)
			{
				if (!LocalSystem<CharacterManager>.Instance.IsMainChr(m_MainChr.gameObject))
				{
					getMainChr();
				}
				m_reGetTimer = 2.0f;
			}	

			if (m_BimImage != null)
			{
				// Both caches are created once, so they keep the slot count of the first frame.
				if (m_BimAmountNumList == null)
				{
					m_BimAmountNumList = new int[m_BimImage.Length];
				}
				if (m_BimImageNameList == null)
				{
					m_BimImageNameList = new string[m_BimImage.Length];
				}
			}

	
			// Without the current icon image there is nothing to refresh.
			if (null == m_BimImageCurrent)
			{
				return;
			}
			
			if (m_MainChr != null && m_MainChr.IsChrInitMove && m_MainChr.GetBimCtrl != null)
			{
				BimCtrl _bimCtrl = m_MainChr.GetBimCtrl;
	
				BimCtrl.BimInfo bInfo = _bimCtrl.GetCurrentBimInfo();
				if (bInfo != null)
				{
					// A zero count or type -1 marks the current bim as empty: the icon is hidden
					// and the count reads x0.
					if (bInfo.m_Num == 0 || bInfo.m_Type == -1)
					{
						m_BimImageCurrent.enabled = false;

						if (null != m_BimAmountCurrent && m_BimAmountNum != 0)
						{
							m_BimAmountNum = 0;
							m_BimAmountCurrent.text = "<size=30>x</size>" + "0";
						}

						if (null != m_BimLvCurrent && m_BimLvCurrent.gameObject.activeSelf)
						{
							m_BimLvCurrent.gameObject.SetActive(false);
						}
					}
					else
					{
						m_BimImageCurrent.enabled = true;

						if (!string.IsNullOrEmpty(bInfo.m_Param.uiSpriteName))
						{
							// Records the requested name in m_BimImageCurrentName, so the icon is
							// requested once per change and not on every frame.
							if (m_BimImageCurrent.sprite == null || m_BimImageCurrentName != bInfo.m_Param.uiSpriteName)
							{
								m_BimImageCurrentName = bInfo.m_Param.uiSpriteName;
								LocalSystem<InGameSpriteManager>.Instance.ReqApplyBimIcon(m_BimImageCurrent, bInfo.m_Param.uiSpriteName);
							}
						}

						// Copied on any frame where the two differ, so the cancel image follows
						// the current icon's sprite whenever it changes.
						if (m_BimCancelImageCurrent.sprite != m_BimImageCurrent.sprite)
						{
							m_BimCancelImageCurrent.sprite = m_BimImageCurrent.sprite;
						}

						if (null != m_BimAmountCurrent && m_BimAmountNum != bInfo.m_Num)
						{
							m_BimAmountNum = bInfo.m_Num;
							m_BimAmountCurrent.text = "<size=30>x</size>" + bInfo.m_Num;
						}

						// The level label shows only above level 1; level 3 shows "Lv3" with a
						// smaller Lv, and level 1 hides the label.
						if (bInfo.m_Param.bimLevel > 1)
						{
							if (null != m_BimLvCurrent)
							{
								if (m_BimLvCurrent.gameObject.activeSelf == false)
								{
									m_BimLvCurrent.gameObject.SetActive(true);
								}

								if (m_BimLvCurrentNum != bInfo.m_Param.bimLevel)
								{
									m_BimLvCurrentNum = bInfo.m_Param.bimLevel;
									m_BimLvCurrent.text = "<size=26>Lv</size>" + bInfo.m_Param.bimLevel;
								}
							}
						}
						else
						{
							if (null != m_BimLvCurrent && m_BimLvCurrent.gameObject.activeSelf)
							{
								m_BimLvCurrent.gameObject.SetActive(false);
							}
						}
					}

	
					if (m_selectWindow.activeSelf)
					{
						// Slot 0 is never toggled here. Counts 1 to 3 show that many slots, and
						// any other count shows four, with the add icon at y 0, 39.1, 77.3 or
						// 115.0 to sit above the last one.
						if (_bimCtrl.BimPouchCount == 1)
						{
							m_BimPouch[3].SetActive(false);
							m_BimPouch[2].SetActive(false);
							m_BimPouch[1].SetActive(false);
							m_addIcon.localPosition = new Vector3(-2.8f, 0, 0);
						}
						else if (_bimCtrl.BimPouchCount == 2)
						{
							m_BimPouch[3].SetActive(false);
							m_BimPouch[2].SetActive(false);
							m_BimPouch[1].SetActive(true);
							m_addIcon.localPosition = new Vector3(-2.8f, 39.1f, 0);
						}
						else if (_bimCtrl.BimPouchCount == 3)
						{
							m_BimPouch[3].SetActive(false);
							m_BimPouch[2].SetActive(true);
							m_BimPouch[1].SetActive(true);
							m_addIcon.localPosition = new Vector3(-2.8f, 77.3f, 0);
						}
						else
						{
							m_BimPouch[3].SetActive(true);
							m_BimPouch[2].SetActive(true);
							m_BimPouch[1].SetActive(true);
							m_addIcon.localPosition = new Vector3(-2.8f, 115.0f, 0);
						}

						// Walks every slot image whatever the pouch count; a null pouch is drawn
						// like an empty slot.
						for (int ii = 0; ii < m_BimImage.Length; ii++)
						{
							Image bimImage = m_BimImage[ii];
							BimCtrl.BimInfo tInfo = _bimCtrl.GetBimPouch(ii);
							if (tInfo != null && tInfo.m_Type != -1 && tInfo.m_Num != 0)
							{
								bimImage.enabled = true;

								if (bimImage.sprite == null || m_BimImageNameList[ii] != tInfo.m_Param.uiSpriteName)
								{
									m_BimImageNameList[ii] = tInfo.m_Param.uiSpriteName;
									LocalSystem<InGameSpriteManager>.Instance.ReqApplyBimIcon(bimImage, tInfo.m_Param.uiSpriteName);
								}

								m_BimAmount[ii].enabled = true;
								// Also rewrites when the label is empty, so a cleared label is
								// refilled even when the cached count matches.
								if (m_BimAmountNumList[ii] != tInfo.m_Num || string.IsNullOrEmpty(m_BimAmount[ii].text))
								{
									m_BimAmountNumList[ii] = tInfo.m_Num;
									m_BimAmount[ii].text = "<size=30>x</size>" + tInfo.m_Num;
								}

								m_BackGroundImage[ii].sprite = m_BackGroundSprite;

								// Outside strengthening, the current pouch gets the equip label
								// and a green background, the others get white, and the icon and
								// amount colors are reset.
								if (m_strengthenWindow.activeSelf == false)
								{
									if (ii == _bimCtrl.CurrentPouchId)
									{
										m_BimEquip[ii].gameObject.SetActive(true);
										m_BimCheck[ii].gameObject.SetActive(false);
										m_BackGroundImage[ii].color = new Color(0.0f, 0.8f, 0.1f, 1.0f);
									}
									else
									{
										m_BimEquip[ii].gameObject.SetActive(false);
										m_BackGroundImage[ii].color = Color.white;
									}

									bimImage.color = new Color(1, 1, 1, 1);
									m_BimAmount[ii].color = new Color(1.0f, 0.8f, 0.0f, 1.0f);
								}
								else if (m_BimEquip[ii].gameObject.activeSelf)
								{
									m_BimEquip[ii].gameObject.SetActive(false);

									if (m_MainChr.Anmt.GetBool(ChrDefine.APROP.IsSynthesize) == false)
									{
										m_BackGroundImage[ii].color = Color.white;
									}
									else
									{
										m_BackGroundImage[ii].color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
									}
								}
								m_BimEmpty[ii].enabled = false;
								// Only filled slots take raycasts, so empty slots cannot be
								// pressed.
								m_BimButton_RayCast[ii].raycastTarget = true;
							}
							else
							{
								bimImage.enabled = false;
								m_BackGroundImage[ii].sprite = m_BackGroundSpriteEmpty;

								// During strengthening, an empty slot keeps its current background
								// color.
								if (m_strengthenWindow.activeSelf == false)
								{
									m_BackGroundImage[ii].color = Color.white;
								}

								m_BimAmount[ii].enabled = false;
								m_BimEquip[ii].gameObject.SetActive(false);

								m_BimEmpty[ii].enabled = true;
								m_BimCheck[ii].gameObject.SetActive(false);
								m_BimButton_RayCast[ii].raycastTarget = false;
							}
						}
					}
				}
			}
		}
	}
}
