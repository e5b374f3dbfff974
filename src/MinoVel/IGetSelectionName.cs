/*
 * Lets an object return the name used for its selection.
 */
namespace MinoVel
{
    public interface IGetSelectionName
    {
        string GetSelectionName();
    }
}
