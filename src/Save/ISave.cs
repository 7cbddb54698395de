/*
 * Contract for objects that can persist their state through Save.
 */
namespace Features.Save
{
    public interface ISave
    {
        void Save();
    }
}
