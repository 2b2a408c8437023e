/*
 * Holds a pack version and answers whether extended encryption applies; the static helpers accept
 * a null option and fall back to defaults.
 */
using UnityEngine;

namespace Zenlavan
{
    public class PackLoaderOption
    {
        private PackUtility.Version PackVersion { get; set; }

        public PackLoaderOption(PackUtility.Version packVersion)
        {
            PackVersion = packVersion;
        }

        public bool IsEnableCryptEx()
        {
            // Every version other than V1 enables it.
            return PackUtility.Version.V1 != PackVersion;
        }

        static public PackUtility.Version GetPackVersion(PackLoaderOption packLoaderOption)
        {
            if (null == packLoaderOption)
            {
                //指定無し
                return PackUtility.Version.Default;
            }
            return packLoaderOption.PackVersion;
        }

        static public bool IsEnableCryptEx(PackLoaderOption packLoaderOption)
        {
            // A null option enables it regardless of what the default version is.
            if (null == packLoaderOption)
            {
                //指定無し
                return true;
            }
            return packLoaderOption.IsEnableCryptEx();
        }
    }
}
