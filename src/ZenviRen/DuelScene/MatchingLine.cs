/*
 * Draws one highlight line across a row of battlefield slots, then hands itself back to a shared
 * pool when it is no longer needed. SetLine fits the line to the first and last slot and sets its
 * visual state from a LineState value. Despawn clears the slot list, hides the object and pushes
 * it onto MatchingLineModule's Pool stack so it can be used again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvtaRel;
using Melvezo;
using ZenviRen.Sound;
using ZenviRen.UI;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class MatchingLine : MonoBehaviour
    {
        private List<SlotEnum> slots;
        private RectTransform actualLine;
        private StatusSelector statusSelector;

        public bool ReservedDespawn { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            statusSelector = GetComponent<StatusSelector>();
            // The prefab needs a child named Slot_MatchingLine. Its height is what gets stretched
            // to the line length.
            actualLine = base.transform.Find("Slot_MatchingLine").GetComponent<RectTransform>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<SlotEnum> GetSlots()
        {
            return slots;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatchingLine SetLine(List<SlotEnum> line, BattlefieldModule battlefield, MatchingLineModule.LineState state)
        {
            slots = line;
            SlotEnum firstSlot = line[0];
            RectTransform firstSlotRect = battlefield.GetSlot(firstSlot).GetComponent<RectTransform>();
            SlotEnum lastSlot = line.LastElement();
            RectTransform lastSlotRect = battlefield.GetSlot(lastSlot).GetComponent<RectTransform>();
            // The line is centred halfway between the two end slots.
            Vector2 anchoredPosition = (firstSlotRect.anchoredPosition + lastSlotRect.anchoredPosition) / 2f;
            Vector2 normalized = (firstSlotRect.anchoredPosition - lastSlotRect.anchoredPosition).normalized;
            // Atan2 gives the direction from the last slot to the first. Adding 90 degrees turns
            // the object's local up axis onto that direction, since the line is stretched along
            // its height.
            float angle = Mathf.Atan2(normalized.y, normalized.x) * 180f / (float)Math.PI + 90f;
            // The length grows past the end slots by an amount that gets smaller as slots are
            // added. For example, 3 slots 200 units apart give 200 * (1.3 + 2/2) = 460, and the
            // sizeDelta height becomes 46000.
            float lineLength = Vector2.Distance(firstSlotRect.anchoredPosition, lastSlotRect.anchoredPosition) * (1.3f + 2f / (float)(line.Count - 1));
            actualLine.sizeDelta = new Vector2(actualLine.rect.width, lineLength * 100f);
            GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
            base.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
            statusSelector.Set(state.ToString());
            // A reused line may have been marked for despawn earlier, so the flag is cleared on
            // every setup.
            ReservedDespawn = false;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Despawn()
        {
            MatchingLineModule matchingLineModule = GameSystem.FindModule<MatchingLineModule>();
            Stack<MatchingLine> stack = matchingLineModule.Pool;
            // A fresh empty list replaces the slot list, so the pooled line no longer reports its
            // old slots.
            slots = new List<SlotEnum>();
            base.gameObject.SetActive(false);
            stack.Push(this);
            SoundModule.PlaySoundGroup("Bf_Stage_3Line_cancel");
        }
    }
}
