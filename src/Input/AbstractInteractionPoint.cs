/*
 * Base for world objects the player can interact with. It requires a Collider and moves its
 * GameObject to layer 3 in Awake. Subclasses must implement Act; Select and Deselect are optional
 * hooks.
 */
using UnityEngine;

namespace Features.Input
{
    [RequireComponent(typeof(Collider))]
    public abstract class AbstractInteractionPoint : MonoBehaviour, IInteract
    {
        /// <summary>
        /// Layer index 3, which Awake puts this object on.
        /// </summary>
        protected readonly LayerMask interactLayer = 3;

        public abstract void Act();

        protected virtual void Awake()
        {
            gameObject.layer = interactLayer;
        }

        public virtual void Select() { }
        public virtual void Deselect() { }
    }
}
