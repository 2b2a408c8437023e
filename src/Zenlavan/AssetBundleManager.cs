/*
 * Keeps asset bundle resources keyed by "group:bundle" ids and gives callers handles that the
 * manager tracks only through a weak reference. When a handle is collected, the next Update moves
 * its resource into a per-category LRU cache or releases it. GetAssetBundle reuses resources in
 * this order: a live handle, the resource of a collected handle, a resource waiting for deletion,
 * a cached one, and finally a new one. A resource that is loading binary data or being created
 * cannot be destroyed yet, so it waits in a delete list that Update retries each frame. Load
 * enumerators started by LoadAssetBundle are queued and stepped from Update, and releasing a
 * resource takes its enumerator out of that queue. All state is created in Awake, so no method can
 * run before it.
 */
using UnityEngine;
using AppDebug;
using System;
using System.Collections.Generic;

namespace Zenlavan
{
    //============================================================================
    public class AssetBundleManager : SingletonGO<AssetBundleManager>
    {
        private const int DEFAULT_CAPACITY = 10;
        public static readonly string DEFAULT_GROUP = string.Empty;
        /// <summary>
        /// Used when a caller passes a null category. It is not empty, so uncategorised resources
        /// still go through entryCategoryCache and are cached only if a "default" category was
        /// created.
        /// </summary>
        public static readonly string DEFAULT_CATEGORY = "default";

        /// <summary>
        /// Maps a category name to its LRU list of idle resources. Only categories registered
        /// through CreateCacheCategory appear here; resources in other categories are released
        /// instead of cached.
        /// </summary>
        private Dictionary<string, CacheData> _cacheInfo;
        /// <summary>
        /// Maps a unique id to the weak handle reference plus a strong reference to its resource.
        /// It is indexed so the release loops can walk it backwards and remove entries by position.
        /// </summary>
        private IndexedDictionary<string, ReferenceData> _referenceInfo;
        /// <summary>
        /// Holds resources whose release was refused because they were mid-load. Update retries
        /// them each frame, and GetAssetBundle can take one back before it is destroyed.
        /// </summary>
        private List<AssetBundleResource> _deleteList;
        /// <summary>
        /// Holds load enumerators that Update steps each frame. releaseResource removes a
        /// resource's enumerator so a destroyed resource is not stepped again.
        /// </summary>
        private LinkedList<EnhancedEnumerator> _loadList;

        /// <summary>
        /// Counts tracked ids plus resources still waiting for deletion. Idle resources sitting in
        /// category caches are not included.
        /// </summary>
        public int LoadCount
        {
            get
            {
                var result = this._deleteList.Count;
                result += this._referenceInfo.Count;
                return result;
            }
        }

        /// <summary>
        /// When true, each Update passes resources of collected handles to the cache or release
        /// path. When false, those entries stay tracked until they are released explicitly.
        /// </summary>
        public bool EnabledAutoRelease { get; set; }

        /// <summary>
        /// A dictionary that also records keys in insertion order, so entries can be read and
        /// removed by position. These members hide the base members rather than override them, so
        /// the key list stays in step only when calls go through this type.
        /// </summary>
        private class IndexedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
        {
            private List<TKey> _keyList;
            public IndexedDictionary()
            {
                this._keyList = new List<TKey>();
            }
            /// <summary>
            /// The position follows insertion order. A removal shifts every later position down by
            /// one, so callers that remove while looping iterate from the end.
            /// </summary>
            public TValue this[int index]
            {
                get
                {
                    return this[this._keyList[index]];
                }
            }

            public new TValue this[TKey key]
            {
                get
                {
                    return base[key];
                }
                set
                {
                    // A new key goes through Add so it is appended to the key list. An existing
                    // key only gets a new value and keeps its position.
                    if (!this.ContainsKey(key))
                    {
                        this.Add(key, value);
                    }
                    else
                    {
                        base[key] = value;
                    }
                }
            }

            public new void Add(TKey key, TValue value)
            {
                base.Add(key, value);
                this._keyList.Add(key);
            }

            public new void Remove(TKey key)
            {
                base.Remove(key);
                // Removing from the key list is a linear search.
                this._keyList.Remove(key);
            }

            public void RemoveAt(int index)
            {
                // An out-of-range position is logged and ignored instead of throwing.
                if (index < 0 || this.Count <= index)
                {
                    DebugLog.PrintErrorZenlavan("Out of index : {0}", new object[] { index });
                    return;
                }
                base.Remove(this._keyList[index]);
                this._keyList.RemoveAt(index);
            }
        }

