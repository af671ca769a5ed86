/*
 * Base for components that turn EventSystem callbacks into message objects and send them through
 * NodeForwarder, tagged with a filter string. Awake registers the component with NodeForwarder,
 * and Start builds the filter from UIEventPrefix names found up the hierarchy plus EventName or
 * the object name. Each Dispatch overload fills a message with the sender and event data, sends
 * it, then clears those fields. Deliver sends to the receiver set through SetReceiver or, without
 * one, sends with no receiver only when DispatchingAlways is on.
 */
using System.Text;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

namespace Melvezo
{
    public partial class UnityAssistantBase : MonoBehaviour
    {
        /// <summary>
        /// Carries the sending GameObject, which is set only for the duration of a Dispatch call.
        /// </summary>
        public class UIMessageBase : MessageBase
        {
            public GameObject GameObject;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public UIMessageBase() { }
        }

        public class PointerMessageBase : UIMessageBase
        {
            public PointerEventData Data;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PointerMessageBase() { }
        }

        public class DefaultMessageBase : UIMessageBase
        {
            public BaseEventData Data;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public DefaultMessageBase() { }
        }

        public class AxisMessageBase : UIMessageBase
        {
            public AxisEventData Data;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public AxisMessageBase() { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static UnityAssistantBase()
        {
            // One builder is shared by every instance, so BuildMessageFilter must not run on two
            // threads at once.
            s_sb = new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PrintMessageFilter() 
            => Debug.Log($"MessageFilter: {BuildMessageFilter()}\nFullPath: {transform.GetFullName()}");

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Awake() 
            => NodeForwarder.Setup(this);

        /// <summary>
        /// The filter is built once here; renaming, reparenting or changing EventName or the
        /// prefixes later leaves MessageFilter stale until it is rebuilt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Start() 
            => MessageFilter = BuildMessageFilter();

        /// <summary>
        /// Drops the receiver so that a despawned or destroyed object no longer routes Deliver
        /// calls to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDespawn() 
            => MessageReceiver = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDestroy() 
            => MessageReceiver = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string BuildMessageFilter()
        {
            s_sb.Length = 0;

            // When a forwarded target node exists, the filter starts with ./ and the prefix search
            // stops at that node.
            Transform fwdedTransform = NodeForwarder.GetTargetNode(true);
            if (fwdedTransform != null) s_sb.Append("./");
            if (UseHierarchyPrefix)
                AddHierarchyPrefix(s_sb, transform, fwdedTransform);
            // Example: with a forwarded node, a Shop prefix above an Item prefix, and EventName
            // empty on an object named Buy, the result is ./Shop/Item/Buy.
            s_sb.Append(!EventName.IsNullOrEmpty() ? EventName : gameObject.name);

            return s_sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Dispatch(UIMessageBase msg)
        {
            msg.GameObject = gameObject;
            NodeForwarder.Dispatch(null, msg, MessageFilter);
            // Clearing the field after the send keeps the message from holding on to the
            // GameObject once the call returns.
            msg.GameObject = null;
            if (DebugLog) Debug.Log($"Message Dispatched: {msg.GetType().Name} / {MessageFilter}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Dispatch(PointerMessageBase msg, PointerEventData data)
        {
            msg.GameObject = gameObject;
            msg.Data = data;
            NodeForwarder.Dispatch(null, msg, MessageFilter);
            msg.Data = null;
            msg.GameObject = null;
            if (DebugLog) Debug.Log($"Message Dispatched: {msg.GetType().Name} / {MessageFilter}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Dispatch(DefaultMessageBase msg, BaseEventData data)
        {
            msg.GameObject = gameObject;
            msg.Data = data;
            NodeForwarder.Dispatch(null, msg, MessageFilter);
            msg.Data = null;
            msg.GameObject = null;
            if (DebugLog) Debug.Log($"Message Dispatched: {msg.GetType().Name} / {MessageFilter}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Dispatch(AxisMessageBase msg, AxisEventData data)
        {
            msg.GameObject = gameObject;
            msg.Data = data;
            NodeForwarder.Dispatch(null, msg, MessageFilter);
            msg.Data = null;
            msg.GameObject = null;
            if (DebugLog) Debug.Log($"Message Dispatched: {msg.GetType().Name} / {MessageFilter}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool Deliver(MessageBase msg)
        {
            if(DebugLog) Debug.LogFormat("{0} dispatched: {1} / {2}", GetType().Name, msg.GetType().Name, MessageFilter);
            // Returns whatever NodeForwarder reports, and false when there is no receiver and
            // DispatchingAlways is off.
            if (MessageReceiver != null) return NodeForwarder.Dispatch(MessageReceiver, msg, MessageFilter);
            else if (DispatchingAlways) return NodeForwarder.Dispatch(null, msg, MessageFilter);
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static bool SetReceiver<T>(Component compo, object receiver) where T : UnityAssistantBase
        {
            // Looks only on the given component's own GameObject; when no T is found there it
            // returns false and leaves every receiver unchanged.
            T compo_t = compo.GetComponent<T>();
            if (compo_t == null) return false;
            compo_t.MessageReceiver = receiver;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddHierarchyPrefix(StringBuilder sb, Transform tr, Transform searchTo)
        {
            UIEventPrefix prefix = tr.FindUpward<UIEventPrefix>(searchTo);
            if (prefix != null)
            {
                // Recursing before appending places prefixes nearer the root ahead of those nearer
                // this object, each one followed by a slash.
                AddHierarchyPrefix(sb, prefix.transform, searchTo);
                sb.Append(prefix.Prefix);
                sb.Append('/');
            }
        }
    }
}
