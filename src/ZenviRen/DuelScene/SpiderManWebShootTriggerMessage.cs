/*
 * Adds the transform of the card the web is shot at.
 */
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class SpiderManWebShootTriggerMessage : TriggerPresentationMessageBase
	{
		public Transform TargetTransform;
	}
}
