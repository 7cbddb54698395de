/*
 * Interaction point base that gets a module of type T from the game world. Start waits one frame
 * at a time until GameManager.Instance exists, so module stays null until then.
 */
using Features.Input;
using Features.Modules;
using System.Collections;
using UnityEngine;

namespace Features.Interaction
{
    public abstract class ProvidedInteractPoint<T> : AbstractInteractionPoint where T : AbstractModule
    {
        protected T module;

        protected IEnumerator Start()
        {
            yield return new WaitUntil(() => GameManager.Instance != null);
            module = GameManager.Instance.World.GetModule<T>();
        }
    }
}
