/*
 * Minimal dialogue animation contract with a single Play call, used by the sprite fades.
 */
namespace Features.Dialogue
{
    interface IAnimation
    {
        void Play();
    }
}
