using System;
using System.IO;
using Features.Loading;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Features.Tests
{
    /// <summary>
    /// Starts a fresh application through the example's own setup, with its own PlayerPrefs file,
    /// and drives it with the commands of the start.
    /// </summary>
    public abstract class Game : IDisposable
    {
        protected readonly StringWriter Out = new StringWriter();
        protected readonly StringWriter Err = new StringWriter();
        protected readonly string Prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs.json");

        protected Game() => Restart();

        /// <summary>
        /// Quits the running application and starts a new one on the same PlayerPrefs file.
        /// </summary>
        protected void Restart()
        {
            Engine.Reset();
            LoadingController.Instance = null;
            Engine.Out = Out;
            Engine.Err = Err;
            Example.Program.Start(Prefs);
        }

        protected static void Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Commands.Execute(command);
            }
        }

        protected static string Look() => Commands.Look();

        public void Dispose()
        {
            Engine.Reset();
            File.Delete(Prefs);
        }
    }
}
