/*
 * Lets an object return an IndexedFileLine on request.
 */
namespace MinoVel.FileLines
{
    public interface IGetIndexedFileLine
    {
        IndexedFileLine GetIndexedFileLine();
    }
}
