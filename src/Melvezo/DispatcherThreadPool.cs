/*
 * Runs messages on a pool of background threads that is created lazily on the first accepted
 * Handle call. Handle queues a handler-and-message pair and, if a worker is idle, moves it from
 * the idle list to the busy list and signals its event. A woken worker keeps pulling items through
 * RequestWorkload until the queue is empty, then puts itself back on the idle list under the same
 * lock. Initialize must run before Handle. Cleanup waits briefly for pending work, drops what is
 * left, tells idle workers to exit and aborts busy ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Melvezo
{
    public partial class DispatcherThreadPool
    {
        /// <summary>
        /// Default time in milliseconds that Cleanup sleeps when work is queued or running, before
        /// it drops the queue and aborts busy workers.
        /// </summary>
        public const int CLEANUP_WAIT_MS = 100;

        public int WorkerCount { get; private set; }

        private bool isInitialized;
        private bool isStarted;
        /// <summary>
        /// True between Cleanup's two locked sections, so Handle refuses new work while Cleanup
        /// sleeps.
        /// </summary>
        private bool isCleaningUp;

        /// <summary>
        /// Guards the queue and both worker lists; every change to them happens under this lock.
        /// </summary>
        private object lockObj = new object();
        private Queue<WorkLoad> workLoads = new Queue<WorkLoad>();
        /// <summary>
        /// A worker is in waitings while idle and in workings from the moment Handle signals it
        /// until RequestWorkload finds the queue empty.
        /// </summary>
        private List<Worker> waitings = new List<Worker>();
        private List<Worker> workings = new List<Worker>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            isInitialized = true;
            ExecutionContextEx.SuppressFlow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup(int waitTime = CLEANUP_WAIT_MS)
        {
            if (isInitialized == false)
            {
                Debug.LogError("DispatcherThreadPool.Cleanup(): Not initialized");
                return;
            }

            int cnt;
            int wCnt;
            lock (lockObj)
            {
                // Handle never ran, so no workers exist and there is nothing to stop.
                if (isStarted == false)
                {
                    isInitialized = false;
                    return;
                }

                isCleaningUp = true;
                cnt = workLoads.Count;
                wCnt = workings.Count;
            }

            // The sleep is outside the lock so workers can keep dequeuing during the grace period.
            if (cnt > 0 || wCnt > 0)
            {
                Thread.Sleep(waitTime);
            }

            lock (lockObj)
            {
                var remain = workLoads.Count;
                if (remain > 0)
                {
                    Debug.LogWarning(
                        "DispatcherThreadPool.Cleanup(): Workload dropped: " + remain);
                    workLoads.Clear();
                }

                // CommandExit sets the flag before signalling, so the woken Main sees it, leaves
                // its loop and closes its own event.
                for (var i = 0; i < waitings.Count; ++i)
                {
                    waitings[i].CommandExit();
                }
                waitings.Clear();

                // Workers still inside a handler are aborted instead of waited for.
                foreach (var worker in workings)
                {
                    worker.Abort();
                }
                workings.Clear();

                isCleaningUp = false;
                // With both flags cleared, Initialize must run again before Handle, and the next
                // Handle builds a fresh set of workers.
                isStarted = false;
                isInitialized = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Handle(IThreadedHandler handler, object msg)
        {
            var workLoad = new WorkLoad();
            workLoad.Handler = handler;
            workLoad.Argument = msg;

            int cnt;
            lock (lockObj)
            {
                if (isInitialized != true)
                {
                    Debug.LogError("DispatcherThreadPool.Handle(): Not initialized: " + msg.GetType().FullName);
                    return;
                }

                if (isCleaningUp == true)
                {
                    Debug.LogError("DispatcherThreadPool.Handle(): Invoked while cleaning up: " + msg.GetType().FullName);
                    return;
                }

                // The first accepted call creates the workers.
                Startup();
                workLoads.Enqueue(workLoad);
                cnt = workLoads.Count;
                // With no idle worker the item stays queued; a busy worker picks it up in its
                // RequestWorkload loop.
                if (waitings.Count > 0)
                {
                    var worker = waitings.RemoveLast();
                    workings.Add(worker);
                    worker.CommandWork();
                }
            }

            // The count includes the item just added, so the tenth pending workload is the first
            // to trigger the warning.
            if (cnt >= 10)
            {
                Debug.LogWarning("DispatcherThreadPool.Handle(): Too many workload left: " + cnt);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWorkerCount(int count)
        {
            // Reads isStarted without the lock; the count only takes effect before the first
            // Handle, and 0 means one worker per processor.
            if (isStarted != true)
            {
                WorkerCount = count;
            }
            else
            {
                Debug.LogWarning("DispatcherThreadPool.SetWorkerCount(): Should be called before Handle()");
            }
        }

        // 더이상 하나의 쓰레드만 사용하지 않기 위해 Pool이 필요한 시점에 쓰레드 생성
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Startup()
        {
            if (isStarted)
            {
                return;
            }

            // For example, WorkerCount 0 on an 8-processor machine gives 8 workers with ids 0 to
            // 7.
            var count = WorkerCount is 0 ?
                SystemInfo.processorCount :
                WorkerCount;
            for (var i = 0; i < count; ++i)
            {
                var worker = new Worker(i, this);
                waitings.Add(worker);
            }

            isStarted = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        WorkLoad RequestWorkload(Worker worker)
        {
            lock (lockObj)
            {
                // Items come out in FIFO order. The empty check and the move back to waitings
                // share one lock, so a Handle that runs right after sees this worker idle and
                // signals it.
                if (workLoads.Count > 0)
                {
                    return workLoads.Dequeue();
                }

                workings.Remove(worker);
                waitings.Add(worker);
                return null;
            }
        }

        private class WorkLoad
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public WorkLoad()
            {
            }

            public IThreadedHandler Handler;
            public object Argument;
        }

        private partial class Worker
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CommandWork()
            {
                autoEvent.Set();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CommandExit()
            {
                commandExit = true;
                autoEvent.Set();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Abort()
            {
                thread.Abort();
                autoEvent.Close();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            void Main()
            {
                // An AutoResetEvent wakes one waiter per Set and stays set until then, so a signal
                // sent before WaitOne is reached is not lost.
                while (autoEvent.WaitOne())
                {
                    if (commandExit)
                    {
                        break;
                    }

                    var wl = pool.RequestWorkload(this);
                    while (wl != null)
                    {
                        Process(wl);
                        wl = pool.RequestWorkload(this);
                    }
                }

                autoEvent.Close();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            void Process(WorkLoad workload)
            {
                // Catching here keeps one failing handler from ending the worker's loop.
                try
                {
                    workload.Handler.Handle(workload.Argument);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            public int Id;

            private DispatcherThreadPool pool;
            private AutoResetEvent autoEvent;
            private Thread thread;
            /// <summary>
            /// Set by CommandExit and checked by Main each time the event wakes it.
            /// </summary>
            private bool commandExit;
        }
    }

    public static class FilterHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractPrefixed(object filter, string prefix)
        {
            var str = filter as string;
            // A filter that is not a string is also treated as missing.
            if (StringExtMethod.IsNullOrEmpty(str))
            {
                return null;
            }

            // For example, "net:login" with prefix "net:" gives "login"; no match gives null.
            if (str.StartsWith(prefix))
            {
                return str.Substring(prefix.Length);
            }

            return null;
        }
    }
}
