using System.Text;
using UnityEngine;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// Builds the form sent for a request (null: left to the next handler).
	/// </summary>
	public interface IAPIRequestNotification
	{
		WWWForm RequestNotifyHandler(APIRequest request, SessionData sessionData, StringBuilder outDebugLog);
	}

	/// <summary>
	/// Handles a response before the caller's callback; the returned enumerator (or null) is run
	/// to the end.
	/// </summary>
	public interface IAPIResponseNotification
	{
		EnhancedEnumerator ResponseNotifyHandler(string apiName, APIContext context);
	}
}
