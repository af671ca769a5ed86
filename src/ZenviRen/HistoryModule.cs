/*
 * Keeps a record archive for each player and a stopwatch for duel time. OnRegistered creates the
 * archives for Player1 and Player2 and a new stopwatch; until it runs, every other member finds
 * them null. RecordAction messages reach OnHandle, which writes the key and value into the named
 * player's archive, and GetResult reads values back by key. DuelStart, DuelEnd and GetElapsedTime
 * drive and read the stopwatch.
 */
namespace ZenviRen
{
    using EvtaRel;
    using EvtaRel.Duel;
    using EvtaRel.Duel.Action;
    using Melvezo;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
	using System.Runtime.CompilerServices;

    internal class HistoryModule : Module
	{
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Dictionary<PlayerNo, Archive> records;

        private Stopwatch duelStopWatch;

		public Dictionary<PlayerNo, Archive> Records
		{
			
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return records;
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				records = value;
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HistoryModule()
		{
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnRegistered()
		{
			// Only Player1 and Player2 get archives, so a RecordAction or GetResult call naming
			// any other PlayerNo throws KeyNotFoundException from the dictionary lookup.
			Dictionary<PlayerNo, Archive> dictionary = new Dictionary<PlayerNo, Archive>();
			dictionary.Add(PlayerNo.Player1, new Archive());
			dictionary.Add(PlayerNo.Player2, new Archive());
			Records = dictionary;
			duelStopWatch = new Stopwatch();
		}

		
		[Handler]
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnHandle(RecordAction msg)
		{
			Records[msg.PlayerNo].Record(msg.Key, msg.Value);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetResult(PlayerNo target, List<string> key)
		{
			return Records[target].Get(key);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetResult(PlayerNo target, string key)
		{
			return Records[target].Get(key);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DuelStart()
		{
			// Reset comes before Start so elapsed time counts from this call and does not add onto
			// a previous duel's time.
			duelStopWatch.Reset();
			duelStopWatch.Start();
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DuelEnd()
		{
			// After Stop, GetElapsedTime returns a fixed value until the next DuelStart; before
			// DuelEnd it returns the running time.
			duelStopWatch.Stop();
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TimeSpan GetElapsedTime()
		{
			return duelStopWatch.Elapsed;
		}

		/// <summary>
		/// The message that OnHandle consumes: which player's archive to write to, the key as a
		/// list of strings, and the integer value.
		/// </summary>
		public class RecordAction : MessageBase
		{
			
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private PlayerNo playerNo;
			
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private List<string> key;
			
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private int recordValue;

			public PlayerNo PlayerNo
			{
				
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return playerNo;
				}
				
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					playerNo = value;
				}
			}

			public List<string> Key
			{
				
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return key;
				}
				
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					key = value;
				}
			}

			public int Value
			{
				
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return recordValue;
				}
				
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					recordValue = value;
				}
			}

			
			[MethodImpl(MethodImplOptions.NoInlining)]
			public RecordAction()
			{
			}
		}
	}
}
