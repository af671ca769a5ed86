/*
 * A TapjoyRuntimeCallbacks subclass whose only override, GetFyberUserId, returns string.Empty on
 * every call; all other members are inherited unchanged.
 */
using System.Runtime.CompilerServices;
using TapjoyUnity;

namespace TapjoyUnity
{
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TapjoyCallbacksSample()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetFyberUserId()
        {
            return string.Empty;
        }
    }
}