        private class CacheData
        {
            /// <summary>
            /// The oldest entry is first, because updateCategoryCache appends at the end and evicts
            /// from the front.
            /// </summary>
            public LinkedList<AssetBundleResource> cacheList;
            /// <summary>
            /// Set by CreateCacheCategory, which only accepts values of 1 or more.
            /// </summary>
            public int maxCacheCount;
            public CacheData()
            {
            }
        }

        private class ReferenceData
        {
            public string uniqueId;
            /// <summary>
            /// The reference is weak so the manager does not keep a handle alive. Once callers drop
            /// every reference, the handle can be collected and IsAlive turns false.
            /// </summary>
            public WeakReference reference;
            /// <summary>
            /// A strong reference that outlives the handle, so the resource can still be cached or
            /// released after the handle is gone.
            /// </summary>
            public AssetBundleResource assetBundle;

            public ReferenceData()
            {
            }

            public bool IsAlive
            {
                // Also false while no handle has been assigned yet.
                get { return ( null != this.reference ) ? this.reference.IsAlive : false; }
            }

            public AssetBundleHandle Target
            {
                get { return ( null != this.reference ) ? this.reference.Target as AssetBundleHandle : null; }
            }
        }

        public void CreateCacheCategory(string category, int capacity)
        {
            // A capacity of 0 or less is logged and no category is created.
            if (0 >= capacity)
            {
                DebugLog.PrintErrorZenlavan("Capacity is required 1 or more");
                return;
            }

            category = category ?? DEFAULT_CATEGORY;

            CacheData cacheData;
            LinkedList<AssetBundleResource> cacheList;
            if (!this._cacheInfo.TryGetValue(category, out cacheData))
            {
                cacheData = new CacheData();
                cacheList = new LinkedList<AssetBundleResource>();
                cacheData.cacheList = cacheList;
                this._cacheInfo.Add(category, cacheData);
            }
            else
            {
                cacheList = cacheData.cacheList;
            }

            // Registering an existing category again only changes its limit. A smaller limit trims
            // the oldest entries at once; for example, five cached resources with capacity 3
            // release the first two.
            cacheData.maxCacheCount = capacity;
            while (cacheList.Count > capacity)
            {
                releaseAssetBundle(cacheList.First.Value);
                cacheList.RemoveFirst();
            }
        }

        public bool IsContainsBundleId(string groupId, string bundleId, string category)
        {
            groupId = groupId ?? DEFAULT_GROUP;
            category = category ?? DEFAULT_CATEGORY;
            // The category is normalised but is not part of the id, so the answer is the same for
            // every category.
            return this._referenceInfo.ContainsKey(makeUniqueId(groupId, bundleId, category));
        }

        public bool IsContainsUniqueId(string uniqueId)
        {
            return this._referenceInfo.ContainsKey(uniqueId);
        }

        public string MakeAssetBundleUniqueId(string groupId, string bundleId, string category)
        {
            groupId = groupId ?? DEFAULT_GROUP;
            category = category ?? DEFAULT_CATEGORY;
            return makeUniqueId(groupId, bundleId, category);
        }

        public AssetBundleHandle GetAssetBundle<T>(string groupId, string bundleId, string category, object exParam = null, string hintUniqueId = null)
            where T : AssetBundleResource, new()
        {
            groupId = groupId ?? DEFAULT_GROUP;
            category = category ?? DEFAULT_CATEGORY;

            if (string.IsNullOrEmpty(bundleId))
            {
                DebugLog.PrintErrorZenlavan("bundleId is null or empty");
                return null;
            }

            // A hint replaces the computed id. The same hint must later be passed to
            // ReleaseAssetBundle, or the entry will not be found.
            var uniqueId = string.IsNullOrEmpty(hintUniqueId) ? makeUniqueId(groupId, bundleId, category) : hintUniqueId;

            var assetBundle = (AssetBundleResource)null;
            var handle = (AssetBundleHandle)null;
            ReferenceData referenceData;
            if (this._referenceInfo.TryGetValue(uniqueId, out referenceData))
            {
                // A live handle is shared: every caller gets the same instance, whatever T is. A
                // different category only logs a warning.
                if (referenceData.IsAlive)
                {
                    handle = referenceData.Target;
                    checkCacheCategory(handle._AssetBundle, category);
                    return handle;
                }

                // The handle was collected but Update has not processed the entry yet, so its
                // resource is still attached and is reused.
                assetBundle = referenceData.assetBundle;
            }
            else
            {
                // The entry is registered before its handle exists. IsAlive stays false until the
                // handle is assigned below.
                referenceData = new ReferenceData();
                referenceData.uniqueId = uniqueId;
                this._referenceInfo.Add(uniqueId, referenceData);
            }

            // The delete list is searched before the cache, so a resource queued for destruction
            // is rescued instead of being rebuilt.
            if (null == assetBundle)
            {
                assetBundle = this.getBundleFromDeleteList(groupId, bundleId, category);
            }
            if (null == assetBundle)
            {
                assetBundle = this.getBundleFromCategoryCache(groupId, bundleId, category);
            }
            if (null == assetBundle)
            {
                // T only matters here, where it picks the resource type when nothing can be
                // reused.
                assetBundle = (AssetBundleResource)this.createAssetBundleResource<T>(groupId, bundleId, category, exParam);
            }

            // A new handle is made even when an old resource is reused, because the previous
            // handle was collected.
            handle = new AssetBundleHandle(assetBundle);
            referenceData.reference = new WeakReference(handle);
            referenceData.assetBundle = assetBundle;

            return handle;
        }

