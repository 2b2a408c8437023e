/*
 * Builds an avatar on Start and learns through the IChrModelSetupMessage callbacks when the model
 * setup ends. SetupChrModel takes the model controllers either from this object's children or from
 * a saved model named by SetSavedGoName. It then picks one of three routes: a template setup,
 * reverting the saved model, or applying saved user data. OnModelSetupEnd plays Idle, reapplies
 * colours and body scale, and sets IsInit. The load-start callback registered in InitModelCtrl
 * clears IsInit and disables the animator when a later load begins. GetChrData and
 * CreateChrTemplate read the current settings back out.
 */
using UnityEngine;
using AppDebug;

namespace App
{
/// <summary>
/// アバターのセットアップ
/// </summary>
public class CharacterCreate : MonoBehaviour, IChrModelSetupMessage {
	// ChrModelCtrl
	private ChrModelCtrl m_ModelCtrl;
	// AvatarMatCtrl
	private AvatarMatCtrl m_AvatarMatCtrl;
	// AvatarScaleCtrl
	private AvatarScaleCtrl m_AvatarScaleCtrl;
	// アニメータ
	private Animator m_Animator;
	// Male用アニメーションコントローラー
	[SerializeField]
	private RuntimeAnimatorController m_MaleAnmt;
	// Female用アニメーションコントローラー
	[SerializeField]
	private RuntimeAnimatorController m_FemaleAnmt;
	
	// キャラ テンプレート名
	[Tooltip("キャラ テンプレート名")]
	public string m_TemplateName = "Himiko";
	
	/// <summary>
	/// Saved user data filled by CheckLoadData; SetupLoadData reuses it rather than reading again
	/// when it is already set.
	/// </summary>
	ChrTemplateData m_LoadedTempData = null;
	
	// 外部からキャラの設定データをセットするか
	[SerializeField]
	private bool m_UsePlaneSetup;

	// 装備ローカル参照
	[SerializeField]
	bool m_UseLocalAccess = false;

	// 初期化フラグ
	private bool m_IsInit;

	// 外部指定SavedGo名
	private string m_SavedGo;

	// FaceCtrl
	FaceCtrl m_FaceCtrl = null;

	// ChrModelCtrl
	public ChrModelCtrl GetModelCtrl { get { return m_ModelCtrl; } }
	// AvatarMatCtrl
	public AvatarMatCtrl GetAvatarColorCtrl { get { return m_AvatarMatCtrl; } }
	// AvatarScaleCtrl
	public AvatarScaleCtrl GetAvatarScaleCtrl { get { return m_AvatarScaleCtrl; } }

	// 外部からキャラの設定データをセットするか ゲット・セット
	public bool UsePlaneSetup { get { return m_UsePlaneSetup; } set { m_UsePlaneSetup = value; } }
	// 装備ローカル参照
	public bool UseLocalAccess { get { return m_UseLocalAccess; } set { m_UseLocalAccess = value; } }
	
	// 初期化フラグ ゲット・セット
	public bool IsInit { get { return m_IsInit; }}
	
	/// <summary>
	/// 外部指定SavedGoを指定
	/// </summary>
	public void SetSavedGoName(string name) { m_SavedGo = name; }
	
	/// <summary>
	/// 初期処理
	/// </summary>
	void Start () 
	{
		m_Animator = GetComponent<Animator>();
		m_FaceCtrl = GetComponent<FaceCtrl>();
		
		SetupChrModel();
	}
	
	/// <summary>
	/// 更新処理
	/// </summary>
	void Update () {
	}
	
	/// <summary>
	/// 初期化メッセージ
	/// </summary>
	private void ReverseInit() {
		// Stops running coroutines and disables the animator while a reload is in progress;
		// SetupInit sets IsInit again, but the animator is not re-enabled here.
		m_IsInit = false;
		m_Animator.enabled = false;
		this.StopAllCoroutines();
	}
	
