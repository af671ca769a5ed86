using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class SpiderManBindCardTriggerShot : TriggerShotBase
	{
		/// <summary>
		/// Binds the hand card shown at cardTransform; the shot lasts the trigger's time.
		/// </summary>
		public SpiderManBindCardTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Transform cardTransform, int sourceCardId, int targetCardId) : base(trigger)
		{
			messages.Add(duration, new SpiderManBindCardTriggerMessage { Trigger = trigger, CardTransform = cardTransform, SourceCardID = sourceCardId, TargetCardID = targetCardId });
			duration += trigger.Duration;
		}
	}
}
