using System.Runtime.CompilerServices;

namespace Melvezo
{


public class ChoreSignalChoreFinished : ChoreSignal
{
	private Chore chore;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ChoreSignalChoreFinished(Chore chore_)
	{
		chore = chore_;
		// A chore that is not running any more has nothing left to wait for.
		if (chore.IsExecuting == false)
		{
			Trigger();
			return;
		}

		chore.OnFinished += Callback;
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Cancel()
	{
		// Unsubscribe first so a later OnFinished cannot call Trigger on a cancelled signal.
		chore.OnFinished -= Callback;
		base.Cancel();
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Callback(Chore chore_)
	{
		// One-shot: the handler removes itself so the signal triggers only once per subscription.
		chore.OnFinished -= Callback;
		Trigger();
	}
	
}


}
