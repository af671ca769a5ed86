/*
 * Lets System.ComponentModel type conversion turn text into CardName values. It accepts only
 * strings as a source and passes each one to CardName.Get_Internal, so an unrecognised name still
 * produces an instance instead of failing.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace EvtaRel
{
    public class CardNameConverter : TypeConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CardNameConverter()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The culture argument is ignored, and the string is passed on exactly as received.
            return CardName.Get_Internal((string)value);
        }
    }
}
