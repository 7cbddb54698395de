/*
 * Each time this object is enabled, starts the current level's opening dialogue in the Dialogue
 * window and keeps any windows that are already open.
 */
using Features.Level;
using Features.Localization;
using Features.Modules;
using Features.UI;
using UnityEngine;

namespace Features.Loc
{
    public sealed class DialogueOnEnable : MonoBehaviour
    {
        private LocModule locModule;
        private LevelModule levelModule;
        
        private void Awake()
        {
            levelModule = GameManager.Get<LevelModule>();
            locModule = GameManager.Get<LocModule>();
        }

        private void OnEnable()
        {
            // A level whose StartDialogue is null opens no window.
            if (levelModule.Current.StartDialogue != null)
            {
                locModule.StartDialogue(levelModule.Current.StartDialogue, WindowInfo.Dialogue, false);
            }
        }
    }
}
