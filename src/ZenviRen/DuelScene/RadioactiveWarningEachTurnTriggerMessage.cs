/*
 * Per-turn warning message that adds no fields to its base.
 */
using UnityEngine;
using ZenviRen.Data;
using EvtaRel;
using Melvezo;
using DG.Tweening;


namespace ZenviRen.DuelScene
{
	public class RadioactiveWarningEachTurnTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
