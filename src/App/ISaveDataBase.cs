namespace App
{
	/// <summary>
	/// Local save data handled by SaveDataManager: file name, version and crypt key of its file.
	/// </summary>
	public interface ISaveDataBase
	{
		object Clone();
		string GetVersion();
		uint GetCryptKey();
		string GetFileName();
	}
}
