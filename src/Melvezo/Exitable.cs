/*
 * A static factory for exitable instructions, returned as object so a chore can yield them. Each
 * method takes an instruction from a depot, fills it with Set, and returns it. Action, Cleanup and
 * the four-argument Dispatch use static ChoreInstructionDepot members. Dispatch(msg) and
 * DispatchTo use the current Cord's own depot and dispatcher.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using Melvezo;

namespace Melvezo {
	public static class Exitable {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Action(Action action) {
			ExitableAction insn = ChoreInstructionDepot.ExitableAction;
			insn.Set(action);
			return insn;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Dispatch(MessageBase msg, object filter = null) {
			// A null receiver is forwarded unchanged to the dispatcher.
			return DispatchTo(null, msg, filter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object DispatchTo(object receiver, MessageBase msg, object filter = null) {
			// This depends on Cord.Current, so it should be called from code that is running
			// inside a cord.
			Cord cord = Cord.Current;
			ExitableDispatch insn = cord.GetChoreInstuctionDepot().GetExitableDispatch();
			insn.Set(cord.GetDispatcher(), receiver, msg, filter);
			return insn;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Dispatch(Dispatcher dispatcher, object receiver, MessageBase msg, object filter = null) {
			ExitableDispatch insn = ChoreInstructionDepot.ExitableDispatch;
			insn.Set(dispatcher, receiver, msg, filter);
			return insn;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Cleanup(EntityBase entity) {
			ExitableCleanupEntity insn = ChoreInstructionDepot.ExitableCleanupEntity;
			insn.Set(entity);
			return insn;
		}
	}
}
