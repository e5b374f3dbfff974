using System.Xml;

namespace MinoVel.XmlUtils
{
    public static class XmlUtil
    {
        /// <summary>
        /// Reads what <see cref="XmlConvert.ToDouble"/> reads, INF, -INF and NaN included, and
        /// returns false instead of throwing.
        /// </summary>
        public static bool TryToDouble(string s, out double value)
        {
            try
            {
                value = XmlConvert.ToDouble(s);
                return true;
            }
            catch (System.Exception e) when (e is System.FormatException or System.OverflowException or System.ArgumentNullException)
            {
                value = double.NaN;
                return false;
            }
        }
    }
}
