/*
 * Checks whether any assembly loaded in an application domain has a full name containing the given
 * text.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public static class AppDomainExtMethod
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLoaded(this AppDomain domain, string filename)
        {
            var loadedAssemblies = domain.GetAssemblies();
            for(int i = 0; i < loadedAssemblies.Length; i++)
            {
                // This is a substring test, not an equality test, so a partial name also matches,
                // as does text found inside the version or culture part of the full name.
                if(loadedAssemblies[i].FullName.IndexOf(filename) != -1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
