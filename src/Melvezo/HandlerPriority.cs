/*
 * Handler ranks from Initial at 0 to Last at 10000, spaced 1000 apart.
 */
namespace Melvezo
{
    public enum HandlerPriority
    {
        Initial = 0,

        VeryEarly = 1000,
        Early = 2000,
        Default = 3000,
        Late = 4000,
        VeryLate = 5000,

        Last = 10000,
    }
}
