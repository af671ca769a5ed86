/*
 * Opens an existing named system mutex and returns null instead of throwing when the open fails
 * for any reason, such as no mutex with that name.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace Melvezo
{
    public class MutexEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Mutex OpenExisting(string name)
        {
            try
            {
                return Mutex.OpenExisting(name);
            }
            catch
            {
                return null;
            }
        }
    }
}
