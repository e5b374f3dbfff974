/*
 * Writes triangles from a flat array of doubles as Wavefront OBJ text, 15 values per triangle: RGB
 * colour, normal, then three x,y,z vertices. The path overload opens a file and passes the writer
 * to the TextWriter overload, which writes three coloured vertex lines, one normal line and one
 * face line for each triangle.
 */
using System.Globalization;
using System.Text;

namespace SyraVo;
public static class ObjUtil
{
    public static void WriteText(string file, double[] rgbTrisNativeArray)
    {
        if (rgbTrisNativeArray is null)
        {
            throw new ArgumentNullException(nameof(rgbTrisNativeArray));
        }

        // append false overwrites an existing file, and UTF8Encoding(false) writes no byte order
        // mark.
        using var sw = new StreamWriter(file, append: false, encoding: new UTF8Encoding(false));
        WriteText(sw, rgbTrisNativeArray);
    }

    // https://en.wikipedia.org/wiki/Wavefront_.obj_file#Geometric_vertices
    public static void WriteText(TextWriter w, double[] rgbTrisNativeArray)
    {
        ArgumentNullException.ThrowIfNull(w);
        if (rgbTrisNativeArray is null)
        {
            throw new ArgumentNullException(nameof(rgbTrisNativeArray));
        }

        // Integer division drops a trailing partial triangle, so a 32-element array yields two
        // triangles and ignores the last two values.
        int triCount = rgbTrisNativeArray.Length / 15;

        // Invariant culture keeps the decimal separator a period on any locale.
        CultureInfo culture = CultureInfo.InvariantCulture;

        // This also changes the line ending on the caller's writer for any later output.
        w.NewLine = "\n";
        w.WriteLine(@"# WaveFront Object File
# https://en.wikipedia.org/wiki/Wavefront_.obj_file
");

        for (int t = 0; t < triCount; t++)
        {
            int i = t * 15;
            float cr = (float)rgbTrisNativeArray[i];
            float cg = (float)rgbTrisNativeArray[i + 1];
            float cb = (float)rgbTrisNativeArray[i + 2];
            float nx = (float)rgbTrisNativeArray[i + 3];
            float ny = (float)rgbTrisNativeArray[i + 4];
            float nz = (float)rgbTrisNativeArray[i + 5];

            for (int j = 0; j < 3; j++)
            {
                float x = (float)rgbTrisNativeArray[i + 6 + j * 3];
                float y = (float)rgbTrisNativeArray[i + 7 + j * 3];
                float z = (float)rgbTrisNativeArray[i + 8 + j * 3];
                w.Write(@"v ");
                w.Write(x.ToString("0.#############################", culture));
                w.Write(' ');
                w.Write(y.ToString("0.#############################", culture));
                w.Write(' ');
                w.Write(z.ToString("0.#############################", culture));
                w.Write(' ');
                // Colour follows position on each v line as x y z r g b.
                w.Write(cr.ToString("0.#############################", culture));
                w.Write(' ');
                w.Write(cg.ToString("0.#############################", culture));
                w.Write(' ');
                w.WriteLine(cb.ToString("0.#############################", culture));
            }

            w.Write(@"vn ");
            w.Write(nx.ToString("0.#############################", culture));
            w.Write(' ');
            w.Write(ny.ToString("0.#############################", culture));
            w.Write(' ');
            w.WriteLine(nz.ToString("0.#############################", culture));

            // Negative indices count back from the latest entries, so -3 -2 -1 are the three
            // vertices just written and //-1 is the normal just written, which needs no running
            // index.
            w.WriteLine(@"f -3//-1 -2//-1 -1//-1");
        }
    }
}
