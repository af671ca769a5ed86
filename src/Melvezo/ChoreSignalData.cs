/*
 * Passes one T between chores. A signal made without a value waits until FetchInput stores one; a
 * signal made with a value waits until FetchOutput takes it.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{


public class ChoreSignalData<T> : ChoreSignal
{
    
	public ChoreSignalData()
	{
		IsInput = true;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ChoreSignalData(T value)
	{
		IsInput = false;
		Value = value;
	}
	
	
	public bool IsInput
	{
		get;
		private set;
	}
	
	public T Value
	{
		get;
		private set;
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool FetchInput(T value)
	{
		if (IsInput == false || IsCanceled)
		{
			return false;
		}
		
		Value = value;
		
		Trigger();
		return true;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool FetchOutput(out T output)
	{
		// This is set even when the call fails, so the caller still gets the current Value.
		output = Value;
		if (IsInput || IsCanceled)
		{
			return false;
		}
		
		Trigger();
		return true;
	}
	
}


}
