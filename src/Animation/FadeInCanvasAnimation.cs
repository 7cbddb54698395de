/*
 * Fades a CanvasGroup in from 0 to 1, setting alpha to 0 in Awake so it starts invisible.
 */
namespace Features.Animation
{
    public class FadeInCanvasAnimation : FadeCanvasAnimation, StartAnimation
    {
        protected override void Awake()
        {
            base.Awake();

            canvasGroup.alpha = 0;
        }

        public void Play() => Play(0, 1);
    }
}
