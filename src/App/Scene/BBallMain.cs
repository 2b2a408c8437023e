/*
 * Shows a popup for taking over beta points under the Home scene, either through a linked id or
 * through an entered code. StartScene loads the popup prefab, finds its two animators and wires
 * each window's buttons to handlers. m_DispAnimator then switches between windows through triggers
 * such as CodeInput, NG00, NG01 and OK. Each request handler shows the loading screen and runs the
 * API coroutine, and fires OK afterwards only if the success callback set m_IsCompleteTakeOver.
 * Error callbacks either switch to an error window or show a dialog that returns to Home.
 */
namespace App.Scene
{
    [SLua.DoNotToLua]
	public class BBallMain : Zenlavan.SceneBase
	{
		/// <summary>
		/// 座標ウィンドウ中央のパス.
		/// </summary>
		const string BASE_PATH = @"UI_Layout_POP_BetaTakeOver/Window/Point/Set/";
		
		Home m_HomeScene;
		UnityEngine.GameObject m_UIMenuBetaTakeOverGo;
		Zenlavan.UIPartsRoot m_UIPartsRoot;
		UnityEngine.Animator m_Animator;
		UnityEngine.Animator m_DispAnimator;
		UnityEngine.UI.InputField m_InputCode;
		/// <summary>
		/// Reset to false at the start of each request and set to true only by the success
		/// callbacks. It is read after the request coroutine finishes to decide whether to show the
		/// OK window.
		/// </summary>
		bool m_IsCompleteTakeOver = false;
		
        protected override void StartScene()
		{
			var homeScene = _parentScene as Home;
			this.m_HomeScene = homeScene;
			if (null != this.m_HomeScene)
			{
				this.m_HomeScene.SetMenuChangeButtonHandler(this.OnChangeMenu, this);

				this.m_HomeScene.SetBackBtnHandler(
						OnBackMenu, 
						OnCancelMenu,
						this
						);

				// Home input is disabled while the popup is up; parallelCallback only ends the
				// loading screen.
				this.m_HomeScene.SetInteractable(false);
			}

			// Paired with EndLoading in parallelCallback.
			LocalSystem<NowLoading>.Instance.StartLoadingS();

            var uiMgr = Zenlavan.SingletonGO<Zenlavan.UIManager>.GetInstance(true);

			var rootContent = uiMgr.GetRootContent( "UIRootMain" );

			Zenlavan.CoroutineExtensions.AsStart( Zenlavan.CoroutineManager.BeginParallelizer( parallelCallback, true )
				.Add(
					Zenlavan.CoroutineManager.BeginSerializer()
						.Add(
							Zenlavan.ResourceLoader.LoadPrefab("UI/Menu/Home.assetbundle", "UI_Canvas_POP_BetaTakeOver", rootContent.parent, true),
							(obj) => {
								this.m_UIMenuBetaTakeOverGo = obj as UnityEngine.GameObject;
								if(null == this.m_UIMenuBetaTakeOverGo )
								{
									// All lookups below go through the UIPartsRoot added to this
									// object, so a failed load returns a Break result instead of
									// null.
									return new Zenlavan.CoroutineManager.Break(null);
								}
								
								this.m_UIPartsRoot = this.m_UIMenuBetaTakeOverGo.AddComponent<Zenlavan.UIPartsRoot>();
								// The first Animator among the children, inactive ones included,
								// takes the popup's IN and Out triggers. The one at BASE_PATH
								// takes the window-switching triggers.
								var animator = this.m_UIPartsRoot.GetComponentInChildren<UnityEngine.Animator>(true);
								if(null != animator)
								{
									this.m_Animator = animator;
									this.m_Animator.SetTrigger("IN");
								}
								
								animator = this.m_UIPartsRoot.FindComponent<UnityEngine.Animator>(BASE_PATH);
								if(null != animator)
								{
									this.m_DispAnimator = animator;
									this.m_DispAnimator.SetTrigger("Base");
								}
								
								// TOPへ戻る
								var wk = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_BetaTakeOver/Window/Point/Set/Window_Base/Button_Y_Child");
								// Each button hookup is skipped when its path is not found,
								// leaving that button without a handler.
								if(null != wk)
								{
									var btns = wk.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler(btns, OnTakeOverTop);
								}
								
								// 普通のIDじゃないんだけど
								wk = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_BetaTakeOver/Window/Point/Set/Window_NG00/Button_Y_Child");
								if(null != wk)
								{
									var btns = wk.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler(btns, OnNotGarnorexIdTakeOver);
								}
								
								// コード入力ボタン
								wk = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_BetaTakeOver/Window/Point/Set/Window_CodeInput/Button_Y_Child");
								if(null != wk)
								{
									var btns = wk.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler(btns, OnCodeInput);
								}
								
								// コード入力フィールド
								this.m_InputCode = this.m_UIPartsRoot.FindComponent<UnityEngine.UI.InputField>("UI_Layout_POP_BetaTakeOver/Window/Point/Set/Window_CodeInput/Button_Code/Window/InputField");
								
								// コードが存在しないかも
								wk = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_BetaTakeOver/Window/Point/Set/Window_NG01/Button_Y_Child");
								if(null != wk)
								{
									var btns = wk.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler(btns, OnCodeNotFound);
								}
								
								// OK
								wk = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_BetaTakeOver/Window/Point/Set/Window_OK/Button_Y_Child");
								// Both the OK window's button and Button_N close the popup through
								// OnCancel.
								if(null != wk)
								{
									var btns = wk.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler(btns, OnCancel);
								}
								
								// ○
								wk = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_BetaTakeOver/Window/Button_N");
								if(null != wk)
								{
									var btns = wk.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler(btns, OnCancel);
								}
								
								return null;
							}
						)
				)
			, "BetaTakeOver Load");
		}
		
