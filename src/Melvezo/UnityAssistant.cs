/*
 * Static helpers that set or read the message receiver and event name on every UnityAssistantBase
 * component of an object. The receiver calls also cover the MechanimStateAssistant on the object's
 * Animator. Each call fills one shared static list through GetComponents and clears it before
 * returning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    public class UnityAssistant
    {
        /// <summary>
        /// Scratch list reused by every call to avoid allocating; each method clears it before it
        /// returns.
        /// </summary>
        private static readonly List<UnityAssistantBase> compoBuffer = new List<UnityAssistantBase>();

        public static bool SetReceiver(GameObject obj, object receiver)
        {
            return SetReceiver(obj.transform, receiver);
        }

        public static bool SetReceiver(Component compo, object receiver)
        {
            bool result = false;
            compo.GetComponents<UnityAssistantBase>(compoBuffer);
            foreach (UnityAssistantBase current in compoBuffer)
            {
                current.MessageReceiver = receiver;
            }

            // True when at least one UnityAssistantBase received the receiver.
            if (0 < compoBuffer.Count)
            {
                result = true;
            }

            compoBuffer.Clear();
            // Also updates the Animator's assistant, so the result is true if either kind was
            // found.
            result |= MechanimStateAssistant.SetReceiver(compo, receiver);
            return result;
        }

        public static object GetReceiver(GameObject obj)
        {
            return GetReceiver(obj.transform);
        }

        public static object GetReceiver(Component compo)
        {
            object result = null;
            compo.GetComponents<UnityAssistantBase>(compoBuffer);
            // The first component with a non-null receiver wins. The Animator's assistant is
            // consulted only when none of them has one.
            foreach (UnityAssistantBase current in compoBuffer)
            {
                if (current.MessageReceiver != null)
                {
                    result = current.MessageReceiver;
                    break;
                }
            }

            compoBuffer.Clear();
            if (result != null)
            {
                return result;
            }

            Animator component = compo.GetComponent<Animator>();
            // Unity's overloaded null comparison is used, so an Animator that has been destroyed
            // also counts as missing.
            if (!(component != null))
            {
                return null;
            }

            MechanimStateAssistant behaviour = component.GetBehaviour<MechanimStateAssistant>();
            if (!(behaviour != null))
            {
                return null;
            }

            return behaviour.MessageReceiver;
        }

        public static bool SetEventName(GameObject obj, string eventName)
        {
            return SetEventName(obj.transform, eventName);
        }

        /// <summary>
        /// Unlike SetReceiver, this leaves MechanimStateAssistant untouched, because it has no
        /// EventName field.
        /// </summary>
        public static bool SetEventName(Component compo, string eventName)
        {
            bool result = false;
            compo.GetComponents<UnityAssistantBase>(compoBuffer);
            foreach (UnityAssistantBase current in compoBuffer)
            {
                current.EventName = eventName;
            }

            if (0 < compoBuffer.Count)
            {
                result = true;
            }

            compoBuffer.Clear();
            return result;
        }
    }
}
