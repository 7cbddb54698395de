/*
 * Single persistent instance that loads scenes asynchronously behind a loading screen. Load pauses
 * game time, raises onLoadStart, waits startDelay, then starts loading the scene without
 * activating it and reports progress each frame. Activation is allowed once progress reaches 0.9
 * and more than loadingTimeout seconds have passed; it then waits endDelay, raises onComplete, and
 * restores timeScale after the scene is done.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Features.Loading
{
    public class LoadingController : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; any later copy destroys itself.
        /// </summary>
        public static LoadingController Instance;

        public event Action onLoadStart = delegate { };
        public event Action<float> onSceneProgressLoadChanged = delegate { };
        public event Action onComplete = delegate { };

        /// <summary>
        /// The start and end delays are read once in Awake, into reusable real-time waits.
        /// </summary>
        [SerializeField, Range(0, 1)] protected float startDelay = 1f;
        [SerializeField, Range(0, 10)] protected float loadingTimeout = 3f;
        [SerializeField, Range(0, 1)] protected float endDelay = 1f;

        protected float loadProgress;

        protected Coroutine coroutine;

        protected WaitForSecondsRealtime startDelayRealtime;
        protected WaitForSecondsRealtime endDelayRealtime;

        /// <summary>
        /// The progress event fires only when the value changes.
        /// </summary>
        public float LoadProgress
        {
            get => loadProgress;
            protected set
            {
                if (loadProgress != value)
                {
                    loadProgress = value;
                    onSceneProgressLoadChanged(loadProgress);
                }
            }
        }

        protected void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                startDelayRealtime = new WaitForSecondsRealtime(startDelay);
                endDelayRealtime = new WaitForSecondsRealtime(endDelay);
            }
            else
            {
                Destroy(gameObject);
                return;
            }
        }

        public void LoadScene(SceneInfo sceneInfo)
        {
            // Only one load runs at a time; the field is cleared when Load ends.
            if (coroutine == null)
            {
                coroutine = StartCoroutine(Load(sceneInfo));
            }
        }

        protected IEnumerator Load(SceneInfo sceneInfo)
        {
            Time.timeScale = 0;
            onLoadStart();
            yield return startDelayRealtime;
            Resources.UnloadUnusedAssets();
            // The scene is loaded by the name SceneInfo.ToString returns.
            var asyncOperation = SceneManager.LoadSceneAsync(sceneInfo.ToString());
            // With activation off, Unity holds progress at 0.9 until activation is allowed.
            asyncOperation.allowSceneActivation = false;
            var loadStartTime = Time.unscaledTime;
            // The loop also ends if this object is disabled.
            while (!asyncOperation.isDone && isActiveAndEnabled)
            {
                LoadProgress = asyncOperation.progress;
                // Uses real time because timeScale is 0. Example: with loadingTimeout 3, a scene
                // ready after 0.5 s is still held until more than 3 s have passed.
                if (!asyncOperation.allowSceneActivation && asyncOperation.progress >= 0.9f && Time.unscaledTime - loadStartTime > loadingTimeout)
                {
                    asyncOperation.allowSceneActivation = true;
                    // Runs once: later frames only wait for isDone.
                    yield return endDelayRealtime;
                    onComplete();
                }
                yield return null;
            }
            Time.timeScale = 1;
            coroutine = null;
        }
    }
}
