/*
 * Turns a DOTween tweener's completion into a chore signal by hooking onComplete, and unhooks it
 * when it fires or on cancel.
 */
using DG.Tweening;

namespace Melvezo
{
    public class ChoreSignalTweenCompletion : ChoreSignal
    {
        Tweener tweener;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ChoreSignalTweenCompletion(Tweener tweener_)
        {
            tweener = tweener_;
            tweener.onComplete += Callback;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Callback()
        {
            tweener.onComplete -= Callback;
            Trigger();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Cancel()
        {
            tweener.onComplete -= Callback;
            // The handler is unhooked first so the kill can't trigger the signal; false kills the
            // tween without jumping it to its end.
            tweener.Kill(false);
            base.Cancel();
        }
    }
}