		object parallelCallback()
		{
			LocalSystem<NowLoading>.Instance.EndLoading();
			return null;
		}
		
		protected override void UpdateScene()
		{
		}
		
		
		protected override void DestroyScene()
		{
			if (null != this.m_UIMenuBetaTakeOverGo)
			{
				UnityEngine.Object.Destroy(this.m_UIMenuBetaTakeOverGo);
			}
		}
		
		/// <summary>
		/// Choosing this scene's own entry does nothing. Any other entry exits at once, since there
		/// is no pending state to save.
		/// </summary>
		object OnChangeMenu(UnityEngine.GameObject target, object[] cbParams)
		{
			if(Home.CheckMyScene(GetType(), cbParams))
			{
				return null;
			}
			
			this.Exit(cbParams);
			return null;
		}
		
		object OnBackMenu(UnityEngine.GameObject target, object[] cbParams)
		{
			return null;
		}
		
		object OnCancelMenu(UnityEngine.GameObject target, object[] cbParams)
		{
			return null;
		}
		
		/// <summary>
		/// Runs the linked-id request, then, in the same serializer, ends the loading screen and
		/// shows the OK window only on success. On failure the window is left to the error
		/// callback.
		/// </summary>
		object OnTakeOverTop(UnityEngine.GameObject target, object[] cbParams)
		{
			SoundPlayer.OK();
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			Zenlavan.CoroutineExtensions.AsStart(Zenlavan.CoroutineManager.BeginSerializer()
				.Add(
					this.GarnorexIdTakeOver()
				)
				.Add(
					Zenlavan.CoroutineManager.Coroutine(() =>
					{
						LocalSystem<NowLoading>.Instance.EndLoading();
						if(this.m_IsCompleteTakeOver)
						{
							this.m_DispAnimator.SetTrigger("OK");
						}
						return null;
					})
				)
			, "GarnorexIdTakeOver");
			return null;
		}
		
		object OnNotGarnorexIdTakeOver(UnityEngine.GameObject target, object[] cbParams)
		{
			this.m_DispAnimator.SetTrigger("CodeInput");
			SoundPlayer.OK();
			return null;
		}
		
		/// <summary>
		/// An empty field stops here after the OK sound, with no loading screen and no request.
		/// </summary>
		object OnCodeInput(UnityEngine.GameObject target, object[] cbParams)
		{
			SoundPlayer.OK();
			var code = this.m_InputCode.text;
			if(string.IsNullOrEmpty(code))
			{
				return null;
			}
			
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			Zenlavan.CoroutineExtensions.AsStart(Zenlavan.CoroutineManager.BeginSerializer()
				.Add(
					this.CodeTakeOver(code)
				)
				.Add(
					Zenlavan.CoroutineManager.Coroutine(() =>
					{
						LocalSystem<NowLoading>.Instance.EndLoading();
						if(this.m_IsCompleteTakeOver)
						{
							this.m_DispAnimator.SetTrigger("OK");
						}
						return null;
					})
				)
			, "CodeInput");
			return null;
		}
		
		object OnCodeNotFound(UnityEngine.GameObject target, object[] cbParams)
		{
			this.m_DispAnimator.SetTrigger("CodeInput");
			SoundPlayer.OK();
			return null;
		}
		
		object OnCancel(UnityEngine.GameObject target, object[] cbParams)
		{
			this.StartCoroutine(this.CloseCoroutine());
			SoundPlayer.CANCEL();
			return null;
		}
		
		/// <summary>
		/// Starts the Out animation when a popup animator was found, then exits the scene with
		/// null.
		/// </summary>
		System.Collections.IEnumerator CloseCoroutine()
		{
			if(null != this.m_Animator)
			{
				this.m_Animator.SetTrigger("Out");
				while(true)
				{
					var info = this.m_Animator.GetCurrentAnimatorStateInfo(0);
					if(info.IsName("POP_Out"))
					{
						yield return null;
					}
					
					break;
				}
			}
			
			this.Exit(null);
			yield break;
		}
		
