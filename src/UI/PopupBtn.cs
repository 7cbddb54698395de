/*
 * Opens the assigned PopupView on click; Click lets code trigger the same action.
 */
using Features.UI.Popup;
using UnityEngine;

namespace Features.UI
{
    public sealed class PopupBtn : AbstractButton
    {
        [SerializeField] private PopupView popupView;
        
        public void Click()
        {
            OnClick();
        }

        protected override void OnClick()
        {
            popupView.Open();
        }
    }
}
