/*
 * Keeps a registry of master-data access objects, keyed by string and by default by the object's
 * full type name, and drives coroutines that fetch, load and clear their data. Each registration
 * stores the object with its IMasterDataAccess view and its optional IMasterDataFileInfo view, and
 * every lookup resolves a key to that record. _GetMasterData sends a versioned request and passes
 * the response either to a caller callback or to the accessor's processing, with file caching for
 * HttpOnly proxies. When an entry is found it reports to OnGetMasterData before yielding the final
 * result. Binary conversion runs on JobManager tasks, and this class is the IBinaryConverter used
 * when callers pass none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlavan.WebAPI;
using Zenlavan.WebAPI.Response;
using Zenlavan.WebAPI.Request;
using AppDebug;

namespace Zenlavan
{
    public class MasterDataManager : Singleton<MasterDataManager>, IBinaryConverter
    {
#region Class

        /// <summary>
        /// One record per registered object: instance is the object itself, accessor and fileinfo
        /// are casts of it, and fileinfo is null when the object does not implement
        /// IMasterDataFileInfo.
        /// </summary>
        private class MasterDataInfo
        {
            public IMasterDataAccess accessor;
            public IMasterDataFileInfo fileinfo;
            public object instance;
        }

#endregion

#region Declaration

        /// <summary>
        /// Registry of access objects; EntryAccessObject never replaces an entry whose key already
        /// exists.
        /// </summary>
        private Dictionary<string, MasterDataInfo> _manageRoot = new Dictionary<string, MasterDataInfo>();

#endregion

#region Public Method

        /// <summary>
        /// Implemented explicitly, so these wrappers are reachable only through the interface; the
        /// work itself is done by JobManager tasks.
        /// </summary>
        EnhancedEnumerator IBinaryConverter.ObjectToBinary(object obj)
        {
            return _ObjectToBinary(obj).AsEnhanced();
        }

        EnhancedEnumerator IBinaryConverter.BinaryToObject(byte[] binary)
        {
            return _BinaryToObject(binary).AsEnhanced();
        }

        /// <summary>
        /// A null or empty key falls back to the full type name, so an object of type A.B
        /// registered without a key is stored as "A.B", which GetAccessObject&lt;A.B&gt;() finds.
        /// Returns false for a null object or one lacking IMasterDataAccess. A duplicate key logs a
        /// warning and returns true but keeps the first entry.
        /// </summary>
        public bool EntryAccessObject(string key, object accessObject)
        {
            MasterDataInfo info;
            IMasterDataAccess accessor = accessObject as IMasterDataAccess;

            // Must come before GetType below, which would throw on null.
            if (null == accessObject) { return false; }

            if (string.IsNullOrEmpty(key))
            {
                key = accessObject.GetType().FullName;
            }

            if (null == accessor)
            {
                DebugLog.PrintErrorZenlavan("`{0} is not implement IMasterDataAccess", accessObject.GetType());
                return false;
            }

            if (_manageRoot.ContainsKey(key))
            {
                DebugLog.PrintWarningZenlavan("`{0}` already exists", key);
                return true;
            }

            info = new MasterDataInfo();

            info.instance		= accessObject;
            info.accessor		= accessObject as IMasterDataAccess;
            info.fileinfo		= accessObject as IMasterDataFileInfo;

            _manageRoot[key] = info;

            return true;
        }

        public bool EntryAccessObject(object accessObject)
        {
            return EntryAccessObject(null, accessObject);
        }

        /// <summary>
        /// Checks by FullName first so no instance is created when the type is already registered;
        /// Activator.CreateInstance needs a public parameterless constructor.
        /// </summary>
        public bool EntryAccessObjectWithType(Type accessObjectType)
        {
            if (null == accessObjectType)
            {
                return false;
            }

            if (_manageRoot.ContainsKey(accessObjectType.FullName) == true) 
            {
                return true;
            }

            return EntryAccessObject(Activator.CreateInstance(accessObjectType));
        }


        public object GetAccessObject(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            MasterDataInfo info;
            if (_manageRoot.TryGetValue(key, out info) == false)
            {
                DebugLog.PrintWarningZenlavan("`{0}` not found", key);
                return null;
            }

            return info.instance;
        }

        /// <summary>
        /// Looks up by T's full name when no key is given. An error is logged both when the key is
        /// missing and when the stored object is not a T.
        /// </summary>
        public TObject GetAccessObject<TObject>(string key = null) where TObject : class
        {
            string name = typeof(TObject).FullName;

            if (string.IsNullOrEmpty(key))
            {
                key = name;
            }

            TObject accessObject = this.GetAccessObject(key) as TObject;

            if (null == accessObject) {
                DebugLog.PrintErrorZenlavan("`{0}` not found [ type : {1} ]", key, name);
            }

            return accessObject;
        }

        public object GetAccessObjectWithType(Type accessObjectType)
        {
            if (null == accessObjectType)
            {
                return null;
            }
            return GetAccessObject(accessObjectType.FullName);
        }

        /// <summary>
        /// Returns true for any registered key; accessor is then non-null because registration
        /// requires IMasterDataAccess.
        /// </summary>
        public bool GetInterface(string key, out IMasterDataAccess accessor)
        {
            accessor = null;
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            MasterDataInfo info;
            if (_manageRoot.TryGetValue(key, out info) == false)
            {
                return false;
            }

            accessor = info.accessor;

            return true;
        }

        /// <summary>
        /// Returns true for any registered key even when fileinfo comes back null because the
        /// object does not implement IMasterDataFileInfo.
        /// </summary>
        public bool GetInterface(string key, out IMasterDataFileInfo fileinfo)
        {
            fileinfo = null;
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            MasterDataInfo info;
            if (_manageRoot.TryGetValue(key, out info) == false)
            {
                return false;
            }
            
            fileinfo = info.fileinfo;

            return true;
        }

        /// <summary>
        /// A null type becomes a null key, which fails the lookup and yields a null result.
        /// </summary>
        public EnhancedEnumerator GetMasterDataWithType(Type type,
                                                      GetMasterDataRequest request,
                                                      Func<object[], object, EnhancedEnumerator> func,
                                                      object funcArg,
                                                      IBinaryConverter iConverter = null, 
                                                      Func<APIResponse, IBinaryConverter, IMasterDataAccess, IMasterDataFileInfo, EnhancedEnumerator> completeCB = null)
        {
            return this._GetMasterData(type == null ? null : type.FullName, request, func, funcArg, iConverter, completeCB).AsEnhanced();
        }

        public EnhancedEnumerator GetMasterData(string key,
                                              GetMasterDataRequest request,
                                              Func<object[], object, EnhancedEnumerator> func,
                                              object funcArg,
                                              IBinaryConverter iConverter = null, 
                                              Func<APIResponse, IBinaryConverter, IMasterDataAccess, IMasterDataFileInfo, EnhancedEnumerator> completeCB = null)
        {
            return this._GetMasterData(key, request, func, funcArg, iConverter, completeCB).AsEnhanced();
        }

        /// <summary>
        /// Every path, including the early errors, jumps to EndLabel. The result depends on which
        /// steps ran: no response or a completeCB leaves updateFromAPI false, and an empty
        /// result_info with successful processing sets it true.
        /// </summary>
        protected IEnumerator _GetMasterData(string key,
                                             GetMasterDataRequest request,
                                             Func<object[], object, EnhancedEnumerator> func,
                                             object funcArg,
                                             IBinaryConverter iConverter,
                                             Func<APIResponse, IBinaryConverter, IMasterDataAccess, IMasterDataFileInfo, EnhancedEnumerator> completeCB)
        {
            bool updateFromAPI = false;
            bool sameVersion = false;
            bool isCompleteCB = false;
            MasterDataInfo info = null;
            object resultInstance = null;
            object result_data;

            if (null == request)
            {
                DebugLog.PrintErrorZenlavan("GetMasterDataRequest is null");
                goto EndLabel;
            }

            if (getMasterDataInfo(key, out info) == false)
            {
                DebugLog.PrintErrorZenlavan("`{0} ` : master data object not found", key);
                goto EndLabel;
            }

            bool islist;
            // The islist flag chooses the request parameter, the deserialized type and the
            // processing method used further down.
            string version = info.accessor.GetVersion(out islist);

            if (islist == true)
            {
                request.SetParam("list", version, false);
            }
            else
            {
                request.SetParam("version", version, false);
            }

            request.IsDataDump = false;

            var proxy = info.accessor.UseProxyType;

            // Runs the request to completion, yielding null each step; the last Current is
            // expected to be the APIResponse.
            var iterator = APICallInterface.EntryRequestCoroutine(request, null, proxy);
            while (iterator.MoveNext()) { yield return null; }

            APIResponse response = iterator.Current as APIResponse;

            // With no response the current instance is returned unchanged and updateFromAPI stays
            // false.
            if (null == response)
            {
                resultInstance = info.instance;
                goto EndLabel;
            }

            iConverter = iConverter ?? this;

            // A caller callback replaces the built-in processing entirely; isCompleteCB tells
            // OnGetMasterData that the switch was skipped.
            if (completeCB != null)
            {
                var coroutine = completeCB(response, iConverter, info.accessor, info.fileinfo);
                while (coroutine.MoveNext()) { yield return coroutine.Current; }
                resultInstance = info.instance;
                isCompleteCB = true;
                goto EndLabel;
            }

            bool issuccess = false;

            // An empty result_info means data was returned and must be processed; "same_version"
            // only sets the flag; any other value leaves issuccess false.
            switch (response.result_info)
            {
            case "":
                // File caching applies only to HttpOnly proxies; a null fileinfo skips the fetch,
                // save and flush steps.
                IMasterDataFileInfo fileinfo = proxy == ProxyType.HttpOnly ? info.fileinfo : null;
                result_data = null;
                if (fileinfo != null)
                {
                    // The cache is fetched before processing and flushed afterwards whether or not
                    // processing succeeded.
                    var prof = fileinfo.FetchCache(iConverter);
                    while (prof.MoveNext()) { yield return prof.Current; }
                }
                // Binary responses under HttpOnly or PriorityJson are deserialized to the list or
                // single base type and decrypted by the accessor; JSON responses and other proxies
                // go to ProxyDataProcess.
                if (response.isFromJson == false
                 && (proxy == ProxyType.HttpOnly || proxy == ProxyType.PriorityJson))
                {
                    {
                        var iterator3 = islist ? response.GetObjectAsync<MasterDataListBase>() : response.GetObjectAsync<MasterDataBase>();
                        while (iterator3.MoveNext()) { yield return iterator3.Current; }
                        result_data = iterator3.Current;
                    }
                    {
                        var iterator3 = islist ? info.accessor.CryptedMasterDataListProcess(result_data as MasterDataListBase, true, func, funcArg)
                                               : info.accessor.CryptedMasterDataProcess(result_data as MasterDataBase, true, func, funcArg);
                        while (iterator3.MoveNext()) { yield return iterator3.Current; }
                        // The last value yielded is read as a bool; any non-bool counts as
                        // failure.
                        issuccess = iterator3.Current as bool? ?? false;
                    }
                }
                else
                {
                    var iterator2 = info.accessor.ProxyDataProcess(response, func, funcArg);
                    while (iterator2.MoveNext()) { yield return iterator2.Current; }
                    issuccess = iterator2.Current as bool? ?? false;
                    if ("same_version" == response.result_info)
                    {
                        sameVersion = true;
                    }
                }
                // The file is written only after processing succeeds.
                if (issuccess == true && fileinfo != null)
                {
                    var prof = fileinfo.SaveToFile(iConverter);
                    while (prof.MoveNext()) { yield return prof.Current; }
                }
                result_data = null;
                if (fileinfo != null)
                {
                    fileinfo.FlushCache();
                }
                break;
            case "same_version":
                sameVersion = true;
                break;
            }

            updateFromAPI = issuccess;

            resultInstance = info.instance;

        // info is null here only when the request was null or the key was not registered, and then
        // OnGetMasterData is skipped.
        EndLabel:

            if (info != null)
            {
                var prof = info.accessor.OnGetMasterData(updateFromAPI, sameVersion, isCompleteCB, resultInstance);
                while (prof.MoveNext()) { yield return prof.Current; }
            }
            // Carries the instance, or null on the error paths.
            yield return new EndEnumerator(resultInstance);
        }

        public EnhancedEnumerator LoadMasterDataWithType(Type type,
                                                         Func<object[], object, EnhancedEnumerator> func,
                                                         object funcArg,
                                                         IBinaryConverter iConverter = null)
        {
            return this._LoadMasterData(type == null ? null : type.FullName, func, funcArg, iConverter).AsEnhanced();
        }

        public EnhancedEnumerator LoadMasterData(string key,
                                                 Func<object[], object, EnhancedEnumerator> func,
                                                 object funcArg,
                                                 IBinaryConverter iConverter = null)
        {
            return this._LoadMasterData(key, func, funcArg, iConverter).AsEnhanced();
        }

        /// <summary>
        /// Needs both interfaces; when either is missing, or the key is unknown, the coroutine ends
        /// without yielding an EndEnumerator.
        /// </summary>
        protected IEnumerator _LoadMasterData(string key, Func<object[], object, EnhancedEnumerator> func, object funcArg, IBinaryConverter iConverter)
        {
            MasterDataInfo info;

            if (getMasterDataInfo(key, out info) == false)
            {
                DebugLog.PrintErrorZenlavan("`{0}` : master data object not found", key);
                yield break;
            }

            if (info.accessor == null || info.fileinfo == null)
            {
                yield break;
            }

            var prof = info.fileinfo.LoadFromFile(func, funcArg, iConverter ?? this);
            while (prof.MoveNext()) { yield return prof.Current; }
            // A non-bool final value from LoadFromFile counts as false.
            bool res = prof.Current as bool? ?? false;

            yield return new EndEnumerator(res);
        }

        /// <summary>
        /// A null key clears every registered entry; an unknown non-null key only logs an error.
        /// </summary>
        public void ClearMasterData(string key)
        {
            if (key != null)
            {
                MasterDataInfo info;
                if (getMasterDataInfo(key, out info) == false)
                {
                    DebugLog.PrintErrorZenlavan("`{0}` : master data object not found", key);
                    return;
                }
                info.accessor.Clear();
            }
            else
            {
                foreach (var data in _manageRoot.Values)
                {
                    data.accessor.Clear();
                }
            }
        }

#endregion

#region Protected Method

        /// <summary>
        /// An empty key counts as not found, the same as an unregistered one.
        /// </summary>
        private bool getMasterDataInfo(string key, out MasterDataInfo info)
        {
            info = null;

            if (string.IsNullOrEmpty(key) || _manageRoot.TryGetValue(key, out info) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Yields a CriticalEnumerator every step until the serialize task completes; a null task
        /// ends with no result.
        /// </summary>
        protected IEnumerator _ObjectToBinary(object obj)
        {
            JobManager.TaskSerializeObject task = JobManager.GetInstance(true).AddCreateTaskSerializeObject(obj);

            if (task == null)
            {
                yield break;
            }

            while (task.IsCompleted == false)
            {
                yield return new CriticalEnumerator();
            }

            yield return new EndEnumerator(task.Bytes);
        }

        /// <summary>
        /// Same polling as _ObjectToBinary, but for a deserialize task, whose result is
        /// task.Object.
        /// </summary>
        private IEnumerator _BinaryToObject(byte[] binary)
        {
            JobManager.TaskDeserializeObject task = JobManager.GetInstance(true).AddCreateTaskDeserializeObject(binary, null);

            if (task == null)
            {
                yield break;
            }

            while (task.IsCompleted == false)
            {
                yield return new CriticalEnumerator();
            }

            yield return new EndEnumerator(task.Object);
        }

#endregion

    }
}
