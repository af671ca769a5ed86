/*
 * Movement message that adds a destination slot and an intermediate slot to its base.
 */
using EvtaRel;
using ZenviRen.Data;
using Melvezo;
using UnityEngine;
using DG.Tweening;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class VisionMoveTriggerMessage : TriggerPresentationMessageBase
	{
        public Slot To;
        public Slot InterSlot;

	}
}
