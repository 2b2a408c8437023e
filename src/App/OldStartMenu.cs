using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using App;
using App.Scene;
using Zenlavan;

using AppDebug.AppCommand;

namespace App
{
	/// <summary>
	/// Old start menu UI: lets the player pick a character and nickname and hands the results to
	/// the ChrCustom scene.
	/// </summary>
	public class OldStartMenu : MonoBehaviour
	{

		enum MenuState
		{
			Title,
			Lobby,
			Room,
			RoomCreate,
			WaitStartGame,
			Finish,
			Loading,
		}

		/// <summary>
		/// ルーム情報のUI
		/// </summary>
		[System.Serializable]
		public class RoomInfoUI
		{
			public Button m_Button;
			public Image m_MapImage;
			public GameObject m_Line;
			public Text m_RoomName;
			public GameObject m_TirImage;
			public GameObject m_LineCenter;
			public Text m_ChrName;
			public List<Image> m_JoinCountIcon;
			public GameObject m_Empty;
			public Text m_StageName;
			public Text m_Rule;
			public GameObject m_BattleNow;
			public GameObject m_BackWindow;

			public RoomInfoUI()
			{
				m_Button = null;
				m_MapImage = null;
				m_Line = null;
				m_RoomName = null;
				m_TirImage = null;
				m_LineCenter = null;
				m_ChrName = null;
				m_JoinCountIcon = new List<Image>();
				m_Empty = null;
				m_StageName = null;
				m_Rule = null;
				m_BattleNow = null;
				m_BackWindow = null;
			}

			public void SetActive(bool b)
			{
				m_Button.enabled = b;
				m_MapImage.gameObject.SetActive(b);
				m_Line.gameObject.SetActive(b);
				m_RoomName.gameObject.SetActive(b);
				m_TirImage.gameObject.SetActive(b);
				m_LineCenter.gameObject.SetActive(false);
				m_ChrName.gameObject.SetActive(b);
				m_JoinCountIcon[0].transform.parent.gameObject.SetActive(b);
				m_Empty.SetActive(!b);
				m_StageName.transform.parent.gameObject.SetActive(b);
				m_Rule.transform.parent.gameObject.SetActive(b);
				m_BattleNow.SetActive(false);
				m_BackWindow.SetActive(true);
			}

		}

		/// <summary>
		/// 入室者のUI
		/// </summary>
		[System.Serializable]
		public class JoinMemberInfoUI
		{
			public Image m_ChrImage;
			public GameObject m_Empty;
			public GameObject m_TypeHost;
			public GameObject m_TypeYou;
			public Text m_Name;
			public GameObject[] m_BackWindow;
			public GameObject m_LineCenter;
			public JoinMemberInfoUI()
			{
				m_ChrImage = null;
				m_Empty = null;
				m_TypeHost = null;
				m_TypeYou = null;
				m_Name = null;
				m_BackWindow = new GameObject[3];
				m_LineCenter = null;
			}

			public void SetActive(bool b)
			{
				m_ChrImage.gameObject.SetActive(b);
				m_Empty.SetActive(!b);
				m_TypeHost.SetActive(false);
				m_TypeYou.SetActive(false);
				m_Name.gameObject.SetActive(b);
				m_BackWindow[0].SetActive(b);
				m_BackWindow[2].SetActive(b);
				m_LineCenter.SetActive(false);
			}
		}

		private List<string> m_ChrNameList = new List<string>();
		private Dictionary<string, Sprite> m_ChrIconDic = new Dictionary<string, Sprite>();
		private Dictionary<string, string> m_ChrNameDic = new Dictionary<string, string>();
		/// <summary>
		/// Display names by selection number; index 6 means random and index 7 is reused as the
		/// "User" entry. CHR_ICON_NAME must keep the same order and length.
		/// </summary>
		private string[] CHR_NAME =
		{
			"ヒミコ",
			"坂本 竜太",
			"カスタム01",
			"カスタム03",
			"カスタム04",
			"カスタム02",
			"ランダム",
			"カスタム",
		};
		private string[] CHR_ICON_NAME =
		{
			"chr_icon00",
			"chr_icon01",
			"chr_icon02",
			"chr_icon04",
			"chr_icon05",
			"chr_icon03",
			"chr_iconxx",
			"chr_iconxx",
		};

		private MenuState menuState = MenuState.Title;

		private ChrTemplate m_ChrTemplate;
		private App.Scene.ChrCustom m_CurrentScene;
		private bool m_IsSetupEnd = false;
		private UISpriteList m_SpriteList;
		private menu_UIRootCtrl m_MenuUIRootCtrl;

		// プレイヤー情報UI関連
		InputField m_NameInputField;
		/// <summary>
		/// Limit for the player name in characters; longer text is cut once the field loses focus.
		/// </summary>
		private static readonly int PLAYER_NAME_LIMIT = 8;
		private menu_SelectUICtrl m_ChrSelect;
		private int m_SelectChrNo;

