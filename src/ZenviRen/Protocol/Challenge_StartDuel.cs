/*
 * Request and response for starting a challenge duel: the request picks a challenge type and a
 * deck by index, and the response returns the opponent's user info and a user document patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Challenge_StartDuel
    {
        public class Arg : IJsonMessage
        {
            public EvtaRel.ChallengeType challengeType;
            public int deckIndex;

            public Arg(EvtaRel.ChallengeType challengeType, int deckIndex)
            {
                this.challengeType = challengeType;
                this.deckIndex = deckIndex;
            }
        }

        public class Ret : IJsonMessage
        {
            public ChallengeUserInfo opponent;
            public DocumentPatch userPatch;
            
        }
    }
}
