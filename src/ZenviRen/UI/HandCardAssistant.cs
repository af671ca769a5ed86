/*
 * Reports drag gestures on a hand card as begin-drag, drag and drop messages. They go out with the
 * filter and dispatcher that the base assistant set up in Awake. The three message objects are
 * static, so every instance reuses them and only their fields change for each event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [AddComponentMenu("")]
    public class HandCardAssistant : MVUIAssistant, IBeginDragHandler, IDragHandler, IDropHandler
    {
        #region Private variables

        static MVUIMessage.AssistBeginDrag beginDragMsg = new MVUIMessage.AssistBeginDrag();
        static MVUIMessage.AssistDrag      dragMsg      = new MVUIMessage.AssistDrag();
        static MVUIMessage.AssistDrop      dropMsg      = new MVUIMessage.AssistDrop();

        /// <summary>
        /// Last pointer position seen: set when the drag starts and moved forward on each drag
        /// step.
        /// </summary>
        Vector2 mousePosition;

        #endregion // Private variables

        #region IDragHandler methods
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            if(IsActive() == false)
                return;

            pressed = false;
            beginDragMsg.Origin = eventData.pressPosition;
            mousePosition = eventData.pressPosition;

            Dispatch(beginDragMsg);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if(IsActive() == false)
                return;

            // A drag cancels the click that OnPointerUp would otherwise send.
            pressed = false;
            dragMsg.Origin   = mousePosition;
            dragMsg.Delta    = eventData.position - mousePosition;
            mousePosition    = eventData.position;

            Dispatch(dragMsg);
        }

        public void OnDrop(PointerEventData eventData)
        {
            if(IsActive() == false)
                return;

            dropMsg.Position = eventData.position;

            Dispatch(dropMsg);
        }
        
        #endregion // IDragHandler methods
    }
}
