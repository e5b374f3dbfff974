using System.IO;

namespace MinoVel
{
	public static class BinIoUtil
	{
		public static void RunWithReader (System.Action<BinaryReader> action, System.Byte [] bytes)
		{
			using (var m = new MemoryStream (bytes))
			{
				using (var d = new BinaryReader (m))
				{
					action (d);
					return;
				}
			}
		}

		public static T GetWithReader <T> (System.Func<BinaryReader, T> Func, System.Byte [] bytes)
		{
			using (var m = new MemoryStream (bytes))
			{
				using (var d = new BinaryReader (m))
				{
					// The reader and stream are disposed on return, so the function must not hand
					// back the reader or keep using it afterwards.
					return Func (d);
				}
			}
		}


		public static byte [] GetBytesWithWriter (System.Action <BinaryWriter> action)
		{
			using (var m = new MemoryStream ())
			{
				using (var d = new BinaryWriter (m))
				{
					action (d);
					// ToArray is read while the writer is still open, so bytes the writer has
					// buffered but not flushed may be left out of the result.
					return m.ToArray ();
				}
			}
		}

	public static byte [] ToBytes (this IWriteBin src)
			=> GetBytesWithWriter (d => src.WriteBin (d));

	}

}
