using System;
using System.IO;
using Features.Modules;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// The start: plays the part of Unity's player for the game in src/ and hands standard input to
    /// the stand-in's command reader.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Sets the assets root and the PlayerPrefs file, registers the two scenes in build order and
        /// loads the first one.
        /// </summary>
        public static void Start(string prefsPath)
        {
            Engine.AssetsRoot = FindAssetsRoot();
            Engine.PrefsPath = prefsPath;
            Engine.RegisterScene("Menu", () =>
            {
                new GameObject("GameManager").AddComponent<GameManager>();
                UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Loading").WaitForCompletion());
            });
            Engine.RegisterScene("Game", () => { });
            SceneManager.LoadScene("Menu");
        }

        public static void Main()
        {
            Start(Path.Combine(Environment.CurrentDirectory, "player.prefs.json"));
            Commands.Run(Console.In);
            Engine.Quit();
        }

        /// <summary>
        /// The folder standing for Assets/Features: the repository's src/, found above the program.
        /// </summary>
        private static string FindAssetsRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "src", "addressables.json")))
            {
                dir = dir.Parent;
            }

            return Path.Combine(dir.FullName, "src");
        }
    }
}
