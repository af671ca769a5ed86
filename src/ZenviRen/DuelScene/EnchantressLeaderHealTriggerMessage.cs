/*
 * Heal message whose targets are leaders rather than slots, held in LeaderTargets.
 */
using UnityEngine;

using ZenviRen.Data;
using EvtaRel;
using Melvezo;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
	public class EnchantressLeaderHealTriggerMessage : TriggerPresentationMessageBase
	{
        public System.Collections.Generic.List<Leader> LeaderTargets;
 }
}
