/*
 * A data-only message that carries the attacker's full target data, a target position and the
 * presentation data.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class SpiderWebCombatLeaderMessage : PresentationMessageBase
    {
        public CombatTargetData Attacker;
        public Vector3 TargetPosition;
		public CombatPresentationData Data;
    }
}
