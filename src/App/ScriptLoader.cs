/*
 * Serves Lua source to SLua from pack files. SetupBuiltin loads the built-in script pack into its
 * group and only then installs loader and fileExists as SLua's delegates, so script lookups depend
 * on that setup having finished. Both delegates split a dotted or slashed name into a pack group
 * and a file id before querying the pack manager. Initialize clears the cache of both script
 * groups.
 */
using Zenlavan;

namespace App
{
    public class ScriptLoader
    {
        public const string GROUP_SCRIPTS = "Scripts";
        public const string GROUP_BUILTIN_SCRIPTS = "BIScripts";

        private const string PACK_FILE_NAME = "ECOEE430ZZNGMS3EJPBNUPTYE7";

        public static void Initialize()
        {
            PackFileManager pfm = Singleton<PackFileManager>.GetInstance(true);
            pfm.ClearCacheGroup(GROUP_SCRIPTS);
            pfm.ClearCacheGroup(GROUP_BUILTIN_SCRIPTS);
        }

        private static string splitGroupFilename(ref string filename)
        {
            // Dots become slashes first, so only the first segment picks the group. "a.b.c" gives
            // group "a" and file "b/c"; "$.x" gives the built-in group and "x"; "main" has no
            // slash, so it stays whole in the default group.
            filename = filename.Replace('.', '/');

            int index = filename.IndexOf('/');
            if (0 > index)
            {
                return GROUP_SCRIPTS;
            }

            string group = filename.Substring(0, index);
            // A leading slash, as in "/x", leaves an empty group, which falls back to the default
            // group with file "x".
            if (string.IsNullOrEmpty(group) || "." == group)
            {
                group = GROUP_SCRIPTS;
            }
            else if ("$" == group)
            {
                group = GROUP_BUILTIN_SCRIPTS;
            }

            filename = filename.Substring(index + 1);
            return group;
        }

        public static EnhancedEnumerator SetupBuiltin()
        {
            return CoroutineManager.Coroutine(
                () =>
                {
                    return Singleton<PackFileManager>.GetInstance(true).LoadSetupFromInner(
                        GROUP_BUILTIN_SCRIPTS,
                        new string[] { PACK_FILE_NAME },
                        null,
                        PackFileManager.PackFileStorage.ResourcesAsyncSync,
                        null);
                },
                (obj) =>
                {
                    // Set only after the pack has loaded, so SLua never asks for a file before its
                    // group is filled.
                    SLua.LuaState.LoaderDelegate = new SLua.LuaState.LoaderDelegateType(loader);
                    SLua.LuaState.FileExistsDelegate = new SLua.LuaState.FileExistsDelegateType(fileExists);
                    return null;
                });
        }

        public static EnhancedEnumerator SetupDownload()
        {
            return null;
        }

        private static byte[] loader(string filename)
        {
            string group = splitGroupFilename(ref filename);
            byte[] data = Singleton<PackFileManager>.GetInstance(true).GetDataFromFileId_Sync(group, filename);
            // Strips a leading byte-order mark before the bytes go to the Lua loader.
            return SLua.LuaTools.DeleteBOM(data);
        }

        private static bool fileExists(string filename)
        {
            string group = splitGroupFilename(ref filename);
            // A file counts as existing when the pack manager returns a pack file for that group
            // and id.
            return null != Singleton<PackFileManager>.GetInstance(true).GetPackFileFromFileId(group, filename);
        }
    }
}
