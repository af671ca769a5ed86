/*
 * Chooses the Dispatcher a UI node uses: with ToLocal on, the nearest IDispatcherHolder found
 * upward from this transform, otherwise GameSystem.Dispatcher. The result and the holder's
 * transform are cached until ToLocal changes or useCached is false.
 */
using UnityEngine;

namespace Melvezo
{
    [DisallowMultipleComponent]
    [AddComponentMenu("SUF/UI/NodeForwardComponent")]
    public partial class NodeForwardComponent : MonoBehaviour
    {
        public bool ToLocal { get { return toLocal; } set { toLocal = value; isCached = false; } }

        public Dispatcher GetDispatcher(bool useCached = true)
        {
            if ((isCached == false) || (useCached == false))
            {
                IDispatcherHolder localNode = (ToLocal == false) ? null : transform.FindInterfaceComponentUpward<IDispatcherHolder>();
                dispatcher = (localNode == null) ? GameSystem.Dispatcher : localNode.Dispatcher;
                // targetNode stays null when falling back to the global dispatcher, and
                // PrintLocalNode reports that as no local node.
                targetNode = (localNode == null) ? null : (localNode as Component).transform;
                isCached = true;
            }

            return dispatcher;
        }

        public Transform GetTargetNode(bool useCached = true)
        {
            GetDispatcher(useCached);
            return targetNode;
        }

        public void PrintLocalNode()
        {
            // Bypasses the cache so the log reflects the current hierarchy.
            GetTargetNode(useCached: false);
            if (targetNode == null)
            {
                Debug.Log("No local node found.");
            }
            else
            {
                Debug.Log("Local Node: " + targetNode.GetFullName());
            }
        }
    }
}
