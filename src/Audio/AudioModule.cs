/*
 * Owns game audio: it loads and instantiates an audio manager prefab through Addressables, applies
 * three stored volume levels to it, and plays music named after each loaded scene. Clips are
 * looked up by file name through an asset loader and cached. Volumes are read from PlayerPrefs
 * with a default of 0.3 and written back on Dispose, which also releases the prefab handle and the
 * scene-load subscription.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Features.Loading;
using Features.Modules;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace Features.Audio
{
    public sealed class AudioModule : AbstractModule
    {
        /// <summary>
        /// Clips are cached in the sounds dictionary once loaded, so each file name goes through
        /// the loader once, or once for each request that overlaps its first load.
        /// </summary>
        private readonly AssetLoader<AudioClip> loader = new AssetLoader<AudioClip>(capacity: 50);
        private readonly Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();

        private float masterVolume;
        private float bgmVolume;
        private float sfxVolume;

        private string currentMusic;

        private AudioManager audioManager;

        private AsyncOperationHandle<GameObject> handle;

        /// <summary>
        /// Each volume setter writes through to audioManager, so it depends on LoadSettings having
        /// assigned it.
        /// </summary>
        public float MasterVolume
        {
            get => masterVolume;
            set
            {
                masterVolume = value;
                audioManager.SetFloat("masterVolume", ConvertToDecibels(value));
            }
        }

        public float BgmVolume
        {
            get => bgmVolume;
            set
            {
                bgmVolume = value;
                audioManager.SetFloat("bgmVolume", ConvertToDecibels(value));
            }
        }

        public float SfxVolume
        {
            get => sfxVolume;
            set
            {
                sfxVolume = value;
                audioManager.SetFloat("sfxVolume", ConvertToDecibels(value));
            }
        }

        protected override void CreateModule() => LoadSettings();

        async private void LoadSettings()
        {
            handle = Addressables.LoadAssetAsync<GameObject>("audioManager");

            audioManager = Object.Instantiate(await handle.Task).GetComponent<AudioManager>();

            MasterVolume = PlayerPrefs.GetFloat("masterVolume", 0.3f);
            BgmVolume = PlayerPrefs.GetFloat("bgmVolume", 0.3f);
            SfxVolume = PlayerPrefs.GetFloat("sfxVolume", 0.3f);
            SceneManager.sceneLoaded += OnLoad;
            PlayMusic(SceneManager.GetActiveScene().name);
            // Loaded is set last, after the volumes are applied and the first music request has
            // started.
            Loaded = true;
        }

        private float ConvertToDecibels(float linearValue)
        {
            // Maps linear 0..1 to decibels: 1 gives 0 dB, 0.3 about -10.5 dB and 0.1 -20 dB, while
            // zero or below gives the -80 floor instead of Log10's negative infinity.
            return linearValue > 0 ? Mathf.Log10(linearValue) * 20 : -80;
        }

        private void OnLoad(Scene scene, LoadSceneMode mode) => PlayMusic(scene.name);

        public void StopMusic() => audioManager.StopMusic();

        public void PlayMusic() => audioManager.PlayMusic();

        async public void PlayMusic(string filename)
        {
            // Requests for the track already playing are ignored; currentMusic updates only after
            // the clip has loaded.
            if (currentMusic == filename) return;

            audioManager.PlayMusic(await GetAudio(filename));
            currentMusic = filename;
        }

        /// <summary>
        /// Casts to Sounds and uses the name as the file name, e.g. 0 becomes "Click"; an undefined
        /// id turns into its digits.
        /// </summary>
        public void PlaySound(int id) => PlaySound(((Sounds)id).ToString());

        async public void PlaySound(string filename) => audioManager.PlaySound(await GetAudio(filename));

        async private Task<AudioClip> GetAudio(string filename)
        {
            if (sounds.ContainsKey(filename) == false) sounds[filename] = await loader.GetAsset(filename);

            return sounds[filename];
        }

        private void SaveSettings()
        {
            PlayerPrefs.SetFloat("masterVolume", masterVolume);
            PlayerPrefs.SetFloat("bgmVolume", bgmVolume);
            PlayerPrefs.SetFloat("sfxVolume", sfxVolume);
        }

        public override void Dispose()
        {
            base.Dispose();
            loader.Clear();
            Addressables.Release(handle);
            SceneManager.sceneLoaded -= OnLoad;
            SaveSettings();
        }
    }
}
