/*
 * Adds reading from a BinaryReader to IWriteBin's writing, giving two-way binary IO.
 */
using System.IO;

namespace MinoVel
{
    public interface IBinaryIo : IWriteBin
    {
        void ReadBin(BinaryReader reader);
    }
}
