/*
 * Sets, clears, tests and toggles single bits in int values and BitArray instances.
 */
using System.Collections;

namespace MinoVel 
{
	public static class BitUtil
	{
		/// <summary>
		/// Writes back through ref, so the caller's variable changes too; e.g. 0 with pos 3 and
		/// true becomes 8.
		/// </summary>
		public static int SetBit (ref this int src, int pos, bool v)
		{
			if (v)
			{
				src = src | (1 << pos);
			}
			else
			{
				src = src & ~(1 << pos);
			}

			return src;
		}

		public static int GetSetBit (this int src, int pos, bool v)
		{
			if (v)
			{
				src |= (1 << pos);
			}
			else
			{
				src &= ~(1 << pos);
			}

			return src;
		}

		public static bool GetBit (this int src, int pos)
			=> (src & (1 << pos)) != 0;

		public static BitArray SwitchBit(this BitArray hdl, int pos){
			hdl [pos] = !hdl [pos];
			return hdl;
		}
	}

}
