/*
 * Shows the player module's roll count as text such as "2 x". UpdateView subscribes to roll
 * changes and draws the current value, and OnDisable unsubscribes.
 */
using Features.Modules;
using TMPro;
using UnityEngine;

namespace Features.Player
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public sealed class RollsView : ModuleProvider<PlayerModule>
    {
        private TextMeshProUGUI text;

        private void Awake() => text = GetComponent<TextMeshProUGUI>();

        protected override void UpdateView()
        {
            module.OnRollChange += OnChange;

            OnChange();
        }

        private void OnChange() => text.text = string.Format("{0} x", module.Rolls);

        private void OnDisable() => module.OnRollChange -= OnChange;
    }
}
