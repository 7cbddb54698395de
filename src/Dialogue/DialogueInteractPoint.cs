/*
 * Interaction point that starts the dialogue with this id in the localization module when acted
 * on, optionally closing the previous window; select and deselect do nothing.
 */
using Features.Input;
using Features.Localization;
using Features.Modules;
using Features.UI;
using System.Collections;
using UnityEngine;

namespace Features.Dialogue
{
    public class DialogueInteractPoint : AbstractInteractionPoint
    {
        [SerializeField] protected WindowInfo windowInfo = WindowInfo.Dialogue;
        [SerializeField] protected string id;
        [SerializeField] protected bool closePrevious;
        protected LocModule module;

        /// <summary>
        /// Write-only, so other code can change which dialogue Act starts.
        /// </summary>
        public string Id { set => id = value; }

        /// <summary>
        /// Waits frame by frame until GameManager.Instance exists, then fetches LocModule; Act
        /// needs this to have finished.
        /// </summary>
        protected IEnumerator Start()
        {
            yield return new WaitUntil(() => GameManager.Instance != null);
            module = GameManager.Instance.World.GetModule<LocModule>();
        }


        public override void Act() => module.StartDialogue(id, windowInfo, closePrevious);
        public override void Select() { }
        public override void Deselect() { }
    }
}
