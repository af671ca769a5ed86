/*
 * Turns an event subscription into a signal, for events with zero to three arguments. Each
 * constructor subscribes Callback through addAction. The first call unsubscribes through
 * removeAction, copies any arguments into the public Arg fields and triggers. Cancel also
 * unsubscribes before the base cancel.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{


public class ChoreSignalDelegate : ChoreSignal
{
	
	/// <summary>
	/// removeAction(Callback) builds a new delegate for the same instance and method, and delegate
	/// equality matches it to the one that was added.
	/// </summary>
	private Action<Action> removeAction;
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ChoreSignalDelegate(Action<Action> addAction, Action<Action> removeAction_)
	{
		removeAction = removeAction_;
		IsSharable = true;
		// Subscribing happens after removeAction is stored, so a callback raised inside addAction
		// can already unsubscribe.
		addAction(Callback);
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Callback()
	{
		// Unsubscribing first means a later raise of the event no longer reaches this signal.
		removeAction(Callback);
		Trigger();
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Cancel()
	{
		// Without this, the event would keep a reference to the signal after cancellation.
		removeAction(Callback);
		base.Cancel();
	}
	
}


public class ChoreSignalDelegate<T1> : ChoreSignal
{
	
	public T1 Arg1;
	private Action<Action<T1>> removeAction;
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ChoreSignalDelegate(Action<Action<T1>> addAction, Action<Action<T1>> removeAction_)
	{
		removeAction = removeAction_;
		IsSharable = true;
		addAction(Callback);
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Callback(T1 arg1)
	{
		removeAction(Callback);
		// Stored before Trigger so that chores woken by it read this call's argument.
		Arg1 = arg1;
		Trigger();
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Cancel()
	{
		removeAction(Callback);
		base.Cancel();
	}
	
}


public class ChoreSignalDelegate<T1, T2> : ChoreSignal
{
	
	public T1 Arg1;
	public T2 Arg2;
	private Action<Action<T1, T2>> removeAction;
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ChoreSignalDelegate(Action<Action<T1, T2>> addAction, Action<Action<T1, T2>> removeAction_)
	{
		removeAction = removeAction_;
		IsSharable = true;
		addAction(Callback);
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Callback(T1 arg1, T2 arg2)
	{
		removeAction(Callback);
		// Both arguments are in place before any waiting chore is woken.
		Arg1 = arg1;
		Arg2 = arg2;
		Trigger();
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Cancel()
	{
		removeAction(Callback);
		base.Cancel();
	}
	
}


public class ChoreSignalDelegate<T1, T2, T3> : ChoreSignal
{
	
	public T1 Arg1;
	public T2 Arg2;
	public T3 Arg3;
	private Action<Action<T1, T2, T3>> removeAction;
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ChoreSignalDelegate(Action<Action<T1, T2, T3>> addAction, Action<Action<T1, T2, T3>> removeAction_)
	{
		removeAction = removeAction_;
		IsSharable = true;
		addAction(Callback);
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Callback(T1 arg1, T2 arg2, T3 arg3)
	{
		removeAction(Callback);
		Arg1 = arg1;
		Arg2 = arg2;
		Arg3 = arg3;
		Trigger();
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Cancel()
	{
		removeAction(Callback);
		base.Cancel();
	}
	
}


}
