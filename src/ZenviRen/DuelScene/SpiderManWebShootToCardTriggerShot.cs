using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
	public class SpiderManWebShootToCardTriggerShot : TriggerShotBase
	{
		/// <summary>
		/// The trigger start, for the trigger's time; the target card is not read.
		/// </summary>
		public SpiderManWebShootToCardTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, UnityEngine.Transform target) : base(trigger)
		{
			messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
			duration += trigger.Duration;
		}
	}
}
