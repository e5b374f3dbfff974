/*
 * Returns the implementing object's values as a List of PairZr.
 */
using System.Collections.Generic;

namespace SyraVo
{
    public interface IGetZrList
    {
        List<PairZr> GetZrList();
    }
}
