/*
 * Signals a wait handle from a timer: Start and Stop control the timer, and Cleanup stops and
 * closes it. Timer_Elapsed, which has the timer Elapsed-event signature, sets TargetEvent so a
 * thread waiting on it wakes.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace Melvezo
{
    public class EventPulser
    {
        public EventWaitHandle TargetEvent { get; private set; }

        System.Timers.Timer timer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            timer.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            timer.Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup()
        {
            timer.Stop();
            timer.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            TargetEvent.Set();
        }
    }
}
