using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    /// <summary>
    /// Reinterprets a 32-bit enum value as its int and back without boxing (EnumHashSet, EnumDictionary, FSM).
    /// </summary>
    public static class BitConvert
    {
        [MethodImpl (MethodImplOptions.AggressiveInlining)]
        public static int Enum32ToInt<T> (T value) where T : struct
        {
            if (Unsafe.SizeOf<T> ( ) == sizeof (int)) return Unsafe.As<T, int> (ref value);
            return Convert.ToInt32 (value);
        }

        [MethodImpl (MethodImplOptions.AggressiveInlining)]
        public static T IntToEnum32<T> (int value) where T : struct
        {
            if (Unsafe.SizeOf<T> ( ) == sizeof (int)) return Unsafe.As<int, T> (ref value);
            return (T) Enum.ToObject (typeof (T), value);
        }
    }
}