		/// <summary>
		/// IDの引き継ぎ
		/// </summary>
		System.Collections.IEnumerator GarnorexIdTakeOver()
		{
			// Cleared before the call so that a success from an earlier request cannot trigger OK.
			this.m_IsCompleteTakeOver = false;
			
			var api = new App.WebAPI.API_GetBetaPointFromGarnorexId(
					(result_info, result_code, result) =>
					{
						this.ApiGetBetaPointFromGarnorexIdCBComplete(result_info, result_code, result);
					},
					(result_info, result_code) =>
					{
						return this.ApiGetBetaPointFromGarnorexIdCBError(result_info, result_code);
					}
				);
			
			var coroutine = api.CallCoroutine(false);
			while(coroutine.MoveNext())
			{
				yield return coroutine.Current;
			}
			yield break;
		}
		
		/// <summary>
		/// Marks success for the caller's OK check and flags user data 1 for update.
		/// </summary>
		void ApiGetBetaPointFromGarnorexIdCBComplete(string result_info, int result_code, App.WebAPI.API_GetBetaPointFromGarnorexId.ResultData result)
		{
			this.m_IsCompleteTakeOver = true;
			UserDataManager.Instance.SetNeedUpdateF(1u);
		}
		
		/// <summary>
		/// Codes 290002 and 290003 switch to the NG00 window and return a no-op enumerator. Codes
		/// 290004 and 290006 show dialogs whose callback flags user data 1 and returns to Home. Any
		/// other code returns null.
		/// </summary>
		Zenlavan.EnhancedEnumerator ApiGetBetaPointFromGarnorexIdCBError(string result_info, int result_code)
		{
			switch(result_code)
			{
				// 紐付いてない
				case 290002:
				case 290003:
					this.m_DispAnimator.SetTrigger("NG00");
					return Zenlavan.EnhancedEnumerator.NOP();
				
				// 見つからない.
				case 290004:
					return CmnDialogUtil.CreateMsgWithTextIdCoroutine(1000, "BetaTakeOver_Err01", (dlg,cbType,cbprm)=>
					{
						UserDataManager.Instance.SetNeedUpdateF(1u);
						this.m_HomeScene.GotoHome();
						SoundPlayer.OK();
						return null;
					});
				
				// 旧userID.
				case 290006:
					return CmnDialogUtil.CreateMsgWithTextIdCoroutine(1000, "BetaTakeOver_Err02", (dlg,cbType,cbprm)=>
					{
						UserDataManager.Instance.SetNeedUpdateF(1u);
						this.m_HomeScene.GotoHome();
						SoundPlayer.OK();
						return null;
					});
			}
			
			return null;
		}
		
		/// <summary>
		/// コード入力
		/// </summary>
		System.Collections.IEnumerator CodeTakeOver(string code)
		{
			// Cleared before the call, as in GarnorexIdTakeOver.
			this.m_IsCompleteTakeOver = false;
			
			var api = new App.WebAPI.API_GetBetaPointFromTakeoverCode(code,
					(result_info, result_code, result) =>
					{
						this.ApiGetBetaPointFromTakeoverCodeCBComplete(result_info, result_code, result);
					},
					(result_info, result_code) =>
					{
						return this.ApiGetBetaPointFromTakeoverCodeCBError(result_info, result_code);
					}
				);
			
			var coroutine = api.CallCoroutine(false);
			while(coroutine.MoveNext())
			{
				yield return coroutine.Current;
			}
			yield break;
		}
		
		void ApiGetBetaPointFromTakeoverCodeCBComplete(string result_info, int result_code, App.WebAPI.API_GetBetaPointFromTakeoverCode.ResultData result)
		{
			this.m_IsCompleteTakeOver = true;
			UserDataManager.Instance.SetNeedUpdateF(1u);
		}
		
		Zenlavan.EnhancedEnumerator ApiGetBetaPointFromTakeoverCodeCBError(string result_info, int result_code)
		{
			// Checked before the result code: an invalid_param reply shows the NG01 window, the
			// same as code 290005.
			if(result_info == "invalid_param")
			{
				this.m_DispAnimator.SetTrigger("NG01");
				return Zenlavan.EnhancedEnumerator.NOP();
			}
			
			// Codes 290004 and 290006 use the same dialogs and return-to-Home callback as the
			// linked-id error handler.
			switch(result_code)
			{
				// 見つからない.
				case 290005:
					this.m_DispAnimator.SetTrigger("NG01");
					return Zenlavan.EnhancedEnumerator.NOP();
				
				// 見つからない（コードの有効期限が過ぎている）
				case 290004:
					return CmnDialogUtil.CreateMsgWithTextIdCoroutine(1000, "BetaTakeOver_Err01", (dlg,cbType,cbprm)=>
					{
						UserDataManager.Instance.SetNeedUpdateF(1u);
						this.m_HomeScene.GotoHome();
						SoundPlayer.OK();
						return null;
					});
				
				// 旧userID.
				case 290006:
					return CmnDialogUtil.CreateMsgWithTextIdCoroutine(1000, "BetaTakeOver_Err02", (dlg,cbType,cbprm)=>
					{
						UserDataManager.Instance.SetNeedUpdateF(1u);
						this.m_HomeScene.GotoHome();
						SoundPlayer.OK();
						return null;
					});
			}
			return null;
		}
	}
}
