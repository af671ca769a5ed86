/*
 * Turns a UI object into a click target whose PointerClick callbacks code can add, clear or switch
 * off through its EventTrigger.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Melvezo;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(EventTrigger))]
	public class BackgroundTrigger : UnityEngine.EventSystems.UIBehaviour
    {
        private EventTrigger eventTrigger;

        protected override void Awake()
        {
            base.Awake();

            // Without a Graphic the object is not hit by UI raycasts, so a RaycastTarget component
            // is added in that case.
            if (gameObject.GetComponent<Graphic>() == null)
                gameObject.AddComponent<RaycastTarget>();

            eventTrigger = GetComponent<EventTrigger>();
        }

        public void AddListener(Action onClick)
        {
            // Fetched lazily because these methods can run before Awake, which Unity skips while
            // the object is inactive.
            if (eventTrigger == null)
                eventTrigger = GetComponent<EventTrigger>();

            var entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener((data) => { onClick(); });
            // Each call appends a new entry, so adding the same action twice runs it twice per
            // click.
            eventTrigger.triggers.Add(entry);
        }

        public void Clear()
        {
            if (eventTrigger == null)
                eventTrigger = GetComponent<EventTrigger>();

            eventTrigger.triggers.Clear();
        }

        public void SetTriggerActive(bool active)
        {
            if (eventTrigger == null)
                eventTrigger = GetComponent<EventTrigger>();

            eventTrigger.enabled = active;
        }
    }
}
