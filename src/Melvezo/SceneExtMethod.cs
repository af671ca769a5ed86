using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace Melvezo
{
    public static class SceneExtMethod
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetHandle(this Scene s)
        {
            return s.GetHashCode();
        }
    }
}
