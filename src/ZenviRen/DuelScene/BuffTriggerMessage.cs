/*
 * Buff message that adds nothing to its base; its From, Trigger and Targets fields are enough.
 */
using UnityEngine;

using ZenviRen.Data;
using EvtaRel;
using Melvezo;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
	public class BuffTriggerMessage : TriggerPresentationMessageBase
	{ }
}
