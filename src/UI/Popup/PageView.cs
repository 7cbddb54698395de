/*
 * One page in a popup sequence. Init hides the page and links it to its PopupView. Open plays the
 * start animation, which marks the page opened through its callback. Close plays the end
 * animation, whose callback asks the popup to show the next page.
 */
using Features.Animation;
using UnityEngine;

namespace Features.UI.Popup
{
    [RequireComponent(typeof(WindowAnimationController))]
    public class PageView : MonoBehaviour
    {
        private PopupView popupView;
        private WindowAnimationController animator;
        public bool Opened { get; private set; }
        
        public void Init(PopupView popup)
        {
            popupView = popup;
            animator = GetComponent<WindowAnimationController>();
            gameObject.SetActive(false);
        }

        public void Open()
        {
            animator.StartAnimation(OnStart);
        }
        
        private void OnStart()
        {
            Opened = true;
        }
        
        private void OnEnd()
        {
            popupView.ShowNext();
        }

        public void Close()
        {
            // A page whose opening callback has not run yet ignores Close.
            if (!Opened)
            {
                return;
            }
            animator.EndAnimation(OnEnd);
        }
    }
}
