/*
 * Writes the same 15-doubles-per-triangle array as a binary little-endian PLY file, with a text
 * header followed by vertex records and then face records. Each triangle gets three unshared
 * vertices carrying its colour clamped to bytes, and its normal is dropped. The header text must
 * be flushed to the stream before the binary body begins.
 */
using System.Text;

namespace SyraVo;
public static class PlyUtil
{
    public static void WriteBin(string file, double[] rgbTrisNativeArray)
    {
        if (rgbTrisNativeArray is null)
        {
            throw new ArgumentNullException(nameof(rgbTrisNativeArray));
        }

        using FileStream fs = File.Open(file, FileMode.Create);
        WriteBin(fs, rgbTrisNativeArray);
    }

    public static void WriteBin(Stream fs, double[] rgbTrisNativeArray)
    {
        ArgumentNullException.ThrowIfNull(fs);
        if (rgbTrisNativeArray is null)
        {
            throw new ArgumentNullException(nameof(rgbTrisNativeArray));
        }

        // These counts go into the header's element lines, and readers size the binary body from
        // them.
        int triCount = rgbTrisNativeArray.Length / 15;
        int vertexCount = triCount * 3;

        // leaveOpen keeps the stream open when this writer is disposed. Disposing it at the end of
        // the block flushes the buffered header before any binary data, so the header is not
        // written after the body.
        using (var sw = new StreamWriter(fs, new UTF8Encoding(false), -1, leaveOpen: true))
        {
            sw.NewLine = "\n";
            sw.WriteLine(@"ply");
            sw.WriteLine(@"format binary_little_endian 1.0");
            sw.WriteLine(@"comment WaveFront Object File converted by SyraVoRenderer");
            sw.WriteLine($"element vertex {vertexCount}");
            sw.WriteLine(@"property float x");
            sw.WriteLine(@"property float y");
            sw.WriteLine(@"property float z");
            sw.WriteLine(@"property uchar red");
            sw.WriteLine(@"property uchar green");
            sw.WriteLine(@"property uchar blue");
            sw.WriteLine($"element face {triCount}");
            sw.WriteLine(@"property list uchar uint vertex_indices");
            sw.WriteLine(@"end_header");
        }

        // BinaryWriter writes little-endian, which matches the declared format. Each vertex takes
        // 15 bytes: three 4-byte floats and three colour bytes.
        using (var bw = new BinaryWriter(fs, new UTF8Encoding(false), leaveOpen: true))
        {
            for (int t = 0; t < triCount; t++)
            {
                int i = t * 15;
                byte cr = ToByte(rgbTrisNativeArray[i]);
                byte cg = ToByte(rgbTrisNativeArray[i + 1]);
                byte cb = ToByte(rgbTrisNativeArray[i + 2]);

                for (int j = 0; j < 3; j++)
                {
                    float x = (float)rgbTrisNativeArray[i + 6 + j * 3];
                    float y = (float)rgbTrisNativeArray[i + 7 + j * 3];
                    float z = (float)rgbTrisNativeArray[i + 8 + j * 3];
                    bw.Write(x);
                    bw.Write(y);
                    bw.Write(z);
                    bw.Write(cr);
                    bw.Write(cg);
                    bw.Write(cb);
                }
            }

            // Vertices were written in triangle order, so face j points at 3j, 3j+1 and 3j+2. Each
            // face record is the count byte 3 followed by three uints.
            for (int j = 0; j < triCount; j++)
            {
                bw.Write((byte)3);
                bw.Write((uint)(j * 3));
                bw.Write((uint)(j * 3 + 1));
                bw.Write((uint)(j * 3 + 2));
            }
        }
    }

    /// <summary>
    /// Clamps to 0 and 255 outside (0,1). For example, 0.5 gives 127.5, and Math.Round rounds
    /// halves to even by default, so the result is 128.
    /// </summary>
    private static byte ToByte(double d)
    {
        if (d <= 0.0)
        {
            return 0;
        }

        if (d >= 1.0)
        {
            return byte.MaxValue;
        }

        return (byte)Math.Round(d * 255.0);
    }
}
