/*
 * Describes a handler's outcome with two booleans and three preset values: not handled, handled,
 * and handled with the chain broken, which also counts as handled.
 */
namespace Melvezo {
    using System;
    using System.Runtime.CompilerServices;
    
    public struct HandleResult
    {
        public Boolean IsHandled;
        public Boolean IsChainBreaked;

        public static readonly HandleResult NotHandled = new HandleResult();
        public static readonly HandleResult Handled = new HandleResult() { IsHandled = true };
        public static readonly HandleResult ChainBreaked = new HandleResult()
        {
            IsHandled = true, IsChainBreaked = true,
        };
        
        static HandleResult()
        {
        }
    }
}
