/*
 * Runs a four-page avatar editor over a character model already placed in the scene. Awake finds
 * the pages' widgets by path, wires their handlers and locates the model's controllers. It then
 * loads the model's current scales, colors, parts and voice into fields and snapshots them.
 * Handlers change the fields and push them into the scale, material and part controllers through
 * the Apply methods, while m_IsApplyEnd blocks input during coroutine rebuilds. On decide,
 * CheckDiff against the snapshot picks between closing straight away or sending appearance (and,
 * if needed, costume and navigator data) through web API coroutines, refreshing user data and
 * closing the parent scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zenlavan;
using App.WebAPI;
using App.Scene;

namespace App
{
	/// <summary>
	/// Added to the menu GameObject; it creates its own UIPartsRoot and SoundCtrl components at
	/// runtime, so it needs no inspector wiring beyond the UI hierarchy the paths in Awake expect.
	/// </summary>
	public class MakingMenu : MonoBehaviour
	{
		/// <summary>
		/// Each value is also an index into m_PageAnim, which Awake fills in this order (layouts 1
		/// to 4), so the list order and this enum must stay aligned.
		/// </summary>
		enum ePage : int
		{
			BASIC = 0,
			DETAIL,
			HEAD,
			CONFIRM,
		}

		/// <summary>
		/// Travels as the first element of a side button's custom data and is mapped back to a
		/// concrete slider in OnSliderSideButton.
		/// </summary>
		public enum eSliderType : int
		{
			HEIGHT = 0,
			WEIGHT,
			BREAST,
			DETAIL_HEIGHT,
			DETAIL_HEAD,
			DETAIL_ARM,
			DETAIL_WAIST,
			DETAIL_HIP,
			DETAIL_LEG,
			DETAIL_BREAST,
		}

		/// <summary>
		/// Component added in Awake; every UI lookup in this class goes through its path-based Find
		/// methods.
		/// </summary>
		UIPartsRoot m_UIPartsRoot = null;
		MakingMain m_ParentScene = null;
		CharacterCreate m_Chr = null;
		AvatarScaleCtrl m_AvatarScaleCtrl = null;
		AvatarMatCtrl m_AvatarMatCtrl = null;
		ChrModelCtrl m_ChrModelCtrl = null;
		bool m_IsMale = true;
		/// <summary>
		/// False while parameters are being loaded or the model is being rebuilt; slider handlers,
		/// gender, random and reset buttons return early while it is false.
		/// </summary>
		bool m_IsApplyEnd = true;
		/// <summary>
		/// Starts true and becomes false only in the appearance API success callback; read by
		/// callers through IsBreak.
		/// </summary>
		bool m_IsBreak = true;
		/// <summary>
		/// Set by ResetPresetSlider so that the onValueChanged callbacks raised by its own value
		/// writes leave the scales alone; LateUpdate clears it at the end of the frame.
		/// </summary>
		bool m_IsResetPreset = false;

		//------------------------------------------------
		// 共通
		//------------------------------------------------
		int	m_CurrentPage = (int)ePage.BASIC;
		/// <summary>
		/// One Animator per page, indexed by ePage; ChangePage uses it to fade pages in and out.
		/// </summary>
		List<Animator>	m_PageAnim = new List<Animator>();

		//------------------------------------------------
		// 基本設定
		//------------------------------------------------
		// Scale更新用
		float	m_ScaleBase		= 1.0f;
		float	m_ScaleHead		= 1.0f;
		float	m_ScaleArm		= 1.0f;
		float	m_ScaleHip		= 1.0f;
		float	m_ScaleWaist	= 1.0f;
		float	m_ScaleLeg		= 1.0f;
		float	m_ScaleBreast	= 1.0f;

		// 高さスライダー反映後の値
		float m_HeightRateArm = 0f;
		/// <summary>
		/// Offsets added to the weight-based rates; the final arm, hip, waist and leg scales are
		/// weight rate plus height offset, as recomputed by both basic sliders.
		/// </summary>
		float m_HeightRateHip = 0f;
		float m_HeightRateWaist = 0f;
		float m_HeightRateLeg = 0f;

		// 体重スライダー反映後の値
		float m_WeightRateArm = 1.0f;
		/// <summary>
		/// Weight rates start at 1 and height offsets at 0, so before any slider move each part
		/// scale sums to 1.
		/// </summary>
		float m_WeightRateHip = 1.0f;
		float m_WeightRateWaist = 1.0f;
		float m_WeightRateLeg = 1.0f;

		/// <summary>
		/// Basic-page sliders; their ranges depend on gender and are set in Init through
		/// SetSliderMinMax.
		/// </summary>
		Slider m_HeightSlider = null;
		Slider m_WeightSlider = null;
		Slider m_BreastSlider = null;
		
		// Skin
		Text m_SkinColorText = null;

		// スキンカラー
		int m_CurrentSkinColor = 0;
		
		/// <summary>
		/// Detail-page sliders; each one writes a single m_Scale field directly, and
		/// SetDetailSliderValue copies those fields back into them.
		/// </summary>
		Slider m_DetailBaseSlider = null;
		Slider m_DetailHeadSlider = null;
		Slider m_DetailArmSlider = null;
		Slider m_DetailWaistSlider = null;
		Slider m_DetailLegSlider = null;
		Slider m_DetailBreastSlider = null;

		//------------------------------------------------
		// 頭部設定
		//------------------------------------------------
		Text m_FaceText = null;
		Text m_HairText = null;
		Text m_HairColorText = null;
		Text m_EyeColorText = null;

		// 見た目（どの顔データを指定しているか番号で保持、データ的には0～）
		int m_CurrentFace = 0;
		/// <summary>
		/// Indexes into the male or female list chosen by m_IsMale, so the same number names
		/// different entries for each gender.
		/// </summary>
		int m_CurrentHair = 0;
		// ヘアカラー
		int m_CurrentHairColor = 1;
		// アイカラー
		int m_CurrentEyeColor = 1;

		//------------------------------------------------
		// フルネーム入力
		//------------------------------------------------
		InputField m_NameInputField = null;
		Text		m_NameInputText = null;
		/// <summary>
		/// Nickname from player data; CheckDiff compares the input field with it, and
		/// SetAppearanceData sends a name only when the input differs.
		/// </summary>
		string		m_DefaultName	= string.Empty;
		/// <summary>
		/// Kept equal to the field text by NameLengthLimit; stays at its initial value if no player
		/// data is found.
		/// </summary>
		string		m_InputName		= "name";
		Text		m_VoiceText		= null;
		int			m_CurrentVoice	= 0;
		/// <summary>
		/// The index string of the selected voice entry; sent in the appearance data and used to
		/// request the preview voice.
		/// </summary>
		string		m_VoiceId		= string.Empty;

		// 戻す用
		ChrDefine.eGender m_BaseGender;
		/// <summary>
		/// Snapshot written by SaveBaseParam; CheckDiff compares each current value with its
		/// counterpart here.
		/// </summary>
		float m_BaseScaleBase		= 1.0f;
		float m_BaseScaleHead		= 1.0f;
		float m_BaseScaleArm		= 1.0f;
		float m_BaseScaleHip		= 1.0f;
		float m_BaseScaleWaist		= 1.0f;
		float m_BaseScaleLeg		= 1.0f;
		float m_BaseScaleBreast		= 1.0f;
		int m_BaseSkinColor			= 0;
		int m_BaseFace				= 0;
		int m_BaseHair				= 0;
		int m_BaseHairColor			= 1;
		int m_BaseEyeColor			= 1;
		int m_BaseVoice				= 0;

		/// <summary>
		/// First button found under Button_Reset; OnHeadSettingNextButton disables it on the
		/// confirm page and OnConfirmSettingBackButton enables it again.
		/// </summary>
		Button		m_ResetButton	= null;
		//--------------------------

		ChrCreateParamCtrl m_ParamCtrl = new ChrCreateParamCtrl();

		// 生成ボタンで、使うかもしれない衣装
		string		m_DefaultCostume = string.Empty;
		// マスターAPIから取れるリスト
		MstAvatar	m_MstAvatar			= null;
		/// <summary>
		/// Costume list for the user, fetched once on the first gender change in InitCharacter and
		/// reused afterwards.
		/// </summary>
		CostumeData[]	m_CostumeList	= null;
		
		// SE用
		SoundCtrl	m_SoundCtrl	= null;
		/// <summary>
		/// Handle of the last voice request; each new preview stops it before replacing it.
		/// </summary>
		SoundPlayBack	m_SoundPB;

		/// <summary>
		/// CloseScene is called on this reference in the close paths, so it must be set before the
		/// user can decide.
		/// </summary>
		public void SetParentScene(MakingMain scene)
		{
			this.m_ParentScene = scene;
		}
		/// <summary>
		/// Null when GetCharacter found no CharacterCreate under the model root.
		/// </summary>
		public CharacterCreate	GetChrCreate()
		{
			return this.m_Chr;
		}

		public bool IsBreak() { return this.m_IsBreak; }

		/// <summary>
		/// Empty unless a gender change found owned costumes for both default top and bottom, in
		/// which case it holds "top*bottom".
		/// </summary>
		public string GetDefaultCostume()
		{
			return this.m_DefaultCostume;
		}

		/// <summary>
		/// The lookup order here mirrors the pages: BASIC, DETAIL, HEAD and CONFIRM animators are
		/// appended to m_PageAnim in that sequence, followed by sound setup and the character load,
		/// which must come last because Init and SetCurrentParam read the controllers it finds.
		/// </summary>
		private void Awake()
		{
			// Master avatar data; InitCharacter reads the default top and bottom entries from it.
			this.m_MstAvatar = Singleton<MasterDataManager>.Instance.GetAccessObject<MstAvatar>(null);

			this.m_UIPartsRoot = this.gameObject.AddComponent<UIPartsRoot>();

			// フェードイン
			Animator fadeAnim = this.m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Character_Create_1");
			if(fadeAnim != null)
				fadeAnim.SetTrigger("Fade_IN");
			fadeAnim = this.m_UIPartsRoot.FindComponent<Animator>("BG");
			if(fadeAnim != null)
				fadeAnim.SetTrigger("Fade_IN");

			// Cleared so that the four appends below produce indices 0 to 3 matching ePage.
			this.m_PageAnim.Clear();

			//======================================
			// 基本設定
			//======================================
			fadeAnim = this.m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Character_Create_1");
			// The same layout animator that just received Fade_IN becomes page 0, so the basic
			// page is the one shown at start.
			if(fadeAnim != null)
				this.m_PageAnim.Add(fadeAnim);

			// 男女設定
			GameObject maleFemaleRoot = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/male_female_Root/male");
			if(maleFemaleRoot != null)
			{
				Button[] buttons = maleFemaleRoot.GetComponentsInChildren<Button>();
				// Every Button under the male node triggers OnMaleButton, not only the first.
				UIUtil.AddEventHandler(buttons, OnMaleButton);
			}
			maleFemaleRoot = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/male_female_Root/female");
			if(maleFemaleRoot != null)
			{
				Button[] buttons = maleFemaleRoot.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnFemaleButton);
			}

			// onValueChanged also fires when code assigns Slider.value, which is why the handlers
			// check m_IsApplyEnd and m_IsResetPreset before touching the scales.
			this.m_HeightSlider = this.m_UIPartsRoot.FindComponent<Slider>("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/height");
			if(this.m_HeightSlider != null)
				this.m_HeightSlider.onValueChanged.AddListener(OnChangeHeightSlider);
			this.m_WeightSlider = this.m_UIPartsRoot.FindComponent<Slider>("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/weight");
			if(this.m_WeightSlider != null)
				this.m_WeightSlider.onValueChanged.AddListener(OnChangeWeightSlider);
			this.m_BreastSlider = this.m_UIPartsRoot.FindComponent<Slider>("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/breast");
			if(this.m_BreastSlider != null)
				this.m_BreastSlider.onValueChanged.AddListener(OnChangeBreastSlider);

			// スライダーのタップ
			GameObject sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/Button_Height_Plus");
			// Each side button carries its slider type and direction as custom data; pressing it
			// steps the slider by a tenth of its range.
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.HEIGHT, true);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/Button_Height_Minus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.HEIGHT, false);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/Button_Weight_Plus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.WEIGHT, true);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/Button_Weight_Minus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.WEIGHT, false);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/Button_Breast_Plus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.BREAST, true);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/Button_Breast_Minus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.BREAST, false);
			}

			// スキンカラー
			GameObject skinColorRoot = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/Skin_Color/Button_Left");
			if(skinColorRoot != null)
			{
				Button[] buttons = skinColorRoot.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, this.OnSkinColorLeftButton);
			}
			skinColorRoot = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/Skin_Color/Button_Right");
			if(skinColorRoot != null)
			{
				Button[] buttons = skinColorRoot.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, this.OnSkinColorRightButton);
			}

			this.m_SkinColorText = this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/Skin_Color/Text");
			// Cleared until SetCurrentParam or ApplySkinColor writes the selected color's name.
			if(this.m_SkinColorText != null) this.m_SkinColorText.text = string.Empty;


			// 詳細設定ボタン
			GameObject goDetailSettingBtn = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/Detail_Root/Button_Detail");
			if(goDetailSettingBtn != null)
			{
				Button[] buttons = goDetailSettingBtn.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnDetailSettingButton);
			}
			// 基本設定の次へ
			GameObject goBaseSettingNextBtn = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/Next_Root/Button_Next");
			if(goBaseSettingNextBtn != null)
			{
				Button[] buttons = goBaseSettingNextBtn.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnBaseSettingNextButton);
			}

			//------------------------------
			// ランダム設定
			//------------------------------
			GameObject goRandomSettingBtn = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_1/Random_Root/Button_Random");
			if(goRandomSettingBtn != null)
			{
				Button[] buttons = goRandomSettingBtn.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnRandomSettingButton);
			}

			//------------------------------
			// リセット
			//------------------------------
			GameObject goResetBtn = this.m_UIPartsRoot.FindChildGameObject("Button_Reset");
			// Looked up by a bare name rather than under a page layout path; the first button is
			// kept so the confirm page can disable it.
			if(goResetBtn != null)
			{
				Button[] buttons = goResetBtn.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnResetButton);
				if(buttons.Length > 0)
					this.m_ResetButton = buttons[0];
			}

			//======================================
			// スライダー
			//======================================
			fadeAnim = this.m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Character_Create_2");
			if(fadeAnim != null)
				this.m_PageAnim.Add(fadeAnim);
			// The detail page's body size slider; Init gives it the same per-gender range as the
			// basic height slider.
			this.m_DetailBaseSlider = this.m_UIPartsRoot.FindComponent<Slider>("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/BodySize");
			if(this.m_DetailBaseSlider != null)
				this.m_DetailBaseSlider.onValueChanged.AddListener(OnChangeDetailBaseSlider);
			this.m_DetailHeadSlider = this.m_UIPartsRoot.FindComponent<Slider>("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/HeadSize");
			if(this.m_DetailHeadSlider != null)
				this.m_DetailHeadSlider.onValueChanged.AddListener(OnChangeDetailHeadSlider);
			this.m_DetailArmSlider = this.m_UIPartsRoot.FindComponent<Slider>("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/ArmSize");
			if(this.m_DetailArmSlider != null)
				this.m_DetailArmSlider.onValueChanged.AddListener(OnChangeDetailArmSlider);
			this.m_DetailWaistSlider = this.m_UIPartsRoot.FindComponent<Slider>("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/BellytSize");
			if(this.m_DetailWaistSlider != null)
				this.m_DetailWaistSlider.onValueChanged.AddListener(OnChangeDetailWaistSlider);
			this.m_DetailLegSlider = this.m_UIPartsRoot.FindComponent<Slider>("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/LegSize");
			if(this.m_DetailLegSlider != null)
				this.m_DetailLegSlider.onValueChanged.AddListener(OnChangeDetailLegSlider);

			this.m_DetailBreastSlider = this.m_UIPartsRoot.FindComponent<Slider>("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/ChestSize");
			// Uses the basic page's breast handler, so this slider is ignored both while
			// m_IsApplyEnd is false and while the preset flag is set.
			if(this.m_DetailBreastSlider != null)
				this.m_DetailBreastSlider.onValueChanged.AddListener(OnChangeBreastSlider);

			// スライダーのタップ
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_BodySize_Plus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_HEIGHT, true);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_BodySize_Minus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_HEIGHT, false);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_HeadSize_Plus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_HEAD, true);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_HeadSize_Minus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_HEAD, false);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_ArmSize_Plus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_ARM, true);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_ArmSize_Minus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_ARM, false);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_BellytSize_Plus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_WAIST, true);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_BellytSize_Minus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_WAIST, false);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_LegSize_Plus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_LEG, true);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_LegSize_Minus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_LEG, false);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_ChestSize_Plus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_BREAST, true);
			}
			sliderSideButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/Button_ChestSize_Minus");
			if(sliderSideButton != null)
			{
				this.SetSliderSideButton(sliderSideButton, eSliderType.DETAIL_BREAST, false);
			}

			// 詳細設定の次へ
			GameObject goDetailSettingNextBtn = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/Next_Root/Button_Next");
			if(goDetailSettingNextBtn != null)
			{
				Button[] buttons = goDetailSettingNextBtn.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnDetailSettingNextButton);
			}
			// 詳細設定の戻る
			GameObject goDetailSettingBackBtn = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_2/Close_Root/Button_Close");
			if(goDetailSettingBackBtn != null)
			{
				Button[] buttons = goDetailSettingBackBtn.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnDetailSettingBackButton);
			}

			//======================================
			// 頭部設定
			//======================================
			fadeAnim = this.m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Character_Create_3");
			if(fadeAnim != null)
				this.m_PageAnim.Add(fadeAnim);

			// These four texts show the names of the selected face, hair, hair color and eye
			// color; the Apply methods and SetCurrentParam write them.
			this.m_FaceText				= this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_Character_Create_3/Button_Head/fade/face_Type/Text");
			this.m_HairText				= this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_Character_Create_3/Button_Head/fade/Hair_Style/Text");
			this.m_HairColorText		= this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_Character_Create_3/Button_Head/fade/Hair_Color/Text");
			this.m_EyeColorText			= this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_Character_Create_3/Button_Head/fade/Eye_Color/Text");

			GameObject goFaceLeftButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_3/Button_Head/fade/Button_Face_Type_Left");
			if(goFaceLeftButton != null)
			{
				Button[] buttons = goFaceLeftButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, this.OnFaceLeftButton);
			}
			GameObject goFaceRightButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_3/Button_Head/fade/Button_Face_Type_Right");
			if(goFaceRightButton != null)
			{
				Button[] buttons = goFaceRightButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, this.OnFaceRightButton);
			}

			GameObject goHairLeftButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_3/Button_Head/fade/Button_Hair_Style_Left");
			if(goHairLeftButton != null)
			{
				Button[] buttons = goHairLeftButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, this.OnHairLeftButton);
			}
			GameObject goHairRightButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_3/Button_Head/fade/Button_Hair_Style_Right");
			if(goHairRightButton != null)
			{
				Button[] buttons = goHairRightButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, this.OnHairRightButton);
			}
			
			GameObject goHairColorLeftButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_3/Button_Head/fade/Button_Hair_Color_Left");
			if(goHairColorLeftButton != null)
			{
				Button[] buttons = goHairColorLeftButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, this.OnHairColorLeftButton);
			}
			GameObject goHairColorRightButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_3/Button_Head/fade/Button_Hair_Color_Right");
			if(goHairColorRightButton != null)
			{
				Button[] buttons = goHairColorRightButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, this.OnHairColorRightButton);
			}

			GameObject goEyeColorLeftButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_3/Button_Head/fade/Button_Eye_Color_Left");
			if(goEyeColorLeftButton != null)
			{
				Button[] buttons = goEyeColorLeftButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, this.OnEyeColorLeftButton);
			}
			GameObject goEyeColorRightButton = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_3/Button_Head/fade/Button_Eye_Color_Right");
			if(goEyeColorRightButton != null)
			{
				Button[] buttons = goEyeColorRightButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, this.OnEyeColorRightButton);
			}

			// 頭部設定の次へ
			GameObject goHeadSettingNextBtn = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_3/Next_Root/Button_Next");
			if(goHeadSettingNextBtn != null)
			{
				Button[] buttons = goHeadSettingNextBtn.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnHeadSettingNextButton);
			}
			// 頭部設定の戻る
			GameObject goHeadSettingBackBtn = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_3/Close_Root/Button_Close");
			if(goHeadSettingBackBtn != null)
			{
				Button[] buttons = goHeadSettingBackBtn.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnHeadSettingBackButton);
			}

			//======================================
			// フルネーム入力設定
			//======================================
			fadeAnim = this.m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Character_Create_4");
			if(fadeAnim != null)
				this.m_PageAnim.Add(fadeAnim);

			// インプット入力の設定
			this.m_NameInputField	= this.m_UIPartsRoot.FindComponent<InputField>("UI_Layout_Character_Create_4/Player_Name/fade/Text_Input/Window/InputField");
			// Each edit passes through NameLengthLimit, which truncates the text and copies it
			// into m_InputName.
			if(this.m_NameInputField != null)
				this.m_NameInputField.onValueChanged.AddListener(NameLengthLimit);
			this.m_NameInputText	= this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_Character_Create_4/Player_Name/fade/Text_Input/Window/InputField/Text");

			// ボイス設定
			this.m_VoiceText		= this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_Character_Create_4/Player_Voice2/Text");
			if(this.m_VoiceText != null) this.m_VoiceText.text = string.Empty;

			GameObject goVoiceLeftButton		= this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_4/Player_Voice2/Button_Left");
			if(goVoiceLeftButton != null)
			{
				Button[] buttons = goVoiceLeftButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnVoiceLeftButton);
			}
			GameObject goVoiceRightButton	= this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_4/Player_Voice2/Button_Right");
			if(goVoiceRightButton != null)
			{
				Button[] buttons = goVoiceRightButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnVoiceRightButton);
			}

			// 確認ボタン
			GameObject goConfirmDecideBtn	= this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_4/Next_Root/Button_Next");
			if(goConfirmDecideBtn != null)
			{
				Button[] buttons = goConfirmDecideBtn.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnConfirmSettingDecideButton);
			}
			// ボタン
			GameObject goConfirmBackBtn		= this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Character_Create_4/Return_Root/Button_Return");
			if(goConfirmBackBtn != null)
			{
				Button[] buttons = goConfirmBackBtn.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnConfirmSettingBackButton);
			}


			// SEに使う
			this.m_SoundCtrl = this.gameObject.AddComponent<SoundCtrl>();
			// A fresh handle so the first ApplyVoice or ChangePage call has something to Stop
			// before the first real voice request.
			this.m_SoundPB = new SoundPlayBack();

			// Must run before Init and SetCurrentParam, which read the scale, material and model
			// controllers it finds.
			this.GetCharacter();

			this.m_ParamCtrl.Setup();
			// Held false through Init and SetCurrentParam so that the slider values they assign do
			// not call ApplyScale with partial data; Init's basic sliders are further covered by
			// the preset flag.
			this.m_IsApplyEnd = false;
			this.Init();
			this.SetCurrentParam();
			// Input is re-enabled only after the fields mirror the model; the snapshot taken next
			// makes CheckDiff start out false.
			this.m_IsApplyEnd = true;

			// 初期状態を保存しておく
			this.SaveBaseParam();

			// 全身から顔のアップにする
			this.SetHomeCameraAnimBool(0);

			return;
		}

		/// <summary>
		/// Runs after every Update, so the preset flag only silences slider callbacks raised in the
		/// same frame as ResetPresetSlider.
		/// </summary>
		private void LateUpdate()
		{
			this.m_IsResetPreset = false;
			return;
		}

		private void GetCharacter()
		{
			// All controllers come from children of this scene object; if it is missing, every
			// controller field stays null.
			GameObject obj = GameObject.Find("HomeModel/MainPos");
			if(obj != null)
			{
				this.m_Chr = obj.GetComponentInChildren<CharacterCreate>();
				this.m_AvatarScaleCtrl = obj.GetComponentInChildren<AvatarScaleCtrl>();
				this.m_AvatarMatCtrl = obj.GetComponentInChildren<AvatarMatCtrl>();
				this.m_ChrModelCtrl = obj.GetComponentInChildren<ChrModelCtrl>();

				if(m_Chr != null)
				{
					var rotateTarget = m_UIPartsRoot.FindChildGameObject( "BG" );
					if(rotateTarget != null)
					{
						// Dragging on the BG object rotates the character at speed 0.7.
						var rod = rotateTarget.AddComponent<RotateObjectWithDrag>();
						rod.SetTarget( m_Chr.gameObject );
						rod.SetSpeed( 0.7f );
					}
				}
				// 現在のキャラの性別取得して反映しておく
				if(this.m_ChrModelCtrl != null)
				{
					// Both the editing gender and the snapshot gender start from the model, so a
					// menu opened on a female model starts with female ranges and lists.
					this.m_IsMale = this.m_ChrModelCtrl.Gender == ChrDefine.eGender.MALE;
					this.m_BaseGender = this.m_ChrModelCtrl.Gender;
				}
			}
		}

		/// <summary>
		/// Sets every slider range for the current m_IsMale, zeroes the height offsets and centers
		/// the basic sliders; it is re-run whenever the gender changes, because all ranges depend
		/// on it.
		/// </summary>
		public void Init()
		{
			this.SetSliderMinMax(this.m_HeightSlider,m_ParamCtrl.MaleParam.heightMin,m_ParamCtrl.MaleParam.heightMax,m_ParamCtrl.FemaleParam.heightMin,m_ParamCtrl.FemaleParam.heightMax);
			this.SetSliderMinMax(this.m_WeightSlider,m_ParamCtrl.MaleParam.weightMin,m_ParamCtrl.MaleParam.weightMax,m_ParamCtrl.FemaleParam.weightMin,m_ParamCtrl.FemaleParam.weightMax);
			this.SetSliderMinMax(this.m_BreastSlider,m_ParamCtrl.MaleParam.breastMin,m_ParamCtrl.MaleParam.breastMax,m_ParamCtrl.FemaleParam.breastMin,m_ParamCtrl.FemaleParam.breastMax);
			
			// Body size range uses the height bounds for both genders.
			this.SetSliderMinMax(this.m_DetailBaseSlider,	this.m_ParamCtrl.MaleParam.heightMin,this.m_ParamCtrl.MaleParam.heightMax,this.m_ParamCtrl.FemaleParam.heightMin,this.m_ParamCtrl.FemaleParam.heightMax);
			this.SetSliderMinMax(m_DetailHeadSlider,		this.m_ParamCtrl.MaleParam.headMin,this.m_ParamCtrl.MaleParam.headMax,this.m_ParamCtrl.FemaleParam.headMin,this.m_ParamCtrl.FemaleParam.headMax);
			this.SetSliderMinMax(this.m_DetailArmSlider,	this.m_ParamCtrl.MaleParam.armMin,this.m_ParamCtrl.MaleParam.armMax,this.m_ParamCtrl.FemaleParam.armMin,this.m_ParamCtrl.FemaleParam.armMax);
			this.SetSliderMinMax(m_DetailWaistSlider,		this.m_ParamCtrl.MaleParam.waistMin,this.m_ParamCtrl.MaleParam.waistMax,this.m_ParamCtrl.FemaleParam.waistMin,this.m_ParamCtrl.FemaleParam.waistMax);
			this.SetSliderMinMax(this.m_DetailLegSlider,	this.m_ParamCtrl.MaleParam.legMin,this.m_ParamCtrl.MaleParam.legMax,this.m_ParamCtrl.FemaleParam.legMin,this.m_ParamCtrl.FemaleParam.legMax);
			this.SetSliderMinMax(m_DetailBreastSlider,		this.m_ParamCtrl.MaleParam.breastMin,this.m_ParamCtrl.MaleParam.breastMax,this.m_ParamCtrl.FemaleParam.breastMin,this.m_ParamCtrl.FemaleParam.breastMax);

			// Only the height offsets are cleared here; the weight rates keep whatever the weight
			// slider last produced.
			this.m_HeightRateArm = 0f;
			this.m_HeightRateHip = 0f;
			this.m_HeightRateWaist = 0f;
			this.m_HeightRateLeg = 0f;

			// 初期値セット
			this.ResetPresetSlider();
		}

		/// <summary>現在のスケール値とかカラー値をセットしておく</summary>
		public void SetCurrentParam()
		{
			// Copies the model's live scales into the fields so that the detail sliders and
			// CheckDiff start from what the model actually shows.
			this.m_ScaleBase = this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.BASE];
			this.m_ScaleHead = this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.HEAD];
			this.m_ScaleArm = this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.ARMS];
			this.m_ScaleHip = this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.HIP];
			this.m_ScaleWaist = this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.SPINE];
			this.m_ScaleLeg = this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.LEGS];
			this.m_ScaleBreast = this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.BREAST];
			
			//--------------------------------
			// スキンカラー
			//--------------------------------
			int modelSkinColorNo = this.GetModelSkinColorNo();
			// Each lookup returns -1 when the model's value is not in the list; the field then
			// keeps its previous index and the label is not updated.
			if(modelSkinColorNo >= 0)
			{
				this.m_CurrentSkinColor = modelSkinColorNo;
				this.m_SkinColorText.text = this.m_ParamCtrl.SkinColorList[this.m_CurrentSkinColor].name;
			}

			//--------------------------------
			// 頭部
			//--------------------------------
			int modelFaceNo = this.GetModelFaceNo();
			if(modelFaceNo >= 0)
			{
				this.m_CurrentFace = modelFaceNo;
				// The list is chosen by m_IsMale while GetModelFaceNo chose by the controller's
				// gender; both come from the model after GetCharacter or RemoveChrModel.
				if(this.m_IsMale)
					this.m_FaceText.text = this.m_ParamCtrl.MaleFaceList[this.m_CurrentFace].name;
				else
					this.m_FaceText.text = this.m_ParamCtrl.FemaleFaceList[this.m_CurrentFace].name;
			}
			int modelHairNo = this.GetModelHairNo();
			if(modelHairNo >= 0)
			{
				this.m_CurrentHair = modelHairNo;
				if(this.m_IsMale)
					this.m_HairText.text = this.m_ParamCtrl.MaleHairList[this.m_CurrentHair].name;
				else
					this.m_HairText.text = this.m_ParamCtrl.FemaleHairList[this.m_CurrentHair].name;
			}

			int modelHairColorNo = this.GetModelHairColorNo();
			if(modelHairColorNo >= 0)
			{
				this.m_CurrentHairColor = modelHairColorNo;
				this.m_HairColorText.text = this.m_ParamCtrl.CmnColorList[this.m_CurrentHairColor].name;
			}

			int modelEyeColorNo = this.GetModelEyeColorNo();
			if(modelEyeColorNo >= 0)
			{
				this.m_CurrentEyeColor = modelEyeColorNo;
				this.m_EyeColorText.text = this.m_ParamCtrl.CmnColorList[this.m_CurrentEyeColor].name;
			}

			UDPlayerData playerData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
			// Without player data the name fields keep their initial values: an empty default and
			// an input of "name".
			if(playerData != null)
			{
				this.m_DefaultName = playerData.PlayerData.nickname;
				this.m_InputName = this.m_DefaultName;
				this.m_NameInputField.text = this.m_DefaultName;
			}

			// ボイスもAPI情報をもとに復元しておくぜ
			int dataVoiceNo = this.GetAppearanceDataVoiceNo();
			// The voice comes from the server's cached appearance, not from the model, and
			// ApplyVoice is called without a preview.
			if(dataVoiceNo >= 0)
			{
				this.m_CurrentVoice = dataVoiceNo;
				this.ApplyVoice();
			}

			// 詳細パラメーターも設定しておく
			this.SetDetailSliderValue();
		}

		public void SaveBaseParam()
		{
			// Gender is read from the controller rather than m_IsMale, so the snapshot reflects
			// the model even while a gender-change coroutine is running.
			this.m_BaseGender = this.m_ChrModelCtrl.Gender;
			this.m_BaseScaleBase		= this.m_ScaleBase;
			this.m_BaseScaleHead		= this.m_ScaleHead;
			this.m_BaseScaleArm			= this.m_ScaleArm;
			this.m_BaseScaleHip			= this.m_ScaleHip;
			this.m_BaseScaleWaist		= this.m_ScaleWaist;
			this.m_BaseScaleLeg			= this.m_ScaleLeg;
			this.m_BaseScaleBreast		= this.m_ScaleBreast;
			this.m_BaseSkinColor		= this.m_CurrentSkinColor;
			this.m_BaseFace				= this.m_CurrentFace;
			this.m_BaseHair				= this.m_CurrentHair;
			this.m_BaseHairColor		= this.m_CurrentHairColor;
			this.m_BaseEyeColor			= this.m_CurrentEyeColor;
			this.m_BaseVoice			= this.m_CurrentVoice;
		}

		/// <summary>スライダー横のボタンにイベントつけておく</summary>
		public void SetSliderSideButton(GameObject go,eSliderType type,bool isPlus)
		{
			Button[] buttons = go.GetComponentsInChildren<Button>();
			// OnSliderSideButton unpacks this array by position: [0] is the slider type and [1]
			// the plus flag.
			object[] customData = new object[]{ type, isPlus };
			UIUtil.AddEventHandler(buttons, this.OnSliderSideButton, customData);
		}

		/// <summary>
		/// Steps the mapped slider and plays the OK sound; the scale change itself happens in the
		/// slider's onValueChanged handler. Types without a case only play the sound.
		/// </summary>
		public object OnSliderSideButton(GameObject target, object[] cbParams)
		{
			eSliderType type = (eSliderType)cbParams[0];
			bool isPlus = (bool)cbParams[1];
			switch(type)
			{
				case eSliderType.HEIGHT:
					this.AddSliderValueOnSideBtn(this.m_HeightSlider,isPlus);
					break;
				case eSliderType.WEIGHT:
					this.AddSliderValueOnSideBtn(this.m_WeightSlider,isPlus);
					break;
				case eSliderType.BREAST:
					this.AddSliderValueOnSideBtn(this.m_BreastSlider,isPlus);
					break;
				case eSliderType.DETAIL_HEIGHT:
					this.AddSliderValueOnSideBtn(this.m_DetailBaseSlider,isPlus);
					break;
				case eSliderType.DETAIL_HEAD:
					this.AddSliderValueOnSideBtn(this.m_DetailHeadSlider,isPlus);
					break;
				case eSliderType.DETAIL_ARM:
					this.AddSliderValueOnSideBtn(this.m_DetailArmSlider,isPlus);
					break;
				case eSliderType.DETAIL_WAIST:
					this.AddSliderValueOnSideBtn(this.m_DetailWaistSlider,isPlus);
					break;
				case eSliderType.DETAIL_LEG:
					this.AddSliderValueOnSideBtn(this.m_DetailLegSlider,isPlus);
					break;
				case eSliderType.DETAIL_BREAST:
					this.AddSliderValueOnSideBtn(this.m_DetailBreastSlider,isPlus);
					break;
			}
			SoundPlayer.OK();
			return null;
		}

		public void AddSliderValueOnSideBtn(Slider slider,bool isPlus,float rate = 0.1f)
		{
			// The step is a fraction of the slider's span: with a range of 0.8 to 1.2 and the
			// default rate of 0.1, one press adds or subtracts 0.04. Slider.value clamps to the
			// range, so presses at either end have no effect.
			float add = (slider.maxValue - slider.minValue) * rate;
			if(!isPlus)
				add *= -1f;
			slider.value += add;
		}

		private void SetHomeCameraAnimBool(int no)
		{
			// Exactly one of the three bools is true for arguments 0 to 2; any other value clears
			// all three.
			LocalSystem<HomeCamera>.Instance.SetAnmBool("MenuChrCreate00", no == 0);
			LocalSystem<HomeCamera>.Instance.SetAnmBool("MenuChrCreate01", no == 1);
			LocalSystem<HomeCamera>.Instance.SetAnmBool("MenuChrCreate02", no == 2);
		}

		private void ChangePage(int toPageNo)
		{
			// Returns without changing m_CurrentPage when either index has no animator, for
			// example when a layout was not found in Awake.
			if(this.m_CurrentPage >= this.m_PageAnim.Count || toPageNo >= this.m_PageAnim.Count)
				return;

			// Each trigger is reset before it is set, so a trigger still pending from an earlier
			// transition cannot fire the same fade twice.
			this.m_PageAnim[this.m_CurrentPage].ResetTrigger("Fade_Out");
			this.m_PageAnim[this.m_CurrentPage].SetTrigger("Fade_Out");
			this.m_PageAnim[toPageNo].ResetTrigger("Fade_IN");
			this.m_PageAnim[toPageNo].SetTrigger("Fade_IN");

			this.m_CurrentPage = toPageNo;

			// Entering the confirm page replays the selected voice, stopping any preview still
			// playing.
			if(this.m_CurrentPage == (int)ePage.CONFIRM)
			{
				this.m_SoundPB.Stop();
				this.m_SoundPB = this.m_SoundCtrl.ReqVoice("PB_1000", this.m_VoiceId);
			}
			return;
		}

		// 基本設定・細かい設定で数値をいじっていれば変更点とみなす
		public bool CheckDiff()
		{
			// Every check can only raise the flag, so the result is true if any single value
			// differs from the snapshot. Scales are compared as exact floats, and the name is
			// compared against the input field text rather than m_InputName. The default costume
			// is not part of this check; OnResetButton tests it separately.
			bool isDiff = false;
			// 性別
			if(this.m_BaseGender != this.m_ChrModelCtrl.Gender)
				isDiff = true;
			// スケール
			if(this.m_BaseScaleBase != this.m_ScaleBase)
				isDiff = true;
			if(this.m_BaseScaleHead != this.m_ScaleHead)
				isDiff = true;
			if(this.m_BaseScaleArm != this.m_ScaleArm)
				isDiff = true;
			if(this.m_BaseScaleHip != this.m_ScaleHip)
				isDiff = true;
			if(this.m_BaseScaleWaist != this.m_ScaleWaist)
				isDiff = true;
			if(this.m_BaseScaleLeg != this.m_ScaleLeg)
				isDiff = true;
			if(this.m_BaseScaleBreast != this.m_ScaleBreast)
				isDiff = true;

			//--------------------------------
			// スキンカラー
			//--------------------------------
			if(this.m_BaseSkinColor != this.m_CurrentSkinColor)
				isDiff = true;

			//--------------------------------
			// 頭部
			//--------------------------------
			if(this.m_BaseFace != this.m_CurrentFace)
				isDiff = true;
			if( this.m_BaseHair != this.m_CurrentHair)
				isDiff = true;
			if(this.m_BaseHairColor != this.m_CurrentHairColor)
				isDiff = true;
			if(this.m_BaseEyeColor != this.m_CurrentEyeColor)
				isDiff = true;

			// 名前入力
			if(this.m_DefaultName != this.m_NameInputField.text)
				isDiff = true;
			
			// ボイス
			if(this.m_BaseVoice != this.m_CurrentVoice)
				isDiff = true;

			return isDiff;
		}
		
		private void ResetPresetSlider()
		{
			this.m_IsResetPreset = true;
			// Each basic slider goes to the midpoint of its range: 0.8 to 1.2 gives 1.0. Because
			// the preset flag is set first, the model's scales stay as they are and only the
			// slider handles move.
			this.m_HeightSlider.value 	= (this.m_HeightSlider.minValue 	+ this.m_HeightSlider.maxValue) * 0.5f;
			this.m_WeightSlider.value 	= (this.m_WeightSlider.minValue 	+ this.m_WeightSlider.maxValue) * 0.5f;
			this.m_BreastSlider.value 	= (this.m_BreastSlider.minValue 	+ this.m_BreastSlider.maxValue) * 0.5f;
		}

		public object OnMaleButton(GameObject target, object[] cbParams)
		{
			// キャラ作成完了時はSKIP
			if(this.m_Chr == null)
				return null;
			if(!this.m_IsApplyEnd)
				return null;

			// Pressing the gender that is already selected does nothing and plays no sound.
			if(this.m_IsMale)
				return null;

			// Flipped before the coroutine starts, because Init and the Apply methods inside it
			// read m_IsMale to pick ranges and lists.
			this.m_IsMale = true;

			// アバター初期化
			base.StartCoroutine(this.InitCharacter());

			SoundPlayer.OK();
			return null;
		}

		public object OnFemaleButton(GameObject target, object[] cbParams)
		{
			if(this.m_Chr == null)
				return null;
			if(!this.m_IsApplyEnd)
				return null;

			if(!this.m_IsMale)
				return null;

			this.m_IsMale = false;

			// アバター初期化
			base.StartCoroutine(this.InitCharacter());

			SoundPlayer.OK();
			return null;
		}

		/// <summary>男女変更した時の現在設定をもとに初期化を行います</summary>
		private IEnumerator InitCharacter()
		{
			// Blocks every gated handler until the new model has finished loading.
			// ChangeLayerDefault here is paired with ChangeLayerCharacter at the end, the same
			// bracket used by the random and reset coroutines.
			this.m_IsApplyEnd = false;
			
			this.m_ChrModelCtrl.ChangeLayerDefault();
			
			this.Init();
			//-------------------------------------
			// 現在選んでる値を初期化
			//-------------------------------------
			this.m_ScaleBase = 1.0f;
			this.m_ScaleHead = 1.0f;
			this.m_ScaleArm	= 1.0f;
			this.m_ScaleHip = 1.0f;
			this.m_ScaleWaist = 1.0f;
			this.m_ScaleLeg = 1.0f;
			this.m_ScaleBreast = 1.0f;
			// Appearance indices return to the same defaults the fields are declared with: skin,
			// face, hair and voice 0, hair and eye color 1, and every scale 1.0.
			this.m_CurrentSkinColor = 0;
			this.m_CurrentFace = 0;
			this.m_CurrentHair = 0;
			this.m_CurrentHairColor = 1;
			this.m_CurrentEyeColor = 1;
			this.m_CurrentVoice = 0;
			
			// セット
			this.ApplyScale();
			// These push the reset values into the controllers. Face, hair and voice are picked
			// from the list of the new gender because m_IsMale was already flipped.
			this.ApplySkinColor();
			this.ApplyFace();
			this.ApplyHair();
			this.ApplyHairColor();
			this.ApplyEyeColor();
			this.ApplyVoice();

			//-------------------------------------------
			// モデルをが初期装備に変更
			//-------------------------------------------
			AvatarParam topParam = this.m_MstAvatar.GetAvatarParam(ChrCreateDefine.DEFAULT_TOP);
			// The default outfit comes from fixed master entries; each entry holds separate male
			// and female model ids, chosen below by m_IsMale.
			AvatarParam btmParam = this.m_MstAvatar.GetAvatarParam(ChrCreateDefine.DEFAULT_BTM);
			string top,btm;

			if(this.m_IsMale)
			{
				// 男
				top = topParam.modelIdM;
				btm = btmParam.modelIdM;
				// The controller's gender is updated here, which is what CheckDiff and
				// SetAppearanceData later compare with m_BaseGender.
				this.m_ChrModelCtrl.Gender = ChrDefine.eGender.MALE;
			}
			else
			{
				// 女
				top = topParam.modelIdF;
				btm = btmParam.modelIdF;
				this.m_ChrModelCtrl.Gender = ChrDefine.eGender.FEMALE;
			}
			
			// Request slots are positional: slot 0 is hair (ApplyHair), 1 is face (ApplyFace), 2
			// top, 3 bottom. Slots 4 to 8 are emptied below so that only the default top and
			// bottom remain.
			this.m_ChrModelCtrl.RequestParts[2].m_Name = top;
			this.m_ChrModelCtrl.RequestParts[2].m_Kind = ChrDefine.ePart.TOP;
			this.m_ChrModelCtrl.RequestParts[2].m_RemoveParts = ChrDefine.ePart.NON;
			this.m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.TOP_1] = topParam.Color1;
			this.m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.TOP_2] = topParam.Color2;

			this.m_ChrModelCtrl.RequestParts[3].m_Name = btm;
			this.m_ChrModelCtrl.RequestParts[3].m_Kind = ChrDefine.ePart.BTM;
			this.m_ChrModelCtrl.RequestParts[3].m_RemoveParts = ChrDefine.ePart.NON;
			this.m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.BOTTOM_1] = btmParam.Color1;
			this.m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.BOTTOM_2] = btmParam.Color2;

			this.m_ChrModelCtrl.RequestParts[4].m_Name = string.Empty;
			this.m_ChrModelCtrl.RequestParts[4].m_Kind = ChrDefine.ePart.NON;
			this.m_ChrModelCtrl.RequestParts[4].m_RemoveParts = ChrDefine.ePart.NON;
			this.m_ChrModelCtrl.RequestParts[5].m_Name = string.Empty;
			this.m_ChrModelCtrl.RequestParts[5].m_Kind = ChrDefine.ePart.NON;
			this.m_ChrModelCtrl.RequestParts[5].m_RemoveParts = ChrDefine.ePart.NON;
			this.m_ChrModelCtrl.RequestParts[6].m_Name = string.Empty;
			this.m_ChrModelCtrl.RequestParts[6].m_Kind = ChrDefine.ePart.NON;
			this.m_ChrModelCtrl.RequestParts[6].m_RemoveParts = ChrDefine.ePart.NON;
			this.m_ChrModelCtrl.RequestParts[7].m_Name = string.Empty;
			this.m_ChrModelCtrl.RequestParts[7].m_Kind = ChrDefine.ePart.NON;
			this.m_ChrModelCtrl.RequestParts[7].m_RemoveParts = ChrDefine.ePart.NON;
			this.m_ChrModelCtrl.RequestParts[8].m_Name = string.Empty;
			this.m_ChrModelCtrl.RequestParts[8].m_Kind = ChrDefine.ePart.NON;
			this.m_ChrModelCtrl.RequestParts[8].m_RemoveParts = ChrDefine.ePart.NON;

			// Part requests are submitted before the gender setup; the loop further down polls
			// IsChangeEnd until the rebuild finishes.
			this.m_ChrModelCtrl.SetupPartsRequest();
			this.m_ChrModelCtrl.SetupGender();

			// The user's costume data is loaded only on the first gender change; the serializer is
			// enumerated inside this coroutine so the load completes before the list is read.
			if(this.m_CostumeList == null)
			{
				// master
				var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer( (uint)UserDataManager.eUD_FLAG_BIT.COSTUME , false ).GetEnumerator();
				while(serializer.MoveNext())
					yield return serializer.Current;

				UDCostume costume = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();
				this.m_CostumeList = costume.GetCostumeList();
			}

			// 初期装備時の衣装IDを保持しておく
			string topCosId = string.Empty;
			string btmCosId = string.Empty;
			// Finds the owned costumes whose master id matches the default top and bottom entries;
			// if several match, the last one wins. With costume ids 12 and 34 the result is
			// "12*34".
			for(int i = 0; i < this.m_CostumeList.Length; ++i)
			{
				if(this.m_CostumeList[i].masterId == topParam.index)
					topCosId = this.m_CostumeList[i].costumeId.ToString();
				if(this.m_CostumeList[i].masterId == btmParam.index)
					btmCosId = this.m_CostumeList[i].costumeId.ToString();
			}
			// If either id is missing, m_DefaultCostume keeps its previous value, which may be a
			// pair found on an earlier gender change.
			if(!string.IsNullOrEmpty(topCosId) && !string.IsNullOrEmpty(btmCosId))
				this.m_DefaultCostume = topCosId + "*" + btmCosId;

			// Input stays blocked until the model controller reports that the part change has
			// finished.
			while(!this.m_ChrModelCtrl.IsChangeEnd)
				yield return null;

			this.m_ChrModelCtrl.ChangeLayerCharacter();
			this.m_IsApplyEnd = true;
			yield break;
		}

		//---------------------------------
		//	基本設定
		//---------------------------------
		/// <summary>スライダーの数値をセットする</summary>
		private void SetSliderMinMax(Slider slider,float maleMin,float maleMax,float femaleMin,float femaleMax)
		{
			// Picks the male or female bounds by m_IsMale. Slider clamps its value into the new
			// range, which can raise onValueChanged.
			if(this.m_IsMale)
			{
				slider.minValue = maleMin;
				slider.maxValue = maleMax;
			}
			else
			{
				slider.minValue = femaleMin;
				slider.maxValue = femaleMax;
			}
		}
		/// <summary>見た目のスケールを変更</summary>
		public void ApplyScale()
		{
			// All seven scales are written before one Apply call; the camera is then reset so its
			// framing follows the new body size.
			this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.BASE] = this.m_ScaleBase;
			this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.HEAD] = this.m_ScaleHead;
			this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.ARMS] = this.m_ScaleArm;
			this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.HIP] = this.m_ScaleHip;
			this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.SPINE] = this.m_ScaleWaist;
			this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.LEGS] = this.m_ScaleLeg;
			this.m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.BREAST] = this.m_ScaleBreast;

			this.m_AvatarScaleCtrl.Apply();

			LocalSystem<HomeCamera>.Instance.ResetCamPosition();
		}
		/// <summary>高さ</summary>
		public void OnChangeHeightSlider(float value)
		{
			// Both guards matter: the first covers loading and rebuild coroutines, the second
			// covers ResetPresetSlider centering the slider.
			if(!this.m_IsApplyEnd)
				return;
			if(this.m_IsResetPreset)
				return;

			ChrCreateParam param;
			if(this.m_IsMale)
			{
				param = this.m_ParamCtrl.MaleParam;
			}
			else
			{
				param = this.m_ParamCtrl.FemaleParam;
			}
			// The slider value is the base scale, and the head is compensated in the opposite
			// direction: with a value of 0.9 and headScaleRate 0.5, head = 1 + 0.1 × 0.5 = 1.05.
			this.m_ScaleBase = value;
			this.m_ScaleHead = 1f + (1f - value) * param.headScaleRate;
			// Each part's height offset grows as the body shrinks: a value of 0.9 and
			// heightRateArm 0.2 give 0.02, so with an arm weight rate of 1.0 the arm scale becomes
			// 1.02.
			this.m_HeightRateArm = (1f - value) * param.heightRateArm;
			this.m_HeightRateHip = (1f - value) * param.heightRateHip;
			this.m_HeightRateWaist = (1f - value) * param.heightRateWaist;
			this.m_HeightRateLeg = (1f - value) * param.heightRateLeg;

			// 再計算
			this.m_ScaleArm = this.m_WeightRateArm + this.m_HeightRateArm;
			this.m_ScaleHip = this.m_WeightRateHip + this.m_HeightRateHip;
			this.m_ScaleWaist = this.m_WeightRateWaist + this.m_HeightRateWaist;
			this.m_ScaleLeg = this.m_WeightRateLeg + this.m_HeightRateLeg;
			this.ApplyScale();
		}
		/// <summary>体重</summary>
		public void OnChangeWeightSlider(float value)
		{
			if(!this.m_IsApplyEnd)
				return;
			if(this.m_IsResetPreset)
				return;

			ChrCreateParam param;
			if(this.m_IsMale)
			{
				param = this.m_ParamCtrl.MaleParam;
			}
			else
			{
				param = this.m_ParamCtrl.FemaleParam;
			}
			// 体重のスケール値
			this.m_WeightRateArm = value + param.weightRateArm * (value - 1f);
			this.m_WeightRateHip = value + param.weightRateHip * (value - 1f);
			this.m_WeightRateWaist = value + param.weightRateWaist * (value - 1f);
			this.m_WeightRateLeg = value + param.weightRateLeg * (value - 1f);

			// 再計算
			this.m_ScaleArm = this.m_WeightRateArm + this.m_HeightRateArm;
			this.m_ScaleHip = this.m_WeightRateHip + this.m_HeightRateHip;
			this.m_ScaleWaist = this.m_WeightRateWaist + this.m_HeightRateWaist;
			this.m_ScaleLeg = this.m_WeightRateLeg + this.m_HeightRateLeg;
			this.ApplyScale();
		}
		/// <summary>胸囲</summary>
		public void OnChangeBreastSlider(float value)
		{
			if(!this.m_IsApplyEnd)
				return;
			if(this.m_IsResetPreset)
				return;

			// Breast scale is the slider value with no per-gender adjustment.
			this.m_ScaleBreast	= value;
			this.ApplyScale();
		}

		/// <summary>肌色を左にスライド</summary>
		public object OnSkinColorLeftButton(GameObject target, object[] cbParams)
		{	
			// Wraps to the last entry: with five skin colors, stepping left from 0 gives 4.
			--this.m_CurrentSkinColor;
			if(this.m_CurrentSkinColor < 0)
				this.m_CurrentSkinColor = this.m_ParamCtrl.SkinColorList.Count - 1;

			this.ApplySkinColor();

			SoundPlayer.OK();
			return null;
		}
		/// <summary>肌色を右にスライド</summary>
		public object OnSkinColorRightButton(GameObject target, object[] cbParams)
		{
			// Wraps past the last entry back to 0.
			++this.m_CurrentSkinColor;
			if(this.m_CurrentSkinColor > this.m_ParamCtrl.SkinColorList.Count - 1)
				this.m_CurrentSkinColor = 0;

			this.ApplySkinColor();

			SoundPlayer.OK();
			return null;
		}
		/// <summary>肌色の反映</summary>
		public void ApplySkinColor()
		{	
			// An index beyond the list leaves the model and label unchanged.
			if(this.m_CurrentSkinColor > this.m_ParamCtrl.SkinColorList.Count-1)
				return;

			this.m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.SKIN_1] = this.m_ParamCtrl.SkinColorList[this.m_CurrentSkinColor].Color;
			
			this.m_SkinColorText.text = this.m_ParamCtrl.SkinColorList[this.m_CurrentSkinColor].name;
			
			// Apply is needed for the ColorData write to reach the model's materials; the hair and
			// eye color methods follow the same write-then-Apply order.
			this.m_AvatarMatCtrl.Apply();
		}
		/// <summary>
		/// 現在のモデルの肌色がどの位置にあるか取る
		/// </summary>
		public int GetModelSkinColorNo()
		{
			// Linear search with Utility.CompColor; returns the first matching index, or -1 when
			// nothing matches or there is no material controller.
			if(this.m_AvatarMatCtrl != null)
			{
				for(int i = 0;i < this.m_ParamCtrl.SkinColorList.Count;++i)
				{
					if(Utility.CompColor(this.m_ParamCtrl.SkinColorList[i].Color,this.m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.SKIN_1]))
					{
						return i;
					}
				}
			}
			return -1;
		}
		
		public object	OnDetailSettingButton(GameObject target, object[] cbParams)
		{
			// Each page-navigation handler first checks the current page, so buttons of a page
			// that is fading out cannot trigger a second transition.
			if(this.m_CurrentPage != (int)ePage.BASIC)
				return null;
			
			// 詳細設定ページへ
			this.ChangePage((int)ePage.DETAIL);

			// The detail sliders are refreshed after the page change so that they show the scales
			// the basic sliders produced.
			this.SetDetailSliderValue();

			SoundPlayer.OK();
			return null;
		}
		public object	OnBaseSettingNextButton(GameObject target, object[] cbParams)
		{
			// Goes straight to the head page, skipping the detail page, and moves the camera to
			// setting 1.
			if(this.m_CurrentPage != (int)ePage.BASIC)
				return null;

			// 頭部設定ページへ
			this.ChangePage((int)ePage.HEAD);
			this.SetHomeCameraAnimBool(1);
			SoundPlayer.OK();
			return null;
		}
		//------------------------------
		// ランダム生成
		//------------------------------
		public object OnRandomSettingButton(GameObject target, object[] cbParams)
		{
			// Ignored while another rebuild is running, which also keeps a second random coroutine
			// from overlapping this one.
			if(!this.m_IsApplyEnd)
				return null;

			// ランダムパーツセット
			base.StartCoroutine(this.SetRandomParts());
			SoundPlayer.OK();
			return null;
		}
		/// <summary>ランダムパーツセット</summary>
		private IEnumerator SetRandomParts()
		{
			// The loading indicator and the blocked input both stay on until the end of this
			// coroutine, which waits for the model parts to finish changing.
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			this.m_IsApplyEnd = false;
			this.m_ChrModelCtrl.ChangeLayerDefault();
			//-------------------------------------
			// 全部のスケールをランダムでセット
			//-------------------------------------
			this.m_ScaleBase	= UnityEngine.Random.Range(this.m_DetailBaseSlider.minValue,	this.m_DetailBaseSlider.maxValue);
			this.m_ScaleHead	= UnityEngine.Random.Range(this.m_DetailHeadSlider.minValue,	this.m_DetailHeadSlider.maxValue);
			this.m_ScaleArm		= UnityEngine.Random.Range(this.m_DetailArmSlider.minValue,		this.m_DetailArmSlider.maxValue);
			this.m_ScaleWaist	= UnityEngine.Random.Range(this.m_DetailWaistSlider.minValue,	this.m_DetailWaistSlider.maxValue);
			this.m_ScaleLeg		= UnityEngine.Random.Range(this.m_DetailLegSlider.minValue,		this.m_DetailLegSlider.maxValue);
			this.m_ScaleBreast	= UnityEngine.Random.Range(this.m_DetailBreastSlider.minValue,	this.m_DetailBreastSlider.maxValue);

			// The sliders are updated while m_IsApplyEnd is false, so their handlers ignore the
			// writes and ApplyScale runs once with all values.
			this.SetDetailSliderValue();
			this.ApplyScale();
			
			//--------------------------------
			// 肌色もランダム
			//--------------------------------
			this.m_CurrentSkinColor = UnityEngine.Random.Range(0,this.m_ParamCtrl.SkinColorList.Count);
			this.ApplySkinColor();

			//--------------------------------
			// 見た目ランダム
			//--------------------------------
			if(this.m_IsMale)
				this.m_CurrentFace = UnityEngine.Random.Range(0,this.m_ParamCtrl.MaleFaceList.Count);
			else
				this.m_CurrentFace = UnityEngine.Random.Range(0,this.m_ParamCtrl.FemaleFaceList.Count);
			this.ApplyFace();

			if(this.m_IsMale)
				this.m_CurrentHair = UnityEngine.Random.Range(0,this.m_ParamCtrl.MaleHairList.Count);
			else
				this.m_CurrentHair = UnityEngine.Random.Range(0,this.m_ParamCtrl.FemaleHairList.Count);
			this.ApplyHair();
			
			this.m_CurrentHairColor = UnityEngine.Random.Range(0,m_ParamCtrl.CmnColorList.Count);
			this.ApplyHairColor();

			this.m_CurrentEyeColor = UnityEngine.Random.Range(0,this.m_ParamCtrl.CmnColorList.Count);
			this.ApplyEyeColor();

			while(!this.m_ChrModelCtrl.IsChangeEnd)
				yield return null;

			this.m_ChrModelCtrl.ChangeLayerCharacter();

			//----------------------------------
			// ボイスもランダムで
			//----------------------------------
			if(this.m_IsMale)
				this.m_CurrentVoice = UnityEngine.Random.Range(0,this.m_ParamCtrl.MaleVoiceList.Count);
			else
				this.m_CurrentVoice = UnityEngine.Random.Range(0,this.m_ParamCtrl.FemaleVoiceList.Count);
			this.ApplyVoice();

			this.m_IsApplyEnd = true;
			LocalSystem<NowLoading>.Instance.EndLoading();
			yield break;
		}

		// リセット
		public object OnResetButton(GameObject target, object[] cbParams)
		{
			if(!this.m_IsApplyEnd)
				return null;

			// The OK sound plays even when there is nothing to reset.
			SoundPlayer.OK();
			// Nothing happens if no value differs from the snapshot and no default costume is
			// pending.
			if(!this.CheckDiff() && string.IsNullOrEmpty(this.m_DefaultCostume))
				return null;

			// Cleared so that a later decide does not send the default outfit picked up during a
			// gender change.
			this.m_DefaultCostume = string.Empty;
			base.StartCoroutine(this.RemoveChrModel());
			return null;
		}

		/// <summary>セーブしたキャラ情報をもとに初期状態に戻す</summary>
		private IEnumerator RemoveChrModel()
		{
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			//-----------------------------------------
			// 一番最初に保存したテンプレ情報から戻す
			//-----------------------------------------
			ChrTemplateData temp;
			// Restores the model from the template stored in user data, then waits for the part
			// change before reading anything back from it.
			ChrTemplateData.LoadToUserData(out temp);
			this.m_Chr.GetModelCtrl.ChangeLayerDefault();
			this.m_Chr.SetChrFromChrTemplate(temp,true);

			while(!this.m_Chr.GetModelCtrl.IsChangeEnd)
				yield return null;

			// 性別からチェックし直
			this.m_IsMale = this.m_Chr.GetModelCtrl.Gender == ChrDefine.eGender.MALE;

			// 設定。男女の値の最大最小値も更新される
			this.m_IsApplyEnd = false;
			// Same gated load as in Awake, followed by a new snapshot, so CheckDiff becomes false
			// again after a reset.
			this.Init();
			this.SetCurrentParam();
			this.m_IsApplyEnd = true;

			this.SaveBaseParam();

			// カメラを全身へ
			LocalSystem<HomeCamera>.Instance.ResetCamPosition();

			this.m_Chr.GetModelCtrl.ChangeLayerCharacter();
			LocalSystem<NowLoading>.Instance.EndLoading();
			yield break;
		}

		//------------------------------
		// 詳細設定
		//------------------------------
		public void SetDetailSliderValue()
		{
			// These writes raise the detail handlers; when m_IsApplyEnd is true each one writes
			// its value back and calls ApplyScale. A scale outside its slider's range is clamped
			// by the slider, and the clamped value is written back into the field.
			this.m_DetailBaseSlider.value	= this.m_ScaleBase;
			this.m_DetailHeadSlider.value	= this.m_ScaleHead;
			this.m_DetailArmSlider.value	= this.m_ScaleArm;
			this.m_DetailWaistSlider.value	= this.m_ScaleWaist;
			this.m_DetailLegSlider.value	= this.m_ScaleLeg;
			this.m_DetailBreastSlider.value	= this.m_ScaleBreast;
		}

		//------------------------
		// パーツ調整用
		//------------------------
		public void OnChangeDetailBaseSlider(float value)
		{
			// The detail handlers only check m_IsApplyEnd, not the preset flag, and each sets one
			// scale directly without the height and weight combination used by the basic sliders.
			if(!this.m_IsApplyEnd)
				return;
			this.m_ScaleBase	= value;
			this.ApplyScale();
		}
		public void OnChangeDetailHeadSlider(float value)
		{
			if(!this.m_IsApplyEnd)
				return;
			this.m_ScaleHead	= value;
			this.ApplyScale();
		}
		public void OnChangeDetailArmSlider(float value)
		{
			if(!this.m_IsApplyEnd)
				return;
			this.m_ScaleArm = value;
			this.ApplyScale();
		}
		public void OnChangeDetailWaistSlider(float value)
		{
			if(!this.m_IsApplyEnd)
				return;
			this.m_ScaleWaist = value;
			this.ApplyScale();
		}
		public void OnChangeDetailHipSlider(float value)
		{
			if(!this.m_IsApplyEnd)
				return;
			this.m_ScaleHip = value;
			this.ApplyScale();
		}
		public void OnChangeDetailLegSlider(float value)
		{
			if(!this.m_IsApplyEnd)
				return;
			this.m_ScaleLeg = value;
			this.ApplyScale();
		}
		public void OnChangeDetailBreastSlider(float value)
		{
			if(!this.m_IsApplyEnd)
				return;
			this.m_ScaleBreast	= value;
			this.ApplyScale();
		}
		
		/// <summary>詳細設定を終わる</summary>
		public object OnDetailSettingNextButton(GameObject target, object[] cbParams)
		{
			// Goes on from detail to head and moves the camera to setting 1.
			if(this.m_CurrentPage != (int)ePage.DETAIL)
				return null;

			// 頭部設定ページへ
			this.ChangePage((int)ePage.HEAD);
			this.SetHomeCameraAnimBool(1);
			SoundPlayer.OK();
			return null;
		}
		/// <summary>詳細設定を戻る</summary>
		public object OnDetailSettingBackButton(GameObject target, object[] cbParams)
		{
			if(this.m_CurrentPage != (int)ePage.DETAIL)
				return null;

			// Back to the basic page, where the basic sliders return to their midpoints without
			// changing the model, so the detail edits stay on the model.
			this.ChangePage((int)ePage.BASIC);

			this.ResetPresetSlider();

			SoundPlayer.CANCEL();
			return null;
		}

		//--------------------------
		// 頭部設定
		//--------------------------
		/// <summary>顔情報を一つ前のデータに変更</summary>
		public object OnFaceLeftButton(GameObject target, object[] cbParams)
		{
			// Wraps below 0 to the last entry of the current gender's face list.
			this.m_CurrentFace--;

			if(this.m_CurrentFace < 0)
			{
				if(this.m_IsMale)
					this.m_CurrentFace = this.m_ParamCtrl.MaleFaceList.Count-1;
				else
					this.m_CurrentFace = this.m_ParamCtrl.FemaleFaceList.Count-1;
			}
			
			this.ApplyFace();

			SoundPlayer.OK();
			return null;
		}
		/// <summary>顔情報を一つ後のデータに変更</summary>
		public object OnFaceRightButton(GameObject target, object[] cbParams)
		{
			// Wraps past the end of the current gender's list back to 0.
			this.m_CurrentFace++;
			if(this.m_IsMale)
			{
				if(this.m_CurrentFace > this.m_ParamCtrl.MaleFaceList.Count-1)
					this.m_CurrentFace = 0;
			}
			else
			{
				if(this.m_CurrentFace > this.m_ParamCtrl.FemaleFaceList.Count-1)
					this.m_CurrentFace = 0;
			}
			
			this.ApplyFace();

			SoundPlayer.OK();
			return null;
		}
		private void ApplyFace()
		{
			if(this.m_IsMale)
			{
				// An index beyond the list leaves the slot and label unchanged.
				if(this.m_CurrentFace > this.m_ParamCtrl.MaleFaceList.Count-1)
					return;
				this.m_ChrModelCtrl.RequestParts[1].m_Name = this.m_ParamCtrl.MaleFaceList[this.m_CurrentFace].partsName;
				this.m_FaceText.text = this.m_ParamCtrl.MaleFaceList[this.m_CurrentFace].name;
			}
			else
			{
				if(this.m_CurrentFace > this.m_ParamCtrl.FemaleFaceList.Count-1)
					return;
				this.m_ChrModelCtrl.RequestParts[1].m_Name = this.m_ParamCtrl.FemaleFaceList[this.m_CurrentFace].partsName;
				this.m_FaceText.text = this.m_ParamCtrl.FemaleFaceList[this.m_CurrentFace].name;
			}
			
			// Slot 1 is set to the face kind and the request is resubmitted so the model loads the
			// new part.
			this.m_ChrModelCtrl.RequestParts[1].m_Kind = ChrDefine.ePart.FAC;
			this.m_ChrModelCtrl.SetupPartsRequest();
		}
		/// <summary>
		/// 現在のモデルの顔が、どの位置にあるか取る
		/// </summary>
		public int GetModelFaceNo()
		{
			// Matches the part name in request slot 1 against the list for the controller's
			// gender; returns -1 when no entry matches or either controller is missing.
			if(this.m_AvatarMatCtrl != null && this.m_ChrModelCtrl != null)
			{
				string partsNmae = this.m_ChrModelCtrl.RequestParts[1].m_Name;
				if(this.m_ChrModelCtrl.Gender == ChrDefine.eGender.MALE)
				{
					for(int i = 0;i < this.m_ParamCtrl.MaleFaceList.Count;++i)
					{
						if(this.m_ParamCtrl.MaleFaceList[i].partsName == partsNmae)
						{
							return i;
						}
					}
				}
				else
				{
					for(int i = 0;i < this.m_ParamCtrl.FemaleFaceList.Count;++i)
					{
						if(this.m_ParamCtrl.FemaleFaceList[i].partsName == partsNmae)
						{
							return i;
						}
					}
				}
			}
			return -1;
		}


		/// <summary>髪を一つ前のデータに変更</summary>
		public object OnHairLeftButton(GameObject target, object[] cbParams)
		{
			// Wraps below 0 to the last entry of the current gender's hair list.
			this.m_CurrentHair--;

			if(this.m_CurrentHair < 0)
			{
				if(this.m_IsMale)
					this.m_CurrentHair = this.m_ParamCtrl.MaleHairList.Count-1;
				else
					this.m_CurrentHair = this.m_ParamCtrl.FemaleHairList.Count-1;
			}
			
			this.ApplyHair();

			SoundPlayer.OK();
			return null;
		}
		/// <summary>髪を一つ後のデータに変更</summary>
		public object OnHairRightButton(GameObject target, object[] cbParams)
		{
			// Wraps past the end of the current gender's list back to 0.
			this.m_CurrentHair++;
			if(this.m_IsMale)
			{
				if(this.m_CurrentHair > this.m_ParamCtrl.MaleHairList.Count-1)
					this.m_CurrentHair = 0;
			}
			else
			{
				if(this.m_CurrentHair > this.m_ParamCtrl.FemaleHairList.Count-1)
					this.m_CurrentHair = 0;
			}
			
			this.ApplyHair();

			SoundPlayer.OK();
			return null;
		}
		private void ApplyHair()
		{
			if(this.m_IsMale)
			{
				if(this.m_CurrentHair > this.m_ParamCtrl.MaleHairList.Count-1)
					return;
				// Hair uses request slot 0; the kind is set and the request resubmitted after the
				// name, mirroring ApplyFace.
				this.m_ChrModelCtrl.RequestParts[0].m_Name = this.m_ParamCtrl.MaleHairList[this.m_CurrentHair].partsName;
				this.m_HairText.text = this.m_ParamCtrl.MaleHairList[this.m_CurrentHair].name;
			}
			else
			{
				if(this.m_CurrentHair > this.m_ParamCtrl.FemaleHairList.Count-1)
					return;
				this.m_ChrModelCtrl.RequestParts[0].m_Name = this.m_ParamCtrl.FemaleHairList[this.m_CurrentHair].partsName;
				this.m_HairText.text = this.m_ParamCtrl.FemaleHairList[this.m_CurrentHair].name;
			}
			this.m_ChrModelCtrl.RequestParts[0].m_Kind = ChrDefine.ePart.HAR;
			this.m_ChrModelCtrl.SetupPartsRequest();
		}
		/// <summary>
		/// 現在の髪型がどの位置にあるか取る
		/// </summary>
		public int GetModelHairNo()
		{
			if(this.m_AvatarMatCtrl != null && this.m_ChrModelCtrl != null)
			{
				// Same search as GetModelFaceNo, but over request slot 0 and the hair lists.
				string partsNmae = this.m_ChrModelCtrl.RequestParts[0].m_Name;
				if(this.m_ChrModelCtrl.Gender == ChrDefine.eGender.MALE)
				{
					for(int i = 0;i < this.m_ParamCtrl.MaleHairList.Count;++i)
					{
						if(this.m_ParamCtrl.MaleHairList[i].partsName == partsNmae)
							return i;
					}
				}
				else
				{
					for(int i = 0;i < this.m_ParamCtrl.FemaleHairList.Count;++i)
					{
						if(this.m_ParamCtrl.FemaleHairList[i].partsName == partsNmae)
							return i;
					}
				}
			}
			return -1;
		}

		/// <summary>ヘアカラーを一つ前の色に変更</summary>
		public object OnHairColorLeftButton(GameObject target, object[] cbParams)
		{
			// Hair and eye colors share the common color list, so they wrap over the same count.
			this.m_CurrentHairColor--;
			if(this.m_CurrentHairColor < 0)
				this.m_CurrentHairColor = this.m_ParamCtrl.CmnColorList.Count - 1;

			this.ApplyHairColor();
			
			SoundPlayer.OK();
			return null;
		}
		/// <summary>ヘアカラーを一つ後の色に変更</summary>
		public object OnHairColorRightButton(GameObject target, object[] cbParams)
		{
			this.m_CurrentHairColor++;
			if(this.m_CurrentHairColor > this.m_ParamCtrl.CmnColorList.Count - 1)
				this.m_CurrentHairColor = 0;

			this.ApplyHairColor();

			SoundPlayer.OK();
			return null;
		}
		private void ApplyHairColor()
		{
			// Writes HAIR_1 from the common list and updates the label before Apply pushes the
			// color to the materials.
			this.m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.HAIR_1] = this.m_ParamCtrl.CmnColorList[this.m_CurrentHairColor].Color;
			this.m_HairColorText.text = this.m_ParamCtrl.CmnColorList[this.m_CurrentHairColor].name;
			this.m_AvatarMatCtrl.Apply();
		}
		/// <summary>
		/// 現在のモデルの髪色がどの位置にあるか取る
		/// </summary>
		public int GetModelHairColorNo()
		{
			// Compares the model's HAIR_1 color with each common color; returns the first match,
			// or -1.
			if(this.m_AvatarMatCtrl != null)
			{
				for(int i = 0;i < this.m_ParamCtrl.CmnColorList.Count;++i)
				{
					if(Utility.CompColor(this.m_ParamCtrl.CmnColorList[i].Color,this.m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.HAIR_1]))
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>目の色を一つ前の色に変更</summary>
		public object OnEyeColorLeftButton(GameObject target, object[] cbParams)
		{
			this.m_CurrentEyeColor--;
			if(this.m_CurrentEyeColor < 0)
				this.m_CurrentEyeColor = this.m_ParamCtrl.CmnColorList.Count - 1;

			this.ApplyEyeColor();
			
			SoundPlayer.OK();
			return null;
		}
		/// <summary>目の色を一つ後の色に変更</summary>
		public object OnEyeColorRightButton(GameObject target, object[] cbParams)
		{
			this.m_CurrentEyeColor++;
			if(this.m_CurrentEyeColor > this.m_ParamCtrl.CmnColorList.Count - 1)
				this.m_CurrentEyeColor = 0;

			this.ApplyEyeColor();

			SoundPlayer.OK();
			return null;
		}
		private void ApplyEyeColor()
		{
			// Same flow as ApplyHairColor, but for EYE_1.
			this.m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.EYE_1] = this.m_ParamCtrl.CmnColorList[this.m_CurrentEyeColor].Color;
			this.m_EyeColorText.text = this.m_ParamCtrl.CmnColorList[this.m_CurrentEyeColor].name;
			this.m_AvatarMatCtrl.Apply();
		}
		/// <summary>
		/// 現在のモデルの目の色がどの位置にあるか取る
		/// </summary>
		public int GetModelEyeColorNo()
		{
			// Compares the model's EYE_1 color with the common colors; returns the first match, or
			// -1.
			if(this.m_AvatarMatCtrl != null)
			{
				for(int i = 0;i < this.m_ParamCtrl.CmnColorList.Count;++i)
				{
					if(Utility.CompColor(this.m_ParamCtrl.CmnColorList[i].Color,this.m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.EYE_1]))
					{
						return i;
					}
				}
			}
			return -1;
		}

		public object OnHeadSettingNextButton(GameObject target, object[] cbParams)
		{
			// Entering CONFIRM also triggers the voice preview inside ChangePage. The reset button
			// is disabled for as long as that page is shown.
			if(this.m_CurrentPage != (int)MakingMenu.ePage.HEAD)
				return null;

			// フルネーム入力ページへ
			this.ChangePage((int)ePage.CONFIRM);
			this.SetHomeCameraAnimBool(2);

			this.m_ResetButton.interactable = false;
			SoundPlayer.OK();
			return null;
		}
		public object OnHeadSettingBackButton(GameObject target, object[] cbParams)
		{
			// Returns to the basic page, not the detail page, re-centers the basic sliders and
			// moves the camera back to setting 0.
			if(this.m_CurrentPage != (int)MakingMenu.ePage.HEAD)
				return null;
			
			// 基本設定ページへ
			this.ChangePage((int)MakingMenu.ePage.BASIC);
			this.ResetPresetSlider();
			this.SetHomeCameraAnimBool(0);

			SoundPlayer.CANCEL();
			return null;
		}

		/// <summary>
		/// 確認の設定決定
		/// </summary>
		public object OnConfirmSettingDecideButton(GameObject target, object[] cbParams)
		{
			// No page check here; ApplyAppearance decides between the two confirmation dialogs.
			this.ApplyAppearance();

			SoundPlayer.DECIDE();
			return null;
		}

		/// <summary>
		/// 確認の設定戻る
		/// </summary>
		public object OnConfirmSettingBackButton(GameObject target, object[] cbParams)
		{
			if(this.m_CurrentPage != (int)ePage.CONFIRM)
				return null;

			// 頭部設定ページへ
			this.ChangePage((int)ePage.HEAD);
			this.SetHomeCameraAnimBool(1);

			// Undoes the disable done when the confirm page was entered.
			this.m_ResetButton.interactable = true;

			SoundPlayer.CANCEL();
			return null;
		}

		//--------------------------------
		//	名前入力
		//--------------------------------
		/// <summary>
		/// 名前入力時の制限処理
		/// </summary>
		public void NameLengthLimit(string name)
		{
			// Cuts the text to ChrCreateDefine.NAME_MAX characters; with a limit of 10, a
			// 12-character entry keeps its first 10. m_InputName then takes the field's text.
			if(name.Length > ChrCreateDefine.NAME_MAX)
			{
				this.m_NameInputField.text = name.Substring(0,ChrCreateDefine.NAME_MAX);
			}
			this.m_InputName = this.m_NameInputField.text;
		}

		public object OnVoiceLeftButton(GameObject target, object[] cbParams)
		{
			// Wraps below 0 to the last voice of the current gender and previews the result.
			this.m_CurrentVoice--;
			if(this.m_CurrentVoice < 0)
			{
				if(this.m_IsMale)
					this.m_CurrentVoice = this.m_ParamCtrl.MaleVoiceList.Count-1;
				else
					this.m_CurrentVoice = this.m_ParamCtrl.FemaleVoiceList.Count-1;
			}
			
			this.ApplyVoice(true);

			SoundPlayer.OK();
			return null;
		}
		public object OnVoiceRightButton(GameObject target, object[] cbParams)
		{
			// Wraps past the end of the current gender's voice list back to 0 and previews the
			// result.
			this.m_CurrentVoice++;
			if(this.m_IsMale)
			{
				if(this.m_CurrentVoice > this.m_ParamCtrl.MaleVoiceList.Count-1)
					this.m_CurrentVoice = 0;
			}
			else
			{
				if(this.m_CurrentVoice > this.m_ParamCtrl.FemaleVoiceList.Count-1)
					this.m_CurrentVoice = 0;
			}
			
			this.ApplyVoice(true);

			SoundPlayer.OK();
			return null;
		}

		private void ApplyVoice(bool isPlayVoice = false)
		{
			if(this.m_IsMale)
			{
				// An index at or beyond the list leaves the label, the id and the preview
				// unchanged.
				if(this.m_CurrentVoice >= this.m_ParamCtrl.MaleVoiceList.Count)
					return;
				this.m_VoiceText.text = this.m_ParamCtrl.MaleVoiceList[this.m_CurrentVoice].name;
				this.m_VoiceId = this.m_ParamCtrl.MaleVoiceList[this.m_CurrentVoice].index;
			}
			else
			{
				if(this.m_CurrentVoice >= this.m_ParamCtrl.FemaleVoiceList.Count)
					return;
				this.m_VoiceText.text = this.m_ParamCtrl.FemaleVoiceList[this.m_CurrentVoice].name;
				this.m_VoiceId = this.m_ParamCtrl.FemaleVoiceList[this.m_CurrentVoice].index;
			}

			if(isPlayVoice)
			{
				// The previous preview is stopped before its handle is replaced, so only one
				// preview plays at a time.
				this.m_SoundPB.Stop();
				this.m_SoundPB	= this.m_SoundCtrl.ReqVoice("PB_1000", this.m_VoiceId);
			}
		}

		/// <summary>
		/// 現在のモデルの声がどの位置にあるか取る
		/// 音声は鳴らない
		/// </summary>
		public int GetAppearanceDataVoiceNo()
		{
			// Searches the voice list of the gender stored in the server appearance, which can
			// differ from the model's gender while editing; returns -1 when data is missing or no
			// index matches.
			UDAppearance dataAppearance = SingletonGO<UserDataManager>.Instance.GetData<UDAppearance>();
			if(dataAppearance != null)
			{
				App.WebAPI.API_GetAppearance.ResultData data = dataAppearance.GetAppearance().dataList;
				if(data != null)
				{
					if(data.EGender == ChrDefine.eGender.MALE)
					{
						// 男
						for(int i = 0;i < this.m_ParamCtrl.MaleVoiceList.Count;++i)
						{
							if(data.voice == this.m_ParamCtrl.MaleVoiceList[i].index)
							{
								return i;
							}
						}
					}
					else
					{
						// 女
						for(int i = 0;i < this.m_ParamCtrl.FemaleVoiceList.Count;++i)
						{
							if(data.voice == this.m_ParamCtrl.FemaleVoiceList[i].index)
							{
								return i;
							}
						}
					}
				}
			}

			return -1;
		}

		/// <summary>設定部分キリのいい所でSetAppearanceData呼び出してます</summary>
		private void ApplyAppearance()
		{
			// An empty name shows an error dialog and stops here, before any comparison or API
			// call.
			if(string.IsNullOrEmpty(this.m_InputName))
			{
				CmnDialogUtil.CreateMsgWithTextId(2200, "SetAppearanceData_Error_02", null, true);
				return;
			}

			// チケットを使用する変更か、を確かめる
			if(this.CheckDiff())
				this.ConfirmUseTicketDialog();
			else
				this.DontUseTicketDialog();
		}
		/// <summary>
		/// チケット行使GOか聞く
		/// </summary>
		private void ConfirmUseTicketDialog()
		{
			// Only the callback value 1, which the call lists with the "Yes" label, proceeds. The
			// name limit is applied again, and a template is taken from the current model so the
			// request reflects exactly what is shown.
			CmnDialogUtil.CreateTwoButtonWithTextId(2200, "ConfirmUseAvatarTicket", 0, "No", 0, "Yes",
				(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) => {
					if(cbprm != null && (int)cbprm[0] == 1)
					{
						SoundPlayer.OK();
						// 一応制限かけなおし
						this.NameLengthLimit(this.m_InputName);

						// 最新のテンプレを生成しなおしておく
						ChrTemplateData data = this.m_Chr.GetChrTemplateData();
						base.StartCoroutine(this.SetAppearanceData(data));
					}
					else
					{
						SoundPlayer.CANCEL();
					}
					return null;
				}
				);
		}
		/// <summary>
		/// 変更点が無いので、もう戻っていいか聞く
		/// </summary>
		private void DontUseTicketDialog()
		{
			// Nothing is sent: when the message closes, the model's transform is reset and the
			// parent scene closes.
			CmnDialogUtil.CreateMsgWithTextId(2200, "DontUseTicket",
				(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) => {
					SoundPlayer.OK();
					this.m_Chr.gameObject.transform.localPosition = Vector3.zero;
					this.m_Chr.gameObject.transform.localRotation = Quaternion.identity;
					this.m_ParentScene.CloseScene();
					return null;
				},
				true
				);
		}

		private IEnumerator SetAppearanceData(ChrTemplateData temp)
		{
			// モデルの性別が変わってたらナビ用のキャラを作る
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			// Only when the gender changed is a navigator appearance of the opposite gender sent
			// first, built from the first hair and face entries, unit scales, the first colors and
			// a fixed voice id.
			if(this.m_BaseGender != this.m_ChrModelCtrl.Gender)
			{
				ChrDefine.eGender navGender = ChrDefine.eGender.MALE;
				if(this.m_ChrModelCtrl.Gender == ChrDefine.eGender.MALE)
				{
					navGender = ChrDefine.eGender.FEMALE;
				}
				string navVoiceId = "M_03";
				if(navGender == ChrDefine.eGender.FEMALE)
				{
					navVoiceId = "F_01";
				}
				string hairPart = this.m_ParamCtrl.MaleHairList[0].partsName;
				if(navGender == ChrDefine.eGender.FEMALE)
				{
					hairPart = this.m_ParamCtrl.FemaleHairList[0].partsName;
				}
				string facePart = this.m_ParamCtrl.MaleFaceList[0].partsName;
				if(navGender == ChrDefine.eGender.FEMALE)
				{
					facePart = this.m_ParamCtrl.FemaleFaceList[0].partsName;
				}
				// The order is positional and mirrors the main request below: gender, name, two
				// parts, seven scales, three colors and a voice.
				object[] navData = new object[]
				{
					navGender.ToString("G"),"operator",hairPart,facePart,1.0f,1.0f,1.0f,1.0f,1.0f,1.0f,1.0f,
					this.m_ParamCtrl.CmnColorList[0].color, this.m_ParamCtrl.SkinColorList[0].color, this.m_ParamCtrl.CmnColorList[0].color, navVoiceId
				};
				var ienum = this.SetNavAppearance(navData);

				while(ienum.MoveNext())
					yield return ienum.Current;
			}

			// 名前は変更が無ければ送らない
			string sendName = string.Empty;
			// An unchanged name is sent as an empty string.
			if(this.m_DefaultName != this.m_InputName)
			{
				sendName = this.m_InputName;
			}

			object[] data = new object[]
			{temp.m_Gender.ToString("G")
				, sendName, temp.m_Parts1, temp.m_Parts2
				, temp.m_Scale, temp.m_ScaleHead, temp.m_ScaleBreast
				, temp.m_ScaleSpine, temp.m_ScaleHip, temp.m_ScaleArms, temp.m_ScaleLegs
				, Utility.ColorToStr(temp.m_ColHair1), Utility.ColorToStr(temp.m_ColSkin1), Utility.ColorToStr(temp.m_ColEye1)
				, this.m_VoiceId
			};
			// 最初に着てたモデルから設定されてた衣装があったら異性でも送る
			if(!string.IsNullOrEmpty(this.m_DefaultCostume))
			{
				var makingIenum = this.SetCostume(this.m_DefaultCostume);
				while(makingIenum.MoveNext())
				{
					yield return makingIenum.Current;
				}
			}
			var ienum2 = this.SetAppearance(data);
			while(ienum2.MoveNext())
			{
				yield return ienum2.Current;
			}
		}
		
		public IEnumerator SetAppearance(object[] data)
		{
			// This wrapper and SetNavAppearance differ only in the first constructor argument and
			// the success callback; both share the same error handler.
			API_SetAppearanceData api = new API_SetAppearanceData(1, data,
													this.ApiSetAppearanceCBComplete,
													this.ApiSetAppearanceCBError
													);
			var ienum = api.CallCoroutine(false);
			while(ienum.MoveNext())
				yield return ienum.Current;
		}
		
		public IEnumerator SetNavAppearance(object[] data)
		{
			API_SetAppearanceData api = new API_SetAppearanceData(2, data,
													this.ApiSetNavAppearanceCBComplete,
													this.ApiSetAppearanceCBError
													);
			var ienum = api.CallCoroutine(false);
			while(ienum.MoveNext())
				yield return ienum.Current;
		}

		/// <summary>
		/// 着せ替え成功
		/// </summary>
		private void ApiSetAppearanceCBComplete(string result_info, int result_code, API_SetAppearanceData.ResultList result)
		{
			// The only place m_IsBreak becomes false.
			this.m_IsBreak = false;

			// 着替え後、購入を行う可能性があるので必ずアップデート(ユーザーコイン、トップスタンプ情報,アバター)
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.eUD_FLAG_BIT.TREASURE);
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.eUD_FLAG_BIT.PLAYER);
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.eUD_FLAG_BIT.COSTUME);
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.eUD_FLAG_BIT.APPEARANCE);
			base.StartCoroutine(this.UpdateUserData());
		}
		/// <summary>
		/// ナビ設定成功
		/// </summary>
		private void ApiSetNavAppearanceCBComplete(string result_info, int result_code, API_SetAppearanceData.ResultList result)
		{
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.eUD_FLAG_BIT.NAV);
			base.StartCoroutine(this.UpdateNavData());
		}
		/// <summary>
		/// UserData情報を更新する
		/// </summary>
		private IEnumerator UpdateUserData()
		{
			// Each refresh runs to completion before the next starts; the loading indicator ends
			// and the scene closes only after all four.
			var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer( (uint)UserDataManager.eUD_FLAG_BIT.TREASURE , false ).GetEnumerator();
			while(serializer.MoveNext())
				yield return serializer.Current;

			var serializer1 = SingletonGO<UserDataManager>.Instance.GetDataSerializer( (uint)UserDataManager.eUD_FLAG_BIT.PLAYER , false ).GetEnumerator();
			while(serializer1.MoveNext())
				yield return serializer1.Current;

			var serializer2 = SingletonGO<UserDataManager>.Instance.GetDataSerializer( (uint)UserDataManager.eUD_FLAG_BIT.COSTUME , false ).GetEnumerator();
			while(serializer2.MoveNext())
				yield return serializer2.Current;

			var serializer3 = SingletonGO<UserDataManager>.Instance.GetDataSerializer( (uint)UserDataManager.eUD_FLAG_BIT.APPEARANCE , false ).GetEnumerator();
			while(serializer3.MoveNext())
				yield return serializer3.Current;

			LocalSystem<NowLoading>.Instance.EndLoading();
			this.m_Chr.gameObject.transform.localPosition = Vector3.zero;
			this.m_Chr.gameObject.transform.localRotation = Quaternion.identity;
			this.m_ParentScene.CloseScene();
			yield break;
		}
		/// <summary>ナビユーザーデータ更新</summary>
		private IEnumerator UpdateNavData()
		{
			// Refreshes only the navigator data; it does not end loading or close the scene, which
			// the main appearance path does.
			var navSerializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer( (uint)UserDataManager.eUD_FLAG_BIT.NAV , false ).GetEnumerator();
			while(navSerializer.MoveNext())
				yield return navSerializer.Current;
			yield break;
		}
		/// <summary>
		/// エラー状態
		/// </summary>
		private EnhancedEnumerator ApiSetAppearanceCBError(string result_info, int result_code)
		{
			string result;
			// Several codes share a text id. Codes 121005 and 121006 also restore the name field,
			// its label and m_InputName to the default nickname. Unlisted codes return null before
			// EndLoading is reached, so this handler shows no dialog for them.
			switch(result_code)
			{
				case 121000:
				case 121002:
				case 121003:
				case 200046:
				case 200048:
					result = "SetAppearanceData_Error_00";
					break;
				case 200045:
					result = "SetAppearanceData_Error_01";
					break;
				case 121001:
					result = "SetAppearanceData_Error_02";
					break;
				case 121004:
					result = "SetAppearanceData_Error_03";
					break;
				case 121005:
				case 121006:
					result = "SetAppearanceData_Error_04";
					this.m_InputName = this.m_DefaultName;
					this.m_NameInputField.text = this.m_DefaultName;
					this.m_NameInputText.text = this.m_DefaultName;
					break;
				default:
					return null;
			}

			// For listed codes the loading indicator ends before the message dialog is shown.
			LocalSystem<NowLoading>.Instance.EndLoading();
			return CmnDialogUtil.CreateMsgWithTextIdCoroutine(2200, result,
				(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) => {
					return null; }
				);
		}

		/// <summary>
		/// 初期設定の衣装セットAPI
		/// </summary>
		public IEnumerator SetCostume(string costumeIds)
		{
			// costumeIds is the "top*bottom" string built in InitCharacter.
			API_SetCostume api = new API_SetCostume(costumeIds, 1
													,this.ApiSetCostumeCBComplete,
													this.ApiSetCostumeCBError
													);
			var ienum = api.CallCoroutine(false);
			while(ienum.MoveNext())
				yield return ienum.Current;
		}
		private void ApiSetCostumeCBComplete(string result_info, int result_code, API_SetCostume.ResultList result)
		{
			// Marks costume and appearance data as stale; the appearance success path later
			// refreshes both.
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.eUD_FLAG_BIT.COSTUME);
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.eUD_FLAG_BIT.APPEARANCE);
		}
		private EnhancedEnumerator ApiSetCostumeCBError(string result_info, int result_code)
		{
			// Only code 200003 shows a dialog; every other code returns null.
			switch(result_code)
			{
				case 200003:
					return CmnDialogUtil.CreateMsgWithTextIdCoroutine(1800, "SetCostumeError_00",
						(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) => { return null; } );
			}
			return null;
		}
	}
}
