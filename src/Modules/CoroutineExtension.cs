using UnityEngine;

namespace Features.Modules
{
    /// <summary>
    /// Holds one coroutine of its owner. Setting Coroutine stops the one held before.
    /// </summary>
    public sealed class CoroutineExtension
    {
        private readonly MonoBehaviour owner;
        private Coroutine coroutine;

        public CoroutineExtension(MonoBehaviour owner)
        {
            this.owner = owner;
        }

        public Coroutine Coroutine
        {
            get => coroutine;
            set
            {
                Stop();
                coroutine = value;
            }
        }

        public void Stop()
        {
            if (coroutine != null)
            {
                owner.StopCoroutine(coroutine);
                coroutine = null;
            }
        }
    }
}
