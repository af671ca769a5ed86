/*
 * Defers OnLateDestroyed callbacks by two Update calls using a pair of lists. Register queues
 * objects in the current list. Each Update flushes the previous list, then swaps the two lists, so
 * newly queued objects wait one more Update. Initialize flushes both lists at once, and Cleanup
 * only clears the flag.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Net.NetworkInformation;
using System.Diagnostics.Contracts;

namespace Melvezo
{
    public class LateDestroyer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isInitialized;
        private List<ILateDestroyed> curFrameList = new List<ILateDestroyed>();
        private List<ILateDestroyed> prevFrameList = new List<ILateDestroyed>();

        public bool IsInitialized
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isInitialized; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { isInitialized = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }
            // The previous list is flushed before the current one, so older registrations get
            // their callback first.
            ProcessList(prevFrameList);
            ProcessList(curFrameList);
            IsInitialized = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup()
        {
            if (!IsInitialized)
            {
                return;
            }
            // Queued objects stay in the lists; only a later Update or Initialize flushes them.
            IsInitialized = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            ProcessList(prevFrameList);
            // Example: an object registered before Update A moves to the previous list at A and is
            // called back at Update B.
            Util.Swap<List<ILateDestroyed>>(ref curFrameList, ref prevFrameList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Register(ILateDestroyed obj)
        {
            curFrameList.Add(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessList(List<ILateDestroyed> list)
        {
            foreach (var curItem in list)
            {
                curItem.OnLateDestroyed();
            }
            list.Clear();
        }
    }
} // namespace Melvezo
