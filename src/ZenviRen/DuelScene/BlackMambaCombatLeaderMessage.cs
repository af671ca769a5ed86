/*
 * A data-only message that carries the attacking slot, a leader, the presentation data and a
 * target position for a leader effect.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class BlackMambaCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;

	    public CombatPresentationData Data;
	    public Vector3 TargetPosition;
    }
}
