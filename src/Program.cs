/// <summary>
/// Starts the self-test that the first argument names; each exits with 1 when a check fails.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        switch (args.FirstOrDefault())
        {
            case nameof(TestSortedList):
                TestSortedList.Run();
                return 0;
            case nameof(Hi.Internal.SortedListUtilSelfTest):
                Hi.Internal.SortedListUtilSelfTest.Run();
                return 0;
            default:
                Console.Error.WriteLine($"Usage: {nameof(TestSortedList)} | {nameof(Hi.Internal.SortedListUtilSelfTest)}");
                return 2;
        }
    }
}