        public AssetBundleSimulationHandle GetAssetBundleSimulation(string bundleId)
        {
            return null;
        }

        public AssetBundleHandle LoadAssetBundle<T>(string groupId, string bundleId, string category, object exParam = null, string hintUniqueId = null)
            where T : AssetBundleResource, new()
        {
            // If GetAssetBundle returns null, LoadAssetBundle ignores it and null is returned.
            var result = this.GetAssetBundle<T>(groupId, bundleId, category, exParam, hintUniqueId);
            LoadAssetBundle(result);
            return result;
        }

        public void LoadAssetBundle(AssetBundleHandle handle)
        {
            if (null != handle)
            {
                // A call while the bundle is available or loading does nothing, so a second
                // enumerator is never started for the same handle.
                if (handle.IsAvailable || handle.IsLoading)
                {
                    return;
                }

                handle._AssetBundle.ClearCache();
                handle.UnloadAssets(false);
                var result = handle._AssetBundle.LoadEntry();
                // The enumerator from LoadEntry is stepped by Update each frame. A null result
                // means nothing is queued.
                if (null != result)
                {
                    _loadList.AddLast(result);
                }
            }
        }

        public void ReleaseAssetBundle(AssetBundleHandle handle, bool throughCache = false, string hintUniqueId = null)
        {
            // The ids are read from the resource itself, so the release uses the resource's own
            // category.
            var assetBundle = handle?._AssetBundle;
            if (null == assetBundle)
            {
                return;
            }
            ReleaseAssetBundle(assetBundle.GroupId, assetBundle.BundleId, assetBundle.Category, throughCache, hintUniqueId);
        }

        public void ReleaseAssetBundle(string groupId, string bundleId, string category, bool throughCache = false, string hintUniqueId = null)
        {
            groupId = groupId ?? DEFAULT_GROUP;
            category = category ?? DEFAULT_CATEGORY;

            // This must produce the same id that was used when the handle was obtained, including
            // any hint.
            var uniqueId = string.IsNullOrEmpty(hintUniqueId) ? makeUniqueId(groupId, bundleId, category) : hintUniqueId;
            ReferenceData referenceData;
            if (!this._referenceInfo.TryGetValue(uniqueId, out referenceData))
            {
                return;
            }

            // By default the resource is cached in its category if that category is registered,
            // and released otherwise. throughCache skips the cache and releases at once.
            if (!throughCache)
            {
                entryCategoryCache(category, referenceData.assetBundle);
            }
            else
            {
                releaseAssetBundle(referenceData.assetBundle);
            }

            // The entry is dropped even if the caller still holds the handle. A later
            // GetAssetBundle creates a fresh entry and a new handle.
            this._referenceInfo.Remove(uniqueId);
        }

        public void ReleaseCategory(string category)
        {
            {
                AssetBundleResource handle;
                ReferenceData referenceData;
                // Walks backwards so RemoveAt does not shift entries that are still to be visited.
                // A null category matches every entry.
                for (int i = this._referenceInfo.Count - 1; 0 <= i; --i)
                {
                    referenceData = this._referenceInfo[i];
                    handle = referenceData.assetBundle;
                    if (null == category || handle.Category == category)
                    {
                        // Releases directly without caching, even when a handle is still alive.
                        releaseAssetBundle(handle);

                        this._referenceInfo.RemoveAt(i);
                    }
                }
            }
            // With a null category only tracked entries are released here. ReleaseAll clears the
            // caches afterwards.
            if (null != category)
            {
                CacheData cacheData;
                if (this._cacheInfo.TryGetValue(category, out cacheData))
                {
                    foreach (var assetBundle in cacheData.cacheList)
                    {
                        releaseAssetBundle(assetBundle);
                    }
                    cacheData.cacheList.Clear();
                }
            }
        }

