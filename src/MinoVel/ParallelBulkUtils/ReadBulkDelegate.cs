/*
 * Callback shape that reads the items between begin and end into a list.
 */
using System.Collections.Generic;

namespace MinoVel.ParallelBulkUtils
{
    public delegate List<TData> ReadBulkDelegate<TData>(int begin, int end);
}
