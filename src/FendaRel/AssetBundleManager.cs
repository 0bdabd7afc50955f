/*
 * Creates one AssetBundleManager on the first Instance call and returns it afterwards; its only
 * state is a string-keyed dictionary of resident AssetBundles, created empty, that callers fill
 * and read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FendaRel
{
    public class AssetBundleManager
    {
        private static AssetBundleManager instance;
        public static AssetBundleManager Instance()
        {
            if (instance == null)
            {
                instance = new AssetBundleManager();
            }
            return instance;
        }

        /// <summary>
        /// The public setter lets callers replace the whole dictionary, not only its entries.
        /// </summary>
        public Dictionary<string, AssetBundle> dictResidentAssetBundle { get; set; }

        private AssetBundleManager()
        {
            dictResidentAssetBundle = new Dictionary<string, AssetBundle>();
        }
    }
}
