/*
 * Rerolls the two item offers, paying with a roll while any remain and with one health otherwise.
 * UpdateView subscribes to health and roll changes and refreshes at once; OnDisable unsubscribes.
 * UpdateIcon shows which resource the next reroll costs. Example: with 0 rolls and 2 health, a
 * click drops health to 1, and the next UpdateIcon disables the button.
 */
using Features.Modules;
using Features.Player;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Level
{
    public sealed class RerollBtn : ProvidedButton<PlayerModule>
    {
        [SerializeField] private Sprite hpIcon;
        [SerializeField] private Sprite rollsIcon;
        [SerializeField] private Image image;
        [SerializeField] private ItemsRandomizer itemsRandomizer;

        protected override void UpdateView()
        {
            base.UpdateView();
            module.OnHpChange += UpdateIcon;
            module.OnRollChange += UpdateIcon;
            UpdateIcon();
        }

        private void UpdateIcon()
        {
            image.sprite = module.Rolls > 0 ? rollsIcon : hpIcon;
            // Disabled when a reroll would be paid with the last health, so health never reaches 0.
            button.enabled = module.Rolls > 0 || module.Health > 1;
        }

        protected override void OnClick()
        {
            if (module.Rolls > 0) {
                module.Rolls--;
            } else {
                module.Health--;
            }
            // The new offer is drawn from the current Random state.
            itemsRandomizer.UpdateOffer();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            module.OnHpChange -= UpdateIcon;
            module.OnRollChange -= UpdateIcon;
        }
    }
}
