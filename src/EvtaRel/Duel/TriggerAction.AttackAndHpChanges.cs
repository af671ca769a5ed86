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
        /// Gives each target a ControlCondition that hands the character to the opposite of its
        /// current controller. A Duration parameter is optional; without it the condition's
        /// duration is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> SwapController(Duel duel, List<TargetInfo> targets, int id, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            int? nullable = null;
            if (parameters.ContainsKey(ParamType.Duration.ToString()))
            {
                nullable = new int?(int.Parse(parameters[ParamType.Duration.ToString()]));
            }
            foreach (TargetInfo info in targets)
            {
                if (info.CharacterId != null)
                {
                    // The new controller is taken from the card's current controller, so using
                    // this on a character that is already swapped hands it back.
                    PlayerNo oppositePlayerNo = duel.FindCardDesc(info.CharacterId.Value).Controller.GetOppositePlayerNo();
                    int nextConditionId = duel.GetNextConditionId();
                    list.Add(new RegisterConditionId(nextConditionId));
                    ControlCondition condition = new ControlCondition(id, nextConditionId, nullable, oppositePlayerNo);
                    List<Condition> conditionList = duel.Battlefield.FindCharacter(info.CharacterId.Value).GetConditionList();
                    // Every existing ControlCondition is removed before the new one is set, so a
                    // character carries at most one control condition at a time.
                    foreach (Condition condition2 in conditionList)
                    {
                        if (condition2 is ControlCondition)
                        {
                            list.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, info.CharacterId.Value, condition2));
                        }
                    }
                    list.AddRange(ConditionFactory.CreateSetConditionExecution(duel, info.CharacterId.Value, condition));
                }
            }
            return list;
        }

        /// <summary>
        /// HpRatio is a percentage. For each target it is passed on to set the current HP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> SetCharacterHpByRatio(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            int ratio = int.Parse(parameters[ParamType.HpRatio.ToString()]);
            foreach (TargetInfo info in targets)
            {
                list.AddRange(TriggerHelper.SetCharacterCurrentHpByRatio(duel, info.CharacterId.Value, ratio));
            }
            return list;
        }

        /// <summary>
        /// The min and max percentages live in a RandomRatioDamage object. Its GetDamage is called
        /// once per target by ProcessDamageTrigger, so each target can get a different roll.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> DamageRandomHpByRatio(Duel duel, int id, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            RandomRatioDamage damage = new RandomRatioDamage();
            List<IExecution> list = new List<IExecution>();
            damage.minRatio = int.Parse(parameters[ParamType.RamdomMinRatio.ToString()]);
            damage.maxRatio = int.Parse(parameters[ParamType.RandomMaxRatio.ToString()]);
            list.AddRange(TriggerHelper.ProcessDamageTrigger(duel, id, targets, new Func<Duel, TargetInfo, int>(damage.GetDamage)));
            return list;
        }

        /// <summary>
        /// Brings attack and HP down to a percentage of their current values by applying a negative
        /// enhancement of the difference. For example, with HP 10 and HpRatio 30, MultiplyDecimal
        /// gives the kept part (3 if the product is exact), so the change is -7.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> SetCharacterAttackAndHpByRatio(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            int ratio = int.Parse(parameters[ParamType.HpRatio.ToString()]);
            int num2 = int.Parse(parameters[ParamType.AttackRatio.ToString()]);
            foreach (TargetInfo info in targets)
            {
                int cardId = info.CharacterId.Value;
                Character character = duel.Battlefield.FindCharacter(cardId);
                int hp = character.GetHp();
                // Dividing by 100M keeps the ratio in decimal. Plain int division would turn any
                // ratio below 100 into 0.
                int num4 = DuelCalculator.MultiplyDecimal(hp, ratio / 100M);
                int num5 = hp - num4;
                int attack = character.GetAttack();
                int num6 = DuelCalculator.MultiplyDecimal(attack, num2 / 100M);
                int num7 = attack - num6;
                list.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, cardId, -num5, false));
                list.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, cardId, -num7, false));
                // The HP and attack changes are also sent together in one execution, after the
                // separate HP and attack enhancement executions.
                list.Add(new EnhanceAttackAndHpExecution(cardId, -num7, -num5));
            }
            return list;
        }

        /// <summary>
        /// The mirror image is created first. Attack and then HP are enhanced afterwards on the
        /// same targets, using the AttackEnhance and HpEnhance parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> MirrorImageAndEnhanceStatus(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            list.AddRange(TriggerHelper.CreateMirrorImage(duel, targets, sourceId, parameters, false));
            list.AddRange(EnhanceAttack(duel, targets, sourceId, parameters));
            list.AddRange(EnhanceHp(duel, targets, sourceId, parameters));
            return list;
        }

        /// <summary>
        /// Only the first target's surroundings are checked. If it has no surrounding characters,
        /// AdditionalDamage replaces Damage rather than being added to it. An empty target list
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> PunisherAction(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            int num = int.Parse(parameters[ParamType.Damage.ToString()]);
            List<Slot> list2 = duel.Battlefield.FindSurroundCharacter(targets[0].CharacterId.Value);
            if (list2.Count == 0)
            {
                num = int.Parse(parameters[ParamType.AdditionalDamage.ToString()]);
            }
            list.AddRange(TriggerHelper.ProcessDamage(duel, sourceId, targets, num));
            return list;
        }

        /// <summary>
        /// Spends all of the player's resources and deals Damage once per resource spent. For
        /// example, 3 resources with Damage 2 removes 3 and deals 6. With 0 resources nothing
        /// happens and the Damage parameter is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> GwenPoolAction(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters, PlayerNo pno)
        {
            List<IExecution> list = new List<IExecution>();
            Player player = duel.GetPlayer(pno);
            int resourceCount = player.ResourceCount;
            if (resourceCount > 0)
            {
                list.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, pno, -resourceCount, sourceId));
                int damageValue = int.Parse(parameters[ParamType.Damage.ToString()]);
                damageValue *= resourceCount;
                list.AddRange(TriggerHelper.ProcessDamage(duel, sourceId, targets, damageValue));
            }
            return list;
        }

        /// <summary>
        /// Lowers attack by AttackEnhance but never below zero. Attack 3 with AttackEnhance 5 gives
        /// a change of -3 and a result of 0. Attack 8 gives a change of -5 and a result of 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ReduceAttack(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            int num = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            foreach (TargetInfo info in targets)
            {
                int attack = duel.Battlefield.FindCharacter(info.CharacterId.Value).GetAttack();
                // The applied change is returned alongside the new value, so it reports what was
                // really removed rather than the requested amount.
                int num3 = (attack < num) ? (attack * -1) : (num * -1);
                int setVal = attack + num3;
                list.Add(new SetCharacterAtk(info.CharacterId.Value, setVal, new int?(num3)));
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> RandomReduceAttackEach(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            int num = int.Parse(parameters[ParamType.RandomMinAttackEnhance.ToString()]);
            int num2 = int.Parse(parameters[ParamType.RandomMaxAttackEnhance.ToString()]);
            // A fresh Random is seeded from RANDOM (0 to 9999) once per call. Each target then
            // draws its own reduction from it.
            int seed = RANDOM.Next(0, 0x2710);
            Random random = new Random(seed);
            foreach (TargetInfo info in targets)
            {
                int attack = duel.Battlefield.FindCharacter(info.CharacterId.Value).GetAttack();
                // Random.Next excludes its upper bound, hence the +1 so that the max value can be
                // rolled. A max below the min makes Next throw.
                int num5 = random.Next(num, num2 + 1);
                int num6 = (attack < num5) ? (attack * -1) : (num5 * -1);
                int setVal = attack + num6;
                list.Add(new SetCharacterAtk(info.CharacterId.Value, setVal, new int?(num6)));
            }
            return list;
        }

        /// <summary>
        /// Characters get an HpEnhanceCondition with no duration. Leaders have their HP set
        /// directly to current HP plus HpEnhance. Other target types are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> EnhanceHp(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            int num = int.Parse(parameters[ParamType.HpEnhance.ToString()]);
            foreach (TargetInfo info in targets)
            {
                if (info.TargetType == TargetInfo.Type.Character)
                {
                    int nextConditionId = duel.GetNextConditionId();
                    list.Add(new RegisterConditionId(nextConditionId));
                    HpEnhanceCondition condition = new HpEnhanceCondition(sourceId, nextConditionId, num, null);
                    list.AddRange(ConditionFactory.CreateSetConditionExecution(duel, info.CharacterId.Value, condition));
                }
                else if (info.TargetType == TargetInfo.Type.Leader)
                {
                    Player player = duel.GetPlayer(info.PlayerNo);
                    int baseHp = player.HP + num;
                    list.Add(new SetLeaderHp(info.PlayerNo, baseHp, num, true));
                }
            }
            return list;
        }

        /// <summary>
        /// The targets are not used except as a gate. The player gains Count resources only when at
        /// least one target exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> MistyKnightAction(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters, PlayerNo pno)
        {
            List<IExecution> list = new List<IExecution>();
            int num = int.Parse(parameters[ParamType.Count.ToString()]);
            if (targets.Count > 0)
            {
                list.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, pno, num, sourceId));
            }
            return list;
        }

        /// <summary>
        /// Each target is enhanced independently with the same AttackEnhance value and no duration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> EnhanceAttack(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            int enhanceValue = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            foreach (TargetInfo info in targets)
            {
                list.AddRange(TriggerHelper.ProcessEnhanceAttack(duel, info, sourceId, enhanceValue, null));
            }
            return list;
        }

        /// <summary>
        /// The min and max are parsed once, and the random roll is left to
        /// ProcessEnhanceRandomAttack for each target.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> EnhanceRandomAttack(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            int minValue = int.Parse(parameters[ParamType.RandomMinAttackEnhance.ToString()]);
            int maxValue = int.Parse(parameters[ParamType.RandomMaxAttackEnhance.ToString()]);
            foreach (TargetInfo info in targets)
            {
                list.AddRange(TriggerHelper.ProcessEnhanceRandomAttack(duel, info, sourceId, minValue, maxValue, null));
            }
            return list;
        }

        /// <summary>
        /// On a successful probability roll, the player takes the cosmic cube shards held by the
        /// first target's slot. The cube condition is then removed, and the cube is dropped as
        /// consumed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> OccupyResourceByRatio(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters, PlayerNo pno)
        {
            List<IExecution> list = new List<IExecution>();
            int probability = int.Parse(parameters[ParamType.TargetProbability.ToString()]);
            if (DuelCalculator.CalculateRandomByProbability(probability))
            {
                TargetInfo info = targets[0];
                SlotEnum slotEnum = info.SlotEnum.Value;
                Slot slot = duel.Battlefield.GetSlot(slotEnum);
                List<SlotCondition> slotConditions = slot.SlotConditions;
                int conditionId = 0;
                int cubes = 0;
                // Only the first CosmicCubeCondition on the slot is used.
                foreach (SlotCondition condition in slotConditions)
                {
                    CosmicCubeCondition condition2 = condition as CosmicCubeCondition;
                    if (condition2 != null)
                    {
                        conditionId = condition.ConditionId;
                        cubes = condition2.ShardCount;
                        break;
                    }
                }
                list.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, pno, cubes, sourceId));
                list.Add(new RemoveSlotCondition(slotEnum, conditionId));
                list.Add(new DropCosmicCube(slotEnum, cubes, DropCosmicCube.CubeState.Consumed, false));
            }
            return list;
        }

        /// <summary>
        /// The action type of the trigger decides whether the absorbed amount becomes HP or attack
        /// on the source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> AbsorbHpAndTranslate(Duel duel, TriggerData trigger, Dictionary<string, string> parameters, List<TargetInfo> targets, int sourceId)
        {
            List<IExecution> list = new List<IExecution>();
            int damageValue = int.Parse(parameters[ParamType.Damage.ToString()]);
            list.AddRange(AbsorbHpAndTranslate(duel, targets, sourceId, damageValue, trigger.Action));
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> AbsorbRandomHpAndTranslate(Duel duel, List<TargetInfo> targets, int id, TriggerData trigger, Dictionary<string, string> parameters)
        {
            List<IExecution> list = new List<IExecution>();
            int min = int.Parse(parameters[ParamType.RandomMinDamage.ToString()]);
            int max = int.Parse(parameters[ParamType.RandomMaxDamage.ToString()]);
            // The upper bound is raised by one so that the max damage can be rolled.
            int damageValue = RANDOM.Next(min, max + 1);
            list.AddRange(AbsorbHpAndTranslate(duel, targets, id, damageValue, trigger.Action));
            return list;
        }

        /// <summary>
        /// absorbedValue is filled in by ProcessAbsorbHp with the amount actually absorbed, which
        /// can differ from absorbValue. That result, not the requested value, is what gets added to
        /// the source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> AbsorbHpAndTranslate(Duel duel, List<TargetInfo> targets, int sourceId, int absorbValue, ActionType type)
        {
            List<IExecution> list = new List<IExecution>();
            int absorbedValue = 0;
            list.AddRange(TriggerHelper.ProcessAbsorbHp(duel, targets, absorbValue, ref absorbedValue));
            int nextConditionId = duel.GetNextConditionId();
            list.Add(new RegisterConditionId(nextConditionId));
            // VenomAction and AbsorbRandomHp turn the absorbed amount into HP. BladeAction turns
            // it into attack.
            if (type == ActionType.VenomAction || type == ActionType.AbsorbRandomHp)
            {
                HpEnhanceCondition condition = new HpEnhanceCondition(sourceId, nextConditionId, absorbedValue, null);
                list.AddRange(ConditionFactory.CreateSetConditionExecution(duel, sourceId, condition));
            }
            else if (type == ActionType.BladeAction)
            {
                AttackEnhanceCondition condition2 = new AttackEnhanceCondition(sourceId, nextConditionId, null, absorbedValue, true);
                list.AddRange(ConditionFactory.CreateSetConditionExecution(duel, sourceId, condition2));
            }
            return list;
        }

        /// <summary>
        /// targets[0] is the character being attacked, and every other target attacks it. The
        /// combat is worked out on a clone, so each attack sees the results of the ones before it
        /// while the real duel stays untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ForcePincerAttack(Duel duel, List<TargetInfo> targets)
        {
            List<IExecution> list = new List<IExecution>();
            Duel model = duel.Clone() as Duel;
            List<CombatPerSlotCharacterResult> list2 = new List<CombatPerSlotCharacterResult>();
            List<IExecution> list3 = new List<IExecution>();
            int cardId = targets[0].CharacterId.Value;
            List<TargetInfo> list4 = targets.GetRange(1, targets.Count - 1);
            Character character = duel.Battlefield.FindCharacter(cardId);
            foreach (TargetInfo info in list4)
            {
                int credId = info.CharacterId.Value;
                CombatPerSlotCharacterResult item = DuelCalculator.MoveCombatResult(model, credId, character.CardId, 0);
                list2.Add(item);
                foreach (IExecution execution2 in item.SlotExecutions)
                {
                    // Each slot execution is applied to the clone right away, so the next
                    // attacker's combat result reflects it. The same execution is also kept so it
                    // can be replayed on the real duel.
                    execution2.Execute(model);
                    list3.Add(execution2);
                }
            }
            Character character2 = model.Battlefield.FindCharacter(cardId);
            foreach (TargetInfo info2 in list4)
            {
                // Attackers that no longer exist on the clone after the combat are skipped.
                Character character3 = model.Battlefield.FindCharacter(info2.CharacterId.Value);
                if (character3 != null)
                {
                    CombatCharacterResult engageResult = character3.EngageResult;
                    // The engage result is rebuilt with the victim's HP after all attacks, so
                    // every attacker reports the same final HP.
                    CombatCharacterResult newEngageResult = new CombatCharacterResult(engageResult.CardID, engageResult.CardName, engageResult.SlotEnum, engageResult.Damage, character2.GetHp());
                    list3.Add(new SetCharacterEngageResult(info2.CharacterId.Value, newEngageResult));
                }
            }
            // PincerAttack goes before the slot executions that it summarises.
            list.Add(new PincerAttack(list2));
            list.AddRange(list3);
            return list;
        }

        /// <summary>
        /// Works on a clone so that a slot filled by one target is no longer empty when the next
        /// target picks. Once no movable empty slot is left, the remaining targets stay where they
        /// are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> MoveToRandomEmptySlot(Duel duel, List<TargetInfo> targets)
        {
            List<IExecution> list = new List<IExecution>();
            Duel model = duel.Clone() as Duel;
            foreach (TargetInfo info in targets)
            {
                List<Slot> movableEmptySlots = model.Battlefield.GetMovableEmptySlots();
                if (movableEmptySlots.Count <= 0)
                {
                    break;
                }
                int index = RANDOM.Next(0, movableEmptySlots.Count);
                MoveCharacter character = new MoveCharacter(info.CharacterId.Value, info.SlotEnum.Value, movableEmptySlots[index].SlotEnum, false, 0);
                character.Execute(model);
                list.Add(character);
            }
            return list;
        }

        /// <summary>
        /// Sets HP to 0 and records an attack for int.MaxValue damage credited to the source's
        /// controller, whatever the target's actual HP was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> KnockOut(Duel duel, List<TargetInfo> targets, int id, AttackedType attackedType = AttackedType.Battle)
        {
            List<IExecution> list = new List<IExecution>();
            PlayerNo controller = duel.GetController(id);
            foreach (TargetInfo info in targets)
            {
                list.Add(new SetCharacterHp(info.CharacterId.Value, 0, 0, false, false));
                list.Add(new SetCharacterAttackedResult(info.CharacterId.Value, new CharacterAttackedResult(attackedType, id, 0x7fffffff, false), new PlayerNo?(controller)));
            }
            return list;
        }

        /// <summary>
        /// Recruits a token copy of the opponent's most recently used character card for each
        /// target. If the opponent has used no character card yet, nothing is recruited.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> RecruitOpponentLastUseCharacter(Duel duel, PlayerNo usePlayerNo, List<TargetInfo> targets)
        {
            List<IExecution> list = new List<IExecution>();
            foreach (TargetInfo info in targets)
            {
                Player player = duel.GetPlayer(usePlayerNo.GetOppositePlayerNo());
                Archive useCardRecords = player.UseCardRecords;
                List<string> list2 = useCardRecords.GetList(new List<string> { UseCardEnum.CharacterCard.ToString() });
                if (list2.Count > 0)
                {
                    // The last entry of the archive list is taken as the most recent card.
                    string str = list2[list2.Count - 1];
                    list.AddRange(TriggerHelper.RecruitTokenCharacters(duel, usePlayerNo, info, str, null, null, null, true));
                }
            }
            return list;
        }
    }
}
