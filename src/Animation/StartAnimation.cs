/*
 * Contract for opening animations: Play starts one and Stop interrupts it.
 */
namespace Features.Animation
{
    public interface StartAnimation
    {
        public void Play();

        public void Stop();
    }
}
