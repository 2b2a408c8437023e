/*
 * Reads main menu entries keyed by a string index and supports lookup in both directions.
 * GetMainMenuInfo goes from a key to its entry. GetMenuKey goes from a scene name back to the key
 * of the entry whose sceneType equals that name. Both read the first DataInfo in _masterDataList
 * and return null when the list is empty or nothing matches.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;
using System;

namespace App
{
    /// <summary>
    /// メインメニュー情報
    /// </summary>
    [Serializable]
    public class MainMenuInfo : MasterDataRecord
    {
        public string sceneType;
        public string callMe;
        public string sParam;
        public bool headerDisp;
        public bool isDisable;
        public string index;

        /// <summary>
        /// マスターの主キー
        /// </summary>
        public override object PrimaryKey { get { return this.index; } }
    }

    /// <summary>
    /// メインメニューマスター
    /// </summary>
    public class MstMainMenu : MasterDataAccess<MstMainMenu.MstData>
    {
        /// <summary>
        /// マスターデータのデータ構造
        /// </summary>
        [Serializable]
        public class MstData : MasterDataBase
        {
            public int dataNum;
            public MainMenuInfo[] dataList;

            public MstData() { }
            public MstData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

            public override int RecordCount()
            {
                return this.dataList != null ? this.dataList.Length : 0;
            }

            public override MasterDataRecord[] GetRecords()
            {
                return this.dataList;
            }
        }

        /// <summary>
        /// メインメニュー情報を取得
        /// </summary>
        /// <returns></returns>
        public MainMenuInfo GetMainMenuInfo(string index)
        {
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            var dic = dataInfo.dictionary;

            if (!dic.ContainsKey(index))
                return null;
            return dic[index] as MainMenuInfo;
        }

        /// <summary>
        /// キーを取得する
        /// </summary>
        /// <param name="sceneName"></param>
        /// <returns></returns>
        public string GetMenuKey( string sceneName )
        {
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo	= _masterDataList[0] as DataInfo;
            var dic		= dataInfo.dictionary;

	    // Linear scan over every entry. If several entries share a sceneType, the first one in the
	    // dictionary's enumeration order wins. The comparison is an exact, case-sensitive string
	    // equality.
	    foreach( var pair in dic )
	    {
		var info = pair.Value as MainMenuInfo;
		if( sceneName == info.sceneType )
		{
			// Yields null if the matching key is not a string.
			return pair.Key as string;
		}
	    }

            return null;
        }
    }
}
