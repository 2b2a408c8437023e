using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;
using App.Scene;
using App.WebAPI;

namespace App
{
	/// <summary>
	/// The navigator's appearance making (UI_Canvas_Character_Create under NavMakingMain): face, hair style,
	/// hair and eye colour and voice of the navigator, chosen with the left/right buttons of the head and name
	/// pages and shown on the navigator's model; the last page's Next sends SetAppearanceData for owner 2 and
	/// closes the scene.
	/// </summary>
	public class NavMakingMenu : MonoBehaviour
	{
		const string HEAD = "UI_Layout_Character_Create_3/Button_Head/fade/";
		const string NAME = "UI_Layout_Character_Create_4/";

		UIPartsRoot m_UIPartsRoot = null;
		NavMakingMain m_ParentScene = null;
		CharacterNav m_Chr = null;
		ChrCreateParamCtrl m_ParamCtrl = new ChrCreateParamCtrl();
		ChrDefine.eGender m_Gender = ChrDefine.eGender.FEMALE;
		bool m_IsBreak = true;

		// The choices (indices into the parameter lists) and those when the menu opened.
		int m_Face, m_Hair, m_HairColor, m_EyeColor, m_Voice;
		int m_BaseFace, m_BaseHair, m_BaseHairColor, m_BaseEyeColor, m_BaseVoice;
		ChrTemplateData m_Temp = null;

		Text m_FaceText, m_HairText, m_HairColorText, m_EyeColorText, m_VoiceText;

		/// <summary>The scene that opened the menu.</summary>
		public void SetParentScene(NavMakingMain scene)
		{
			m_ParentScene = scene;
		}

		/// <summary>The navigator's model on the Home stage (HomeModel/NavPos).</summary>
		public CharacterNav GetChrNav()
		{
			if (null == m_Chr) { m_Chr = Home.FindStageModel<CharacterNav>("NavPos"); }
			return m_Chr;
		}

		/// <summary>True until the appearance has been saved.</summary>
		public bool IsBreak()
		{
			return m_IsBreak;
		}

		/// <summary>Whether a choice differs from the saved appearance.</summary>
		public bool CheckDiff()
		{
			return m_Face != m_BaseFace || m_Hair != m_BaseHair || m_HairColor != m_BaseHairColor
				|| m_EyeColor != m_BaseEyeColor || m_Voice != m_BaseVoice;
		}

		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();
			// The list size is read at tap time, so it follows the gender's current lists.
			addButton(HEAD + "Button_Face_Type_Left", (t, p) => step(ref m_Face, -1, faceList().Count));
			addButton(HEAD + "Button_Face_Type_Right", (t, p) => step(ref m_Face, 1, faceList().Count));
			addButton(HEAD + "Button_Hair_Style_Left", (t, p) => step(ref m_Hair, -1, hairList().Count));
			addButton(HEAD + "Button_Hair_Style_Right", (t, p) => step(ref m_Hair, 1, hairList().Count));
			addButton(HEAD + "Button_Hair_Color_Left", (t, p) => step(ref m_HairColor, -1, m_ParamCtrl.CmnColorList.Count));
			addButton(HEAD + "Button_Hair_Color_Right", (t, p) => step(ref m_HairColor, 1, m_ParamCtrl.CmnColorList.Count));
			addButton(HEAD + "Button_Eye_Color_Left", (t, p) => step(ref m_EyeColor, -1, m_ParamCtrl.CmnColorList.Count));
			addButton(HEAD + "Button_Eye_Color_Right", (t, p) => step(ref m_EyeColor, 1, m_ParamCtrl.CmnColorList.Count));
			addButton(NAME + "Player_Voice2/Button_Left", (t, p) => step(ref m_Voice, -1, voiceList().Count));
			addButton(NAME + "Player_Voice2/Button_Right", (t, p) => step(ref m_Voice, 1, voiceList().Count));
			addButton(NAME + "Next_Root/Button_Next", OnDecideButton);
			m_FaceText = m_UIPartsRoot.FindComponent<Text>(HEAD + "face_Type/Text");
			m_HairText = m_UIPartsRoot.FindComponent<Text>(HEAD + "Hair_Style/Text");
			m_HairColorText = m_UIPartsRoot.FindComponent<Text>(HEAD + "Hair_Color/Text");
			m_EyeColorText = m_UIPartsRoot.FindComponent<Text>(HEAD + "Eye_Color/Text");
			m_VoiceText = m_UIPartsRoot.FindComponent<Text>(NAME + "Player_Voice2/Text");
		}

