/*
 * Consumes the dropped cosmic cubes, plays the start effect and the transform message, and only
 * when a TransformCharacter is given, extends the timeline and merges a character transform shot.
 * Card names come from the duel's card descriptions, looked up by ID.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
	public class TonyStarkTransformTriggerShot : TriggerShotBase
	{
		public TonyStarkTransformTriggerShot(Duel duel, ZenviRen.Data.TriggerPresentationData trigger, Slot from, List<Slot> targets, List<DropCosmicCube> dropCosmics, TransformCharacter transformCharacter)
		{
			var timings = trigger.TriggerTiming;
			var shardCountTable = new EnumDictionary<SlotEnum, int>();
			foreach (var dropCube in dropCosmics)
			{
				// Each cube message is keyed directly by EffectStartTime, not by an offset added
				// to duration.
				messages.Add(timings["EffectStartTime"], new DropCosmicCubeMessage
				{
					SlotEnum = dropCube.SlotEnum,
					State = DropCosmicCube.CubeState.Consumed,
					ShardCount = dropCube.ShardCount,
					CreateImmediately = dropCube.CreateImmediately
				});
				// If two cubes share a SlotEnum, the later cube's count wins.
				shardCountTable[dropCube.SlotEnum] = dropCube.ShardCount;
			}

			messages.Add(duration, new TriggerStartEffect
			{
				Trigger = trigger,
				From = from
			});

			bool isTransform = transformCharacter != null;
			messages.Add(duration, new TonyStarkTransformTriggerMessage
			{
				From = from,
				Trigger = trigger,
				Targets = targets,
				IsTransform = isTransform,
				SlotShardCount = shardCountTable,
				OriginName = !isTransform ? string.Empty : duel.FindCardDesc(transformCharacter.TargetCharacterId).Name,
				TargetName = !isTransform ? string.Empty : duel.FindCardDesc(transformCharacter.TransformCardId).Name
			}); ;

			if (!isTransform)
			{
				// Without a transform, the shot ends after GetResourceDuration and no transform
				// shot is merged.
				this.duration += timings["GetResourceDuration"];
				return;
			}

			this.duration += timings["TransformStartTime"] + trigger.TriggerTiming["TransformDuration"];

			var transformedCard = duel.FindCardDesc(transformCharacter.TransformCardId);
			var tfShot = new TransformCharacterTriggerShot(from, transformedCard, transformCharacter.Attack, transformCharacter.ModifeidAttack, transformCharacter.Hp, transformCharacter.ModifeidHp);
			// Merge receives the end time after TransformDuration, and its result becomes the
			// shot's new duration.
			this.duration = this.Merge(tfShot, this.duration);
		}
	}
}
