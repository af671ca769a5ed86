/*
 * Request and response for finishing a challenge duel: the request carries the challenge type, the
 * match result and a finish record, and the response returns a user document patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Challenge_FinishDuel
    {
        public class Arg : IJsonMessage
        {
            public EvtaRel.ChallengeType challengeType;
            public PVPResult result;
            public DuelFinishRecord finishRecord;

            /// <summary>
            /// No field is checked here.
            /// </summary>
            public Arg(EvtaRel.ChallengeType challengeType, PVPResult result, DuelFinishRecord finishRecord)
            {
                this.challengeType = challengeType;
                this.result = result;
                this.finishRecord = finishRecord;
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
