/*
 * Base for fades that move a CanvasGroup's alpha between two values over duration seconds of
 * unscaled time, after an optional startDelayTime wait. Subclasses either call Play, which stores
 * the running Fade in coroutine so a later Play or Stop can cut it off, or yield Fade directly as
 * ClipAnimation does. Both wait objects and the CanvasGroup are fetched in Awake, so Awake must
 * run before any fade.
 */
using System.Collections;
using UnityEngine;

namespace Features.Animation
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class FadeCanvasAnimation : MonoBehaviour
    {
        [SerializeField, Range(0, 1)] protected float duration = 0.5f;
        [SerializeField, Range(0, 5)] protected float startDelayTime = default;

        protected float elapsedTime;
        protected CanvasGroup canvasGroup;
        protected Coroutine coroutine;

        protected WaitForEndOfFrame delay = new WaitForEndOfFrame();
        protected WaitForSecondsRealtime startDelay;

        protected virtual void Awake()
        {
            // Built once, so changing startDelayTime after Awake has no effect.
            startDelay = new WaitForSecondsRealtime(startDelayTime);

            canvasGroup = GetComponent<CanvasGroup>();
        }

        public virtual void Stop()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        protected virtual void Play(float startValue = 0, float targetValue = 1)
        {
            // Skipped on an inactive object, where a coroutine cannot start, and when alpha
            // already equals the target exactly.
            if (gameObject.activeSelf == false || targetValue == canvasGroup.alpha) return;

            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
                // Continues from the current alpha, e.g. 0.6 midway through a fade-in, so
                // reversing does not jump; the restarted fade still waits startDelay again.
                startValue = canvasGroup.alpha;
            }

            coroutine = StartCoroutine(Fade(startValue, targetValue));
        }

        protected IEnumerator Fade(float startValue = 0, float targetValue = 1)
        {
            canvasGroup.alpha = startValue;
            elapsedTime = 0;
            yield return startDelay;

            while (elapsedTime < duration)
            {
                elapsedTime += Time.unscaledDeltaTime;
                // Lerp clamps its factor, so with duration 0.5 and 0.2 s frames alpha goes 0.4,
                // 0.8, then 1 instead of overshooting.
                canvasGroup.alpha = Mathf.Lerp(startValue, targetValue, elapsedTime / duration);

                yield return delay;
            }

            canvasGroup.alpha = targetValue;

            coroutine = null;
        }
    }
}
