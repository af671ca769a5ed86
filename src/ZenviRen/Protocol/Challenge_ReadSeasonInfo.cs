/*
 * Request and response for reading season information for one challenge type, returning the last
 * season and a schedule row.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Challenge_ReadSeasonInfo
    {
        public class Arg : IJsonMessage
        {
            public EvtaRel.ChallengeType challengeType;

            public Arg(EvtaRel.ChallengeType challengeType)
            {
                this.challengeType = challengeType;
            }
        }

        /// <summary>
        /// No declared constructor; both fields start null until assigned.
        /// </summary>
        public class Ret : IJsonMessage
        {
            public PVPSeason lastSeason;
            public ScheduleRow schedule;
            
        }
    }
}
