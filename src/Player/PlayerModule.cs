using System;
using System.Collections.Generic;
using Features.Level;
using Features.Modules;
using Features.Save;
using UnityEngine;

namespace Features.Player
{
    /// <summary>
    /// The player of the current run: items, known bans, health, rolls and form. Built from the
    /// save when the level has loaded, and written back into it on every save.
    /// </summary>
    public sealed class PlayerModule : AbstractModule, ISave
    {
        public event Action OnHpChange = () => { };
        public event Action OnRollChange = () => { };
        public event Action OnMutationChange = () => { };

        private SaveModule saveModule;
        private int health;
        private int rolls;

        public List<ItemData> Items { get; } = new List<ItemData>();
        /// <summary>
        /// The traits the player knows to be banned, each once.
        /// </summary>
        public List<TraitData> BanTraits { get; } = new List<TraitData>();
        public MutationData Mutation { get; private set; }

        /// <summary>
        /// Kept within 0..MaxHealth of the save. Observers are notified only on change.
        /// </summary>
        public int Health
        {
            get => health;
            set
            {
                if (Change(ref health, value, saveModule.Data.MaxHealth))
                {
                    OnHpChange();
                }
            }
        }

        /// <summary>
        /// Kept within 0..MaxRolls of the save. Observers are notified only on change.
        /// </summary>
        public int Rolls
        {
            get => rolls;
            set
            {
                if (Change(ref rolls, value, saveModule.Data.MaxRolls))
                {
                    OnRollChange();
                }
            }
        }

        /// <summary>
        /// Sets the field to the value kept within 0..max and tells whether it changed.
        /// </summary>
        private static bool Change(ref int field, int value, int max)
        {
            value = Mathf.Clamp(value, 0, max);
            if (field == value)
            {
                return false;
            }
            field = value;
            return true;
        }

        protected override void CreateModule()
        {
            saveModule = world.GetModule<SaveModule>();
        }

        public bool Contains(ItemData item) => Items.Contains(item);

        public void AddItem(ItemData item) => Items.Add(item);

        public void AddBanItem(TraitData trait)
        {
            if (!BanTraits.Contains(trait))
            {
                BanTraits.Add(trait);
            }
        }

        public void SetMutation(MutationData mutation)
        {
            Mutation = mutation;
            OnMutationChange();
        }

        /// <summary>
        /// Restores the saved run through the level's data, then joins the save observers.
        /// </summary>
        public void OnLevelLoad(LevelModule level)
        {
            PlayerData data = saveModule.Data;
            data.Items.ForEach(id => Items.Add(level.Items[id]));
            data.BannedTraits.ForEach(id => AddBanItem(level.Traits[id]));
            health = data.Health;
            rolls = data.Rolls;
            Mutation = level.Mutations[data.MutationId];
            saveModule.AddObserver(this);
            Loaded = true;
        }

        public void Save()
        {
            saveModule.Data.Health = health;
            saveModule.Data.Rolls = rolls;
            saveModule.Data.MutationId = Mutation.Id;
        }
    }
}
