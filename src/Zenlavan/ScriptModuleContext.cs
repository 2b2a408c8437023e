/*
 * Owns one script module for a host reached through IQueryScriptModuleContext and calls named
 * script functions on it. CreateScript releases any previous module and asks the host for the file
 * name. It also records whether the module was created here, so ClearScriptModule disposes only
 * modules it made itself. CallScript first runs the script's update-context function, if there is
 * one, with the host's context, then calls the requested function. A per-index cache of nullable
 * flags, supplied by the host, remembers which functions exist, so later calls to missing ones
 * return false without touching the script.
 */
#define ACTIVATE_SCRIPT_TEMPLATE

#region Using statements

using System;

using SLua;

#endregion

namespace Zenlavan
{
	[DoNotToLua]
	public class ScriptModuleContext
	{
		public delegate void CallFunctionDelegate();

		protected IQueryScriptModuleContext _queryInterface;

		protected ScriptModule _scriptModule;
		protected bool _createdScriptModule;
		protected bool _scriptLoaded;

		protected ObjectParam _param;

		/// <summary>
		/// null means not yet checked, true means present and false means missing; the indices come
		/// from the host.
		/// </summary>
		protected bool?[] _validFunctionCache;

		public ScriptModuleContext(IQueryScriptModuleContext queryInterface)
		{
			_queryInterface = queryInterface;
		}

		public bool ScriptLoaded
		{
			get
			{
				return _scriptLoaded;
			}
		}

		public ScriptModule ScriptModule
		{
			get
			{
				return _scriptModule;
			}
		}

		public bool CreateScript(out string outFilename, out byte[] outBuffer,
			ScriptModule scriptModule = null, string scriptName = null, bool fileNotFoundError = true)
		{
			ClearScriptModule();
			outFilename = _queryInterface.Query_GetScriptFilename(scriptName);
			_scriptModule = ScriptModule.CreateScriptModule(scriptModule, outFilename, fileNotFoundError, out outBuffer, out _createdScriptModule, out _scriptLoaded);
			return (null != _scriptModule);
		}

		public bool CallScript(string functionName, int cacheIndex, params object[] arguments)
		{
			if(null == _scriptModule)
			{
				return false;
			}

			if(null == _validFunctionCache)
			{
				_validFunctionCache = _queryInterface.Query_CreateValidFunctionCache();
			}

			bool cacheIndexValid = false;
			if(null != _validFunctionCache)
			{
				int updateContextIndex = _queryInterface.Query_GetUpdateContextIndex();
				if(updateContextIndex < _validFunctionCache.Length)
				{
					string updateContextName = null;
					bool existsUpdateContextFunction;
					// Existence of the update-context function is probed once with
					// FunctionUpdateExists and reused afterwards; the name is fetched again only
					// when a call is needed.
					bool? updateFunctionCache = _validFunctionCache[updateContextIndex];
					if(!updateFunctionCache.HasValue)
					{
						updateContextName = _queryInterface.Query_GetScriptFunctionName("UpdateContext");
						_validFunctionCache[updateContextIndex] = (existsUpdateContextFunction = _scriptModule.FunctionUpdateExists(updateContextName));
					}
					else
					{
						existsUpdateContextFunction = _validFunctionCache[updateContextIndex].Value;
					}

					if(existsUpdateContextFunction)
					{
						if(null == updateContextName)
						{
							updateContextName = _queryInterface.Query_GetScriptFunctionName("UpdateContext");
						}
						_scriptModule.Call(updateContextName, false, new object[] { _queryInterface.Query_GetScriptContext() });
					}
				}

				// Only an unknown entry gets recorded after the call. A function cached as missing
				// returns false before the script is called, and one cached as present simply
				// runs.
				if(0 <= cacheIndex && null != _validFunctionCache && cacheIndex < _validFunctionCache.Length)
				{
					bool? optCache = _validFunctionCache[cacheIndex];
					if(!optCache.HasValue)
					{
						cacheIndexValid = true;
					}
					else if(!_validFunctionCache[cacheIndex].Value)
					{
						return false;
					}
				}
			}

			// A function counts as present unless Call returns SPResult_FunctionNotFound; any
			// other result is ignored.
			bool existsFunction = !(_scriptModule.Call(_queryInterface.Query_GetScriptFunctionName(functionName), false, arguments) is ScriptModule.SPResult_FunctionNotFound);
			if(cacheIndexValid)
			{
				_validFunctionCache[cacheIndex] = existsFunction;
			}

			return existsFunction;
		}

		public bool CallScript(string functionName, int cacheIndex)
		{
			return CallScript(functionName, cacheIndex, null);
		}

		public void CallFunctionWithScript(CallFunctionDelegate function,
			string functionName, int cacheIndex)
		{
			// The fallback runs whenever CallScript returns false: no module is loaded, the
			// function is cached as missing, or the script lacks it.
			if(CallScript(functionName, cacheIndex))
			{
				return;
			}

			if(null != function)
			{
				function();
			}
		}

		public void ClearScriptModule()
		{
			if(null == _scriptModule)
			{
				return;
			}

			if(_createdScriptModule)
			{
				(_scriptModule as IDisposable).Dispose();
				_createdScriptModule = false;
			}
			// A module passed in from outside is only dropped here, never disposed.
			_scriptModule = null;
		}

		public object GetParam(string name)
		{
			if(null == _param)
			{
				return null;
			}
			return _param.Get(name);
		}
		public bool ParamExists(string name)
		{
			if(null == _param)
			{
				return false;
			}
			return _param.Exists(name);
		}
		public void SetParam(string name, object obj)
		{
			if(null == _param)
			{
				_param = new ObjectParam();
			}
			// Values are normalized before storage, as Global.Set does, and the param store is
			// created on first use.
			_param.Set(name, LuaTools.NormalizeObject(obj, "setParam"));
		}
	}
}
