using UnityEngine;

namespace Melvezo
{
    public partial class NodeForwardComponent
    {
        /// <summary>
        /// Forward to the dispatcher of the nearest IDispatcherHolder above instead of the global one.
        /// </summary>
        [SerializeField]
        bool toLocal;

        bool isCached;
        Dispatcher dispatcher;
        Transform targetNode;
    }
}
