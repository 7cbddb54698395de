using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Features.Loading
{
    /// <summary>
    /// Caches Addressables assets by key. When the history goes past capacity, half of it is
    /// dropped from the cache.
    /// </summary>
    public class AssetLoader<T> where T : Object
    {
        protected int maxCapacity;
        protected Dictionary<string, T> loaded = new Dictionary<string, T>();
        /// <summary>
        /// Keys in load order. Dequeue removes the oldest first.
        /// </summary>
        protected Queue<string> last = new Queue<string>();
        protected Queue<AsyncOperationHandle<T>> handles = new Queue<AsyncOperationHandle<T>>();

        public AssetLoader(int capacity = 50) => maxCapacity = capacity;

        public bool Contains(string key) => loaded.ContainsKey(key);

        public virtual async Task<T> GetAsset (string assetKey)
        {
            if (!loaded.ContainsKey(assetKey))
            {
                // Two calls with the same key can both miss the cache while one is loading. The
                // second result then replaces the first.
                loaded[assetKey] = await Load(assetKey);
            }

            return loaded[assetKey];
        }

        protected virtual async Task<T> Load (string assetKey)
        {
            
            if(last.Count > maxCapacity)
			{
                // With 50, once 51 keys are recorded the 25 oldest are removed. The handles
                // are kept until Clear.
                var count = maxCapacity / 2;
                for (var i = 0; i < count; i++)
                {
                    loaded.Remove(last.Dequeue());
                }
            }

            var handle = Addressables.LoadAssetAsync<T>(assetKey);
            var data = await handle.Task;
            handles.Enqueue(handle);
            last.Enqueue(assetKey);

            return data;
        }

        /// <summary>
        /// Releases every handle taken so far, including those already evicted from the cache.
        /// </summary>
        public void Clear()
        {
            loaded.Clear();
            while (handles.Count > 0)
            {
                handles.Dequeue().Release();
            }
        }
    }
}
