/*
 * Request and response for completing a daily mission named by string, returning a user document
 * patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class DailyMission_Complete
    {
        public class Arg : IJsonMessage
        {
            public string missionName;

            /// <summary>
            /// Stores the name without any null check.
            /// </summary>
            public Arg(string missionName)
            {
                this.missionName = missionName;
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
