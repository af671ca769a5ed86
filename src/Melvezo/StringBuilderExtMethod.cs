/*
 * Pads a StringBuilder with spaces and prepends a prefix plus a separator; both methods return the
 * same builder so calls can be chained.
 */
using System.Text;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public static class StringBuilderExtMethod
    {
        // indent
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder Indent(this StringBuilder sb, int indentCount, int indentSize = 1)
        {
            return sb.Append(' ', (indentCount * indentSize));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder InsertHierarchyPrefix(this StringBuilder sb, string prefix, char separator = '/')
        {
            int insertPos = 0;

            // Inserts prefix.Length + 1 spaces at the front and then overwrites them in place; for
            // prefix "a" and builder "b", this gives "  b" and then "a/b".
            sb.Insert(0, " ", prefix.Length + 1);
            for(insertPos = 0; insertPos < prefix.Length; insertPos++)
            {
                sb[insertPos] = prefix[insertPos];
            }
            sb[prefix.Length] = separator;
            return sb;
        }
    }
}
