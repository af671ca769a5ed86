using System;
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class SlotPresentationAroundCharacterHandler : DynamicHandlerBase
    {
        private BattlefieldModule battlefieldModule;
        /// <summary>
        /// Offsets for a 3x3 neighbourhood around the character's slot.
        /// </summary>
        private readonly List<int> indexList = new List<int>() { -1, 0, 1 };
        private int targetCardID;
        private EnumDictionary<SlotEnum, GameObject> currentAroundSlots;
        private readonly Func<Slot, GameObject> onEffectPlay;
        private readonly Action<GameObject> onEffectRemove;

        public SlotPresentationAroundCharacterHandler(int targetCardID, Func<Slot, GameObject> onEffectPlay,
            Action<GameObject> onEffectRemove)
        {
            currentAroundSlots = new EnumDictionary<SlotEnum, GameObject>();
            battlefieldModule = GameSystem.FindModule<BattlefieldModule>();
            this.targetCardID = targetCardID;
            this.onEffectPlay = onEffectPlay;
            this.onEffectRemove = onEffectRemove;

            UpdateArea();
        }

        [Handler]
        private void OnHandle(OnMoveCompleteMessage msg)
        {
            if (msg.CardID != targetCardID) return;

            // Waits for the swap animation to finish before recomputing, so effects move after the
            // character visually arrives.
            DOVirtualEx.DelayedCallFix(PresentationDataRepository.Data.Character.CharacterSwapDuration,
                UpdateArea, false);
        }

        [Handler]
        private void OnHandle(RemoveCharacterMessage msg)
        {
            if (msg.CardID == targetCardID)
            {
                Destroy();
            }
        }

        /// <summary>
        /// Removes every effect still shown, so no slot effect outlives the handler.
        /// </summary>
        public override void OnDestroy()
        {
            foreach (var slotEnum in currentAroundSlots.Keys)
            {
                onEffectRemove(currentAroundSlots[slotEnum]);
            }
        }

        /// <summary>
        /// Diffs the wanted slots against those shown: new slots get an effect, slots no longer
        /// near the character lose theirs, and slots in both keep their existing effect.
        /// </summary>
        private void UpdateArea()
        {
            var currentTargets = GatherAroundSlots();

            foreach (var target in currentTargets.Keys)
            {
                if (!currentAroundSlots.ContainsKey(target))
                {
                    var slot = battlefieldModule.GetSlot(target);
                    currentAroundSlots[target] = onEffectPlay(slot);
                }
            }

            // Removals are collected first because the dictionary cannot change while its keys are
            // enumerated.
            var removedTargets = new List<SlotEnum>();

            foreach (var current in currentAroundSlots.Keys)
            {
                if (!currentTargets.ContainsKey(current))
                {
                    onEffectRemove(currentAroundSlots[current]);
                    removedTargets.Add(current);
                }
            }

            foreach (var removedTarget in removedTargets)
            {
                currentAroundSlots.Remove(removedTarget);
            }
        }

        /// <summary>
        /// Only the keys matter; values stay null. The character's own slot is included, plus up to
        /// eight neighbours, and offsets that yield no slot are skipped, so edge slots give fewer
        /// entries.
        /// </summary>
        private EnumDictionary<SlotEnum, Slot> GatherAroundSlots()
        {
            var baseSlot = battlefieldModule.GetSlot(targetCardID);

            var gatheredDict = new EnumDictionary<SlotEnum, Slot>();

            gatheredDict[baseSlot.SlotEnum] = null;

            foreach (var indexX in indexList)
            {
                foreach (var indexY in indexList)
                {
                    // The centre is already added as the base slot.
                    if (indexX == 0 && indexY == 0) continue;

                    var relativeSlot = battlefieldModule.GetRelativeSlot(baseSlot, indexY, indexX, false);

                    if (relativeSlot == null) continue;

                    gatheredDict[relativeSlot.SlotEnum] = null;
                }
            }

            return gatheredDict;
        }
    }
}
