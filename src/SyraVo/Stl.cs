namespace SyraVo;

/// <summary>
/// Triangle mesh named by the mesh interfaces; nothing here calls a member of it.
/// </summary>
public class Stl
{
}
