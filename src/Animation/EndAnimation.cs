/*
 * Contract for closing animations: PlayEnd starts one and Stop interrupts it.
 */
namespace Features.Animation
{
    public interface EndAnimation
    {
        public void PlayEnd();

        public void Stop();
    }
}
