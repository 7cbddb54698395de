/*
 * Base for loading screens. At Start it subscribes the three abstract handlers to
 * LoadingController's start, progress and completion events. At destroy it unsubscribes them if
 * the controller still exists.
 */
using UnityEngine;

namespace Features.Loading
{
    public abstract class AbstractLoadView : MonoBehaviour
    {
        [SerializeField]
        protected LoadingController loadingController;

        public abstract void OnLoadStart();
        public abstract void OnUpdateProgressValue(float inputValue);
        public abstract void OnComplete();

        protected virtual void Start()
        {
            loadingController.onLoadStart += OnLoadStart;
            loadingController.onSceneProgressLoadChanged += OnUpdateProgressValue;
            loadingController.onComplete += OnComplete;
        }

        protected virtual void OnDestroy()
        {
            // Unity's null check also fails for a controller that has already been destroyed.
            if (loadingController)
            {
                loadingController.onLoadStart -= OnLoadStart;
                loadingController.onSceneProgressLoadChanged -= OnUpdateProgressValue;
                loadingController.onComplete -= OnComplete;
            }
        }
    }
}
