/*
 * Parses a string into enum type T and returns the caller's fallback whenever Enum.Parse throws.
 */
using System;
using System.Runtime.CompilerServices;

namespace IxmeZa
{
    public static class EnumTypeEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T ParseOrDefault<T>(string stringValue, T defaultValue, bool ignoreCase = false)
        {
            try
            {
                return (T)Enum.Parse(typeof(T), stringValue, ignoreCase);
            }
            catch (Exception)
            {
                // A null string, an unmatched name or a T that is not an enum all return
                // defaultValue.
                return defaultValue;
            }
        }
    }
}
