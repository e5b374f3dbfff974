using System;

namespace MinoVel
{
    /// <summary>
    /// 可被切片的工作对象。
    /// </summary>
    public interface IPacedJob
    {
        /// <summary>
        /// 执行下一个切片。
        /// </summary>
        /// <param name="playee">限流执行者</param>
        bool TryRunNextChunk(PacePlayee playee);
        /// <summary>
        /// 放弃此工作。
        /// </summary>
        void Abandon(Exception reason)
        {

        }
    }
}
