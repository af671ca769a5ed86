using EvtaRel;

namespace ZenviRen
{
    partial class GuildChatMessage
    {
        /// <summary>The number of chat items not read yet, handed on to the chat UI.</summary>
        public int ChatUpdateCount;

        public GuildChatMessage(ChatNotification notification)
        {
            ChatIndex = notification.ChatIndex;
            Update = notification.Update;
        }
    }
}
