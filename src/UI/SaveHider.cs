/*
 * Shows the show object when the save module has data and hides it when Data is null.
 */
using Features.Modules;
using Features.Save;
using UnityEngine;

namespace Features.UI
{
    public class SaveHider : ModuleProvider<SaveModule>
    {
        [SerializeField] private GameObject show;

        protected override void UpdateView()
        {
            show.SetActive(module.Data != null);
        }
    }
}
