using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Melvezo
{
/// <summary> ChoreSignal
/// 
/// 게임의 시그널을 모아둔 파일
/// 
/// </summary>
public abstract class ChoreSignal : IEnumerator
{
	// As an enumerator a signal waits (one step per update) until it is triggered or cancelled;
	// a chore that yields it sleeps on the signal instead.
	object IEnumerator.Current => null;
	bool IEnumerator.MoveNext() => !IsTriggered;
	void IEnumerator.Reset() { }

	
	
	public bool IsTriggered
	{
		get;
		private set;
	} = false;
	
	
	public bool IsCanceled
	{
		get;
		private set;
	} = false;
	
	
	public bool SyncRequired
	{
		get;
		protected set;
	} = false;
	
	
	public bool IsSharable
	{
		get;
		protected set;
	} = false;
	
	
	protected ChoreSignal()
	{
	}
	
	
	// select 문의 인수로 들어가려면 List<ChoreSignal>을 반환해야 함.
	public static List<ChoreSignal> Container()
	{
		return new List<ChoreSignal>();
	}
	
	
	// select 문의 인수로 들어가려면 List<ChoreSignalReply<T>>을 반환해야 함.
	public static List<ChoreSignalReply<T>> ReplyContainer<T>() where T : RequestBase
	{
		return new List<ChoreSignalReply<T>>();
	}


	public virtual void Cancel()
	{
		// Cancel also sets IsTriggered so the scheduler wakes the waiting task; check IsCanceled
		// to tell a cancel from a real trigger.
		IsTriggered = true;
		IsCanceled = true;
		GameSystem.ChoreScheduler.Trigger(this);
	}
	
	
	/// <summary>
	/// Marks the signal done from outside, waking the chores that wait for it.
	/// </summary>
	public void SetDone()
	{
		Trigger();
	}
	
	
	protected void Trigger()
	{
		// A cancelled signal never triggers again, so a late callback after Cancel is ignored.
		if (IsCanceled)
		{
			return;
		}
		
		IsTriggered = true;
		GameSystem.ChoreScheduler.Trigger(this);
	}
	
}


}
