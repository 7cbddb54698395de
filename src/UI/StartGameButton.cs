/*
 * A click starts a new game through the save module, passing this button's serialized storyMode
 * and hardMode flags.
 */
using Features.Modules;
using Features.Save;
using UnityEngine;

namespace Features.UI
{
    public class StartGameButton : ProvidedButton<SaveModule>
    {
        [SerializeField] private bool storyMode;
        [SerializeField] private bool hardMode;
        
        protected override void OnClick()
        {
            module.StartNewGame(storyMode, hardMode);
        }
    }
}
