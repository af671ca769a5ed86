/*
 * Turns drag gestures on a detail card into begin-drag, drag and drop messages sent through the
 * inherited Dispatch, alongside the base press, click, enter and exit messages. Each drag step
 * reports where the pointer was and how far it moved since then. OnBeginDrag must come first so
 * the stored position has a starting value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [AddComponentMenu("")]
    public class DetailCardAssistant : MVUIAssistant, IBeginDragHandler, IDragHandler, IDropHandler
    {
        #region Private variables

        static MVUIMessage.AssistBeginDrag beginDragMsg = new MVUIMessage.AssistBeginDrag();
        static MVUIMessage.AssistDrag      dragMsg      = new MVUIMessage.AssistDrag();
        static MVUIMessage.AssistDrop      dropMsg      = new MVUIMessage.AssistDrop();

        Vector2 mousePosition;

        #endregion // Private variables

        #region Unity event functions

        #endregion // Unity event functions

        #region IDragHandler methods
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            if(IsActive() == false)
                return;

            // Clearing pressed stops the later pointer-up from sending a click after a drag.
            pressed = false;

            beginDragMsg.Origin = eventData.pressPosition;
            mousePosition = eventData.pressPosition;

            Dispatch(beginDragMsg);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if(IsActive() == false)
                return;

            pressed = false;
            dragMsg.Origin   = mousePosition;
            // Press at (100,50) and move to (110,55): Delta is (10,5), and the stored position
            // becomes (110,55) for the next step.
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