		// ロビー、プレイヤー情報
		private Text m_PlayerInfoName;
		private Image m_PlayerInfoImage;
		private Text m_PlayerInfoChrName;

		// RoomInfo
		private List<RoomInfoUI> m_RoomInfoList = new List<RoomInfoUI>();

		// ルーム作成
		private InputField m_RoomNameInputField;

		// 部屋内情報
		private List<JoinMemberInfoUI> m_JoinMemberInfoList = new List<JoinMemberInfoUI>();

		private void Start()
		{
			// Resourcesから情報取得
			m_ChrTemplate = Resources.Load<ChrTemplate>("chara/ChrTemplate");
			if (m_ChrTemplate != null)
			{
				// Order of m_ChrNameList follows the template data and is matched by index to
				// CHR_NAME and CHR_ICON_NAME, so the template must not hold more entries than
				// those arrays.
				for (var i = 0; i < m_ChrTemplate.Data.Count; i++)
				{
					m_ChrNameList.Add( m_ChrTemplate.Data[i].m_Name);
				}
			}

			// Must run before SetupUI and before any public method, since they all use
			// m_CurrentScene.
			SetupCurrentScene();

			SetupUI();

			menuState = MenuState.Title;
		}


		/// <summary>
		/// 実行 //////////////////////
		/// </summary>
		private void Update()
		{
			UIUpdate();
		}

		#region Public Methods

		public void SetSelectCharaData()
		{
			var index = m_SelectChrNo;
			// Selection 7 is the custom slot and is not expected here; nothing is saved in that
			// case.
			if (index == 7)
			{
				AppDebug.Debug.LogError("来ない想定");
				return;
			}

			// ランダムだったら
			if (index == 6)
			{
				// Random picks any template, including ones beyond the preset slots; the upper
				// bound of Range is exclusive.
				index = UnityEngine.Random.Range(0, m_ChrNameList.Count);
			}

			ChrTemplateData temp = m_ChrTemplate.Get(m_ChrNameList[index]);

			// 外見を変更する
			SetAppearanceData(temp);

			// ゲンダを変更する
			SetChangeGender(temp);
		}

		public void ApplyUserName()
		{
			m_CurrentScene.SetChangeName(m_PlayerInfoName.text);
		}

		public void SetAppearanceData(ChrTemplateData temp)
		{
			if (temp == null) { return; }
			// Order of this array is the order the appearance request expects; the name is taken
			// from the lobby label, not the input field.
			var data = new object[]
			{
				temp.m_Gender.ToString("G"),
				m_PlayerInfoName.text,
				temp.m_Parts5,
				temp.m_Parts4,
				temp.m_Scale,
				temp.m_ScaleHead,
				temp.m_ScaleBreast,
				temp.m_ScaleSpine,
				temp.m_ScaleHip,
				temp.m_ScaleArms,
				temp.m_ScaleLegs,
				Utility.ColorToStr(temp.m_ColHair1),
				Utility.ColorToStr(temp.m_ColSkin1),
				Utility.ColorToStr(temp.m_ColEye1),
				(int)ItemData.eItemIndex.FirstUse_Accessory_HeadBand,
			};
			SetAppearanceData(data);
		}

		public void SetAppearanceData(object[] data)
		{
			m_CurrentScene.SetAppearanceData(data);
		}

		public void SetChangeGender(ChrTemplateData temp)
		{
			bool b = false;
	        var rootGo = GameObject.Find("SavedModel_Main");
	        if (rootGo != null)
	        {
	            var model = rootGo.transform.Find("model");
	            if (model != null)
	            {
	            	// Gender change is reported only when the saved model exists and differs;
	            	// without the model b stays false and clothes are not reset.
	            	b = !(model.GetComponent<ChrModelCtrl>().Gender == temp.m_Gender);
	            }
	        }
			m_CurrentScene.SetGender(b, temp.m_Gender);
		}

		#endregion

		#region Private Methods

