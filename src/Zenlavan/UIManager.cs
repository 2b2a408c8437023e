/*
 * Keeps string-keyed registries of UI root objects and UI parts, attaches click handlers to uGUI
 * or NGUI buttons, manages a list of dialogs, caches fonts loaded from asset bundles or Resources,
 * and sends the Escape key to a cancel handler. Each frame, Update drops registry entries whose
 * GameObject was destroyed, then updates dialogs, then checks for cancel. Every button click and
 * registered cancel goes through callEventHandler, which honours the EventEnabled flag unless the
 * entry is force-enabled. Cancel is tried on the first displayed dialog, then on the first usable
 * registered cancel in order, then on the default C# or Lua handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using AppDebug;

namespace Zenlavan
{
	/// <summary>
	/// State is held in instance fields, except the exception delegate, which is static and so
	/// shared by every instance.
	/// </summary>
	public class UIManager : SingletonGO<UIManager>
	{
		public enum LibraryType
		{
			uGUI = 0,
			NGUI,
		}

		/// <summary>
		/// The handler gets the button GameObject and the parameters given at registration. Click
		/// listeners discard its return value.
		/// </summary>
		public delegate object EventCallback( GameObject target, object[] cbParams );
		/// <summary>
		/// Handle returned when a button event is set. It carries the handler info as object, which
		/// only this class casts back, and the exact listener delegate that RemoveButtonEvent needs
		/// to detach it.
		/// </summary>
		public class EventInfo
		{
			public EventInfo( LibraryType libType, object ehi, object action )
			{
				LibraryType		= libType;
				EventHandlerInfo= ehi;
				EventAction		= action;
			}
			public LibraryType	LibraryType			{ get; private set; }
			public object		EventHandlerInfo	{ get; private set; }
			public object		EventAction			{ get; private set; }

			/// <summary>
			/// Does nothing if the handler info is not this class's EventHandlerInfo. When true,
			/// the handler runs even while EventEnabled is false.
			/// </summary>
			public void SetForceEnable( bool isForce )
			{
				var ehi = EventHandlerInfo as EventHandlerInfo;
				if( null != ehi )
				{
					ehi.ForceEnable = isForce;
				}
			}
		}

		/// <summary>
		/// Base of root and parts entries, so that _removeInfoProc can prune both lists by checking
		/// the GameObject alone.
		/// </summary>
		protected class ObjectInfoBase
		{
			public string		key;
			public GameObject	gameObject;
		}

		protected class RootObjectInfo : ObjectInfoBase
		{
			/// <summary>
			/// Parent transform for content. AddRootObject uses the root's own transform when none
			/// is given.
			/// </summary>
			public Transform	contentRoot;
		}
		
		protected class UIPartsInfo : ObjectInfoBase
		{
			/// <summary>
			/// Component added by AddObject when a parts type is given, otherwise null.
			/// </summary>
			public UIPartsRoot	parts;
		}

		/// <summary>
		/// One instance is shared by the click listener and any cancel registration, so
		/// SetForceEnable affects both paths.
		/// </summary>
		protected class EventHandlerInfo
		{
			public EventHandlerInfo( GameObject target, object[] cbParams, EventCallback callback, Action<Exception> exceptionCallback )
			{
				Target			= target;
				Params			= cbParams;
				Callback		= callback;
				ExceptionCallback= exceptionCallback;

				ForceEnable		= false;
			}

			public GameObject	Target			{ get; private set; }
			public object[]		Params			{ get; private set; }
			public EventCallback Callback		{ get; private set; }
			public Action<Exception> ExceptionCallback
												{ get; private set; }
			public bool			ForceEnable		{ get; set; }
		}
		
		/// <summary>
		/// Default cancel target holding at most one of a C# or Lua callback, since each setter
		/// clears the other. Because it is a struct, it changes only when methods are called on the
		/// field _defaultCancelHandler itself.
		/// </summary>
		protected struct CancelEventHandler
		{
			public EventCallback	csCallbackMethod;
			public BindFunction		luaCallbackInfo;

			/// <summary>
			/// Availability is judged from the delegate's Target through
			/// CommonUtility.IsNullObject, not from the delegate reference.
			/// </summary>
			public bool		IsAvailableCSharp
			{
				get
				{
					var target = csCallbackMethod != null ? csCallbackMethod.Target : null;
					return false == CommonUtility.IsNullObject( target );
				}
			}
			/// <summary>
			/// Usable only with a bind object, a module and a non-empty function name.
			/// </summary>
			public bool		IsAvailableLua
			{
				get{ return null != luaCallbackInfo && null != luaCallbackInfo.ScriptModule && false == String.IsNullOrEmpty( luaCallbackInfo.FunctionName ); }
			}
			public void SetCSharpCallback( EventCallback callback )
			{
				csCallbackMethod= callback;
				luaCallbackInfo	= null;
			}
			public void SetLuaCallback( ScriptModule module, string funcName )
			{
				// Any existing BindFunction is replaced, so a later call with a different module
				// or function name takes effect.
				luaCallbackInfo = new BindFunction( module, funcName );
				csCallbackMethod= null;
			}
			public void SetLuaCallback( BindFunction bindFunc )
			{
				// Any C# callback is cleared, whether the value is null or not.
				if( null == bindFunc ){ ClearCallback(); }
				csCallbackMethod= null;
				luaCallbackInfo	= bindFunc;
			}
			public void ClearCallback()
			{
				csCallbackMethod= null;
				luaCallbackInfo	= null;
			}
		}

		/// <summary>
		/// Name of the overlay canvas GameObject made by CreateDebugContent.
		/// </summary>
		private const string DEBUG_ROOT_CONTENT_NAME = "DebugCanvas";

		/// <summary>
		/// Invoked only when a handler throws and has no exception callback of its own.
		/// </summary>
		private static ExceptionDelegateType	_exceptionDelegate;

		/// <summary>
		/// The entry at index 0 is the default parent returned by GetRootContent(), and so the
		/// parent of dialogs created without one.
		/// </summary>
		protected List<RootObjectInfo>	_uiRootList		= new List<RootObjectInfo>();
		/// <summary>
		/// Keys are unique because AddObject rejects duplicates.
		/// </summary>
		protected List<UIPartsInfo>		_uiPartsList	= new List<UIPartsInfo>();
		/// <summary>
		/// Gates both button callbacks and Escape-key cancel handling.
		/// </summary>
		protected bool					_eventEnabled	= true;

		protected class FontInfo
		{
			public Font					font;
			public AssetBundleAssetObject
										assetObject;
		}
		protected Dictionary<string, FontInfo>	_fontInfo = new Dictionary<string, FontInfo>();

		/// <summary>
		/// Fallback prefab for createDialog when no prefab is passed. It is set by InitDialog.
		/// </summary>
		protected GameObject			_dialogPrefab;
		/// <summary>
		/// Index 0 is the front dialog. OpenDialog moves a dialog there, and _dialogUpdate starts
		/// it if it is still Initialized.
		/// </summary>
		protected List<DialogBase>		_dialogList		= new List<DialogBase>();

		/// <summary>
		/// Maps cancel id to handler. _cancelIdOrderList holds the same ids in the priority order
		/// that callUICancel walks.
		/// </summary>
		protected Dictionary<string, EventHandlerInfo>
										_cancelParamMap	= new Dictionary<string, EventHandlerInfo>();
		protected List<string>			_cancelIdOrderList
														= new List<string>();
		protected CancelEventHandler	_defaultCancelHandler;

		protected Transform				_cacheDebugRootContent;

		public static ExceptionDelegateType ExceptionDelegate
		{
			set{ _exceptionDelegate = value; }
			get{ return _exceptionDelegate; }
		}

		// 初期化時にCallされるMethod
		public void Initialize()
		{
			// Destroys and forgets all parts and roots, then re-enables events and clears the
			// default cancel. Dialogs, fonts and registered cancels are left alone.
			_uiPartsList.ForEach(( parts )=>
			{
				if( null != parts && null != parts.gameObject )
				{
					UnityEngine.Object.Destroy( parts.gameObject );
				}
			});
			_uiPartsList.Clear();

			_uiRootList.ForEach((root) =>
			{
				if( null != root && null != root.gameObject )
				{
					UnityEngine.Object.Destroy( root.gameObject );
				}
			});
			_uiRootList.Clear();

			EventEnabled = true;
			ClearDefaultCancelDelegate();
		}

		[SLua.DoNotToLua]
		[System.Obsolete("Please use `SetDefaultCancelDelegate( EventCallback )` instead", false)]
		public void SetDefaultCancelDelegate( Action action )
		{
			// Wraps the parameterless action, ignoring the target and parameters and returning
			// null.
			_defaultCancelHandler.SetCSharpCallback((target, cbParams) =>
			{
				action();
				return null;
			});
		}
		
		[SLua.DoNotToLua]
		public void SetDefaultCancelDelegate( EventCallback callback )
		{
			_defaultCancelHandler.SetCSharpCallback( callback );
		}
		public void SetDefaultCancelDelegate( ScriptModule module, string funcName )
		{
			_defaultCancelHandler.SetLuaCallback( module, funcName );
		}
		public void SetDefaultCancelDelegate( BindFunction bindFunc )
		{
			_defaultCancelHandler.SetLuaCallback( bindFunc );
		}
		public void ClearDefaultCancelDelegate()
		{
			_defaultCancelHandler.ClearCallback();
		}

		public void CreateDebugContent( GameObject rootObj )
		{
			// Builds the canvas only once. Later calls return while the cached transform is set.
			// The canvas survives scene loads and sorts at 32767, above ordinary canvases.
			if( null != _cacheDebugRootContent ) return;
			GameObject cach = new GameObject( DEBUG_ROOT_CONTENT_NAME );
			DontDestroyOnLoad( cach );
			Canvas canvas = cach.AddComponent<Canvas>();
			canvas.sortingOrder = short.MaxValue;
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			_cacheDebugRootContent = cach.transform;
		}

		public GameObject GetRootObject( string key )
		{
			var root = getRootObjectInfo( key );
			return null != root ? root.gameObject : null;
		}

		public Transform GetRootContent( string key )
		{
			var root = getRootObjectInfo( key );
			return null != root ? root.contentRoot : null;
		}

		public Transform GetRootContent()
		{
			// Returns null when no root is registered.
			var root = _uiRootList.Count > 0 ? _uiRootList[ 0 ] : null;
			return null != root ? root.contentRoot : null;
		}

		public Transform GetDebugRootContent()
		{
			return _cacheDebugRootContent;
		}

		public GameObject GetObject( string key )
		{
			var parts = getPartsInfo( key );
			if( null == parts ){ return null; }
			return parts.gameObject;
		}

		public UIPartsRoot GetPartsRoot( string key )
		{
			var info = getPartsInfo( key );
			if( null == info || null == info.parts ){ return null; }

			return info.parts;
		}

		public void AddObject( string key, GameObject go )
		{
			AddObject( key, go, null );
		}

		[SLua.DoNotToLua]
		public TParts AddObject<TParts>( string key, GameObject go )
			where TParts : UIPartsRoot
		{
			return AddObject( key, go, typeof( TParts ) ) as TParts;
		}

		/// <summary>
		/// Returns null and registers nothing when the key is empty, go is null, the type does not
		/// derive from UIPartsRoot, or the key exists. With a null partsType the entry is
		/// registered but null is still returned.
		/// </summary>
		public UIPartsRoot AddObject( string key, GameObject go, System.Type partsType )
		{
			if( true == String.IsNullOrEmpty( key ) || null == go )
			{
				DebugLog.PrintErrorZenlavan( "key or go is null [ key:{0}, go:{1} ]", key ?? "null", null != go ? go.name : "null" );
				return null;
			}
			if( null != partsType && false == typeof( UIPartsRoot ).IsAssignableFrom( partsType ) )
			{
				DebugLog.PrintErrorZenlavan( "`{0}` is not inherited from `UIPartsRoot`", partsType.FullName );
				return null;
			}

			var parts = _uiPartsList.Find(( info ) => key == info.key);
			if( null != parts )
			{
				DebugLog.PrintErrorZenlavan( "`{0}` is already exists", key );
				return null;
			}

			parts		= new UIPartsInfo();
			parts.key	= key;
			parts.gameObject = go;
			parts.parts = null != partsType ? go.AddComponent( partsType ) as UIPartsRoot : null;
			_uiPartsList.Add( parts );

			return parts.parts;
		}

		/// <summary>
		/// The key is the GameObject's name, so two roots with the same name cannot both be
		/// registered. The second logs an error and is ignored.
		/// </summary>
		public void AddRootObject( GameObject rootObj, Transform contentRoot )
		{
			if( null == rootObj ) {
				DebugLog.PrintErrorZenlavan( "rootObj is null" );
				return;
			}

			var key = rootObj.name;
			var root = _uiRootList.Find(( info ) => key == info.key);
			if( null != root ) {
				DebugLog.PrintErrorZenlavan( "`{0}` is already exists", rootObj.name );
				return;
			}

			root		= new RootObjectInfo();
			root.key	= key;
			root.gameObject = rootObj;
			root.contentRoot = contentRoot ?? rootObj.transform;
			_uiRootList.Add( root );
		}

		/// <summary>
		/// Destroy is deferred by Unity, but the entry is removed at once. When the key is unknown,
		/// Remove(null) changes nothing.
		/// </summary>
		public void DestroyRootObject( string key )
		{
			var root = getRootObjectInfo( key );
			if( null != root && null != root.gameObject )
			{
				UnityEngine.Object.Destroy( root.gameObject );
			}
			_uiRootList.Remove( root );
		}

		/// <summary>
		/// Looks up the component's GameObject name as the key, so it finds only parts registered
		/// under that name.
		/// </summary>
		public void DestroyObject( Behaviour comp )
		{
			if( null != comp )
			{
				DestroyObject( comp.name );
			}
		}
		public void DestroyObject( string key )
		{
			var parts = getPartsInfo( key );
			if( null != parts && null != parts.gameObject )
			{
				UnityEngine.Object.Destroy( parts.gameObject );
			}
			_uiPartsList.Remove( parts );
		}

		public bool EventEnabled
		{
			set{ _eventEnabled = value; }
			get{ return _eventEnabled; }
		}

		public void ClearCancel()
		{
			_cancelParamMap.Clear();
			_cancelIdOrderList.Clear();
		}

		/// <summary>
		/// Returns silently when ei is null or lacks this class's handler info. A negative order
		/// appends. Otherwise the id is inserted at min(order, count): with [a,b], order 1 gives
		/// [a,c,b] and order 5 gives [a,b,c]. Re-registering an existing id replaces its handler
		/// but keeps its position.
		/// </summary>
		public void RegisterCancel( EventInfo ei, string cancelId, int cancelOrder )
		{
			var evHandlerInfo = null != ei ? ei.EventHandlerInfo as EventHandlerInfo : null;
			if( null == evHandlerInfo ) return;
			if( String.IsNullOrEmpty( cancelId ) ) {
				DebugLog.PrintErrorZenlavan( "cancelId is null or empty" );
				return;
			}

			if( false == _cancelParamMap.ContainsKey( cancelId ) )
			{
				if( 0 > cancelOrder ) {
					_cancelIdOrderList.Add( cancelId );
				} else {
					_cancelIdOrderList.Insert( Mathf.Min( cancelOrder, _cancelIdOrderList.Count ), cancelId );
				}
			}
			_cancelParamMap[ cancelId ] = evHandlerInfo;
		}

		public bool UnregisterCancel( string cancelId )
		{
			if( false == _cancelParamMap.ContainsKey( cancelId ) )
			{
				return false;
			}

			_cancelParamMap.Remove( cancelId );
			_cancelIdOrderList.Remove( cancelId );

			return true;
		}

		/// <summary>
		/// Returns null when target has no button component of the chosen library, and then nothing
		/// is attached.
		/// </summary>
		public EventInfo SetButtonEvent( LibraryType libType, GameObject target, EventCallback callback, Action<Exception> exceptionCallback, params object[] cbParams )
		{
			var ehi = new EventHandlerInfo( target, cbParams, callback, exceptionCallback );
			return setButtonEvent( libType, target, ehi );
		}

		/// <summary>
		/// If no button was found, ei is null and RegisterCancel does nothing.
		/// </summary>
		public EventInfo SetButtonEventWithCancel( LibraryType libType, GameObject target, EventCallback callback, Action<Exception> exceptionCallback, string cancelId, int cancelOrder, params object[] cbParams )
		{
			var ei = SetButtonEvent( libType, target, callback, exceptionCallback, cbParams );

			RegisterCancel( ei, cancelId, cancelOrder );

			return ei;
		}

		/// <summary>
		/// Detaches the exact delegate stored in the EventInfo. Any cancel registration for the
		/// same handler stays in place.
		/// </summary>
		public void RemoveButtonEvent( EventInfo ei )
		{
			if( null == ei ) return;
			var ehi = ei.EventHandlerInfo as EventHandlerInfo;
			object act = ei.EventAction;
			if( null == ehi || null == act ) return;

			switch( ei.LibraryType )
			{
			case LibraryType.uGUI:
				{
					var btn = ehi.Target.GetComponent<Button>();
					if( null != btn ){
						var action = act as UnityAction;
						btn.onClick.RemoveListener( action );
					}
				}
				break;
			case LibraryType.NGUI:
				{
					var btn = ehi.Target.GetComponent<UIButton>();
					if( null != btn ){
						var action = act as EventDelegate.Callback;
						EventDelegate.Remove( btn.onClick, action );
					}
				}
				break;
			}
		}

		/// <summary>
		/// Replaces the fallback prefab and destroys every tracked dialog.
		/// </summary>
		public void InitDialog( GameObject basePrefab )
		{
			_dialogPrefab = basePrefab;
			foreach( DialogBase dialog in _dialogList )
			{
				if( null == dialog ) continue;
				UnityEngine.Object.Destroy( dialog.gameObject );
			}
			_dialogList.Clear();
		}

		public int GetDialogCount()
		{
			return _dialogList.Count;
		}

		/// <summary>
		/// Returns the first dialog in list order whose IsDisplay is true, skipping destroyed
		/// entries.
		/// </summary>
		public DialogBase GetDisplayDialog()
		{
			for( int i = 0; i < _dialogList.Count; ++i )
			{
				var dialog = _dialogList[ i ];
				if( null == dialog ){ continue; }
				if( dialog.IsDisplay ){ return dialog; }
			}
			return null;
		}

		[SLua.DoNotToLua]
		public TDialog CreateDialog<TDialog>( GameObject prefab, Transform parent, float duration, DialogBase.Callback callback, Action<Exception> exceptionCallback = null )
			where TDialog : DialogBase
		{
			return CreateDialog( typeof( TDialog ), prefab, parent, duration, callback, exceptionCallback ) as TDialog;
		}

		public DialogBase CreateDialog( System.Type dialogType, GameObject prefab, Transform parent, float duration, DialogBase.Callback callback, Action<Exception> exceptionCallback = null )
		{
			// New dialogs are appended. They are displayed only when they reach index 0 or are
			// passed to OpenDialog.
			var dialog = createDialog( dialogType, prefab, parent, duration );
			if( null != dialog )
			{
				dialog.SetCallback( callback, exceptionCallback );
				_dialogList.Add( dialog );
			}

			return dialog;
		}

		public DialogBase CreateDialog( System.Type dialogType, GameObject prefab, Transform parent, float duration, ScriptModule module, string funcName, Action<Exception> exceptionCallback = null )
		{
			// Wraps the Lua module and function name in a BindFunction and uses the BindFunction
			// overload.
			return CreateDialog( dialogType, prefab, parent, duration, new BindFunction( module, funcName ), exceptionCallback );
		}

		public DialogBase CreateDialog( System.Type dialogType, GameObject prefab, Transform parent, float duration, BindFunction callback, Action<Exception> exceptionCallback = null )
		{
			var dialog = createDialog( dialogType, prefab, parent, duration );
			if( null != dialog )
			{
				dialog.SetCallback( callback, exceptionCallback );
				_dialogList.Add( dialog );
			}

			return dialog;
		}

		/// <summary>
		/// IsSubclassOf rejects DialogBase itself, so only derived types pass. The clone gets the
		/// prefab's name, is initialized, parented, given the animation duration and moved last
		/// among its siblings so it draws on top.
		/// </summary>
		protected DialogBase createDialog( System.Type dialogType, GameObject prefab, Transform parent, float duration )
		{
			if( null == dialogType || false == dialogType.IsSubclassOf( typeof( DialogBase ) ) ) {
				DebugLog.PrintErrorZenlavan( "`{0}` is not assignable from `DialogBase`", null != dialogType ? dialogType.FullName : "null" );
				return null;
			}
			if( null == prefab ) {
				if( null == _dialogPrefab ) {
					DebugLog.PrintErrorZenlavan( "Dialog prefab is null" );
					return null;
				}
				prefab = _dialogPrefab;
			}

			var go = UnityEngine.Object.Instantiate( prefab ) as GameObject;
			var dialog = go.AddComponent( dialogType ) as DialogBase;
			dialog.name = prefab.name;
			dialog.CallInitialize();
			// A null parent falls back to the first root's content, which may itself be null.
			dialog.SetParent( parent ?? GetRootContent() );
			dialog.AnimationDuration = duration;
			dialog.cachedTransform.SetAsLastSibling();

			return dialog;
		}

		/// <summary>
		/// Ignored unless the dialog is tracked. Every other dialog has EndDisplay(false) called,
		/// then this one moves to the front and starts displaying.
		/// </summary>
		public void OpenDialog( DialogBase dialog )
		{
			int n = _dialogList.FindIndex(( a ) => a == dialog);
			if( 0 > n || null == dialog ) return;

			_dialogList.RemoveAt( n );

			for( int i = 0; i < _dialogList.Count; ++i )
			{
				if( null != _dialogList[ i ] ) {
					_dialogList[ i ].EndDisplay( false );
				}
			}

			_dialogList.Insert( 0, dialog );

			dialog.StartDisplay();
		}

		/// <summary>
		/// Ends display with true but keeps the dialog tracked. DestroyDialog removes it.
		/// </summary>
		public void CloseDialog( DialogBase dialog )
		{
			int n = _dialogList.FindIndex(( a ) => a == dialog);
			if( 0 > n || null == dialog ) return;

			dialog.EndDisplay( true );
		}

		public void DestroyDialog( DialogBase dialog )
		{
			var result = _dialogList.Find(( a ) => a == dialog);
			if( null == result ) return;

			UnityEngine.Object.Destroy( result.gameObject );
			_dialogList.Remove( dialog );
		}

		/// <summary>
		/// The enumerator's final yield is an EndEnumerator carrying the font, which may be null.
		/// </summary>
		public EnhancedEnumerator LoadFont( string bundleId, string fontName, bool isReplace = true, bool isForceUnload = true )
		{
			return _loadFont( bundleId, fontName, isReplace, isForceUnload ).AsEnhanced();
		}

		private IEnumerator _loadFont( string bundleId, string fontName, bool isReplace, bool isForceUnload )
		{
			var font = GetFont( fontName );
			// With isReplace false, a cached font is returned without loading anything.
			if( false == isReplace && null != font )
			{
				yield return new EndEnumerator( font );
				yield break;
			}

			var bundleLoader = ResourceLoader.LoadAssetBundlePPF( bundleId );
			// Steps the nested loader by hand, yielding one frame per step. Its Current afterwards
			// holds the result.
			while( bundleLoader.MoveNext() ){ yield return null; }

			FontInfo	info = new FontInfo();
			var handle = bundleLoader.Current as AssetBundleHandleBase;
			// No asset bundle handle means the font is loaded from Resources instead, and no asset
			// object is kept.
			if( null == handle )
			{
				var loader = ResourceLoader.LoadAssetFromResources<Font>( bundleId, fontName );
				while( loader.MoveNext() ){ yield return null; }

				font = loader.Current as Font;
			}
			else
			{
				var loader = handle.LoadAssetAsync<Font>( fontName );
				while( loader.MoveNext() ){ yield return null; }

				var assetObj = loader.Current as AssetBundleAssetObject;
				font = ( null != assetObj ? assetObj.Asset : null ) as Font;

				info.assetObject = assetObj;
			}

			// A failed load still stores an entry with a null font, which replaces the previous
			// entry.
			info.font = font;
			setFont( fontName, info, isForceUnload );

			yield return new EndEnumerator( font );
			yield break;
		}

		public void UnloadFont( string fontName, bool isForce )
		{
			FontInfo	info;
			if( String.IsNullOrEmpty( fontName ) || false == _fontInfo.TryGetValue( fontName, out info ) )
			{
				return;
			}

			unloadFont( info, isForce );
			_fontInfo.Remove( fontName );
		}
		/// <summary>
		/// Unloads every cached font with the same force flag, then empties the cache.
		/// </summary>
		public void UnloadAllFont( bool isForce )
		{
			foreach( var info in _fontInfo.Values )
			{
				unloadFont( info, isForce );
			}
			_fontInfo.Clear();
		}

		public Font GetFont( string fontName )
		{
			FontInfo	info;
			if( String.IsNullOrEmpty( fontName ) || false == _fontInfo.TryGetValue( fontName, out info ) )
			{
				return null;
			}

			return info.font;
		}

		/// <summary>
		/// The old entry is unloaded only if it holds a different Font object. Storing the same
		/// font again just swaps the info.
		/// </summary>
		protected void setFont( string fontName, FontInfo info, bool isForceUnload )
		{
			if( null == info )
			{
				DebugLog.PrintErrorZenlavan( "{0} fontInfo is null", fontName ?? string.Empty );
				return;
			}

			FontInfo	oldInfo;
			if( _fontInfo.TryGetValue( fontName, out oldInfo ) && oldInfo.font != info.font )
			{
				unloadFont( oldInfo, isForceUnload );
			}

			_fontInfo[ fontName ] = info;
		}

		/// <summary>
		/// With isForce, the material's main texture and the material are also unloaded before the
		/// font. The info's references are cleared afterwards.
		/// </summary>
		protected void unloadFont( FontInfo info, bool isForce )
		{
			if( null == info ) return;
			var font = info.font;
			if( isForce )
			{
				var mat = null != font ? font.material : null;
				var tex = null != mat ? mat.mainTexture : null;
				Resources.UnloadAsset( tex );
				Resources.UnloadAsset( mat );
			}
			Resources.UnloadAsset( font );

			info.font = null;
			info.assetObject = null;
		}

		/// <summary>
		/// Overridable step between the click listener and callEventHandler.
		/// </summary>
		protected virtual object onButtonClick( EventHandlerInfo ehi )
		{
			return callEventHandler( ehi );
		}

		/// <summary>
		/// Returns null without calling when events are disabled and ForceEnable is false. The
		/// callback is also skipped when its Target is a UnityEngine.Object that IsNullObject
		/// flags. An exception goes to the handler's own callback if set, otherwise to the log and
		/// then the static delegate, and null is returned.
		/// </summary>
		protected virtual object callEventHandler( EventHandlerInfo ehi )
		{
			if( null == ehi ) return null;

			if( false == ehi.ForceEnable && false == _eventEnabled ){ return null; }
			
			try
			{
				var callback = ehi.Callback;
				object result = null;
				if( null != callback )
				{
					var cbTarget = callback.Target;
					if( false == ( cbTarget is UnityEngine.Object ) || false == CommonUtility.IsNullObject( cbTarget ) )
					{
						result = callback( ehi.Target, ehi.Params );
					}
				}
				return result;
			}
			catch( Exception ex )
			{
				if( null != ehi.ExceptionCallback ) {
					ehi.ExceptionCallback( ex );
				} else {
					DebugLog.PrintErrorZenlavan( ex.ToString() );
					if( null != _exceptionDelegate ) {
						_exceptionDelegate( ex );
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The listener closure captures ehi, so every click reaches the same handler info. Returns
		/// null when the target lacks the library's button component.
		/// </summary>
		protected virtual EventInfo setButtonEvent( LibraryType libType, GameObject target, EventHandlerInfo ehi )
		{
			EventInfo ei = null;
			switch( libType ) {
			case LibraryType.uGUI:
				{
					var btn = target.GetComponent<Button>();
					if( null != btn ){
						var action = new UnityAction( ()=>{ onButtonClick( ehi ); } );
						ei = new EventInfo( libType, ehi, action );
						btn.onClick.AddListener( action );
					}
				}
				break;
			case LibraryType.NGUI:
				{
					var btn = target.GetComponent<UIButton>();
					if( null != btn ){
						var action = new EventDelegate.Callback( ()=>{ onButtonClick( ehi ); } );
						ei = new EventInfo( libType, ehi, action );
						EventDelegate.Add( btn.onClick, action );
					}
				}
				break;
			}
			return ei;
		}

		/// <summary>
		/// Linear search by key. An empty key is logged and yields null.
		/// </summary>
		protected RootObjectInfo getRootObjectInfo( string key )
		{
			if( String.IsNullOrEmpty( key ) ) {
				DebugLog.PrintErrorZenlavan( "key is null or empty" );
				return null;
			}
			return _uiRootList.Find(( info ) => key == info.key );
		}

		protected UIPartsInfo getPartsInfo( string key )
		{
			if( String.IsNullOrEmpty( key ) ) {
				DebugLog.PrintErrorZenlavan( "key is null or empty" );
				return null;
			}
			return _uiPartsList.Find(( info ) => key == info.key );
		}

		protected void Update()
		{
			// Pruning runs first, so lookups later in the frame do not see destroyed entries.
			// Cancel runs last, after dialogs have updated.
			_removeInfoProc( _uiRootList, _uiRootList.Count );
			_removeInfoProc( _uiPartsList, _uiPartsList.Count );
			_dialogUpdate();

			checkCancel();
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift indices still to be visited. Unity's equality
		/// makes a destroyed GameObject compare equal to null.
		/// </summary>
		private void _removeInfoProc( System.Collections.IList list, int listCount )
		{
			for( var n = listCount - 1; 0 <= n; --n )
			{
				var info = list[ n ] as ObjectInfoBase;
				if( null != info && null == info.gameObject )
				{
					list.RemoveAt( n );
				}
			}
		}

		private void _dialogUpdate()
		{
			float delta = UnityEngine.Time.deltaTime;

			int n = _dialogList.Count;
			if( 0 < n )
			{
				// Destroyed dialogs compare equal to null and are removed first, and n keeps the
				// remaining count. With three entries and one destroyed, RemoveAll returns 1 and n
				// becomes 2.
				n -= _dialogList.RemoveAll(( dlg )=>{ return null == dlg; });
				if( 0 >= n ) return;

				var dialog = _dialogList[ 0 ];
				// A newly created front dialog starts displaying, and every dialog behind it is
				// told to end display without the flag.
				if( DialogBase.Status.Initialized == dialog.NowStatus )
				{
					dialog.StartDisplay();
					for( int i = 1; i < n; ++i ) {
						_dialogList[ i ].EndDisplay( false );
					}
				}

				// Every remaining dialog gets this frame's delta time, not only the front one.
				for( int i = 0; i < n; ++i ) {
					_dialogList[ i ].CallUpdate( delta );
				}
			}
		}

		private void checkCancel()
		{
			// Acts only on release of the Escape key and only while events are enabled.
			var key = KeyCode.Escape;
			if( false == Input.GetKeyUp( key ) ) return;

			if( false == EventEnabled ) return;

			// A displayed dialog takes the cancel. Registered UI cancels come next, and the
			// default handler is used only when neither applies.
			var dlg		= GetDisplayDialog();
			bool result	= false;
			if( null != dlg )
			{
				dlg.Cancel();
				result = true;
			}
			else if( callUICancel() )
			{
				result = true;
			}
			else
			{
				if( _defaultCancelHandler.IsAvailableCSharp )
				{
					_defaultCancelHandler.csCallbackMethod( null, null );
					result = true;
				}
				// The C# default takes precedence. The setters clear the other kind.
				if( false == result && _defaultCancelHandler.IsAvailableLua )
				{
					// The Lua function gets a two-element array of nulls, matching the (null,
					// null) arguments passed to the C# callback.
					_defaultCancelHandler.luaCallbackInfo.Call( new object[ 2 ] );
					result = true;
				}
			}
		}

		/// <summary>
		/// Walks ids in priority order and skips entries with a destroyed target or a callback
		/// flagged by IsNullObject. The first usable entry is called, and true is returned whatever
		/// the callback returns.
		/// </summary>
		private bool callUICancel()
		{
			if( 0 == _cancelIdOrderList.Count ) return false;

			foreach( var id in _cancelIdOrderList )
			{
				var cancelEhi = _cancelParamMap[ id ];

				if( null == cancelEhi.Target
				||	true == CommonUtility.IsNullObject( cancelEhi.Callback ) ) continue;

				callEventHandler( cancelEhi );

				return true;
			}

			return false;
		}
	}
}
