/*
 * Spawns one hint item per banned trait in the player module each time the view updates.
 */
using Features.Modules;
using UnityEngine;

namespace Features.Level
{
    public class BanTraitsView : AbstractDataView<AbstractTraitData>
    {
        protected override void UpdateView()
        {
            foreach (var trait in module.BanTraits)
            {
                Spawn(trait);
            }
        }
    }
}