		private void SetupUI()
		{
			// SpliteList
			GameObject spriteList = GameObject.Find("SpriteList");
			if (spriteList != null)
			{
				m_SpriteList = spriteList.GetComponent<UISpriteList>();
				if (m_SpriteList != null)
				{
					for (var i=0; i<m_ChrNameList.Count; i++)
					{
						var icon = m_SpriteList.Get( CHR_ICON_NAME[i]);
						if (icon != null)
						{
							m_ChrIconDic.Add( m_ChrNameList[i], icon);
						}
					}
				}
			}

			// Runs even when SpriteList was not found, in which case m_SpriteList is null here.
			m_ChrIconDic.Add("User", m_SpriteList.Get( CHR_ICON_NAME[7]));

			for (var i=0; i<m_ChrNameList.Count; i++)
			{
				// Dictionary.Add throws on duplicate keys, so template names must be unique and
				// not equal "User".
				m_ChrNameDic.Add( m_ChrNameList[i], CHR_NAME[i]);
			}
			m_ChrNameDic.Add("User", CHR_NAME[7]);

			// PlayerInfoUI
			GameObject MenuUICtrl = GameObject.Find("Menu_Ctrl");
			if (MenuUICtrl != null)
			{
				m_MenuUIRootCtrl = MenuUICtrl.GetComponent<menu_UIRootCtrl>();
				if (m_MenuUIRootCtrl != null)
				{
					m_MenuUIRootCtrl.m_Menu = this;
				}

				var trans = MenuUICtrl.transform.Find("00_PlayerSelect/NameButtonRoot/NameButton/Window/InputField");
				if (trans != null)
				{
					m_NameInputField = trans.GetComponent<InputField>();
					if (m_NameInputField != null)
					{
						// Default name such as "p4821"; Range with ints excludes 9999, giving 1 to
						// 9998.
						m_NameInputField.text = "p" + UnityEngine.Random.Range(1, 9999);
					}
				}

				trans = MenuUICtrl.transform.Find("00_PlayerSelect");
				if (trans != null)
				{
					m_ChrSelect = trans.GetComponent<menu_SelectUICtrl>();
				}

				trans = MenuUICtrl.transform.Find("01_Lobby/Main_UI/selfName/playerNameText");
				if (trans != null)
				{
					m_PlayerInfoName = trans.GetComponent<Text>();
				}

				trans = MenuUICtrl.transform.Find("01_Lobby/Main_UI/selfName/Image");
				if (trans != null)
				{
					m_PlayerInfoImage = trans.GetComponent<Image>();
				}

				trans = MenuUICtrl.transform.Find("01_Lobby/Main_UI/selfName/chrNameText");
				if (trans != null)
				{
					m_PlayerInfoChrName = trans.GetComponent<Text>();
				}

				//ルーム情報UI
				m_RoomInfoList.Clear();
				for (var i=0; i<8; i++)
				{
					var temp = new RoomInfoUI();

					var path = "01_Lobby/Main_UI/RoomObjects/RoomInfo" + string.Format("{0:D2}", i);
					trans = MenuUICtrl.transform.Find(path);
					if (trans != null)
					{
						temp.m_Button = trans.GetComponent<Button>();
					}
					path += "/Window/";
					trans = MenuUICtrl.transform.Find(path + "mapImage");
					if (trans != null)
					{
						temp.m_MapImage = trans.GetComponent<Image>();
					}
					trans = MenuUICtrl.transform.Find(path + "line");
					if (trans != null)
					{
						temp.m_Line = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "roomNameText");
					if (trans != null)
					{
						temp.m_RoomName = trans.GetComponent<Text>();
					}
					trans = MenuUICtrl.transform.Find(path + "TirImage");
					if (trans != null)
					{
						temp.m_TirImage = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "chrNameText");
					if (trans != null)
					{
						temp.m_ChrName = trans.GetComponent<Text>();
					}
					trans = MenuUICtrl.transform.Find(path + "lineCenter");
					if (trans != null)
					{
						temp.m_LineCenter = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "EmptyText");
					if (trans != null)
					{
						temp.m_Empty = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "stageImage/rule");
					if (trans != null)
					{
						temp.m_StageName = trans.GetComponent<Text>();
					}
					trans = MenuUICtrl.transform.Find(path + "ruleImage/rule");
					if (trans != null)
					{
						temp.m_Rule = trans.GetComponent<Text>();
					}
					trans = MenuUICtrl.transform.Find(path + "BattleNowWindow");
					if (trans != null)
					{
						temp.m_BattleNow = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "BackWindow");
					if (trans != null)
					{
						temp.m_BackWindow = trans.gameObject;
					}

					var path1 = path + "chrCount";
					for (var j=0; j<8; j++)
					{
						// Appends to path1 each pass, so the icons are looked up nested, e.g.
						// chrCount/count00/count01, not as siblings.
						path1 += "/count" + string.Format("{0:D2}", j);
						trans = MenuUICtrl.transform.Find(path1);
						if (trans != null)
						{
							temp.m_JoinCountIcon.Add( trans.GetComponent<Image>());
						}
					}

					m_RoomInfoList.Add(temp);
				}

				trans = MenuUICtrl.transform.Find("01_Lobby/PopUp_UI/RootWindow/RoomName_Root/InputField");
				if (trans != null)
				{
					m_RoomNameInputField = trans.GetComponent<InputField>();
					if (m_RoomNameInputField != null)
					{
						m_RoomNameInputField.text = "Room-" + Utility.GetRandomString(4);
					}
				}

				m_JoinMemberInfoList.Clear();
				// Slots 0 to 7; m_BackWindow slots 0, 1 and 2 map to BackWindow, BackWindow (1)
				// and BackWindow (3).
				for (var i=0; i<8; i++)
				{
					var temp = new JoinMemberInfoUI();

					var path = "02_Matching/Main_UI/RoomObjects/RoomInfo" + string.Format("{0:D2}", i) + "/Window/";
					trans = MenuUICtrl.transform.Find(path + "Image");
					if (trans != null)
					{
						temp.m_ChrImage = trans.GetComponent<Image>();
					}

					trans = MenuUICtrl.transform.Find(path + "EmptyText");
					if (trans != null)
					{
						temp.m_Empty = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "UserPramWindow_host");
					if (trans != null)
					{
						temp.m_TypeHost = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "UserPramWindow_you");
					if (trans != null)
					{
						temp.m_TypeYou = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "userNameText");
					if (trans != null)
					{
						temp.m_Name =  trans.GetComponent<Text>();
					}
					trans = MenuUICtrl.transform.Find(path + "BackWindow");
					if (trans != null)
					{
						temp.m_BackWindow[0] = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "BackWindow (1)");
					if (trans != null)
					{
						temp.m_BackWindow[1] = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "BackWindow (3)");
					if (trans != null)
					{
						temp.m_BackWindow[2] = trans.gameObject;
					}
					trans = MenuUICtrl.transform.Find(path + "lineCenter");
					if (trans != null)
					{
						temp.m_LineCenter = trans.gameObject;
					}

					m_JoinMemberInfoList.Add(temp);
				}
			}

			// Set even if Menu_Ctrl was missing, so UIUpdate then runs with unset fields and
			// relies on its own null checks.
			m_IsSetupEnd = true;
		}

