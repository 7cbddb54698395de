/*
 * Hides its image while the parent DialogueController is typing and shows it again when typing
 * stops, changing only the alpha of the image's color.
 */
using Features.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Dialogue
{
    public sealed class TypingView : AbstractImageView
    {
        private DialogueController dialogueController;
        private Color color;

        protected override void Awake()
        {
            base.Awake();
            // The color is captured once, so OnTyping changes only alpha and keeps the original
            // RGB.
            color = image.color;
            dialogueController = GetComponentInParent<DialogueController>();
        }

        /// <summary>
        /// No state is applied on enable, so the alpha stays as it is until the next typing change.
        /// </summary>
        private void OnEnable() => dialogueController.OnTyping += OnTyping;

        private void OnTyping(bool typing)
        {
            color.a = typing ? 0 : 1;
            image.color = color;
        }

        private void OnDisable() => dialogueController.OnTyping -= OnTyping;
    }
}
