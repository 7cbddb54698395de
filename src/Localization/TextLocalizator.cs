/*
 * Gathers every LocalizedTextView under this object once in Awake. When UpdateView runs, it fills
 * each view with the LocModule string for its key and fills them again whenever OnKeyChange fires.
 */
using System.Collections.Generic;
using System.Linq;
using Features.Modules;

namespace Features.Localization
{    
    public sealed class TextLocalizator : ModuleProvider<LocModule>
    {
        private List<LocalizedTextView> views;
        
        private void Awake()
        {
            views = GetComponentsInChildren<LocalizedTextView>().ToList();
        }

        protected override void UpdateView()
        {
            // The subscription comes before the first fill, and OnDisable removes it.
            module.OnKeyChange += UpdateViews;
            UpdateViews();
        }
        
        private void UpdateViews()
        {
            views.ForEach(UpdateText);
        }

        private void UpdateText(LocalizedTextView item)
        {
            item.SetText(module.GetLocalizedValue(item.Key));
        }

        private void OnDisable()
        {
            // module can be null here, so the unsubscription is guarded.
            if (module != null)
            {
                module.OnKeyChange -= UpdateViews;
            }
        }
    }
}
