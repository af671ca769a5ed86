/*
 * Defines the messages for inviting another user as a friend: the argument stores the given target
 * name as is, and the return holds only a user document patch.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class Friend_InviteFriend
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Friend_InviteFriend()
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
