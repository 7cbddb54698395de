using UnityEngine;

namespace Features.Input
{
    [RequireComponent(typeof(Collider))]
    public abstract class AbstractInteractionPoint : MonoBehaviour, IInteract
    {
        /// <summary>
        /// Layer index 3, cast to LayerMask so it can be assigned as a layer below.
        /// </summary>
        protected readonly LayerMask interactLayer = (LayerMask)3;

        public abstract void Act();

        protected virtual void Awake()
        {
            gameObject.layer = (int)interactLayer;
        }

        public virtual void Select() { }
        public virtual void Deselect() { }
    }
}
