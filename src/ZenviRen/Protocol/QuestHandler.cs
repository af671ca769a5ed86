/*
 * Stubs for the Quest service's two completion requests. Each is available as a blocking call or
 * with success and error callbacks, sent over the connection passed to the constructor.
 */
using System;
using UnityEngine;
using EvtaRel;


namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public class QuestHandler
        {
            /// <summary>
            /// Assigned once in the constructor and read by all four methods.
            /// </summary>
            ISilvervineConnection connection;
            public QuestHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// Quests are named by string, and the name goes into the Arg without validation.
            /// </summary>
            public Quest_CompleteQuest.Ret CompleteQuest(string questName)
            {
                return connection.Send<Quest_CompleteQuest.Arg, Quest_CompleteQuest.Ret>("Quest", "CompleteQuest", new Quest_CompleteQuest.Arg(questName));
            }

            public void CompleteQuestAsync(string questName, Action<Quest_CompleteQuest.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Quest_CompleteQuest.Arg, Quest_CompleteQuest.Ret>("Quest", "CompleteQuest", new Quest_CompleteQuest.Arg(questName), callback, errorCallback);
            }

            /// <summary>
            /// Has the same shape as CompleteQuest but is routed to the separate CompleteQuestEvent
            /// operation with its own Arg and Ret types, so the two are not interchangeable.
            /// </summary>
            public Quest_CompleteQuestEvent.Ret CompleteQuestEvent(string questEventName)
            {
                return connection.Send<Quest_CompleteQuestEvent.Arg, Quest_CompleteQuestEvent.Ret>("Quest", "CompleteQuestEvent", new Quest_CompleteQuestEvent.Arg(questEventName));
            }

            public void CompleteQuestEventAsync(string questEventName, Action<Quest_CompleteQuestEvent.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Quest_CompleteQuestEvent.Arg, Quest_CompleteQuestEvent.Ret>("Quest", "CompleteQuestEvent", new Quest_CompleteQuestEvent.Arg(questEventName), callback, errorCallback);
            }
        }
    }
}
