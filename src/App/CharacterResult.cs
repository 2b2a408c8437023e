/*
 * Attaches a saved character model under this object, choosing it by IsMainChr or UniqueId.
 * Without a saved model it logs an error and stops. When model setup ends, it reapplies colours
 * and body scale, keeps skinned meshes updating off screen, sets IsInit, and ends the NowLoading
 * screen if one exists. MotionPlay and ReqVoice let other code drive animation and voice through
 * the components fetched in Start.
 */
using UnityEngine;
using AppDebug;

namespace App
{
/// <summary>
/// アバターのセットアップ
/// </summary>
public class CharacterResult : MonoBehaviour, IChrModelSetupMessage {
	/// <summary>
	/// Default cross-fade time in seconds, used by MotionPlay when the caller passes none.
	/// </summary>
	public const float DefaultHokan = 0.2f;
	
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
	public string m_TemplateName = "Himiko";

	// 初期化フラグ
	private bool m_IsInit;
	
	FaceCtrl m_FaceCtrl = null;
	
	 /// <summary>
	 /// Key for the saved model when IsMainChr is false.
	 /// </summary>
	 int			m_UniqueId = 0;
	 bool			m_IsMainChr;
	 
	/// <summary>
	/// Voice set id passed to SoundCtrl.ReqVoice; when it is null or empty, ReqVoice returns an
	/// empty playback.
	/// </summary>
	string m_VoiceId;
	
	SoundCtrl m_SoundCtrl = null;
	
	

	// ChrModelCtrl
	public ChrModelCtrl GetModelCtrl { get { return m_ModelCtrl; } }
	// AvatarMatCtrl
	public AvatarMatCtrl GetAvatarColorCtrl { get { return m_AvatarMatCtrl; } }
	// AvatarScaleCtrl
	public AvatarScaleCtrl GetAvatarScaleCtrl { get { return m_AvatarScaleCtrl; } }
	// Animator
	public Animator GetAnimator { get { return m_Animator; } }
	
	public FaceCtrl GetFaceCtrl{get{return m_FaceCtrl;}}
	
	// 初期化フラグ ゲット・セット
	public bool IsInit { get { return m_IsInit; }}

	public int UniqueId {get{return m_UniqueId;}set{m_UniqueId = value;}}

	public bool IsMainChr{get{return m_IsMainChr;}set{m_IsMainChr = value;}}
	
	public string VoiceId{ set{ m_VoiceId = value; } get{ return m_VoiceId; }}
	
	/// <summary>
	/// 初期処理
	/// </summary>
	void Start () 
	{
		// SoundCtrl may be missing, and ReqVoice handles that case.
		m_SoundCtrl		= GetComponent< SoundCtrl >();
		m_Animator		= GetComponent<Animator>();
		m_FaceCtrl		= GetComponent< FaceCtrl >();
		
		// IsMainChr and UniqueId must already be set at this point, because SetupChrModel reads
		// them through GetSavedGo.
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
		m_IsInit = false;
		m_Animator.enabled = false;
		this.StopAllCoroutines();
	}
	
	/// <summary>
	/// キャラセットアップ
	/// </summary>	
	private void SetupChrModel()
	{
		// Unlike the other setup classes, this one has no fallback to child controllers or
		// templates.
		ChrModelCtrl chrModel = GetSavedGo();
		if( null == chrModel ) {
			AppDebug.Debug.LogError("Not found SavedGo, CharacterResult use only savedGo");
			return;
		}
			
		m_ModelCtrl = chrModel;
		m_ModelCtrl.SetRuntimeAnmt( m_MaleAnmt,  m_FemaleAnmt );
		m_AvatarMatCtrl = chrModel.GetComponent<AvatarMatCtrl>();
		m_AvatarScaleCtrl = chrModel.GetComponent<AvatarScaleCtrl>();
		// AvatarScaleCtrl must be on the saved model, since it is used without a null check.
		m_AvatarScaleCtrl.SetModelCtrl(m_ModelCtrl);

		m_ModelCtrl.SetInitLoadStartCB(
			()=>{
				if(IsInit)
				{
					this.ReverseInit();
				}
			}
		);
		m_ModelCtrl.RevertSaveModel( this.transform );
	}
	#region debug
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
	private void SetChrFromChrTemplate(ChrTemplateData temp, bool isRenew = false)
	{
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
	#endregion
	
	
	#region "interface"
	/// <summary>
	/// キャラモデル処理が完了
	/// </summary>
	public void OnModelSetupPreEnd()
	{
	}
	
	public void OnModelSetupEnd()
	{
		//	カラー
		if(null != m_AvatarMatCtrl)
		{
			m_AvatarMatCtrl.ResetMaterialData(m_ModelCtrl.Parts);
			m_AvatarMatCtrl.Apply();
		}

		//	ボディバランス
		if(null != m_AvatarScaleCtrl)
		{
			m_AvatarScaleCtrl.ResetTransData();
			m_AvatarScaleCtrl.Apply();
		}
		
		// With updateWhenOffscreen set, each child skinned mesh keeps animating and recomputing
		// its bounds while out of view.
		foreach(SkinnedMeshRenderer iterMRender in this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			iterMRender.updateWhenOffscreen = true;
		}
		
		SetupInit();
		
		// 起動ロゴ後にここに来る
		if(null != Scene.NowLoading.Instance)
		{
			// Ends the loading screen once setup completes; this is skipped when no NowLoading
			// instance exists.
			Scene.NowLoading.Instance.EndLoading();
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
		// The main character uses the fixed key "_Main"; any other uses UniqueId as decimal text,
		// so 12 looks up "12".
		if(IsMainChr)
			return ChrModelCtrl.GetSavedModel("_Main");
		
		return ChrModelCtrl.GetSavedModel(m_UniqueId.ToString());
	}
	#endregion

	/// <summary>
	/// モーション名指定
	/// </summary>
	public void MotionPlay(string name,int layer = 0,float hokanTime = DefaultHokan,float speed = 1.0f)
	{
		// Null or empty names are ignored.
		if(string.IsNullOrEmpty(name))  return;

		if(m_Animator == null)
		{
			AppDebug.Debug.LogError("MotionPlay error animator conpoment not found: name={0}, hokanTime={1}, speed={2}", name, hokanTime, speed );
			return;
		}
		
		// Animator.speed applies to every layer, not only the one being played.
		m_Animator.speed = speed;
		
		// During a transition the blend time is forced to 0, so the new state starts at once
		// through PlayInFixedTime instead of starting another cross-fade.
		if(m_Animator.IsInTransition(layer) == true)
			hokanTime = 0.0f;
		
		// A zero or negative time also takes the immediate branch.
		if(hokanTime > 0.0f)
		{
			m_Animator.CrossFadeInFixedTime(name,hokanTime,layer);
		}
		else
		{
			m_Animator.PlayInFixedTime(name,layer);
		}
	}

	//-----------------------------------------------------------------
	//	キャラクターが必要とするサウンドの再生要求
	//-----------------------------------------------------------------
	public SoundPlayBack ReqVoice( string index )
	{
		// Each early exit returns a new empty SoundPlayBack rather than null.
		if( null == m_SoundCtrl )			return new SoundPlayBack();
		if( string.IsNullOrEmpty( index ))
		{
			AppDebug.Debug.LogWarning("ReqVoice index is null");			return new SoundPlayBack();
		}

		// A missing voice id returns silently, with no warning logged.
		if(string.IsNullOrEmpty(VoiceId))		return new SoundPlayBack();
		
		return m_SoundCtrl.ReqVoice( index, VoiceId );
	}
}
}//namespace App
