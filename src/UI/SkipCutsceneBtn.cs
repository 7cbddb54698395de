/*
 * A click calls the level module's OnCutsceneEnd to end the cutscene.
 */
using Features.Level;
using Features.Modules;
using Features.Save;

namespace Features.UI
{
    public class SkipCutsceneBtn : ProvidedButton<LevelModule>
    {
        protected override void OnClick()
        {
            module.OnCutsceneEnd();
        }
    }
}
