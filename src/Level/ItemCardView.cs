/*
 * One offered item card that shows the item's icon and one selector for each of its
 * characteristics. Init deactivates the previous selectors, preselects the item's first
 * characteristic in LevelModule for slot i, then spawns a CharacteristicSelector for each
 * characteristic id. ItemsRandomizer passes slot 0 or 1, which decides whether LevelModule sets
 * the first or the second characteristic.
 */
using Features.Modules;
using Features.Spawner;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Level
{
    public sealed class ItemCardView : ModuleProvider<LevelModule>
    {
        private readonly Stack<GameObject> spawned = new Stack<GameObject>();
        [SerializeField] private Image image;
        [SerializeField] private Transform parent;
        [SerializeField] private GameObject prefab;
        private StackPool pool;

        private void Awake()
        {
            pool = new StackPool(prefab, parent);
        }

        public void Init(ItemData data, int i)
        {
            while (spawned.Count > 0)
            {
                spawned.Pop().SetActive(false);
            }

            image.sprite = module.GetSprite(data.Icon);
            // Requires at least one characteristic; an empty list throws here.
            module.SelectCharacteristic(data.Characteristics[0], i);
            foreach (int c in data.Characteristics)
            {
                GameObject spawn = pool.Spawn();
                CharacteristicData character = module.Characteristics[c];
                spawn.GetComponent<CharacteristicSelector>().Init(character.Name, module.GetSprite(character.Icon), c, i);
                spawned.Push(spawn);
            }
        }
    }
}
