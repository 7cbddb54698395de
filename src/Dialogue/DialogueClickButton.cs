/*
 * Advances the parent DialogueController's dialogue when clicked. It switches off its Button
 * component whenever OnChoice reports true and switches it back on when OnChoice reports false.
 */
using Features.UI;

namespace Features.Dialogue
{
    public sealed class DialogueClickButton : AbstractButton
    {
        private DialogueController dialogueController;

        protected override void Awake()
        {
            base.Awake();
            dialogueController = GetComponentInParent<DialogueController>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            dialogueController.OnChoice += OnChoice;
        }

        private void OnChoice(bool isChoice)
        {
            // Only the Button component is toggled, so the GameObject stays visible.
            button.enabled = !isChoice;
        }

        protected override void OnClick()
        {
            dialogueController.PlayNext();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            dialogueController.OnChoice -= OnChoice;
        }
    }
}
