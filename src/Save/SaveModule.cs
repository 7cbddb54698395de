using System.Collections.Generic;
using Features.Level;
using Features.Loading;
using Features.Modules;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Features.Save
{
    /// <summary>
    /// Keeps the run in PlayerPrefs as JSON. Data is null while no run is saved.
    /// </summary>
    public sealed class SaveModule : AbstractModule
    {
        private const string key = "PlayerData";

        /// <summary>
        /// Forgotten on every scene load, since they belong to the scene's modules.
        /// </summary>
        private readonly List<ISave> observers = new List<ISave>();

        public PlayerData Data { get; private set; }

        protected override void CreateModule()
        {
            if (PlayerPrefs.HasKey(key))
            {
                Data = JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString(key));
            }
            SceneManager.sceneLoaded += OnLoad;
            Loaded = true;
        }

        public void AddObserver(ISave observer)
        {
            observers.Add(observer);
        }

        /// <summary>
        /// Every observer writes its state into Data first, then Data is stored.
        /// </summary>
        public void Save()
        {
            observers.ForEach(o => o.Save());
            Store();
        }

        public void StartNewGame(bool storyMode, bool hardMode)
        {
            Data = new PlayerData(storyMode, hardMode);
            Store();
            LoadingController.Instance.LoadScene(SceneInfo.Game);
        }

        private void Store()
        {
            PlayerPrefs.SetString(key, JsonUtility.ToJson(Data));
        }

        private void OnLoad(Scene scene, LoadSceneMode mode)
        {
            observers.Clear();
        }

        public override void Dispose()
        {
            base.Dispose();
            SceneManager.sceneLoaded -= OnLoad;
        }
    }
}
