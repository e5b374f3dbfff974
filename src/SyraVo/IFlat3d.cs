namespace SyraVo;

public interface IFlat3d
{
    /// <summary>
    /// 获取轴方向
    /// </summary>
    vec3d_t GetNormal();

    /// <summary>
    /// 轴与原点距离
    /// </summary>
    double GetDistanceToOrigin();

    /// <summary>
    /// 轴位置
    /// </summary>
    vec3d_t GetLocate();

    /// <summary>
    /// 获取平面位置
    /// </summary>
    public static vec3d_t GetLocate(vec3d_t normal, double distanceToOrigin)
    {
        // With plane n·x + d = 0 and unit n, the foot from the origin is -d·n.
        return normal * -distanceToOrigin;
    }
}