        public void ReleaseAll()
        {
            // Releases tracked entries first, then every cache list. Resources that are still busy
            // end up in the delete list.
            ReleaseCategory(null);
            ClearAllCache();
        }

        public void ClearAllCache()
        {
            foreach (var cacheData in this._cacheInfo.Values)
            {
                foreach (var assetBundle in cacheData.cacheList)
                {
                    releaseAssetBundle(assetBundle);
                }
                cacheData.cacheList.Clear();
            }
        }

        public bool IsReleaseAllComplete()
        {
            // Turns true only after Update has destroyed every deferred resource, which can be
            // several frames after ReleaseAll.
            return this._deleteList.Count == 0;
        }

        private T createAssetBundleResource<T>(string groupId, string bundleId, string category, object exParam)
            where T : AssetBundleResource, new()
        {
            var assetBundle = new T();
            assetBundle.Initialize(groupId, bundleId, category, exParam);
            return assetBundle;
        }

        private string makeUniqueId(string groupId, string bundleId, string category)
        {
            groupId = groupId ?? string.Empty;

            // An empty bundle id is logged and maps to an empty id.
            if (string.IsNullOrEmpty(bundleId))
            {
                DebugLog.PrintErrorZenlavan("bundleId is null");
                return string.Empty;
            }

            // For example, group "ui" and bundle "title" give "ui:title". The category takes no
            // part in the id.
            return string.Format("{0}:{1}", groupId, bundleId);
        }

        private void checkCacheCategory(AssetBundleResource assetBundle, string category)
        {
            if (null == assetBundle)
            {
                return;
            }
            // Only logs a warning; the resource keeps its original category.
            if (assetBundle.Category != category)
            {
                DebugLog.PrintWarningZenlavan("mismatch cache category [ {0} : from {1} to {2} ]", new object[] { assetBundle.BundleId, assetBundle.Category, category });
            }
        }

        private AssetBundleResource getBundleFromDeleteList(string groupId, string bundleId, string category)
        {
            var result = this._deleteList.FindIndex(abr =>
            {
                if (null == abr)
                {
                    return false;
                }
                // Matches on group and bundle only, so a resource from another category can be
                // taken back.
                return ((groupId == abr.GroupId) && (bundleId == abr.BundleId));
            });
            if (0 > result)
            {
                return null;
            }

            var handle = this._deleteList[result];
            // Taking it out of the list stops Update from destroying it.
            this._deleteList.RemoveAt(result);

            checkCacheCategory(handle, category);

            return handle;
        }

        private void autoReleaseAssetBundle()
        {
            {
                AssetBundleResource handle;
                ReferenceData referenceData;
                // Walks backwards for the same reason as ReleaseCategory.
                for (int i = this._referenceInfo.Count - 1; 0 <= i; --i)
                {
                    referenceData = this._referenceInfo[i];
                    // Handles that are still referenced somewhere keep their entry.
                    if (referenceData.IsAlive)
                    {
                        continue;
                    }

                    handle = referenceData.assetBundle;
                    if (handle != null)
                    {
                        var category = handle.Category;
                        // An empty category skips the cache lookup. A non-empty category is cached
                        // only if it is registered.
                        if (!string.IsNullOrEmpty(category))
                        {
                            entryCategoryCache(category, handle);
                        }
                        else
                        {
                            releaseAssetBundle(handle);
                        }
                    }

                    this._referenceInfo.RemoveAt(i);
                }
            }
        }

        private void releaseAssetBundle(AssetBundleResource assetBundle)
        {
            // A resource that is mid-load cannot be destroyed yet, so it is queued for Update to
            // retry.
            if (!this.releaseResource(assetBundle))
            {
                this._deleteList.Add(assetBundle);
            }
        }

