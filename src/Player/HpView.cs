/*
 * Shows the player module's health as text such as "3 x". UpdateView subscribes to health changes
 * and draws the current value, and OnDisable drops the subscription.
 */
using Features.Modules;
using TMPro;
using UnityEngine;

namespace Features.Player
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public sealed class HpView : ModuleProvider<PlayerModule>
    {
        private TextMeshProUGUI text;

        private void Awake() => text = GetComponent<TextMeshProUGUI>();

        protected override void UpdateView()
        {
            module.OnHpChange += OnChange;

            OnChange();
        }

        private void OnChange() => text.text = string.Format("{0} x", module.Health);

        private void OnDisable() => module.OnHpChange -= OnChange;
    }
}
