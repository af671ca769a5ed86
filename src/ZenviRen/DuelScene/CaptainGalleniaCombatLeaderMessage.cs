/*
 * A data-only message that carries the attacking slot, the presentation data and the target
 * position for a leader effect.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class CaptainGalleniaCombatLeaderMessage : PresentationMessageBase
	{
        public Slot From;

		public CombatPresentationData Data;
		public Vector3 TargetPosition;
	}
}
