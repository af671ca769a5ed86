/*
 * Wraps the guild-chat RPCs so callers receive plain item lists, or the server's error message as
 * a string, through callbacks. It also tracks two chat positions: the highest index the player has
 * read, and the newest index announced by notifications. The list reads and sends pass the highest
 * returned index to UpdateReadChatIndex, and the single-item read passes its item's index.
 * UpdateReadChatIndex only moves the read marker forward and writes it to player prefs.
 * RequestCard, DonateCard and SyncCardAsync leave the marker untouched. Incoming GuildChatMessage
 * notifications update LastChatIndex through the handler.
 */
using Melvezo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MVTCG.Network;
using EvtaRel;
using ZenviRen.Protocol;
using Newtonsoft.Json.Linq;
using UnityEngine.Analytics;
using ZenviRen.UI;

namespace ZenviRen
{
    partial class GuildChatMessage : MessageBase
    {
        public long ChatIndex { get; private set; }
        public bool Update { get; private set; }

        public static GuildChatMessage Parse(string msg)
        {
            // Only element 0 is turned into a ChatNotification, and any later elements are
            // ignored.
            var elements = JArray.Parse(msg);
            var notification = elements[0].ToObject<ChatNotification>();
            return new GuildChatMessage(notification);
        }
    }

    class GuildChatModule : Module
    {
        /// <summary>
        /// This is the highest chat index seen in items returned by read or send calls. It is
        /// mirrored into the "guild_last_chat_id" pref.
        /// </summary>
        public long LastReadChatIndex;
        public long LastChatIndex;

        public void SendChatMessage(long lastIndex, string message, Action<List<GuildChatItem>> success, Action<string> fail)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.GuildChat.SendChatMessageAsync(lastIndex, message, ret =>
            {
                if (!ret.items.IsEmpty())
                    UpdateReadChatIndex(ret.items.OrderByDescending(item => item.Index).First().Index);

                success(ret.items);
            },
            err =>
            {
                fail(err.msg);
            });
        }

        public void ReadRecentChatItems(Nullable<long> afterIndex, Action<List<GuildChatItem>> success, Action<string> fail)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.GuildChat.ReadRecentChatItemsAsync(afterIndex, ret =>
            {
                if (!ret.items.IsEmpty())
                    UpdateReadChatIndex(ret.items.OrderByDescending(item => item.Index).First().Index);

                success(ret.items);
            },
            err =>
            {
                fail(err.msg);
            });
        }

        public void ReadChatItems(long beforeIndex, Action<List<GuildChatItem>> success, Action<string> fail)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.GuildChat.ReadChatItemsAsync(beforeIndex, ret =>
            {
                if (!ret.items.IsEmpty())
                    UpdateReadChatIndex(ret.items.OrderByDescending(item => item.Index).First().Index);

                success(ret.items);
            },
            err =>
            {
                fail(err.msg);
            });
        }

        public void ReadChatItem(long chatIndex, Action<GuildChatItem> success, Action<string> fail)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.GuildChat.ReadChatItemAsync(chatIndex, ret =>
            {
                // There is no emptiness check here because the response carries a single item.
                // UpdateReadChatIndex still ignores the index unless it is higher.
                UpdateReadChatIndex(ret.item.Index);
                success(ret.item);
            },
                err => fail(err.msg));
        }

        public void RequestCard(long lastIndex, CardName cardName, Action<List<GuildChatItem>> success, Action<string> fail)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.GuildChat.RequestCardAsync(lastIndex, cardName, ret =>
            {
                // Card requests return updated items but do not advance the read marker.
                success(ret.items);
            },
            err =>
            {
                fail(err.msg);
            });
        }

        public void DonateCard(long lastIndex, long chatIndex, long targetUserId, Action<List<GuildChatItem>, List<MailRewardData>> success, Action<string> fail)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.GuildChat.DonateCardAsync(lastIndex, chatIndex, targetUserId, ret =>
            {
                // rewards stays null when the response has no parcel output, so success handlers
                // must accept a null reward list.
                List<MailRewardData> rewards = null;
                if(ret.parcelOutput != null)
                {
                    rewards = new List<MailRewardData>();
                    rewards.AddRange(MailParser.Parse(ret.parcelOutput.Data));
                }

                success(ret.items, rewards);
            },
            err =>
            {
                fail(err.msg);
            });
        }

        public void SyncCardAsync(Action success, Action<string> fail)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.GuildChat.SyncCardAsync(ret =>
            {
                success();
            },
            err =>
            {
                fail(err.msg);
            });
        }

        void UpdateReadChatIndex(long readChatIndex)
        {
            // The comparison is strict, so an equal or older index neither changes the marker nor
            // touches prefs. For example, with the marker at 20, an index of 18 does nothing.
            if (LastReadChatIndex < readChatIndex)
            {
                LastReadChatIndex = readChatIndex;

                var prefs = GameSystem.FindModule<PlayerPrefsModule>();
                // The index is stored as an int, and Save is called only when SetIntWithoutSave
                // returns true.
                if (prefs.SetIntWithoutSave("guild_last_chat_id", (int)LastReadChatIndex))
                    prefs.Save();
            }
        }

        /// <summary>
        /// Keeps the newest chat index that was announced; the read marker moves only when the
        /// items are read.
        /// </summary>
        public void UpdateNewChatIndex(long newChatIndex)
        {
            LastChatIndex = newChatIndex;
        }

        [Handler]
        void OnHandler(GuildChatMessage msg)
        {
            UpdateNewChatIndex(msg.ChatIndex);
        }
    }
}
