/*
 * Typed views over a raw ChatItem: each subclass keeps one RawItem and reads its positional string
 * data through the parse helpers here. Cast picks the subclass from the item's Type string. The
 * JsonConverter attribute sends deserialization through that same dispatch, so a stored entry
 * reads back as its typed view.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace EvtaRel
{
    [JsonConverter(typeof(GuildChatItemConverter))]
    public abstract class GuildChatItem
    {
        public readonly ChatItem RawItem;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected GuildChatItem(ChatItem item)
        {
            RawItem = item;
        }

        public Timestamp Time
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return RawItem.Time; }
        }

        public long Index
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Index is optional on the raw item, so reading this property before an index has
                // been assigned fails the assertion instead of yielding a default.
                Assert.IsTrue(RawItem.Index.HasValue, "Index 가 아직 정의되지 않았습니다");
                return RawItem.Index.Value;
            }
        }
        
        /// <summary>
        /// Maps each of the five known Type strings to its wrapper; any other Type string throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GuildChatItem Cast(ChatItem item)
        {
            if (item.Type == "message")
                return new ChatItemMessage(item);
            if (item.Type == "card_request")
                return new ChatItemCardRequest(item);
            if (item.Type == "notification")
                return new ChatItemNotification(item);
            if (item.Type == "level_up")
                return new ChatItemLevelUp(item);
            if (item.Type == "system")
                return new ChatItemSystem(item);
            throw new Exception("unreachable");
        }

        /// <summary>
        /// Each Read helper parses the slot at the given position on every call; a slot past the
        /// end throws from the index, and text that does not parse throws from Parse.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int ReadInt(int index)
        {
            return int.Parse(RawItem.data[index]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected long ReadLong(int index)
        {
            return long.Parse(RawItem.data[index]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool ReadBool(int index)
        {
            return bool.Parse(RawItem.data[index]);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string ReadString(int index)
        {
            return RawItem.data[index];
        }
    }
}
