namespace Zenlavan.WebAPI
{
	/// <summary>
	/// Called by APIConnection when a request ends, with its API name and response (null on failure).
	/// </summary>
	public delegate void EndConnectCallback(string apiName, APIResponse response);
}
