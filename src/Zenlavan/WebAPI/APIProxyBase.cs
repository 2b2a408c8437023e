using System;
using System.Collections;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// Base of the connections that answer an API call locally instead of the server.
	/// _StartConnect ends with the APIResponse.
	/// </summary>
	public abstract class APIProxyBase : IAPIConnection, IDisposable
	{
		protected APIProxyBase()
		{
		}

		public EnhancedEnumerator StartConnect(APIContext context)
		{
			return _StartConnect(context).AsEnhanced();
		}

		protected abstract IEnumerator _StartConnect(APIContext context);

		public void Dispose()
		{
			Dispose(true);
		}

		public virtual void Dispose(bool disposing)
		{
		}
	}
}
