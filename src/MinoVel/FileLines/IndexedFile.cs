namespace MinoVel.FileLines
{
    /// <summary>
    /// A file being processed, named by the file events; nothing here calls a member of it.
    /// </summary>
    public class IndexedFile
    {
    }
}
