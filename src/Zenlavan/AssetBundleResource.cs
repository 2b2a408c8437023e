/*
 * Wraps a Unity AssetBundle in a staged load state machine driven by coroutine-style enumerators,
 * and offers synchronous and asynchronous asset lookup, prefab instantiation and an optional
 * per-instance asset cache. LoadEntry starts one shared load procedure. That procedure waits for a
 * slot in a semaphore common to all instances, then runs a binary-load step and a bundle-creation
 * step that subclasses supply by overriding _execBinaryLoad and _createAssetBundle. State moves
 * from Entry through LoadBinary and Creating to Completed or Error, and to Destroyed after
 * unloading. Step results and final values are passed back wrapped in EndEnumerator. Asset access
 * needs _bundle to be set; otherwise it returns null or reports NoBundle through the delegate.
 */
namespace Zenlavan
{
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class AssetBundleResource
{
	public enum LoaderError
	{
		None,
		NotFound,
		NoBundle,
		CannotCreate,
		ReadError
	}

	/// <summary>
	/// The member order matters: IsCompleted and IsLoading use range comparisons on it, so
	/// reordering members changes which states count as loading or finished.
	/// </summary>
	public enum LoaderState
	{
		Idle,
		Entry,
		LoadBinary,
		Creating,
		Completed,
		Error,
		Destroyed
	}

	public delegate void OnAssetLoaded(AssetBundleResource instance, LoaderError error);

	private const int DEFAULT_MAX_SEMAPHORE = 8;
	/// <summary>
	/// Static, so every instance competes for the same slots; by default at most 8 loads hold a
	/// slot at once.
	/// </summary>
	private static Semaphore _semaphore = new Semaphore(DEFAULT_MAX_SEMAPHORE);

	//同時ロード可能数(全てのインスタンスに影響). ロード中に変更すると正しく機能しない
	public static int MaxParallelCreate
	{
		get { return _semaphore.MaxSemaphore; }
		// Values below 1 are clamped, so setting 0 or -3 gives 1.
		set { _semaphore.MaxSemaphore = UnityEngine.Mathf.Max(1, value); }
	}

	public bool IsStreamedSceneAssetBundle
	{
		get { return null != _bundle ? _bundle.isStreamedSceneAssetBundle : false; }
	}

	/// <summary>
	/// Repeated calls before completion return the same enumerator, so several callers can drive or
	/// wait on one load. State and error are reset only when a new procedure is created. After an
	/// error, _execLoad clears _loadProc, so the next call starts a fresh attempt.
	/// </summary>
	public EnhancedEnumerator LoadEntry()
	{
		if (null != _bundle)
		{
			return null;    //load済み
		}
		if (null == _loadProc)
		{
			_state = LoaderState.Entry;
			_error = LoaderError.None;
			_loadProc = execLoad();
		}
		return _loadProc;
	}

	public bool IsContainsAsset(string assetName)
	{
		return null != _bundle ? _bundle.Contains(assetName) : false;
	}

	public string[] GetAllAssetNames()
	{
		return null != _bundle ? _bundle.GetAllAssetNames() : null;
	}

	public T LoadAsset<T>(string assetName, bool useCache) where T : Object
	{
		return LoadAsset(assetName, typeof(T), useCache) as T;
	}

	public Object LoadAsset(string assetName, Type type, bool useCache)
	{
		if (null == _bundle)
		{
			return null;
		}
		Object asset = _bundle.LoadAsset(assetName, type);
		if (useCache)
		{
			// setAssetCache ignores null, so a missing asset is never cached.
			setAssetCache(assetName, asset);
		}

		return asset;
	}

	/// <summary>
	/// 古いアセットバンドル書き出し向けのファイル名を含むアセット名で生成されているものへの対応を行ったり
	/// UnityEditorのOFFLINEモードと通常時でファイル名を減衰なく取り扱いたい場合はこちらのAPIを使用して
	/// 専用の抽象APIを介してほしい
	/// </summary>
	public EnhancedEnumerator LoadAssetAsync<T>(string assetName, bool useCache) where T : Object
	{
		return execLoadAsset(assetName, typeof(T), useCache);
	}

	/// <summary>
	/// 古いアセットバンドル書き出し向けのファイル名を含むアセット名で生成されているものへの対応を行ったり
	/// UnityEditorのOFFLINEモードと通常時でファイル名を減衰なく取り扱いたい場合はこちらのAPIを使用して
	/// 専用の抽象APIを介してほしい
	/// </summary>
	public EnhancedEnumerator LoadAssetAsync(string assetName, Type type, bool useCache)
	{
		return execLoadAsset(assetName, type, useCache);
	}


	/// <summary>
	/// ストリーミングでシーンに利用しているアセットバンドルからの呼び出し注意
	/// </summary>
	public Object[] LoadAllAssets(Type type = null)
	{
		// With no bundle this returns null; with a type, only assets of that type are returned;
		// otherwise all assets are returned.
		return null != _bundle ? null != type ? _bundle.LoadAllAssets(type) : _bundle.LoadAllAssets() : null;
	}

	/// <param name="type">Typeの指定が無い場合UnityEngine.Objectを返却し利用側でキャストする必要がある</param>
	/// <returns>type == nullの場合はUnityEngine.Objectのインスタンスが返却されるので利用側でのキャストが必要</returns>
	public EnhancedEnumerator LoadAllAssetsAsync(Type type = null)
	{
		return execLoadAllAssets(type);
	}

	public GameObject InstantiatePrefab(string prefabName, string objName = null, Transform parent = null)
	{
		// Loaded without caching. The copy is named objName when given, else prefabName, and is
		// reparented only when a parent is passed.
		GameObject orgPrefab = this.LoadAsset<GameObject>(prefabName, false);
		GameObject obj = null;
		if (null != orgPrefab)
		{
			obj = Object.Instantiate(orgPrefab) as GameObject;
			obj.name = objName ?? prefabName;
			orgPrefab = null;
			if (null != parent)
			{
				obj.transform.SetParent(parent);
			}
		}
		return obj;
	}

	/// <summary>
	/// EnhancedEnumeratorを返却するので、利用側はobjectにキャストして利用のこと
	/// </summary>
	public EnhancedEnumerator InstantiatePrefabAsync(string prefabName, string objName = null, Transform parent = null)
	{
		return _InstantiatePrefabAsync(prefabName, objName, parent).AsEnhanced();
	}

	/// <summary>
	/// Forwards every intermediate value so the outer driver waits. The final Current is then read
	/// as the prefab; if the load ended without a GameObject result, the cast gives null and
	/// nothing is instantiated.
	/// </summary>
	private IEnumerator _InstantiatePrefabAsync(string prefabName, string objName, Transform parent)
	{
		var coroutine = this.LoadAssetAsync<GameObject>(prefabName, false);
		while (coroutine.MoveNext())
		{
			yield return coroutine.Current;
		}

		var orgPrefab = coroutine.Current as GameObject;
		GameObject obj = null;
		if (null != orgPrefab)
		{
			obj = Object.Instantiate(orgPrefab) as GameObject;
			obj.name = objName ?? prefabName;
			orgPrefab = null;
			if (null != parent)
			{
				obj.transform.SetParent(parent);
			}
		}
		// The result may be null when loading or instantiation did not happen.
		yield return new EndEnumerator(obj);
	}

	/// <summary>
	/// シェーダを先ほどのBundleにあるシェーダに置き換える。
	/// Unityの仕様で古いBundleからロードしたシェーダは、新いBundleのシェーダと別物と判定される。
	/// そのため、マテリアルに入っているシェーダをBundleにロードに成功しているシェーダに差し替える。
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="isShared"></param>
	public static void RefreshRendererShader(GameObject obj, bool isShared = true)
	{
		// The true argument includes inactive children; a null obj returns before any work.
		Renderer[] renderers = null == obj ? null : obj.GetComponentsInChildren<Renderer>(true);
		if (null == renderers)
		{
			return;
		}

		for (int index = 0, iMax = renderers.Length; index < iMax; ++index)
		{
			// With isShared the shared materials are edited, which affects every renderer using
			// them. Otherwise Unity's per-renderer material instances are edited.
			Material[] materials = isShared ? renderers[index].sharedMaterials : renderers[index].materials;
			for (int macIndex = 0, macLen = materials.Length; macIndex < macLen; ++macIndex)
			{
				Material material = materials[macIndex];
				string shaderName = material.shader.name;
				// Shader.Find looks the shader up by name among loaded shaders; when it is not
				// found, the old shader stays and only a warning is logged.
				Shader loadedShader = Shader.Find(shaderName);
				if (null != loadedShader)
				{
					material.shader = loadedShader;
				}
				else
				{
					AppDebug.DebugLog.PrintWarningZenlavan("unable to refresh shader: {0} in material {1}", shaderName, material.name);
				}
			}
			materials = null;
		}
		renderers = null;
	}

	/// <summary>
	/// Does nothing, and leaves the state unchanged, when no bundle is loaded. Clearing _loadProc
	/// means the next LoadEntry starts a new load.
	/// </summary>
	public void UnloadAssets(bool isAllObjects = false)
	{
		if (null == _bundle)
		{
			return;
		}
		_bundle.Unload(isAllObjects);
		_bundle = null;
		_loadProc = null;
		_state = LoaderState.Destroyed;
	}

	public void ClearCache()
	{
		if (null != _cachedAsset)
		{
			// Cached objects are unloaded only after UnloadAssets has set Destroyed; in any other
			// state only the dictionary entries are dropped.
			if (IsDestroyed)
			{
				foreach (var asset in _cachedAsset.Values)
				{
					if (null != asset)
					{
						Resources.UnloadAsset(asset);
					}
				}
			}
			_cachedAsset.Clear();
		}
	}

	public bool GetCachedAsset(string assetName, Type type, out Object asset)
	{
		asset = null;
		if (null == _cachedAsset)
		{
			return false;
		}
		if (_cachedAsset.TryGetValue(assetName, out asset))
		{
			// The type must match exactly: a Texture2D cached under a name and requested as
			// Texture is a miss. A null entry is also a miss.
			if (null == asset || asset.GetType() != type)
			{
				asset = null;
			}
		}

		return null != asset;
	}

	/// <summary>
	/// Releases the semaphore slot if this instance still holds it, for example when destroyed
	/// mid-load.
	/// </summary>
	public void Destroy()
	{
		cleanup();
		onDestroyBundle();
		if (null != _semaphoreAutoEntry && _semaphoreAutoEntry.IsEntry)
		{
			_semaphoreAutoEntry.Dispose();
		}
	}

	public bool Initialize(string groupId, string bundleId, string category, object exParam)
	{
		if (IsLoading)
		{
			// Logs the identifiers of the load in progress, since they have not yet been
			// overwritten.
			AppDebug.DebugLog.PrintWarningZenlavan("AssetBundle load executing [ groupId : {0}, bundleId : {1}, category : {2}", _groupId, _bundleId, _category);
			return false;
		}

		_groupId = groupId;
		_bundleId = bundleId;
		_category = category;
		_exParam = exParam;

		// A completed bundle is unloaded along with its objects, so the new identifiers start from
		// an empty loader. The Error state is kept as is.
		if (LoaderState.Completed == _state)
		{
			UnloadAssets(true);
			_loadProc = null;
		}

		return true;
	}

	public string GroupId{ get { return _groupId; } }
	public virtual string ProcessedGroupId { get { return _groupId; } }

	public string Category{ get { return _category; } }

	public string BundleId{ get { return _bundleId; } }

	public bool IsCompleted
	{
		// True for Completed, Error and Destroyed.
		get { return LoaderState.Completed <= _state; }
	}

	public bool IsAvailable
	{
		get { return LoaderState.Completed == _state && null != _bundle; }
	}

	public bool IsDestroyed
	{
		get { return LoaderState.Destroyed == _state; }
	}

	public bool IsLoading
	{
		// True for Entry, LoadBinary and Creating.
		get { return LoaderState.Entry <= _state && _state < LoaderState.Completed; }
	}

	public LoaderState State
	{
		get { return _state; }
	}

	public LoaderError Error
	{
		get { return _error; }
	}

	public OnAssetLoaded Delegate
	{
		set { _delegate = value; }
	}

	public EnhancedEnumerator LoadProcedure
	{
		get { return _loadProc; }
	}

	private string _groupId;
	private string _category;
	protected string _bundleId;
	protected object _exParam;
	protected AssetBundle _bundle;
	protected LoaderState _state;
	protected LoaderError _error;
	protected OnAssetLoaded _delegate;
	protected Dictionary<string, Object> _cachedAsset;
	private EnhancedEnumerator _loadProc;
	/// <summary>
	/// Serialises LoadAssetAsync calls on this instance so only one single-asset request runs at a
	/// time.
	/// </summary>
	private bool _isExecLoadAsync;
	/// <summary>
	/// Holds this instance's semaphore slot while a load runs.
	/// </summary>
	protected Semaphore.AutoEntry _semaphoreAutoEntry;

	/// <summary>
	/// バイナリ読み込み終了時
	/// </summary>
	/// <param name="err"></param>
	protected virtual void onBinaryLoad(LoaderError err)
	{
	}

	/// <summary>
	/// AssetBundle生成終了時
	/// </summary>
	/// <param name="err"></param>
	protected virtual void onCreateAssetBundle(LoaderError err)
	{
	}

	protected virtual void onLoadSuccess()
	{
	}

	protected virtual void onDestroyBundle()
	{
	}

	protected EnhancedEnumerator execLoad()
	{
		return _execLoad().AsEnhanced();
	}

	protected virtual IEnumerator _execLoad()
	{
		Semaphore.Entry entry;
		// Polls once per step, yielding Entry until a slot is granted.
		while (null == (entry = _semaphore.GetSemaphore(1)))
		{
			yield return LoaderState.Entry;
		}

		//IEnumeratorの中断対応
		using (_semaphoreAutoEntry = new Semaphore.AutoEntry(_semaphore, ref entry))
		{
			// Also releases the slot when the enumeration is stopped before the using block exits.
			yield return new AddEndActionEnumerator(() =>
			{
				_semaphoreAutoEntry.Dispose();
			});

			_state = LoaderState.LoadBinary;
			var exec = execBinaryLoad();
			while (exec.MoveNext())
			{
				yield return _state;
			}
			// The step's final value is read as a LoaderError, so overriding steps must end with
			// one.
			_error = (LoaderError) exec.Current;
			onBinaryLoad(_error);
			if (LoaderError.None != _error)
			{
				AppDebug.DebugLog.PrintErrorZenlavan("{0} load error [ state : {1}, error : {2} ]", _bundleId, _state, _error);
				_state = LoaderState.Error;
				// Clearing the procedure lets a later LoadEntry retry.
				_loadProc = null;
				yield break;	//abort
			}
			_state = LoaderState.Creating;
			exec = createAssetBundle();
			while (exec.MoveNext())
			{
				yield return _state;
			}
			_error = (LoaderError) exec.Current;
			onCreateAssetBundle(_error);
			if (LoaderError.None != _error)
			{
				_state = LoaderState.Error;
				_loadProc = null;
				AppDebug.DebugLog.PrintErrorZenlavan("{0} load error [ state : {1}, error : {2} ]", _bundleId, _state, _error);
				yield break;	//abort
			}

			_state = LoaderState.Completed;
			onLoadSuccess();
			// After success LoadEntry returns null from now on,
			// because the bundle is set.
			_loadProc = null;
		}

		// Yielded after the using block, so the slot is already released when callers see
		// completion.
		yield return new EndEnumerator(LoaderState.Completed);
	}

	protected EnhancedEnumerator execBinaryLoad()
	{
		return _execBinaryLoad().AsEnhanced();
	}

	protected virtual IEnumerator _execBinaryLoad()
	{
		// The base steps fail at once; subclasses override them to do real work.
		yield return new EndEnumerator(LoaderError.NotFound);
	}

	protected EnhancedEnumerator createAssetBundle()
	{
		return _createAssetBundle().AsEnhanced();
	}

	protected virtual IEnumerator _createAssetBundle()
	{
		yield return new EndEnumerator(LoaderError.CannotCreate);
	}

	protected EnhancedEnumerator createFromMemory(byte[] binary)
	{
		return _createFromMemory(binary).AsEnhanced();
	}

	/// <summary>
	/// Helper for subclass creation steps. A null binary gives CannotCreate, and a Destroyed loader
	/// ends with its current error. A null request gives CannotCreate. Otherwise it polls until the
	/// request is done and stores the resulting bundle.
	/// </summary>
	protected IEnumerator _createFromMemory(byte[] binary)
	{
		if (null == binary)
		{
			AppDebug.DebugLog.PrintErrorZenlavan("AssetBundle Error CreateFromMemory(Binary is null)");
			yield return new EndEnumerator(LoaderError.CannotCreate);
			yield break;
		}
		if (LoaderState.Destroyed == _state)
		{
			yield return new EndEnumerator(_error);
			yield break;
		}
		_state = LoaderState.Creating;
		var request = VersionUtility.AssetBundle.CreateFromMemory(binary);
		if (null == request)
		{
			binary = null;
			AppDebug.DebugLog.PrintErrorZenlavan("AssetBundle Error CreateFromMemory");
			yield return new EndEnumerator(LoaderError.CannotCreate);
			yield break;
		}
		while (!request.isDone)
		{
			yield return LoaderError.None;
		}
		_bundle = request.assetBundle;
		binary = null;
		request = null;
		if (null == _bundle)
		{
			AppDebug.DebugLog.PrintErrorZenlavan("AssetBundle Error CreateFromMemory(AssetBundle is null)");
			yield return new EndEnumerator(LoaderError.CannotCreate);
			yield break;
		}
	}

	protected EnhancedEnumerator execLoadAsset(string assetName, Type type, bool useCache)
	{
		return _execLoadAsset(assetName, type, useCache).AsEnhanced();
	}

	protected virtual IEnumerator _execLoadAsset(string assetName, Type type, bool useCache)
	{
		// Waits while another async single-asset load of this instance runs; the flag is cleared
		// on every exit path.
		while (_isExecLoadAsync)
		{
			yield return null;
		}
		//IEnumeratorの中断対応
		yield return new AddEndActionEnumerator(() =>
		{
			_isExecLoadAsync = false;
		});

		_isExecLoadAsync = true;
		Object asset;
		if (GetCachedAsset(assetName, type, out asset))
		{
			_isExecLoadAsync = false;
			yield return new EndEnumerator(asset);
			yield break;
		}
		// With no bundle, the delegate gets NoBundle and no result value is yielded.
		if (null == _bundle)
		{
			_isExecLoadAsync = false;
			AppDebug.DebugLog.PrintErrorZenlavan("AssetBundle is null : UniqId = {0}", _bundleId);
			callDelegate(LoaderError.NoBundle);
			yield break;
		}
		var coroutine = _bundle.SafeLoadAssetAsync(assetName, type);
		while (coroutine.MoveNext())
		{
			yield return coroutine.Current;
		}

		AssetBundleRequest req = coroutine.Current as AssetBundleRequest;
		// A missing request is reported as NotFound through the delegate.
		if (null == req)
		{
			_isExecLoadAsync = false;
			AppDebug.DebugLog.PrintErrorZenlavan("LoadAssetAsync error : UniqId = {0}, name = {1}", _bundleId, assetName);
			callDelegate(LoaderError.NotFound);
			yield break;
		}
		do
		{
			yield return null;
		} while (!req.isDone);

		// If the bundle was unloaded while waiting, the state is no longer Completed and the
		// result is null, which setAssetCache then skips.
		asset = (LoaderState.Completed == _state) ? req.asset : null;
		if (useCache)
		{
			setAssetCache(assetName, asset);
		}
		_isExecLoadAsync = false;
		yield return new EndEnumerator(asset);
	}

	protected EnhancedEnumerator execLoadAllAssets(Type type)
	{
		return _execLoadAllAssets(type).AsEnhanced();
	}

	/// <summary>
	/// Same flow as _execLoadAsset, but without the busy flag or the cache.
	/// </summary>
	protected virtual IEnumerator _execLoadAllAssets(Type type)
	{
		if (null == _bundle)
		{
			AppDebug.DebugLog.PrintErrorZenlavan("AssetBundle is null : UniqId = {0}", _bundleId);
			callDelegate(LoaderError.NoBundle);
			yield break;
		}
		var coroutine = (null != type) ? _bundle.SafeLoadAllAssetsAsync(type) : _bundle.SafeLoadAllAssetsAsync();
		while (coroutine.MoveNext())
		{
			yield return coroutine.Current;
		}

		AssetBundleRequest req = coroutine.Current as AssetBundleRequest;
		if (null == req)
		{
			AppDebug.DebugLog.PrintErrorZenlavan("LoadAllAssetsAsync error : UniqId = {0}", _bundleId);
			callDelegate(LoaderError.NotFound);
			yield break;
		}
		do
		{
			yield return null;
		} while (!req.isDone);

		// Returns null if the loader left Completed during the wait.
		var assets = (LoaderState.Completed == _state) ? req.allAssets : null;
		yield return new EndEnumerator(assets);
	}

	protected virtual void cleanup()
	{
		// UnloadAssets runs first so that, when a bundle was loaded, the state is Destroyed and
		// ClearCache also unloads the cached objects.
		UnloadAssets(true);
		ClearCache();
	}

	protected void callDelegate(LoaderError error)
	{
		// Does nothing when no delegate is set.
		if (null != _delegate)
		{
			_delegate(this, error);
		}
	}

	protected void setAssetCache(string assetName, Object asset)
	{
		if (null == asset)
		{
			return;
		}

		if (null == _cachedAsset)
		{
			_cachedAsset = new Dictionary<string, Object>();
		}
		// Keyed by name only: loading the same name with another type replaces the entry, and
		// GetCachedAsset then misses for the first type.
		_cachedAsset[assetName] = asset;
	}
}

}
