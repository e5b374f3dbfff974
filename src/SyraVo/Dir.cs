/*
 * Names the three axes X, Y and Z, valued 0, 1 and 2.
 */
namespace SyraVo
{
    public enum Dir
    {
        X, Y, Z
    }
}
