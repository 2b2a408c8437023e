using System.Collections.Generic;

namespace Zenlavan
{
	/// <summary>
	/// What a ScriptModuleContext asks of its owner (script behaviour or script scene).
	/// </summary>
	public interface IQueryScriptModuleContext
	{
		string Query_GetScriptFilename(string scriptName);
		bool?[] Query_CreateValidFunctionCache();
		int Query_GetUpdateContextIndex();
		string Query_GetScriptFunctionName(string functionName);
		Dictionary<string, object> Query_GetScriptContext();
	}
}
