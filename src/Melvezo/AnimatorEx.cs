/*
 * Converts animator names to Unity's integer hashes and back. Each name passed to ToHash is kept
 * in a shared two-way map, so ToName can only recover names previously hashed through ToHash.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class AnimatorEx
    {
        static private BiDictionary<int, string> hashToString = new BiDictionary<int, string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ToHash(string name)
        {
            int hash;
            // A cache hit returns early, which skips hashing and avoids adding the same pair
            // twice.
            if (hashToString.TryGetValueSecond(name, out hash))
                return hash;

            hash = Animator.StringToHash(name);
            hashToString.Add(hash, name);

            return hash;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToName(int hash)
        {
            return hashToString.GetOrDefaultByFirst(hash);
        }
    }
}
