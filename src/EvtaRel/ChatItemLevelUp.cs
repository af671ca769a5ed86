/*
 * Wraps a guild chat entry of type "level_up" whose only data slot holds the level reached, stored
 * as a string and parsed back to an int by LevelAfter. One constructor builds the entry and the
 * other wraps an existing one.
 */
using System.Runtime.CompilerServices;
using SilvervineServerEngine;

namespace EvtaRel
{
    public class ChatItemLevelUp : GuildChatItem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChatItemLevelUp(Timestamp time, int levelAfter)
            : base(new ChatItem("level_up", time, new[] { levelAfter.ToString(),  }))
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChatItemLevelUp(ChatItem item)
            : base(item)
        {
        }

        public int LevelAfter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadInt(0); }
        }
    }
}
