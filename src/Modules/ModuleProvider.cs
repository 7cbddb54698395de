using System.Collections;
using UnityEngine;

namespace Features.Modules
{
    /// <summary>
    /// A view fed by the module of type T. On every enable it takes the module as soon as the
    /// GameManager has it, waits until it is loaded, then calls OnModuleInited (once per component)
    /// and UpdateView. It declares no Awake or OnDisable, so subclasses may declare their own.
    /// </summary>
    public abstract class ModuleProvider<T> : MonoBehaviour where T : AbstractModule
    {
        protected T module;
        private bool inited;

        protected virtual void OnEnable()
        {
            StartCoroutine(Provide());
        }

        private IEnumerator Provide()
        {
            // Yields at least once, as Unity's waits do, so the objects below this one have woken
            // before UpdateView.
            do
            {
                yield return null;
            } while (!TakeModule());

            if (!inited)
            {
                inited = true;
                OnModuleInited();
            }
            UpdateView();
        }

        /// <summary>
        /// Takes the module once the GameManager has it (its World is built inside its Awake, so
        /// providers enabled meanwhile find none yet) and tells whether it is loaded.
        /// </summary>
        private bool TakeModule()
        {
            GameManager manager = GameManager.Instance;
            T found = manager != null && manager.World != null ? manager.World.GetModule<T>() : null;
            if (found != null)
            {
                module = found;
            }
            return found != null && found.Loaded;
        }

        protected virtual void OnModuleInited() { }

        protected virtual void UpdateView() { }
    }
}
