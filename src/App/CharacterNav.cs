/*
 * Builds a navigator avatar on Start along the same route as CharacterCreate, without the template
 * and local-access switches. A saved model named by SetSavedGoName is always tried first, and user
 * data comes from LoadToUserDataNav. OnModelSetupEnd plays Idle, reapplies colours and body scale,
 * and sets IsInit. A later load start clears IsInit and disables the animator. CreateChrTemplate
 * also copies ParamTempName into the snapshot.
 */
using UnityEngine;
using AppDebug;

namespace App
{
/// <summary>
/// アバターのセットアップ
/// </summary>
public class CharacterNav : MonoBehaviour, IChrModelSetupMessage {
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
	protected RuntimeAnimatorController m_MaleAnmt;
	// Female用アニメーションコントローラー
	[SerializeField]
	protected RuntimeAnimatorController m_FemaleAnmt;
	
	// キャラ テンプレート名
	[Tooltip("キャラ テンプレート名")]
	public string m_TemplateName = "CustomGirl";

	// 初期化フラグ
	private bool m_IsInit;

	// 外部指定SavedGo名
	private string m_SavedGo;
	
	
	/// <summary>
	/// Filled by CheckLoadData and reused by SetupLoadData so the user data is not read twice.
	/// </summary>
	ChrTemplateData m_LoadedTempData = null;
	
	/* ---------------------------------------------------- */
	// ChrModelCtrl
	public ChrModelCtrl GetModelCtrl { get { return m_ModelCtrl; } }
	// AvatarMatCtrl
	public AvatarMatCtrl GetAvatarColorCtrl { get { return m_AvatarMatCtrl; } }
	// AvatarScaleCtrl
	public AvatarScaleCtrl GetAvatarScaleCtrl { get { return m_AvatarScaleCtrl; } }
	// 初期化フラグ ゲット・セット
	public bool IsInit { get { return m_IsInit; }}
	/* ---------------------------------------------------- */

	/* ---------------------------------------------------- */
	/// 外部指定SavedGoを指定
	public void SetSavedGoName(string name) { m_SavedGo = name; }
	
	
	// パラメータテンプレート名
	public string ParamTempName{get;set;}
	
	/* ---------------------------------------------------- */
	
	/// <summary>
	/// 初期処理
	/// </summary>
	void Start () 
	{
		// Only the Animator is fetched; this class uses no FaceCtrl.
		m_Animator = GetComponent<Animator>();
		
		SetupChrModel();
	}
	/* ---------------------------------------------------- */
	
	/// <summary>
	/// 更新処理
	/// </summary>
	void Update () {
		
	}
	/* ---------------------------------------------------- */
	
	
	/// <summary>
	/// 初期化メッセージ
	/// </summary>
	private void ReverseInit() {
		// Disables the animator and stops coroutines while a reload runs; SetupInit restores
		// IsInit but does not re-enable the animator.
		m_IsInit = false;
		m_Animator.enabled = false;
		this.StopAllCoroutines();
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
		// bRevert becomes true only when a saved model exists and matches the saved user data;
		// that model is then reverted under this transform.
		bool bRevert = false;

		SetupDefaultCtrl();
		
		// Tried on every start; a null or empty saved name gives null, and the child controllers
		// stay in use.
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
				// On any difference, control returns to the child controllers, which then receive
				// the saved user data below.
				SetupDefaultCtrl();
			}
		}

		
		// Registered before setup continues; the callback acts only after OnModelSetupEnd has set
		// IsInit.
		m_ModelCtrl.SetInitLoadStartCB(
			()=>{
				if(IsInit)
				{
					this.ReverseInit();
				}
			}
		);
		
		if(bRevert)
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
			// An empty template name uses SetupPartsRequest. An unknown name does the same, and a
			// missing template asset leaves the parts unrequested.
			m_ModelCtrl.SetupPartsRequest();
		}
		else
		{
			this.gameObject.name = m_TemplateName;
			ChrTemplate temp = Resources.Load<ChrTemplate>("chara/ChrTemplate");
			if(temp != null)
			{
				ChrTemplateData data = temp.Get(m_TemplateName);
				if(data != null)
				{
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
		// ChrModelCtrl and AvatarScaleCtrl must exist on this object or a child, because both are
		// dereferenced at once.
		m_ModelCtrl = this.GetComponentInChildren<ChrModelCtrl>();
		m_ModelCtrl.SetRuntimeAnmt( m_MaleAnmt,  m_FemaleAnmt );

		m_AvatarMatCtrl = this.GetComponentInChildren<AvatarMatCtrl>();
		m_AvatarScaleCtrl = this.GetComponentInChildren<AvatarScaleCtrl>();
		m_AvatarScaleCtrl.SetModelCtrl(m_ModelCtrl);
	}
	
	/// <summary>
	/// 設定の取得、セット
	/// </summary>
	bool SetupLoadData()
	{
		ChrTemplateData data = m_LoadedTempData;
		// Reads navigator user data only when CheckLoadData has not already loaded it.
		if (data == null) ChrTemplateData.LoadToUserDataNav(out data);
		
		this.gameObject.name = "Saved Chr";
		
		// isRenew true applies scale and colour at once.
		SetChrFromChrTemplate(data, true);
		return true;
	}
	

	// 保存データとの差異があればtrueに
	bool CheckLoadData()
	{
		// Checks model, then scale, then colour, and returns true at the first difference; a
		// missing scale or colour controller counts as no difference.
		ChrTemplateData.LoadToUserDataNav(out m_LoadedTempData);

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
	
	[ContextMenu("SetupTemplateData")]
	/// <summary>
	/// テンプレートからキャラセットアップ
	/// </summary>
	public void SetupTemplateData()
	{
		// Context-menu action that renames the object and applies the named template with isRenew;
		// an unknown name or missing asset changes nothing else.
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
		// Anything but FEMALE becomes FEMALE before SetupGender is called.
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
		// With isRenew false, scale and colour values are stored but Apply is not called.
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
	void CreateChrTemplate(out ChrTemplateData temp)
	{
		temp = new ChrTemplateData();
		if(m_ModelCtrl != null)m_ModelCtrl.SetupForChrTempData(ref temp);
		if(m_AvatarScaleCtrl != null) m_AvatarScaleCtrl.SetupForChrTempData(ref temp);
		if(m_AvatarMatCtrl != null)	m_AvatarMatCtrl.SetupForChrTempData(ref temp);
		// Only a non-empty ParamTempName overwrites m_ParamTemp; a null or empty one keeps the
		// value left by the fresh object and the controllers.
		if(!string.IsNullOrEmpty(ParamTempName)) temp.m_ParamTemp = ParamTempName;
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
		// Uses the Animator from Start without a null check.
		m_Animator.Play("Idle");

		//	カラー
		if(null != m_AvatarMatCtrl)
		{
			// Material data is rebuilt from the current parts before Apply runs.
			m_AvatarMatCtrl.ResetMaterialData(m_ModelCtrl.Parts);
			m_AvatarMatCtrl.Apply();
		}

		//	ボディバランス
		if(null != m_AvatarScaleCtrl)
		{
			m_AvatarScaleCtrl.ResetTransData();
			m_AvatarScaleCtrl.Apply();
		}
		
		// Setting IsInit here arms the load-start callback for the next reload.
		SetupInit();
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
		// Null or empty names give no saved model.
		if(string.IsNullOrEmpty(m_SavedGo)) return null;
		return ChrModelCtrl.GetSavedModel(m_SavedGo);
	}
	#endregion
}
}//namespace App
