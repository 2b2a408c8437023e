/*
 * Turns a script name into a file and an entry point by splitting at the first underscore, and
 * builds each module from the file name alone.
 */
using System.Collections.Generic;
using Zenlavan;

namespace App
{
    public class ScriptInterface : ScriptInterfaceBase
    {
        protected override ScriptInterfaceBase.ScriptInfo getScriptInfo(string name)
        {
            // The limit of 2 keeps later underscores in the entry: "a_b_c" gives file "a" and
            // entry "b_c", while "a" gives entry "main".
            string[] parts = name.Split(new char[] { '_' }, 2);
            string entry = (parts.Length == 2) ? parts[1] : "main";
            return new ScriptInterfaceBase.ScriptInfo(parts[0], entry);
        }

        protected override ScriptModule createScriptModule(ScriptInterfaceBase.ScriptInfo scriptInfo)
        {
            return new ScriptModule(scriptInfo.Filename, (Dictionary<string, object>)null);
        }
    }
}
