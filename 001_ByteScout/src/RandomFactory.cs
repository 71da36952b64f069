/// <summary>
/// Creates Random instances, each seeded from a shared counter that is incremented thread-safely.
/// </summary>
internal static class RandomFactory
{
    private static int seed = System.Environment.TickCount;
    public static System.Random CreateRandom()
        {
            return new System.Random(System.Threading.Interlocked.Increment(
                ref seed));
        }
}
