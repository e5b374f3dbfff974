namespace MinoVel;

/// <summary>
/// 二分查找结果集
/// </summary>
public enum BinarySearchResult
{
    /// <summary>
    /// 0b0001 = 1  未找到目标目标
    /// </summary>
    NotExisted = 0b0001,
    /// <summary>
    /// 0b0010 = 2  搜索到目标状态位置1 (True)
    /// </summary>
    CriticalFound = 0b0010,
    /// <summary>
    /// 0b0100 = 4  搜索到目标状态位置0 (False),向左侧移动一个1 返回
    /// </summary>
    FoundFloor = 0b0100,
    /// <summary>
    /// 0b1000 = 8  搜索到目标状态位置0 (False),向右侧移动一个1 返回
    /// </summary>
    FoundCeil = 0b1000
}
