/*
 * Thread kinds: Main, ThreadPool, Cord, and Unknown last at 3.
 */
namespace Melvezo
{
    public enum ThreadType
    {
        Main,
        ThreadPool,
        Cord,
        Unknown,
    }
}
