/*
 * Builds a gravity-mine shot that merges inner executions into its own timeline. The start effect
 * and GravityMineMessage go out together. After the mine's rise, SwapCharacter executions are
 * merged first. The shot then waits out the drop and merges every other execution. Swaps are taken
 * out of the caller's innerExecutions list, so afterwards the caller holds only the rest.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
	public class GravityMineMessage : TriggerPresentationMessageBase
	{
		public float StartDelay;
		public float FloatDuration;
		public float StayDuration;
		public float UpDuration;
		public float DownDuration;
		public Ease FloatEasing;
		public Ease StayEasing;
		public Ease UpEasing;
		public Ease DownEasing;
	}
	
	public class RocketRaccoonShot : UnrolledShotBase
	{
		public RocketRaccoonShot(Duel duel, TriggerPresentationData trigger,
			Slot from, List<Slot> targets, List<IExecution> innerExecutions)
		{
			Dictionary<string, float> timing = trigger.TriggerTiming;
			Dictionary<string, Ease> easing = trigger.TriggerEasing; 
			
			// All four durations and easings are copied from the trigger. A missing key in either
			// dictionary throws KeyNotFoundException.
			GravityMineMessage message = new GravityMineMessage
			{
				From = from,
				Trigger = trigger,
				Targets = targets,
				StayDuration = timing["StayDuration"],
				FloatDuration = timing["FloatDuration"],
				UpDuration = timing["UpDuration"],
				DownDuration = timing["DownDuration"],
				StartDelay = timing["StartDelay"],
				FloatEasing = easing["FloatEasing"],
				StayEasing = easing["StayEasing"],
				UpEasing = easing["UpEasing"],
				DownEasing = easing["DownEasing"],
			};

			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
				HitBlinkList = targets
			});

			this.messages.Add(this.duration, message);

			// Everything except DownDuration is counted here, so swaps start while the mine is
			// still up. StartDelay 0.2, Float 0.5, Stay 0.3 and Up 0.2 put them at 1.2.
			this.duration += timing["StartDelay"] + timing["FloatDuration"] +
			                 timing["StayDuration"] + timing["UpDuration"];

			List<IExecution> removeList = new List<IExecution>();
			
			foreach (var innerExecution in innerExecutions)
			{
				// Each swap is merged at the running duration, which is passed by reference, so
				// the time it leaves behind is where the next one starts.
				if (innerExecution is SwapCharacter)
				{
					this.MakeShotAndMerge(innerExecution, duel, ref this.duration);
					
					removeList.Add(innerExecution);
				}
			}

			// Removal happens after the loop because changing a List during foreach throws
			// InvalidOperationException.
			foreach (var removeTarget in removeList)
			{
				innerExecutions.Remove(removeTarget);
			}

			this.duration += timing["DownDuration"] + 1.0f; // Animator`s time
			
			// The remaining executions begin after the drop plus one more second. With
			// DownDuration 0.4, that is 1.4 past wherever the swaps ended.
			foreach (var innerExecution in innerExecutions)
			{
				this.MakeShotAndMerge(innerExecution, duel, ref this.duration);
			}
		}
	}
}
