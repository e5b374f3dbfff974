/*
 * Tests the file, line and character position types. Positions sort by file, then line, then
 * character, and the operators rank null below any position. It also covers segments spanning a
 * line and conversions between a line-with-character value and plain indices. ToString shows the
 * raw zero-based indices, while ToUserString and ToHumanString show each one higher.
 */
using MinoVel.FileLines;

namespace Tests;

public class FileLineTests
{
    /// <summary>
    /// Shorthand for a position with file index f, line index l and character index c.
    /// </summary>
    private static FileLineCharIndex At(int f, int l, int c) => new(f, l, c);

    [Fact]
    public void FileLineCharIndex_SortsByFileThenLineThenChar()
    {
        var list = new List<FileLineCharIndex> { At(1, 0, 0), At(0, 4, 0), At(0, 3, 9), At(0, 3, 2) };
        list.Sort();
        Assert.Equal(["[0, 3, 2]", "[0, 3, 9]", "[0, 4, 0]", "[1, 0, 0]"], list.Select(x => x.ToString()));
        // Each zero-based index is shown one higher, so (0, 2, 5) becomes File:1, Line:3, Char:6.
        Assert.Equal("[File:1, Line:3, Char:6]", At(0, 2, 5).ToUserString());
    }

    [Fact]
    public void FileLineCharIndex_OperatorsAndEqualityTreatNullAsLowest()
    {
        FileLineCharIndex none = null;
        var a = At(0, 1, 2);
        Assert.True(a == At(0, 1, 2) && a.GetHashCode() == At(0, 1, 2).GetHashCode());
        Assert.True(a != At(0, 1, 3) && a != none && none == null);
        Assert.True(none < a && !(none < none) && !(a < none) && a < At(0, 1, 3));
        Assert.True(none <= none && a <= At(0, 1, 2) && !(a <= none));
        Assert.True(a > none && !(none > a) && !(a > At(0, 1, 2)));
        Assert.True(none >= none && !(none >= a) && a >= none && a >= At(0, 1, 2));
        // CompareTo(null) gives 1, which matches the operators ranking null lowest.
        Assert.Equal(1, a.CompareTo(null));
    }

    [Fact]
    public void Segment_OfALine_SpansItAndCopiesDeeply()
    {
        // A segment built from a line runs from character 0 to the text length, here 4 for "abcd".
        var seg = new FileLineCharIndexSegment(new IndexedFileLine(1, "f.txt", 2, "abcd"));
        Assert.Equal(new FileLineCharIndexSegment(At(1, 2, 0), At(1, 2, 4)), seg);
        Assert.True(seg.Any());
        Assert.False(seg.IsMultiLine);
        var copy = new FileLineCharIndexSegment(seg);
        // Setting the copy's end to 0 leaves the original's end at 4, so the copy does not share
        // its end position.
        copy.End!.CharIndex = 0;
        Assert.Equal(4, seg.End!.CharIndex);
        // A start equal to the end gives an empty segment, and so do a line with null text and a
        // null end.
        Assert.False(copy.Any());
        Assert.False(new FileLineCharIndexSegment(new IndexedFileLine(1, "f.txt", 2, null)).Any());
        Assert.False(new FileLineCharIndexSegment(At(0, 0, 0), null).Any());
        // A differing file counts as multi-line just as a differing line does.
        Assert.True(new FileLineCharIndexSegment(At(0, 5, 0), At(1, 5, 0)).IsMultiLine);
        Assert.True(new FileLineCharIndexSegment(At(0, 5, 0), At(0, 6, 0)).IsMultiLine);
    }

    [Fact]
    public void IndexedFileLineChar_TakesItsLineAndComparesByIndicesOnly()
    {
        var p = new IndexedFileLineChar(new IndexedFileLine(0, "a.nc", 4, "G01 X1"), 9);
        // File number, name, line number and character number are printed one-based: (0, 4, 9)
        // becomes (1,a.nc,5,10).
        Assert.Equal("(1,a.nc,5,10)", p.ToHumanString());
        // Equality compares the indices only, so a different file name still matches.
        Assert.Equal(new IndexedFileLineChar(0, "b.nc", 4, 9), p);
        Assert.NotEqual(new IndexedFileLineChar(0, "a.nc", 4, 8), p);
        Assert.Equal(At(0, 4, 9), p.ToFileLineCharIndex());
        var line = p.GetFileLineIndex();
        // GetFileNo and GetLineNo give one-based numbers.
        Assert.Equal((1, 5), (line.GetFileNo(), line.GetLineNo()));
    }

    [Fact]
    public void CompareFileLine_IgnoresTheCharacter()
    {
        Assert.Equal(0, At(0, 3, 1).CompareFileLine(At(0, 3, 8)));
        Assert.True(At(0, 3, 9).CompareFileLine(At(0, 4, 0)) < 0);
        // CompareFileLine also takes a plain FileLineIndex, and file 1 ranks above file 0 whatever
        // the line.
        Assert.True(At(1, 0, 0).CompareFileLine(new FileLineIndex(0, 7)) > 0);
    }
}
