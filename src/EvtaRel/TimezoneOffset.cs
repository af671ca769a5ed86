using System;
using System.Globalization;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace EvtaRel
{
    /// <summary>
    /// A user's offset from UTC, stored in the account row as text ("+09:00", "-03:30").
    /// </summary>
    [JsonConverter(typeof(CustomClassFieldConverter<TimezoneOffset, string>))]
    public class TimezoneOffset : ICustomFieldType<string>
    {
        public TimeSpan Offset { get; private set; }

        public string RawValue => (Offset < TimeSpan.Zero ? "-" : "+") + Offset.Duration().ToString(@"hh\:mm", CultureInfo.InvariantCulture);

        /// <summary>
        /// The same offset as a server-engine Timezone, for Timestamp.ToDateTime.
        /// </summary>
        public Timezone Timezone => Timezone.FromOffset(Offset);

        public TimezoneOffset(TimeSpan offset)
        {
            Offset = offset;
        }

        /// <summary>
        /// Reads "+hh:mm" or "-hh:mm" (a missing sign is plus); throws FormatException on other text.
        /// </summary>
        public static TimezoneOffset FromRawValue(string rawValue)
        {
            var negative = rawValue.StartsWith("-");
            var offset = TimeSpan.ParseExact(rawValue.TrimStart('+', '-'), @"hh\:mm", CultureInfo.InvariantCulture);
            return new TimezoneOffset(negative ? -offset : offset);
        }

        public override string ToString() => RawValue;
    }
}
