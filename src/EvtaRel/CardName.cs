/*
 * Represents card names as an EnumImpl type that is not limited to a fixed list. Get_Internal
 * returns the existing instance for a known name and builds a new one for any other string.
 * CardNameConverter routes text conversion through Get_Internal.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace EvtaRel
{
    /// <summary>
    /// カード名
    /// </summary>
    [JsonConverter(typeof(CustomClassFieldConverter<CardName, string>))]
    [TypeConverter(typeof(CardNameConverter))]
    public class CardName : EnumImpl<CardName>
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private CardName(string name) : base(name)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static CardName Get_Internal(string strValue)
        {
            // Known names go through FromRawValue, so a known name gives back the instance the
            // base already holds.
            if (CardName.HasValue(strValue))
            {
                return CardName.FromRawValue(strValue);
            }
            else
            {
                // Unknown names are not rejected. A new instance is built directly from the raw
                // string.
                return new CardName(strValue);
            }
        }
    }
}
