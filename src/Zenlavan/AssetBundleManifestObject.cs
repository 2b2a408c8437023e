/*
 * Wraps a loaded AssetBundleManifest together with the handle it came from and answers two kinds
 * of query on it. GetDependencies expands bundle names into dependency lists. It recurses depth
 * first, so each dependency appears before the bundles that need it, and a shared set prevents
 * duplicates. RemapVariantName replaces a bundle name with the variant chosen from a priority
 * list, using a base-name index built lazily from the manifest on first use. Dependency expansion
 * passes every dependency through the same variant remapping before recursing.
 */
using UnityEngine;
using AppDebug;
using System;
using System.Collections.Generic;

namespace Zenlavan
{
    public class AssetBundleManifestObject
    {
        public AssetBundleHandle Handle { get; protected set; }

        public AssetBundleManifest Manifest { get; protected set; }

        public AssetBundleManifestObject(AssetBundleHandle handle, AssetBundleManifest manifest)
        {
            this.Handle = handle;
            this.Manifest = manifest;
        }

        #region dependencies

        //--------------------------------------------------------------------

        private void getDependencies(string assetBundleName, string[] variants, List<string> names, HashSet<string> nameHash)
        {
            var depNames = Manifest.GetAllDependencies(assetBundleName);
            if (depNames.Length == 0)
            {
                return;
            }

            for (int i = 0; i < depNames.Length; ++i)
            {
                // Remapped before the duplicate check, so both the set and the result hold variant
                // names.
                var depName = this.RemapVariantName(depNames[i], variants);

                if (nameHash.Contains(depName))
                {
                    continue;
                }

                // Added to the set before recursing, so a cycle that leads back to this name stops
                // instead of looping.
                nameHash.Add(depName);

                this.getDependencies(depName, variants, names, nameHash);

                // Appended after its own dependencies, which gives dependency-first order. For
                // example, if A lists [B, C] and B lists [C], the result is [C, B].
                names.Add(depName);
            }
        }

        //--------------------------------------------------------------------

        public string[] GetDependencies(string[] assetBundleNames, bool addThisAsset = false, string[] variants = null)
        {
            if (null == Manifest)
            {
                DebugLog.PrintWarningZenlavan("Manifest is null");
                // Without a manifest the input array itself is returned, and the requested names
                // are included whatever addThisAsset says.
                return assetBundleNames;
            }
            var names = new List<string>();
            // Shared across all requested names, so a dependency common to several of them appears
            // once.
            var nameHash = new HashSet<string>();

            foreach (var name in assetBundleNames)
            {
                this.getDependencies(name, variants, names, nameHash);
                // The requested name follows its dependencies and is skipped if it is already
                // present. It is not remapped.
                if (addThisAsset && nameHash.Add(name))
                {
                    names.Add(name);
                }
            }

            return names.ToArray();
        }

        //--------------------------------------------------------------------

        public string[] GetDependencies(string assetBundleName, bool addThisAsset = false, string[] variants = null)
        {
            // A one-element array, so both overloads share the same path and the same fallback.
            var names = new string[] { assetBundleName };

            if (null == Manifest)
            {
                DebugLog.PrintWarningZenlavan("Manifest is null");
                return names;
            }
            return this.GetDependencies(names, addThisAsset, variants);
        }

        //--------------------------------------------------------------------
        #endregion dependencies

        #region Variant

        //--------------------------------------------------------------------

        public string[] RemapVariantName(string[] assetBundleNames, string[] variants)
        {
            // The same array instance is returned when there are no variants or no manifest;
            // otherwise a new array is filled.
            if (null == variants || variants.Length == 0)
            {
                return assetBundleNames;
            }
            if (null == Manifest)
            {
                DebugLog.PrintWarningZenlavan("Manifest is null");
                return assetBundleNames;
            }
            var length = assetBundleNames.Length;
            var remaped = new string[length];
            for (int i = 0; i < length; ++i)
            {
                remaped[i] = this.RemapVariantName(assetBundleNames[i], variants);
            }

            return remaped;
        }

