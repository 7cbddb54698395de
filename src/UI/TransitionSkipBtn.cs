/*
 * A click calls the level module's OnTransitionEnd to end the transition.
 */
using Features.Level;
using Features.Modules;

namespace Features.UI
{
    public class TransitionSkipBtn : ProvidedButton<LevelModule>
    {
        protected override void OnClick()
        {
            module.OnTransitionEnd();
        }
    }
}
