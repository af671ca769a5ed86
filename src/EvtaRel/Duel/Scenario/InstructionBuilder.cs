/*
 * Collects actions and optional Step, Turn, PlayerNo and Phase filters for one Instruction.
 * Dispose, as at the end of a using block, turns each filter that has a value into a condition and
 * then adds the instruction to the scenario. The other methods forward to the wrapped instruction.
 */
using System;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Scenario.Condition;

namespace EvtaRel.Duel.Scenario
{
    public class InstructionBuilder : IDisposable
    {
        public int? Step = null;
        public int? Turn = null;
        public PlayerNo? PlayerNo = null;
        public Phase? Phase = null;

        private Scenario scenario;
        private Instruction instruction;

        public void Dispose()
        {
            // Filter conditions are appended after any added through AddCondition, in the order
            // side, turn, step, phase. For example, PlayerNo plus Turn 3 yields IsTurnSide
            // followed by IsTurn.
            if (PlayerNo.HasValue) instruction.AddCondition(new IsTurnSide { PlayerNo = PlayerNo.Value });
            if (Turn.HasValue) instruction.AddCondition(new IsTurn { Turn = Turn.Value });
            if (Step.HasValue) instruction.AddCondition(new IsStep { Step = Step.Value });
            if (Phase.HasValue) instruction.AddCondition(new IsPhase { Phase = Phase.Value });

            // Each call to Dispose appends the filter conditions again and adds the same
            // instruction once more.
            scenario.Add(instruction);
        }

        public void AddCondition(params ICondition[] conditions)
        {
            instruction.AddCondition(conditions);
        }

        public void AddAction(params IDuelAction[] actions)
        {
            instruction.AddAction(actions);
        }

        public void PlayCutscene(string dialogueKey, params string[] parameters)
        {
            instruction.PlayCutscene(dialogueKey, parameters);
        }
        public void PlayCutsceneNow(string dialogueKey, params string[] parameters)
        {
            instruction.PlayCutsceneNow(dialogueKey, parameters);
        }

        public void SetDuelFlagsOn(params DuelFlag[] flags)
        {
            instruction.SetDuelFlagsOn(flags);
        }

        public void SetDuelFlagsOff(params DuelFlag[] flags)
        {
            instruction.SetDuelFlagsOff(flags);
        }

        public void AddEndPhase()
        {
            // Uses the builder's nullable Phase and PlayerNo rather than the instruction's. When
            // either is unset, GetValueOrDefault yields the enum's zero value, so an unset Phase
            // adds an end action only if that zero value is MainPhase or DrawPhase.
            switch (Phase.GetValueOrDefault())
            {
                case global::EvtaRel.Phase.MainPhase:
                    instruction.AddAction(new DuelActionEndMainPhase(PlayerNo.GetValueOrDefault()));
                    break;
                case global::EvtaRel.Phase.DrawPhase:
                    instruction.AddAction(new DuelActionEndDrawPhase(PlayerNo.GetValueOrDefault()));
                    break;
            }
        }
        
        /// <summary>
        /// Calling this with no argument stores int.MaxValue in Remains.
        /// </summary>
        public void SetPlayCount(int count = int.MaxValue)
        {
            instruction.Remains = count;
        }
    }
}
