/*
 * Shared numeric constants: binary size multipliers (KILO is 1024, MEGA is 1024 × 1024 = 1048576)
 * and float values of √2 and √3.
 */
namespace Melvezo
{
    public class Constant
    {
        public const int KILO = 1024;
        public const int MEGA = 1024 * KILO;

        public const float ROOT_2 = 1.4142135f;
        public const float ROOT_3 = 1.7320508f;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Constant()
        {
        }

    }

}
