/*
 * Plays the running game through Run scripts of "wait" and "click" steps, then checks the results.
 * It covers window stacking and focus in UiModule, scene loading in LoadingController, and music
 * in AudioModule. Windows are found through Commands.Find. Music changes are read from the text
 * written to Out, and loading errors from Err.
 */
using System.Text.RegularExpressions;
using Features.Audio;
using Features.Loading;
using Features.Modules;
using Features.UI;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Features.Tests
{
    public class ModuleTests : Game
    {
        /// <summary>
        /// Returns null when no object with that name exists.
        /// </summary>
        private static Window Shown(string name) => Commands.Find(name)?.GetComponent<Window>();

        /// <summary>
        /// The returned task is discarded; the "wait 1" gives the window time to open before the
        /// test asserts.
        /// </summary>
        private static void Open(WindowInfo window, bool closePrevious)
        {
            _ = GameManager.Get<UiModule>().Open(window, closePrevious);
            Run("wait 1");
        }

        [Fact]
        public void OpenStacksOrReplacesAndBackClosesDownToTheWindowWithFocusOnTop()
        {
            Run("wait 1", "click Start", "wait 1");
            var menu = Shown("Menu");

            // With closePrevious false, Settings stacks over Menu and takes focus.
            Open(WindowInfo.Settings, false);
            var settings = Shown("Settings");
            Assert.NotNull(Shown("Menu"));
            Assert.Equal((false, true), (menu.IsFocused, settings.IsFocused));

            // Menu is already open beneath Settings, so opening it again closes down to it and
            // gives it back focus.
            Open(WindowInfo.Menu, true);
            Assert.Null(Shown("Settings"));
            Assert.Equal((true, false), (menu.IsFocused, settings.IsFocused));

            // With Menu now on top, closePrevious true replaces it with Settings.
            Open(WindowInfo.Settings, true);
            Assert.Null(Shown("Menu"));
            Assert.Equal((false, true), (menu.IsFocused, settings.IsFocused));
        }

        [Fact]
        public void CloseAllClosesEveryWindowAndEnds()
        {
            // Start replaces the title window with the menu.
            Run("wait 1", "click Start", "wait 1");
            Open(WindowInfo.Settings, false);

            // Keeps the task so the test can check that it finishes.
            var closing = GameManager.Get<UiModule>().CloseAll();
            Run("wait 2");

            Assert.Equal((null, null), (Shown("Menu"), Shown("Settings")));
            Assert.True(closing.IsCompleted);
        }

        [Fact]
        public void StartClickedWhileTheTitleOpensStopsThePromptBlinking()
        {
            // Clicks Start while the title is still opening.
            Run("wait 0.1", "click Start", "wait 0.05");
            var prompt = Commands.Find("StartCutscene/Prompt").GetComponent<CanvasGroup>();
            var alpha = prompt.alpha;
            Run("wait 0.1");

            // The alpha is unchanged after another 0.1, so the prompt is no longer blinking.
            Assert.Equal(alpha, prompt.alpha);
        }

        [Fact]
        public void LoadingTakesOneSceneAtATimeWithTimeFrozenUntilItEnds()
        {
            Run("wait 1");
            var loads = 0;
            SceneManager.sceneLoaded += (scene, mode) => loads++;

            // The second request comes while the first is still loading and is expected to be
            // ignored.
            LoadingController.Instance.LoadScene(SceneInfo.Menu);
            LoadingController.Instance.LoadScene(SceneInfo.Game);
            Run("wait 1");
            Assert.Equal(0f, Time.timeScale);
            Run("wait 6");
            // Only Menu loaded, and time runs again once loading ends.
            Assert.Equal((1, "Menu", 1f), (loads, SceneManager.GetActiveScene().name, Time.timeScale));

            LoadingController.Instance.LoadScene(SceneInfo.Menu);
            Run("wait 7");
            Assert.Equal(2, loads);
            Assert.Equal("", Err.ToString());
        }

        [Fact]
        public void SameTrackIsNotRestartedAndStoppedMusicResumes()
        {
            Run("wait 1");
            var audio = GameManager.Get<AudioModule>();
            audio.PlayMusic("Menu");
            Run("wait 1");
            // One match means asking for the track already playing did not restart it.
            Assert.Single(Regex.Matches(Out.ToString(), "music: Menu"));

            audio.StopMusic();
            Run("wait 1");
            Assert.EndsWith("music: none\n", Look());
            audio.PlayMusic("Game");
            Run("wait 1");
            // While music is stopped, naming a new track is expected not to start it.
            Assert.DoesNotContain("music: Game", Out.ToString());

            // With no track named, the last track resumes.
            audio.PlayMusic();
            Run("wait 1");
            Assert.EndsWith("music: Menu volume 0.3\n", Look());
        }
    }
}
