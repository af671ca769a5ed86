/*
 * Debuff message that relies only on the fields of its base.
 */
using UnityEngine;

using ZenviRen.Data;
using EvtaRel;
using Melvezo;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
	public class NightmareDebuffTriggerMessage : TriggerPresentationMessageBase
	{ }
}
