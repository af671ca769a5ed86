/*
 * Stubs for the Collection service's two reward operations. Each is sent through the shared
 * connection as either a blocking call or a call with callbacks. Both methods pack their strings
 * into a new Arg and route it by "Collection" plus the operation name.
 */
using System;
using UnityEngine;
using EvtaRel;


namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public class CollectionHandler
        {
            ISilvervineConnection connection;
            public CollectionHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// Identifies the collection only by its name string. No null or empty check is made
            /// before sending.
            /// </summary>
            public Collection_ReceiveCardReward.Ret ReceiveCardReward(string collectionName)
            {
                return connection.Send<Collection_ReceiveCardReward.Arg, Collection_ReceiveCardReward.Ret>("Collection", "ReceiveCardReward", new Collection_ReceiveCardReward.Arg(collectionName));
            }

            public void ReceiveCardRewardAsync(string collectionName, Action<Collection_ReceiveCardReward.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Collection_ReceiveCardReward.Arg, Collection_ReceiveCardReward.Ret>("Collection", "ReceiveCardReward", new Collection_ReceiveCardReward.Arg(collectionName), callback, errorCallback);
            }

            /// <summary>
            /// chapterIndex is a string here, not an int. It is passed through untouched alongside
            /// collectionName.
            /// </summary>
            public Collection_ReceiveStarReward.Ret ReceiveStarReward(string collectionName, string chapterIndex)
            {
                return connection.Send<Collection_ReceiveStarReward.Arg, Collection_ReceiveStarReward.Ret>("Collection", "ReceiveStarReward", new Collection_ReceiveStarReward.Arg(collectionName, chapterIndex));
            }

            public void ReceiveStarRewardAsync(string collectionName, string chapterIndex, Action<Collection_ReceiveStarReward.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Collection_ReceiveStarReward.Arg, Collection_ReceiveStarReward.Ret>("Collection", "ReceiveStarReward", new Collection_ReceiveStarReward.Arg(collectionName, chapterIndex), callback, errorCallback);
            }
        }
    }
}
