// Stands in for the server engine's value types: Timestamp, Timezone, Assert, LogLevel and the marker interfaces of its message/field system.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace SilvervineServerEngine
{
    /// <summary>Marks a class that travels as JSON in a game-logic message (RPC Arg/Ret, inbox items).</summary>
    public interface IJsonMessage
    {
    }

    /// <summary>A field type stored by its raw value (string, int, long) in rows and JSON; the type also has a static FromRawValue(RawT).</summary>
    public interface ICustomFieldType<RawT>
    {
        RawT RawValue { get; }
    }

    /// <summary>Marks a custom type that may serve as the key of a keyed table (its ToString() is the row key).</summary>
    public interface ICustomKeyType
    {
    }

    /// <summary>A value that writes itself in the engine's binary (C++ side) layout.</summary>
    public interface ISerializable
    {
        void Serialize(BinaryWriterForCpp writer);
    }

    /// <summary>Marks a value that the engine's binary reader can rebuild (through its FromRawValue).</summary>
    public interface IDeserializable
    {
    }

    /// <summary>Key type of a plural table whose rows have no key (rows are told apart by RowId).</summary>
    public sealed class NoKey
    {
        private NoKey()
        {
        }
    }

    /// <summary>Little-endian binary writer in the layout the C++ side reads (int32 = 4 bytes LE, string = int32 byte count + UTF-8).</summary>
    public class BinaryWriterForCpp
    {
        private readonly BinaryWriter writer;

        public BinaryWriterForCpp(Stream stream)
        {
            writer = new BinaryWriter(stream, Encoding.UTF8, true);
        }

        public BinaryWriterForCpp() : this(new MemoryStream())
        {
        }

        public Stream BaseStream => writer.BaseStream;

        public void WriteInt32(int value) => writer.Write(value);
        public void WriteInt64(long value) => writer.Write(value);
        public void WriteBoolean(bool value) => writer.Write(value ? (byte)1 : (byte)0);
        public void WriteDouble(double value) => writer.Write(value);

        public void WriteString(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        /// <summary>Bytes written so far (when the writer was made over a MemoryStream).</summary>
        public byte[] ToArray()
        {
            writer.Flush();
            return (writer.BaseStream as MemoryStream)?.ToArray() ?? Array.Empty<byte>();
        }
    }

    /// <summary>Levels of the engine's own log lines (IConnectionCallback.DebugLog).</summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Critical,
    }

    /// <summary>Thrown when an engine assertion fails.</summary>
    public class AssertionFailedException : Exception
    {
        public AssertionFailedException(string message) : base(message ?? "Assertion failed")
        {
        }
    }

    /// <summary>The engine's assertions: a failed check throws AssertionFailedException.</summary>
    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            if (!condition) throw new AssertionFailedException("Assertion failed: expected true");
        }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition) throw new AssertionFailedException(message ?? "Assertion failed: expected true");
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition) throw new AssertionFailedException(message ?? "Assertion failed: expected false");
        }

        public static void IsNotNull<T>(T value, string message = null)
        {
            if (value == null) throw new AssertionFailedException(message ?? "Assertion failed: value is null");
        }

        public static void IsNull<T>(T value, string message = null)
        {
            if (value != null) throw new AssertionFailedException(message ?? "Assertion failed: value is not null");
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!Equals(expected, actual))
                throw new AssertionFailedException(message ?? string.Format("Assertion failed: expected {0}, got {1}", expected, actual));
        }

        public static void Fail(string message)
        {
            throw new AssertionFailedException(message);
        }
    }

    /// <summary>A fixed offset from UTC in which a wall-clock DateTime is read or shown.</summary>
    public sealed class Timezone
    {
        public static readonly Timezone UTC = new Timezone(TimeSpan.Zero);

        public TimeSpan Offset { get; }

        public Timezone(TimeSpan offset)
        {
            Offset = offset;
        }

        public static Timezone FromOffset(TimeSpan offset) => offset == TimeSpan.Zero ? UTC : new Timezone(offset);

        /// <summary>The zone of this machine, at its current offset.</summary>
        public static Timezone Local => FromOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));

        public override bool Equals(object obj) => obj is Timezone other && other.Offset == Offset;
        public override int GetHashCode() => Offset.GetHashCode();

        public override string ToString()
        {
            if (Offset == TimeSpan.Zero) return "UTC";
            return "UTC" + (Offset < TimeSpan.Zero ? "-" : "+") + Offset.Duration().ToString(@"hh\:mm", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A point in time: whole seconds since 1970-01-01 00:00:00 UTC (RawValue). In JSON it is that number.
    /// </summary>
    [JsonConverter(typeof(TimestampJsonConverter))]
    public struct Timestamp : ICustomFieldType<long>, IComparable<Timestamp>, IEquatable<Timestamp>, IComparable
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly long rawValue;

        private Timestamp(long rawValue)
        {
            this.rawValue = rawValue;
        }

        public long RawValue => rawValue;

        /// <summary>The earliest time the engine uses ("never"): the epoch itself.</summary>
        public static Timestamp LongTimeAgo => new Timestamp(0);

        public static Timestamp Now => FromDateTime(DateTime.UtcNow, Timezone.UTC);

        public static Timestamp FromRawValue(long rawValue) => new Timestamp(rawValue);

        /// <summary>
        /// A DateTime of kind Utc or Local is converted as it is; one of kind Unspecified is a wall-clock time in the given zone.
        /// </summary>
        public static Timestamp FromDateTime(DateTime dateTime, Timezone timezone)
        {
            DateTime utc;
            if (dateTime.Kind == DateTimeKind.Utc) utc = dateTime;
            else if (dateTime.Kind == DateTimeKind.Local) utc = dateTime.ToUniversalTime();
            else utc = dateTime - (timezone ?? Timezone.UTC).Offset;
            return new Timestamp((long)Math.Floor((utc - Epoch).TotalSeconds));
        }

        /// <summary>The wall-clock time in the given zone (kind Utc for UTC, else Unspecified).</summary>
        public DateTime ToDateTime(Timezone timezone)
        {
            var utc = Epoch.AddSeconds(rawValue);
            if (timezone == null || timezone.Offset == TimeSpan.Zero) return utc;
            return DateTime.SpecifyKind(utc + timezone.Offset, DateTimeKind.Unspecified);
        }

        public int CompareTo(Timestamp other) => rawValue.CompareTo(other.rawValue);
        int IComparable.CompareTo(object obj) => obj is Timestamp t ? CompareTo(t) : 1;
        public bool Equals(Timestamp other) => rawValue == other.rawValue;
        public override bool Equals(object obj) => obj is Timestamp t && Equals(t);
        public override int GetHashCode() => rawValue.GetHashCode();
        public override string ToString() => ToDateTime(Timezone.UTC).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "Z";

        public static bool operator ==(Timestamp a, Timestamp b) => a.rawValue == b.rawValue;
        public static bool operator !=(Timestamp a, Timestamp b) => a.rawValue != b.rawValue;
        public static bool operator <(Timestamp a, Timestamp b) => a.rawValue < b.rawValue;
        public static bool operator >(Timestamp a, Timestamp b) => a.rawValue > b.rawValue;
        public static bool operator <=(Timestamp a, Timestamp b) => a.rawValue <= b.rawValue;
        public static bool operator >=(Timestamp a, Timestamp b) => a.rawValue >= b.rawValue;
        public static Timestamp operator +(Timestamp a, TimeSpan span) => new Timestamp(a.rawValue + (long)Math.Floor(span.TotalSeconds));
        public static Timestamp operator -(Timestamp a, TimeSpan span) => new Timestamp(a.rawValue - (long)Math.Floor(span.TotalSeconds));
        public static TimeSpan operator -(Timestamp a, Timestamp b) => TimeSpan.FromSeconds(a.rawValue - b.rawValue);
    }

    /// <summary>Writes a Timestamp (and Timestamp?) as its raw number of seconds and reads it back.</summary>
    public class TimestampJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(Timestamp) || objectType == typeof(Timestamp?);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return objectType == typeof(Timestamp?) ? (object)null : default(Timestamp);
            return Timestamp.FromRawValue(Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) writer.WriteNull();
            else writer.WriteValue(((Timestamp)value).RawValue);
        }
    }
}
