/*
 * Wraps a guild chat entry of type "message" that carries the sender's id, the sender's name and
 * the text in slots 0, 1 and 2. One constructor builds a new entry from those values and the other
 * wraps an existing ChatItem. The getters read the slots back, and UserId is parsed to a long on
 * each access.
 */
using System.Runtime.CompilerServices;
using SilvervineServerEngine;

namespace EvtaRel
{
    public class ChatItemMessage : GuildChatItem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChatItemMessage(Timestamp time, long userId, string userName, string message)
            : base(new ChatItem("message", time, new[] {userId.ToString(), userName, message}))
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChatItemMessage(ChatItem item)
            : base(item)
        {
        }

        public long UserId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadLong(0); }
        }

        public string UserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadString(1); }
        }

        public string Message
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadString(2); }
        }
    }
}
