/*
 * End-to-end checks of the game, driven through the text command interface. Each test starts from
 * the fresh application that the Game base builds, then issues click, wait, hover, press and set
 * commands through Run. It asserts on the Look dump of shown objects, on Out for logged sounds and
 * prints, and on module state fetched with GameManager.Get. The helpers chain the usual route of a
 * day: NewGame reaches the day transition, ToOverlay goes through the newspaper dialogue to the
 * item offer, and HuntAndNextDay reaches the next transition. Later tests depend on the exact
 * command order those helpers issue, and most end by requiring Err to be empty.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Features.Audio;
using Features.Dialogue;
using Features.Level;
using Features.Localization;
using Features.Modules;
using Features.Player;
using Features.Save;
using Features.UI;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Features.Tests
{
    public class GameplayTests : Game
    {
        [Fact]
        public void StartShowsTitleWithMenuMusicAndStartOpensTheMenu()
        {
            // Two seconds of simulated time let the title appear and the audio module finish
            // loading before anything is checked.
            Run("wait 2");
            Assert.True(GameManager.Get<AudioModule>().Loaded);
            Assert.Contains("StartCutscene/Start: button on", Look());
            Assert.Contains("music: Menu", Look());

            Run("click Start", "wait 1");

            Assert.Contains("Menu/Buttons/Story: button on", Look());
            Assert.DoesNotContain("StartCutscene/Start", Look());
            // Err receives the engine's error output for the whole run, so an empty string means
            // nothing was logged as an error.
            Assert.Equal("", Err.ToString());
        }

        // Title → new game in that mode → cutscene skipped: day one's transition is shown.
        private static void NewGame(string mode = "Story") =>
            Run("wait 1", "click Start", "click " + mode, "wait 8", "click Skip", "wait 1");

        /// <summary>
        /// Each step clicks the dialogue's advance control and waits 3 seconds. In these tests that
        /// is long enough for the next line to be fully shown, so Advance(2) moves two lines on.
        /// The caller must already be inside a dialogue.
        /// </summary>
        private static void Advance(int times)
        {
            for (var i = 0; i < times; i++)
            {
                Run("click Dialogue/Advance", "wait 3");
            }
        }

        // From the transition through the newspaper and its dialogue to the item offer; link clicks the first ban.
        private static void ToOverlay(bool link = false)
        {
            // After the skip and the wait, the newspaper is up with its dialogue open, and one
            // Advance reaches the line that names the day's ban.
            Run("click Transition/Skip", "wait 3");
            Advance(1);
            if (link)
            {
                // The number after Line is a character index into the shown line. Index 40 falls
                // inside the story ban's link, so the click adds that ban to the player.
                Run("hover Line 40", "click Line");
            }
            // Two more advances end the newspaper dialogue, which must be closed before its
            // Continue button leads to the offer.
            Advance(2);
            Run("click Continue", "wait 1");
        }

        /// <summary>
        /// Starting from the overlay, this runs the hunt, passes the two lines of its result
        /// dialogue and presses NextDay, landing on the next day's transition.
        /// </summary>
        private static void HuntAndNextDay()
        {
            Run("click Hunt", "wait 3");
            Advance(2);
            Run("click NextDay", "wait 1");
        }

        /// <summary>
        /// The path is looked up again on every use, so the property always reads the dialogue line
        /// object that is shown now.
        /// </summary>
        private static TMP_Text Line => Commands.Find("Dialogue/Box/Line").GetComponent<TMP_Text>();

        /// <summary>
        /// Escaping keeps the part literal, so slashes and any regex symbols match as written. For
        /// example, Count("a/b a/b", "a/b") returns 2.
        /// </summary>
        private static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void NewEndlessGameIsSavedAndLoadsTheGameSceneWithTheOpeningCutscene()
        {
            Run("wait 1", "click Start", "click Endless", "wait 0.5");
            Assert.Contains("Loading/Screen/Label", Look());
            Assert.False(GameManager.Get<SaveModule>().Data.StoryMode);
            // Half a second into loading, the Endless choice is already in the save data and
            // written to PlayerPrefs as JSON with StoryMode false.
            Assert.Contains("\"StoryMode\":false", PlayerPrefs.GetString("PlayerData"));

            // Eight more seconds let loading finish and the Game scene start its opening cutscene
            // with game music.
            Run("wait 8");

            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Contains("StartCutscene/Picture: sprite cutscene", Look());
            Assert.Contains("Cutscene/Skip: button on", Look());
            Assert.Contains("music: Game", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void ContinueReplaysTheSavedDayWithTheSameBansThenPlaysTheNextStoryDay()
        {
            Run("wait 1", "click Start", "wait 1");
            // No save exists before any game is started, so the menu offers no Continue.
            Assert.DoesNotContain("Continue", Look());
            Run("click Story", "wait 8", "click Skip", "wait 1");
            // Restart keeps the same PlayerPrefs file, so the save written when the story game
            // started is still there for the new application.
            Restart();
            Run("wait 1", "click Start", "wait 1", "click Continue", "wait 8");
            Assert.Contains("Transition/Day: \"День 1\"", Look());

            Run("click Transition/Skip", "wait 3");
            Advance(1);
            Assert.Contains("Line: \"Сегодня запрещено: медленная походка запомнить\"", Look());
            Advance(2);
            Run("click Continue", "wait 1");
            HuntAndNextDay();
            Run("click Transition/Skip", "wait 3");

            Assert.Contains("Newspaper/Day: \"День 2\"", Look());
            Assert.Contains("Line: \"Второй выпуск. Охотники точат копья.\"", Look());
            // Day two's level carries seed 12, while day one is saved with seed 11 in the
            // day-start test, so the continued run moved on by one day.
            Assert.Equal(12, GameManager.Get<LevelModule>().Current.Seed);
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void LoadingScreenFillsItsBarFadesInAndOutAndFreezesGameTime()
        {
            Run("wait 1", "click Start", "click Story", "wait 1");
            var screen = Commands.Find("Loading/Screen");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(1f, screen.GetComponent<CanvasGroup>().alpha);
            // The bar's fill is read early so that the next check can show it grew by more than
            // 0.3 within two seconds while game time stayed frozen.
            var early = Commands.Find("Loading/Screen/Bar").GetComponent<Image>().fillAmount;

            Run("wait 2");
            Assert.True(Commands.Find("Loading/Screen/Bar").GetComponent<Image>().fillAmount > early + 0.3f);
            Assert.Equal(0f, Time.timeScale);

            Run("wait 4");
            // The screen object was kept from before, so its alpha can still be read once Look no
            // longer lists it. It has faded to 0, and time runs again at scale 1.
            Assert.DoesNotContain("Loading/Screen", Look());
            Assert.Equal(0f, screen.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void SkippingTheOpeningCutsceneStartsDayOne()
        {
            Run("wait 1", "click Start", "click Story", "wait 8");
            // While the opening cutscene plays, no level has been started yet.
            Assert.Null(GameManager.Get<LevelModule>().Current);

            Run("click Skip", "wait 1");

            Assert.DoesNotContain("StartCutscene/Picture", Look());
            Assert.Contains("Transition/Day: \"День 1\"", Look());
            // Skipping starts day one, whose level opens with the day0 dialogue.
            Assert.Equal("day0", GameManager.Get<LevelModule>().Current.StartDialogue);
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void DayStartBansATraitOfTheFormGivesRewardsSavesAndShowsTheDayThenTheNewspaper()
        {
            NewGame();
            Assert.Contains("Transition/Day: \"День 1\"", Look());
            // Story mode's day start leaves the player with 3 items, while the hard-mode test sees
            // 2.
            Assert.Equal(3, GameManager.Get<PlayerModule>().Items.Count);
            // Starting the day has already saved it: day id 0 and seed 11 appear in the stored
            // JSON.
            Assert.Contains("\"DayId\":0", PlayerPrefs.GetString("PlayerData"));
            Assert.Contains("\"Seed\":11", PlayerPrefs.GetString("PlayerData"));

            Run("click Transition/Skip", "wait 3");
            Assert.Contains("Newspaper/Day: \"День 1\"", Look());
            Advance(1);
            Assert.Contains("Line: \"Сегодня запрещено: медленная походка запомнить\"", Look());
            Advance(2);

            // Once the last newspaper line is passed, the dialogue is gone and Continue is
            // enabled.
            Assert.DoesNotContain("Dialogue/", Look());
            Assert.Contains("Newspaper/Continue: button on", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void DialogueTypesTagsFinishesOnClickOffersChoicesAndKeepsALog()
        {
            Run("wait 1", "click Start", "wait 1", "click Talk");
            // This polls in 0.02-second steps, at most 100 times (2 seconds of game time), until
            // the typed text equals the first sentence. The checks below therefore see the moment
            // typing ends, not a guessed delay.
            for (var n = 0; n < 100 && Line.GetParsedText() != "Привет, путник! "; n++)
            {
                Run("wait 0.02");
            }
            Assert.Contains("Dialogue/LogButton: button off", Look());
            Assert.Equal(0f, Commands.Find("Dialogue/Typing").GetComponent<Image>().color.a);
            // A further 0.4 seconds add nothing, because the line waits for Advance before going
            // on.
            Run("wait 0.4");
            Assert.Equal("Привет, путник! ", Line.GetParsedText());

            // Advancing appends the next sentence to the same line. With a choice pending, the
            // Advance button is off and the Typing image is fully opaque.
            Run("click Dialogue/Advance", "wait 0.6");
            var choice = Look();
            Assert.Contains("Dialogue/Box/Title: \"Лис\"", choice);
            Assert.Contains("Dialogue/Box/Line: \"Привет, путник! Сыграть тебе песню?\"", choice);
            Assert.Contains("Dialogue/Background: sprite bg_city", choice);
            Assert.Contains("Dialogue/Right: sprite fox", choice);
            Assert.Contains("Choice: \"Нет\" button on", choice);
            Assert.Contains("Dialogue/Advance: button off", choice);
            Assert.Equal(1f, Commands.Find("Dialogue/Typing").GetComponent<Image>().color.a);

            // This clicks the option at index 1. The speaker changes, and the new portrait appears
            // on the left side.
            Run("click Choice 1", "wait 3");
            Assert.Contains("Dialogue/Box/Title: \"Сова\"", Look());
            Assert.Contains("Dialogue/Left: sprite owl", Look());
            Assert.Contains("Dialogue/Box/Line: \"Тогда тишина. До встречи!\"", Look());

            // The log lists earlier lines, each prefixed with its speaker's name and a full stop.
            Run("click LogButton", "wait 0.1");
            Assert.Contains("Лис. Привет, путник! Сыграть тебе песню?", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void ClickingABanLinkInTheNewspaperAddsTheBanToThePlayer()
        {
            NewGame();
            ToOverlay(link: true);

            // Clicking the ban link prints the trait's id to Out and adds that trait to the
            // player's bans, shown as its sprite in the overlay.
            Assert.Contains("ID: 1", Out.ToString());
            Assert.Equal(new[] { 1 }, GameManager.Get<PlayerModule>().BanTraits.Select(t => t.Id));
            Assert.Contains("GameOverlay/Bans/Traits/Trait: sprite trait_slow", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void TheBanLineKeepsItsDescriptionThroughAWaitAndARefocusAndEveryLinkTakesAClick()
        {
            NewGame("StoryHard");
            Run("click Transition/Skip", "wait 3", "click Dialogue/Advance", "wait 1.4");
            var dialogue = Commands.Find("Dialogue");
            // After 1.4 seconds the ban line is only partly typed. The wait tag and the focus
            // toggle below happen mid-typing, and the check after two more seconds shows the full
            // line, description included.
            Assert.StartsWith("Сегодня запрещено: гро", Line.GetParsedText());
            // A wait tag, then a window over the dialogue and back, while the ban is typed.
            dialogue.GetComponent<DialogueController>().Wait(0.1f);
            Run("wait 0.2");
            // Losing and regaining the window's focus while typing leaves the line to finish.
            dialogue.GetComponent<Window>().Focus(false);
            dialogue.GetComponent<Window>().Focus(true);
            Run("wait 2");
            Assert.Contains("Line: \"Сегодня запрещено: громкий рёв запомнить\"", Look());

            // The next line's link is its first again, and then a text with two links.
            Run("hover Line 35", "click Line", "click Dialogue/Advance", "wait 3", "hover Line 28", "click Line", "hover Line 0", "wait 0.1");
            // The text is replaced directly with two links. The first link text is 13 characters
            // long, so index 13 is the space and index 14 starts the second link.
            Line.text = "<link=\"2\">яркая окраска</link> <link=\"3\">резкий запах</link>";
            // Each link needs its own hover and click, so these two clicks add bans 2 and 3.
            Run("hover Line 0", "click Line", "hover Line 14", "click Line");
            // Bans 0 and 1 come from the two hard-mode ban lines clicked before, and 2 and 3 from
            // the two links set by hand.
            Assert.Equal(new[] { 0, 1, 2, 3 }, GameManager.Get<PlayerModule>().BanTraits.Select(t => t.Id));
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void HoveringAnItemOrABanShowsItsHintAfterADelay()
        {
            NewGame();
            ToOverlay(link: true);

            // After 0.2 seconds of hovering, no hint rows are shown yet. By 0.7 seconds the item's
            // hint lists its characteristics.
            Run("hover Inventory/Items/Item", "wait 0.2");
            Assert.DoesNotContain("HintView/Popup/Row", Look());
            Run("wait 0.5");
            var item = Look();
            Assert.Contains("HintView/Popup/Row/Label: \"Рога\"", item);
            Assert.Contains("HintView/Popup/Row/Label: \"Когти\"", item);
            Assert.Contains("HintView/Popup/Row/Label: \"Жабры\"", item);

            // Moving the hover to the ban replaces the item's rows with the trait's own row.
            Run("hover Bans/Traits/Trait", "wait 1");
            Assert.Contains("HintView/Popup/Row/Label: \"Медленный\"", Look());
            Assert.DoesNotContain("Row/Label: \"Рога\"", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void OfferDealsTwoOwnedItemsAndRerollCostsARollThenHealthButNotTheLast()
        {
            NewGame();
            ToOverlay();
            var offer = Look();
            // The text after each card's Item path is compared, so the two cards must show
            // different items.
            Assert.NotEqual(Regex.Match(offer, "Card1/Item: (.*)").Groups[1].Value, Regex.Match(offer, "Card2/Item: (.*)").Groups[1].Value);
            // Each card shows exactly one Option button that is off.
            Assert.Equal(1, Count(offer, "Card1/Options/Option: button off"));
            Assert.Equal(1, Count(offer, "Card2/Options/Option: button off"));

            // Three rerolls use up the 3 rolls. After that the reroll icon switches to the health
            // sprite, and further rerolls take health instead.
            Run("click Reroll", "click Reroll", "click Reroll", "wait 0.1");
            Assert.Contains("GameOverlay/Rolls: \"0 x\"", Look());
            Assert.Contains("Reroll/Icon: sprite hp", Look());
            Run("click Reroll", "click Reroll", "wait 0.1");
            // Two paid rerolls take health from 3 to 1. At 1 the Reroll button turns off, and the
            // next test line shows that clicking it then changes nothing.
            Assert.Contains("GameOverlay/Hp: \"1 x\"", Look());
            Assert.Contains("Offer/Reroll: button off", Look());

            Run("click Reroll", "wait 0.1");
            Assert.Equal(1, GameManager.Get<PlayerModule>().Health);

            // A roll to spend at 1 HP, as a won hard day gives, makes the reroll free again.
            GameManager.Get<PlayerModule>().Rolls = 1;
            // The 0.1-second wait lets the offer refresh its button after Rolls was set directly
            // on the module.
            Run("wait 0.1");
            Assert.Contains("Offer/Reroll: button on", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void ConfirmTurnsTheChosenPairIntoAFormAndChangesTheSkin()
        {
            NewGame();
            ToOverlay();

            // This picks card 1's first option and confirms. The regex then requires the line
            // after that Option in the dump to contain char_fur, and the chosen form has id 3.
            Run("click Card1/Options/Option", "click Confirm", "wait 0.1");

            Assert.Matches("Card1/Options/Option: button off\n.*char_fur", Look());
            Assert.Contains("GameOverlay/Player: sprite skin_beast", Look());
            Assert.Equal(3, GameManager.Get<PlayerModule>().Mutation.Id);
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void HuntWithoutBannedTraitsWinsAndShowsTheResultWithTheWinDialogue()
        {
            NewGame();
            // Continue while the newspaper's dialogue is still typing closes it mid-line.
            Run("click Transition/Skip", "wait 3", "click Dialogue/Advance", "wait 0.1", "click Continue", "wait 1");
            // Two rerolls and a Confirm with no option clicked leave the player with the bird
            // skin.
            Run("click Reroll", "click Reroll", "click Confirm", "wait 0.1");
            Assert.Contains("GameOverlay/Player: sprite skin_bird", Look());

            // The sound logged as Gay is absent after 0.2 seconds and present once 3 seconds have
            // passed, so it plays only when the hunt ends.
            Run("click Hunt", "wait 0.2");
            Assert.DoesNotContain("sound: Gay", Out.ToString());
            Run("wait 2.8");
            Assert.Contains("sound: Gay", Out.ToString());
            Assert.Contains("Result/Title: \"Охота окончена\"", Look());
            Assert.Contains("Dialogue/Box/Line: \"Охота удалась! Никто тебя не узнал.\"", Look());

            // Two advances end the win dialogue and leave NextDay enabled.
            Advance(2);
            Assert.DoesNotContain("Dialogue/", Look());
            Assert.Contains("Result/NextDay: button on", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void NextDayGoesOnAndAfterTheLastStoryDayTheEndingLeadsToTheMenu()
        {
            NewGame();
            ToOverlay();
            HuntAndNextDay();
            Assert.Contains("Transition/Day: \"День 2\"", Look());

            // Days 2 to 8 are played the same way. After day 8, NextDay leads to the ending
            // cutscene instead of a transition.
            for (var day = 2; day <= 8; day++)
            {
                ToOverlay();
                HuntAndNextDay();
            }
            Assert.Contains("Cutscene/Skip: button on", Look());

            // Skipping the ending and waiting for the load returns to the Menu scene and its
            // title.
            Run("click Skip", "wait 8");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Contains("StartCutscene/Start: button on", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void VolumeSlidersSetTheMixerInDecibelsAreSavedOnQuitAndPlayMusicResumes()
        {
            Run("wait 1", "click Start", "wait 1", "click Settings", "wait 1");
            // Each set command gives a slider its value. PlayMusic starts the menu music at the
            // music slider's volume.
            Run("set Master 0.5", "set Music 0.8", "set Sfx 0", "click PlayMusic", "wait 1");
            var mixer = Addressables.LoadAssetAsync<AudioMixer>("Assets/Features/Audio/Mixer.mixer").WaitForCompletion();
            mixer.GetFloat("masterVolume", out var master);
            mixer.GetFloat("sfxVolume", out var sfx);
            // A value of -6.02 dB equals 20·log10(0.5). A slider at 0 gives the -80 dB floor
            // rather than negative infinity.
            Assert.Equal(-6.02f, master, 2);
            Assert.Equal(-80f, sfx);
            Assert.Contains("music: Menu volume 0.8", Look());

            // Restart stands for quitting. The sliders come back with the values saved to
            // PlayerPrefs.
            Restart();
            Run("wait 1", "click Start", "wait 1", "click Settings", "wait 1");

            Assert.Contains("Settings/Master: slider 0.5", Look());
            Assert.Contains("Settings/Music: slider 0.8", Look());
            Assert.Contains("Settings/Sfx: slider 0", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void SettingTheLanguageRelocalizesShownTextsAndIsSavedOnQuit()
        {
            Run("wait 1", "click Start", "wait 1");

            // The language key is set directly on the module, and 0.1 seconds later shown labels,
            // including those on tutorial pages, use English.
            GameManager.Get<LocModule>().Key = Language.English;
            Run("wait 0.1");
            Assert.Contains("Menu/Buttons/Story/Label: \"Story\"", Look());
            Assert.Contains("Menu/Tutorial/Page1/Next/Label: \"Next\"", Look());

            // After a restart the title is already in English, so the choice was saved.
            Restart();
            Run("wait 1");
            Assert.Contains("StartCutscene/Title: \"Shapeshifter\"", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void TutorialShowsOnFirstRunPageByPageIsMarkedSeenAndOpensAgainFromHowToPlay()
        {
            Run("wait 1", "click Start", "wait 1");
            // On a first run the tutorial is open and the HowTo button carries a badge.
            Assert.Contains("Menu/Buttons/HowTo/Badge", Look());
            Run("click Page1/Next", "wait 1");
            Assert.Contains("Menu/Tutorial/Page2/Text", Look());
            Run("click Page2/Next", "wait 1", "click Page3/Done", "wait 1");
            Assert.DoesNotContain("Menu/Tutorial", Look());
            // Finishing the last page closes the tutorial and removes the badge.
            Assert.DoesNotContain("Badge", Look());

            Restart();
            Run("wait 1", "click Start", "wait 1");
            // The seen mark survives the restart, so the tutorial no longer opens on its own,
            // while HowTo opens it again at page 1.
            Assert.DoesNotContain("Menu/Tutorial", Look());
            Run("click HowTo", "wait 1");
            Assert.Contains("Menu/Tutorial/Page1/Text", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void ButtonsClickAndDialogueTagsPlaySoundsMusicAndColour()
        {
            Run("wait 1", "click Start", "wait 1");
            // The Start click alone has already logged a click sound.
            Assert.Contains("sound: Click", Out.ToString());
            // Choice 0 in the menu dialogue carries tags that play a sound, switch the music, fire
            // the shake trigger and colour the next line red.
            Run("click Talk", "wait 3", "click Choice 0", "wait 3");

            Assert.Contains("sound: Fart", Out.ToString());
            Assert.Contains("music: Game", Look());
            Assert.Equal("shake", Commands.Find("Dialogue").GetComponent<Animator>().LastTrigger());
            Assert.Contains("<color=red>Вот это ритм!", Line.text);
            Run("click Dialogue/Advance", "wait 1");
            Assert.DoesNotContain("Dialogue/", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void InputHintFollowsTheLastKeyboardOrGamepadPressButNotTheMouse()
        {
            Run("wait 1", "click Start", "wait 1");
            // No input hint is shown until a keyboard or gamepad key is pressed.
            Assert.DoesNotContain("Menu/Hint/", Look());

            Run("press keyboard", "wait 0.1");
            Assert.Contains("Menu/Hint/Key: \"Клавиатура: стрелки и Enter\"", Look());
            Assert.DoesNotContain("Menu/Hint/Pad", Look());

            // A mouse click after the gamepad press keeps the pad hint, and the UI module still
            // holds Gamepad.current as its device.
            Run("press gamepad", "click Hint/Pad", "wait 0.1");
            Assert.Contains("Menu/Hint/Pad: \"Геймпад: стик и A\"", Look());
            Assert.DoesNotContain("Menu/Hint/Key", Look());
            Assert.Same(Gamepad.current, GameManager.Get<UiModule>().InputDevice);
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void InteractionPointsOpenAWindowAndADialogueOverTheCurrentOne()
        {
            Run("wait 1", "click Start", "wait 1", "click Settings", "wait 1");
            Assert.Contains("Settings/Back: button on", Look());

            Run("click Back", "wait 1");
            Assert.DoesNotContain("Settings/Back", Look());
            Assert.Contains("Menu/Buttons/Talk: button on", Look());

            Run("click Talk", "wait 1");
            Assert.Contains("Dialogue/Box/Title: \"Лис\"", Look());
            // The dialogue opens over the menu, whose Talk button stays on underneath.
            Assert.Contains("Menu/Buttons/Talk: button on", Look());
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void HardModeHidesTheBansPanelGivesFewerRewardsAndBansTwoTraits()
        {
            NewGame("StoryHard");
            Run("click Transition/Skip", "wait 3");
            Advance(1);
            Assert.Contains("Line: \"Сегодня запрещено: громкий рёв запомнить\"", Look());
            // linkInfo[0] is the line's first link. Its id is the trait id: 0 on the first hard
            // ban line and 1 on the second.
            Assert.Equal("0", Line.textInfo.linkInfo[0].GetLinkID());
            Advance(1);
            Assert.Contains("Line: \"И ещё медленная походка запомнить\"", Look());
            Assert.Equal("1", Line.textInfo.linkInfo[0].GetLinkID());
            Advance(1);
            Run("click Continue", "wait 1");

            Assert.Contains("GameOverlay/Hunt: button on", Look());
            // Hard mode shows no bans panel and gives 2 items where story mode gives 3.
            Assert.DoesNotContain("GameOverlay/Bans", Look());
            Assert.Equal(2, GameManager.Get<PlayerModule>().Items.Count);
            Assert.Equal("", Err.ToString());
        }
    }
}
