/*
 * Converts an object into a presentation DTO, typed only as object.
 */
namespace MinoVel
{
    public interface IToPresentDto
    {
        object ToPresentDto();
    }
}
