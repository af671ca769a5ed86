/*
 * Declares an Arg message that names a quest group, a quest, an ObjectiveType, an objective target
 * and a count, and a Ret message carrying a userPatch. Both constructors only assign fields.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;


namespace ZenviRen.Protocol
{
    public class Testing_AddQuestObjectiveCount
    {
        public class Arg : IJsonMessage
        {
            public string groupName;
            public string questName;
            public ObjectiveType objectiveType;
            public string objectiveTarget;
            public int count;
            /// <summary>
            /// Parameter order matches field order. Because groupName, questName and
            /// objectiveTarget are all strings, swapping them at a call site still compiles, and
            /// count is kept even if zero or negative.
            /// </summary>
            public Arg(string groupName, string questName, ObjectiveType objectiveType, string objectiveTarget, int count)
            {
                this.groupName = groupName;
                this.questName = questName;
                this.objectiveType = objectiveType;
                this.objectiveTarget = objectiveTarget;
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
