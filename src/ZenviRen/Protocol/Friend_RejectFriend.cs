/*
 * Defines the messages for declining a friend invitation: the argument names the inviting user,
 * and the return carries a document patch that, unlike the duel-finish returns, is never asserted
 * non-null.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class Friend_RejectFriend
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Friend_RejectFriend()
    {
    }

    public class Arg : IJsonMessage
    {
        public string invitingUserName;
        public Arg(string invitingUserName)
        {
            this.invitingUserName = invitingUserName;
        }
    }

    public class Ret : IJsonMessage
    {
        public DocumentPatch userPatch;
    }
}

} // namespace ZenviRen.Protocol
