/*
 * Selects among three ratio-to-RGB functions: NormalizedPositiveErf, NormalizedErf and Linear.
 */
namespace Hi.Coloring
{
    public enum RatioRgbFuncEnum
    {
        NormalizedPositiveErf,
        NormalizedErf,
        Linear,
    }
}
