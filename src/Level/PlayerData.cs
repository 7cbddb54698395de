/*
 * Serializable save record of a run: mode flags, owned item ids, banned trait ids, day index,
 * health and rolls with their maxima, chosen mutation, wins, and the last level with its result.
 * The constructor starts a run with item 0 owned and with health and rolls at their maximum of 3.
 * IsLastWin starts true, which LevelModule reads as a won previous day, so the win reward is
 * granted on the first day.
 */
using Features.Save;
using System;
using System.Collections.Generic;

namespace Features.Level
{
    [Serializable]
    public class PlayerData 
    {
        public bool StoryMode;
        public List<int> Items;
        public List<int> BannedTraits;
        public int DayId;
        public int Health;
        public int MaxHealth;
        public int Rolls;
        public int MaxRolls;
        public int MutationId;
        public int Wins;
        public bool IsHardMode;
        public LevelData Last;
        public bool IsLastWin;
        
        public PlayerData(bool storyMode, bool isHardMode)
        {
            Items = new List<int>() { 0 };
            BannedTraits = new List<int>();
            MaxHealth = 3;
            MaxRolls = 3;
            StoryMode = storyMode;
            IsHardMode = isHardMode;
            Health = MaxHealth;
            Rolls = MaxRolls;
            IsLastWin = true;
        }

    }
}
