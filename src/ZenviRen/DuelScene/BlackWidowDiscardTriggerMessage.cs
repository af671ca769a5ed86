/*
 * Carries the card transforms that a discard presentation acts on, and a flag saying which player
 * they come from.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenviRen.Data;
using EvtaRel;
using Melvezo;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
	public class BlackWidowDiscardTriggerMessage : TriggerPresentationMessageBase
	{
		public List<Transform> TargetCards;
		public bool IsFromMyPlayer;
	}
}
