/*
 * Silence message that adds the ID of the condition it shows.
 */
using EvtaRel;

using Melvezo;
using UnityEngine;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
	public class SilenceCharacterTriggerMessage : TriggerPresentationMessageBase
	{
		public int ConditionID;
	}
}
