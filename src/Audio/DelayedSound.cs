/*
 * Plays its configured sound once, delayTime seconds of unscaled time after UpdateView runs; the
 * wait object is built in OnModuleInited.
 */
using System.Collections;
using UnityEngine;

namespace Features.Audio
{
    public class DelayedSound : BaseSound
    {
        [SerializeField, Min(0.01f)] private float delayTime;

        private WaitForSecondsRealtime delay;

        protected override void OnModuleInited() => delay = new WaitForSecondsRealtime(delayTime);

        protected override void UpdateView() => StartCoroutine(DelayedPlay());

        private IEnumerator DelayedPlay()
        {
            yield return delay;
            Play();
        }
    }
}
