/*
 * Binds a script module and function name, optionally to one receiver object, so the function can
 * be invoked later through Call, which puts the receiver ahead of any arguments.
 */
#define UNITYDISABLED

using System;

namespace Zenlavan
{
	public class BindFunction
	{
		protected ScriptModule _scriptModule;
		protected string _functionName;
		protected object[] _instance;

		public BindFunction(ScriptModule scriptModule, string functionName, object instance)
		{
			_scriptModule = scriptModule;
			_functionName = functionName;
			// Kept as a one-element array so that a call with no arguments can pass it directly as
			// the whole argument list.
			_instance = new object[] { instance };
		}
		public BindFunction(ScriptModule scriptModule, string functionName)
		{
			_scriptModule = scriptModule;
			_functionName = functionName;
		}

		public ScriptModule ScriptModule
		{
			get
			{
				return _scriptModule;
			}
		}

		public string FunctionName
		{
			get
			{
				return _functionName;
			}
		}

		public object Instance
		{
			get
			{
				// Returns the bound object itself, not the wrapping array.
				return null == _instance ? null : _instance[0];
			}
		}

		public object Call()
		{
			return Call(null);
		}
		public object Call(params object[] args)
		{
			if(null == _scriptModule)
			{
				return null;
			}

			// With no arguments, the receiver array alone becomes the argument list, or null when
			// no receiver is bound.
			if(null == args || 0 == args.Length)
			{
				return ScriptModule.SPResultToNull(_scriptModule.Call(_functionName, true, _instance));
			}

			if(null == _instance)
			{
				return ScriptModule.SPResultToNull(_scriptModule.Call(_functionName, true, args));
			}

			// Example: receiver r with args (1, 2) gives newArgs {r, 1, 2}.
			object[] newArgs = new object[args.Length + 1];
			newArgs[0] = _instance[0];
			Array.Copy(args, 0, newArgs, 1, args.Length);
			return ScriptModule.SPResultToNull(_scriptModule.Call(_functionName, true, newArgs));
		}
	}
}
