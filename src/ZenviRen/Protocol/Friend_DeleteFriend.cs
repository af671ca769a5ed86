/*
 * Defines the messages for removing a friend: the argument carries the target user name without
 * validation, and the return exposes a single document patch field with no constructor.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class Friend_DeleteFriend
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Friend_DeleteFriend()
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
