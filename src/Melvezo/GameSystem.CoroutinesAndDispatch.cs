using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public partial class GameSystem
    {
        /// <summary>
        /// The MonoBehaviour that runs Unity coroutines for the framework (InitialExecution sets
        /// itself here at boot; Cleanup clears it).
        /// </summary>
        public static InitialExecution CoroutineProcessor;

        /// <summary>
        /// The material pools and caches (MaterialEx), freed by Cleanup.
        /// </summary>
        public static MaterialEx MaterialEx = new MaterialEx();

        /// <summary>
        /// Dispatches a framework message to every handler; anything else (such as a server-engine
        /// error object) has no handler and is logged as an error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DispatchMessage(object msg, object filter = null)
        {
            var message = msg as MessageBase;
            if (message != null)
            {
                return Dispatch(message, filter);
            }

            Debug.LogError("GameSystem.DispatchMessage(): " + msg);
            return false;
        }
    }
}
