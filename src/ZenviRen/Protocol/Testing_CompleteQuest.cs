using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;
using CheckedSystem;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// Request and reply pair that completes one quest, identified by group and quest name. The
    /// reply carries the patch to the player's saved data.
    /// </summary>
    public class Testing_CompleteQuest
    {
        public class Arg : IJsonMessage
        {
            public string groupName;
            public string questName;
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