	/// <summary>
	/// キャラセットを取得
	/// </summary>
	public object[] GetChrData() {
		// Builds a flat array in a fixed order: gender name, hair part name, face part name, seven
		// body scale values, three colours as strings, then the constant 1. Moving any entry
		// shifts every index after it.
		string genderData = m_ModelCtrl.Gender.ToString("G");
		string hairName = string.Empty;
		string faceName = string.Empty;
		// When several requested parts share a kind, the last one wins; a missing hair or face
		// part leaves an empty string.
		for(int i = 0; i < m_ModelCtrl.RequestParts.Count; ++i) {
			var reqParts = m_ModelCtrl.RequestParts[i];
			if(reqParts.m_Kind == ChrDefine.ePart.HAR) {
				hairName = reqParts.m_Name;
			}
			if(reqParts.m_Kind == ChrDefine.ePart.FAC) {
				faceName = reqParts.m_Name;
			}
		}
		
		object[] data = new object[]{
			genderData,
			hairName,
			faceName,
			m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.BASE],
			m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.HEAD],
			m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.BREAST],
			m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.SPINE],
			m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.HIP],
			m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.ARMS],
			m_AvatarScaleCtrl.ScaleData[AvatarScaleCtrl.eKind.LEGS],
			Utility.ColorToStr(m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.HAIR_1]),
			Utility.ColorToStr(m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.SKIN_1]),
			Utility.ColorToStr(m_AvatarMatCtrl.ColorData[AvatarMatCtrl.eColorKind.EYE_1]),
			1,
		};
		
		return data;
	}
	/// <summary>
	/// チラキャラセットを取得
	/// </summary>
	public ChrTemplateData GetChrTemplateData()
	{
		ChrTemplateData data = null;
		CreateChrTemplate(out data);
		return data;
	}
	
	/// <summary>
	/// キャラセットアップ
	/// </summary>	
	private void SetupChrModel()
	{
		// bRevert is set only when a saved model was found and CheckLoadData reports no difference
		// from the saved user data; in that case the saved model is reverted under this transform
		// instead of being set up again.
		bool bRevert = false;
		
		SetupDefaultCtrl();
		
		// A saved model is tried only when neither template setup nor local equipment access is
		// requested.
		if(m_UsePlaneSetup == false && m_UseLocalAccess == false)
		{
			ChrModelCtrl chrModel = GetSavedGo();
			if( null != chrModel )
			{
				m_ModelCtrl = chrModel;
				m_ModelCtrl.SetRuntimeAnmt( m_MaleAnmt,  m_FemaleAnmt );

				m_AvatarMatCtrl = chrModel.GetComponent<AvatarMatCtrl>();
				m_AvatarScaleCtrl = chrModel.GetComponent<AvatarScaleCtrl>();
				m_AvatarScaleCtrl.SetModelCtrl(m_ModelCtrl);
				
				bool bLoad = CheckLoadData();
				if(bLoad == false)
				{
					bRevert = true;
				}
				else
				{
					// A difference was found, so control returns to the child controllers, and the
					// saved user data is applied to them further down.
					SetupDefaultCtrl();
				}
			}
		}
		
		// Registers the load-start callback before any of the setup calls below run.
		InitModelCtrl();
		
		if(m_UsePlaneSetup)
		{
			PlaneSetup();
		}
		else if(bRevert)
		{
			m_ModelCtrl.RevertSaveModel( this.transform );
		}
		else
		{
			if(false == SetupLoadData())
			{
				PlaneSetup();
			}
		}
	}
	
	/// <summary>
	/// 外部から設定
	/// </summary>
	void PlaneSetup()
	{
		// 部品設定
		if(string.IsNullOrEmpty(m_TemplateName))
		{
			// An empty or null template name falls back to SetupPartsRequest. A name the template
			// asset does not contain does the same, while a missing asset requests nothing.
			m_ModelCtrl.SetupPartsRequest();
		}
		else
		{
			// The object is renamed before the asset is loaded, so the new name stays even when
			// the lookup fails.
			this.gameObject.name = m_TemplateName;
			ChrTemplate temp = Resources.Load<ChrTemplate>("chara/ChrTemplate");
			if(temp != null)
			{
				ChrTemplateData data = temp.Get(m_TemplateName);
				if(data != null)
				{
					// isRenew is false, so scale and colour data is stored but Apply is not called
					// here; OnModelSetupEnd calls Apply later.
					SetChrFromChrTemplate(data);
				}
				else
				{
					m_ModelCtrl.SetupPartsRequest();
				}
			}
		}
	}
	
	/// <summary>
	/// デフォルトコンポーネントを取得
	/// </summary>
	void SetupDefaultCtrl()
	{
		// Searches this object and its children. A ChrModelCtrl and an AvatarScaleCtrl must be
		// present because both are dereferenced at once, while a missing AvatarMatCtrl is
		// tolerated by later null checks.
		m_ModelCtrl = this.GetComponentInChildren<ChrModelCtrl>();
		m_ModelCtrl.SetRuntimeAnmt( m_MaleAnmt,  m_FemaleAnmt );

		m_AvatarMatCtrl = this.GetComponentInChildren<AvatarMatCtrl>();
		m_AvatarScaleCtrl = this.GetComponentInChildren<AvatarScaleCtrl>();
		m_AvatarScaleCtrl.SetModelCtrl(m_ModelCtrl);
	}
	
	/// <summary>
	/// 基礎情報の初期化
	/// </summary>
	void InitModelCtrl()
	{
		m_ModelCtrl.UseLocalAccess = m_UseLocalAccess;

		m_ModelCtrl.SetInitLoadStartCB(
			()=>{
				// The callback does nothing until OnModelSetupEnd has set IsInit, so only loads
				// that start after a finished setup reset the state.
				if(IsInit)
				{
					this.ReverseInit();
				}
			}
		);
	}
	
	/// <summary>
	/// 設定の取得、セット
	/// </summary>
	bool SetupLoadData()
	{
		ChrTemplateData data = m_LoadedTempData;
		// Reads user data only when CheckLoadData has not already loaded it.
		if (data == null) ChrTemplateData.LoadToUserData(out data);
		
		this.gameObject.name = "Saved Chr";
		
		// isRenew true applies scale and colour immediately instead of waiting for
		// OnModelSetupEnd.
		SetChrFromChrTemplate(data, true);
		return true;
	}
	
	[ContextMenu("SetupTemplateData")]
	/// <summary>
	/// テンプレートからキャラセットアップ
	/// </summary>
	public void SetupTemplateData()
	{
		// Editor context-menu action. Unlike PlaneSetup, it applies the template with isRenew and
		// leaves the parts alone when the name or asset is missing.
		this.gameObject.name = m_TemplateName;
		ChrTemplate temp = Resources.Load<ChrTemplate>("chara/ChrTemplate");
		if(temp != null)
		{
			ChrTemplateData data = temp.Get(m_TemplateName);
			if(data != null)
			{
				SetChrFromChrTemplate(data, true);
			}
		}
	}
	

	// 保存データとの差異があればtrueに
	bool CheckLoadData()
	{
		// Loads into the shared field so that SetupLoadData can reuse it. The checks run in the
		// order model, scale, colour, and return true at the first difference; a null scale or
		// colour controller counts as no difference.
		ChrTemplateData.LoadToUserData(out m_LoadedTempData);
		
		// female male差異チェック
		if(m_ModelCtrl.CheckDiff(m_LoadedTempData) == true)
		{
			return true;
		}
		// header差異チェック
		if((null != m_AvatarScaleCtrl) && (m_AvatarScaleCtrl.CheckDiff(m_LoadedTempData) == true))
		{
			return true;
		}
		
		if((null != m_AvatarMatCtrl) && (m_AvatarMatCtrl.CheckDiff(m_LoadedTempData) == true))
		{
			return true;
		}
		
		return false;
	}
	
	[ContextMenu("SetupSetData")]
	/// <summary>
	/// 部品セットアップ
	/// </summary>
	public void SetupSetData()
	{
		m_ModelCtrl.SetupPartsRequest();
	}
	
	/// <summary>
	/// 男女逆転
	/// </summary>
	[ContextMenu("ChangeGender")]
	public void ChangeGender()
	{
		// Any gender other than FEMALE becomes FEMALE, and SetupGender is then called for the new
		// value.
		if(m_ModelCtrl.Gender == ChrDefine.eGender.FEMALE)
		{
			m_ModelCtrl.Gender = ChrDefine.eGender.MALE;
		}
		else
		{
			m_ModelCtrl.Gender = ChrDefine.eGender.FEMALE;
		}
		m_ModelCtrl.SetupGender();
	}
	
	/// <summary>
	/// アバターに設定を適用
	/// </summary>
	public void SetChrFromChrTemplate(ChrTemplateData temp, bool isRenew = false)
	{
		// Parts are set first; with isRenew false, the scale and colour values are only stored and
		// not applied.
		m_ModelCtrl.SetupPartsFromChrTemplate(temp);  
		if(null != m_AvatarScaleCtrl)
		{
			m_AvatarScaleCtrl.SetupFromChrTempData(temp);
			if(isRenew) m_AvatarScaleCtrl.Apply();
		}
		if(null != m_AvatarMatCtrl)
		{
			m_AvatarMatCtrl.SetupFromChrTempData(temp);
			if(isRenew) m_AvatarMatCtrl.Apply();
		}
	}
	
	/// <summary>
	/// 設定をテンプレートに複製
	/// </summary>
	public void CreateChrTemplate(out ChrTemplateData temp)
	{
		// Starts from a fresh ChrTemplateData and lets each present controller write its fields;
		// an absent controller leaves its fields at their defaults.
		temp = new ChrTemplateData();
		if(m_ModelCtrl != null)m_ModelCtrl.SetupForChrTempData(ref temp);
		if(m_AvatarScaleCtrl != null) m_AvatarScaleCtrl.SetupForChrTempData(ref temp);
		if(m_AvatarMatCtrl != null)	m_AvatarMatCtrl.SetupForChrTempData(ref temp);
	}
	#region "interface"
	/// <summary>
	/// キャラモデル処理が完了
	/// </summary>
	public void OnModelSetupPreEnd()
	{
	}
	
	public void OnModelSetupEnd()
	{
		// Relies on the Animator and FaceCtrl fetched in Start; neither is null-checked here.
		m_Animator.Play("Idle");

		m_FaceCtrl.ReqFaceAnim( "idle_face", 0.0f );

		//	カラー
		if(null != m_AvatarMatCtrl)
		{
			// Material data is rebuilt from the model's current parts before Apply runs.
			m_AvatarMatCtrl.ResetMaterialData(m_ModelCtrl.Parts);
			m_AvatarMatCtrl.Apply();
		}

		//	ボディバランス
		if(null != m_AvatarScaleCtrl)
		{
			m_AvatarScaleCtrl.ResetTransData();
			m_AvatarScaleCtrl.Apply();
		}
		
		// Setting IsInit here arms the load-start callback, so the next reload runs ReverseInit.
		SetupInit();
		
		// The camera reset is skipped when no HomeCamera instance exists.
		if(null != HomeCamera.Instance)
		{
			HomeCamera.Instance.ResetCamPosition();
		}
	}
	
	/// <summary>
	/// 初期化が完了したか
	/// </summary>
	void SetupInit()
	{
		m_IsInit = true;
		this.StopAllCoroutines();
	}
	
	/// <summary>
	/// 指定SavedGo名からGameObj取得
	/// </summary>
	private ChrModelCtrl GetSavedGo()
	{
		// A null or empty name gives null, and SetupChrModel then keeps the child controllers.
		if(string.IsNullOrEmpty(m_SavedGo)) return null;
		return ChrModelCtrl.GetSavedModel(m_SavedGo);
	}
	#endregion


	public void	SetAnmBool( string index, bool b )
	{
		// Both animator helpers do nothing until Start has fetched the Animator, or when no
		// Animator is attached.
		if(null == m_Animator)
			return;
		m_Animator.SetBool(index, b);
	}
	
	public void	PlayAnm( string name )
	{
		if(null == m_Animator)
			return;
		m_Animator.Play(name);
	}

}
}//namespace App
