namespace SyraVo
{
    /// <summary>
    /// 向量接口
    /// </summary>
    public interface IVec<T>
    {
        /// <summary>
        /// Number of components that the indexer accepts.
        /// </summary>
        int Rank { get; }

        /// <summary>
        /// 向量
        /// </summary>
        T this[int index] { get; }
    }
}
