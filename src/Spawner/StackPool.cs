using System.Collections.Generic;
using UnityEngine;

namespace Features.Spawner
{
    /// <summary>
    /// A pool that starts empty and grows as needed, its copies stacking up under parent.
    /// </summary>
    public class StackPool : Pool
    {
        public StackPool(GameObject prefab, Transform parent)
            : base(prefab, parent, 0, new List<GameObject>(), false)
        {
        }
    }
}
