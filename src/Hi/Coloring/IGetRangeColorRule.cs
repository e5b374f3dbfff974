/*
 * Lets an object hand out a RangeColorRule on request.
 */
namespace Hi.Coloring
{
    public interface IGetRangeColorRule
    {
        RangeColorRule GetRangeColorRule();
    }
}
