/*
 * Creates a pool worker and starts its named background thread.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace Melvezo
{
    public partial class DispatcherThreadPool
    {
        private partial class Worker
        {
            /// <summary>
            /// Starts the worker's background thread; it sleeps until CommandWork.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Worker(int id, DispatcherThreadPool pool_)
            {
                Id = id;
                pool = pool_;
                // Starts unsignaled, so a wait on it blocks until something sets it.
                autoEvent = new AutoResetEvent(false);
                thread = new Thread(Main);
                // A background thread does not keep the process running once the foreground
                // threads end.
                thread.IsBackground = true;
                thread.Name = "DispatcherThreadPool.Worker" + id;
                thread.Start();
            }
        }
    }
}
