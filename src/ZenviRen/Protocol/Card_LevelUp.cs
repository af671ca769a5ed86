/*
 * Arg wraps one CardName given at construction, and Ret pairs a DocumentPatch with an integer
 * rewardExp.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Card_LevelUp {
        public class Arg : IJsonMessage {
            public CardName cardName;
            public Arg(CardName cardName)
            {
                this.cardName = cardName;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
            /// <summary>
            /// Ret declares no constructor, so this stays 0 until it is assigned.
            /// </summary>
            public int rewardExp;
        }
    }
}
