/*
 * Algorithm choice: Auto at 0 is the default, then X64 at 1 and X86 at 2.
 */
namespace Murmur
{
    public enum AlgorithmPreference
    {
        Auto,
        X64,
        X86,
    }
}
