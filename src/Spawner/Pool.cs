using System.Collections.Generic;
using UnityEngine;

namespace Features.Spawner
{
    /// <summary>
    /// Hands out the first inactive object of its list, or a new copy of the prefab made under
    /// parent. An object goes back to the pool by being deactivated.
    /// </summary>
    public class Pool : IPool
    {
        private readonly GameObject prefab;
        private readonly Transform parent;
        private readonly List<GameObject> pooled;
        private readonly bool fixedSize;

        /// <param name="count">Copies made at once, inactive, on top of the pooled objects.</param>
        /// <param name="pooled">Objects the pool starts with. New copies are added to it.</param>
        /// <param name="fixedSize">When true the pool never grows: Spawn returns null while every
        /// object is in use.</param>
        public Pool(GameObject prefab, Transform parent, int count, List<GameObject> pooled, bool fixedSize)
        {
            this.prefab = prefab;
            this.parent = parent;
            this.pooled = pooled;
            this.fixedSize = fixedSize;
            for (int i = 0; i < count; i++)
            {
                ReturnToPool(Create());
            }
        }

        public GameObject Spawn()
        {
            GameObject item = pooled.Find(o => !o.activeSelf);
            if (item == null)
            {
                if (fixedSize)
                {
                    return null;
                }
                item = Create();
            }
            item.SetActive(true);
            return item;
        }

        public void ReturnToPool(GameObject item)
        {
            item.SetActive(false);
        }

        private GameObject Create()
        {
            GameObject item = Object.Instantiate(prefab, parent);
            pooled.Add(item);
            return item;
        }
    }
}
