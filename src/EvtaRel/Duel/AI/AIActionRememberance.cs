/*
 * Keeps a short first-in, first-out memory of recent AI-usable duel actions, so callers can ask
 * whether an equivalent action was taken recently. EnqueueAction adds an action and trims the
 * oldest entry. ContainsAction compares entries with IsSameAction. Clone builds a new instance
 * through the copying constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Duel.Action;
using Newtonsoft.Json;

namespace EvtaRel.Duel.AI
{
    public class AIActionRememberance : ICloneable
    {
        /// <summary>
        /// Caps the memory: holding A and B, enqueuing C drops A, leaving B and C.
        /// </summary>
        private static int maxRememberanceCount = 2;
        public Queue<IDuelAIUsableAction> Rememberance { get; private set; }

        public AIActionRememberance()
        {
            Rememberance = new Queue<IDuelAIUsableAction>();
        }

        public AIActionRememberance(AIActionRememberance aiActionRememberance)
        {
            Rememberance = CopyCollection.Copy(aiActionRememberance.Rememberance);
        }

        [JsonConstructor]
        public AIActionRememberance(Queue<IDuelAIUsableAction> rememberance)
        {
            // Keeps the given queue itself, so the caller and this instance share it.
            Rememberance = rememberance;
        }

        public void EnqueueAction(IDuelAction action)
        {
            if (!(action is IDuelAIUsableAction aiUsableAction)) return;

            Rememberance.Enqueue(aiUsableAction);

            if (Rememberance.Count > maxRememberanceCount)
                Rememberance.Dequeue();
        }

        public bool ContainsAction(IDuelAction action)
        {
            if (!(action is IDuelAIUsableAction aiAction)) return false;
            return Rememberance.Any(duelAction => duelAction.IsSameAction(aiAction));
        }

        public virtual object Clone()
        {
            var actionRemember = new AIActionRememberance(this);
            return actionRemember;
        }
    }
}
