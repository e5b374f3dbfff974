/*
 * Pairs a settable name string with a settable note string.
 */
namespace MinoVel
{
    public interface INameNote
    {
        string Name { get; set; }
        string Note { get; set; }
    }
}
