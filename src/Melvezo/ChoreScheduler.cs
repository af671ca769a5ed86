/*
 * Steps cooperative Chore objects and parks each one, by the YieldType its StepExecute returns,
 * until it should step again. Frame yields go to double-buffered per-phase lists, sleeps go to a
 * queue keyed by AwakeTime, and signal waits go to per-signal lists. A host drives each frame by
 * calling FixedUpdate, PreUpdate, Update, EndFrame and OnDisplaying in that order, as Service
 * does, and CurrentPhase, set by those calls, decides where Time and OnDisplaying yields go.
 * Signals marked SyncRequired use a separate map and woken list guarded by lockObj, and their
 * chores resume only in the next Update. Chores with CustomHosting set are never queued on waking;
 * the scheduler only sets CustomUpdatable, the flag that CustomExecute also reports into.
 */
namespace Melvezo
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    using UnityEngine;

    public class ChoreScheduler
    {
        /// <summary>
        /// Pair of lists for one phase: Current holds the chores to step on this pass, and Next
        /// collects chores that yield for the same phase while it runs. Swap makes Next the new
        /// Current at the frame boundary, so a chore yielding FixedUpdate or Update steps once per
        /// frame instead of again in the same loop.
        /// </summary>
        private class FrameQueue
        {
            public List<Chore> Current;
            public List<Chore> Next;

            public int Count => this.Current.Count + this.Next.Count;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool Remove(Chore chore) => this.Current.Remove(chore) || this.Next.Remove(chore);

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Swap() => Util.Swap(ref this.Current, ref this.Next);

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Clear()
            {
                this.Current.Clear();
                this.Next.Clear();
            }
        }

        /// <summary>
        /// Routing state for ExecuteChore: OnDisplaying only while OnDisplaying runs, Update from
        /// PreUpdate until EndFrame, and FixedUpdate otherwise, including during FixedUpdate
        /// itself.
        /// </summary>
        public enum Phase
        {
            FixedUpdate,
            Update,
            OnDisplaying,
        }

        // others
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool initialized;
        public Phase CurrentPhase;

        private FrameQueue fixedUpdateQueue;
        private FrameQueue updateQueue;
        private FrameQueue displayingQueue;
        /// <summary>
        /// Sleeping chores keyed by AwakeTime; AwakeTimeSleepings pops entries from its front while
        /// they are due.
        /// </summary>
        private PriorityQueue<float, Chore> timeQueue;
        /// <summary>
        /// Chores that yielded Time during the FixedUpdate phase; they join timeQueue only after
        /// the next wake check, so they cannot wake before the following frame's Update.
        /// </summary>
        private List<Chore> nextFrameTimeSleepings;
        /// <summary>
        /// Waiting lists for signals without SyncRequired, spawned from GameSystem.Pool and
        /// returned to it when the signal fires.
        /// </summary>
        private Dictionary<ChoreSignal, List<Chore>> signalMap;

        // for sync signal
        private object lockObj;
        /// <summary>
        /// Waiting lists for SyncRequired signals, spawned from GameSystem.SyncPool; this map and
        /// syncedChores are read and written only under lockObj.
        /// </summary>
        private Dictionary<ChoreSignal, List<Chore>> syncSignalMap;
        /// <summary>
        /// Chores whose sync signal has fired and that wait for the next Update; AwakeSynced swaps
        /// this list with syncedChoresBuffer under the lock and drains the buffer outside it.
        /// </summary>
        private List<Chore> syncedChores;
        private List<Chore> syncedChoresBuffer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChoreScheduler()
        {
            this.fixedUpdateQueue = new FrameQueue { Current = new List<Chore>(), Next = new List<Chore>() };
            this.updateQueue = new FrameQueue { Current = new List<Chore>(), Next = new List<Chore>() };
            this.displayingQueue = new FrameQueue { Current = new List<Chore>(), Next = new List<Chore>() };
            this.timeQueue = new PriorityQueue<float, Chore>();
            this.nextFrameTimeSleepings = new List<Chore>();
            this.signalMap = new Dictionary<ChoreSignal, List<Chore>>();

            this.lockObj = new object();
            this.syncSignalMap = new Dictionary<ChoreSignal, List<Chore>>();
            this.syncedChores = new List<Chore>();
            this.syncedChoresBuffer = new List<Chore>();
        }

        public bool IsInitialized
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.initialized;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => this.initialized = value;
        }

        /// <summary>
        /// Totals chores parked anywhere, including sync-woken chores not yet run; the sync part is
        /// read under lockObj.
        /// </summary>
        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.fixedUpdateQueue.Count + this.updateQueue.Count + this.displayingQueue.Count + this.timeQueue.Count + this.nextFrameTimeSleepings.Count + this.GetSignalMapChoreCount() + this.GetSyncSignalMapChoreCount();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            // Initialization only sets the flag, because the constructor already builds every
            // container; Cleanup does nothing until this has run.
            if (this.IsInitialized)
            {
                return;
            }

            this.IsInitialized = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup()
        {
            if (!this.IsInitialized)
            {
                return;
            }

            // Empties every container without stepping or cancelling the chores in them.
            // syncedChoresBuffer needs no clearing because AwakeSynced always leaves it empty.
            this.fixedUpdateQueue.Clear();
            this.updateQueue.Clear();
            this.displayingQueue.Clear();
            this.timeQueue.Clear();
            this.nextFrameTimeSleepings.Clear();
            this.signalMap.Clear();

            lock (this.lockObj)
            {
                this.syncSignalMap.Clear();
                this.syncedChores.Clear();
            }

            this.IsInitialized = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixedUpdate()
        {
            // CurrentPhase is FixedUpdate here, so Time yields from these chores land in
            // nextFrameTimeSleepings, and FixedUpdate yields go to Next and run after EndFrame's
            // swap.
            this.ExecuteQueue(this.fixedUpdateQueue.Current);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PreUpdate()
        {
            this.CurrentPhase = Phase.Update;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            // Woken sync chores and due sleepers are appended to updateQueue.Current first, so the
            // ExecuteQueue call below steps them in this same Update. For example, a chore with
            // AwakeTime 5.0 when TimeEx.Time is 5.2 moves into Current and runs now.
            this.AwakeSynced();
            this.AwakeTimeSleepings();
            this.ExecuteQueue(this.updateQueue.Current);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EndFrame()
        {
            // Resetting to FixedUpdate makes the next FixedUpdate call route Time yields to
            // nextFrameTimeSleepings. The displaying queue is swapped by OnDisplaying instead.
            this.CurrentPhase = Phase.FixedUpdate;

            // query swapping
            this.fixedUpdateQueue.Swap();
            this.updateQueue.Swap();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDisplaying()
        {
            // While this phase is set, a chore yielding OnDisplaying goes to Next rather than
            // Current; otherwise ExecuteQueue, which re-reads Count on each pass, would step it
            // again in this loop. Outside this phase such yields go to Current and run later in
            // the same frame.
            this.CurrentPhase = Phase.OnDisplaying;

            this.ExecuteQueue(this.displayingQueue.Current);
            this.displayingQueue.Swap();

            this.CurrentPhase = Phase.FixedUpdate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Service()
        {
            // Runs one whole frame in the order the phases need; EndFrame's swaps are done before
            // the displaying chores run.
            this.FixedUpdate();

            this.PreUpdate();
            this.Update();
            this.EndFrame();

            this.OnDisplaying();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Schedule(Chore chore)
        {
            // Steps the chore once at once and files it only by what that first step yields; a
            // chore that is Done on its first step is never stored.
            this.ExecuteChore(chore);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CancelSchedule(Chore chore)
        {
            // Searches the frame lists and deferred sleepers first, then the time queue and the
            // signal maps, and stops at the first container that held the chore. The chore
            // ExecuteQueue is stepping has had its slot nulled, so it is not found in Current.
            if (this.fixedUpdateQueue.Remove(chore) || this.updateQueue.Remove(chore) || this.displayingQueue.Remove(chore) || this.nextFrameTimeSleepings.Remove(chore))
            {
                return true;
            }

            // Removing the last waiter of a non-sharable signal also cancels that signal.
            if (this.timeQueue.Remove(chore) || this.RemoveFromSignalMap(chore) || this.RemoveFromSyncSignalMap(chore))
            {
                return true;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CustomExecute(Chore chore)
        {
            // Step call for custom-hosted chores: frame yields set CustomUpdatable so the host
            // steps again, and Time and Signal yields are parked until AwakeTimeSleepings, Trigger
            // or AwakeSynced sets the flag back to true.
            Chore.YieldType yieldType = chore.StepExecute();
            switch (yieldType)
            {
                case Chore.YieldType.Done:
                    chore.CustomUpdatable = false;
                    break;

                case Chore.YieldType.Update:
                case Chore.YieldType.FixedUpdate:
                case Chore.YieldType.OnDisplaying:
                    chore.CustomUpdatable = true;
                    break;

                case Chore.YieldType.Time:
                    chore.CustomUpdatable = false;
                    // Unlike ExecuteChore, the phase is not checked, so the sleep enters timeQueue
                    // at once and can wake in the next Update.
                    this.timeQueue.Enqueue(chore.AwakeTime, chore);
                    break;

                case Chore.YieldType.Signal:
                    chore.CustomUpdatable = false;
                    if (chore.Signal.SyncRequired)
                    {
                        this.WaitSignalSync(chore);
                    }
                    else
                    {
                        this.WaitSignal(chore);
                    }

                    break;

                default:
                    chore.CustomUpdatable = false;
                    Debug.LogError("ChoreScheduler.ExecuteCustomHostChore(): Invalid YieldType: " + yieldType);
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Trigger(ChoreSignal signal)
        {
            if (!signal.SyncRequired)
            {
                List<Chore> waitings = this.signalMap.GetOrDefault(signal);
                if (waitings != null)
                {
                    // The list leaves the map before any chore steps, so a chore that waits on
                    // this signal again during ExecuteChore goes into a fresh pooled list and is
                    // not stepped twice by this loop.
                    this.signalMap.Remove(signal);
                    for (int i = 0; i < waitings.Count; i++)
                    {
                        var chore = waitings[i];
                        // Custom-hosted chores are only flagged; the others step right away,
                        // inside this Trigger call.
                        if (chore.CustomHosting)
                        {
                            chore.CustomUpdatable = true;
                        }
                        else
                        {
                            this.ExecuteChore(chore);
                        }
                    }

                    // Cleared before returning to the pool, so the pooled list holds no chore
                    // references.
                    waitings.Clear();
                    GameSystem.Pool.Despawn(waitings);
                }

                return;
            }

            // Sync signals step nothing here: their waiters move under the lock into syncedChores
            // and run in the next Update through AwakeSynced.
            lock (this.lockObj)
            {
                List<Chore> sync_waitings = this.syncSignalMap.GetOrDefault(signal);
                if (sync_waitings != null)
                {
                    this.syncSignalMap.Remove(signal);

                    this.syncedChores.AddRange(sync_waitings);
                    sync_waitings.Clear();
                    GameSystem.SyncPool.Despawn(sync_waitings);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelChoresFromAssembly(Assembly assem)
        {
            // Each container goes through CancelChoreFromAssembly, which copies it first, so
            // Chore.Cancel never runs while a scheduler list is being enumerated.
            this.CancelChoreFromAssembly(assem, this.fixedUpdateQueue.Current);
            this.CancelChoreFromAssembly(assem, this.fixedUpdateQueue.Next);
            this.CancelChoreFromAssembly(assem, this.updateQueue.Current);
            this.CancelChoreFromAssembly(assem, this.updateQueue.Next);
            this.CancelChoreFromAssembly(assem, this.displayingQueue.Current);
            this.CancelChoreFromAssembly(assem, this.displayingQueue.Next);
            this.CancelChoreFromAssembly(assem, this.timeQueue.Select(p => p.Value));
            this.CancelChoreFromAssembly(assem, this.nextFrameTimeSleepings);

            // Values is copied as well, so the dictionary is not enumerated while its chores are
            // cancelled.
            foreach (List<Chore> v in this.signalMap.Values.ToList())
            {
                this.CancelChoreFromAssembly(assem, v);
            }

            // The sync containers are read, and their chores cancelled, while the lock is held.
            lock (this.lockObj)
            {
                foreach (List<Chore> v in this.syncSignalMap.Values.ToList())
                {
                    this.CancelChoreFromAssembly(assem, v);
                }

                this.CancelChoreFromAssembly(assem, this.syncedChores.ToList());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteQueue(List<Chore> queue)
        {
            // Count is read on every pass, so chores appended to this list while it runs are also
            // stepped in this call.
            for (int i = 0; i < queue.Count; i++)
            {
                Chore chore = queue[i];

                // The slot is nulled before stepping, so the list no longer holds the chore once
                // ExecuteChore has it, and CancelSchedule cannot find it here.
                queue[i] = null;
                this.ExecuteChore(chore);
            }

            // Every stepped chore has finished or been filed elsewhere, so the empty list can
            // serve as Next after the swap.
            queue.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteChore(Chore chore)
        {
            // Steps the chore once and files it by yield type. Done drops it, because no container
            // keeps a reference.
            Chore.YieldType yieldType = chore.StepExecute();
            switch (yieldType)
            {
                case Chore.YieldType.Done:
                    break;

                case Chore.YieldType.FixedUpdate:
                    this.fixedUpdateQueue.Next.Add(chore);
                    break;

                case Chore.YieldType.Update:
                    this.updateQueue.Next.Add(chore);
                    break;

                case Chore.YieldType.Time:
                    // Example: a chore that yields Time during FixedUpdate, even with AwakeTime
                    // already past, waits in nextFrameTimeSleepings. It is moved into timeQueue
                    // after that frame's wake check, so it wakes no earlier than the next frame's
                    // Update.
                    if (this.CurrentPhase == Phase.FixedUpdate)
                    {
                        this.nextFrameTimeSleepings.Add(chore);
                    }
                    else
                    {
                        this.timeQueue.Enqueue(chore.AwakeTime, chore);
                    }

                    break;

                case Chore.YieldType.Signal:
                    if (chore.Signal.SyncRequired)
                    {
                        this.WaitSignalSync(chore);
                    }
                    else
                    {
                        this.WaitSignal(chore);
                    }

                    break;

                case Chore.YieldType.OnDisplaying:
                {
                    if (this.CurrentPhase == Phase.OnDisplaying)
                    {
                        this.displayingQueue.Next.Add(chore);
                    }
                    else
                    {
                        this.displayingQueue.Current.Add(chore);
                    }
                }

                break;

                default:
                    Debug.LogError("ChoreScheduler.ExecuteChore(): Invalid YieldType: " + yieldType);
                    break;
            }
        }

        // use main thread
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AwakeSynced()
        {
            // Only the swap is done under the lock; the buffer is then drained without it while
            // other callers may append to the new syncedChores.
            lock (this.lockObj)
            {
                Util.Swap(ref this.syncedChores, ref this.syncedChoresBuffer);
            }

            for (int i = 0; i < this.syncedChoresBuffer.Count; ++i)
            {
                Chore chore = this.syncedChoresBuffer[i];
                if (chore.CustomHosting)
                {
                    chore.CustomUpdatable = true;
                }
                else
                {
                    // Adding to Current, not Next, lets the chore run in the ExecuteQueue call
                    // that Update makes right after.
                    this.updateQueue.Current.Add(chore);
                }
            }

            this.syncedChoresBuffer.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AwakeTimeSleepings()
        {
            // Time is read once, so each entry is compared against the same instant. The loop
            // takes timeQueue's front entry each time and stops at the first one not yet due.
            // Example: with now 10.0 and awake times 9.5, 10.0 and 12.0, it wakes the first two
            // and leaves 12.0.
            float now = TimeEx.Time;
            while (this.timeQueue.Count > 0)
            {
                var top = this.timeQueue.PeekValue();
                if (now >= top.AwakeTime)
                {
                    this.timeQueue.Dequeue();

                    if (top.CustomHosting)
                    {
                        top.CustomUpdatable = true;
                    }
                    else
                    {
                        this.updateQueue.Current.Add(top);
                    }
                }
                else
                {
                    break;
                }
            }

            // Deferred sleepers join timeQueue only after the wake loop above, so none of them
            // wakes in this Update.
            for (int i = 0; i < this.nextFrameTimeSleepings.Count; i++)
            {
                var chore = this.nextFrameTimeSleepings[i];
                this.timeQueue.Enqueue(chore.AwakeTime, chore);
            }

            this.nextFrameTimeSleepings.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetSignalMapChoreCount() => this.signalMap.Sum(pair => pair.Value.Count);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetSyncSignalMapChoreCount()
        {
            lock (this.lockObj)
            {
                // Includes syncedChores, which hold chores that were woken but not yet moved into
                // updateQueue.
                return this.syncSignalMap.Sum(pair => pair.Value.Count) + this.syncedChores.Count;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WaitSignal(Chore chore)
        {
            // The first waiter on a signal spawns a list from GameSystem.Pool, and Trigger later
            // hands that list back.
            List<Chore> waitings = this.signalMap.GetOrDefault(chore.Signal);
            if (waitings == null)
            {
                waitings = GameSystem.Pool.Spawn<List<Chore>>();
                this.signalMap.Add(chore.Signal, waitings);
            }

            waitings.Add(chore);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WaitSignalSync(Chore chore)
        {
            lock (this.lockObj)
            {
                // Checked under the same lock Trigger takes. A signal that already reports
                // triggered sends the chore straight to syncedChores rather than into the map,
                // which only a later Trigger would drain.
                if (chore.Signal.IsTriggered)
                {
                    this.syncedChores.Add(chore);
                    return;
                }

                List<Chore> waitings = this.syncSignalMap.GetOrDefault(chore.Signal);
                if (waitings == null)
                {
                    waitings = GameSystem.SyncPool.Spawn<List<Chore>>();
                    this.syncSignalMap.Add(chore.Signal, waitings);
                }

                waitings.Add(chore);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RemoveFromSignalMap(Chore chore)
        {
            var signal = chore.Signal;

            // A chore without a signal cannot be waiting in signalMap.
            if (signal == null)
            {
                return false;
            }

            var waiters = this.signalMap.GetOrDefault(signal);
            if (waiters == null)
            {
                return false;
            }

            bool removed = waiters.Remove(chore);
            // When this leaves the list empty and the signal is not sharable, the signal itself is
            // cancelled.
            if (waiters.Count == 0 && !signal.IsSharable)
            {
                signal.Cancel();
            }

            return removed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RemoveFromSyncSignalMap(Chore chore)
        {
            bool ret = false;
            ChoreSignal signalToCancel = null;

            var signal = chore.Signal;
            lock (this.lockObj)
            {
                // With no signal or no waiting list, the chore may still be in syncedChores, woken
                // but not yet run, so that list is tried instead.
                if (signal == null)
                {
                    return this.syncedChores.Remove(chore);
                }

                var waiters = this.syncSignalMap.GetOrDefault(signal);
                if (waiters == null)
                {
                    return this.syncedChores.Remove(chore);
                }

                ret = waiters.Remove(chore);
                if (waiters.Count == 0 && !signal.IsSharable)
                {
                    signalToCancel = signal;
                }
            }

            // The signal is cancelled only after the lock has been released.
            if (signalToCancel != null)
            {
                signalToCancel.Cancel();
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelChoreFromAssembly(Assembly assem, IEnumerable<Chore> chores)
        {
            // Iterates a copy, so changes to the source collection during Cancel do not break
            // enumeration. Matching chores get Cancel called on them but are not removed here.
            foreach (var chore in chores.ToList())
            {
                if (chore.IsFrom(assem))
                {
                    chore.Cancel();
                }
            }
        }
    }
}
