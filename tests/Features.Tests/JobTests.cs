using Features.Audio;
using Features.Modules;
using Xunit;

namespace Features.Tests
{
    public class JobTests : Game
    {
        [Fact]
        public void StartShowsTitleWithMenuMusicAndStartOpensTheMenu()
        {
            Run("wait 2");
            Assert.True(GameManager.Get<AudioModule>().Loaded);
            Assert.Contains("StartCutscene/Start: button on", Look());
            Assert.Contains("music: Menu", Look());

            Run("click Start", "wait 1");

            Assert.Contains("Menu/Buttons/Story: button on", Look());
            Assert.DoesNotContain("StartCutscene/Start", Look());
            Assert.Equal("", Err.ToString());
        }
    }
}
