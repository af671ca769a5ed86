/*
 * Fetches duel executions from a PVP room: the argument gives sn, and the return carries an
 * optional user id and a list of execution items.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class PVPRoom_GetDuelExecution
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PVPRoom_GetDuelExecution()
    {
    }

    public class Arg : IJsonMessage
    {
        /// <summary>
        /// Same name and int type as the nullable sn returned by PVPRoom_AddDuelAction.
        /// </summary>
        public int sn;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Arg(
            int sn
            )
        {
            this.sn = sn;

        }
    }

    public class Ret : IJsonMessage
    {
        public long? userId;
        public List<DuelExecutionItem> executions;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret(
            long? userId,
            List<DuelExecutionItem> executions
            )
        {
            this.userId = userId;
            // Neither field is checked, so executions may be null as well as empty.
            this.executions = executions;

        }
    }
}

} // namespace ZenviRen.Protocol
