/*
 * Callback shape that receives a file string and returns nothing.
 */
namespace MinoVel.XmlUtils
{
    public delegate void SetFileDelegate(string file);
}
