/*
 * Contract for interactable objects: act on them, and mark them selected or deselected.
 */
namespace Features.Input
{
    public interface IInteract
    {
        public void Act();
        public void Select();

        public void Deselect();
    }
}
