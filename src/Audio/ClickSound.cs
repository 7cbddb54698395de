/*
 * Plays its configured sound whenever the object receives a pointer click.
 */
using Features.Modules;
using UnityEngine.EventSystems;

namespace Features.Audio
{
    public class ClickSound : BaseSound, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData) => Play();
    }
}
