/*
 * A data-only message that holds the source and destination slots, the presentation data and the
 * defender's target data.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class ThorCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Slot To;

		public CombatPresentationData Data;
		public CombatTargetData Defender;
    }
}
