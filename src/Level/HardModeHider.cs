/*
 * Once the save module is ready, deactivates target in hard mode and activates it otherwise.
 */
using Features.Modules;
using Features.Save;
using UnityEngine;

namespace Features.Level
{
    public sealed class HardModeHider : ModuleProvider<SaveModule>
    {
        [SerializeField] private GameObject target;
        protected override void OnModuleInited() => target.SetActive(!module.Data.IsHardMode);
    }
}
