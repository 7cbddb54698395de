/*
 * Named kinds of dialogue sprite animation; by declaration order FadeIn is 0.
 */
namespace Features.Dialogue
{
    public enum SpriteAnimation
    {
        FadeIn,
        FadeOut,
        Spin
    }
}
