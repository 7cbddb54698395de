/*
 * Pulses a button's image color between its original color and selectColor while the button is
 * selected, using unscaled time. Select and Deselect arrive through the event system's select
 * callbacks; Deselect only raises a flag, and the loop ends after the current pulse so the image
 * finishes on its original color. OnEnable rechecks selection after a pause so a button that is
 * already selected when it appears also pulses.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Features.Animation
{
    [RequireComponent(typeof(Button))]
    public sealed class SelectAnimation : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField, Range(0.1f, 1f)] private float animTime = 0.5f;
        [SerializeField, Range(0.1f, 1f)] private float pauseTime = 0.4f;
        [SerializeField] private Color selectColor = Color.white;

        private Coroutine coroutine;
        private Color color;

        private WaitForSecondsRealtime waitForSeconds;
        private bool endAnimation;

        private Button button;
        private EventSystem eventSystem;
        private Image image;

        private void Awake()
        {
            button = GetComponent<Button>();
            image = button.image;
            // Captured once as the rest color that every pulse returns to.
            color = image.color;
            waitForSeconds = new WaitForSecondsRealtime(pauseTime);

            eventSystem = EventSystem.current;
        }

        private void OnEnable() => StartCoroutine(Delay());

        private IEnumerator Delay()
        {
            yield return waitForSeconds;

            if (eventSystem.currentSelectedGameObject == button.gameObject)
            {
                Select();
            }
        }

        private IEnumerator Animation()
        {
            while (isActiveAndEnabled == true && endAnimation == false)
            {
                yield return Fade(color, selectColor);
                yield return Fade(selectColor, color);
            }

            // Cleared here so the next Select starts a new loop instead of seeing a finished one.
            coroutine = null;
        }

        private IEnumerator Fade(Color start, Color target)
        {
            float time = 0;

            while (time < animTime)
            {
                image.color = Color.Lerp(start, target, time / animTime);
                yield return null;
                time += Time.unscaledDeltaTime;
            }
            image.color = target;

            // Each half ends with this pause, so with the defaults one full pulse takes 0.5 + 0.4
            // + 0.5 + 0.4 = 1.8 seconds.
            yield return waitForSeconds;
        }

        public void Deselect() => endAnimation = true;

        public void Select()
        {
            endAnimation = false;

            // Guarded so repeated Select calls reuse the running loop, while resetting the flag
            // cancels a pending Deselect.
            if (coroutine == null) coroutine = StartCoroutine(Animation());
        }

        public void OnSelect(BaseEventData eventData) => Select();

        public void OnDeselect(BaseEventData eventData) => Deselect();

        /// <summary>
        /// Deactivating the object stops its coroutines, so the handle is cleared here to let
        /// Select start a fresh loop after re-enabling.
        /// </summary>
        private void OnDisable() => coroutine = null;
    }
}
