using UnityEngine;
using UnityEngine.UI;

namespace Features.Modules
{
    /// <summary>
    /// A button that calls OnClick once its module is loaded. Each UpdateView makes it clickable
    /// again.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public abstract class ProvidedButton<T> : ModuleProvider<T> where T : AbstractModule
    {
        protected Button button;

        protected abstract void OnClick();

        protected override void UpdateView()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
            button.enabled = true;
        }

        protected virtual void OnDisable()
        {
            if (button != null)
            {
                button.onClick.RemoveListener(OnClick);
            }
        }
    }
}
