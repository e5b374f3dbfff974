/*
 * Holds a settable source file string for the implementing object.
 */
namespace MinoVel
{
    public interface ISourceFile
    {
        string SourceFile { get; set; }
    }
}
