/*
 * Ensures an effect object carries an EffectPolisherProcessor component and adds one only when
 * none exists yet.
 */
using System.Runtime.CompilerServices;
using ZenviRen.DuelScene;
using Melvezo;
using UnityEngine;

namespace ZenviRen.CommonTools
{
    public static class EffectPolisher
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Process(ref GameObject effectObject)
        {
            effectObject.GetOrAddComponent<EffectPolisherProcessor>();
        }
    }
}
