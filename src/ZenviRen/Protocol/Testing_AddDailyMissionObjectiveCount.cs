/*
 * Declares two IJsonMessage types: Arg holds a mission name and a count, and Ret holds a
 * userPatch. Both constructors copy their parameters into public fields.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_AddDailyMissionObjectiveCount
    {
        public class Arg : IJsonMessage
        {
            public string missionName;
            public int count;
            /// <summary>
            /// No null or range check is made here, so a null missionName or a negative count is
            /// stored unchanged.
            /// </summary>
            public Arg(string missionName, int count)
            {
                this.missionName = missionName;
                this.count = count;
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;

            public Ret(DocumentPatch userPatch)
            {
                this.userPatch = userPatch;
            }
        }
    }
}
