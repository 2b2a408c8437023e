using System;
using Zenlavan.WebAPI;
using Zenlavan.WebAPI.Response;

namespace Zenlavan
{
	/// <summary>
	/// Turns master data objects into bytes for the cache file and back (MasterDataManager).
	/// </summary>
	public interface IBinaryConverter
	{
		EnhancedEnumerator ObjectToBinary(object obj);
		EnhancedEnumerator BinaryToObject(byte[] binary);
	}

	/// <summary>
	/// Access to one kind of master data, as MasterDataManager drives it.
	/// </summary>
	public interface IMasterDataAccess
	{
		ProxyType UseProxyType { get; }
		void Clear();
		string GetVersion(out bool isUsingList);
		object GetRecord(object listKey, object primaryKey, object optionParam);
		EnhancedEnumerator CryptedMasterDataProcess(MasterDataBase cryptedData, bool useCache, Func<object[], object, EnhancedEnumerator> func, object funcArg);
		EnhancedEnumerator CryptedMasterDataListProcess(MasterDataListBase cryptedListData, bool useCache, Func<object[], object, EnhancedEnumerator> func, object funcArg);
		EnhancedEnumerator ProxyDataProcess(APIResponse response, Func<object[], object, EnhancedEnumerator> func, object funcArg);
		EnhancedEnumerator OnGetMasterData(bool updateFromAPI, bool sameVersion, bool isCompleteCB, object instance);
	}

	/// <summary>
	/// The cache file of one kind of master data.
	/// </summary>
	public interface IMasterDataFileInfo
	{
		EnhancedEnumerator FetchCache(IBinaryConverter iConverter);
		EnhancedEnumerator LoadFromFile(Func<object[], object, EnhancedEnumerator> func, object funcArg, IBinaryConverter iConverter);
		EnhancedEnumerator SaveToFile(IBinaryConverter iConverter);
		void FlushCache();
	}
}
