/*
 * Turns trigger actions into lists of IExecution objects for the caller to run: attack and HP
 * changes, control swaps, damage, absorption, resource transfers, forced moves, knock-outs and
 * recruiting. Each public method reads integer settings from the string dictionary under ParamType
 * names and inspects the current duel. Methods that add conditions reserve an id with
 * duel.GetNextConditionId and put a RegisterConditionId ahead of the executions that set the
 * condition. ForcePincerAttack and MoveToRandomEmptySlot work on a cloned Duel, so each step sees
 * the result of the step before it while the real duel stays as it was.
 */
namespace EvtaRel.Duel
{
    using EvtaRel.Data;
    using EvtaRel.Duel.Execution;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public static partial class TriggerAction
    {
        /// <summary>
        /// Gives each targeted character to the opponent of its current controller. Any
        /// ControlCondition it already has is removed before the new one is set. Targets without a
        /// CharacterId are skipped. A missing Duration key leaves the duration null, but a present
        /// non-integer value makes int.Parse throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> SwapController(Duel duel, List<TargetInfo> targets, int id, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int? duration = null;
            if (parameters.ContainsKey(ParamType.Duration.ToString()))
            {
                duration = int.Parse(parameters[ParamType.Duration.ToString()]);
            }
            foreach (TargetInfo info in targets)
            {
                if (info.CharacterId != null)
                {
                    // The controller is read from the duel before any returned execution runs, so
                    // every target is flipped relative to its state when the list was built.
                    PlayerNo oppositePlayerNo = duel.FindCardDesc(info.CharacterId.Value).Controller.GetOppositePlayerNo();
                    // Each character gets its own condition id, and it is registered before the
                    // condition that carries it is set.
                    int nextConditionId = duel.GetNextConditionId();
                    executions.Add(new RegisterConditionId(nextConditionId));
                    ControlCondition condition = new ControlCondition(id, nextConditionId, duration, oppositePlayerNo);
                    List<Condition> conditionList = duel.Battlefield.FindCharacter(info.CharacterId.Value).GetConditionList();
                    // The list is only read here, because the removals happen later when the
                    // executions run.
                    foreach (Condition oldCondition in conditionList)
                    {
                        if (oldCondition is ControlCondition)
                        {
                            executions.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, info.CharacterId.Value, oldCondition));
                        }
                    }
                    executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, info.CharacterId.Value, condition));
                }
            }
            return executions;
        }

        /// <summary>
        /// Ratio is read once and applied to every target. Unlike SwapController, a target without
        /// a CharacterId makes .Value throw InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> SetCharacterHpByRatio(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int ratio = int.Parse(parameters[ParamType.HpRatio.ToString()]);
            foreach (TargetInfo info in targets)
            {
                executions.AddRange(TriggerHelper.SetCharacterCurrentHpByRatio(duel, info.CharacterId.Value, ratio));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> DamageRandomHpByRatio(Duel duel, int id, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            // The bounds are stored on the RandomRatioDamage instance, and its GetDamage method is
            // handed to ProcessDamageTrigger as the damage source. The RamdomMinRatio key is used
            // as spelled.
            RandomRatioDamage damage = new RandomRatioDamage();
            List<IExecution> executions = new List<IExecution>();
            damage.minRatio = int.Parse(parameters[ParamType.RamdomMinRatio.ToString()]);
            damage.maxRatio = int.Parse(parameters[ParamType.RandomMaxRatio.ToString()]);
            executions.AddRange(TriggerHelper.ProcessDamageTrigger(duel, id, targets, damage.GetDamage));
            return executions;
        }

        /// <summary>
        /// Both ratios are percentages of the current values, and each stat is lowered to the kept
        /// part. For example, HP 8 with HpRatio 50 keeps 4, so hpLoss is 4 and the HP change is -4.
        /// A ratio of 100 gives a loss of 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> SetCharacterAttackAndHpByRatio(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int ratio = int.Parse(parameters[ParamType.HpRatio.ToString()]);
            int attackRatio = int.Parse(parameters[ParamType.AttackRatio.ToString()]);
            foreach (TargetInfo info in targets)
            {
                int cardId = info.CharacterId.Value;
                Character character = duel.Battlefield.FindCharacter(cardId);
                int hp = character.GetHp();
                int keptHp = DuelCalculator.MultiplyDecimal(hp, ratio / 100M);
                int hpLoss = hp - keptHp;
                int attack = character.GetAttack();
                int keptAttack = DuelCalculator.MultiplyDecimal(attack, attackRatio / 100M);
                int attackLoss = attack - keptAttack;
                // Separate HP and attack enhance executions are followed by one combined
                // EnhanceAttackAndHpExecution that carries the same two negative deltas.
                executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, cardId, -hpLoss, false));
                executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, cardId, -attackLoss, false));
                executions.Add(new EnhanceAttackAndHpExecution(cardId, -attackLoss, -hpLoss));
            }
            return executions;
        }

        /// <summary>
        /// Creates the mirror image first and then adds attack and HP enhancements to the same
        /// targets. The one parameters dictionary must therefore hold both AttackEnhance and
        /// HpEnhance. Both enhancements are built against the duel as it stands now.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> MirrorImageAndEnhanceStatus(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            executions.AddRange(TriggerHelper.CreateMirrorImage(duel, targets, sourceId, parameters, false));
            executions.AddRange(EnhanceAttack(duel, targets, sourceId, parameters));
            executions.AddRange(EnhanceHp(duel, targets, sourceId, parameters));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> PunisherAction(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int damage = int.Parse(parameters[ParamType.Damage.ToString()]);
            // Only the first target's surroundings are checked, and an empty target list throws
            // ArgumentOutOfRangeException.
            List<Slot> surroundSlots = duel.Battlefield.FindSurroundCharacter(targets[0].CharacterId.Value);
            if (surroundSlots.Count == 0)
            {
                // With no surrounding characters, AdditionalDamage replaces the base Damage rather
                // than adding to it, and the chosen value hits every target.
                damage = int.Parse(parameters[ParamType.AdditionalDamage.ToString()]);
            }
            executions.AddRange(TriggerHelper.ProcessDamage(duel, sourceId, targets, damage));
            return executions;
        }

        /// <summary>
        /// Spends all of the player's resources and scales the damage by how many were spent. For
        /// example, Damage 2 with 3 resources removes 3 resources and deals 6 to each target. With
        /// no resources the list stays empty and Damage is never parsed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> GwenPoolAction(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters, PlayerNo pno)
        {
            List<IExecution> executions = new List<IExecution>();
            Player player = duel.GetPlayer(pno);
            int resourceCount = player.ResourceCount;
            if (resourceCount > 0)
            {
                executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, pno, -resourceCount, sourceId));
                int damageValue = int.Parse(parameters[ParamType.Damage.ToString()]);
                damageValue *= resourceCount;
                executions.AddRange(TriggerHelper.ProcessDamage(duel, sourceId, targets, damageValue));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ReduceAttack(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int reduceValue = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            foreach (TargetInfo info in targets)
            {
                int attack = duel.Battlefield.FindCharacter(info.CharacterId.Value).GetAttack();
                // The reduction is capped at the current attack, so the result never drops below
                // zero. Attack 3 with a reduction of 5 gives a change of -3 and a new value of 0.
                // Attack 6 gives -5 and 1.
                int appliedChange = (attack < reduceValue) ? (attack * -1) : (reduceValue * -1);
                int setVal = attack + appliedChange;
                executions.Add(new SetCharacterAtk(info.CharacterId.Value, setVal, appliedChange));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> RandomReduceAttackEach(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int minReduce = int.Parse(parameters[ParamType.RandomMinAttackEnhance.ToString()]);
            int maxReduce = int.Parse(parameters[ParamType.RandomMaxAttackEnhance.ToString()]);
            // A local Random seeded from the shared RANDOM draws a separate reduction for each
            // target.
            int seed = RANDOM.Next(0, 0x2710);
            Random random = new Random(seed);
            foreach (TargetInfo info in targets)
            {
                int attack = duel.Battlefield.FindCharacter(info.CharacterId.Value).GetAttack();
                // The upper bound is exclusive, hence maxReduce + 1, so maxReduce itself can be
                // drawn. Random.Next throws if minReduce is greater than maxReduce + 1.
                int reduceValue = random.Next(minReduce, maxReduce + 1);
                int appliedChange = (attack < reduceValue) ? (attack * -1) : (reduceValue * -1);
                int setVal = attack + appliedChange;
                executions.Add(new SetCharacterAtk(info.CharacterId.Value, setVal, appliedChange));
            }
            return executions;
        }

        /// <summary>
        /// Character targets get a new HpEnhanceCondition, each with its own condition id. Leader
        /// targets instead have their HP set directly to current HP plus the enhancement, without a
        /// condition id. Other target types are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> EnhanceHp(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int hpEnhance = int.Parse(parameters[ParamType.HpEnhance.ToString()]);
            foreach (TargetInfo info in targets)
            {
                if (info.TargetType == TargetInfo.Type.Character)
                {
                    int nextConditionId = duel.GetNextConditionId();
                    executions.Add(new RegisterConditionId(nextConditionId));
                    HpEnhanceCondition condition = new HpEnhanceCondition(sourceId, nextConditionId, hpEnhance, null);
                    executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, info.CharacterId.Value, condition));
                }
                else if (info.TargetType == TargetInfo.Type.Leader)
                {
                    Player player = duel.GetPlayer(info.PlayerNo);
                    int baseHp = player.HP + hpEnhance;
                    executions.Add(new SetLeaderHp(info.PlayerNo, baseHp, hpEnhance, true));
                }
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> MistyKnightAction(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters, PlayerNo pno)
        {
            List<IExecution> executions = new List<IExecution>();
            // Count is parsed even when there are no targets, so a missing key throws either way.
            int count = int.Parse(parameters[ParamType.Count.ToString()]);
            if (targets.Count > 0)
            {
                // The resource is added once, however many targets there are, as long as there is
                // at least one.
                executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, pno, count, sourceId));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> EnhanceAttack(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int enhanceValue = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            foreach (TargetInfo info in targets)
            {
                // The per-target attack change, including whether it is a condition or a leader
                // change, is decided in TriggerHelper.ProcessEnhanceAttack.
                executions.AddRange(TriggerHelper.ProcessEnhanceAttack(duel, info, sourceId, enhanceValue, null));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> EnhanceRandomAttack(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int minValue = int.Parse(parameters[ParamType.RandomMinAttackEnhance.ToString()]);
            int maxValue = int.Parse(parameters[ParamType.RandomMaxAttackEnhance.ToString()]);
            foreach (TargetInfo info in targets)
            {
                // Only the bounds are passed on, and the random draw happens inside the helper for
                // each target.
                executions.AddRange(TriggerHelper.ProcessEnhanceRandomAttack(duel, info, sourceId, minValue, maxValue, null));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> OccupyResourceByRatio(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters, PlayerNo pno)
        {
            List<IExecution> executions = new List<IExecution>();
            int probability = int.Parse(parameters[ParamType.TargetProbability.ToString()]);
            // On a successful roll, the shards of the first CosmicCubeCondition on the first
            // target's slot go to player pno. That condition is then removed and the cubes are
            // dropped as consumed.
            if (DuelCalculator.CalculateRandomByProbability(probability))
            {
                TargetInfo info = targets[0];
                SlotEnum slotEnum = info.SlotEnum.Value;
                Slot slot = duel.Battlefield.GetSlot(slotEnum);
                List<SlotCondition> slotConditions = slot.SlotConditions;
                // If the slot has no cube condition, both values stay 0, and the three executions
                // are still added with id 0 and 0 cubes.
                int conditionId = 0;
                int cubes = 0;
                foreach (SlotCondition condition in slotConditions)
                {
                    CosmicCubeCondition cubeCondition = condition as CosmicCubeCondition;
                    if (cubeCondition != null)
                    {
                        conditionId = condition.ConditionId;
                        cubes = cubeCondition.ShardCount;
                        break;
                    }
                }
                executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, pno, cubes, sourceId));
                executions.Add(new RemoveSlotCondition(slotEnum, conditionId));
                executions.Add(new DropCosmicCube(slotEnum, cubes, DropCosmicCube.CubeState.Consumed, false));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> AbsorbHpAndTranslate(Duel duel, TriggerData trigger, Dictionary<string, string> parameters, List<TargetInfo> targets, int sourceId)
        {
            List<IExecution> executions = new List<IExecution>();
            int damageValue = int.Parse(parameters[ParamType.Damage.ToString()]);
            // trigger.Action decides whether the absorbed amount becomes HP or attack in the
            // private overload.
            executions.AddRange(AbsorbHpAndTranslate(duel, targets, sourceId, damageValue, trigger.Action));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> AbsorbRandomHpAndTranslate(Duel duel, List<TargetInfo> targets, int id, TriggerData trigger, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int min = int.Parse(parameters[ParamType.RandomMinDamage.ToString()]);
            int max = int.Parse(parameters[ParamType.RandomMaxDamage.ToString()]);
            // The damage is drawn once from the shared RANDOM, with both bounds included, and the
            // same amount is used for every target.
            int damageValue = RANDOM.Next(min, max + 1);
            executions.AddRange(AbsorbHpAndTranslate(duel, targets, id, damageValue, trigger.Action));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> AbsorbHpAndTranslate(Duel duel, List<TargetInfo> targets, int sourceId, int absorbValue, ActionType type)
        {
            List<IExecution> executions = new List<IExecution>();
            int absorbedValue = 0;
            executions.AddRange(TriggerHelper.ProcessAbsorbHp(duel, targets, absorbValue, ref absorbedValue));
            int nextConditionId = duel.GetNextConditionId();
            executions.Add(new RegisterConditionId(nextConditionId));
            if (type == ActionType.VenomAction || type == ActionType.AbsorbRandomHp)
            {
                HpEnhanceCondition condition = new HpEnhanceCondition(sourceId, nextConditionId, absorbedValue, null);
                executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, sourceId, condition));
            }
            else if (type == ActionType.BladeAction)
            {
                AttackEnhanceCondition attackCondition = new AttackEnhanceCondition(sourceId, nextConditionId, null, absorbedValue, true);
                executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, sourceId, attackCondition));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ForcePincerAttack(Duel duel, List<TargetInfo> targets)
        {
            List<IExecution> executions = new List<IExecution>();
            // Combat runs on a clone, so each attacker's result reflects the damage already done
            // by earlier attackers, and the real duel is only read.
            Duel model = duel.Clone() as Duel;
            List<CombatPerSlotCharacterResult> combatResults = new List<CombatPerSlotCharacterResult>();
            List<IExecution> slotExecutions = new List<IExecution>();
            // The first target is the victim and the rest are attackers. An empty list makes
            // GetRange throw, and a single target means no attackers.
            int cardId = targets[0].CharacterId.Value;
            List<TargetInfo> attackers = targets.GetRange(1, targets.Count - 1);
            Character character = duel.Battlefield.FindCharacter(cardId);
            foreach (TargetInfo info in attackers)
            {
                int attackerId = info.CharacterId.Value;
                CombatPerSlotCharacterResult item = DuelCalculator.MoveCombatResult(model, attackerId, character.CardId, 0);
                combatResults.Add(item);
                foreach (IExecution slotExecution in item.SlotExecutions)
                {
                    // Each slot execution is applied to the model at once so the next attacker's
                    // MoveCombatResult sees the updated board, and it is also kept for the real
                    // duel in the same order.
                    slotExecution.Execute(model);
                    slotExecutions.Add(slotExecution);
                }
            }
            Character victimAfterAttacks = model.Battlefield.FindCharacter(cardId);
            // Attackers still on the model's board get their engage result rebuilt with the
            // victim's HP after all attacks. Damage, slot and name are kept from the earlier
            // result.
            foreach (TargetInfo attackerInfo in attackers)
            {
                Character attacker = model.Battlefield.FindCharacter(attackerInfo.CharacterId.Value);
                if (attacker != null)
                {
                    CombatCharacterResult engageResult = attacker.EngageResult;
                    CombatCharacterResult newEngageResult = new CombatCharacterResult(engageResult.CardID, engageResult.CardName, engageResult.SlotEnum, engageResult.Damage, victimAfterAttacks.GetHp());
                    slotExecutions.Add(new SetCharacterEngageResult(attackerInfo.CharacterId.Value, newEngageResult));
                }
            }
            // The single PincerAttack holding every combat result comes before the slot executions
            // in the returned list.
            executions.Add(new PincerAttack(combatResults));
            executions.AddRange(slotExecutions);
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> MoveToRandomEmptySlot(Duel duel, List<TargetInfo> targets)
        {
            List<IExecution> executions = new List<IExecution>();
            // Each move is executed on the clone before the next pick, so later targets choose
            // from slots that take earlier moves into account.
            Duel model = duel.Clone() as Duel;
            foreach (TargetInfo info in targets)
            {
                List<Slot> movableEmptySlots = model.Battlefield.GetMovableEmptySlots();
                // Once no movable empty slot is left, the loop stops and the remaining targets are
                // not moved.
                if (movableEmptySlots.Count <= 0)
                {
                    break;
                }
                int index = RANDOM.Next(0, movableEmptySlots.Count);
                MoveCharacter moveExecution = new MoveCharacter(info.CharacterId.Value, info.SlotEnum.Value, movableEmptySlots[index].SlotEnum, false, 0);
                moveExecution.Execute(model);
                executions.Add(moveExecution);
            }
            return executions;
        }

        /// <summary>
        /// Sets each target's HP to 0 and records an attacked result that names id as the attacker
        /// and its controller, with Battle as the default attack type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> KnockOut(Duel duel, List<TargetInfo> targets, int id, AttackedType attackedType = AttackedType.Battle)
        {
            List<IExecution> executions = new List<IExecution>();
            PlayerNo controller = duel.GetController(id);
            foreach (TargetInfo info in targets)
            {
                executions.Add(new SetCharacterHp(info.CharacterId.Value, 0, 0, false, false));
                executions.Add(new SetCharacterAttackedResult(info.CharacterId.Value, new CharacterAttackedResult(attackedType, id, int.MaxValue, false), controller));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> RecruitOpponentLastUseCharacter(Duel duel, PlayerNo usePlayerNo, List<TargetInfo> targets)
        {
            List<IExecution> executions = new List<IExecution>();
            foreach (TargetInfo info in targets)
            {
                Player player = duel.GetPlayer(usePlayerNo.GetOppositePlayerNo());
                Archive useCardRecords = player.UseCardRecords;
                // Names are taken in list order, and the last entry is treated as the most recent
                // character card the opponent used. The records are read fresh for each target but
                // are not changed while the list is built, so every target recruits the same name.
                List<string> usedCharacterCards = useCardRecords.GetList(new List<string> { UseCardEnum.CharacterCard.ToString() });
                if (usedCharacterCards.Count > 0)
                {
                    // When the opponent has used no character cards, that target adds nothing.
                    string lastCardName = usedCharacterCards[usedCharacterCards.Count - 1];
                    executions.AddRange(TriggerHelper.RecruitTokenCharacters(duel, usePlayerNo, info, lastCardName, null, null, null, true));
                }
            }
            return executions;
        }
    }
}
