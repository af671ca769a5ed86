using System.Text;

namespace Melvezo
{
    /// <summary>
    /// Inspector settings of the assistants and the receiver their messages go to.
    /// </summary>
    public partial class UnityAssistantBase
    {
        static StringBuilder s_sb;

        /// <summary>
        /// Sends the messages through the dispatcher of the nearest NodeForwardComponent (or the
        /// global one).
        /// </summary>
        protected NodeForwarder NodeForwarder = new NodeForwarder();

        /// <summary>
        /// Event name of the message filter; empty means the GameObject's name.
        /// </summary>
        public string EventName;

        /// <summary>
        /// Prefix the filter with the names of the UIEventPrefix components above this object.
        /// </summary>
        public bool UseHierarchyPrefix = true;

        /// <summary>
        /// Dispatch to every handler even when no receiver is set.
        /// </summary>
        public bool DispatchingAlways = true;

        public bool DebugLog;

        /// <summary>
        /// Filter the messages are sent with, built at Start.
        /// </summary>
        public string MessageFilter;

        /// <summary>
        /// The one object that receives the messages; null dispatches them (see DispatchingAlways).
        /// </summary>
        public object MessageReceiver;
    }
}

namespace Melvezo
{
    public static class UnityAssistantExtMethod
    {
        /// <summary>
        /// Sets the receiver of every assistant on the object (null: back to dispatching).
        /// </summary>
        public static void SetReceiver(this UnityEngine.Component compo, object receiver)
        {
            var assistants = compo.GetComponents<UnityAssistantBase>();
            for (int i = 0; i < assistants.Length; ++i)
            {
                assistants[i].MessageReceiver = receiver;
            }
        }
    }
}
