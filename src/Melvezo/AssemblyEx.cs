/*
 * Finds a loaded assembly by its simple name, either in a given application domain or in the
 * current one, and renders the simple names of all loaded assemblies as one string through
 * DumpString with ", " between them.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public static class AssemblyEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Assembly FindAssembly(AppDomain domain, string assemblyName)
        {
            var assemblies = domain.GetAssemblies();
            for(int i = 0; i < assemblies.Length; i++)
            {
                // The simple name must match exactly and case-sensitively, unlike the substring
                // test in IsLoaded; the first match in GetAssemblies order is returned, and null
                // if none matches.
                if(assemblies[i].GetName().Name == assemblyName)
                {                
                    return assemblies[i];
                }
            }
            
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Assembly FindAssembly(string assemblyName)
        {
            return FindAssembly(AppDomain.CurrentDomain, assemblyName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DumpLoadedAssemblyNames()
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            return asms.Select(a => a.GetName().Name).DumpString(", ");
        }
    }
}
