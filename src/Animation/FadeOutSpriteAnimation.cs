/*
 * Fades a CanvasGroup from 1 to 0 through the dialogue IAnimation contract.
 */
using Features.Dialogue;

namespace Features.Animation
{
    public class FadeOutSpriteAnimation : FadeCanvasAnimation, IAnimation
    {
        public void Play() => Play(1, 0);
    }
}
