/*
 * Button that calls LevelModule.LoadLevel, which scores the day and opens the result window.
 */
using Features.Modules;

namespace Features.Level
{
    public class HuntBtn : ProvidedButton<LevelModule>
    {
        protected override void OnClick()
        {
            module.LoadLevel();
        }
    }
}
