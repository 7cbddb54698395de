/*
 * Sound clip names; PlaySound(int) relies on this order, so Click is 0.
 */
namespace Features.Audio
{
    public enum Sounds
    {
        Click,
        Fart,
        Gay,
    }
}
