/*
 * A data-only message that holds the attacking slot and the presentation data for a leader attack.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class CorvusCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
    }
}
