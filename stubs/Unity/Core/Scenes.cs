// Stand-in for the Unity engine: scenes the host registered, loaded at once or over frames.
using System;
using StandIn;

namespace UnityEngine
{
    /// <summary>A scene load in progress: progress stops at 0.9 until allowSceneActivation is set.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal SceneData scene;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>A registered scene.</summary>
    public readonly struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data) => this.data = data;

        public string name => data?.name;

        public int buildIndex => data?.buildIndex ?? -1;
    }

    /// <summary>Loads the scenes the host registered with Engine.RegisterScene.</summary>
    public static class SceneManager
    {
        /// <summary>Raised after a scene is built (for the first scene too).</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);

        /// <summary>Replaces the scene at once.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        /// <summary>Loads over the next frames; the switch happens in the frame after activation is allowed at 0.9.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadSceneAsync(sceneName);

        internal static void Loaded(Scene scene)
        {
            foreach (var handler in sceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    ((Action<Scene, LoadSceneMode>)handler)(scene, LoadSceneMode.Single);
                }
                catch (Exception e)
                {
                    Engine.Log(e);
                }
            }
        }

        internal static void Forget() => sceneLoaded = null;
    }
}
