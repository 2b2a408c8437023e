/*
 * Shows the popup that issues a takeover code, filling its UID, code and local expiration time
 * into the UI. StartScene loads the saved takeover code and sends it as the old code to the
 * StartTakeover API. Only when a result arrives does it load the popup prefab, wire its buttons
 * and fill the default panel. m_StartTakeoverRes is the state shared by every handler: OnIssueOK
 * requests a new code with no old code, OnCopy copies the result, and the error and close paths
 * end in OnCancel, which plays the Out animation and exits the scene.
 */
namespace App.Scene {
	using Zenlavan;

	[SLua.DoNotToLua]
	public class CodeIssueMain : Zenlavan.SceneBase {

		/// <summary>
		/// BasePath
		/// </summary>
		private const string BASE_PATH = "UI_Layout_POP_CodeIssue/Window/Point/Set/";

		/// <summary>
		/// Parent scene cast to Home. It is null when the parent is another type, so every use is
		/// guarded.
		/// </summary>
		private Home						m_HomeScene;

		/// <summary>
		/// Popup canvas instantiated under the UI root's parent. DestroyScene destroys it.
		/// </summary>
		private UnityEngine.GameObject		m_UIMenuCodeIssueGo;

		/// <summary>
		/// Added to the popup at load so that the path-based FindComponent and FindChildGameObject
		/// lookups below work.
		/// </summary>
		private Zenlavan.UIPartsRoot			m_UIPartsRoot;
		/// <summary>
		/// First Animator found in the popup, with inactive objects included. It drives the whole
		/// popup's IN and Out.
		/// </summary>
		private UnityEngine.Animator		m_Animator;
		/// <summary>
		/// Animator at BASE_PATH that switches the inner panels through the Default, Pressed and
		/// Over triggers.
		/// </summary>
		private UnityEngine.Animator		m_DispAnimator;

		/// <summary>
		/// Save loaded at start. Its code is sent to the API as the old code.
		/// </summary>
		private TakeoverCodeSave			m_TakeOverSave;
		/// <summary>
		/// Last API result. IssueTakeOver clears it before each call and only
		/// ApiStartTakeoverCBComplete sets it, so null after a call means no code was issued. The
		/// display, copy and Break checks all depend on this.
		/// </summary>
		private App.WebAPI.API_StartTakeover.ResultData		m_StartTakeoverRes = null;

