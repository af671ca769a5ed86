/*
 * Defines the message and query types passed around operation stages. InitStageCall carries the
 * whole stage table keyed by int, plus a reset date and a resettable flag. StartDuelCall names one
 * stage by ID. The two reset calls carry no payload. GetStageInfoQuery asks for one stage's
 * OperationData.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen
{
    public class OperationMessage
    {
        public class InitStageCall : Melvezo.MessageBase
        {
            public Dictionary<int, OperationData> Data { get; set; }

            public EpochDate<EpochDateBorder.BorderTrial> ResetDate { get; set; }

            public bool IsResettable { get; set; }
        }

        public class StartDuelCall : Melvezo.MessageBase
        {
            public int ID { get; set; }
        }

        public class ResetStageCall : Melvezo.MessageBase
        {
        }

        public class ResetStageButtonCall : Melvezo.MessageBase
        {
        }

        public class ShowOperationAddIcon : Melvezo.MessageBase
        {
            public int StageID { get; set; }

            public bool IsOpenPopup { get; set; }
        }

        public class GetStageInfoQuery : Melvezo.QueryBase
        {
            public GetStageInfoQuery(int id)
            {
                this.StageID = id;
            }

            public int StageID { get; set; }

            /// <summary>
            /// The constructor sets only StageID, so this reply field stays unset until the query
            /// is answered.
            /// </summary>
            [Melvezo.QueryReply]
            public OperationData Data;
        }
    }
}
