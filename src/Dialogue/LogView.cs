/*
 * Shows the localization module's dialogue log in a TextMeshPro label, refreshed whenever the
 * module view updates.
 */
using Features.Localization;
using Features.Modules;
using TMPro;
using UnityEngine;

namespace Features.Dialogue
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LogView : ModuleProvider<LocModule>
    {
        private TextMeshProUGUI textView;

        private void Awake() => textView = GetComponent<TextMeshProUGUI>();

        protected override void UpdateView()
        {
            textView.text = module.LogText.ToString();
        }
    }
}
