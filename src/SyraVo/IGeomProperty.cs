/*
 * Holds a settable geometry source as an IGetStl that may be null.
 */
namespace SyraVo
{
    public interface IGeomProperty
    {
        IGetStl? Geom { get; set; }
    }
}
