/*
 * Lets a signal be passed wherever an AsyncCallback is expected; completion stores the
 * IAsyncResult, then wakes the waiting chores.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{


public class ChoreSignalAsyncCallback : ChoreSignal
{
	
	public IAsyncResult Result
	{
		get;
		private set;
	}
	
	
	// 직접 handler 가져다 넣기 가능.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static implicit operator AsyncCallback(ChoreSignalAsyncCallback chore)
	{
		return chore.Callback;
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Callback(IAsyncResult ar)
	{
		// Stored before Trigger so that woken chores can read it.
		Result = ar;
		Trigger();
	}
}


}
