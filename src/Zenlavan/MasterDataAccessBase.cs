/*
 * Keeps master data tables in memory, each keyed by a list key, and answers record lookups from
 * them. Tables come in three ways: encrypted blocks (single or list) are decoded by a subclass's
 * _DecodeMasterData and built by _buildMasterDataInfo, proxy responses are parsed and stored
 * without decoding, and a saved file is replayed through LoadFromFile. For the file cache,
 * FetchCache loads the last saved block into _cachedCryptData and _cachedCryptList, the
 * Crypted...Process methods called with useCache merge newly received blocks into them, and
 * SaveToFile writes the merged block and releases both fields. Each asynchronous step is an
 * IEnumerator wrapped as EnhancedEnumerator; callers forward every intermediate value, then read
 * the step's final result from Current.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using Zenlavan.WebAPI;
using Zenlavan.WebAPI.Response;
using AppDebug;

namespace Zenlavan {

    /// <summary>
    /// Subclasses supply decoding through _DecodeMasterData and may override the file name, file
    /// version, key, proxy type and master type.
    /// </summary>
    public abstract class MasterDataAccessBase : Zenlavan.IMasterDataFileInfo, Zenlavan.IMasterDataAccess {

        /// <summary> リストキーと、そのキーに対応するマスターデータの連想配列 </summary>
        protected OrderedDictionary _masterDataList = new OrderedDictionary();


        /// <summary>
        /// Filled by FetchCache or by a successful process call with useCache, and released by
        /// SaveToFile and FlushCache.
        /// </summary>
        protected object _cachedCryptData;                    //!< クリプトデータのキャッシュ
        protected Dictionary<object, MasterDataBase> _cachedCryptList;        //!< リスト分割されているクリプトデータリストのキャッシュ


        /// <summary>
        /// A null listKey selects the first registered table by position; otherwise the table
        /// stored under listKey is used. The result is null when there are no tables or the key is
        /// unknown. primaryKey must not be null, because Dictionary.TryGetValue throws on a null
        /// key.
        /// </summary>
        object IMasterDataAccess.GetRecord(object listKey, object primaryKey, object optionParam)
        {
            if( 0 >= _masterDataList.Count)
                return null;

            // The literal 0 uses OrderedDictionary's int indexer, so it is positional. listKey
            // goes through the object indexer and is matched as a key, even when it is a boxed
            // int.
            DataInfo di = (null == listKey) ? _masterDataList[0] as DataInfo : _masterDataList[listKey] as DataInfo;
            Dictionary<object, object> dic = (null != di) ? di.dictionary : null;

            if( null == di)
                return null;

            object ret;
            dic.TryGetValue( primaryKey, out ret);
            return ret;

        }

        /// <summary>
        /// The untyped result is cast with as, so a record of a different type gives null instead
        /// of throwing.
        /// </summary>
        public virtual TValue GetRecord<TKey, TValue>(object listKey, TKey primaryKey, object optionParam) where TValue : class
        {
            return ((Zenlavan.IMasterDataAccess)this).GetRecord(listKey, primaryKey, optionParam) as TValue;
        }

        /// <summary> バージョンリスト方式を採用しているか </summary>
        public virtual bool IsUsingVersionList()
        {
            // More than one registered table is treated as the version list form. With one table
            // or none, the single version form applies, and GetVersion formats its output on that
            // basis.
            return ( 1 < _masterDataList.Count);
        }

        /// <summary>
        /// 通常のマスターデータの保存先を得る 
        /// </summary>
        protected virtual string getSaveFilename()
        {
            // 常に hash化したファイル名で保存する
            string name = GetType().FullName;
            // The same class always hashes to the same name, so its loads and saves use one file.
            // Renaming or moving the class changes the file and leaves the old one unread.
            byte[] bary = Encoding.Unicode.GetBytes(name);
            string hashname = CommonUtility.MakeMD5String( bary, 0);

            return string.Format("<lib>/{0}", hashname);
        }

        /// <summary> ファイルバージョン </summary>
        protected virtual string getFileVersion()
        {
            // _LoadCacheFile compares this with the version stored in the file. Changing it in an
            // override rejects existing files unless differenteFileVersion accepts them.
            return "0.0.0";
        }

        /// <summary> 暗号キー </summary>
        protected virtual uint getCryptKey()
        {
            // Passed to both DataLoad and DataSave, so an override must return the same value for
            // reading that was used for writing.
            return 0x6bdab481;
        }

        public virtual Type MasterDataType { 
            // _ProxyDataProcess asks the response to deserialize into this type.
            get { return typeof(MasterDataBase);}
        }

        /// <summary> プロキシが必要か </summary>
        protected virtual ProxyType useProxyType { 
            get { return ProxyType.None;}
        }

        /// <summary>
        /// Empties each table and drops its version but keeps the list keys. IsUsingVersionList
        /// therefore does not change, and GetVersion afterwards lists the same keys with empty
        /// versions.
        /// </summary>
        public void Clear()
        {
            foreach( DataInfo dinfo in _masterDataList.Values)
            {
                if( null == dinfo)
                    continue;

                dinfo.version = null;
                dinfo.dictionary.Clear();
            }
        }

        /// <summary> マスターのセット数を返す </summary>
        public int RecordCount(object listKey)
        {
            // A null key sums all tables; for example, tables of 3 and 5 records give 8.
            if( null == listKey)
            {
                int count = 0;
                foreach( DataInfo dinfo in _masterDataList.Values)
                    count += dinfo.dictionary.Count;

                return count;
            }
            else
            {
                // The object indexer gives null for an unregistered key, which leads to a count of
                // 0.
                DataInfo di = _masterDataList[listKey] as DataInfo;
                Dictionary<object, object> dic = (null != di) ? di.dictionary : null;
    
                return (null != dic) ? dic.Count : 0;
            }
        }

        /// <summary> 現在のマスターのバージョンを得る </summary>
        public string GetVersion(out bool isUsingList)
        {
            StringBuilder sb = new StringBuilder();
            isUsingList = IsUsingVersionList();
            DataInfo dinfo;

            if( isUsingList)
            {
                foreach(DictionaryEntry kv in _masterDataList)
                {
                    dinfo = kv.Value as DataInfo;
                    sb.AppendFormat("{0}@{1}*", kv.Key, dinfo.version ?? string.Empty);
                }

                if( 0 < sb.Length)
                    sb.Remove( sb.Length -1, 1);
            }
            else if( 0 < _masterDataList.Count)
            {
                dinfo = _masterDataList[0] as DataInfo;
                sb.Append( dinfo.version ?? string.Empty);
            }

            return sb.ToString();
        }

        /// <summary>
        /// マスタデータ情報の作成（暗号化なし）
        /// </summary>
        protected EnhancedEnumerator buildRawMasterDataInfo(MasterDataBase masterData, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_buildRawMasterDataInfo( masterData, func, funcArg));
        }

        /// <summary>
        /// Stores an unencrypted master as a table without decoding it. The final value is true
        /// once the table is registered.
        /// </summary>
        protected IEnumerator _buildRawMasterDataInfo(MasterDataBase masterData, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            EnhancedEnumerator coroutine = createDataInfo( masterData, func, funcArg);
            while( coroutine.MoveNext())
                yield return coroutine.Current;

            // When createDataInfo produces no DataInfo, for example because masterData is null,
            // the step ends with false before masterData is read.
            DataInfo di = coroutine.Current as DataInfo;

            if( null == di)
            {
                yield return new EndEnumerator(false);
                yield break;
            }

            // This fallback chain means a table stored by this path never has a null version,
            // unlike tables from _buildMasterDataInfo.
            di.version = di.version ?? masterData.version ?? string.Empty;
            // Assigning by key replaces an existing table with the same ListKey and keeps its
            // position; a new key is appended at the end.
            _masterDataList[masterData.ListKey] = di;

            yield return new EndEnumerator(true);
        }

 		/// <summary>
        ///  マスタデータ暗号ブロックの処理を行う
        /// </summary>
        public EnhancedEnumerator CryptedMasterDataProcess(MasterDataBase cryptedData, bool useCache, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_CryptedMasterDataProcess( cryptedData, useCache, func, funcArg));
        }

        /// <summary>
        /// Wraps the single block in a one-element array so it follows the same build path as list
        /// entries.
        /// </summary>
        protected IEnumerator _CryptedMasterDataProcess(MasterDataBase cryptedData, bool useCache, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            MasterDataBase[] dataList = new MasterDataBase[]{ cryptedData};

            EnhancedEnumerator coroutine = buildMasterDataInfo( dataList, func, funcArg);
            while( coroutine.MoveNext())
                yield return coroutine.Current;

            // A missing or non-bool final value counts as failure, and the block is then not
            // cached.
            if( false == (coroutine.Current as bool? ?? false))
            {
                yield return new EndEnumerator(false);
                yield break;
            }

            // With useCache false the cache fields stay untouched, which is how _LoadFromFile
            // replays the file without altering what SaveToFile would write.
            if( useCache)
                _cachedCryptData = cryptedData;

            yield return new EndEnumerator(true);
        }

 
 		/// <summary>
        ///  マスタデータリスト暗号ブロックの処理を行う
        /// </summary>
        public EnhancedEnumerator CryptedMasterDataListProcess(MasterDataListBase cryptedListData, bool useCache, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_CryptedMasterDataListProcess( cryptedListData, useCache, func, funcArg));
        }

        protected IEnumerator _CryptedMasterDataListProcess(MasterDataListBase cryptedListData, bool useCache, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            // A null list ends with no final value.
            if( null == cryptedListData)
                yield break;

            EnhancedEnumerator coroutine = buildMasterDataInfo( cryptedListData.dataList, func, funcArg);
            while( coroutine.MoveNext())
                yield return coroutine.Current;

            if( false == (coroutine.Current as bool? ?? false))
            {
                yield return new EndEnumerator(false);
                yield break;
            }

            if( false == useCache)
            {
                yield return new EndEnumerator(true);
                yield break;
            }

            // An already cached list is kept, so incoming entries merge into it through
            // _cachedCryptList. If nothing is cached, or only a single block is, the new list
            // replaces it.
            if( null == _cachedCryptData
            ||  false == (_cachedCryptData is MasterDataListBase)
            )
                _cachedCryptData = cryptedListData;

            // _cachedCryptList is only created by FetchCache. Without it, the received list itself
            // stays as the cached data and no per-key merging takes place.
            if( null == _cachedCryptList)
            {
                yield return new EndEnumerator(true);
                yield break;
            }

            if( null == cryptedListData.dataList)
            {
                yield return new EndEnumerator(false);
                yield break;
            }

            foreach( ListedMasterDataBase mstData in cryptedListData.dataList)
            {
                // listKey was written back by _buildMasterDataInfo from the decoded data. Entries
                // that it skipped keep the listKey they arrived with.
                object listKey = mstData.listKey;

                // Entries without a key are ignored. A null version removes the key from the
                // cache, and any other entry overwrites it. Example: cache {A, B} plus A' with a
                // version and B with a null version leaves {A'}.
                if( null == listKey)
                    continue;

                // 値が nil のキーを設定すると、Unity のバグで壊れる
                if( null == mstData.version)
                    _cachedCryptList.Remove( listKey);
                else
                    _cachedCryptList[listKey] = mstData;
            }

            yield return new EndEnumerator(true);
        }

        
        public ProxyType UseProxyType { 
            // Exposes the overridable useProxyType, which defaults to ProxyType.None.
            get { return useProxyType;}
        }

        /// <summary> プロキシレスポンスのパース処理</summary>
        public EnhancedEnumerator ProxyDataProcess(APIResponse response, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_ProxyDataProcess( response, func, funcArg));
        }

        /// <summary>
        /// Parses the response into MasterDataType, then registers it as a raw table with no
        /// decoding and no caching. A null response fails at once.
        /// </summary>
        protected virtual IEnumerator _ProxyDataProcess(APIResponse response, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            if( null == response)
            { 
                yield return new EndEnumerator(false);
                yield break;
            }


            EnhancedEnumerator coroutine = response.GetObjectAsync(MasterDataType);
            while( coroutine.MoveNext())
                yield return coroutine.Current;

            // If parsing does not yield a MasterDataBase, masterData is null and the raw build
            // reports failure.
            MasterDataBase masterData = coroutine.Current as MasterDataBase;

            coroutine = buildRawMasterDataInfo( masterData, func, funcArg);
            while( coroutine.MoveNext())
                yield return coroutine.Current;

            bool issuccess = coroutine.Current as bool? ?? false;

            yield return new EndEnumerator(issuccess);

        }

        /// <summary>
        /// マスターをすべて取得できたときのコールバック (省略可能)
        /// </summary>
        public EnhancedEnumerator OnGetMasterData(bool updateFromAPI, bool sameVersion, bool isCompleteCB, object instance)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_OnGetMasterData( updateFromAPI, sameVersion, isCompleteCB, instance));
        }

        /// <summary>
        /// The default does nothing and ends with a null result; subclasses override it to act once
        /// all masters are obtained.
        /// </summary>
        protected virtual IEnumerator _OnGetMasterData(bool updateFromAPI, bool sameVersion, bool isCompleteCB, object instance)
        {
            yield return new EndEnumerator(null);
        }
 		
#region cache処理共通


        /// <summary> 旧ファイルの処理 
        /// </summary>
        protected virtual bool differenteFileVersion(SaveDataHelper.DataContainer saveData)
        {
            // Called only when the file's version differs from FileVersion. Returning true keeps
            // the file despite the mismatch; the default false discards it.
            return false;
        }

        /**   IMasterDataFileInfo  **/
        public string Filename { get { return getSaveFilename();}}
        public string FileVersion { get { return getFileVersion();}}
        public uint CryptKey { get { return getCryptKey();}}

        /// <summary>
        /// 非同期に暗号情報を読む処理 
        /// </summary>
        protected virtual EnhancedEnumerator LoadCacheFile()
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_LoadCacheFile());
        }

        /// <summary>
        /// Reads and decrypts the save file, then accepts it only if both the signature check and
        /// the version check pass. Each rejection ends with null.
        /// </summary>
        protected virtual IEnumerator _LoadCacheFile()
        {
            // The third argument is 4 * 1024 * 1024 = 4,194,304.
            EnhancedEnumerator coroutine = SaveDataHelper.DataLoad(Filename, CryptKey, 4 * 1024 *1024);
            while( coroutine.MoveNext())
                yield return coroutine.Current;

            SaveDataHelper.DataContainer savedata = coroutine.Current as SaveDataHelper.DataContainer;

            if( null == savedata)
            {
                yield return new EndEnumerator(null);
                yield break;
            }

            string thisName = GetType().FullName;
            // exData holds the UTF-16 full type name that _SaveToFile writes. Missing exData
            // compares as an empty string and so is rejected.
            string saveSign = (null != savedata.exData) ? Encoding.Unicode.GetString(savedata.exData) : string.Empty;
            if( thisName != saveSign)
            {
                DebugLog.PrintErrorZenlavan("Save file sign mismatch [ this : {0}, save : {1} ]", thisName, saveSign);
                yield return new EndEnumerator(null);
                yield break;
            }

            if( savedata.version != FileVersion
            &&  false == differenteFileVersion(savedata)
            )
            {
                DebugLog.PrintZenlavan( "Because the version is different, we will not use the cache: {0} != {1}", savedata.version, FileVersion);
                yield return new EndEnumerator(null);
                yield break;
            }

            yield return new EndEnumerator(savedata);
        }

        /// <summary>
        /// ファイルからマスターデータを復元する
        /// </summary>
        public EnhancedEnumerator FetchCache(IBinaryConverter iConverter)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_FetchCache( iConverter));
        }

        /// <summary>
        /// Restores the saved block into the cache fields, not into the tables. Later process calls
        /// with useCache can then merge into it, and SaveToFile writes it back. A null converter
        /// ends with no final value.
        /// </summary>
        protected IEnumerator _FetchCache(IBinaryConverter iConverter)
        {
            if( null == iConverter)
                yield break;

            EnhancedEnumerator coroutine = LoadCacheFile();
            while( coroutine.MoveNext())
                yield return coroutine.Current;

            SaveDataHelper.DataContainer savedata = coroutine.Current as SaveDataHelper.DataContainer;

            if( null == savedata)
            {
                yield return new EndEnumerator(null);
                yield break;
            }

            coroutine = iConverter.BinaryToObject( savedata.data);
            while( coroutine.MoveNext())
                yield return coroutine.Current;
 
            _cachedCryptData = coroutine.Current;

            // Recreated before the null check. Even when the file content cannot be converted, a
            // later list process with useCache still merges into an empty dictionary. A missing
            // file returns earlier and leaves the old field as it was.
            _cachedCryptList = new Dictionary<object, MasterDataBase>();
            if( null == _cachedCryptData)
            {
                yield return new EndEnumerator(null);
                yield break;
            }


            // List entries are indexed by listKey so incoming entries can replace them one at a
            // time. A single block adds nothing here.
            if( _cachedCryptData is MasterDataListBase)
            {
                MasterDataListBase cryptData = _cachedCryptData as MasterDataListBase;

                // 値が nil のキーを設定すると、Unity のバグで壊れる
                foreach( ListedMasterDataBase data in cryptData.dataList)
                {
                    if( null == data.listKey)
                        continue;

                    _cachedCryptList[data.listKey] = data;
                }
            }
            yield return new EndEnumerator(savedata);
        }
       
        /// <summary>
        /// ファイルからマスターデータを復元する
        /// </summary>
        public EnhancedEnumerator LoadFromFile(Func<object[], object, EnhancedEnumerator> func, object funcArg, IBinaryConverter iConverter)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_LoadFromFile( func, funcArg, iConverter));
        }

        /// <summary>
        /// Rebuilds the in-memory tables from the save file without touching the cache fields,
        /// because useCache is passed as false. A missing converter or an unusable file ends with
        /// no final value.
        /// </summary>
        protected IEnumerator _LoadFromFile(Func<object[], object, EnhancedEnumerator> func, object funcArg, IBinaryConverter iConverter)
        {
            if( null == iConverter)
                yield break;

            EnhancedEnumerator loader = LoadCacheFile();
            while( loader.MoveNext())
                yield return loader.Current;

            SaveDataHelper.DataContainer savedata = loader.Current as SaveDataHelper.DataContainer;

            if( null == savedata)
                yield break;

            loader = iConverter.BinaryToObject( savedata.data);
            while( loader.MoveNext())
                yield return loader.Current;

            object cryptedData = loader.Current;

            bool ret = false;
            // do { } while(false) runs the body exactly once.
            do
            {
                EnhancedEnumerator coroutine = null;

                if( cryptedData is MasterDataBase)
                {
                    coroutine = CryptedMasterDataProcess( cryptedData as MasterDataBase, false, func, funcArg);
                }
                else
                if( cryptedData is MasterDataListBase)
                {
                    coroutine = CryptedMasterDataListProcess( cryptedData as MasterDataListBase, false, func, funcArg);
                }
                else
                {
                    DebugLog.PrintErrorZenlavan("Unknown master data type : {0}", (null != cryptedData) ? cryptedData.GetType().FullName : "null");
                }

                if( null != coroutine)
                {
                    while( coroutine.MoveNext())
                        yield return coroutine.Current;

                    // A non-bool final value is taken as false.
                    ret = coroutine.Current as bool? ?? false;
                }

            }while( false);

            yield return new EndEnumerator(ret);
        }
 
         /// <summary> ファイルに保存 </summary>
        public EnhancedEnumerator SaveToFile(IBinaryConverter iConverter)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_SaveToFile( iConverter));
        }

        /// <summary>
        /// Writes the cached block to the file. From here on, both cache fields are released on
        /// every path. A null converter or an empty cache releases only the list and ends with no
        /// final value.
        /// </summary>
        protected IEnumerator _SaveToFile(IBinaryConverter iConverter)
        {
            if( null == iConverter
            ||  null == _cachedCryptData
            )
            { 
                _cachedCryptList = null;
                yield break;
            }

            
            // Rebuilds the list entries from the merged dictionary. Example: a file with 3
            // entries, one removed and two added, gives a dictionary of 4, so a new array of 4 is
            // made. The array is reused only when its length matches, and entries follow the
            // dictionary's enumeration order.
            if( _cachedCryptData is MasterDataListBase
            && null != _cachedCryptList
            )
            {
                MasterDataListBase   listData = _cachedCryptData as MasterDataListBase;


                int listItemCount = _cachedCryptList.Count;

                listData.dataNum = listItemCount;
                listData.dataList = (listData.dataList.Length == listItemCount) ? listData.dataList : new ListedMasterDataBase[listItemCount];

                _cachedCryptList.Values.CopyTo( listData.dataList, 0);

                _cachedCryptList.Clear();
            }


            EnhancedEnumerator coroutine = iConverter.ObjectToBinary( _cachedCryptData);
            while( coroutine.MoveNext())
                yield return coroutine.Current;

            byte[] data = coroutine.Current as byte[];
            // This signature is what _LoadCacheFile checks against the loading class's type name.
            byte[] exData = Encoding.Unicode.GetBytes(GetType().FullName);


            // Released before the serialization result is checked, so a failed save also drops the
            // cache. FetchCache must run again before the next merge.
            _cachedCryptData = null;
            _cachedCryptList = null;

            if( null == data)
            {
                yield return new EndEnumerator(false);
                yield break;
            }

            coroutine = SaveDataHelper.DataSave( Filename, FileVersion, CryptKey, data, exData);
            while( coroutine.MoveNext())
                yield return coroutine.Current;

            // Passes DataSave's final value through unchanged.
            yield return new EndEnumerator(coroutine.Current);
        }


        /// <summary> キャッシュを開放する </summary>
        public void FlushCache()
        {
            _cachedCryptData = null;
            _cachedCryptList = null;
        }

