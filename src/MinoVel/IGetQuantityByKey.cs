/*
 * Returns a double quantity looked up by a string key.
 */
namespace MinoVel
{
    public interface IGetQuantityByKey
    {
        double GetQuantityByKey(string key);
    }
}