        private bool releaseResource(AssetBundleResource assetBundle)
        {
            if (null != assetBundle)
            {
                var releaseFlag = false;
                // LoadBinary and Creating defer destruction; every other state is released
                // immediately.
                switch (assetBundle.State)
                {
                    case AssetBundleResource.LoaderState.LoadBinary:
                    case AssetBundleResource.LoaderState.Creating:
                        break;

                    default:
                        releaseFlag = true;
                        break;
                }

                if (releaseFlag)
                {
                    // Unqueues the load enumerator so Update does not step a destroyed resource.
                    if (null != assetBundle.LoadProcedure)
                    {
                        this._loadList.Remove(assetBundle.LoadProcedure);
                    }

                    assetBundle.Destroy();
                    return true;
                }
            }

            // A null resource also reports false.
            return false;
        }

        private void entryCategoryCache(string category, AssetBundleResource assetBundle)
        {
            CacheData cacheData;
            // Unregistered and empty categories fall through to an immediate release.
            if (!string.IsNullOrEmpty(category) && this._cacheInfo.TryGetValue(category, out cacheData))
            {
                // cache
                this.updateCategoryCache(cacheData, assetBundle);
            }
            else
            {
                releaseAssetBundle(assetBundle);
            }
        }

        private AssetBundleResource getBundleFromCategoryCache(string groupId, string bundleId, string category)
        {
            CacheData cacheData;
            if (string.IsNullOrEmpty(category) || !this._cacheInfo.TryGetValue(category, out cacheData))
            {
                return null;
            }

            var list = cacheData.cacheList;
            // Scans from the oldest entry.
            for (var node = list?.First; null != node; node = node.Next)
            {
                var item = node.Value;
                if (null == item)
                {
                    // 削除済み
                    list.Remove(node);
                    continue;
                }
                if (item.GroupId == groupId && item.BundleId == bundleId)
                {
                    checkCacheCategory(item, category);
                    // Taken out of the cache so it no longer counts toward the limit while it is
                    // in use.
                    list.Remove(node);
                    return item;
                }
            }

            return null;
        }

        private bool updateCategoryCache(CacheData cacheData, AssetBundleResource assetBundle)
        {
            var cacheList = cacheData.cacheList;
            // An existing node is moved to the newest end; otherwise a new node is appended there.
            var currentNode = cacheList.Find(assetBundle);
            if (null != currentNode)
            {
                cacheList.Remove(currentNode);
            }
            else
            {
                currentNode = new LinkedListNode<AssetBundleResource>(assetBundle);
            }
            cacheList.AddLast(currentNode);
            // The resource's pending load enumerator is also moved to the back of the load queue,
            // so Update steps it after the others.
            var loadProcedureNode = this._loadList.Find(assetBundle.LoadProcedure);
            if (null != loadProcedureNode)
            {
                this._loadList.Remove(loadProcedureNode);
                this._loadList.AddLast(loadProcedureNode);
            }

            // Each call adds at most one entry, so one eviction keeps the list within the limit.
            // For example, with limit 2, adding C to [A, B] gives [A, B, C], then A is released,
            // leaving [B, C].
            if (cacheList.Count > cacheData.maxCacheCount)
            {
                // 先頭を削除
                currentNode = cacheList.First;
                this.releaseAssetBundle(currentNode.Value);
                cacheList.RemoveFirst();
            }

            return true;
        }

        //------------------------------------------------------------------------

        private void Awake()
        {
            this._deleteList = new List<AssetBundleResource>();
            this._cacheInfo = new Dictionary<string, CacheData>();
            this._referenceInfo = new IndexedDictionary<string, ReferenceData>();
            this._loadList = new LinkedList<EnhancedEnumerator>();
            // Auto release is on by default.
            this.EnabledAutoRelease = true;
        }

        private void Update()
        {
            if (EnabledAutoRelease)
            {
                // Runs first so resources of collected handles reach the cache or the delete list
                // in this same frame.
                this.autoReleaseAssetBundle();
            }
            for (var node = _loadList.First; null != node; node = node.Next)
            {
                var proc = node.Value;
                // Null enumerators and finished ones, where MoveNext returns false, are dropped
                // from the queue.
                if (null == proc || !proc.MoveNext())
                {
                    _loadList.Remove(node);
                }
            }
            {
                AssetBundleResource assetBundle;
                // Runs after the loads were stepped, so a resource that left LoadBinary or
                // Creating this frame can be destroyed now. Iterating backwards keeps the RemoveAt
                // indices valid.
                for (int i = this._deleteList.Count - 1; 0 <= i; --i)
                {
                    assetBundle = this._deleteList[i];
                    if (releaseResource(assetBundle))
                    {
                        this._deleteList.RemoveAt(i);
                    }
                }
            }
        }
    }
}
