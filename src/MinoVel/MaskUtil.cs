/*
 * Sets or clears flag bits on int-sized structs by boxing to int, ORing with the mask or ANDing
 * with its inverse, then casting back.
 */
namespace MinoVel
{
    public static class MaskUtil
    {
        public static T GetMaskedValue<T>(this T src, T mask, bool isCommitting)
          where T : struct
        {
            // Unboxing to int throws InvalidCastException unless T is int or an int-based enum.
            int s = (int)(object)src;
            int m = (int)(object)mask;

            // Example: src 5 (0101) and mask 3 (0011) give 7 when committing and 4 when clearing.
            if (isCommitting)
            {
                return (T)(object)(s | m);
            }
            return (T)(object)(s & ~m);
        }
        public static void SetMask<T>(this ref T src, T mask, bool isCommitting)
            where T : struct
        {
            int s = (int)(object)src;
            int m = (int)(object)mask;

            if (isCommitting)
            {
                src = (T)(object)(s | m);
            }
            else
            {
                src = (T)(object)(s & ~m);
            }
        }
    }
}
