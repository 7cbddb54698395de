/*
 * Shows and hides a window by running all of its child opening or closing animations at once, then
 * invoking a callback after a fixed real-time delay. StartAnimation activates the window, plays
 * the start animations and calls back after startAnimationDelay; EndAnimation plays the end
 * animations, calls back after endAnimationDelay and then deactivates the window. Both share one
 * coroutine field, so a new call cancels the pending one together with its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Features.Animation
{
    public class WindowAnimationController : MonoBehaviour
    {
        [SerializeField, Range(0, 2)] protected float startAnimationDelay = 0.2f;
        [SerializeField, Range(0, 2)] protected float endAnimationDelay = 0.5f;

        protected List<StartAnimation> startAnimations = new List<StartAnimation>();
        protected List<EndAnimation> endAnimations = new List<EndAnimation>();

        protected WaitForSecondsRealtime endDelay;

        protected Coroutine coroutine;
        protected WaitForSecondsRealtime startDelay;

        protected virtual void Awake()
        {
            startDelay = new WaitForSecondsRealtime(startAnimationDelay);
            endDelay = new WaitForSecondsRealtime(endAnimationDelay);

            // Gathered once; a component implementing both interfaces lands in both lists, and
            // GetComponentsInChildren skips inactive children by default.
            startAnimations.AddRange(GetComponentsInChildren<StartAnimation>());
            endAnimations.AddRange(GetComponentsInChildren<EndAnimation>());
        }

        public virtual void StartAnimation(Action callback = null)
        {
            if (coroutine != null)
            {
                endAnimations.ForEach(anim => anim.Stop());

                StopCoroutine(coroutine);
                coroutine = null;
            }

            // Activation must come first, because a coroutine cannot start on an inactive object.
            gameObject.SetActive(true);

            // StartDelay starts the animations.
            coroutine = StartCoroutine(StartDelay(callback));
        }

        protected IEnumerator StartDelay(Action callback = null)
        {
            startAnimations.ForEach(anim => anim.Play());

            yield return startDelay;

            callback?.Invoke();

            coroutine = null;
        }

        public virtual void EndAnimation(Action callback = null)
        {
            if (coroutine != null)
            {
                startAnimations.ForEach(anim => anim.Stop());

                StopCoroutine(coroutine);
                coroutine = null;
            }

            endAnimations.ForEach(anim => anim.PlayEnd());
            coroutine = StartCoroutine(Delay(callback));
        }

        protected IEnumerator Delay(Action callback = null)
        {
            yield return endDelay;

            // The callback runs while the window is still active; it is deactivated right after.
            callback?.Invoke();
            gameObject.SetActive(false);
            coroutine = null;
        }
    }
}
