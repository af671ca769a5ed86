using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;


namespace Melvezo
{
public class ChoreSignalCoroutine : ChoreSignal
{

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ChoreSignalCoroutine(Coroutine coroutine)
	{
		// The coroutine processor (InitialExecution) runs the wrapper, which triggers once the
		// coroutine is over.
		GameSystem.CoroutineProcessor.StartCoroutine(WrapperCoroutine(coroutine));
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	private IEnumerator WrapperCoroutine(Coroutine coroutine)
	{
		// Yielding the Coroutine waits until it has finished; Trigger runs only after that.
		yield return coroutine;
		Trigger();
	}
	
}


}
