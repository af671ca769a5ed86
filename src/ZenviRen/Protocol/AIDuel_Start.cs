/*
 * Request and response for starting an AI duel: the request picks one of the user's decks by index
 * and describes the AI side by leader name and deck string, and the response returns a user
 * document patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class AIDuel_Start
    {
        public class Arg : IJsonMessage
        {
            public int deckIndex;
            public EvtaRel.LeaderName aiLeaderName;
            public string aiDeckString;

            /// <summary>
            /// Stores the values as given, with no null or range checks.
            /// </summary>
            public Arg(int deckIndex, EvtaRel.LeaderName aiLeaderName, string aiDeckString)
            {
                this.deckIndex = deckIndex;
                this.aiLeaderName = aiLeaderName;
                this.aiDeckString = aiDeckString;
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
