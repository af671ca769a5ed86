/*
 * A data-only message that holds the attacking slot and the presentation data for a start shake.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class HulkCombatStartShakeMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
    }
}
