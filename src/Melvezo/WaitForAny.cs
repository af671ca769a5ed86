/*
 * A wait enumerator that keeps waiting until any of its signals reports IsTriggered, then records
 * that signal. MoveNext returning true means keep waiting. Signals are scanned in list order, so
 * when several trigger together the lowest index wins.
 */
using System.Collections.Generic;
using System.Linq;

namespace Melvezo
{
    public class WaitForAny<TSignal> : WaitForEnumerator where TSignal : ChoreSignal
    {
        public List<TSignal> Signals;

        public TSignal TriggeredSignal;

        /// <summary>
        /// Stores the caller's list itself, so later changes to that list are seen by MoveNext.
        /// </summary>
        public WaitForAny(List<TSignal> signals)
        {
            Signals = signals;
        }

        public WaitForAny(params TSignal[] signals)
        {
            Signals = signals.ToList();
        }

        public override bool MoveNext()
        {
            for (int i = 0; i < Signals.Count; i++)
            {
                if (Signals[i].IsTriggered)
                {
                    TriggeredSignal = Signals[i];
                    return false;
                }
            }

            return true;
        }

        public T GetTriggered<T>() where T : ChoreSignal
        {
            // Returns null before any signal triggers or when the recorded signal is not a T.
            return TriggeredSignal as T;
        }

        public ChoreSignalReply<T> GetTriggeredReply<T>() where T : RequestBase
        {
            return TriggeredSignal as ChoreSignalReply<T>;
        }
    }
}
