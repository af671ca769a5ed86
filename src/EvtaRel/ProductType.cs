/*
 * Declares the eleven product kinds as named enum values whose raw names equal their field names.
 * Each value is created once in the static constructor, which is the only caller of the private
 * constructor, so these readonly fields hold the only instances this class creates. The
 * JsonConverter attribute sends serialization through CustomClassFieldConverter, with a string as
 * the stored form.
 */
using Newtonsoft.Json;
using SilvervineServerEngine;
using System.Runtime.CompilerServices;

namespace EvtaRel
{
    [JsonConverter(typeof(CustomClassFieldConverter<ProductType, string>))]
    public class ProductType : EnumImpl<ProductType>
    {
        static ProductType()
        {
            None = new ProductType("None");
            Card = new ProductType("Card");
            Deck = new ProductType("Deck");
            Leader = new ProductType("Leader");
            RandomBox = new ProductType("RandomBox");
            Money = new ProductType("Money");
            Package = new ProductType("Package");
            Exp = new ProductType("Exp");
            CardPack = new ProductType("CardPack");
            Subscription = new ProductType("Subscription");
            Cash = new ProductType("Cash");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ProductType(string name) : base(name) { }

        // ReSharper disable InconsistentNaming
        public static readonly ProductType None;
        public static readonly ProductType Card;
        public static readonly ProductType Deck;
        public static readonly ProductType Leader;
        public static readonly ProductType RandomBox;
        public static readonly ProductType Money;
        public static readonly ProductType Package;
        public static readonly ProductType Exp;
        public static readonly ProductType CardPack;
        public static readonly ProductType Subscription;
        public static readonly ProductType Cash;
        // ReSharper restore InconsistentNaming
    }
}
