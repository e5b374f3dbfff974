/*
 * Looks up command text strings by string key through a read-only indexer.
 */
namespace MinoVel
{
    public interface ICommandTextSource
    {
        string this[string key] { get; }
    }
}
