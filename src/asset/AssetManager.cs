using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace asset
{
    /// <summary>
    /// Loads assets from bundles under streaming assets and counts the references to each bundle.
    /// </summary>
    public class AssetManager
    {
        private static AssetManager instance;

        private readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
        private readonly Dictionary<string, int> refCounts = new Dictionary<string, int>();
        private readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();

        public static AssetManager getInstance()
        {
            if (instance == null)
            {
                instance = new AssetManager();
            }
            return instance;
        }

        public bool IsStreamingAssets(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(Path.Combine(Application.streamingAssetsPath, path));
        }

        /// <summary>
        /// Loads the bundle at path, keeps it with one more reference and calls back on the main thread.
        /// </summary>
        public void loadAssetAsync(string path, Action<bool, assetloader.TaskBase> callback)
        {
            if (bundles.ContainsKey(path))
            {
                refCounts[path]++;
                callback(false, new assetloader.TaskBase());
                return;
            }
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, path));
            request.completed += delegate (AsyncOperation op)
            {
                if (request.assetBundle != null)
                {
                    bundles[path] = request.assetBundle;
                    refCounts[path] = refCounts.TryGetValue(path, out int count) ? count + 1 : 1;
                    assets[path] = request.assetBundle.LoadAsset(Path.GetFileNameWithoutExtension(path));
                }
                callback(false, new assetloader.TaskBase());
            };
        }

        public UnityEngine.Object getAsset(string path, bool bFlag)
        {
            return assets.TryGetValue(path, out UnityEngine.Object asset) ? asset : null;
        }

        /// <summary>
        /// Drops references; at zero the bundle is unloaded and the assets already taken from it stay.
        /// </summary>
        public void minusAssetbundleRefCount(string path, int count)
        {
            if (!refCounts.ContainsKey(path))
            {
                return;
            }
            refCounts[path] -= count;
            if (refCounts[path] <= 0)
            {
                bundles[path].Unload(false);
                bundles.Remove(path);
                refCounts.Remove(path);
            }
        }
    }
}
