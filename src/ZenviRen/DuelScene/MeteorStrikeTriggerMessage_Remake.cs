/*
 * Meteor strike message with no fields beyond those of its base.
 */
using EvtaRel;
using Melvezo;
using ZenviRen.Data;
using DG.Tweening;


namespace ZenviRen.DuelScene
{
	public class MeteorStrikeTriggerMessage_Remake : TriggerPresentationMessageBase
	{
	}
}
