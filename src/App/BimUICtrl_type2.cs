/*
 * Shows a compact bim selector for the main character. Update colors one indicator per pouch and
 * fills the icon slots from the filled pouches around the current one. equipAdd steps the current
 * pouch forward or back with wraparound, skips empty pouches, and stores the result in BimCtrl.
 * AllCheck is shared by both: when no pouch other than the current one holds items, the selector
 * shows empty slots and equipAdd does nothing. The main character is found lazily and rechecked
 * every two seconds.
 */
namespace App
{
	using UnityEngine;
	using App.CrossPlatformInput;
	using UnityEngine.UI;

	public class BimUICtrl_type2 : MonoBehaviour
	{
		Character m_MainChr = null;
		
		public Sprite m_BackGroundSprite;
		public Sprite m_BackGroundSpriteEmpty;
		public Image[] m_PouchCount;

		public Image m_BimImageCurrent;
		public Text m_BimAmountCurrent;
		public Image m_BimCancelImageCurrent;
		public Image[] m_BimImage;
		public Image[] m_BackGroundImage;
		public Image[] m_BackGroundImage2;
		public ChangeIcon[] m_bimWindows;
		public Text[] m_BimEmpty;


		public GameObject m_showCheckObj;
		public Color m_gray;
		public Color m_black;
		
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

		public void bimWindowsReset()
		{
			foreach (ChangeIcon aa in m_bimWindows)
			{
				aa.Reset();
			}
		}

		/// <summary>
		/// True when every pouch except the current one has a zero count; for example, counts 0, 5,
		/// 0 with current pouch 1 give true. Only m_Num is checked, not m_Type.
		/// </summary>
		bool AllCheck()
		{
			BimCtrl b = m_MainChr.GetBimCtrl;
			
			bool x = true;
			for (int i = 0; i < b.BimPouchCount; i++)
			{
				BimCtrl.BimInfo info = b.GetBimPouch (i); 
				if (info.m_Num != 0 && b.CurrentPouchId != i )
				{
					x = false;
				}
			}
			return x;
		}

		/// <summary>
		/// amount is added to CurrentPouchId, and a result past either end wraps once to the first
		/// or the last pouch.
		/// </summary>
		public void equipAdd( int amount )
		{
			if (m_MainChr == null)
			{
				return;
			}

			if (AllCheck ())
			{//選択できるものが無い場合..
				return;
			}


			//選択中なら解除する..
			if (m_showCheckObj.activeSelf)
			{
				// Finds BimSelect by name on each call and closes its toggle only when
				// m_AcriveCheck is set.
				ToggleAnimation anime = GameObject.Find ("BimSelect").GetComponent<ToggleAnimation > ();
				if (anime.m_AcriveCheck != null )
				{
					anime.CloseOnly ();
				}
			}

			BimCtrl _bimCtrl = m_MainChr.GetBimCtrl;		
			int newPouchID = _bimCtrl.CurrentPouchId + amount;				
			if (newPouchID >= _bimCtrl.BimPouchCount) 
			{
				newPouchID = 0; 
			} 
			else if (newPouchID < 0)
			{
				newPouchID = _bimCtrl.BimPouchCount - 1; 
			}

			// Bounds each skip loop to BimPouchCount + 1 steps, so the search stops even if no
			// pouch is filled.
			int ngCount = _bimCtrl.BimPouchCount;
			BimCtrl.BimInfo  info = _bimCtrl.GetBimPouch(newPouchID);			
			if (info != null)
			{				
				// Negative amounts search downward and others upward for the next pouch with a
				// type and a nonzero count; with 4 pouches, current 3 and amount +1, the index
				// wraps to 0 and moves to 1 if 0 is empty.
				if (amount < 0)
				{
					while( _bimCtrl.GetBimPouch(newPouchID).m_Type == -1 || _bimCtrl.GetBimPouch(newPouchID).m_Num == 0)//エラーチェック
					{
						newPouchID--;
						if (newPouchID < 0)
						{
							newPouchID = _bimCtrl.BimPouchCount -1; 				
						}
						ngCount--;
						if (ngCount < 0){ break; }
					}
				}
				else
				{
					while( _bimCtrl.GetBimPouch(newPouchID).m_Type == -1 || _bimCtrl.GetBimPouch(newPouchID).m_Num == 0)//エラーチェック
					{
						newPouchID++;		
						if (newPouchID >= _bimCtrl.BimPouchCount)
						{
							newPouchID = 0; 
						}
						ngCount--;
						if (ngCount < 0){ break; }
					}
				}
			}

			m_MainChr.GetBimCtrl.SetCurrentPouchId(newPouchID);
			// Restarts the set motion from time 0, so every change replays it.
			m_BimImageCurrent.transform.parent.GetComponent<Animator>().Play("BimCtrl_Set_mot", 0, 0.0f);
		}
		
		float m_reGetTimer = 2.0f;
		
