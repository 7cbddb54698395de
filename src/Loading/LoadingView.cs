/*
 * Loading screen that fills an image toward the latest progress target. OnLoadStart resets the
 * fill, starts the intro animation and a per-frame lerp; each progress value moves the target;
 * OnComplete sets it to full and plays the closing animation.
 */
using Features.Animation;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Loading
{
    public class LoadingView : AbstractLoadView
    {
        [SerializeField] 
        protected Image imageView;

        [SerializeField] 
        protected WindowAnimationController animationController;

        /// <summary>
        /// Keeps the bar ahead of Unity's progress: 0.9, the level reached before activation, gives
        /// a target of 1.0.
        /// </summary>
        protected const float addValue = 0.1f;
        protected float target;
        protected WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        public override void OnLoadStart()
        {
            target = 0f;
            imageView.fillAmount = 0;
            animationController.StartAnimation();
            StartCoroutine(UpdateView());
        }

        protected System.Collections.IEnumerator UpdateView()
        {
            while (isActiveAndEnabled)
            {
                // Uses unscaled time so the bar moves while timeScale is 0. Each frame it covers a
                // fraction of the gap, for example about 1.6% at 0.016 s, so it approaches the
                // target without jumping.
                imageView.fillAmount = Mathf.Lerp(imageView.fillAmount, target, Time.unscaledDeltaTime);
                yield return waitForEndOfFrame;
            }
        }

        public override void OnUpdateProgressValue(float inputValue)
        {
            target = inputValue + addValue;
        }

        public override void OnComplete()
        {
            target = 1f;
            animationController.EndAnimation();
        }
    }
}
