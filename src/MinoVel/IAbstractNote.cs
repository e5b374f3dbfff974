/*
 * Exposes a read-only abstract note string for the implementing object.
 */
namespace MinoVel
{
    public interface IAbstractNote
    {
        string AbstractNote { get; }
    }
}
