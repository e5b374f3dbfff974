/*
 * Produces a duplicate typed as object, taking any extra arguments as params.
 */
namespace MinoVel
{
    public interface IDuplicate
    {
        object Duplicate(params object[] res);
    }
}
