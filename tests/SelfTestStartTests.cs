/*
 * Runs the MinoVel library assembly through dotnet in a separate process, passing a self-test name
 * as the argument, and checks the exit code: 0 when the named self-test passes and 2 for an
 * unknown name.
 */
using System.Diagnostics;

namespace Tests;

public class SelfTestStartTests
{
    private static int RunStart(string argument)
    {
        var library = typeof(MinoVel.Range<>).Assembly.Location;
        // Output is redirected and read to the end before WaitForExit, so a full pipe cannot stall
        // the child process.
        using var process = Process.Start(new ProcessStartInfo("dotnet", [library, argument]) { RedirectStandardOutput = true })!;
        process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return process.ExitCode;
    }

    [Theory]
    [InlineData("TestSortedList")]
    [InlineData("SortedListUtilSelfTest")]
    public void SelfTest_RunFromTheStart_PassesEveryCheck(string name) => Assert.Equal(0, RunStart(name));

    [Fact]
    public void Start_WithAnUnknownName_RunsNothingAndFails() => Assert.Equal(2, RunStart("Nothing"));
}