        //--------------------------------------------------------------------

        Dictionary<string, List<VariantCacheData>> _variantCache;

        //--------------------------------------------------------------------

        void createVariantCache()
        {
            // Built once from the manifest present at first use and never rebuilt, so a later
            // change of Manifest is not reflected.
            this._variantCache = new Dictionary<string, List<VariantCacheData>>();
            var withVariant = Manifest.GetAllAssetBundlesWithVariant();
            for (int i = 0; i < withVariant.Length; ++i)
            {
                var fullName = withVariant[i];
                // Splits at the last dot; for example, "chara/hero.hd" gives base "chara/hero" and
                // variant "hd". A name without a dot uses the full name as both base and variant.
                var pos = fullName.LastIndexOf('.');
                var baseName = 0 <= pos ? fullName.Substring(0, pos) : fullName;
                var variantName = 0 <= pos ? fullName.Substring(pos + 1) : fullName;

                List<VariantCacheData> cacheList;
                if (!this._variantCache.TryGetValue(baseName, out cacheList))
                {
                    cacheList = new List<VariantCacheData>();
                    this._variantCache.Add(baseName, cacheList);
                }

                cacheList.Add(new VariantCacheData(variantName, withVariant[i]));
            }
        }

        //--------------------------------------------------------------------

        public string RemapVariantName(string assetBundleName, string[] variants)
        {
            if (null == variants || variants.Length == 0)
            {
                return assetBundleName;
            }
            if (null == Manifest)
            {
                DebugLog.PrintWarningZenlavan("Manifest is null");
                return assetBundleName;
            }

            var pos = assetBundleName.LastIndexOf('.');
            // Strips any variant suffix from the given name, so the lookup is by base name.
            var bundleId = 0 <= pos ? assetBundleName.Substring(0, pos) : assetBundleName;
            if (null == this._variantCache)
            {
                this.createVariantCache();
            }

            var bestAltIdx = int.MaxValue;
            var bestAltName = (string)null;
            List<VariantCacheData> variantList;
            if (this._variantCache.TryGetValue(bundleId, out variantList))
            {
                // find best matching alternative for current variant list
                // Match sequentially through variants list, first variant has higher priority
                foreach (var v in variantList)
                {
                    // A lower index in variants means a higher priority. A variant missing from
                    // the list gets 0x7ffffffe, which still beats the int.MaxValue starting value,
                    // so some entry is always returned when the base name is known.
                    var idx = Array.IndexOf(variants, v.VariantName);
                    // variants take priority, no matching -> last
                    if (idx == -1)
                        idx = 0x7ffffffe;

                    // The strict comparison keeps the earlier manifest entry on ties. For example,
                    // variants ["hd", "sd"] with hero.sd and hero.hd available picks hero.hd.
                    // Variants ["low"] pick whichever entry comes first and log a warning.
                    if (idx < bestAltIdx)
                    {
                        bestAltIdx = idx;
                        bestAltName = v.AssetBundleName;
                    }
                }
            }

            // If there was no match at all, just use the normal asset bundle name
            if (null == bestAltName)
            {
                // Bundles with no variants keep the name as given.
                return assetBundleName;
            }
            if (bestAltIdx == 0x7ffffffe)
            {
                DebugLog.PrintWarningZenlavan("Ambigious asset bundle variant chosen because there was no matching active variant: {0}", new object[] { bestAltName });
            }
            return bestAltName;
        }

        //--------------------------------------------------------------------

        class VariantCacheData
        {
            public string VariantName { get; private set; }
            public string AssetBundleName { get; private set; }

            public VariantCacheData(string variantName, string assetBundleName)
            {
                this.VariantName = variantName;
                this.AssetBundleName = assetBundleName;
            }

        }

        //--------------------------------------------------------------------

        #endregion Variant

    }
}
