/*
 * Declares an Arg message with two string keys and two int ids, and a Ret message with no fields.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_AddEventNews
    {
        public class Arg : IJsonMessage
        {
            public string eventStageGroupId;
            public string tableKey;

            public int titleId;
            public int contentId;
            
            /// <summary>
            /// Assigns each parameter to its same-named field with no validation, so null strings
            /// and any int values are kept as given.
            /// </summary>
            public Arg(string eventStageGroupId, string tableKey, int titleId, int contentId)
            {
                this.eventStageGroupId = eventStageGroupId;
                this.tableKey = tableKey;
                this.titleId = titleId;
                this.contentId = contentId;
            }
        }

        /// <summary>
        /// Ret has no members, so it carries nothing beyond its type.
        /// </summary>
        public class Ret : IJsonMessage
        {
        }
    }
}