#endregion


#region DataInfo
        /// <summary> データ情報 </summary>
        protected class DataInfo{
            /// <summary>
            /// Returns 0 when no dictionary has been assigned.
            /// </summary>
            public int Count { get{ return (null != dictionary) ? dictionary.Count : 0;}}

            public string version;
            public Dictionary<object, object> dictionary;

            /// <summary>
            /// The getter returns null both for a missing key and when there is no dictionary, so a
            /// stored null looks the same as an absent record. The setter does nothing when there
            /// is no dictionary.
            /// </summary>
            public object this[object index]
            {
                get{
                    object rec;
                    return (null != dictionary && dictionary.TryGetValue(index, out rec)) ? rec : null;
                }
                set{
                    if( null != dictionary)
                        dictionary[index] = value;
                }
            }
        }
#endregion


#region COROUTINE要素 バージョンリスト版
        /// <summary>
        ///   中間データにマスタデータを作成する 
        /// </summary>
        protected virtual EnhancedEnumerator buildMasterDataInfo( MasterDataBase[] dataList, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_buildMasterDataInfo( dataList, func, funcArg));
        }

        /// <summary>
        /// For each block: skip it where that applies, decode it, build a table and register it
        /// under its ListKey. A failed block does not stop later ones; the final value is true only
        /// if none failed.
        /// </summary>
        protected virtual IEnumerator _buildMasterDataInfo( MasterDataBase[] dataList, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            bool issuccess = true;

            // A null list ends with no final value, which callers read as failure.
            if( null == dataList)
                yield break;
         
            for( int i = 0; i < dataList.Length; i++)
            {
                ListedMasterDataBase listedMstData = null;
                MasterDataBase cryptedData = dataList[i];

                // A null element marks overall failure, but the remaining elements are still
                // processed.
                if( null == cryptedData)
                { 
                    issuccess = false;
                    continue;
                }

                // Both continue and break inside this do-while(false) leave the block and move on
                // to the next i; continue jumps to the false condition and does not repeat the
                // body.
                do
                {
                    if( cryptedData is ListedMasterDataBase) 
                    {
                        listedMstData = cryptedData as ListedMasterDataBase;
                        // An entry whose info is "same_version" is skipped without failure,
                        // leaving any table already under its key unchanged.
                        if( "same_version" == listedMstData.info)
                            continue;
                    }

                    // A block with no version is also skipped without failure; in the list merge,
                    // such an entry removes its cached counterpart.
                    if( null == cryptedData.version)
                        continue;


                    // The base _DecodeMasterData yields only null, so decoding depends on a
                    // subclass override.
                    EnhancedEnumerator coroutine = DecodeMasterData(cryptedData);
                    while( coroutine.MoveNext())
                        yield return coroutine.Current;

                    MasterDataBase masterData = coroutine.Current as MasterDataBase;

                    coroutine = createDataInfo( masterData, func, funcArg);
                    while( coroutine.MoveNext())
                        yield return coroutine.Current;

                    DataInfo dInfo = coroutine.Current as DataInfo;

                    if( null == dInfo)
                    {
                        issuccess = false;
                        break;
                    }

                    // The version can still be null here if both sources lack one, unlike on the
                    // raw path.
                    dInfo.version = dInfo.version ?? masterData.version;
                    _masterDataList[ masterData.ListKey] = dInfo;

                    // Writes the decoded ListKey back into the list entry so the cache merge in
                    // _CryptedMasterDataListProcess can key by it.
                    if( null != listedMstData)
                        listedMstData.listKey = masterData.ListKey;

                } while(false);

            }

            yield return new EndEnumerator(issuccess);
        }

        /// <summary>
        ///   マスタを復号してマスタークラスのインスタンスを得る 
        /// </summary>
        /// <returns>Enumerator型</returns>
        public virtual EnhancedEnumerator DecodeMasterData(MasterDataBase cryptedData)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_DecodeMasterData( cryptedData));
        }

        /// <summary>
        /// An override must end with the decoded MasterDataBase as its final value.
        /// </summary>
        protected virtual IEnumerator _DecodeMasterData(MasterDataBase cryptedData)
        {
            yield return null;
        }



        /// <summary>
        ///   中間データを作成する 
        /// </summary>
        protected virtual EnhancedEnumerator createDataInfo(MasterDataBase masterData, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_createDataInfo( masterData, func, funcArg));
        }

        /// <summary>
        /// A null master ends with no final value. The dictionary is sized up front from
        /// RecordCount.
        /// </summary>
        protected virtual IEnumerator _createDataInfo(MasterDataBase masterData, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            if( null == masterData)
                yield break;

            DataInfo info = new DataInfo();

            info.version = masterData.version;
            info.dictionary = new Dictionary<object, object>(masterData.RecordCount());

            MasterDataRecord[] records = masterData.GetRecords();

            EnhancedEnumerator coroutine = setDataInfoDictionary( info.dictionary, records, func, funcArg);
            while( coroutine.MoveNext())
                yield return coroutine.Current;

            yield return new EndEnumerator(info);
        }

        /// <summary>
        /// マスターレコードを元にデータ情報に格納するデータを生成する
        /// 
        /// func が指定されていれば、その結果の object[] を MasterDataRecord[] の同じ位置のレコードの
        /// PrimaryKey をキーとして格納する。長さが異なる場合は短い方に合わせる。
        /// func が無い、または結果が object[] でない場合はレコードをそのまま格納する。
        /// [動作]  非同期実行
        /// 
        /// </summary>
        protected EnhancedEnumerator setDataInfoDictionary(IDictionary dic, MasterDataRecord[] records, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            return EnhancedEnumeratorExtensions.AsEnhanced(_setDataInfoDictionary( dic, records, func, funcArg));
        }

        /// <summary>
        /// Records with a null PrimaryKey are skipped. With duplicate keys, the later record
        /// overwrites the earlier one.
        /// </summary>
        protected IEnumerator _setDataInfoDictionary(IDictionary dic, MasterDataRecord[] records, Func<object[], object, EnhancedEnumerator> func, object funcArg)
        {
            if( null == dic)
            {
                yield return new EndEnumerator(null);
                yield break;
            }


            bool processed = false;

            if( null != func)
            {
                EnhancedEnumerator coroutine = func.Invoke( records, funcArg);
                while( coroutine.MoveNext())
                    yield return coroutine.Current;

                object[] objects = coroutine.Current as object[];

                if( null != objects)
                {
                    int size;

                    // Example: 5 records and 3 objects log a warning and give a size of 3. Records
                    // 3 and 4 are then not stored at all, because processed is already true and
                    // the fallback is skipped.
                    if( objects.Length != records.Length)
                    {
                        DebugLog.PrintWarningZenlavan("The length of the 'Objects' and 'Records' are different. {0} != {1}", objects.Length, records.Length);
                        size = Math.Min( objects.Length, records.Length);
                    }
                    else
                        size = objects.Length;

                    processed = true;

                    for( int i = 0; i < size; i++)
                    {
                        object key = records[i].PrimaryKey;
                        if( null == key)
                            continue;

                        dic[key] = objects[i];
                    }
                }
            }



            // The fallback runs when there is no func or its result is not an object[]. In that
            // case the records themselves are stored.
            if( false == processed)
            {
                foreach( MasterDataRecord record in records)
                {
                    object key = record.PrimaryKey;
                    if( null == key)
                        continue;

                    dic[key] = record;
                }
            }
            // The final value is the same dictionary that was passed in, now filled.
            yield return new EndEnumerator(dic);
        }
#endregion
    }

}
