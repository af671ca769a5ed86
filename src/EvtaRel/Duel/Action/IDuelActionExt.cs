using EvtaRel.Duel.Action;
using System;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Action
{
    public static class IDuelActionExt
    {
        /// <summary>
        /// IDuelAction 객체에서 액션명을 구합니다.
		/// 네임스페이스가 포함된 문자열로부터 마지막 부분만을 추출
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static string GetActionName(this IDuelAction duelAction)
        {
            // Keeps the text after the last dot of ToString. With the default ToString this is the
            // type name without its namespace. A string with no dot is returned whole.
            var duelActionStrFrags = duelAction.ToString().Split('.');
            var lastFragIndex = duelActionStrFrags.Length - 1;
            var actionName = duelActionStrFrags[lastFragIndex];

            return actionName;
        }
    }
}
