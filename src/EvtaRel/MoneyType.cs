/*
 * Declares the currency kinds as named enum values, each created once in the static constructor.
 * That constructor is the only caller of the private constructor, so these readonly fields hold
 * the only instances this class creates. The constructor argument is the raw name, and for every
 * value except Trial it equals the field name.
 */
using System.Runtime.CompilerServices;
using SilvervineServerEngine;
using Newtonsoft.Json;

namespace EvtaRel
{
    [JsonConverter(typeof(CustomClassFieldConverter<MoneyType, string>))]
    public class MoneyType : EnumImpl<MoneyType>
    {
        static MoneyType()
        {
            None = new MoneyType("None");
            Gold = new MoneyType("Gold");
            Gem = new MoneyType("Gem");
            SpecialMission = new MoneyType("SpecialMission");
            // Trial's raw name is "Operation", so stored and serialized values carry that text
            // rather than "Trial", and any lookup by raw string must use "Operation".
            Trial = new MoneyType("Operation");
            InstantCompleteTicket = new MoneyType("InstantCompleteTicket");
            CommonParticle = new MoneyType("CommonParticle");
            UncommonParticle = new MoneyType("UncommonParticle");
            RareParticle = new MoneyType("RareParticle");
            EpicParticle = new MoneyType("EpicParticle");
            Arena = new MoneyType("Arena");
            RChallenge = new MoneyType("RChallenge");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private MoneyType(string name) : base(name) { }
        // ReSharper disable InconsistentNaming
        public static readonly MoneyType None;
        public static readonly MoneyType Gold;
        public static readonly MoneyType Gem;
        public static readonly MoneyType SpecialMission;
        public static readonly MoneyType Trial;
        public static readonly MoneyType InstantCompleteTicket; //즉시 완료권(돈가치)
        public static readonly MoneyType CommonParticle;
        public static readonly MoneyType UncommonParticle;
        public static readonly MoneyType RareParticle;
        public static readonly MoneyType EpicParticle;
        public static readonly MoneyType Arena;
        public static readonly MoneyType RChallenge;
    }
}
