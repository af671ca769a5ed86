/*
 * Holds a set of weekdays as a bitmask in one int, where DayOfWeek value n sets bit n, so Sunday
 * is bit 0 and Saturday is bit 6. Sets are built from a single day, from seven optional flags, or
 * directly from a raw int, and membership is tested bit by bit.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace EvtaRel
{
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[JsonConverter(typeof(CustomStructFieldConverter<DayOfWeeks, int>))]
	public struct DayOfWeeks : ICustomFieldType<int>
	{
		/// <summary>
		/// All seven bits are set, giving a raw value of 127.
		/// </summary>
		public static readonly DayOfWeeks Everyday = new DayOfWeeks(true, true, true, true, true, true, true);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int rawValue;

		public int RawValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return rawValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				rawValue = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DayOfWeeks(DayOfWeek dayOfWeek)
		{
			// The struct must be fully assigned before the RawValue setter can be called from a
			// constructor.
			this = default(DayOfWeeks);
			// Wednesday is 3, so this gives 1 << 3 = 8.
			RawValue = (1 << Convert.ToInt32(dayOfWeek));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DayOfWeeks(bool? sun, bool? mon, bool? tue, bool? wed, bool? thu, bool? fri, bool? sat)
		{
			this = default(DayOfWeeks);

			// A null or false flag leaves its bit clear, so passing all nulls yields raw value 0.
			if (sun == true)
			{
				RawValue |= (1 << Convert.ToInt32(DayOfWeek.Sunday));
			}

			if (mon == true)
			{
				RawValue |= (1 << Convert.ToInt32(DayOfWeek.Monday));
			}

			if (tue == true)
			{
				RawValue |= (1 << Convert.ToInt32(DayOfWeek.Tuesday));
			}

			if (wed == true)
			{
				RawValue |= (1 << Convert.ToInt32(DayOfWeek.Wednesday));
			}

			if (thu == true)
			{
				RawValue |= (1 << Convert.ToInt32(DayOfWeek.Thursday));
			}

			if (fri == true)
			{
				RawValue |= (1 << Convert.ToInt32(DayOfWeek.Friday));
			}

			if (sat == true)
			{
				RawValue |= (1 << Convert.ToInt32(DayOfWeek.Saturday));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Contains(DayOfWeek dayOfWeek)
		{
			// With raw 34 (Monday 2 plus Friday 32), Friday tests 34 & 32 = 32, which is true.
			return (RawValue & (1 << Convert.ToInt32(dayOfWeek))) != 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DayOfWeeks FromRawValue(int rawValue)
		{
			// The int is stored as given, with no masking to the low seven bits.
			return new DayOfWeeks { RawValue = rawValue };
		}
	}
}
