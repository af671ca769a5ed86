/*
 * A ScrollRect that scrolls like the base class but writes a debug log line at each drag stage:
 * potential drag, begin, every drag update and end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class ChatScrollRect : ScrollRect
    {
        /// <summary>
        /// Each override calls the base first, so the logging does not change how scrolling
        /// behaves.
        /// </summary>
        public override void OnInitializePotentialDrag(PointerEventData eventData)
        {
            base.OnInitializePotentialDrag(eventData);
            Debug.Log("ChatScrollRect OnInitializePotentialDrag");
        }
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            Debug.Log("ChatScrollRect OnBeginDrag");
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            Debug.Log("ChatScrollRect OnDrag");
        }
        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            Debug.Log("ChatScrollRect OnEndDrag");
        }
    }
}
