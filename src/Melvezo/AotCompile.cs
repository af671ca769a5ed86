/*
 * Gives ahead-of-time compilation for il2cpp concrete references to generic types and methods
 * closed over specific message and state types, so their code exists in the build. The methods
 * create delegate, handler-group and dictionary instantiations, call the dictionary helpers with
 * placeholder keys and default values, and discard every result. NoInlining keeps each body as its
 * own call site. UsingMessage and UsingFsmMessage are generic entry points for a given message
 * type, while PrepareFsmMessages covers four fixed state types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
	// For AoT target generic functions for il2cpp.
	public class AotCompile
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		public AotCompile ()
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void UsingMessage<T> () where T : MessageCore
		{
			// Each Reify call names one constructed type, such as Action<T> for the concrete T
			// passed in, so that instantiation is referenced.
			Reify <Action <T>> ();
			Reify <Func <T, bool>> ();
			Reify <Func <T, IEnumerator>> ();
			Reify <HandlerGroup <T>> ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void UsingFsmMessage<T> () where T : class
		{
			FSM.Prepare <T> ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void PrepareFsmMessages ()
		{
			// The warning appears in the log whenever this method actually runs.
			Debug.LogWarning ("AotCompile.PrepareFsmMessages(): calling verified.");

			// The same seven helper calls repeat for BeginState, Updating, EndState and
			// Initializing, differing only in the delegate's type argument.
			var map0  = new Dictionary <int, Action <BeginState>> ();

			map0.GetOrDefault (0);
			map0.GetOrDefault (0, default (Action <BeginState>));
			map0.TryAdd (0, default (Action <BeginState>));
			map0.AddOrUpdate (0, default (Action <BeginState>));
			map0.Rename (1, 2);
			map0.Dump ();
			map0.DumpString ();

			var map1  = new Dictionary <int, Action <Updating>> ();

			map1.GetOrDefault (0);
			map1.GetOrDefault (0, default (Action <Updating>));
			map1.TryAdd (0, default (Action <Updating>));
			map1.AddOrUpdate (0, default (Action <Updating>));
			map1.Rename (1, 2);
			map1.Dump ();
			map1.DumpString ();

			var map2  = new Dictionary <int, Action <EndState>> ();

			map2.GetOrDefault (0);
			map2.GetOrDefault (0, default (Action <EndState>));
			map2.TryAdd (0, default (Action <EndState>));
			map2.AddOrUpdate (0, default (Action <EndState>));
			map2.Rename (1, 2);
			map2.Dump ();
			map2.DumpString ();

			var map3  = new Dictionary <int, Action <Initializing>> ();

			map3.GetOrDefault (0);
			map3.GetOrDefault (0, default (Action <Initializing>));
			map3.TryAdd (0, default (Action <Initializing>));
			map3.AddOrUpdate (0, default (Action <Initializing>));
			map3.Rename (1, 2);
			map3.Dump ();
			map3.DumpString ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static Type Reify <T> ()
		{
			return typeof (T);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		static void ReifyFSMMessage <T> ()
		{
			var map0  = new Dictionary <int, Action <T>> ();

			map0.GetOrDefault (0);
			map0.GetOrDefault (0, default (Action <T>));
			map0.TryAdd (0, default (Action <T>));
			map0.AddOrUpdate (0, default (Action <T>));
			map0.Rename (1, 2);
			map0.Dump ();
			map0.DumpString ();
			map0.Clear ();
		}
	}
}
