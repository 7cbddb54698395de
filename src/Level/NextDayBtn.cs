/*
 * Calls LevelModule.NextDay, then disables this Button component so it cannot be clicked again.
 */
using Features.Modules;
using UnityEngine.UI;

namespace Features.Level
{
    public class NextDayBtn : ProvidedButton<LevelModule>
    {
        protected override void OnClick()
        {
            module.NextDay();
            button.enabled = false;
        }
    }
}