		void Update()
		{
			if (m_MainChr == null)
			{
				getMainChr();
				return;
			}

			m_reGetTimer -= Time.deltaTime;
			if (m_reGetTimer < 0.0f)
			{
				if (!LocalSystem<CharacterManager>.Instance.IsMainChr(m_MainChr.gameObject))
				{
					getMainChr();
				}
				m_reGetTimer = 2.0f;
			}	
			
			if (m_MainChr != null && m_MainChr.GetBimCtrl != null)
			{
				BimCtrl _bimCtrl = m_MainChr.GetBimCtrl;	

				// Indicators past the pouch count are m_gray; the current filled pouch is yellow,
				// empty pouches are m_black, and other filled pouches are m_gray.
				for (int ii = 0; ii < m_PouchCount.Length; ii++)
				{
					Image jj = m_PouchCount[ii];
					if (_bimCtrl.BimPouchCount <= ii)
					{
						jj.color = m_gray;	
					}
					else
					{			
						BimCtrl.BimInfo pInfo = _bimCtrl.GetBimPouch(ii);
						if (_bimCtrl.CurrentPouchId == ii &&  pInfo.m_Num != 0 && pInfo.m_Type != -1)
						{
							jj.color = Color.yellow;
						}
						else if (pInfo.m_Num == 0 || pInfo.m_Type == -1)
						{
							jj.color = m_black;
						}
						else
						{
							jj.color = m_gray;
						}
					}
				}




				if (AllCheck ())
				{//選択できるものが無い場合は空を表示する...
					// Every slot gets the empty sprite, a half-transparent gray background and a
					// fully transparent second background.
					int j = 0;
					foreach (Image im in m_BimImage)
					{
						im.enabled = false;
						m_BackGroundImage[j].sprite = m_BackGroundSpriteEmpty;
						m_BackGroundImage[j].color = new Color(0.5f, 0.5f, 0.5f, 0.5f);	
						m_BackGroundImage2[j].color = new Color(0.5f, 0.5f, 0.5f, 0.0f);	
						if (m_BimEmpty != null && m_BimEmpty.Length > j && null != m_BimEmpty[j])
						{
							m_BimEmpty[j].enabled = true;			
						}
						j++;
					}
				}
				else
				{
					// Searches at most about one full lap in each direction, so pouches that
					// AllCheck counts but that cannot be shown cannot hang here.
					int ngCount = _bimCtrl.BimPouchCount;
					// pObj searches backward from the pouch before the current one for a filled
					// pouch; with 4 pouches, current 0 and pouch 3 empty, it goes 3 to 2.
					int pObj = _bimCtrl.CurrentPouchId - 1;
					if (pObj < 0) 
					{
						pObj = _bimCtrl.BimPouchCount - 1; 
					}
					while( (_bimCtrl.GetBimPouch(pObj).m_Type == -1 || _bimCtrl.GetBimPouch(pObj).m_Num == 0) && ngCount-- > 0)
					{
						pObj--;		
						if (pObj < 0)
						{
							pObj = _bimCtrl.BimPouchCount - 1; 
						}
					}				
					int nObj = _bimCtrl.CurrentPouchId + 1;
					ngCount = _bimCtrl.BimPouchCount;
					if (nObj >= _bimCtrl.BimPouchCount) 
					{
						nObj = 0; 
					}
					while( (_bimCtrl.GetBimPouch(nObj).m_Type == -1 || _bimCtrl.GetBimPouch(nObj).m_Num == 0) && ngCount-- > 0)
					{
						nObj++;		
						if (nObj >= _bimCtrl.BimPouchCount)
						{
							nObj = 0; 
						}
					}				


					// The first slot shows pObj, and every later slot shows nObj because pObj is
					// set to nObj after each pass.
					int j = 0;
					foreach (Image im in m_BimImage)
					{
						if (_bimCtrl.GetBimPouch(pObj).m_Type != -1 && _bimCtrl.GetBimPouch(pObj).m_Num != 0)
						{
							im.enabled = true;						
							// Compares against the applied sprite's own name instead of a cache,
							// so the request repeats on each frame while the names differ.
							if (im.sprite == null || im.sprite.name != _bimCtrl.GetBimPouch(pObj).m_Param.uiSpriteName)
							{
								LocalSystem<InGameSpriteManager>.Instance.ReqApplyBimIcon(im, _bimCtrl.GetBimPouch(pObj).m_Param.uiSpriteName);
							}
							m_BackGroundImage[j].sprite = m_BackGroundSprite;
							m_BackGroundImage2[j].color = new Color(1.0f, 1.0f, 1.0f, 0.7f);	

							m_BackGroundImage[j].color = Color.white;
							if (m_BimEmpty != null && m_BimEmpty.Length > j && null != m_BimEmpty[j])
							{
								m_BimEmpty[j].enabled = false;			
							}
						}
						else
						{
							im.enabled = false;
							m_BackGroundImage[j].sprite = m_BackGroundSpriteEmpty;	
							m_BackGroundImage[j].color = new Color(0.5f, 0.5f, 0.5f, 0.5f);	
							m_BackGroundImage2[j].color = new Color(0.5f, 0.5f, 0.5f, 0.0f);	
							if (m_BimEmpty != null && m_BimEmpty.Length > j && null != m_BimEmpty[j])
							{
								m_BimEmpty[j].enabled = true;			
							}
						}
						pObj = nObj;
						j++;
					}
				}
			}
	
		}
	}
}
