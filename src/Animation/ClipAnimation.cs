/*
 * Blinks a CanvasGroup by fading its alpha up and then down in a loop, yielding the inherited Fade
 * coroutine for each half.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Features.Animation
{
    public sealed class ClipAnimation : FadeCanvasAnimation, StartAnimation
    {
        private Coroutine clip;

        private IEnumerator Clip()
        {
            // Checked only after a full up-and-down pair, so setting enabled to false lets the
            // current pair finish; each Fade also waits startDelay first.
            while (isActiveAndEnabled)
            {
                yield return Fade(0, 1);

                yield return Fade(1, 0);
            }
        }

        /// <summary>
        /// A second Play replaces the running blink instead of adding another.
        /// </summary>
        public void Play()
        {
            Stop();
            clip = StartCoroutine(Clip());
        }

        public override void Stop()
        {
            if (clip != null)
            {
                StopCoroutine(clip);
            }
        }
    }
}
