/*
 * Ascending and Descending compare two values and return negative, zero or positive, so they fit
 * the int-returning (T, T) shape of Comparison<T>, while From turns a single float's sign into -1,
 * 0 or 1.
 */
namespace Melvezo {
    using System.Runtime.CompilerServices;

    public static class ComparisonEx {

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        // 오름차순
        public static int Ascending(int l, int r) {
            return l - r;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        // 내림차순
        public static int Descending(int l, int r) {
            return r - l;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int From(float f)
        {
            if (f < 0f)
                return -1;

            // A NaN input fails both tests, so it yields 0.
            return f > 0f ? 1 : 0;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        // 오름차순
        public static int Ascending(float l, float r) {
            // Example: l = 1.5, r = 2 gives delta -0.5 and returns -1, so l orders first.
            var delta = l - r;
            if (delta < 0)
                return -1;

            return delta > 0 ? 1 : 0;
        }

        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        // 내림차순
        public static int Descending(float l, float r) {
            // Swapping operands reverses order: l = 3, r = 1 gives delta -2, returning -1, so 3
            // sorts before 1.
            var delta = r - l;
            if (delta < 0)
                return -1;

            return delta > 0 ? 1 : 0;
        }
    }
}
