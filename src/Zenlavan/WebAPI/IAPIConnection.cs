namespace Zenlavan.WebAPI
{
	/// <summary>
	/// One way of carrying out an API call for APIContext (the server, or a proxy).
	/// </summary>
	public interface IAPIConnection
	{
		/// <summary>Ends with the APIResponse.</summary>
		EnhancedEnumerator StartConnect(APIContext context);
		void Dispose();
	}
}
