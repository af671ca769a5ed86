/*
 * Wraps a guild chat entry of type "card_request" whose eight string slots hold, in order, the
 * requester id, requester name, card name, current count, max count, expiry, row id and a valid
 * flag. The first constructor builds a new entry from typed values, and the second wraps an
 * existing ChatItem, such as one returned by GuildChatItem.Cast. Getters parse their slot on every
 * access. The Count and Valid setters overwrite the shared raw entry in place.
 */
using System.Runtime.CompilerServices;
using SilvervineServerEngine;

namespace EvtaRel
{
    public class ChatItemCardRequest : GuildChatItem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChatItemCardRequest(Timestamp time, long userId, string userName, CardName cardName, int count, int maxCount, Timestamp expire, long rowId, bool valid)
            : base(new ChatItem("card_request", time, new[] {userId.ToString(), userName, cardName.RawValue, count.ToString(), maxCount.ToString(), expire.RawValue.ToString(), rowId.ToString(), valid.ToString() }))
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChatItemCardRequest(ChatItem item)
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

        public CardName CardName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CardName.FromRawValue(ReadString(2)); }
        }

        public int MaxCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadInt(4); }
        }

        public Timestamp Expire
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Timestamp.FromRawValue(ReadLong(5)); }
        }
        
        public long RowId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadLong(6); }
        }

        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadInt(3); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { RawItem.data[3] = value.ToString(); }
        }
        
        public bool Valid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadBool(7); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { RawItem.data[7] = value.ToString(); }
        }

    }
}
