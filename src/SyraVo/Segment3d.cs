namespace SyraVo;

/// <summary>
/// Line segment between two points.
/// </summary>
public record struct Segment3d(vec3d_t P0, vec3d_t P1);
