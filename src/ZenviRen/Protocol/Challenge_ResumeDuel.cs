/*
 * Request and response for resuming a challenge duel of a given challenge type; the response type
 * declares no fields, so it carries no data.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Challenge_ResumeDuel
    {
        public class Arg : IJsonMessage
        {
            public EvtaRel.ChallengeType challengeType;

            public Arg(EvtaRel.ChallengeType challengeType)
            {
                this.challengeType = challengeType;
            }
        }

        public class Ret : IJsonMessage
        {
        }
    }
}
