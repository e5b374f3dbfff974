/*
 * Lets an object return its Stl on request.
 */
namespace SyraVo
{
    public interface IGetStl
    {
        Stl GetStl();
    }
}
