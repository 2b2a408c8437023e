// Stand-in for SLua (binding attributes): markers that the stand-in's binder reads when it describes a C# type to Lua.
using System;

namespace SLua
{
	// Hides a member from Lua.
	[AttributeUsage(AttributeTargets.All)]
	public class DoNotToLua : Attribute { }

	// Shows a non-public member (or accessor) to Lua.
	[AttributeUsage(AttributeTargets.All)]
	public class LuaPublic : Attribute { }

	[AttributeUsage(AttributeTargets.All)]
	public class DisableAmbiguousWarning : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}
