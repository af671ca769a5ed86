/*
 * Stubs for the GuildChat service: reading the chat log, posting messages, requesting and donating
 * cards, and syncing cards. Each operation has a blocking form that returns its Ret and an Async
 * form that reports through callback or errorCallback. Both forms are routed by "GuildChat" and
 * the operation name over the connection given to the constructor. Reads are positioned by chat
 * id: the recent read starts after an optional id, and ReadChatItems starts before a required id.
 * SendChatMessage, RequestCard and DonateCard each carry a lastChatId next to their own data.
 */
using System;
using UnityEngine;
using EvtaRel;


namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public class GuildChatHandler
        {
            /// <summary>
            /// This is the only field. It is assigned in the constructor and used by all fourteen
            /// methods.
            /// </summary>
            ISilvervineConnection connection;
            public GuildChatHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// afterChatId is nullable and goes into the Arg as given, so a null is forwarded
            /// rather than replaced with a default.
            /// </summary>
            public GuildChat_ReadRecentChatItems.Ret ReadRecentChatItems(long? afterChatId)
            {
                return connection.Send<GuildChat_ReadRecentChatItems.Arg, GuildChat_ReadRecentChatItems.Ret>("GuildChat", "ReadRecentChatItems", new GuildChat_ReadRecentChatItems.Arg(afterChatId));
            }

            public void ReadRecentChatItemsAsync(long? afterChatId, Action<GuildChat_ReadRecentChatItems.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<GuildChat_ReadRecentChatItems.Arg, GuildChat_ReadRecentChatItems.Ret>("GuildChat", "ReadRecentChatItems", new GuildChat_ReadRecentChatItems.Arg(afterChatId), callback, errorCallback);
            }

            /// <summary>
            /// Unlike the recent read, the boundary id here is a plain long and cannot be omitted.
            /// </summary>
            public GuildChat_ReadChatItems.Ret ReadChatItems(long beforeChatId)
            {
                return connection.Send<GuildChat_ReadChatItems.Arg, GuildChat_ReadChatItems.Ret>("GuildChat", "ReadChatItems", new GuildChat_ReadChatItems.Arg(beforeChatId));
            }

            public void ReadChatItemsAsync(long beforeChatId, Action<GuildChat_ReadChatItems.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<GuildChat_ReadChatItems.Arg, GuildChat_ReadChatItems.Ret>("GuildChat", "ReadChatItems", new GuildChat_ReadChatItems.Arg(beforeChatId), callback, errorCallback);
            }

            public GuildChat_ReadChatItem.Ret ReadChatItem(long chatId)
            {
                return connection.Send<GuildChat_ReadChatItem.Arg, GuildChat_ReadChatItem.Ret>("GuildChat", "ReadChatItem", new GuildChat_ReadChatItem.Arg(chatId));
            }

            public void ReadChatItemAsync(long chatId, Action<GuildChat_ReadChatItem.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<GuildChat_ReadChatItem.Arg, GuildChat_ReadChatItem.Ret>("GuildChat", "ReadChatItem", new GuildChat_ReadChatItem.Arg(chatId), callback, errorCallback);
            }

            /// <summary>
            /// lastChatId is sent together with the text. The handler neither fills it in nor
            /// checks it against earlier reads, so the caller must supply it.
            /// </summary>
            public GuildChat_SendChatMessage.Ret SendChatMessage(long lastChatId, string message)
            {
                return connection.Send<GuildChat_SendChatMessage.Arg, GuildChat_SendChatMessage.Ret>("GuildChat", "SendChatMessage", new GuildChat_SendChatMessage.Arg(lastChatId, message));
            }

            public void SendChatMessageAsync(long lastChatId, string message, Action<GuildChat_SendChatMessage.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<GuildChat_SendChatMessage.Arg, GuildChat_SendChatMessage.Ret>("GuildChat", "SendChatMessage", new GuildChat_SendChatMessage.Arg(lastChatId, message), callback, errorCallback);
            }

            public GuildChat_RequestCard.Ret RequestCard(long lastChatId, CardName cardName)
            {
                return connection.Send<GuildChat_RequestCard.Arg, GuildChat_RequestCard.Ret>("GuildChat", "RequestCard", new GuildChat_RequestCard.Arg(lastChatId, cardName));
            }

            public void RequestCardAsync(long lastChatId, CardName cardName, Action<GuildChat_RequestCard.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<GuildChat_RequestCard.Arg, GuildChat_RequestCard.Ret>("GuildChat", "RequestCard", new GuildChat_RequestCard.Arg(lastChatId, cardName), callback, errorCallback);
            }

            /// <summary>
            /// Takes three longs: lastChatId as in the other writes, plus chatId and targetUserId.
            /// All three go into the Arg in that order, unchanged.
            /// </summary>
            public GuildChat_DonateCard.Ret DonateCard(long lastChatId, long chatId, long targetUserId)
            {
                return connection.Send<GuildChat_DonateCard.Arg, GuildChat_DonateCard.Ret>("GuildChat", "DonateCard", new GuildChat_DonateCard.Arg(lastChatId, chatId, targetUserId));
            }

            public void DonateCardAsync(long lastChatId, long chatId, long targetUserId, Action<GuildChat_DonateCard.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<GuildChat_DonateCard.Arg, GuildChat_DonateCard.Ret>("GuildChat", "DonateCard", new GuildChat_DonateCard.Arg(lastChatId, chatId, targetUserId), callback, errorCallback);
            }

            /// <summary>
            /// Takes no parameters and sends a parameterless Arg.
            /// </summary>
            public GuildChat_SyncCard.Ret SyncCard()
            {
                return connection.Send<GuildChat_SyncCard.Arg, GuildChat_SyncCard.Ret>("GuildChat", "SyncCard", new GuildChat_SyncCard.Arg());
            }

            public void SyncCardAsync(Action<GuildChat_SyncCard.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<GuildChat_SyncCard.Arg, GuildChat_SyncCard.Ret>("GuildChat", "SyncCard", new GuildChat_SyncCard.Arg(), callback, errorCallback);
            }
        }
    }
}
