namespace SyraVo;

/// <summary>
/// Integer 2D vector.
/// </summary>
public struct Vec2i(int x, int y)
{
    public int x = x;
    public int y = y;
}
