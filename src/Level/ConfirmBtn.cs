/*
 * Button that tells LevelModule to apply the mutation when clicked.
 */
using Features.Modules;

namespace Features.Level
{
    public class ConfirmBtn : ProvidedButton<LevelModule>
    {
        protected override void OnClick() => module.SetMutation();
    }
}
