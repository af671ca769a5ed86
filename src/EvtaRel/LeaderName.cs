using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace EvtaRel
{
    /// <summary>
    /// Lets string-keyed settings or dictionaries turn a text into a LeaderName.
    /// </summary>
    public class LeaderNameConverter : TypeConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LeaderNameConverter() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return LeaderName.Get_Internal((string)value);
        }
    }
    
	[JsonConverter(typeof(CustomClassFieldConverter<LeaderName, string>))]
    [TypeConverter(typeof(LeaderNameConverter))]
	// 대표 카드는 특수한 목적으로 클래스의 정적 멤버 필드로 정의되지 않고 런타임에드 동적 할당이 됩니다.
    public class LeaderName : EnumImpl<LeaderName>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private LeaderName(string name) : base(name) { }

        /// <summary>
        /// Reuses an already registered name, otherwise creates a new one, so any string is
        /// accepted; for example "X" seen twice returns the same instance the second time if the
        /// base registers names on construction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LeaderName Get_Internal(string strValue)
        {
            if (HasValue(strValue))
                return FromRawValue(strValue);

            return new LeaderName(strValue);
        }

        /// <summary>
        /// The fallback leader (DeckModule), looked up at run time like every other name, not held in a static field.
        /// </summary>
        public static LeaderName SpiderManPeterParker => Get_Internal("SpiderManPeterParker");
    }
}
