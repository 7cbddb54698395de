/*
 * Contract for object pools: Spawn hands out a GameObject and ReturnToPool takes one back.
 */
using UnityEngine;

namespace Features.Spawner
{
    public interface IPool
    {
        public GameObject Spawn();

        public void ReturnToPool(GameObject item);
    }
}
