/*
 * Bridges pointer events on a UI object to a message dispatcher. Each event fills a shared static
 * message, tags it with this object and sends it with a string filter naming the source. Awake
 * finds any Button, then the nearest ancestor holding a dispatcher, then builds the filter, then
 * picks the dispatcher. A click is sent on pointer-up only while the pressed flag survives from
 * pointer-down or re-entry, and subclasses can override how the filter and source object are
 * chosen.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Melvezo;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
    [AddComponentMenu("")]
    public partial class MVUIAssistant : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
    {
        private string eventName;
        /// <summary>
        /// Adds UIEventPrefix names from ancestors, up to the local receiver, to the filter.
        /// </summary>
        [SerializeField] private bool UseHierarchyPrefix;
        /// <summary>
        /// Legacy mode uses the full ancestor name path as the filter and always the global
        /// GameSystem dispatcher.
        /// </summary>
        [SerializeField] private bool UseLegacyMode;
        #region Private variables

        static MVUIMessage.AssistClick    clickedMsg = new MVUIMessage.AssistClick();
        static MVUIMessage.AssistDown     downMsg    = new MVUIMessage.AssistDown();
        static MVUIMessage.AssistEnter    enterMsg   = new MVUIMessage.AssistEnter();
        static MVUIMessage.AssistExit     exitMsg    = new MVUIMessage.AssistExit();
        static MVUIMessage.AssistUp       upMsg      = new MVUIMessage.AssistUp();

        string            messageFilter;
        Melvezo.Dispatcher dispatcher;
        GameObject        gameObj;
        Button            button;
        Component         localReceiver;
        /// <summary>
        /// Set by a press on this object and cleared by release, exit or drag; it decides whether
        /// pointer-up sends a click.
        /// </summary>
        protected bool    pressed = false;

        #endregion // Private variables

        #region Protected methods

        protected virtual string BuildMessageFilter()
        {
            StringBuilder sb = null;

            if(UseLegacyMode)
                return BuildLegacyMessageFilter();

            sb = new StringBuilder();
            sb.Append(!eventName.IsNullOrEmpty() ? eventName : gameObject.name);

            if(UseHierarchyPrefix)
            {
                Transform receiverTrans = localReceiver != null ? localReceiver.transform : null;
                Transform searchFrom = transform;
                Melvezo.UIEventPrefix prefix;

                // Each prefix found is inserted into the filter, then the search goes on from that
                // prefix's transform; the search is bounded by the receiver transform, or by
                // nothing when there is no receiver.
                for(;;)
                {
                    prefix = searchFrom.FindUpward<Melvezo.UIEventPrefix>(receiverTrans);
                    if(prefix == null)
                        break;

                    sb.InsertHierarchyPrefix(prefix.Prefix);
                    searchFrom = prefix.transform;
                }
            }

            return sb.ToString();
        }

        protected virtual GameObject GetGameObject()
        {
            return gameObject;
        }

        #endregion // Protected methods

        #region Unity event functions

        void Awake()
        {
            PrepareAuxComps();
            gameObj       = GetGameObject();
            // The receiver must be found before the filter and dispatcher, since both read it.
            localReceiver = FindLocalReceiver();
            messageFilter = BuildMessageFilter();
            dispatcher    = FindDispatcher();
        }

        void Start()
        {
        }

        #endregion // Unity event functions

        #region IPointerHandler methods

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if(IsActive() == false)
                return;

            pressed = true;
            Dispatch(downMsg);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if(IsActive() == false)
                return;

            // Only a press and release with no exit or drag in between counts as a click; the
            // click is sent before up.
            if(pressed)
                Dispatch(clickedMsg);

            Dispatch(upMsg);
            pressed = false;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if(IsActive() == false)
                return;

            // Re-entering while the press that began on this object is still held makes the
            // release count as a click again.
            if(eventData.pointerPress == gameObj)
                pressed = true;

            Dispatch(enterMsg);
        }
        
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if(IsActive() == false)
                return;

            pressed = false;
            Dispatch(exitMsg);
        }

        #endregion // IPointerHandler methods

        #region Public methods

        public void SetEventName(string eventName_)
        {
            eventName = eventName_;
            // The filter is rebuilt at once so the next message uses the new name.
            messageFilter = BuildMessageFilter();
        }

        public string GetEventName()
        {
            return eventName;
        }

        public void Refresh()
        {
            // Recomputes the filter from the current name and hierarchy; the receiver and
            // dispatcher found in Awake are kept.
            messageFilter = BuildMessageFilter();
        }

        string BuildLegacyMessageFilter()
        {
            Transform trans;
            StringBuilder sb;
            string prefix;

            if(eventName.IsNullOrEmpty() == false)
                return eventName;

            sb   = new StringBuilder();
            sb.Append(gameObject.name);
            
            trans = transform;
            // Walks up to the root and inserts each ancestor's name into the filter, so every
            // level of the path is included.
            while(trans.parent != null)
            {
                prefix = trans.parent.name;
                sb.InsertHierarchyPrefix(prefix);
                trans = trans.parent;
            }

            return sb.ToString();
        }

        Melvezo.Dispatcher FindDispatcher()
        {
            if(UseLegacyMode)
                return Melvezo.GameSystem.Dispatcher;
            else if(localReceiver != null)
                return (localReceiver as Melvezo.IDispatcherHolder).Dispatcher;
            else
                return Melvezo.GameSystem.Dispatcher;
        }

        Component FindLocalReceiver()
        {
            List<Component> compList = null;
            Transform trans;

            trans = transform.parent;
            // Starts at the parent, so a holder on this object itself is never found; the first
            // IDispatcherHolder component on the nearest ancestor wins, and one list is reused at
            // each level.
            for(; trans != null; trans = trans.parent)
            {
                if(compList == null)
                    compList = new List<Component>();
                else
                    compList.Clear();

                trans.GetComponents(compList);

                foreach(Component comp in compList)
                {
                    Melvezo.IDispatcherHolder holder = comp as Melvezo.IDispatcherHolder;
                    if(holder != null)
                        return comp;
                }
            }

            return null;
        }

        /// <summary>Dispatch消息。</summary>
        protected void Dispatch(MVUIMessage.MVUIMessageBase msg)
        {
            // The messages are static and shared, so the source is set only for this call and
            // cleared afterwards.
            msg.GameObject = gameObj;
            dispatcher.Dispatch(null, msg, messageFilter);
            msg.GameObject = null;
        }

        void PrepareAuxComps()
        {
            button = GetComponent<Button>();
        }

        protected bool IsActive()
        {
            // With a Button, sending depends on its enabled and interactable state; without one,
            // only on whether the object is active in the hierarchy.
            if(button != null)
                return button.isActiveAndEnabled && button.IsInteractable();
            else
                return gameObject.activeInHierarchy;
        }

        /// <summary>Print message filter invoke by Dispatch.</summary>
        [Sirenix.OdinInspector.Button(20)]
        public void PrintMessageFilter()
        {
            Debug.Log("MessageFilter: " + BuildMessageFilter() + "\nFullPath: " + transform.GetFullName());
        }

        /// <summary>Print local receiver of this object.</summary>
        [Sirenix.OdinInspector.ShowIf("UseLocalReceiver", true)]
        [Sirenix.OdinInspector.Button(20)]
        public void PrintLocalReceiver()
        {
            Component locRcv;

            locRcv = FindLocalReceiver();
            if(locRcv != null)
                Debug.Log("LocalReceiver: " + locRcv.transform.GetFullName());
            else
                Debug.Log("No local receiver found.");
        }
        #endregion // Public methods
    }
}
