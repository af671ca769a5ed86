/*
 * Defines the messages for withdrawing an invitation sent to another user: the argument holds the
 * target's user name, and the return holds a document patch that has no constructor or null check.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class Friend_CancelInviteFriend
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Friend_CancelInviteFriend()
    {
    }

    public class Arg : IJsonMessage
    {
        public string targetUserName;
        public Arg(string targetUserName)
        {
            this.targetUserName = targetUserName;
        }
    }

    public class Ret : IJsonMessage
    {
        public DocumentPatch userPatch;
    }
}

} // namespace ZenviRen.Protocol