		//-------------------------------------------------
		protected override void StartScene() {

			m_HomeScene = this._parentScene as Home;
			if( null != m_HomeScene ){
				m_HomeScene.SetMenuChangeButtonHandler( this.OnChangeMenu, this );
				m_HomeScene.SetBackBtnHandler( this.OnBackMenu, this.OnCancelMenu, this );
				// Leaves the Home menu non-interactive while this popup is open. Nothing in this
				// scene sets it back.
				m_HomeScene.SetInteractable( false );
			}

			// Paired with EndLoading in parallelCallback.
			LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();

			Zenlavan.UIManager uiMgr = Zenlavan.SingletonGO<Zenlavan.UIManager>.GetInstance();
			UnityEngine.Transform uiRoot = uiMgr.GetRootContent( "UIRootMain" );
			(Zenlavan.CoroutineManager.BeginParallelizer( this.parallelCallback, true )

				.Add(
					Zenlavan.CoroutineManager.BeginSerializer()
						.Add( // セーブデータ読込
							Zenlavan.SingletonGO<SaveDataManager>.Instance.Load<TakeoverCodeSave>(),
							obj => {
								// A missing or differently typed save leaves this null, and
								// IssueTakeOver then sends no old code.
								this.m_TakeOverSave = obj as TakeoverCodeSave;
								return null;
							})


						.Add(Zenlavan.CoroutineManager.Coroutine(() => this.IssueTakeOver( this.m_TakeOverSave ) ) )

						.Add(Zenlavan.CoroutineManager.If(
								()=> null == this.m_StartTakeoverRes	// コードが取得できてない
								, Zenlavan.CoroutineManager.Function(() => {
									// Returned in place of null when IssueTakeOver ended without a
									// result. That path has already shown an error dialog whose
									// button leads to OnCancel.
									return new Zenlavan.CoroutineManager.Break();
								})
							)
						)

						.Add(Zenlavan.ResourceLoader.LoadPrefab( "UI/Menu/Home.assetbundle", "UI_Canvas_POP_CodeIssue", uiRoot.parent, true ),
							obj => {
								// コード発行画面prefab読み込み.
								this.m_UIMenuCodeIssueGo = obj as UnityEngine.GameObject;
								if( null == this.m_UIMenuCodeIssueGo ){
									// Stops here when the prefab did not yield a GameObject,
									// before any lookup uses it.
									return new Zenlavan.CoroutineManager.Break();
								}
								this.m_UIPartsRoot = this.m_UIMenuCodeIssueGo.AddComponent<Zenlavan.UIPartsRoot>();

								UnityEngine.Animator anim = this.m_UIPartsRoot.GetComponentInChildren<UnityEngine.Animator>(true);
								if( null != anim ){
									this.m_Animator = anim;
									// IN plays the popup's opening animation on the outer
									// animator.
									this.m_Animator.SetTrigger( "IN" );
								}
								anim = this.m_UIPartsRoot.FindComponent<UnityEngine.Animator>(CodeIssueMain.BASE_PATH);
								if( null != anim ){
									this.m_DispAnimator = anim;
									this.m_DispAnimator.SetTrigger( "Default" );
								}

								// The Window panel's Y button only sends Pressed to the inner
								// animator. Its N button copies the code.
								UnityEngine.GameObject block = this.m_UIPartsRoot.FindChildGameObject(CodeIssueMain.BASE_PATH + "Window/Button_Y_Child");
								if( null != block ){
									UnityEngine.UI.Button[] buttons = block.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler( buttons, this.OnUpdateBtn );
								}

								block = this.m_UIPartsRoot.FindChildGameObject(CodeIssueMain.BASE_PATH + "Window/Button_N_Child");
								if( null != block ){
									UnityEngine.UI.Button[] buttons = block.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler( buttons, this.OnCopy );
								}


								// The Window_OK panel confirms a reissue with Y or returns to
								// Default with N.
								block = this.m_UIPartsRoot.FindChildGameObject(CodeIssueMain.BASE_PATH + "Window_OK/Button_Y_Child");
								if( null != block ){
									UnityEngine.UI.Button[] buttons = block.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler( buttons, this.OnIssueOK );
								}

								block = this.m_UIPartsRoot.FindChildGameObject(CodeIssueMain.BASE_PATH + "Window_OK/Button_N_Child");
								if( null != block ){
									UnityEngine.UI.Button[] buttons = block.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler( buttons, this.OnCancelIssue );
								}


								// In the Window_Over panel, Y closes the popup and N copies the
								// new code.
								block = this.m_UIPartsRoot.FindChildGameObject(CodeIssueMain.BASE_PATH + "Window_Over/Button_Y_Child");
								if( null != block ){
									UnityEngine.UI.Button[] buttons = block.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler( buttons, this.OnCancel );
								}
								block = this.m_UIPartsRoot.FindChildGameObject(CodeIssueMain.BASE_PATH + "Window_Over/Button_N_Child");
								if( null != block ){
									UnityEngine.UI.Button[] buttons = block.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler( buttons, this.OnCopy );
								}

								// This close button sits outside BASE_PATH, directly under the
								// layout's Window.
								block = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_CodeIssue" + "/Window/Button_N");
								if( null != block ){
									UnityEngine.UI.Button[] buttons = block.GetComponentsInChildren<UnityEngine.UI.Button>(true);
									UIUtil.AddEventHandler( buttons, this.OnCancel );
								}

								// デフォルトのウィンドウのセットアップ
								this.SetupDefaultWindow();

								return null;
							}
						)
				)


			).AsStart("CodeIssue Load");


		}




		//-------------------------------------------------
		// 並列実行.
		private System.Object parallelCallback() {
			// Called by the parallelizer when its work finishes. It ends the loading screen
			// started in StartScene.
			LocalSystem<Scene.NowLoading>.Instance.EndLoading();
			return null;
		}


		//-------------------------------------------------
		protected override void UpdateScene() {

		}

		//-------------------------------------------------
		protected override void DestroyScene() {

			// Only the instantiated popup is destroyed. The Animator and UIPartsRoot fields live
			// inside it.
			if( null != this.m_UIMenuCodeIssueGo ){
				UnityEngine.GameObject.Destroy(this.m_UIMenuCodeIssueGo);
			}
		}

		// コールバック系
		//=========================================================
		//-------------------------------------------------
		// メニュー変更
		private System.Object OnChangeMenu( UnityEngine.GameObject target, params object []cbParams ){

			// When CheckMyScene reports true for this scene type, the scene stays open. Otherwise
			// Exit receives cbParams.
			if( Home.CheckMyScene( this.GetType(), cbParams ) ){
				return null;
			}

			this.Exit(cbParams);
			return null;
		}

