/*
 * Carries the bound card's transform, the trigger data, and the source and target card ids.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class SpiderManBindCardTriggerMessage : PresentationMessageBase
	{
		public Transform CardTransform;
		public TriggerPresentationData Trigger;
		public int SourceCardID;
		public int TargetCardID;
	}
}
