/*
 * Image that selects its data after the pointer rests on it for hintTime seconds. It deselects
 * hintTime seconds after the pointer leaves, but only if that data is still the module's
 * selection. Enter and exit share one coroutine field, so each event cancels the other's pending
 * timer, and disabling cancels any timer left. Subclasses decide what selecting means.
 */
using Features.Modules;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Features.Level
{
    [RequireComponent(typeof(Image))]
    public abstract class AbstractHintView<T> : ModuleProvider<LevelModule>, IPointerEnterHandler, IPointerExitHandler where T : AbstractData
    {
        /// <summary>
        /// Read once in Awake; the minimum keeps the wait above zero.
        /// </summary>
        [SerializeField, Min(0.01f)] protected float hintTime = 0.5f;

        protected T data;
        protected Coroutine coroutine;
        protected WaitForSecondsRealtime delay;

        protected Image image;

        protected abstract void SelectData();

        protected virtual void Awake()
        {
            // One real-time wait object is reused by both timers, so hints work while timeScale is
            // 0.
            delay = new WaitForSecondsRealtime(hintTime);
            image = GetComponent<Image>();
        }

        /// <summary>
        /// Called by AbstractDataView.OnSpawn when the item is handed out.
        /// </summary>
        public virtual void Init(T data, Sprite sprite)
        {
            this.data = data;
            image.sprite = sprite;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }

            coroutine = StartCoroutine(OnPointer());
        }

        protected virtual IEnumerator OnPointer()
        {
            yield return delay;
            SelectData();
            coroutine = null;
        }

        protected virtual IEnumerator OnExit()
        {
            yield return delay;
            // The check keeps an exit here from clearing a selection another view has made since.
            if (module.Select == data)
            {
                module.Deselect();
            }
            coroutine = null;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }

            coroutine = StartCoroutine(OnExit());
        }

        protected virtual void OnDisable()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }
        }
    }
}
