/*
 * Request and response for reading a challenge season record: the empty request returns a user
 * document patch and a record row.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Challenge_ReadSeasonRecord
    {
        public class Arg : IJsonMessage
        {
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            public ChallengeSeasonRecordRow record;
            
        }
    }
}
