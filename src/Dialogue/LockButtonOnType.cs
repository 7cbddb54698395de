/*
 * Turns off the Button component while the parent DialogueController is typing and turns it back
 * on when typing ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Features.Dialogue
{
    [RequireComponent(typeof(Button))]
    public class LockButtonOnType : MonoBehaviour
    {
        private DialogueController dialogueController;
        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            dialogueController = GetComponentInParent<DialogueController>();
        }

        /// <summary>
        /// Applies the current state right away, since OnTyping fires only on changes.
        /// </summary>
        private void OnEnable()
        {
            dialogueController.OnTyping += OnTyping;
            OnTyping(dialogueController.Typing);
        }

        private void OnTyping(bool typing) => button.enabled = !typing;

        private void OnDisable()
        {
            dialogueController.OnTyping -= OnTyping;
        }
    }
}
