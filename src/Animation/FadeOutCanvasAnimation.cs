/*
 * Closing animation that fades a CanvasGroup from 1 down to 0.
 */
namespace Features.Animation
{
    public class FadeOutCanvasAnimation : FadeCanvasAnimation, EndAnimation
    {
        public void PlayEnd() => Play(1, 0);
    }
}
