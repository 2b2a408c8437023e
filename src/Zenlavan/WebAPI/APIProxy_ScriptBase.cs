/*
 * Runs an API call through a named function in a script module instead of the network. The module
 * is loaded once in the constructor from the subclass's ScriptFilename. Each call asks the
 * subclass for a function name and calls that function with the API context. Whatever the function
 * returns, whether an iterator to drive or a plain value, becomes the final result. A module that
 * failed to load is disposed at once, so later calls end with "api_not_found".
 */
#define UNITY_EDITOR_LOG

using UnityEngine;
using LitJson;

using System.Collections;
using System.Collections.Generic;

using AppDebug;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// LuaJIT及びDLLを使ってスクリプト上でAPI通信を実現する代理処理
	/// </summary>
	public abstract class APIProxy_ScriptBase : APIProxyBase
	{
		/// <summary>
		/// Null after Dispose, including after a failed constructor; _StartConnect checks for that.
		/// </summary>
		protected ScriptModule scriptModule;
		public abstract string ScriptFilename { get; }

		//関数名を取得する処理
		protected abstract string getFunctionName(APIContext context);

		/// <summary>
		/// ScriptFilename is read while this base constructor runs, so an override must not depend
		/// on anything set in the derived constructor's body.
		/// </summary>
		protected APIProxy_ScriptBase()
		{
			scriptModule = new ScriptModule(this.ScriptFilename);
			if (scriptModule.ConstructorResult is ScriptModule.SPResult_Error)
			{
				DebugLog.PrintErrorZenlavan("ScriptModule constructor error");
				// Releasing the module here sets scriptModule to null, which turns every later
				// call into an "api_not_found" response.
				this.Dispose(true);
				return;
			}
		}

		//-----------------------------------------------------------------
		/// <summary>
		/// 通信コルーチン
		/// 継承先でオーバーライドして使う
		/// </summary>
		/// <param name="context">API実行コンテキスト</param>
		protected override IEnumerator _StartConnect(APIContext context)
		{
			if (this.scriptModule == null)
			{
				DebugLog.PrintErrorZenlavan("ScriptModule instance not found");
				yield return new EndEnumerator(new APIResponse(
					code: APIResponse.CODE_FAILED,
					info: "api_not_found"));
				yield break;
			}

			string funcName = this.getFunctionName(context);
			if (string.IsNullOrEmpty(funcName))
			{
				DebugLog.PrintErrorZenlavan("FunctionName is null or empty");
				yield return new EndEnumerator(new APIResponse(
					code: APIResponse.CODE_FAILED,
					info: "api_not_found"));
				yield break;
			}

			//これでLuaの処理呼ぶ
			object ret = this.scriptModule.Call(funcName, true, context);

			object result = null;
			// Unlike the file loaders, which yield null, this passes each step's own value up to
			// the caller so the script can control waits. The last Current after the iteration
			// ends is taken as the result.
			if (ret is IEnumerator)
			{
				IEnumerator ienum = ret as IEnumerator;
				while (ienum.MoveNext())
				{
					yield return ienum.Current;
				}
				result = ienum.Current;
			}

			//クリティカルセクションの二重化によって，EnhancedEnumeratorが下から返ってくる
			else if (ret is EnhancedEnumerator)
			{
				EnhancedEnumerator eenum = ret as EnhancedEnumerator;
				while (eenum.MoveNext())
				{
					yield return eenum.Current;
				}
				result = eenum.Current;
			}

			else
			{
				result = ret;
			}

			// A function that returns nothing, or an iterator whose final value is null, is
			// reported as "api_not_found".
			if (result == null)
			{
				result = new APIResponse(
					code: APIResponse.CODE_FAILED,
					info: "api_not_found");
			}

			yield return new EndEnumerator(result);
		}

		/// <summary>
		/// Safe to call more than once: the second call finds scriptModule already null.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			if (this.scriptModule != null)
			{
				this.scriptModule.Dispose();
				this.scriptModule = null;
			}
		}
	}
}
