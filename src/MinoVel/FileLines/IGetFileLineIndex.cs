/*
 * Lets an object report its position as a FileLineIndex value.
 */
namespace MinoVel.FileLines
{
    public interface IGetFileLineIndex
    {
        FileLineIndex GetFileLineIndex();
    }
}
