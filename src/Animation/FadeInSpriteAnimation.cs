/*
 * Fades a CanvasGroup from 0 to 1 through the dialogue IAnimation contract.
 */
using Features.Dialogue;

namespace Features.Animation
{
    public class FadeInSpriteAnimation : FadeCanvasAnimation, IAnimation
    {
        public void Play() => Play(0, 1);
    }
}