		void addButton(string path, UIManager.EventCallback cb)
		{
			GameObject go = m_UIPartsRoot.FindChildGameObject(path);
			if (null == go) { return; }
			go.GetComponent<Button>();
			UIUtil.AddEventHandler(go, cb);
		}

		/// <summary>Reads the parameter tables and the navigator's saved appearance.</summary>
		IEnumerator Start()
		{
			// The navigator's appearance and costume user data must be loaded before
			// LoadToUserDataNav reads them.
			var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)(E_UD_UPDATE.FLG_NAV_APPEARANCE | E_UD_UPDATE.FLG_NAV_COSTUME)).GetEnumerator();
			while (serializer.MoveNext()) { yield return serializer.Current; }
			// The parameter lists must be set up before the saved values are mapped to indices.
			m_ParamCtrl.Setup();
			ChrTemplateData.LoadToUserDataNav(out m_Temp);
			// The saved gender picks the male or female face, hair and voice lists. This menu
			// never changes it.
			m_Gender = m_Temp.m_Gender;
			// Slot 1 holds hair and slot 2 the face. A saved part missing from the list maps to
			// index 0.
			m_Hair = indexOf(hairList(), m_Temp.m_Parts1);
			m_Face = indexOf(faceList(), m_Temp.m_Parts2);
			m_HairColor = colorIndex(m_Temp.m_ColHair1);
			m_EyeColor = colorIndex(m_Temp.m_ColEye1);
			var app = SingletonGO<UserDataManager>.Instance.GetData<UDNavAppearance>();
			var data = null != app && null != app.GetNavAppearance() ? app.GetNavAppearance().dataList : null;
			m_Voice = 0;
			List<VoiceParam> voices = voiceList();
			// The voice is matched by VoiceParam.index. It stays 0 without data or a match, and
			// the last match wins.
			for (int i = 0; null != data && i < voices.Count; i++)
			{
				if (voices[i].index == data.voice) { m_Voice = i; }
			}
			// The base values are the mapped indices, so CheckDiff compares list positions.
			m_BaseFace = m_Face; m_BaseHair = m_Hair; m_BaseHairColor = m_HairColor; m_BaseEyeColor = m_EyeColor; m_BaseVoice = m_Voice;
			GetChrNav();
			LocalSystem<HomeCamera>.Instance.SetAnmBool("MenuChrCreate02", true);
			apply();
		}

		List<ChrCreatePartsParam> faceList() { return ChrDefine.eGender.MALE == m_Gender ? m_ParamCtrl.MaleFaceList : m_ParamCtrl.FemaleFaceList; }
		List<ChrCreatePartsParam> hairList() { return ChrDefine.eGender.MALE == m_Gender ? m_ParamCtrl.MaleHairList : m_ParamCtrl.FemaleHairList; }
		List<VoiceParam> voiceList() { return ChrDefine.eGender.MALE == m_Gender ? m_ParamCtrl.MaleVoiceList : m_ParamCtrl.FemaleVoiceList; }

		static int indexOf(List<ChrCreatePartsParam> list, string partsName)
		{
			int i = list.FindIndex(p => p.partsName == partsName);
			return i < 0 ? 0 : i;
		}

		int colorIndex(Color color)
		{
			string str = Utility.ColorToStr(color);
			int i = m_ParamCtrl.CmnColorList.FindIndex(c => Utility.ColorToStr(c.Color) == str);
			return i < 0 ? 0 : i;
		}

		/// <summary>Moves a choice one step left or right, wrapping round the list.</summary>
		object step(ref int value, int delta, int count)
		{
			// An empty list leaves the choice unchanged and plays no sound.
			if (0 >= count) { return null; }
			SoundPlayer.OK();
			// Adding count keeps the result non-negative when stepping left. With count 5: 0 - 1
			// gives 4, and 4 + 1 gives 0.
			value = (value + delta + count) % count;
			apply();
			return null;
		}

		/// <summary>Shows the choices and puts them on the navigator's model.</summary>
		void apply()
		{
			List<ChrCreatePartsParam> faces = faceList(), hairs = hairList();
			List<VoiceParam> voices = voiceList();
			List<ChrCreateColorParam> colors = m_ParamCtrl.CmnColorList;
			// Each index is checked against its list, because a fallback 0 is still out of range
			// for an empty list.
			if (null != m_FaceText && m_Face < faces.Count) { m_FaceText.text = faces[m_Face].name; }
			if (null != m_HairText && m_Hair < hairs.Count) { m_HairText.text = hairs[m_Hair].name; }
			if (null != m_HairColorText && m_HairColor < colors.Count) { m_HairColorText.text = colors[m_HairColor].name; }
			if (null != m_EyeColorText && m_EyeColor < colors.Count) { m_EyeColorText.text = colors[m_EyeColor].name; }
			if (null != m_VoiceText && m_Voice < voices.Count) { m_VoiceText.text = voices[m_Voice].name; }
			// Buttons can fire before Start has loaded the template. Until then only the labels
			// change.
			if (null == m_Temp) { return; }
			CharacterNav chr = GetChrNav();
			// The model is updated only once it is initialised.
			if (null != chr && chr.IsInit) { chr.SetChrFromChrTemplate(template(), true); }
		}

		/// <summary>The saved template with the choices put in.</summary>
		ChrTemplateData template()
		{
			List<ChrCreatePartsParam> faces = faceList(), hairs = hairList();
			List<ChrCreateColorParam> colors = m_ParamCtrl.CmnColorList;
			// This fills m_Temp in place and returns the same object each call.
			if (m_Hair < hairs.Count) { m_Temp.m_Parts1 = hairs[m_Hair].partsName; }
			if (m_Face < faces.Count) { m_Temp.m_Parts2 = faces[m_Face].partsName; }
			if (m_HairColor < colors.Count) { m_Temp.m_ColHair1 = colors[m_HairColor].Color; }
			if (m_EyeColor < colors.Count) { m_Temp.m_ColEye1 = colors[m_EyeColor].Color; }
			return m_Temp;
		}

		object OnDecideButton(GameObject target, object[] cbParams)
		{
			SoundPlayer.OK();
			// With nothing changed the scene closes without sending, and IsBreak stays true.
			if (!CheckDiff())
			{
				m_ParentScene.CloseScene();
				return null;
			}
			StartCoroutine(setAppearance());
			return null;
		}

		/// <summary>Sends the navigator's appearance (owner 2), reads it back and closes the scene.</summary>
		IEnumerator setAppearance()
		{
			ChrTemplateData temp = template();
			List<VoiceParam> voices = voiceList();
			// Fixed order: gender name, empty string, hair, face, seven scales, hair, skin and eye
			// colour strings, then the voice index (empty when none).
			object[] data = new object[]
			{
				temp.m_Gender.ToString("G"), string.Empty, temp.m_Parts1, temp.m_Parts2,
				temp.m_Scale, temp.m_ScaleHead, temp.m_ScaleBreast, temp.m_ScaleSpine, temp.m_ScaleHip, temp.m_ScaleArms, temp.m_ScaleLegs,
				Utility.ColorToStr(temp.m_ColHair1), Utility.ColorToStr(temp.m_ColSkin1), Utility.ColorToStr(temp.m_ColEye1),
				m_Voice < voices.Count ? voices[m_Voice].index : string.Empty,
			};
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			bool isOk = false;
			// Only the success callback sets isOk.
			var api = new API_SetAppearanceData(2, data, (info, code, result) => { isOk = true; }, (info, code) => null);
			var coroutine = api.CallCoroutine(false);
			while (coroutine.MoveNext()) { yield return coroutine.Current; }
			if (isOk)
			{
				m_IsBreak = false;
				// The navigator data is marked stale and read again, so later reads see the saved
				// appearance.
				SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.eUD_FLAG_BIT.NAV);
				var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)UserDataManager.eUD_FLAG_BIT.NAV, false).GetEnumerator();
				while (serializer.MoveNext()) { yield return serializer.Current; }
			}
			LocalSystem<NowLoading>.Instance.EndLoading();
			// On failure, loading ends and the scene stays open, so Next can be pressed again.
			if (isOk) { m_ParentScene.CloseScene(); }
		}
	}
}
