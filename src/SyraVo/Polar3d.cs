namespace SyraVo;

/// <summary>
/// Cylindrical coordinate: radius r and angle in the XY plane, height z.
/// </summary>
public struct Polar3d(double r, double angle_rad, double z)
{
    public double r = r;
    public double angle_rad = angle_rad;
    public double z = z;
}