		// UIの動き
		private void UIUpdate()
		{
			if (!m_IsSetupEnd)
			{
				return;
			}

			switch (menuState)
			{
				case MenuState.Title:
				{
					InputPlayerNameUpdate();
					SelectChrNoUpdate();
				}
				break;

				default:
				{
					
				}
				break;
			}
		}

		public void CloseCreateRoomButton()
		{
			AppDebug.Debug.Log("CloseCreateRoomButton");

			menuState = MenuState.Lobby;
		}

		private void InputPlayerNameUpdate()
		{
			// 長さ
			if (m_NameInputField == null) { return; }
			// While the field has focus the text may run past the limit; the label then keeps its
			// last value of at most eight characters.
			if (!m_NameInputField.isFocused && m_NameInputField.text.Length > PLAYER_NAME_LIMIT)
			{
				m_NameInputField.text = m_NameInputField.text.Substring(0, PLAYER_NAME_LIMIT);
			}
			if (m_NameInputField.text.Length <= PLAYER_NAME_LIMIT)
			{
				m_PlayerInfoName.text = m_NameInputField.text;
			}
			// An empty name is replaced by a random "p" name so the saved name is never empty.
			if (string.IsNullOrEmpty(m_PlayerInfoName.text))
			{
				m_PlayerInfoName.text = "p" + UnityEngine.Random.Range(1, 9999);
			}
		}

		private void SelectChrNoUpdate()
		{
			if (m_ChrSelect == null) { return; }
			// Every selected child overwrites the number, so the last selected one wins.
			for (var i=0; i<m_ChrSelect.m_Child.Count; i++)
			{
				if (m_ChrSelect.m_Child[i].m_isSelect)
				{
					m_SelectChrNo = m_ChrSelect.m_Child[i].m_No;


					// Out-of-range numbers still update m_SelectChrNo but leave the shown icon and
					// name unchanged.
					if (CHR_NAME.Length > m_SelectChrNo && CHR_ICON_NAME.Length > m_SelectChrNo)
					{
						m_PlayerInfoImage.sprite = m_SpriteList.Get(CHR_ICON_NAME[m_SelectChrNo]);
						m_PlayerInfoChrName.text = CHR_NAME[m_SelectChrNo];
					}
				}
			}
		}


		private void SetupCurrentScene()
		{
			if(Singleton<SceneManager>.Instance == null) { return; }
			var rootScene = Singleton<SceneManager>.Instance.RootScene;
			if(rootScene == null) { return; }
			// Leaves m_CurrentScene null when no ChrCustom sub-scene is active.
			m_CurrentScene = rootScene.GetSubScene<ChrCustom>(false);
		}

		private void MoveMainMenu()
		{
			if(m_CurrentScene == null) { return; }
			m_CurrentScene.MoveMainMenu();
		}

		public void GoLobbyButton()
		{
			AppDebug.Debug.Log("GoLobbyButton");

			MoveMainMenu();
		}

		#endregion
	}
}
