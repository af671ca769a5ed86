/*
 * Plays Vision's move. The constructor copies timings and easings from trigger data and passes
 * VisionMoveAction to AddMove as the custom move. That method reads those dictionaries later to
 * build the DOTween sequence.
 */
using System.Collections.Generic;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class VisionMoveCharacterShot : MoveCharacterShotBase
	{
		/// <summary>
		/// Both fields stay null when the trigger data is missing; VisionMoveAction is then never
		/// handed to AddMove.
		/// </summary>
		private Dictionary<string, float> timing;
		private Dictionary<string, Ease> easing;

		/// <summary>
		/// With Vision's trigger data ("Vision") the move floats over the middle slot and the move
		/// lasts its timing; without it the plain move is played.
		/// </summary>
		public VisionMoveCharacterShot(EvtaRel.Duel.Execution.MoveCharacter exec, EvtaRel.Duel.Duel duel, Slot startSlot, Slot targetSlot, Slot middleSlot)
		{
			var trigger = ZenviRen.Data.DB.CardDataRepository.GetTriggerPresentationData("Vision");
			if (trigger == null)
			{
				AddMove(duel, exec.CardID, exec.StartSlotEnum, exec.TargetSlotEnum, exec.IsMessaging, exec.GetResourceCount);
				return;
			}

			timing = trigger.TriggerTiming;
			easing = trigger.TriggerEasing;
			messages.Add(duration, new VisionMoveTriggerMessage { Trigger = trigger, From = startSlot, To = targetSlot, InterSlot = middleSlot });
			AddMove(duel, exec.CardID, exec.StartSlotEnum, exec.TargetSlotEnum, exec.IsMessaging, exec.GetResourceCount, VisionMoveAction);
			// Because a move action is passed, AddMove adds no swap time. The step lasts the four
			// timing entries summed, e.g. 0.3+0.2+0.1+0.2 = 0.8.
			duration += timing["MoveDuration"] + timing["FloatingDuration"] + timing["FloatingHoldDelay"] + timing["ReturnDuration"];
		}
		
		public Tween VisionMoveAction(Character character, Vector3 position)
		{
			var sequence = DOTween.Sequence();
			var pos = new Vector2(position.x, position.z);
			sequence.Append(character.transform.DOMoveXZ(pos, timing["MoveDuration"], false).SetEase(easing["MoveEasing"]));
			sequence.AppendCallbackFix(()=>character.BounceUp(timing["FloatingDuration"], timing["FloatingDistance"], easing["FloatingEase"]));
			// Each BounceUp is only a callback, so the intervals after it reserve its time: float
			// plus hold, then the return. The total matches the constructor's sum.
			sequence.AppendIntervalFix(timing["FloatingDuration"] + timing["FloatingHoldDelay"]);
			// The return bounce passes the negated FloatingDistance.
			sequence.AppendCallbackFix(()=>character.BounceUp(timing["ReturnDuration"], -timing["FloatingDistance"], easing["ReturnEase"]));
			sequence.AppendIntervalFix(timing["ReturnDuration"]);
			return sequence;
		}
	}
}
