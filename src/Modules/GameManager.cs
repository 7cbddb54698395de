using Features.Audio;
using Features.Level;
using Features.Loading;
using Features.Localization;
using Features.Player;
using Features.Save;
using Features.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Features.Modules
{
    /// <summary>
    /// The first instance stays across scenes and owns the World. The Game scene gets its own
    /// PlayerModule and LevelModule, which go away when another scene loads.
    /// </summary>
    public sealed class GameManager : MonoBehaviour
    {
        public static GameManager Instance { get; private set; }

        public World World { get; private set; }

        public static T Get<T>() where T : AbstractModule => Instance.World.GetModule<T>();

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
            World = new World(new SaveModule(), new UiModule(), new LocModule(), new AudioModule());
            // Subscribed after the modules, so their own scene handlers run before the Game
            // modules are added.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            World.Remove<PlayerModule>();
            World.Remove<LevelModule>();
            if (scene.name == SceneInfo.Game.ToString())
            {
                World.Add(new PlayerModule(), new LevelModule());
            }
        }

        private void OnDestroy()
        {
            if (Instance != this)
            {
                return;
            }

            SceneManager.sceneLoaded -= OnSceneLoaded;
            World.Dispose();
            Instance = null;
        }
    }
}
