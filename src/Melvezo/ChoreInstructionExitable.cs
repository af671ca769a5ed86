/*
 * Holds one deferred step each (calling an Action, dispatching a message through a Dispatcher, or
 * cleaning up an entity), stored by Set and run by Execute. Every Execute runs its step and then
 * nulls the stored fields, so an instance keeps no references after running and needs Set again
 * before it can run again.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Melvezo {
	/// <summary>
	/// The base constructor tags every subclass with ChoreInstructionType.Exitable, so callers can
	/// tell these apart from other chore instructions.
	/// </summary>
	public abstract class ExitableInstrution : ChoreInstruction {
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ExitableInstrution() : base(ChoreInstructionType.Exitable) { }

		public abstract void Execute();

		/// <summary>
		/// Calls to this method are dropped wherever SUF_DEBUG is not defined, and its body is
		/// empty either way.
		/// </summary>
		[Conditional("SUF_DEBUG")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CaptureStack() {
		}
	}

	public class ExitableAction : ExitableInstrution {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExitableAction() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set(Action action_) { action = action_; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Execute() {
			// If the action throws, the next line is skipped and the field keeps its reference.
			action();
			action = null;
		}

		Action action;
	}

	public class ExitableDispatch : ExitableInstrution {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExitableDispatch() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set(Dispatcher dispatcher_, object receiver_, MessageBase message_, object filter_) {
			dispatcher = dispatcher_;
			receiver = receiver_;
			message = message_;
			filter = filter_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Execute() {
			// A null receiver is passed through as given, which is how Exitable.Dispatch asks for
			// no specific receiver.
			dispatcher.Dispatch(receiver, message, filter);
			dispatcher = null;
			receiver = null;
			message = null;
			filter = null;
		}

		Dispatcher dispatcher;
		object receiver;
		MessageBase message;
		object filter;
	}


	public class ExitableCleanupEntity : ExitableInstrution {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExitableCleanupEntity() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set(EntityBase entity_) { entity = entity_; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Execute() {
			entity.Cleanup();
			entity = null;
		}
		EntityBase entity;
	}
}
