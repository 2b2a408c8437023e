/*
 * Runs a scene whose behaviour comes from a script module described by a ScriptParam entry
 * parameter. SetupScript reads that parameter, derives a name prefix from it and wakes the script.
 * The EntrySubScene* and SetEntryParam* overloads build new ScriptParam values for child scenes or
 * the following scene. The Query_GetScript* overrides prepend the stored prefix to function and
 * expansion names, so they return scoped names only after SetupScript has run. The static DirName
 * is shared by all instances and changes only the file path handed to AwakeScript.
 */
using System;

using UnityEngine;
using SLua;

namespace Zenlavan
{
    public class DefaultScriptScene : ScriptSceneBase
    {
        /// <summary>
        /// Entry parameter carrying a module, a file name and a script name; any of them may be
        /// null. Both querySceneName and the prefix setup read ScriptName before Filename.
        /// </summary>
        public class ScriptParam
        {
            public ScriptParam(ScriptModule scriptModule, string filename, string scriptName)
            {
                Module = scriptModule;
                Filename = filename;
                ScriptName = scriptName;
            }
            public ScriptModule Module { get; set; }
            public string Filename { get; set; }
            public string ScriptName { get; set; }
        }

        /// <summary>
        /// Dot-terminated prefix such as "title.main.", or empty when no prefix applies; only
        /// setupScriptPrefixFromScriptParam assigns it.
        /// </summary>
        private string _scriptPrefix = string.Empty;

        // lua用
        static public string DirName { get; set; }

        /// <summary>
        /// Returns true unless AwakeScript yields an SPResultBase. The prefix is derived from the
        /// plain Filename, before DirName is added to it.
        /// </summary>
        public override bool SetupScript()
        {
            var scriptParam = EntryParam as ScriptParam;
            setupScriptPrefixFromScriptParam(scriptParam);

            // Without a ScriptParam the script is woken with no module and an empty file name.
            if (null == scriptParam)
            {
                return !(AwakeScript(null, string.Empty, true) is ScriptModule.SPResultBase);
            }
            string filename;
            if (string.IsNullOrEmpty(scriptParam.Filename))
			{
				filename = string.Empty;
			}
			else
			{
                // With DirName "scripts" and Filename "title/main" the path becomes
                // "scripts/title/main"; with no DirName the file name is used unchanged.
                filename = (string.IsNullOrEmpty(DirName) ? scriptParam.Filename : (DirName + "/" + scriptParam.Filename));
			}
            return !(AwakeScript(scriptParam.Module, filename, true) is ScriptModule.SPResultBase);
        }

        public SceneBase EntrySubScene(ScriptModule scriptModule, string filename)
        {
            return EntrySubSceneEx(scriptModule, filename, null);
        }

        public SceneBase EntrySubScene(ScriptModule scriptModule, string filename, object argument)
        {
            return EntrySubSceneEx(scriptModule, filename, null, argument);
        }

        /// <summary>
        /// Reuses the current scene's module and selects a script by name, leaving the file name
        /// null.
        /// </summary>
        public SceneBase EntrySubSceneThis(string scriptName)
        {
            return EntrySubSceneEx(_scriptModuleContext.ScriptModule, null, scriptName);
        }

        public SceneBase EntrySubSceneThis(string scriptName, object argument)
        {
            return EntrySubSceneEx(_scriptModuleContext.ScriptModule, null, scriptName, argument);
        }

        /// <summary>
        /// Reuses the current module but names a file to load into it.
        /// </summary>
        public SceneBase EntrySubSceneLoad(string filename)
        {
            return EntrySubSceneEx(_scriptModuleContext.ScriptModule, filename, null);
        }

        public SceneBase EntrySubSceneLoad(string filename, object argument)
        {
            return EntrySubSceneEx(_scriptModuleContext.ScriptModule, filename, null, argument);
        }

        /// <summary>
        /// Passes a null module, so normalizeArgument always normalizes the argument for these
        /// calls.
        /// </summary>
        public SceneBase EntrySubSceneNew(string filename)
        {
            return EntrySubSceneEx(null, filename, null);
        }

        public SceneBase EntrySubSceneNew(string filename, object argument)
        {
            return EntrySubSceneEx(null, filename, null, argument);
        }

        public SceneBase EntrySubSceneEx(ScriptModule scriptModule, string filename, string scriptName)
        {
            return EntrySubSceneEx(scriptModule, filename, scriptName, null);
        }

