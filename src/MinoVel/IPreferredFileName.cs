/*
 * Holds a settable preferred file name string for the implementing object.
 */
namespace MinoVel
{
    public interface IPreferredFileName
    {
        string PreferredFileName { get; set; }
    }
}
