/*
 * Declares an Arg message holding a stage type, a stage id and a list of bools named stars, and a
 * Ret message carrying a userPatch. Unlike the other Arg constructors here, this one passes each
 * argument to Assert.IsNotNull.
 */
using System.Collections.Generic;
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_SetStotyStars
    {
        public class Arg : IJsonMessage
        {
            public string stageType;
            public string stageId;
            public List<bool> stars;

            /// <summary>
            /// stars keeps the caller's list reference, so later changes the caller makes to that
            /// list show through this field.
            /// </summary>
            public Arg(string stageType, string stageId, List<bool> stars)
            {
                this.stageType = stageType;
                this.stageId = stageId;
                this.stars = stars;

                // The checks run after all three fields are assigned, and each message string
                // names the parameter it tests.
                Assert.IsNotNull(stageType, "must not be null: stageType string");
                Assert.IsNotNull(stageId, "must not be null: stageId string");
                Assert.IsNotNull(stars, "must not be null: stars List<bool>");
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
