/*
 * Runs view callbacks when a duel condition is removed. `ConditionPresentationModule` keeps three
 * two-key tables of callbacks: one for conditions on characters, one for conditions on slots, and
 * one keyed by source and target card for UI effects. Registering adds a callback only if its key
 * pair is free. Removing invokes the stored callback and then drops the entry.
 * `RemoveConditionPresentationMessage` carries a `ConditionTriggerExecution` whose targets are
 * played through the character or slot tables, while the UI table is cleared only by explicit
 * calls. The static `ConditionPresentation` class forwards to the module, looking it up through
 * `GameSystem.FindModule` on every call.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class RemoveConditionPresentationMessage : PresentationMessageBase
    {
        public ConditionTriggerExecution ConditionTriggerExecution;
    }

    public class ConditionPresentationModule : Module
    {
        readonly Dictionary<int/* ConditionID */, int/* Target CardID */, Action> onRemovecharacterCondition = new Dictionary<int, int, Action>();
        readonly Dictionary<int/* ConditionID */, SlotEnum/* Target Slot */, Action> onRemoveSlotCondition = new Dictionary<int, SlotEnum, Action>();
        /// <summary>
        /// Keyed by source card rather than condition ID; the message handler never touches this
        /// table.
        /// </summary>
        readonly Dictionary<int/* Source CardID */, int/* Target CardID */, Action> uiCondition = new Dictionary<int, int, Action>();


        public void SetOnRemoveCharacterCondition(int conditionID, int characterID, Action onRemove)
        {
            Set(conditionID, characterID, onRemove, onRemovecharacterCondition);
        }
        
        public void SetOnRemoveSlotCondition(int conditionID, SlotEnum slotEnum, Action onRemove)
        {
            Set(conditionID, slotEnum, onRemove, onRemoveSlotCondition);
        }
        public void SetOnRemoveUiCondition(int sourceCardID, int targetCardID, Action onRemove)
        {
            Set(sourceCardID, targetCardID, onRemove, uiCondition);
        }

        public void PlayRemoveConditionAction(int conditionID, TargetInfo targetInfo)
        {
            // Character targets are matched by `CharacterId` and slot targets by `SlotEnum`; any
            // other target type runs nothing.
            switch (targetInfo.TargetType)
            {
                case TargetInfo.Type.Character: Unset(conditionID, targetInfo.CharacterId.Value, onRemovecharacterCondition); break;
                case TargetInfo.Type.Slot: Unset(conditionID, targetInfo.SlotEnum.Value, onRemoveSlotCondition); break;
                default: break;
            }
        }

        public void PlayRemoveUiConditionAction(int sourceCardID, int targetCardID)
        {
            Unset(sourceCardID, targetCardID, uiCondition);
        }

        private void Set<TKey1, TKey2>(TKey1 key1, TKey2 key2, Action onRemove, Dictionary<TKey1, TKey2, Action> dictionary)
        {
            // On a duplicate key pair the earlier callback is kept and the new one is dropped
            // without notice.
            if (dictionary.Contains(key1, key2))
            {
                return;
            }

            dictionary.Add(key1, key2, onRemove);
        }

        private void Unset<TKey1, TKey2>(TKey1 key1, TKey2 key2, Dictionary<TKey1, TKey2, Action> dictionary)
        {
            // If the pair was never registered or was already removed, `onRemove` stays null and
            // nothing runs, so a repeated removal does nothing.
            dictionary.TryGetValue(key1, key2, out var onRemove);
            if (onRemove != null)
            {
                // The callback runs before the entry is removed; if it throws, the entry remains
                // registered.
                onRemove.Invoke();
                dictionary.Remove(key1, key2);
            }
        }

        public bool IsRegisteredCharacterCondition(int conditionID, int characterID)
        {
            return onRemovecharacterCondition.Contains(conditionID, characterID);
        }

        [Melvezo.Handler]
        void OnHandle(RemoveConditionPresentationMessage msg)
        {
            var execution = msg.ConditionTriggerExecution;
            // Each target of the execution is played separately, all under the execution's single
            // `ConditionId`.
            foreach (var target in execution.Targets)
            {
                PlayRemoveConditionAction(execution.ConditionId, target);
            }
        }
    }

    public static class ConditionPresentation
    {
        public static void SetOnRemoveCharacterCondition(int conditionID, int targetCardID, Action onDestroy)
        {
            // The module is looked up again on every call rather than cached.
            var module = GameSystem.FindModule<ConditionPresentationModule>();
            module.SetOnRemoveCharacterCondition(conditionID, targetCardID, onDestroy);
        }
        public static void SetOnRemoveSlotCondition(int conditionID, SlotEnum slotEnum, Action onDestroy)
        {
            var module = GameSystem.FindModule<ConditionPresentationModule>();
            module.SetOnRemoveSlotCondition(conditionID, slotEnum, onDestroy);
        }
        public static void SetOnRemoveUiCondition(int sourceCardID, int targetCardID, Action onDestroy)
        {
            var module = GameSystem.FindModule<ConditionPresentationModule>();
            module.SetOnRemoveUiCondition(sourceCardID, targetCardID, onDestroy);
        }

        public static void PlayRemoveUiConditionAction(int sourceCardID, int targetCardID)
        {
            var module = GameSystem.FindModule<ConditionPresentationModule>();
            module.PlayRemoveUiConditionAction(sourceCardID, targetCardID);
        }

        public static bool IsRegisteredCharacterCondition(int conditionID, int targetCardID)
        {
            // Checks only the character table, not the slot or UI tables.
            var module = GameSystem.FindModule<ConditionPresentationModule>();
            return module.IsRegisteredCharacterCondition(conditionID, targetCardID);
        }
    }
}
