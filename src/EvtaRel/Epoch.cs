/*
 * Defines day-boundary policies and a day-number type that counts whole days from timestamp zero,
 * where each day starts at a policy's border time. Each border class fixes two things: whether
 * days are counted in UTC or in a caller-supplied timezone offset, and the time of day at which a
 * new day begins. EpochDate<T> reads both values once per policy in its static constructor and
 * asserts that the border lies in [0, 24h). Converting from a timestamp subtracts the border and
 * divides by 86400 seconds, and converting back multiplies and adds the border. A JSON converter
 * writes the day number as a plain int and rebuilds it through the static FromRawValue.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace EvtaRel
{
	#region DateEBorderSrc

	public static class EpochDateBorder
	{
		/// <summary>
		/// Days start at midnight in the user's offset, so EpochDate&lt;BorderLocalZero&gt; needs
		/// the overloads that take a TimezoneOffset.
		/// </summary>
		public class BorderLocalZero : IEpochDateBorder
		{
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return TimeSpan.Zero;
				}
			}
		}

		/// <summary>
		/// Days start at midnight UTC, so every user shares the same day number.
		/// </summary>
		public class BorderUTCZero : IEpochDateBorder
		{
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return true;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return TimeSpan.Zero;
				}
			}
		}

		/// <summary>
		/// The shop day rolls over at 21:00 in the user's offset, so a purchase at 20:59 local time
		/// still counts toward the day that began at 21:00 the evening before.
		/// </summary>
		public class BorderShop : IEpochDateBorder
		{
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return new TimeSpan(21, 0, 0);
				}
			}
		}

		/// <summary>
		/// 출석부는 매일 6am(KST)
		/// </summary>
		public class BorderAttendance : IEpochDateBorder
		{
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// KST에서 6am
					return new TimeSpan(6, 0, 0);
				}
			}
		}

		/// <summary>
		/// Same boundary as the attendance policy, 06:00 in the user's offset, but a separate type
		/// so it gets its own EpochDate&lt;T&gt; statics.
		/// </summary>
		public class BorderTrial : IEpochDateBorder
		{
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// KST에서 6am
					return new TimeSpan(6, 0, 0);
				}
			}
		}

		/// <summary>
		/// 일일 미션은 매일 6am(KST)
		/// </summary>
		public class BorderDailyMission : IEpochDateBorder
		{
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// KST에서 6am
					return new TimeSpan(6, 0, 0);
				}
			}
		}

		/// <summary>
		/// Guild days roll over at 08:00 UTC for everyone, regardless of the user's offset.
		/// </summary>
		public class BorderGuild : IEpochDateBorder
		{
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return true;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return new TimeSpan(8, 0, 0);
				}
			}
		}

		/// <summary>
		/// Rolls over at 06:00 in the user's offset.
		/// </summary>
		public class BorderDailySubscription : IEpochDateBorder
		{
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return new TimeSpan(6, 0, 0);
				}
			}
		}

		/// <summary>
		/// Rolls over at 06:00 in the user's offset.
		/// </summary>
		public class BorderCumulativeLogin : IEpochDateBorder
		{
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// KST에서 6am
					return new TimeSpan(6, 0, 0);
				}
			}
		}

		/// <summary>
		/// 브론즈 스테이지(숙련도 0~4)를 삭제시켜도 좋은 지 검사할 때 사용합니다.
		/// </summary>
		public class BorderChallengePenalty : IEpochDateBorder
		{
			/// <summary>
			/// Rolls over at 01:00 UTC, the same moment for all users.
			/// </summary>
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return true;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return new TimeSpan(1, 0, 0);
				}
			}
		}

		/// <summary>
		/// 이벤트 스테이지 횟수 충전 시간
		/// </summary>
		public class BorderEventStage : IEpochDateBorder
		{
			/// <summary>
			/// Rolls over at 06:00 in the user's offset.
			/// </summary>
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return new TimeSpan(6, 0, 0);
				}
			}
		}

		/// <summary>
		/// 저장된 send request card 날짜 기준.
		/// </summary>
		public class BorderCardRequest : IEpochDateBorder
		{
			/// <summary>
			/// Rolls over at 06:00 in the user's offset.
			/// </summary>
			public bool UseUTC
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public TimeSpan BorderTime
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return new TimeSpan(6, 0, 0);
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Handles both EpochDate&lt;X&gt; and EpochDate&lt;X&gt;? without knowing X at compile time,
	/// which is why it works through reflection.
	/// </summary>
	internal class EpochDateFieldConverter : JsonConverter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanConvert(Type objectType)
		{
			// Open generic definitions and non-generic types are rejected, so only closed
			// EpochDate<X> or Nullable<EpochDate<X>> can pass.
			if (objectType.IsGenericTypeDefinition || !objectType.IsGenericType)
			{
				return false;
			}

			Type genericType = objectType.GetGenericTypeDefinition();
			if (genericType == typeof(Nullable<>))
			{
				// For a nullable type, the check moves to the wrapped struct.
				Type innerType = objectType.GetGenericArguments()[0];
				if (innerType.IsGenericTypeDefinition || !innerType.IsGenericType)
				{
					return false;
				}

				genericType = innerType.GetGenericTypeDefinition();
			}

			return genericType == typeof(EpochDate<>);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// A JSON null is only meaningful for a nullable field and maps to a null value.
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}

			object rawValue = serializer.Deserialize<int>(reader);
			Type targetType = Nullable.GetUnderlyingType(objectType) ?? objectType;
			// FlattenHierarchy finds the public static FromRawValue on the closed EpochDate type,
			// and that method rejects negative numbers.
			MethodInfo fromRawValue = targetType.GetMethod("FromRawValue", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			return fromRawValue.Invoke(null, new object[] { rawValue });
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				// Writes a JSON null.
				serializer.Serialize(writer, null);
				return;
			}

			// A non-null boxed nullable is boxed as the underlying struct, so this cast works for
			// both EpochDate<X> and EpochDate<X>?.
			int rawValue = (value as ICustomFieldType<int>).RawValue;
			writer.WriteValue(rawValue);
		}
	}

	/// <summary>
	/// Day index under border policy T; equality, ordering and hashing use only the raw int.
	/// </summary>
	[JsonConverter(typeof(EpochDateFieldConverter))]
	public struct EpochDate<T> : ICustomFieldType<int>, ISerializable, IDeserializable, IComparable<EpochDate<T>>, IEquatable<EpochDate<T>> where T : IEpochDateBorder, new()
	{
		#region IEpochDateBoaderSrc

		/// <summary>
		/// Day numbers below zero are refused by the constructor.
		/// </summary>
		private static readonly int RawMinValue;
		/// <summary>
		/// Seconds per day (86400), which implies timestamps are counted in seconds.
		/// </summary>
		private static readonly long TimestampRawValuePerDay;

		public readonly static bool UseUTC;
		public readonly static TimeSpan DateBorderTime;

		/// <summary>
		/// A static constructor runs once per closed T, so each policy caches its own UseUTC and
		/// border.
		/// </summary>
		static EpochDate()
		{
			RawMinValue = 0;
			TimestampRawValuePerDay = Convert.ToInt64(TimeSpan.FromDays(1).TotalSeconds);

			var ebi = new T();
			UseUTC = ebi.UseUTC;
			DateBorderTime = ebi.BorderTime;

			Assert.IsTrue(DateBorderTime >= TimeSpan.Zero, "BorderTime은 양수여야 합니다.");
			Assert.IsTrue(DateBorderTime < TimeSpan.FromDays(1), "BorderTime은 24시간 미만이여야 합니다.");
		}

		#endregion


		private readonly int rawValue;

		/// <summary>
		/// Every instance created through the static factories passes through this range check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private EpochDate(int rawValue)
		{
			if (rawValue < RawMinValue)
			{
				throw new ArgumentOutOfRangeException();
			}

			this.rawValue = rawValue;
		}

		public int RawValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return rawValue;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EpochDate<T> FromRawValue(int rawValue)
		{
			return new EpochDate<T>(rawValue);
		}

		// from: base(12am)
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EpochDate<T> FromTimestamp(Timestamp timestamp)
		{
			// Callable only for UTC policies; local policies must supply an offset.
			Assert.IsTrue(UseUTC);
			long ts = timestamp.RawValue;
			// Guild example with border 28800: a timestamp of 867600 (day 10 at 01:00) gives
			// (867600 - 28800) / 86400 = 9, so the time before 08:00 still belongs to day 9. The
			// conversion to int throws OverflowException if the quotient exceeds the int range.
			int rawValue = Convert.ToInt32((ts - Convert.ToInt64(DateBorderTime.TotalSeconds)) / TimestampRawValuePerDay);
			return new EpochDate<T>(rawValue);
		}

		// from: member(user/SantaClause)
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EpochDate<T> FromTimestamp(Timestamp timestamp, TimezoneOffset userTimezoneOffset)
		{
			if (UseUTC)
			{
				// UTC policies ignore the user's offset.
				return FromTimestamp(timestamp);
			}
			else
			{
				// The offset shifts the timestamp to local wall-clock seconds before the border is
				// removed. Attendance example with offset +9h and border 6h: 864000 + 32400 -
				// 21600 = 874800, and 874800 / 86400 gives day 10.
				long ts = timestamp.RawValue + Convert.ToInt64(userTimezoneOffset.Offset.TotalSeconds);
				int rawValue = Convert.ToInt32((ts - Convert.ToInt64(DateBorderTime.TotalSeconds)) / TimestampRawValuePerDay);
				return new EpochDate<T>(rawValue);
			}
		}

		// from: base(12am)
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EpochDate<T> FromDateTime(DateTime dateTime, Timezone timezone)
		{
			return FromTimestamp(Timestamp.FromDateTime(dateTime, timezone));
		}

		// from: member(user/SantaClause)
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EpochDate<T> FromDateTime(DateTime dateTime, Timezone timezone, TimezoneOffset userTimezoneOffset)
		{
			return FromTimestamp(Timestamp.FromDateTime(dateTime, timezone), userTimezoneOffset);
		}

		// from: base(12am)
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EpochDate<T> FromDateTimeNow()
		{
			// Uses the current time, and like FromTimestamp(Timestamp) it is valid only for UTC
			// policies.
			return FromTimestamp(Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC));
		}

		// from: member(user/SantaClause)
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EpochDate<T> FromDateTimeNow(TimezoneOffset userTimezoneOffset)
		{
			return FromTimestamp(Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC), userTimezoneOffset);
		}


		// to: base(12am)
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Timestamp ToTimestamp()
		{
			Assert.IsTrue(UseUTC);
			// Returns the start of the day, and the long multiplier keeps the product from
			// overflowing int. Day 9 with border 8h gives 9 * 86400 + 28800 = 806400.
			long ts = (rawValue * TimestampRawValuePerDay) + Convert.ToInt64(DateBorderTime.TotalSeconds);
			return Timestamp.FromRawValue(ts);
		}

		// to: member(user/SantaClause)
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Timestamp ToTimestamp(TimezoneOffset userTimezoneOffset)
		{
			if (UseUTC)
			{
				return ToTimestamp();
			}

			// Inverse of the local FromTimestamp. Day 10 with offset +9h and border 6h gives
			// 864000 - 32400 + 21600 = 853200, which is 21:00 UTC on day 9, i.e. 06:00 local on
			// day 10, and it maps back to day 10.
			long ts = (rawValue * TimestampRawValuePerDay) - Convert.ToInt64(userTimezoneOffset.Offset.TotalSeconds);
			return Timestamp.FromRawValue(ts + Convert.ToInt64(DateBorderTime.TotalSeconds));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ISerializable.Serialize(BinaryWriterForCpp w_)
		{
			// The binary form is just the 4-byte day number.
			w_.WriteInt32(RawValue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		int IComparable<EpochDate<T>>.CompareTo(EpochDate<T> other)
		{
			return RawValue.CompareTo(other.RawValue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IEquatable<EpochDate<T>>.Equals(EpochDate<T> other)
		{
			return RawValue.Equals(other.RawValue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Equals(object obj)
		{
			if (obj is EpochDate<T>)
			{
				return ((IEquatable<EpochDate<T>>)this).Equals((EpochDate<T>)obj);
			}
			// Any other type falls back to ValueType equality, which returns false.
			return base.Equals(obj);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			return RawValue.GetHashCode();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			Timestamp ts;
			if (UseUTC)
			{
				ts = ToTimestamp();
			}
			else
			{
				// Passing the border as the offset cancels it out (raw * 86400 - border + border),
				// so the printed date is the day number's UTC midnight.
				ts = ToTimestamp(new TimezoneOffset(DateBorderTime));
			}

			DateTime dt = ts.ToDateTime(Timezone.UTC);
			// The format follows the current culture's short date pattern.
			return dt.ToShortDateString();
		}

		/// <summary>
		/// The comparison operators compare only the day numbers, so they agree with Equals and
		/// CompareTo.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator ==(EpochDate<T> t1, EpochDate<T> t2)
		{
			return t1.RawValue == t2.RawValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator !=(EpochDate<T> t1, EpochDate<T> t2)
		{
			return t1.RawValue != t2.RawValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator <(EpochDate<T> t1, EpochDate<T> t2)
		{
			return t1.RawValue < t2.RawValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator >(EpochDate<T> t1, EpochDate<T> t2)
		{
			return t1.RawValue > t2.RawValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator <=(EpochDate<T> t1, EpochDate<T> t2)
		{
			return t1.RawValue <= t2.RawValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator >=(EpochDate<T> t1, EpochDate<T> t2)
		{
			return t1.RawValue >= t2.RawValue;
		}
	}
}
