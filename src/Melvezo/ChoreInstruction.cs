/*
 * Builds the objects a chore routine yields to say what it waits for. ChoreInstruction tags
 * built-in wait kinds: four stateless ones are static singletons made once, while the seconds
 * instruction and the exitable objects are per-depot instances reached through Cord.Current.
 * WaitFor is the factory routines call, returning null, one of those instructions, or a new signal
 * object. ChoreReturn and ChoreReturn<T> let a routine typed IEnumerator<ChoreReturn<T>> yield
 * either a control object or a final value. WaitForReturn<T> runs such a routine as a plain
 * IEnumerator and stops at its first returned value.
 */
using BestHTTP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
	/// <summary>
	/// Tag object told apart by Type, which is fixed at construction; subclasses add per-wait data.
	/// </summary>
	public class ChoreInstruction
	{
		public readonly ChoreInstructionType Type;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ChoreInstruction(ChoreInstructionType type)
		{
			Type = type;
		}
	}

	public class WaitForSecondsInstruction : ChoreInstruction
	{
		/// <summary>
		/// This field is overwritten by each WaitFor.Seconds call, because one instance per depot
		/// is reused rather than a new one made per wait.
		/// </summary>
		public float Time;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForSecondsInstruction()
			: base(ChoreInstructionType.WaitForSeconds)
		{

		}
	}

	/// <summary>
	/// Holds the instruction objects. The static fields are shared by every cord, and the instance
	/// fields belong to one depot, which the static properties find through Cord.Current.
	/// </summary>
	public class ChoreInstructionDepot
	{
		/// <summary>
		/// These carry nothing beyond Type, so one shared instance of each serves every wait of
		/// that kind.
		/// </summary>
		internal static ChoreInstruction WaitForUpdate;
		internal static ChoreInstruction WaitForFixedUpdate;
		internal static ChoreInstruction WaitForOnDisplaying;
		internal static ChoreInstruction Exit;

		/// <summary>
		/// These are per-depot instances, so what the static properties below return depends on
		/// which cord is current at the time of the call.
		/// </summary>
		private WaitForSecondsInstruction waitForSecond = new WaitForSecondsInstruction();
		private ExitableAction exitableAction = new ExitableAction();
		private ExitableDispatch exitableDispatch = new ExitableDispatch();
		private ExitableCleanupEntity exitableCleanupEntity = new ExitableCleanupEntity();

		internal static WaitForSecondsInstruction WaitForSeconds
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Cord.Current.GetChoreInstuctionDepot().waitForSecond; }
		}

		internal static ExitableAction ExitableAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Cord.Current.GetChoreInstuctionDepot().exitableAction; }
		}

		internal static ExitableDispatch ExitableDispatch
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Cord.Current.GetChoreInstuctionDepot().exitableDispatch; }
		}

		internal static ExitableCleanupEntity ExitableCleanupEntity
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Cord.Current.GetChoreInstuctionDepot().exitableCleanupEntity; }
		}

		/// <summary>
		/// This is instance-level access to the object that the static ExitableDispatch property
		/// returns when this depot belongs to Cord.Current.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExitableDispatch GetExitableDispatch()
		{
			return exitableDispatch;
		}

		/// <summary>
		/// The static constructor runs before the class is first used, so the four shared
		/// instructions exist before WaitFor.FixedUpdate or WaitFor.OnDisplaying can return them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static ChoreInstructionDepot()
		{
			WaitForUpdate = new ChoreInstruction(ChoreInstructionType.WaitForUpdate);
			WaitForFixedUpdate = new ChoreInstruction(ChoreInstructionType.WaitForFixedUpdate);
			WaitForOnDisplaying = new ChoreInstruction(ChoreInstructionType.WaitForOnDisplaying);
			Exit = new ChoreInstruction(ChoreInstructionType.Exit);
		}
	}

	/// <summary>
	/// Static factories for ChoreReturn&lt;T&gt; values, plus a nested WaitFor that wraps waits so
	/// typed routines can yield them.
	/// </summary>
	public class ChoreReturn
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ChoreReturn()
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreReturn<T> Return<T>(T value)
		{
			// Setting IsReturned to true is what makes WaitForReturn stop and treat Value as the
			// routine's result.
			return new ChoreReturn<T>() { Value = value, IsReturned = true };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreReturn<T> ReturnNull<T>(T value)
			where T : class
		{
			// The argument only fixes T; Value is null whatever is passed.
			return new ChoreReturn<T>() { Value = null, IsReturned = true };
		}

		/// <summary>
		/// Runs the routine as a sub-routine of the returning chore before it goes on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreReturn<Null> Wait(IEnumerator routine)
		{
			// The routine itself becomes the control object, so whoever reads
			// WaitForReturn.Current receives it as the yielded value.
			return Control(routine);
		}

		/// <summary>
		/// Waits one update; a polling loop passes the flag it checks.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreReturn<Null> Wait(bool isDone)
		{
			// isDone is not read here; every call yields the same control object as
			// WaitFor.Update, which is null.
			return Control(Melvezo.WaitFor.Update());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreReturn<Null> Control(object obj)
		{
			// IsReturned stays false, so WaitForReturn hands ControlObj out as Current and keeps
			// the routine running.
			return new ChoreReturn<Null>() { ControlObj = obj };
		}

		/// <summary>
		/// Mirrors the outer Melvezo.WaitFor but wraps each wait in ChoreReturn&lt;Null&gt;, which
		/// converts implicitly to any ChoreReturn&lt;T&gt; and so can be yielded from any typed
		/// routine.
		/// </summary>
		public class WaitFor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public WaitFor()
			{

			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static ChoreReturn<Null> Update()
			{
				return ChoreReturn.Control(Melvezo.WaitFor.Update());
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static ChoreReturn<Null> Message<T>(object filter = null)
				where T : MessageBase
			{
				return ChoreReturn.Control(Melvezo.WaitFor.Message<T>(filter));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static ChoreReturn<Null> Reply<T>(T req, object filter = null)
				where T : RequestBase
			{
				return ChoreReturn.Control(Melvezo.WaitFor.Reply(req, filter));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static ChoreReturn<Null> Chore(Chore chore)
			{
				return ChoreReturn.Control(Melvezo.WaitFor.Chore(chore));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static ChoreReturn<Null> Return<T>(IEnumerator<ChoreReturn<T>> enumerator)
			{
				// Unlike the outer WaitFor.Return, the WaitForReturn made here is not handed back
				// to the caller; it is only passed on as the control object.
				return ChoreReturn.Control(new WaitForReturn<T>(enumerator));
			}
		}
	}

	/// <summary>
	/// One yielded step: either a final Value with IsReturned true, or a ControlObj for the
	/// scheduler with IsReturned false.
	/// </summary>
	public struct ChoreReturn<T> : IChoreReturn
	{
		/// <summary>
		/// Explicit implementations expose the step without T, so code can inspect any
		/// ChoreReturn&lt;T&gt; through IChoreReturn.
		/// </summary>
		object IChoreReturn.ControlObj => ControlObj;
		bool IChoreReturn.IsReturned => IsReturned;

		/// <summary>
		/// The routine's result (same as ChoreReturn.Return(value)).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ChoreReturn(T value)
		{
			Value = value;
			IsReturned = true;
			// A struct constructor must assign every field before it returns, hence the explicit
			// null.
			ControlObj = null;
		}

		public T Value;
		public bool IsReturned;
		public object ControlObj;

		/// <summary>
		/// The loaded asset a routine hands back: setting it makes this the routine's result.
		/// </summary>
		public T asset
		{
			// The setter also raises IsReturned, so assigning asset both stores the value and ends
			// a routine driven by WaitForReturn.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Value; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { Value = value; IsReturned = true; }
		}

		/// <summary>
		/// This returns Value even when IsReturned is false, in which case it is default(T).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static implicit operator T(ChoreReturn<T> ret)
		{
			return ret.Value;
		}

		/// <summary>
		/// Only ControlObj is kept; Value is default and IsReturned is false, so a yielded
		/// ChoreReturn.Control(...) acts as a wait inside a ChoreReturn&lt;T&gt; routine.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static implicit operator ChoreReturn<T>(ChoreReturn<Null> ret)
		{
			return new ChoreReturn<T>() { ControlObj = ret.ControlObj };
		}
	}

	/// <summary>
	/// Adapts a value-returning routine to a plain IEnumerator. Current is the step's control
	/// object, and Value holds the last step read.
	/// </summary>
	public class WaitForReturn<T> : IEnumerator
	{
		private IEnumerator<ChoreReturn<T>> enumerator;
		private ChoreReturn<T> choreRet;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForReturn(IEnumerator<ChoreReturn<T>> enumerator_)
		{
			enumerator = enumerator_;
		}

		public T Value
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return choreRet.Value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool MoveNext()
		{
			// Example: a routine yields Control(x) and then Return(5). The first MoveNext stores
			// the control step and returns true, with Current x. The second stores the returned
			// step and returns false, leaving Value 5. If the routine ends without returning,
			// choreRet keeps its last step, so Value is that step's default(T).
			var ret = enumerator.MoveNext();
			if (ret)
			{
				choreRet = enumerator.Current;
				if (choreRet.IsReturned) return false;
			}

			return ret;
		}

		/// <summary>
		/// Before the first MoveNext this is null, from the default struct.
		/// </summary>
		public object Current
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return choreRet.ControlObj; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset() 
		{

		}

		/// <summary>
		/// Converting reads Value, so it gives the result only after MoveNext has returned false on
		/// a returned step.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static implicit operator T(WaitForReturn<T> wait)
		{
			return wait.Value;
		}
	}

	/// <summary>
	/// Factory for the objects a plain routine yields. Each method builds one wait kind; the ones
	/// marked Depot reuse shared instances instead of allocating.
	/// </summary>
	public class WaitFor
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitFor()
		{
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static WaitForReturn<T> Return<T>(IEnumerator<ChoreReturn<T>> enumerator)
		{
			return new WaitForReturn<T>(enumerator);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Update()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object FixedUpdate()
		{
			return ChoreInstructionDepot.WaitForFixedUpdate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object OnDisplaying()
		{
			return ChoreInstructionDepot.WaitForOnDisplaying;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Seconds(float time)
		{
			// The per-depot instance is shared, so its Time must be consumed before the next
			// Seconds call on the same cord.
			WaitForSecondsInstruction ent = ChoreInstructionDepot.WaitForSeconds;
			ent.Time = time;

			return ent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object GameSeconds(float time)
		{
			// Unlike Seconds, this draws an object from WaitForGameSecondPooled rather than the
			// shared depot instance.
			return WaitForGameSecondPooled.Spawn(time);
		}

		// WWW
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object WWW(UnityEngine.WWW www)
		{
			return new WaitForWWW(www);
		}

		// 메시지 수신
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalMessage<T> Message<T>(object filter = null)
			where T : MessageBase
		{
			ChoreSignalMessage<T> sig = new ChoreSignalMessage<T>();
			// The signal is built first and then given its message type and filter through
			// Kind<T>.
			sig.Kind<T>(filter);
			return sig;
		}

		// 메시지 수신, 우선순위 정의
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalMessage<T> Message<T>(object filter, HandlerPriority priority)
			where T : MessageBase
		{
			ChoreSignalMessage<T> sig = new ChoreSignalMessage<T>();
			sig.Kind<T>(filter, priority);
			return sig;
		}

		// 메시지 수신, 우선순위 정의
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalMessage<T> Message<T>(object filter, int priority)
			where T : MessageBase
		{
			ChoreSignalMessage<T> sig = new ChoreSignalMessage<T>();
			sig.Kind<T>(filter, priority);
			return sig;
		}

		// 메시지 수신들
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalMessages<T1, T2> Messages<T1, T2>()
			where T1 : MessageBase
			where T2 : MessageBase
		{
			// Kind is called once per type parameter, in order T1 then T2.
			ChoreSignalMessages<T1, T2> sigs = new ChoreSignalMessages<T1, T2>();
			sigs.Kind<T1>();
			sigs.Kind<T2>();

			return sigs;
		}

		// 메시지 수신들
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalMessages<T1, T2, T3> Messages<T1, T2, T3>()
			where T1 : MessageBase
			where T2 : MessageBase
			where T3 : MessageBase
		{
			ChoreSignalMessages<T1, T2, T3> sigs = new ChoreSignalMessages<T1, T2, T3>();
			sigs.Kind<T1>();
			sigs.Kind<T2>();
			sigs.Kind<T3>();

			return sigs;
		}

		// 메시지 수신들
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalMessages Messages()
		{
			return new ChoreSignalMessages();
		}

		// 리플라이 수신
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalReply<T> Reply<T>(T req, object filter = null)
			where T : RequestBase
		{
			return new ChoreSignalReply<T>(req, filter);
		}

		// AsyncSceneLoad
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static WaitForAsyncOperation Async(AsyncOperation operation)
		{
			return new WaitForAsyncOperation(operation);
		}

		// Coroutine
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalCoroutine Coroutine(Coroutine coroutine)
		{
			// With no coroutine processor this logs an error and returns null, so the caller's
			// yield receives null instead of a signal.
			if (GameSystem.CoroutineProcessor == null)
			{
				UnityEngine.Debug.LogError("ChoreSignalCoroutine.ChoreSignalCoroutine(): No Coroutine Processor.");
				return null;
			}

			return new ChoreSignalCoroutine(coroutine);
		}

		// ChoreFinished
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalChoreFinished Chore(Chore chore)
		{
			return new ChoreSignalChoreFinished(chore);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalData<T> FetchInput<T>()
		{
			// FetchInput builds the data signal with no value, while FetchOutput passes one to the
			// constructor.
			return new ChoreSignalData<T>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalData<T> FetchOutput<T>(T value)
		{
			return new ChoreSignalData<T>(value);
		}

		// ChoreSignalResume Data
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalData<ResumeType> Resume()
		{
			return new ChoreSignalData<ResumeType>();
		}

		// All
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static WaitForAll<T> All<T>(List<T> signals)
			where T : ChoreSignal
		{
			// The list overload keeps the element type T, while the params overload always
			// produces WaitForAll<ChoreSignal>.
			return new WaitForAll<T>(signals);
		}

		// All
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static WaitForAll<ChoreSignal> All(params ChoreSignal[] signals)
		{
			return new WaitForAll<ChoreSignal>(signals);
		}

		// Any
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static WaitForAny<T> Any<T>(List<T> signals)
			where T : ChoreSignal
		{
			return new WaitForAny<T>(signals);
		}

		// Any
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static WaitForAny<ChoreSignal> Any(params ChoreSignal[] signals)
		{
			return new WaitForAny<ChoreSignal>(signals);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalAsyncCallback AsyncCallback()
		{
			return new ChoreSignalAsyncCallback();
		}

		// delegate 구독
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalDelegate Delegate(Expression<Func<Action>> exp, Action run = null)
		{
			// MemberDesignator reads and writes the member named by the expression. The adder and
			// remover therefore combine or remove the handler on whatever delegate that member
			// holds when they run. Example: with () => obj.OnDone, adding h sets obj.OnDone to the
			// old value combined with h.
			var md = MemberDesignator.Create(exp);
			ChoreSignalDelegate ret = new ChoreSignalDelegate(
				(h) => md.Set((Action)Action.Combine(md.Get(), h)),
				(h) => md.Set((Action)Action.Remove(md.Get(), h))
			);

			// run is invoked after the signal object is built and before it is returned to the
			// caller.
			if (run != null) run();

			return ret;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalDelegate<T1> Delegate<T1>(Expression<Func<Action<T1>>> exp, Action run = null)
		{
			var md = MemberDesignator.Create(exp);
			ChoreSignalDelegate<T1> ret = new ChoreSignalDelegate<T1>(
				(h) => md.Set((Action<T1>)Action<T1>.Combine(md.Get(), h)),
				(h) => md.Set((Action<T1>)Action<T1>.Remove(md.Get(), h))
			);

			if (run != null) run();

			return ret;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalDelegate<T1, T2> Delegate<T1, T2>(Expression<Func<Action<T1, T2>>> exp, Action run = null)
		{
			var md = MemberDesignator.Create(exp);
			ChoreSignalDelegate<T1, T2> ret = new ChoreSignalDelegate<T1, T2>(
				(h) => md.Set((Action<T1, T2>)Action<T1, T2>.Combine(md.Get(), h)),
				(h) => md.Set((Action<T1, T2>)Action<T1, T2>.Remove(md.Get(), h))
			);

			if (run != null) run();

			return ret;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalDelegate<T1, T2, T3> Delegate<T1, T2, T3>(Expression<Func<Action<T1, T2, T3>>> exp, Action run = null)
		{
			var md = MemberDesignator.Create(exp);
			ChoreSignalDelegate<T1, T2, T3> ret = new ChoreSignalDelegate<T1, T2, T3>(
				(h) => md.Set((Action<T1, T2, T3>)Action<T1, T2, T3>.Combine(md.Get(), h)),
				(h) => md.Set((Action<T1, T2, T3>)Action<T1, T2, T3>.Remove(md.Get(), h))
			);

			if (run != null) run();

			return ret;
		}

		// 이벤트 구독
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalDelegate Event(Action<Action> adder, Action<Action> remover, Action run = null)
		{
			// This is like Delegate, but the caller passes the add and remove actions directly,
			// for example h => obj.Ev += h and h => obj.Ev -= h.
			ChoreSignalDelegate ret = new ChoreSignalDelegate(adder, remover);

			if (run != null) run();

			return ret;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalDelegate<T1> Event<T1>(Action<Action<T1>> adder, Action<Action<T1>> remover, Action run = null)
		{
			ChoreSignalDelegate<T1> ret = new ChoreSignalDelegate<T1>(adder, remover);

			if (run != null) run();

			return ret;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalDelegate<T1, T2> Event<T1, T2>(Action<Action<T1, T2>> adder, Action<Action<T1, T2>> remover, Action run = null)
		{
			ChoreSignalDelegate<T1, T2> ret = new ChoreSignalDelegate<T1, T2>(adder, remover);

			if (run != null) run();

			return ret;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalDelegate<T1, T2, T3> Event<T1, T2, T3>(Action<Action<T1, T2, T3>> adder, Action<Action<T1, T2, T3>> remover, Action run = null)
		{
			ChoreSignalDelegate<T1, T2, T3> ret = new ChoreSignalDelegate<T1, T2, T3>(adder, remover);

			if (run != null) run();

			return ret;
		}

		// HTTP
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalHTTP Http(HTTPRequest request)
		{
			// Wraps a BestHTTP request so the routine can wait on it.
			return new ChoreSignalHTTP(request);
		}

		// Tween
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreSignalTweenCompletion TweenCompletion(DG.Tweening.Tweener tween)
		{
			// Wraps a DOTween tweener so the routine can wait for it to complete.
			return new ChoreSignalTweenCompletion(tween);
		}

		/// <summary>
		/// Single-member enum that serves as the type argument of the data signal built by Resume.
		/// </summary>
		public enum ResumeType { Value }
	}
}
