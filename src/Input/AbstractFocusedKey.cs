/*
 * Base for key bindings that listen only while their parent Window has focus. Awake finds that
 * Window, and OnEnable subscribes to its focus event and applies its current focus state at once.
 * The Active setter calls OnFocus or OnDefocus only when the value really changes, so Act is
 * attached and the action enabled at most once. OnDisable turns input off before unsubscribing.
 */
using Features.UI;
using UnityEngine;

namespace Features.Input
{
    public abstract class AbstractFocusedKey : AbstractKeyInput
    {
        /// <summary>
        /// `new` hides a base-class member of the same name with this Window reference.
        /// </summary>
        protected new Window current;
        protected bool activeInput;

        #region Properties

        protected bool Active {
            set {
                if (activeInput != value) {
                    activeInput = value;
                    if (activeInput) {
                        OnFocus();
                    } else { 
                        OnDefocus();
                    }
                }
            }
        }

        #endregion Properties

        protected virtual void Awake()
        {
            current = GetComponentInParent<Window>();
        }

        protected override void OnEnable()
        {
            current.OnFocus += HandleInput;
            // The event reports only later changes, so the current state is applied here.
            HandleInput(current.IsFocused);
        }

        protected virtual void OnFocus()
        {
            InputAction.performed += Act;
            InputAction.Enable();
        }

        protected virtual void OnDefocus()
        {
            InputAction.Disable();
            InputAction.performed -= Act;
        }

        protected virtual void HandleInput(bool focus)
        {
            Active = focus;
        }

        protected override void OnDisable()
        {
            // Detaches Act and disables the action before dropping the focus subscription.
            Active = false;
            current.OnFocus -= HandleInput;
        }
    }
}
