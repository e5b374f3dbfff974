namespace MinoVel.PathUtils;
/// <summary>
/// PathRoot reads its exception message fragments and read-only suffix as static members here.
/// </summary>
public class Lang
{
}
