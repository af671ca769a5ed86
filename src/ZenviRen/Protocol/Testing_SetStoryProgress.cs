/*
 * Declares an Arg message naming a stage type and a stage id, both strings, and a Ret message
 * carrying a userPatch.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_SetStoryProgress
    {
        public class Arg : IJsonMessage
        {
            public string stageType;
            public string stageId;
            /// <summary>
            /// stageType comes before stageId. Because both are strings, swapped arguments compile,
            /// and neither is checked for null here.
            /// </summary>
            public Arg(string stageType, string stageId)
            {
                this.stageType = stageType;
                this.stageId = stageId;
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
