using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
	/// <summary>
	/// A step of a returning routine (IEnumerator&lt;ChoreReturn&lt;T&gt;&gt;): either its result or an
	/// instruction to wait for.
	/// </summary>
	public interface IChoreReturn
	{
		object ControlObj { get; }
		bool IsReturned { get; }
	}

	/// <summary>
	/// A coroutine run by the ChoreScheduler of the Cord that executes it. Each StepExecute advances the
	/// enumerator stack until the running step yields: null or WaitFor.Update() waits a frame,
	/// WaitFor.FixedUpdate/OnDisplaying wait for that phase, WaitFor.Seconds sleeps, a ChoreSignal waits for
	/// its trigger, a nested IEnumerator runs as a sub-routine, another Chore waits for it to finish,
	/// Exit ends the whole chore, and an exitable instruction does its work and then ends the chore.
	/// </summary>
	public class Chore
	{
		public enum YieldType
		{
			Done,
			Update,
			FixedUpdate,
			OnDisplaying,
			Time,
			Signal,
		}

		/// <summary>
		/// Called once when the chore finishes, whether it ran to the end or was cancelled.
		/// </summary>
		public Action<Chore> OnFinished;

		private Func<IEnumerator> factory;
		private IEnumerator root;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private ChoreScheduler scheduler;
		private bool cancelRequested;

		public ChoreSignal Signal { get; private set; }

		/// <summary>
		/// TimeEx.Time at which a chore sleeping on WaitFor.Seconds wakes.
		/// </summary>
		public float AwakeTime { get; private set; }

		/// <summary>
		/// Scheduled and not yet finished or cancelled.
		/// </summary>
		public bool IsExecuting { get; private set; }

		/// <summary>
		/// Ran to its end (a cancelled chore is not done).
		/// </summary>
		public bool IsDone { get; private set; }

		public bool IsCanceled { get; private set; }

		/// <summary>
		/// True while its own step is running, that is, the caller is inside this chore.
		/// </summary>
		public bool IsOnStack { get; private set; }

		/// <summary>
		/// Stepped by its owner (CustomExecute/CustomUpdate) instead of the scheduler's frame queues.
		/// </summary>
		public bool CustomHosting { get; private set; }

		/// <summary>
		/// For a custom-hosted chore: the owner may step it now.
		/// </summary>
		public bool CustomUpdatable { get; set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected Chore()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Chore(IEnumerator enumerator)
		{
			root = enumerator;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Chore(Func<IEnumerator> factory_)
		{
			factory = factory_;
		}

		#region Create / Execute

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Create(IEnumerator enumerator)
		{
			return new Chore(enumerator);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Create(Func<IEnumerator> func)
		{
			return new Chore(func);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Create<T1>(Func<T1, IEnumerator> func, T1 arg1)
		{
			return new Chore(() => func(arg1));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Create<T1, T2>(Func<T1, T2, IEnumerator> func, T1 arg1, T2 arg2)
		{
			return new Chore(() => func(arg1, arg2));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Create<T1, T2, T3>(Func<T1, T2, T3, IEnumerator> func, T1 arg1, T2 arg2, T3 arg3)
		{
			return new Chore(() => func(arg1, arg2, arg3));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Execute(IEnumerator enumerator)
		{
			return Create(enumerator).Execute();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Execute(Func<IEnumerator> func)
		{
			return Create(func).Execute();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Execute<T1>(Func<T1, IEnumerator> func, T1 arg1)
		{
			return Create(func, arg1).Execute();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Execute<T1, T2>(Func<T1, T2, IEnumerator> func, T1 arg1, T2 arg2)
		{
			return Create(func, arg1, arg2).Execute();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Execute<T1, T2, T3>(Func<T1, T2, T3, IEnumerator> func, T1 arg1, T2 arg2, T3 arg3)
		{
			return Create(func, arg1, arg2, arg3).Execute();
		}

		/// <summary>
		/// Schedules the chore on the current Cord's scheduler; its first step runs at once, inside
		/// this call. A chore already executing is left as it is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Chore Execute()
		{
			if (IsExecuting)
			{
				return this;
			}

			if (!Prepare())
			{
				return this;
			}

			scheduler = Cord.Current.GetChoreScheduler();
			scheduler.Schedule(this);
			return this;
		}

		/// <summary>
		/// Starts the chore hosted by its owner (e.g. an FSM state routine): the first step runs now,
		/// later steps run from CustomUpdate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CustomExecute()
		{
			if (IsExecuting)
			{
				return;
			}

			if (!Prepare())
			{
				return;
			}

			CustomHosting = true;
			scheduler = Cord.Current.GetChoreScheduler();
			scheduler.CustomExecute(this);
		}

		/// <summary>
		/// Steps a custom-hosted chore once when it is runnable (its frame yield passed, its signal
		/// fired or its sleep ended).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CustomUpdate()
		{
			if (!CustomHosting || !IsExecuting || !CustomUpdatable)
			{
				return;
			}

			scheduler.CustomExecute(this);
		}

		#endregion

		#region Cancel / Reset

		/// <summary>
		/// Stops the chore where it waits: it leaves the scheduler, its enumerators are disposed and
		/// OnFinished is called. Called from inside its own step, the chore ends when the step returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Cancel()
		{
			if (!IsExecuting)
			{
				return;
			}

			if (IsOnStack)
			{
				cancelRequested = true;
				return;
			}

			if (scheduler != null)
			{
				scheduler.CancelSchedule(this);
			}

			IsCanceled = true;
			Finish();
		}

		/// <summary>
		/// Stops a running chore and makes it ready to Execute again from its beginning.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset()
		{
			Cancel();

			IsExecuting = false;
			IsDone = false;
			IsCanceled = false;
			cancelRequested = false;
			CustomHosting = false;
			CustomUpdatable = false;
			Signal = null;
			stack.Clear();
		}

		#endregion

		/// <summary>
		/// Is the chore's code (its routine's declaring type) from the assembly? Used to cancel the
		/// chores of a runtime script assembly that is unloaded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsFrom(Assembly assembly)
		{
			if (factory != null)
			{
				var target = factory.Target;
				if (factory.Method.DeclaringType != null && factory.Method.DeclaringType.Assembly == assembly) return true;
				if (target != null && target.GetType().Assembly == assembly) return true;
			}

			if (root != null && root.GetType().Assembly == assembly) return true;

			return GetType().Assembly == assembly && GetType() != typeof(Chore);
		}

		/// <summary>
		/// Runs the chore until its next yield and tells the scheduler what it waits for.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public YieldType StepExecute()
		{
			if (!IsExecuting)
			{
				return YieldType.Done;
			}

			Signal = null;
			IsOnStack = true;
			YieldType result;
			try
			{
				result = Step();
			}
			finally
			{
				IsOnStack = false;
			}

			if (cancelRequested && result != YieldType.Done)
			{
				IsCanceled = true;
				Finish();
				return YieldType.Done;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private YieldType Step()
		{
			while (true)
			{
				if (cancelRequested)
				{
					IsCanceled = true;
					Finish();
					return YieldType.Done;
				}

				if (stack.Count == 0)
				{
					IsDone = true;
					Finish();
					return YieldType.Done;
				}

				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception x)
				{
					Debug.LogException(x);
					IsCanceled = true;
					Finish();
					return YieldType.Done;
				}

				if (!moved)
				{
					stack.Pop();
					(top as IDisposable)?.Dispose();
					continue;
				}

				object current = top.Current;
				if (current is IChoreReturn choreReturn)
				{
					// A returning routine run as a plain sub-routine: its result ends it, its
					// instructions are followed.
					if (choreReturn.IsReturned)
					{
						stack.Pop();
						(top as IDisposable)?.Dispose();
						continue;
					}

					current = choreReturn.ControlObj;
				}

				if (current == null)
				{
					return YieldType.Update;
				}

				if (current is ChoreInstruction insn)
				{
					switch (insn.Type)
					{
						case ChoreInstructionType.WaitForUpdate:
							return YieldType.Update;
						case ChoreInstructionType.WaitForFixedUpdate:
							return YieldType.FixedUpdate;
						case ChoreInstructionType.WaitForOnDisplaying:
							return YieldType.OnDisplaying;
						case ChoreInstructionType.WaitForSeconds:
							AwakeTime = TimeEx.Time + ((WaitForSecondsInstruction)insn).Time;
							return YieldType.Time;
						case ChoreInstructionType.Exit:
							IsDone = true;
							Finish();
							return YieldType.Done;
						case ChoreInstructionType.Exitable:
							try
							{
								((ExitableInstrution)insn).Execute();
							}
							catch (Exception x)
							{
								Debug.LogException(x);
							}

							IsDone = true;
							Finish();
							return YieldType.Done;
					}

					return YieldType.Update;
				}

				if (current is ChoreSignal signal)
				{
					// A signal already fired (or cancelled) before the yield does not wait.
					if (signal.IsTriggered)
					{
						continue;
					}

					Signal = signal;
					return YieldType.Signal;
				}

				if (current is IEnumerator sub)
				{
					stack.Push(sub);
					continue;
				}

				if (current is Chore other)
				{
					if (other == this || !other.IsExecuting)
					{
						continue;
					}

					Signal = new ChoreSignalChoreFinished(other);
					return YieldType.Signal;
				}

				if (current is AsyncOperation operation)
				{
					stack.Push(new WaitForAsyncOperation(operation));
					continue;
				}

				// Anything else (a Unity yield instruction) waits one frame.
				return YieldType.Update;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool Prepare()
		{
			stack.Clear();
			IsDone = false;
			IsCanceled = false;
			cancelRequested = false;
			Signal = null;

			IEnumerator enumerator = null;
			try
			{
				if (factory != null)
				{
					enumerator = factory();
				}
				else if (this is ChoreBase choreBase)
				{
					enumerator = choreBase.Start();
				}
				else
				{
					// A routine made from an enumerator runs once; Reset can't rewind an iterator.
					enumerator = root;
				}
			}
			catch (Exception x)
			{
				Debug.LogException(x);
			}

			if (enumerator == null)
			{
				IsDone = true;
				return false;
			}

			stack.Push(enumerator);
			IsExecuting = true;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Finish()
		{
			if (!IsExecuting)
			{
				return;
			}

			IsExecuting = false;
			CustomUpdatable = false;
			cancelRequested = false;

			var signal = Signal;
			Signal = null;
			if (signal != null && !signal.IsTriggered && !signal.IsSharable && IsCanceled)
			{
				signal.Cancel();
			}

			while (stack.Count > 0)
			{
				(stack.Pop() as IDisposable)?.Dispose();
			}

			try
			{
				(this as ChoreBase)?.End(this);
				OnFinished?.Invoke(this);
			}
			catch (Exception x)
			{
				Debug.LogException(x);
			}
		}
	}
}
