using UnityEngine;
using UnityEngine.InputSystem;

namespace Features.Input
{
    /// <summary>
    /// Calls Act each time its input action is performed while this component is enabled.
    /// </summary>
    public abstract class AbstractKeyInput : MonoBehaviour
    {
        [SerializeField] private InputAction inputAction;

        protected InputAction InputAction => inputAction;

        protected abstract void Act(InputAction.CallbackContext context);

        protected virtual void OnEnable()
        {
            InputAction.performed += Act;
            InputAction.Enable();
        }

        protected virtual void OnDisable()
        {
            InputAction.Disable();
            InputAction.performed -= Act;
        }
    }
}
