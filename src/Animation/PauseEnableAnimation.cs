/*
 * Briefly sets a target object to the opposite of isActive, then after pauseTime seconds of
 * unscaled time sets it back to isActive. With the default isActive true and pauseTime 1, Play
 * hides the target for one second and then shows it again.
 */
using System.Collections;
using UnityEngine;

namespace Features.Animation
{
    public sealed class PauseEnableAnimation : MonoBehaviour, StartAnimation
    {
        [SerializeField, Range(0, 1)] private float pauseTime = 1f;
        [SerializeField] private GameObject target;
        [SerializeField, HideInInspector] private bool isActive = true;

        private WaitForSecondsRealtime waitForSeconds;
        private Coroutine coroutine;

        private void Awake() => waitForSeconds = new WaitForSecondsRealtime(pauseTime);

        public void Play()
        {
            target.SetActive(!isActive);
            coroutine = StartCoroutine(DelayedEnable());
        }

        /// <summary>
        /// Stopping leaves the target in its flipped state, since only DelayedEnable sets it back.
        /// </summary>
        public void Stop()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }

        }

        private IEnumerator DelayedEnable()
        {
            yield return waitForSeconds;

            target.SetActive(isActive);
            coroutine = null;
        }
    }
}
