/*
 * A StateMachineBehaviour that reports two events on Animator states as messages: leaving a state,
 * and each completed pass of the state's clip. Both events reuse static message instances that
 * Dispatch fills from the state info. Dispatch sends a message to MessageReceiver when one is set,
 * and otherwise broadcasts it only if AlwaysDispatching is on. Static SetReceiver and SetPrintLog
 * find the behaviour through a component's Animator. The field t carries the next completion
 * threshold from OnStateEnter to OnStateUpdate.
 */
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/Assistant/MechanimStateAssistant")]
    public class MechanimStateAssistant : StateMachineBehaviour
    {
        /// <summary>
        /// Payload shared by both events. Dispatch fills every field, and StateName and
        /// FullStateName come from the hashes via animator.GetHashName.
        /// </summary>
        public class MessageBase : Melvezo.MessageBase
        {
            public Animator Animator;

            public string FullStateName;

            public string StateName;

            public int FullStateHash;

            public int StateHash;

            public int LayerIndex;

            public bool IsState(string stateName)
            {
                return StateName == stateName;
            }

            public bool IsFullState(string fullStateName)
            {
                return FullStateName == fullStateName;
            }
        }

        public class Exited : MessageBase
        {
        }

        public class ClipCompleted : MessageBase
        {
        }

        [HideInInspector]
        public object MessageReceiver;

        /// <summary>
        /// One static instance per event type, reused by every assistant for every dispatch. A
        /// receiver must copy any field it wants to keep after the call returns.
        /// </summary>
        private static Exited exitedMsg = new Exited();

        private static ClipCompleted clipCompletedMsg = new ClipCompleted();

        public bool AlwaysDispatching;

        public bool PrintLog;

        /// <summary>
        /// The normalizedTime at which the next completion fires: 1, then 2, 3 and so on for
        /// looping states.
        /// </summary>
        private float t;

        public static bool SetReceiver(GameObject gameObj, object receiver)
        {
            return SetReceiver(gameObj.transform, receiver);
        }

        public static bool SetReceiver(Component compo, object receiver)
        {
            Animator component = compo.GetComponent<Animator>();
            if (component == null)
            {
                return false;
            }

            // GetBehaviour returns the first MechanimStateAssistant on the controller, and only
            // that one receives the receiver.
            var assistant = component.GetBehaviour<MechanimStateAssistant>();
            if (assistant == null)
            {
                return false;
            }

            assistant.MessageReceiver = receiver;
            return true;
        }

        public static bool SetPrintLog(GameObject gameObj, bool value)
        {
            return SetPrintLog(gameObj.transform, value);
        }

        public static bool SetPrintLog(Component compo, bool value)
        {
            Animator component = compo.GetComponent<Animator>();
            if (component == null)
            {
                return false;
            }

            MechanimStateAssistant assistant = component.GetBehaviour<MechanimStateAssistant>();
            if (assistant == null)
            {
                return false;
            }

            assistant.PrintLog = value;
            return true;
        }

        private void OnDestroy()
        {
            this.MessageReceiver = null;
        }

        private void OnDespawn()
        {
            this.MessageReceiver = null;
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo info, int layerIndex)
        {
            // Each entry restarts the threshold at one full pass of the clip.
            t = 1f;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo info, int layerIndex)
        {
            // For a looping state, normalizedTime reaching 1.0 dispatches and sets t to 2, and
            // reaching 2.0 dispatches and sets t to 3. If time jumps from 0.9 to 2.3 in one frame,
            // only one message fires then, and the next frame fires again because 2 <= 2.3. A
            // non-looping state sets t to float.MaxValue, so it fires once per entry.
            if (t <= info.normalizedTime)
            {
                Dispatch(clipCompletedMsg, animator, layerIndex, info.fullPathHash, info.shortNameHash);
                t = (!info.loop) ? float.MaxValue : (t + 1f);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo info, int layerIndex)
        {
            Dispatch(exitedMsg, animator, layerIndex, info.fullPathHash, info.shortNameHash);
        }

        private void Dispatch(MessageBase msg, Animator animator, int layerIndex, int fullStateHash, int stateHash)
        {
            msg.Animator = animator;
            msg.StateName = animator.GetHashName(stateHash);
            msg.FullStateName = animator.GetHashName(fullStateHash);
            msg.FullStateHash = fullStateHash;
            msg.StateHash = stateHash;
            msg.LayerIndex = layerIndex;
            // A directed receiver takes priority. With no receiver and AlwaysDispatching off, the
            // message is dropped.
            if (MessageReceiver != null)
            {
                msg.DispatchTo(MessageReceiver);
            }
            else if (AlwaysDispatching)
            {
                msg.Dispatch();
            }

            // Only Animator is cleared, so the static message holds no Animator reference between
            // dispatches. The other fields keep their last values.
            msg.Animator = null;
        }
    }
}
