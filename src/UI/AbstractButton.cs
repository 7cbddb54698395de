using UnityEngine;
using UnityEngine.UI;

namespace Features.UI
{
    /// <summary>
    /// Calls OnClick when the Button on this object is clicked while this component is enabled.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public abstract class AbstractButton : MonoBehaviour
    {
        protected Button button;

        protected abstract void OnClick();

        protected virtual void Awake()
        {
            button = GetComponent<Button>();
        }

        protected virtual void OnEnable()
        {
            button.onClick.AddListener(OnClick);
        }

        protected virtual void OnDisable()
        {
            button.onClick.RemoveListener(OnClick);
        }
    }
}
