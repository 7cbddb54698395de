/*
 * Plays background music with volume fades, plays one-shot sound effects and forwards mixer
 * parameters. Each music call first stops the fade coroutine held in `coroutine`, so only one fade
 * drives bgmSource.volume at a time. Fades last crossTime seconds of unscaled time, are shaped by
 * animationCurve, and fade-ins aim at module.BgmVolume. StopMusic sets bgmStop, which makes
 * PlayMusic(clip) do nothing until the parameterless PlayMusic clears it.
 */
using Features.Modules;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace Features.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public sealed class AudioManager : ModuleProvider<AudioModule>
    {
        [SerializeField, Range(0.1f, 3)] private float crossTime = 1f;
        [SerializeField] private AnimationCurve animationCurve;
        [SerializeField] private AudioSource bgmSource, sfxSource;
        [SerializeField] private AudioMixer mixer;

        private Coroutine coroutine;
        private AudioClip targetBgm;
        private bool bgmStop;

        private void Awake()
        {
            // Keeps the manager alive across scene loads, so music keeps playing through scene
            // changes.
            DontDestroyOnLoad(this);
        }

        public void SetFloat(string key, float keyValue)
        {
            mixer.SetFloat(key, keyValue);
        }

        public void StopMusic()
        {
            bgmStop = true;
            if (coroutine != null) {
                StopCoroutine(coroutine);
            }

            coroutine = StartCoroutine(FadeOut());
        }

        public void PlayMusic()
        {
            bgmStop = false;
            if (coroutine != null) {
                StopCoroutine(coroutine);
            }

            coroutine = StartCoroutine(FadeIn());
        }

        public void PlayMusic(AudioClip clip)
        {
            // While stopped, clip requests are dropped and targetBgm is left unchanged.
            if (bgmStop) { return; }

            if (coroutine != null) {
                StopCoroutine(coroutine);
            }
            // Remembered so that a later PlayMusic() with no clip resumes this track.
            targetBgm = clip;
            coroutine = StartCoroutine(CrossVolume(clip));
        }

        private IEnumerator FadeOut()
        {
            // Starts from the current volume, so a fade-in cut off halfway fades out from where it
            // stopped instead of jumping.
            yield return FadeEffect(bgmSource.volume, 0f);
            bgmSource.Stop();
            coroutine = null;
        }

        private IEnumerator FadeIn()
        {
            // targetBgm is the last clip accepted by PlayMusic(clip), or null if none was.
            bgmSource.clip = targetBgm;
            bgmSource.Play();
            yield return FadeEffect(bgmSource.volume, module.BgmVolume);
            coroutine = null;
        }

        private IEnumerator CrossVolume(AudioClip clip)
        {
            // Fades the old track to silence, then swaps the clip and fades up, taking about two
            // crossTime periods in total.
            yield return FadeEffect(bgmSource.volume, 0f);
            bgmSource.clip = clip;
            bgmSource.Play();
            yield return FadeEffect(bgmSource.volume, module.BgmVolume);
            coroutine = null;
        }

        private IEnumerator FadeEffect(float startVol, float endVol)
        {
            float elapsed = 0f;
            // Example: with crossTime 1 and frames of 0.25 s, the curve is sampled at 0, 0.25, 0.5
            // and 0.75. Unscaled time keeps fades running while Time.timeScale is 0.
            while (elapsed < crossTime) {
                bgmSource.volume = Mathf.Lerp(startVol, endVol, animationCurve.Evaluate(elapsed / crossTime));
                yield return null;
                elapsed += Time.unscaledDeltaTime;
            }
            // The loop never samples t = 1, so the exact target volume is set after it.
            bgmSource.volume = endVol;
        }

        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot lets effects overlap each other without cutting off the music source.
            sfxSource.PlayOneShot(clip);
        }
    }
}
