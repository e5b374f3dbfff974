namespace SyraVo;

/// <summary>
/// Point of a z-r contour, named by the contour interfaces; nothing here calls a member of it.
/// </summary>
public struct PairZr
{
}
