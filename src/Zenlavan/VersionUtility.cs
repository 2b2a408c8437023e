/*
 * Static wrappers that map LoadLevel-style scene calls onto SceneManager and CreateFromMemory onto
 * AssetBundle.LoadFromMemoryAsync, plus an assertion stub whose calls compile away unless
 * ENABLE_ASSERTIONS is defined.
 */
using UnityEngine;

namespace Zenlavan
{
    public static class VersionUtility
    {
        public static class Debug
        {
            /// <summary>
            /// The Conditional attribute removes calls, including the evaluation of their
            /// arguments, from builds without ENABLE_ASSERTIONS; the body itself does nothing.
            /// </summary>
            [System.Diagnostics.Conditional("ENABLE_ASSERTIONS")]
            public static void Assert(bool condition, string format, params object[] args)
            {
            }
        }

        /// <summary>
        /// Each read creates a new Profiler object rather than returning a shared one.
        /// </summary>
        public static UnityEngine.Profiler UnityProfiler { get { return new UnityEngine.Profiler(); } }

        public static class AssetBundle
        {
            public static UnityEngine.AssetBundleCreateRequest CreateFromMemory(
                            byte[] binary
            )
            {
                // Despite the name this is asynchronous: the caller gets a request and must wait
                // for it to finish before reading the bundle.
                return UnityEngine.AssetBundle.LoadFromMemoryAsync(binary);
            }

            public static UnityEngine.AssetBundleCreateRequest CreateFromMemory(
                            byte[] binary,
                            uint crc
            )
            {
                // The crc is passed on to Unity, which checks the data against it; a crc of 0
                // skips that check.
                return UnityEngine.AssetBundle.LoadFromMemoryAsync(binary, crc);
            }
        }

        public static class Application
        {
            public static void LoadLevel(int index)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(index);
            }

            public static void LoadLevel(string name)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(name);
            }

            public static void LoadLevelAdditive(int index)
            {
                // Additive mode keeps the scenes already loaded; LoadLevel above uses Unity's
                // default Single mode, which replaces them.
                UnityEngine.SceneManagement.SceneManager.LoadScene(
                    index,
                    UnityEngine.SceneManagement.LoadSceneMode.Additive
                );
            }

            public static void LoadLevelAdditive(string name)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(
                    name,
                    UnityEngine.SceneManagement.LoadSceneMode.Additive
                );
            }

            public static AsyncOperation LoadLevelAsync(int index)
            {
                // Returns the AsyncOperation so callers can poll its progress or wait for
                // completion.
                return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(index);
            }

            public static AsyncOperation LoadLevelAsync(string name)
            {
                return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name);
            }

            public static AsyncOperation LoadLevelAdditiveAsync(int index)
            {
                return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(
                    index,
                    UnityEngine.SceneManagement.LoadSceneMode.Additive
                );
            }

            public static AsyncOperation LoadLevelAdditiveAsync(string name)
            {
                return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(
                    name,
                    UnityEngine.SceneManagement.LoadSceneMode.Additive
                );
            }

            public static void UnloadLevel(int index)
            {
                // Unloads through SceneManager.UnloadScene, which works synchronously.
                UnityEngine.SceneManagement.SceneManager.UnloadScene(index);
            }

            public static void UnloadLevel(string name)
            {
                UnityEngine.SceneManagement.SceneManager.UnloadScene(name);
            }

            public static string loadedLevelName
            {
                get
                {
                    // Reports the active scene's name, which after additive loads may differ from
                    // the scene loaded most recently.
                    return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                }
            }
        }

    }
}
