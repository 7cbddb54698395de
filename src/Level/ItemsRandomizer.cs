/*
 * Offers two different random items from the player's items on two cards. UpdateView redraws only
 * when the module's DayId differs from the stored day, so reopening the view on the same day keeps
 * the offer. UpdateOffer can also be called directly to reroll.
 */
using Features.Modules;
using UnityEngine;

namespace Features.Level
{
    public sealed class ItemsRandomizer : ModuleProvider<LevelModule>
    {
        [SerializeField] private ItemCardView first;
        [SerializeField] private ItemCardView second;
        private int dayId = -1;

        protected override void UpdateView()
        {
            if (dayId != module.DayId) {
                UpdateOffer();
                dayId = module.DayId;
            }
        }

        public void UpdateOffer()
        {
            ItemData one = module.GetRndItem();
            ItemData two = one;
            // Redraws until the second item is a different object, so the player needs at least
            // two items for the loop to end.
            while (two == one) {
                two = module.GetRndItem();
            }

            first.Init(one, 0); second.Init(two, 1);
        }
    }
}
