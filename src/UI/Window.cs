/*
 * Base class for UI windows. Awake sets the Canvas to screen-space-camera mode on the main camera
 * at planeDistance. Open and Close flip Opened and run the start or end animation, and focus
 * changes are raised through OnFocus. The overloads that take a WindowInfo pass navigation on to
 * the UiModule given in Initialize, and they act only while this window is open.
 */
using System;
using Features.Animation;
using UnityEngine;

namespace Features.UI
{
    [RequireComponent(typeof(WindowAnimationController))]
    public class Window : MonoBehaviour
    {
        [SerializeField] protected WindowInfo windowInfo;
        [SerializeField] protected int planeDistance = 1;
        protected bool isFocused;
        protected WindowAnimationController animationController;
        protected UiModule controller;
        
        public bool IsFocused
        {
            get => isFocused;
            set
            {
                // OnFocus fires only on a real change, so focusing a window that is already
                // focused raises nothing.
                if (isFocused != value)
                {
                    isFocused = value;
                    OnFocus(isFocused);
                }
            }
        }
        public bool Opened { get; protected set; }
        public WindowInfo WindowInfo => windowInfo;
        public event Action<bool> OnFocus = _ => { };
        
        protected virtual void Awake()
        {
            animationController = GetComponent<WindowAnimationController>();
            var canvas = GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = Camera.main;
            canvas.pixelPerfect = true;            
            canvas.planeDistance = planeDistance;
        }

        public void Focus(bool focused)
        {
            IsFocused = focused;
        }
        
        public virtual void Initialize(UiModule controller)
        {
            this.controller = controller;
        }
        
        public virtual void Open()
        {
            if (Opened)
            {
                return;
            }

            Opened = true;
            
            animationController.StartAnimation();
        }
        public virtual void Close(Action callback = null)
        {
            if (!Opened)
            {
                return;
            }

            // Opened is cleared before the animation, so a second Close while it is running
            // returns early.
            Opened = false;
            animationController.EndAnimation(callback);
        }
        
        public virtual void Open(WindowInfo info, bool closePrevious)
        {
            if (!Opened)
            {
                return;
            }
            
            if (closePrevious)
            {
                // The next window is opened from the close callback passed to EndAnimation.
                Close(() => controller.Open(info, closePrevious));
            }
            else
            {
                controller.Open(info, closePrevious);
            }
        }

        public virtual void Close(WindowInfo info)
        {
            if (!Opened)
            {
                return;
            }
                        
            controller.Close();
        }
    }
}
