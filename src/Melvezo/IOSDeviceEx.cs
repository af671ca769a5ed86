/*
 * Declares one static method taking a path, with an empty body.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class IOSDeviceEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetNoBackupFlag(string path)
        {
        }
    }
}
