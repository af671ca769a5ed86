/*
 * Defines the argument and return messages for accepting a friend invitation: the argument names
 * the inviting user by string, and the return carries a user document patch.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class Friend_AcceptFriend
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Friend_AcceptFriend()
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
