/*
 * Shared character arrays for string.Split, filled once by the static constructor before first
 * use. Each field is readonly, but only the array reference is fixed, not its elements. Callers
 * must not write into these arrays, because every Split on a field shares the same array.
 */
namespace Melvezo
{
    public class Separator
    {
        static public readonly char[] COMMA_SEPARATORS;
        static public readonly char[] BAR_SEPARATORS;
        static public readonly char[] EQUAL_SEPARATORS;
        static public readonly char[] DOT_SEPARATORS;
        static public readonly char[] SLASH_SEPARATOR;
        static public readonly char[] SEMICOLON_SEPARATOR;
        static public readonly char[] LINE_SEPARATORS;
        static public readonly char[] DIRECTORY_SEPARATORS;
        static public readonly char[] WHITESPACE_SEPARATORS;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Separator()
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Separator()
        {
            COMMA_SEPARATORS = new char[] { ',' };
            BAR_SEPARATORS = new char[] { '|' };
            EQUAL_SEPARATORS = new char[] { '=' };
            DOT_SEPARATORS = new char[] { '.' };
            SLASH_SEPARATOR = new char[] { '/' };
            SEMICOLON_SEPARATOR = new char[] { ';' };
            // Either '\r' or '\n' splits, so "a\r\nb" gives an empty part between them unless the
            // call removes empty entries.
            LINE_SEPARATORS = new char[] { '\r', '\n' };
            DIRECTORY_SEPARATORS = new char[] { '/', '\\' };
            WHITESPACE_SEPARATORS = new char[] { ' ', '\t', '\r', '\n' };
        }
    }

}
