/*
 * Covers small helpers: runtime type names, binary write and read round trips, bit and mask edits
 * on integers and flag enums, factories for unstarted tasks, and the ".default" name marker for
 * resource files and folders.
 */
using System.Collections;
using MinoVel;
using SyraVo;

namespace Tests;

public class SmallUtilTests
{
    [Flags]
    private enum Mode { Read = 1, Write = 4 }

    /// <summary>
    /// Writes an int followed by BinaryWriter's length-prefixed string.
    /// </summary>
    private sealed class Pair(int a, string b) : IWriteBin
    {
        public void WriteBin(BinaryWriter writer) { writer.Write(a); writer.Write(b); }
    }

    [Fact]
    public void KindName_NamesTheRuntimeTypeAndPassesNullThrough()
    {
        // The cast to object makes KindName report the runtime type of the boxed struct.
        Assert.Equal(nameof(vec3d_t), ((object)new vec3d_t(1, 2, 3)).KindName());
        Assert.Equal("String", "s".KindName());
        Assert.Null(((Type)null).KindName());
        Assert.Null(((object)null).KindName());
    }

    [Fact]
    public void BinIoUtil_WritesBytesThatReadBack()
    {
        // The bytes are 4 for the int, 1 for the length prefix and 2 for "ab", which is 7; after
        // reading the int, 3 remain.
        var bytes = new Pair(7, "ab").ToBytes();
        Assert.Equal((7, "ab"), BinIoUtil.GetWithReader(r => (r.ReadInt32(), r.ReadString()), bytes));
        long left = -1;
        BinIoUtil.RunWithReader(r => { r.ReadInt32(); left = r.BaseStream.Length - r.BaseStream.Position; }, bytes);
        Assert.Equal(3, left);
    }

    [Fact]
    public void BitUtil_SetsClearsReadsAndSwitchesBits()
    {
        var v = 5;
        // SetBit changes v in place: 5 is 0b101, and setting bit 3 gives 0b1101 = 13.
        Assert.Equal(13, v.SetBit(3, true));
        Assert.Equal(13, v);
        // GetSetBit only returns the changed value: clearing bit 2 of 13 gives 0b1001 = 9, while v
        // stays 13.
        Assert.Equal(9, v.GetSetBit(2, false));
        Assert.Equal(13, v);
        Assert.Equal(9, v.SetBit(2, false));
        Assert.True(v.GetBit(3) && !v.GetBit(2));
        var bits = new BitArray(3);
        // SwitchBit flips the bit and returns the same BitArray, so the first read sees true and
        // the second flip, read left to right, sees false.
        Assert.True(bits.SwitchBit(1)[1] && !bits.SwitchBit(1)[1]);
    }

    [Fact]
    public void MaskUtil_CommitsOrClearsTheMaskBits()
    {
        // true sets the mask bits (5 | 4 = 5); false clears them (5 & ~4 = 1).
        Assert.Equal(5, 5.GetMaskedValue(4, true));
        Assert.Equal(1, 5.GetMaskedValue(4, false));
        var mode = Mode.Read;
        // SetMask changes the enum variable in place.
        mode.SetMask(Mode.Write, true);
        Assert.Equal(Mode.Read | Mode.Write, mode);
        mode.SetMask(Mode.Read, false);
        Assert.Equal(Mode.Write, mode);
        Assert.Throws<InvalidCastException>(() => 5L.GetMaskedValue(4L, true));
    }

    [Fact]
    public async Task TaskUtil_MakesUnstartedTasksAndUnwrapsValueTasks()
    {
        var seen = 0;
        // GenTask returns a task in the Created state that the caller has to start.
        var task = TaskUtil.GenTask<int>(x => seen = x, 3);
        Assert.Equal(TaskStatus.Created, task.Status);
        task.RunSynchronously();
        Assert.Equal(3, seen);
        var square = TaskUtil.GenTask<int, int>(x => x * x, 4);
        square.Start();
        Assert.Equal(16, await square);
        // The token is already cancelled, so Start throws InvalidOperationException and the task
        // ends Canceled.
        var cancelled = TaskUtil.GenTask<int, int>(x => x, 1, new CancellationToken(true));
        Assert.Throws<InvalidOperationException>(() => cancelled.Start());
        Assert.True(cancelled.IsCanceled);
        Assert.Equal(2, new ValueTask<int>(2).GetTaskAwaiterResult());
        // The original IOException is rethrown, not an AggregateException.
        Assert.Throws<IOException>(() => new ValueTask(Task.FromException(new IOException())).GetTaskAwaiterResult());
    }

    [Fact]
    public void ResourceDefaultMarker_MarksFilesAnywhereAndFoldersAtTheEnd()
    {
        // A file name counts as marked with ".default" anywhere in it, but a folder name only when
        // it ends with it. Stripping removes a single marker and leaves unmarked names unchanged.
        Assert.True(ResourceDefaultMarker.IsMarkedFileName("part.default.json"));
        Assert.False(ResourceDefaultMarker.IsMarkedFileName(null));
        Assert.True(ResourceDefaultMarker.IsMarkedFolderName("tools.default"));
        Assert.False(ResourceDefaultMarker.IsMarkedFolderName("tools.default.bak"));
        Assert.Equal("a.default.txt", ResourceDefaultMarker.StripFileName("a.default.default.txt"));
        Assert.Equal("a.txt", ResourceDefaultMarker.StripFileName("a.txt"));
        Assert.Equal("tools", ResourceDefaultMarker.StripFolderName("tools.default"));
        Assert.Equal("tools.default.bak", ResourceDefaultMarker.StripFolderName("tools.default.bak"));
    }
}
