/*
 * Loads prefabs through Addressables by key, instantiates one copy under parent, and caches that
 * copy's T component per key, so later requests return the same instance. Keys are recorded in
 * load order; once more than capacity are recorded, the oldest half leave the cache before the
 * next load. Clear empties the cache and releases the held handles.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Features.Loading
{
    public class ObjectLoader<T> where T : Component
    {
        protected int maxCapacity;
        protected Transform parent;
        protected Dictionary<string, T> loaded = new Dictionary<string, T>();
        /// <summary>
        /// Keys in load order, oldest first.
        /// </summary>
        protected Queue<string> last = new Queue<string>();
        /// <summary>
        /// Handles kept so Clear can release them.
        /// </summary>
        protected Queue<AsyncOperationHandle<GameObject>> handles = new Queue<AsyncOperationHandle<GameObject>>();

        public ObjectLoader(int capacity = 50, Transform parent = null)
        {
            this.parent = parent;
            maxCapacity = capacity;
        }

        public bool Contains(string key) => loaded.ContainsKey(key);

        public virtual async Task<T> GetAsset (string assetKey)
        {
            if (!loaded.ContainsKey(assetKey))
            {
                loaded.Add(assetKey, await Load(assetKey));
            }

            return loaded[assetKey];
        }

        protected virtual async Task<T> Load (string assetKey)
        {
            
            // Example: with capacity 10, the 11th recorded key triggers removal of the 5 oldest,
            // leaving 6 before the new key is added.
            if(last.Count > maxCapacity)
			{
                var count = maxCapacity / 2;
                for (var i = 0; i < count; i++)
                {
                    loaded.Remove(last.Dequeue());
                }
            }

            var handle = Addressables.LoadAssetAsync<GameObject>(assetKey);
            // Instantiated under parent, or at the scene root when parent is null.
            var data = Object.Instantiate(await handle.Task, parent);
            handles.Enqueue(handle);
            last.Enqueue(assetKey);

            // Looks only on the root of the instance; the result is null if the prefab root has no
            // T.
            return data.GetComponent<T>();
        }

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
