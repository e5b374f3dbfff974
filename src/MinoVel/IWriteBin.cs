/*
 * Writes an object's binary form to a caller-supplied BinaryWriter.
 */
using System.IO;

namespace MinoVel
{
    public interface IWriteBin
    {
        void WriteBin(BinaryWriter writer);
    }
}
