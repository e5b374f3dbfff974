/*
 * Exposes a read-only URI string for the implementing object.
 */
namespace MinoVel
{
    public interface IUriGetter
    {
        string Uri { get; }
    }
}
