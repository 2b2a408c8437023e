namespace Zenlavan
{
	/// <summary>
	/// Source of a pack file's bytes for PackBlockDecoder. Each load ends with a byte[] (or null).
	/// </summary>
	public interface IPackLoader
	{
		void End();
		/// <summary>Ends with true when the source opened.</summary>
		EnhancedEnumerator BeginAsync();
		EnhancedEnumerator EndAsync();
		/// <summary>Ends with a new array of size bytes read at pos.</summary>
		EnhancedEnumerator LoadCopyByte(int pos, int size);
		/// <summary>Ends with an array that holds the bytes at pos (the source's own storage).</summary>
		EnhancedEnumerator LoadRefByte(int pos, int size);
	}
}
