/*
 * A data-only message that holds the attacking slot, the presentation data and a target position
 * for a combat effect.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class CaptainGalleniaCombatMessage : PresentationMessageBase
    {
        public Slot From;

		public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
}
