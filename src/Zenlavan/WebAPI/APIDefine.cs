namespace Zenlavan.WebAPI
{
	/// <summary>
	/// Which connection APIContext uses for a call.
	/// </summary>
	public enum ProxyType
	{
		None,				// the server
		HttpOnly = None,	// the server only (master data from it is cached to file)
		JsonFile,			// APIProxy_JsonFile
		PriorityJson,		// the JSON file, else the server
		Script,				// the script proxy
	}

	/// <summary>
	/// Server address used by a request (DEFAULT: as APIEnvironment is set).
	/// </summary>
	public enum Protocol
	{
		DEFAULT,
		HTTP,
		HTTPS,
	}
}
