/*
 * Declares an Arg message naming a group and a quest, and a Ret message carrying a userPatch. Both
 * constructors copy their parameters into fields.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_CompleteQuest
    {
        public class Arg : IJsonMessage
        {
            public string groupName;
            public string questName;
            /// <summary>
            /// groupName comes before questName, and since both are strings, reversing them at a
            /// call site compiles without error.
            /// </summary>
            public Arg(string groupName, string questName)
            {
                this.groupName = groupName;
                this.questName = questName;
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
