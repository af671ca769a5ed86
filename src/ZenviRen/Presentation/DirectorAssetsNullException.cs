/*
 * Exception type that only forwards a message string to the base Exception constructor, adding
 * nothing else.
 */
using System;

namespace ZenviRen.Presentation
{
    public class DirectorAssetsNullException : Exception
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DirectorAssetsNullException(string msg) : base(msg) {}
    }
}
