using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;
using CheckedSystem;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// Request and reply pair that adds event news. titleId and contentId are numeric message ids.
    /// </summary>
    public class Testing_AddEventNews
    {
        public class Arg : IJsonMessage
        {
            public string eventStageGroupId;
            public string tableKey;

            public int titleId;
            public int contentId;
            
        }

        public class Ret : IJsonMessage
        {
        }
    }
}
