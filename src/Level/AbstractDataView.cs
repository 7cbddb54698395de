/*
 * Base for views that show one pooled item per data entry under this transform and give each item
 * its data and icon sprite. Subclasses call Spawn from UpdateView, and on disable every spawned
 * item is deactivated and the list cleared.
 */
using Features.Modules;
using Features.Spawner;
using System.Collections.Generic;
using UnityEngine;

namespace Features.Level
{
    public abstract class AbstractDataView<T> : ModuleProvider<Player.PlayerModule> where T : AbstractData
    {
        [SerializeField] private GameObject itemView;

        private readonly List<GameObject> spawned = new List<GameObject>();

        private StackPool pool;

        private LevelModule levelModule;

        /// <summary>
        /// Pool and level module are set up when the module is initialised, before any Spawn.
        /// </summary>
        protected override void OnModuleInited()
        {
            pool = new StackPool(itemView, transform);
            levelModule = GameManager.Get<LevelModule>();
        }

        /// <summary>
        /// The default expects the item to carry an AbstractHintView&lt;T&gt;; the icon is looked
        /// up in LevelModule by data.Icon.
        /// </summary>
        protected virtual void OnSpawn(T data, GameObject item) => item.GetComponent<AbstractHintView<T>>().Init(data, levelModule.GetSprite(data.Icon));

        protected virtual void Spawn(T data)
        {
            var item = pool.Spawn();
            OnSpawn(data, item);
            spawned.Add(item);
        }

        private void OnDisable()
        {
            spawned.ForEach(s => s.SetActive(false));
            spawned.Clear();
        }
    }
}
