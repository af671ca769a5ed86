/*
 * Submits a duel action to a PVP room: the argument holds the action's name and its content as two
 * strings, and the return reports sn and an opponent id.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class PVPRoom_AddDuelAction
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PVPRoom_AddDuelAction()
    {
    }

    public class Arg : IJsonMessage
    {
        public string actionName;
        public string action;
        public Arg(string actionName, string action)
        {
            this.actionName = actionName;
            this.action = action;
        }
    }

    public class Ret : IJsonMessage
    {
        /// <summary>
        /// Both return fields are nullable and set without checks, so a reply may omit either one.
        /// </summary>
        public int? sn;
        public long? opponentId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret(
            int? sn,
            long? opponentId
            )
        {
            this.sn = sn;
            this.opponentId = opponentId;

        }
    }
}

} // namespace ZenviRen.Protocol