        public virtual SceneBase EntrySubSceneEx(ScriptModule scriptModule, string filename, string scriptName, object argument)
        {
            return EntrySubSceneEx<DefaultScriptScene>(scriptModule, filename, scriptName, argument);
        }

        /// <summary>
        /// The argument passes through untouched only when the target module is the same non-null
        /// module as the current one. Every other case goes through LuaTools.NormalizeObject.
        /// </summary>
        protected object normalizeArgument(ScriptModule scriptModule, object argument)
        {
            if (_scriptModuleContext.ScriptModule == scriptModule && null != scriptModule)
            {
                return argument;
            }
            return LuaTools.NormalizeObject(argument, "normalizeArgument");
        }

		/// <summary>
		/// Wraps the target in a new ScriptParam and enters a sub scene of type T. Overriding this
		/// method changes the scene type for every overload above that takes no Type.
		/// </summary>
		protected virtual SceneBase EntrySubSceneEx<T>(ScriptModule scriptModule, string filename, string scriptName, object argument)
            where T:SceneBase
            {
                return EntrySubScene<T>(new ScriptParam(scriptModule, filename, scriptName), normalizeArgument(scriptModule, argument));
            }

        public virtual SceneBase EntrySubSceneEx(Type type, ScriptModule scriptModule, string filename, string scriptName, object argument)
        {
            return EntrySubScene(type, new ScriptParam(scriptModule, filename, scriptName), normalizeArgument(scriptModule, argument));
        }

        // 次のSceneの設定（次フレームまでにEntrySceneする必要があります）
        // SetEntryParamのみ行い、EntrySceneを呼び出してdestroyされることでsceneが作成されます
        public virtual void SetEntryParam(ScriptModule scriptModule, string filename)
        {
            SetEntryParamEx(scriptModule, filename, null);
        }

        public virtual void SetEntryParamNew(string filename)
        {
            SetEntryParamEx(null, filename, null);
        }

        /// <summary>
        /// Replaces EntryParam outright; earlier values are not merged.
        /// </summary>
        public virtual void SetEntryParamEx(ScriptModule scriptModule, string filename, string scriptName)
        {
            // Sceneごとの固有効果があるのであればここで上書き実装

            EntryParam = new ScriptParam(scriptModule, filename, scriptName);
        }
        
        /// <summary>
        /// Scene name preference: a non-empty ScriptName, then a non-empty Filename, then the
        /// type's full name.
        /// </summary>
        protected override string querySceneName(Type type, object entryParam)
        {
            var scriptParam = entryParam as ScriptParam;
            if (null != scriptParam)
            {
                if (!string.IsNullOrEmpty(scriptParam.ScriptName))
                {
                    return scriptParam.ScriptName;
                }
                if (!string.IsNullOrEmpty(scriptParam.Filename))
                {
                    return scriptParam.Filename;
                }
            }
            return type.FullName;
        }

        protected void setupScriptPrefixFromScriptParam(ScriptParam scriptParam)
        {
            // Prefixes apply only to scenes that name a module.
            if (null == scriptParam || null == scriptParam.Module)
            {
                _scriptPrefix = string.Empty;
                return;
            }
            // An empty but non-null ScriptName is chosen over Filename here, and it then gives an
            // empty prefix.
            var name = scriptParam.ScriptName ?? scriptParam.Filename;
            if (string.IsNullOrEmpty(name))
            {
                _scriptPrefix = string.Empty;
                return;
            }
            // "title/main" becomes "title.main.", so a function "Start" is later queried as
            // "title.main.Start".
            _scriptPrefix = name.Replace('/', '.') + ".";
        }

        /// <summary>
        /// Returns the name unchanged when no prefix is set; the SLua attribute keeps this member
        /// out of the Lua binding.
        /// </summary>
        [DoNotToLua]
        public override string Query_GetScriptFunctionName(string functionName)
        {
            if (string.IsNullOrEmpty(_scriptPrefix))
            {
                return functionName;
            }
            return _scriptPrefix + functionName;
        }
        [DoNotToLua]
        public override string Query_GetScriptExpansionName(string expansionName)
        {
            if (string.IsNullOrEmpty(_scriptPrefix))
            {
                return expansionName;
            }
            return _scriptPrefix + expansionName;
        }
    }


}
