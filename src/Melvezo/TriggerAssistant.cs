/*
 * Turns Unity's 3D and 2D trigger callbacks into messages carrying this object and the other
 * collider, then hands them to Deliver. The six message objects are static and shared by all
 * TriggerAssistant components. Each handler fills the fields, delivers, and resets them to null
 * before returning, so a message's fields are valid only during delivery. SetReceiver routes a
 * GameObject or Component to the base class's generic SetReceiver.
 */
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/Assistant/TriggerAssistant")]
    public class TriggerAssistant : UnityAssistantBase
    {
        //////////////////////////////////////////////////////////////////////////
        #region Message Class
        public class MessageBase3D : MessageBase { public GameObject GameObject; public Collider Collider; }
        public class MessageBase2D : MessageBase { public GameObject GameObject; public Collider2D Collider; }

        /// <summary>
        /// Static, so receivers must not keep these instances past a Deliver call; the next trigger
        /// event on any object refills and then clears the same fields.
        /// </summary>
        public class Enter : MessageBase3D { } public static Enter enterMsg = new Enter();
        public class Exit : MessageBase3D { } public static Exit exitMsg = new Exit();
        public class Stay : MessageBase3D { } public static Stay stayMsg = new Stay();
        public class Enter2D : MessageBase2D { } public static Enter2D enter2dMsg = new Enter2D();
        public class Exit2D : MessageBase2D { } public static Exit2D exit2dMsg = new Exit2D();
        public class Stay2D : MessageBase2D { } public static Stay2D stay2dMsg = new Stay2D();
        #endregion

        //////////////////////////////////////////////////////////////////////////
        #region Unity Callbacks
        GameObject gameObj;
        protected override void Awake()
        {
            base.Awake();
            // Cached once so each trigger callback reads a field instead of the gameObject
            // property.
            gameObj = gameObject;
        }

        void OnTriggerEnter(Collider other)
        {
            // GameObject is this component's own object and Collider is the other collider
            // involved in the contact.
            enterMsg.GameObject = gameObj;
            enterMsg.Collider = other;
            Deliver(enterMsg);
            // Cleared so the shared static message does not keep scene references after delivery.
            enterMsg.Collider = null;
            enterMsg.GameObject = null;
        }

        /// <summary>
        /// Unity calls this repeatedly while the other collider remains inside, and each call
        /// refills the same message without allocating.
        /// </summary>
        void OnTriggerStay(Collider other)
        {
            stayMsg.GameObject = gameObj;
            stayMsg.Collider = other;
            Deliver(stayMsg);
            stayMsg.Collider = null;
            stayMsg.GameObject = null;
        }

        void OnTriggerExit(Collider other)
        {
            exitMsg.GameObject = gameObj;
            exitMsg.Collider = other;
            Deliver(exitMsg);
            exitMsg.Collider = null;
            exitMsg.GameObject = null;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            enter2dMsg.GameObject = gameObj;
            enter2dMsg.Collider = other;
            Deliver(enter2dMsg);
            enter2dMsg.Collider = null;
            enter2dMsg.GameObject = null;
        }

        void OnTriggerStay2D(Collider2D other)
        {
            stay2dMsg.GameObject = gameObj;
            stay2dMsg.Collider = other;
            Deliver(stay2dMsg);
            stay2dMsg.Collider = null;
            stay2dMsg.GameObject = null;
        }

        void OnTriggerExit2D(Collider2D other)
        {
            exit2dMsg.GameObject = gameObj;
            exit2dMsg.Collider = other;
            Deliver(exit2dMsg);
            exit2dMsg.Collider = null;
            exit2dMsg.GameObject = null;
        }
        #endregion

        //////////////////////////////////////////////////////////////////////////
        #region Public Methods
        public static bool SetReceiver(GameObject gameObj, object receiver)
        {
            // Passes the transform so both overloads share the Component path with
            // TriggerAssistant as the type argument.
            return SetReceiver<TriggerAssistant>(gameObj.transform, receiver);
        }

        public static bool SetReceiver(Component compo, object receiver)
        {
            return SetReceiver<TriggerAssistant>(compo, receiver);
        }
        #endregion
    }
}