		// 「＜」を押した時.
		private System.Object OnBackMenu( UnityEngine.GameObject target, params object []cbParams ){

			// Both the back handler and the cancel handler do nothing and return null.
			return null;
		}

		// 「×」を押した時.
		private System.Object OnCancelMenu( UnityEngine.GameObject target, params object []cbParams ){
			return null;
		}

		//-------------------------------------------------
		// 作成ボタン
		private System.Object OnUpdateBtn( UnityEngine.GameObject target, params object []cbParams ) {
			// Only the inner animator changes here. No API call is made until OnIssueOK.
			this.m_DispAnimator.SetTrigger("Pressed");

			App.SoundPlayer.OK();
			return null;
		}


		// 引き継ぎコード作成OK
		private System.Object OnIssueOK( UnityEngine.GameObject target, params object []cbParams ) {
			App.SoundPlayer.OK();
			// IssueTakeOver(null) sends no old code, and its result replaces the one shown.
			LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();

			(Zenlavan.CoroutineManager.BeginSerializer()
				.Add(this.IssueTakeOver(null))

				.Add(Zenlavan.CoroutineManager.Coroutine(
					() => {
						// Runs after IssueTakeOver, whether or not it succeeded. On failure
						// SetupCompleteWindow returns early, so the Over panel keeps its earlier
						// text.
						LocalSystem<Scene.NowLoading>.Instance.EndLoading();
						this.SetupCompleteWindow();
						this.m_DispAnimator.SetTrigger("Over");
						return null;
					} ))

			).AsStart("ReIssue");


			return null;
		}

		// 引き継ぎコード作成ＮＧ
		private System.Object OnCancelIssue( UnityEngine.GameObject target, params object []cbParams ) {
			// Returns the inner panels to Default without calling the API.
			this.m_DispAnimator.SetTrigger("Default");

			App.SoundPlayer.OK();
			return null;
		}

		// コードとIDをコピー
		private System.Object OnCopy( UnityEngine.GameObject target, params object []cbParams ) {

			if( null != this.m_StartTakeoverRes ){
				// The copied text is the UID, a newline, then the code. For example, uid 12 and
				// code AB give "12\nAB". Nothing is copied when there is no result, but the sound
				// still plays.
				Zenlavan.PluginInterface.SetClipboardString( string.Empty, string.Format( "{0}\n{1}", this.m_StartTakeoverRes.uid, this.m_StartTakeoverRes.code ) );
			}

			App.SoundPlayer.OK();
			return null;
		}

		// ポップアップを閉じる為の処理.
		private System.Object OnCancel( UnityEngine.GameObject target, params object []cbParams ) {
			// Runs as a Unity coroutine on this scene, so the sound plays before the close
			// finishes.
			this.StartCoroutine( this.CloseCoroutine() );
			App.SoundPlayer.CANCEL();

			return null;
		}




		// 閉じる為のコルーチン.
		private System.Collections.IEnumerator CloseCoroutine() {

			// Without an outer animator, the scene exits at once.
			if( null != this.m_Animator ){
				this.m_Animator.SetTrigger("Out");

				// The state is read once. If the animator is already in POP_Out, the coroutine
				// yields a single frame and then leaves the loop.
				for(;;){
					UnityEngine.AnimatorStateInfo info = this.m_Animator.GetCurrentAnimatorStateInfo(0);
					if (info.IsName("POP_Out")) {
						yield return null;
					}
					break;
				}
			}

			// The scene exits with no parameters, unlike OnChangeMenu.
			this.Exit(null);

			yield break;
		}



		//-------------------------------------------------

		// API Call
		private System.Collections.IEnumerator IssueTakeOver( TakeoverCodeSave save ) {

			// With no save, oldCode stays null, so the API is called without an old code.
			string oldCode = null;

			if( null != save ){
				oldCode = save.code;
			}

			// Cleared first so that a failed call cannot leave an earlier result in place.
			this.m_StartTakeoverRes = null;

			// API Call : 引き継ぎコード作成.
			App.WebAPI.API_StartTakeover api = new App.WebAPI.API_StartTakeover(
				oldCode, this.ApiStartTakeoverCBComplete, this.ApiStartTakeoverCBError
			);

			// The API enumerator is stepped by hand and each Current is yielded, so the call runs
			// inside this coroutine and the code below waits for it.
			Zenlavan.EnhancedEnumerator coroutineWk = api.CallCoroutine( false );
			while( coroutineWk.MoveNext() ){
				yield return coroutineWk.Current;
			}

			// A null result means the complete callback never ran. Whatever the error callback
			// showed, this dialog follows, and its button closes the popup through OnCancel.
			if( this.m_StartTakeoverRes == null ){
				coroutineWk = CmnDialogUtil.CreateOneButtonWithTextIdCoroutine( 1000, "CodeIssueError", 6, "Network_Close",
					( Zenlavan.DialogBase dlg, Zenlavan.DialogBase.CallbackType cbType, params object []cbprm ) => {
						App.SoundPlayer.OK();
						this.OnCancel(null, null);
						return null;
					}
				);
				while( coroutineWk.MoveNext() ){
					yield return coroutineWk.Current;
				}
				yield break;
			}

			// Only the code is saved. The next StartScene reads it back as the old code.
			TakeoverCodeSave newSave = new TakeoverCodeSave();
			newSave.code = this.m_StartTakeoverRes.code;

			coroutineWk = Zenlavan.SingletonGO<SaveDataManager>.Instance.Save<TakeoverCodeSave>(newSave);
			while( coroutineWk.MoveNext() ){
				yield return coroutineWk.Current;
			}
		}

