/*
 * Exhausts a character. On add it sets the move, attack and match flags, plus the counterattack
 * flag unless the battle config allows counterattacks. It turns on gradient 3 and, unless a duel
 * flag or config disables it, halves HP and attack. HpReduce and AtkReduce are written on add and
 * read on remove, so removal gives back exactly what was taken rather than recomputing from
 * current stats. ProcessRecoverCondition only turns gradient 3 back on.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
	using EvtaRel.Duel.Execution;
	
	
	public class ExhaustCondition : Condition
	{
		
		/// <summary>
		/// Set in ProcessAddCondition and read in ProcessRemoveCondition. It is JSON-serialized and
		/// cloned, so the amount survives between the two calls. It stays 0 when stat reduction is
		/// disabled.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public int HpReduce;
		
		[Newtonsoft.Json.JsonProperty]
		public int AtkReduce;
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ExhaustCondition(int sourceCardId, int conditionId, int? duration) : 
				base(sourceCardId, conditionId, duration)
		{
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.List<EvtaRel.Duel.Execution.IExecution> ProcessAddCondition(Duel duel, int id)
		{
			System.Collections.Generic.List<EvtaRel.Duel.Execution.IExecution> executions = new System.Collections.Generic.List<EvtaRel.Duel.Execution.IExecution>();
			
			executions.Add(new EvtaRel.Duel.Execution.SetCharacterFlag(id, EvtaRel.Duel.CharacterFlag.CanNotMove, true));
			executions.Add(new EvtaRel.Duel.Execution.SetCharacterFlag(id, EvtaRel.Duel.CharacterFlag.CanNotAttack, true));
			// Removal tests the same config value to decide whether to clear this flag.
			if (duel.BattleConfig.ExhaustCanCounterAttack == false)
			{
				executions.Add(new EvtaRel.Duel.Execution.SetCharacterFlag(id, EvtaRel.Duel.CharacterFlag.CanNotCounterAttack, true));
			}
			executions.Add(new EvtaRel.Duel.Execution.SetCharacterFlag(id, EvtaRel.Duel.CharacterFlag.CanNotMatch, true));
			// Turned off on remove only while HP is above zero, and turned on again by
			// ProcessRecoverCondition.
			executions.Add(new EvtaRel.Duel.Execution.SetCharacterGradientParallel(id, 3, true));
			
			if (duel.HasFlag(DuelFlag.DisableExhaustReduceStat) == false
				&& duel.BattleConfig.ExhaustNotReduceStat == false)
			{
				Character character = duel.Battlefield.FindCharacter(id);
				int original_hp = character.GetHp();
				int original_attack = character.GetAttack();
				// Integer division rounds down. HP 7 gives HpReduce 3, leaving HP 4. Attack 5
				// gives AtkReduce 2, leaving 3. HP 1 gives no reduction.
				this.HpReduce = original_hp / 2;
				this.AtkReduce = original_attack / 2;

				// Both the per-stat enhance executions and one combined
				// EnhanceAttackAndHpExecution carry the same negated amounts.
				executions.AddRange(EvtaRel.Duel.DuelCalculator.CreateHpEnhanceExecutions(duel, id, -this.HpReduce, false));
				executions.AddRange(EvtaRel.Duel.DuelCalculator.CreateAttackEnhanceExecutions(duel, id, -this.AtkReduce, false));
				executions.Add(new EvtaRel.Duel.Execution.EnhanceAttackAndHpExecution(id, -this.AtkReduce, -this.HpReduce));
			}
			
			executions.Add(new EvtaRel.Duel.Execution.SetSlotCharacterChanged(id));
			return executions;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.List<EvtaRel.Duel.Execution.IExecution> ProcessRemoveCondition(Duel duel, int id)
		{
			System.Collections.Generic.List<EvtaRel.Duel.Execution.IExecution> executions = new System.Collections.Generic.List<EvtaRel.Duel.Execution.IExecution>();
			
			// The flags are cleared whatever the character's HP, before the HP check below.
			executions.Add(new EvtaRel.Duel.Execution.SetCharacterFlag(id, EvtaRel.Duel.CharacterFlag.CanNotMove, false));
			executions.Add(new EvtaRel.Duel.Execution.SetCharacterFlag(id, EvtaRel.Duel.CharacterFlag.CanNotAttack, false));
			if (duel.BattleConfig.ExhaustCanCounterAttack == false)
			{
				executions.Add(new EvtaRel.Duel.Execution.SetCharacterFlag(id, EvtaRel.Duel.CharacterFlag.CanNotCounterAttack, false));
			}
			executions.Add(new EvtaRel.Duel.Execution.SetCharacterFlag(id, EvtaRel.Duel.CharacterFlag.CanNotMatch, false));

			Character character = duel.Battlefield.FindCharacter(id);
			// At HP 0 or below, the gradient stays on and no stats are given back.
			if (character.GetHp() > 0)
			{
				executions.Add(new EvtaRel.Duel.Execution.SetCharacterGradientParallel(id, 3, false));
				
				// The stored amounts are added back, not half of the current stats. With the
				// earlier example, HP 4 gets +3 and returns to 7. Because the flag and config are
				// tested again here, a change between add and remove decides whether anything is
				// restored.
				if (duel.HasFlag(DuelFlag.DisableExhaustReduceStat) == false
					&& duel.BattleConfig.ExhaustNotReduceStat == false)
				{
					executions.AddRange(EvtaRel.Duel.DuelCalculator.CreateHpEnhanceExecutions(duel, id, this.HpReduce, false));
					executions.AddRange(EvtaRel.Duel.DuelCalculator.CreateAttackEnhanceExecutions(duel, id, this.AtkReduce, false));
					executions.Add(new EvtaRel.Duel.Execution.EnhanceAttackAndHpExecution(id, this.AtkReduce, this.HpReduce));
				}
			}
			// Queued last on every path, as on add.
			executions.Add(new EvtaRel.Duel.Execution.SetSlotCharacterChanged(id));
			return executions;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.List<EvtaRel.Duel.Execution.IExecution> ProcessRecoverCondition(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();
			// No flags or stats are touched here; only gradient 3 is turned back on.
			executions.Add(new SetCharacterGradientParallel(id, 3, true));
			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			ExhaustCondition c = new ExhaustCondition(this.SourceCardId, this.ConditionId, this.Duration);
			// The stored reductions and ElapsedTurn are copied so that removing the clone restores
			// the same amounts on the same schedule.
			c.HpReduce = this.HpReduce;
			c.AtkReduce = this.AtkReduce;
			c.ElapsedTurn = this.ElapsedTurn;
			return c;
		}
	}
}
