/*
 * Interaction point that, when acted on, asks UiModule to open the configured window and passes
 * closePrevious along with it.
 */
using Features.Modules;
using Features.UI;
using UnityEngine;

namespace Features.Interaction
{
    public class OpenInteractPoint : ProvidedInteractPoint<UiModule>
    {
        [SerializeField] protected WindowInfo windowInfo;
        [SerializeField] protected bool closePrevious = true;

        public override void Act()
        {
            module.Open(windowInfo, closePrevious);
        }
    }
}
