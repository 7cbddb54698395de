/*
 * Checks the rules of the level, player and save modules by calling them directly, once a day has
 * been reached with the same commands the gameplay tests use. StartDay brings a mode to day one
 * and returns the level module. Bans drains its queue of banned traits, and Hunt chooses a
 * characteristic pair, sets the form and runs the hunt. Restart reuses the PlayerPrefs file, so a
 * fresh application reads back what the last one saved.
 */
using System.Collections.Generic;
using System.Linq;
using Features.Level;
using Features.Localization;
using Features.Modules;
using Features.Player;
using Features.Save;
using Xunit;

namespace Features.Tests
{
    public class LevelRulesTests : Game
    {
        private LevelModule StartDay(string mode)
        {
            Run("wait 1", "click Start", "wait 1", "click " + mode, "wait 7", "click Skip", "wait 1");
            return GameManager.Get<LevelModule>();
        }

        private static List<int> Bans(LevelModule level)
        {
            var bans = new List<int>();
            // Each call yields the next banned trait, and a null result ends the list, so the ids
            // keep the order the level hands them out.
            for (var trait = level.GetBanItem(); trait != null; trait = level.GetBanItem())
            {
                bans.Add(trait.Id);
            }
            return bans;
        }

        private static void Hunt(LevelModule level, int first, int second)
        {
            // Slots 0 and 1 take one characteristic each. SetMutation picks the form, LoadLevel
            // runs the hunt, and the wait lets the result settle.
            level.SelectCharacteristic(first, 0);
            level.SelectCharacteristic(second, 1);
            level.SetMutation();
            level.LoadLevel();
            Run("wait 1");
        }

        [Fact]
        public void EndlessDayKeepsItsClockSeedWhenContinued()
        {
            var bans = Bans(StartDay("Endless"));
            var seed = GameManager.Get<SaveModule>().Data.Last.Seed;
            // An endless day's seed is not -1, and the day bans at least one trait.
            Assert.NotEqual(-1, seed);
            Assert.NotEmpty(bans);

            Restart();
            Run("wait 1", "click Start", "wait 1", "click Continue", "wait 7");

            // Continuing the saved day restores the same seed, which yields the same bans in the
            // same order.
            Assert.Equal(seed, GameManager.Get<LevelModule>().Current.Seed);
            Assert.Equal(bans, Bans(GameManager.Get<LevelModule>()));
        }

        [Fact]
        public void FirstFormHoldingBothCharacteristicsIsChosenInEitherOrder()
        {
            var level = StartDay("Story");
            var player = GameManager.Get<PlayerModule>();

            // Characteristics 1 and 0, given in reversed slots, still pick form 1. Changing slot 1
            // to 2 then picks form 4.
            level.SelectCharacteristic(1, 0);
            level.SelectCharacteristic(0, 1);
            level.SetMutation();
            Assert.Equal(1, player.Mutation.Id);

            level.SelectCharacteristic(2, 1);
            level.SetMutation();
            Assert.Equal(4, player.Mutation.Id);
        }

        [Fact]
        public void HuntIsLostByABannedTraitAndOnlyAWinRewardsTheNextHardDay()
        {
            var level = StartDay("StoryHard");
            var player = GameManager.Get<PlayerModule>();
            var loc = GameManager.Get<LocModule>();
            Assert.Equal(2, player.Items.Count);

            // The pair 4 and 5 hits a ban, so the hunt is lost and lose0 is queued. With rolls
            // zeroed, the next hard day then adds neither an item nor a roll.
            Hunt(level, 4, 5);
            Assert.Equal("lose0", loc.NextDialogue);
            player.Rolls = 0;
            level.NextDay();
            Run("wait 1");
            Assert.Equal((2, 0), (player.Items.Count, player.Rolls));

            Hunt(level, 0, 1);
            Assert.Equal("win0", loc.NextDialogue);
            level.NextDay();
            Run("wait 1");
            // A won hard day adds one item, taking 2 to 3, and one roll.
            Assert.Equal((3, 1), (player.Items.Count, player.Rolls));
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void RewardsStopWhenEveryItemIsOwned()
        {
            var level = StartDay("Story");
            var player = GameManager.Get<PlayerModule>();
            Assert.Equal(3, player.Items.Count);

            Hunt(level, 2, 3);
            level.NextDay();
            Run("wait 1");
            Hunt(level, 0, 1);
            level.NextDay();
            Run("wait 1");

            // Two rewarded days take the 3 starting items to all 5 ids. Rewards stop there, and
            // the save holds the same set.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, player.Items.Select(i => i.Id).OrderBy(i => i));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, GameManager.Get<SaveModule>().Data.Items.OrderBy(i => i));
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void EndlessRunGoesOnPastTheLastStoryDay()
        {
            var level = StartDay("Endless");
            // Eight NextDay calls take an endless run to day id 8 with no ending cutscene.
            for (var day = 1; day <= 8; day++)
            {
                level.NextDay();
                Run("wait 1");
            }

            Assert.Equal(8, GameManager.Get<SaveModule>().Data.DayId);
            Assert.DoesNotContain("Cutscene/Skip", Look());
        }

        [Fact]
        public void RunIsSavedToPrefsAndReadBack()
        {
            var level = StartDay("Story");
            var player = GameManager.Get<PlayerModule>();
            player.Health = 1;
            player.Rolls = 0;
            level.SelectCharacteristic(2, 0);
            level.SelectCharacteristic(3, 1);
            level.SetMutation();
            GameManager.Get<SaveModule>().Save();

            Restart();
            Run("wait 1");

            var data = GameManager.Get<SaveModule>().Data;
            // Health 1, rolls 0, the form from characteristics 2 and 3, and the 3 starting items
            // are all read back after the restart.
            Assert.Equal((1, 0, 2, 3), (data.Health, data.Rolls, data.MutationId, data.Items.Count));
            Assert.Equal((true, false, 11), (data.StoryMode, data.IsHardMode, data.Last.Seed));
        }

        [Fact]
        public void HealthAndRollsStayWithinTheirBoundsAndSignalOnlyChanges()
        {
            StartDay("Story");
            var player = GameManager.Get<PlayerModule>();
            var changes = 0;
            player.OnHpChange += () => changes++;

            // Health is already 3, so adding 3 changes nothing and fires nothing. Setting -2
            // clamps health to 0, rolls set to 9 clamp to 3, and exactly one change is counted in
            // all. Rolls set to -1 clamp to 0.
            player.Health += 3;
            Assert.Equal((3, 0), (player.Health, changes));
            player.Health = -2;
            player.Rolls = 9;
            Assert.Equal((0, 3, 1), (player.Health, player.Rolls, changes));
            player.Rolls = -1;
            Assert.Equal(0, player.Rolls);
        }
    }
}
