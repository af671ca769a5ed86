using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;
using CheckedSystem;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// Request and reply pair that adds count to one named daily mission's objective. The count is
    /// not range-checked here.
    /// </summary>
    public class Testing_AddDailyMissionObjectiveCount
    {
        public class Arg : IJsonMessage
        {
            public string missionName;
            public int count;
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
