/*
 * Runs callbacks over a BinaryReader on an existing byte array or a BinaryWriter on a new
 * MemoryStream, disposing both once the callback returns; ToBytes feeds an IWriteBin's WriteBin
 * output through the writer path.
 */
using System.IO;

namespace MinoVel
{
	public static class BinIoUtil
	{
		public static void RunWithReader (System.Action<BinaryReader> action, System.Byte [] bytes)
		{
			using (var stream = new MemoryStream (bytes))
			{
				using (var reader = new BinaryReader (stream))
				{
					action (reader);
				}
			}
		}

		public static T GetWithReader <T> (System.Func<BinaryReader, T> func, System.Byte [] bytes)
		{
			using (var stream = new MemoryStream (bytes))
			{
				using (var reader = new BinaryReader (stream))
				{
					return func (reader);
				}
			}
		}


		public static byte [] GetBytesWithWriter (System.Action <BinaryWriter> action)
		{
			using (var stream = new MemoryStream ())
			{
				using (var writer = new BinaryWriter (stream))
				{
					action (writer);
					// Taken before disposal, so the array holds what the action wrote.
					return stream.ToArray ();
				}
			}
		}

	public static byte [] ToBytes (this IWriteBin src)
			=> GetBytesWithWriter (d => src.WriteBin (d));

	}

}