		// 引き継ぎコード作成.
		private void ApiStartTakeoverCBComplete( string result_info, int result_code, App.WebAPI.API_StartTakeover.ResultData result ) {
			// This is the only place that sets the result read after the API call finishes.
			this.m_StartTakeoverRes = result;
		}


		// 引き継ぎコード作成エラー
		private Zenlavan.EnhancedEnumerator ApiStartTakeoverCBError( string result_info, int result_code ) {
			// invalid_old_code and not_supported show the same StartTakeoverError text, and
			// invalid_state shows TakeoverError_Exp. Each dialog's button only plays a sound. Any
			// other value returns null, so no dialog is shown here.
			switch( result_info ) {
				case "invalid_old_code":
					return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine( 1000, "StartTakeoverError", 6, "Network_Close",
						( Zenlavan.DialogBase dlg, Zenlavan.DialogBase.CallbackType cbType, params object []cbprm ) => {
							App.SoundPlayer.OK();
							return null;
						}
					);
				case "not_supported":
					return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine( 1000, "StartTakeoverError", 6, "Network_Close",
						( Zenlavan.DialogBase dlg, Zenlavan.DialogBase.CallbackType cbType, params object []cbprm ) => {
							App.SoundPlayer.OK();
							return null;
						}
					);
				case "invalid_state":
					return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine( 1000, "TakeoverError_Exp", 6, "Network_Close",
						( Zenlavan.DialogBase dlg, Zenlavan.DialogBase.CallbackType cbType, params object []cbprm ) => {
							App.SoundPlayer.OK();
							return null;
						}
					);
			}
			return null;
		}








		// デフォルトのウィンドウのセットアップ.
		private void SetupDefaultWindow(){
			// Without a result the text keeps its prefab contents.
			if( null == this.m_StartTakeoverRes ){
				return;
			}

			// The expiration is parsed, converted from UTC to the current time zone, and then
			// formatted with ToPattern.
			System.DateTime aa_cpc_expiration = Utility.GetUtc2CurrentTZ( this.m_StartTakeoverRes.expiration.Parse() );

			UnityEngine.UI.Text txt = this.m_UIPartsRoot.FindComponent<UnityEngine.UI.Text>("UI_Layout_POP_CodeIssue/Window/Point/Set/Window/Text_Code");
			if( null != txt ){
				// The CodeIssueDisp text is formatted with {0} as the UID, {1} as the code and {2}
				// as the local expiration.
				txt.text = string.Format( Utility.GetText( 1000, "CodeIssueDisp" ), this.m_StartTakeoverRes.uid, this.m_StartTakeoverRes.code, aa_cpc_expiration.ToPattern() );
			}

		}

		// 完了ウィンドウのセットアップ.
		private void SetupCompleteWindow(){
			if( null == this.m_StartTakeoverRes ){
				return;
			}

			System.DateTime aa_cpc_expiration = Utility.GetUtc2CurrentTZ( this.m_StartTakeoverRes.expiration.Parse() );

			// Same as SetupDefaultWindow, but it writes to the Window_Over panel's Text_Code.
			UnityEngine.UI.Text txt = this.m_UIPartsRoot.FindComponent<UnityEngine.UI.Text>("UI_Layout_POP_CodeIssue/Window/Point/Set/Window_Over/Text_Code");
			if( null != txt ){
				txt.text = string.Format( Utility.GetText( 1000, "CodeIssueDisp" ), this.m_StartTakeoverRes.uid, this.m_StartTakeoverRes.code, aa_cpc_expiration.ToPattern() );
			}
		}
	}
}
