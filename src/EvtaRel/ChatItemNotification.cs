/*
 * Wraps a guild chat entry of type "notification" with three string slots: the acting user's name,
 * the target user's name and a subtype string. One constructor builds a new entry, the other wraps
 * an existing ChatItem, and each getter returns its slot unparsed, so no conversion happens on
 * read.
 */
using System.Runtime.CompilerServices;
using SilvervineServerEngine;

namespace EvtaRel
{
    public class ChatItemNotification : GuildChatItem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChatItemNotification(Timestamp time, string fromUserName, string targetUserName, string subType)
            : base(new ChatItem("notification", time, new[] {fromUserName, targetUserName, subType}))
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChatItemNotification(ChatItem item)
            : base(item)
        {
        }

        public string FromUserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadString(0); }
        }
        
        public string TargetUserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadString(1); }
        }
        
        public string SubType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadString(2); }
        }
    }
}
