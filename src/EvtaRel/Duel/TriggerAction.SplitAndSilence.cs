/*
 * Builds lists of IExecution objects for a set of trigger effects. These cover token recruits into
 * empty slots, removing characters or their triggers and adding a silence, random or even damage
 * splits, resource absorption with stat gain or transformation, splitting and recombining a
 * character, slot swaps, hand cost changes, and moving an event card onto a taunting character.
 * Each method takes the duel, a source id, targets and string parameters looked up by ParamType
 * names, and returns the executions it collected. Where a later step depends on an earlier one,
 * the method clones the duel, runs the earlier executions on the clone and builds the rest from
 * it, still returning all of them in order.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    public static partial class TriggerAction
    {
        /// <summary>
        /// Builds token recruit executions only when the player's character slots hold the source
        /// character and nothing else. With two or more characters, or a different character in the
        /// first slot, the list comes back empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> RecruitTokenInEmptyBattlefield(Duel duel, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters, PlayerNo pno)
        {
            var executions = new List<IExecution>();
            var characterSlots = duel.Battlefield.GetCharacterSlots(pno);
            if (characterSlots.Count > 1 || characterSlots[0].GetCharacter().CardId != sourceId) return executions;
            executions.AddRange(TokenRecruit(duel, sourceId, parameters, targets, pno));
            return executions;
        }
        /// <summary>
        /// Removes the targets, then places up to Count tokens named by TokenName into empty slots,
        /// alternating sides and choosing the final placement by room or at random. All placements
        /// are worked out on a clone so each step sees the board left by the previous one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> CalamitousPortalAction(Duel duel, PlayerNo playerNo, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();
            // Executions are run on this clone so that empty slots and new token ids reflect the
            // earlier steps; the returned list carries the same executions in the same order.
            var simulated = duel.Clone() as Duel;
            
            //キャラクター消滅
            var characterVanishingExecutions = DisappearCharacter(simulated, sourceId, targets);
            // Disappearance runs on the clone before any empty slots are read, so slots freed by
            // the removed targets count as empty.
            foreach (var execution in characterVanishingExecutions)
            {
                execution.Execute(simulated);
            }
            executions.AddRange(characterVanishingExecutions);
            var myPlayerNo = playerNo;
            var anotherPlayerNo = playerNo.GetOppositePlayerNo();
            // Collects, as ints, the SlotEnum of each slot from the clone's GetEmptySlots that
            // holds no character.
            Func<PlayerNo, List<int>> getEmptySlotEnums = (pn) =>
            {
                var slotNumbers = new List<int>();
                var slots = simulated.Battlefield.GetEmptySlots();
                for (int i = 0; i < slots.Count; i++)
                {
                    // The slot's SlotEnum is stored and later cast back.
                    if (slots[i].GetCharacter() == null)
                        slotNumbers.Add((int)slots[i].SlotEnum);
                }
                return slotNumbers;
            };
            var myPlayerEmptySlotNumbers = getEmptySlotEnums(myPlayerNo);
            var anotherPlayerEmptySlotNumbers = getEmptySlotEnums(anotherPlayerNo);

            var emptySlots = simulated.Battlefield.GetEmptySlots();
            // Each slot filled gets the TokenName token of the given player, recruited on the clone
            // first so the next token gets the next id.
            Action<SlotEnum, int> recruitAction = (newSlotEnum, pNo) =>
            {
                // Without a TokenName parameter this placement recruits nothing, yet the recruit
                // lambda below still counts it and removes the slot.
                if (!parameters.TryGetValue(ParamType.TokenName.ToString(), out var tokenName)) return;
                var recruitExecutions = TriggerHelper.RecruitTokenCharacters(simulated, (PlayerNo)pNo, new TargetInfo((PlayerNo)pNo, newSlotEnum, null, null), tokenName, null, null, null);
                recruitExecutions.ForEach(execution => execution.Execute(simulated));
                executions.AddRange(recruitExecutions);
            };
            // Count must be present and numeric, since int.Parse throws otherwise. A Count of 0 or
            // less fails the loop condition at once, so only the disappearance executions are
            // returned.
            var recruitCount = int.Parse(parameters[ParamType.Count.ToString()]);
            var total = 0;
            // Places one token in the first slot number of the given list when that list and the
            // shared Slot list are both nonempty, and returns sum plus one; otherwise sum comes
            // back unchanged. The side is chosen by reference equality: passing
            // myPlayerEmptySlotNumbers recruits for playerNo, and any other list recruits for the
            // opponent.
            Func<List<int>, List<Slot>, int, int> recruit = (emptySlotNumbers, emptySlotEnums, sum) =>
            {
                if (emptySlotEnums.Count > 0 && emptySlotNumbers.Count > 0)
                {
                    var slotEnum = (SlotEnum)emptySlotNumbers[0];
                    recruitAction(slotEnum, (int)(emptySlotNumbers == myPlayerEmptySlotNumbers ? myPlayerNo : anotherPlayerNo));
                    // The used slot is dropped from both number lists and from the Slot list, so
                    // no later placement can pick it again.
                    myPlayerEmptySlotNumbers.Remove((int)slotEnum); anotherPlayerEmptySlotNumbers.Remove((int)slotEnum); emptySlotEnums.RemoveAll(slot => slot.SlotEnum == slotEnum);
                    sum = ++sum;
                }
                return sum;
            };
            // Runs while slots remain, fewer than Count tokens are placed and either side still
            // has a slot number. Each pass places at most one token per side before the
            // final-placement check.
            while (emptySlots.Count > 0 && (recruitCount > total) && (anotherPlayerEmptySlotNumbers.Count > 0 || myPlayerEmptySlotNumbers.Count > 0))
            {
                if (total < recruitCount - 1) total = recruit(myPlayerEmptySlotNumbers, emptySlots, total);
                // Once one placement is left (from the start with Count 1), it goes to whichever
                // side still has room, or to a random side if both do. For example, with Count 3
                // the first goes to this side, the second to the opponent, and the third to either
                // side at random. The return value is dropped because the loop ends here.
                if (total == recruitCount - 1)
                {
                    if (myPlayerEmptySlotNumbers.Count == 0)
                    {
                        recruit(anotherPlayerEmptySlotNumbers, emptySlots, total);
                    }
                    else if (anotherPlayerEmptySlotNumbers.Count == 0)
                    {
                        recruit(myPlayerEmptySlotNumbers, emptySlots, total);
                    }
                    else
                    {
                        var randomNumber = RANDOM.Next(0, 2);
                        recruit(randomNumber == 0 ? myPlayerEmptySlotNumbers : anotherPlayerEmptySlotNumbers, emptySlots, total);
                    }
                    break;
                }
                // Trace with Count 4: pass one places at totals 0 and 1, leaving total 2. Pass two
                // places one on this side, making total 3, which equals Count - 1 and goes to the
                // final branch before this line is reached.
                total = recruit(anotherPlayerEmptySlotNumbers, emptySlots, total);
                if (total == recruitCount - 1)
                {
                    if (myPlayerEmptySlotNumbers.Count == 0)
                    {
                        recruit(anotherPlayerEmptySlotNumbers, emptySlots, total);
                    }
                    else if (anotherPlayerEmptySlotNumbers.Count == 0)
                    {
                        recruit(myPlayerEmptySlotNumbers, emptySlots, total);
                    }
                    else
                    {
                        var randomNumber = RANDOM.Next(0, 2);
                        recruit(randomNumber == 0 ? myPlayerEmptySlotNumbers : anotherPlayerEmptySlotNumbers, emptySlots, total);
                    }
                    break;
                }
            }
            return executions;
        }
        /// <summary>
        /// Destroys the resource in every target slot, then turns the number of targets into either
        /// a stat gain or progress toward a transformation, depending on actionType. Any other
        /// action type returns only the destroy executions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> AbsorbResourceTranslate(Duel duel, PlayerNo pno, ActionType actionType, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();
            //共通　リソースを消滅させる
            foreach (var target in targets)
            {
                executions.AddRange(TriggerHelper.ProcessDestroySlotResource(duel, (SlotEnum)target.SlotEnum));
            }
            if (actionType == ActionType.AbsorbResourceAndEnhance)
            {
                //AbsorbResourceAndEnhance
                var attack = int.Parse(parameters[ParamType.AttackEnhance.ToString()]) * targets.Count;
                var hp = int.Parse(parameters[ParamType.HpEnhance.ToString()]) * targets.Count;
                executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, sourceId, attack, false));
                executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, sourceId, hp, false));
                executions.Add(new EnhanceAttackAndHpExecution(sourceId, attack, hp));
            }
            else if (actionType == ActionType.AbsorbResourceAndTransform)
            {
                //AbsorbResourceAndTransform
                var sourceCharacter = duel.Battlefield.FindCharacter(sourceId);
                //ステージカード数を更新
                var stackCondition = sourceCharacter.GetCondition<ResourceStackCondition>();
                // Progress adds one per target to the StackCount read from the unmodified duel.
                // For example, StackCount 2 with two targets and StackMaxCount 4 gives 4, which
                // reaches the maximum and adds the transform. With no StackMaxCount the count only
                // grows.
                var newStackCount = stackCondition.StackCount + targets.Count;
                executions.Add(new SetStackConditionValue(sourceId, stackCondition.ConditionId, newStackCount));
                if (stackCondition.StackMaxCount != null && newStackCount >= stackCondition.StackMaxCount)
                {
                    //ステージ達成の場合は特定のキャラクターに変身する
                    var transformTargetName = parameters[ParamType.TransformTargetName.ToString()];
                    executions.AddRange(TriggerHelper.ProcessTransformCharacter(duel, pno, sourceId, sourceId, transformTargetName));
                }
            }
            return executions;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// 各対象へ乱数ダメージ後、自身攻撃力減少
        /// </summary>
        public static List<IExecution> RandomDamageEachAndReduceAttack(Duel duel, int id, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            //乱数ダメージ
            var executions = new List<IExecution>();
            executions.AddRange(RandomDamageEach(duel, parameters, targets, id));
            //攻撃力減少
            var enhanceValue = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            int? duration = null;
            if (parameters.ContainsKey(ParamType.Duration.ToString()))
            {
                duration = int.Parse(parameters[ParamType.Duration.ToString()]);
            }
            foreach (var target in targets)
            {
                // Targets without a character id get no attack change.
                if (target.CharacterId == null)
                    continue;
                var character = duel.Battlefield.FindCharacter((int)target.CharacterId);
                // The cut is capped at the target's current attack so it never drops below zero:
                // attack 2 with AttackEnhance 3 gives -2, and attack 5 gives -3. Attack is read
                // from duel, before the random damage executions have run.
                var newValue = character.GetAttack() < enhanceValue ? character.GetAttack() * -1 : enhanceValue * -1;
                executions.AddRange(TriggerHelper.ProcessEnhanceAttack(duel, target, id, newValue, duration));
            }
            return executions;
        }
        /// <summary>
        /// 自身が配置されている枠から
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> DisappearCharacter(Duel duel, int sourceId, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            foreach (var target in targets)
            {
                executions.AddRange(TriggerHelper.ProcessCharacterDisappear(duel, sourceId, target));
            }
            return executions;
        }
        /// <summary>
        /// Splits Damage at random across the targets so the total equals Damage and, when Damage
        /// is at least the target count, each target takes at least 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> DivideDamage(Duel duel, int id, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();

            var damage = int.Parse(parameters[ParamType.Damage.ToString()]);
            var current = 0;
            for (int i = 0; i < targets.Count; i++)
            {
                //ターゲット数-1
                if (i == targets.Count - 1)
                {
                    var remainingDamage = damage - current;
                    executions.AddRange(TriggerHelper.ProcessDamage(duel, id, new List<TargetInfo>() { targets[i] }, remainingDamage));
                    break;
                }
                // The pick's upper bound leaves one point for each target after this one. Trace
                // Damage 5 with 3 targets: at i=0 the bound is 3, so the pick is 1 to 3, say 2. At
                // i=1 the bound is 4, so the pick is 1 to 4-2, say 1. The last target takes 5-3=2.
                var remainingTargetCount = damage - targets.Count + 1 + i; //カード数-1-現在インデックス+1＝残りダメージ選択可能数
                var selectedDamageCount = RANDOM.Next(1, remainingTargetCount - current + 1); ;
                executions.AddRange(TriggerHelper.ProcessDamage(duel, id, new List<TargetInfo>() { targets[i] }, selectedDamageCount));
                current += selectedDamageCount;
            }
            return executions;
        }

        /// <summary>
        /// Gives every target the same damage: Damage divided by the target count, rounded half up.
        /// The total can therefore differ from Damage: 5 over 2 targets gives 3 each, and 7 over 3
        /// gives 2 each.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> DistributedDamage(Duel duel, int id, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();
            var damage = int.Parse(parameters[ParamType.Damage.ToString()]);
            var value = (int)Math.Floor(damage / (float)targets.Count + 0.5F);
            executions.AddRange(TriggerHelper.ProcessDamage(duel, id, targets, value));
            return executions;
        }

        /// <summary>
        /// Sets the BattleLineTwice flag on the source when DuelCalculator reports that its battle
        /// line attack contains a target character. BattleLineType picks Line, Lane or Cross; any
        /// other value checks all three shapes together.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> BattleLineTwice(Duel duel, int id, List<TargetInfo> targets, Dictionary<string, string> parameters, PlayerNo pno)
        {
            var executions = new List<IExecution>();
            var isTarget = false;
            // The key must be present, since the Dictionary indexer throws KeyNotFoundException
            // otherwise.
            switch (parameters[ParamType.BattleLineType.ToString()])
            {
                case "Line":
                    isTarget = DuelCalculator.IsBattleLineAttackContainsTargetCharacter(duel, pno, id, true, false, false);
                    break;
                case "Lane":
                    isTarget = DuelCalculator.IsBattleLineAttackContainsTargetCharacter(duel, pno, id, false, true, false);
                    break;
                case "Cross":
                    isTarget = DuelCalculator.IsBattleLineAttackContainsTargetCharacter(duel, pno, id, false, false, true);
                    break;
                default:
                    isTarget = DuelCalculator.IsBattleLineAttackContainsTargetCharacter(duel, pno, id, true, true, true);
                    break;
            }
            if (isTarget)
            {
                executions.Add(new SetCharacterFlag(id, CharacterFlag.BattleLineTwice, true));
            }
            return executions;
        }

        /// <summary>
        /// Silences the targets, then damages them. The damage executions are built from a clone on
        /// which the silence has already run, so they see the board after silencing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> RemoveCharacterTriggerAndDamage(Duel duel, int id, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();
            var simulated = duel.Clone() as Duel;
            // The silence executions are built from the real duel and replayed on the clone; the
            // same targets list is then reused for damage.
            var simulateExecutions = RemoveCharacterTrigger(duel, id, targets);
            executions.AddRange(simulateExecutions);
            foreach (var execution in simulateExecutions)
            {
                execution.Execute(simulated);
            }

            var damage = int.Parse(parameters[ParamType.Damage.ToString()]);
            var damageExecutions = TriggerHelper.ProcessDamage(simulated, id, targets, damage);
            executions.AddRange(damageExecutions);
            return executions;
        }
        /// <summary>
        /// カード名の違うトリガー系スキルを持つキャラクター全てに適用
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> RemoveCharacterTrigger(Duel duel, int sourceCardId, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            foreach (var target in targets)
            {
                var targetId = (int)target.CharacterId;
                var character = duel.Battlefield.FindCharacter(targetId);
                character.ForeachCondition(condition =>
                {
                    Condition triggerCondition = condition;
                    // Only conditions whose source is the target itself are removed; conditions
                    // granted by other cards stay.
                    if (triggerCondition.SourceCardId == targetId)
                    {
                        executions.Add(new RemoveCondition(targetId, triggerCondition.ConditionId));
                    }
                });
                // Area conditions this character is the source of are removed, and what they gave
                // this character is undone.
                duel.Battlefield.ForeachAreaCondition(condition =>
                {
                    var triggerCondition = condition;
                    if (triggerCondition.SourceCardId == targetId)
                    {
                        var areaCondition = condition as AreaCondition;
                        if (areaCondition != null)
                        {
                            executions.Add(new RemoveAreaCondition(areaCondition.ConditionId));
                            executions.AddRange(areaCondition.ProcessCharacterLeave(duel, targetId));
                        }
                    }
                });
                // A fresh condition id is reserved through RegisterConditionId before the
                // SilenceCondition that uses it is set.
                var conditionId = duel.GetNextConditionId();
                executions.Add(new RegisterConditionId(conditionId));
                var silenceCondition = new SilenceCondition(sourceCardId, conditionId);
                executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, targetId, silenceCondition));
            }
            return executions;
        }
        /// <summary>
        /// ターゲットのハンドにあるカードのコストを変更する
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> ChangeHandCardCost(Duel duel, int sourceCardId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();
            var cardDesc = duel.FindCardDesc(sourceCardId);
            foreach (var target in targets)
            {
                var player = duel.GetPlayer(target.PlayerNo);
                var hand = player.GetHand();
                var handCards = hand.GetCardList();
                foreach (var handCard in handCards)
                {
                    var cardId = handCard.CardId;
                    var cost = handCard.CardCost;
                    var value = int.Parse(parameters[EvtaRel.Data.ParamType.Count.ToString()]);
                    var modifyType = parameters[EvtaRel.Data.ParamType.ModifyType.ToString()];
                    var handCardModifyType = HandCardCostModifyType.Set;
                    switch (modifyType)
                    {
                        case "Set":
                            cost = value;
                            handCardModifyType = HandCardCostModifyType.Set;
                            break;
                        case "Add":
                            cost = cost + value;
                            handCardModifyType = HandCardCostModifyType.Add;
                            break;
                    }

                    // The same UI execution is handed to SetHandCardCost and also added to the
                    // list right after it.
                    var exe = new HandCardCostUIExecution(conditionSourceCardId: sourceCardId, conditionSourceCharaName: cardDesc.Name, changeTargetCardId: cardId, handCardCostModifyType: handCardModifyType, value: value, changedCost: true);
                    executions.Add(new SetHandCardCost(
                                                        playerNo: target.PlayerNo
                                                        , cardId: cardId
                                                        , cost: cost
                                                        , exe: exe
                                               ));
                    executions.Add(exe);
                }
            }
            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> SplitCharacter(Duel duel, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();
            var simulated = duel.Clone() as Duel;
            var sourceSlot = simulated.Battlefield.FindSlot(sourceId);
            // A source not found on the clone yields an empty list.
            if (sourceSlot == null) return executions;
            var sourceCharacter = sourceSlot.GetCharacter();
            var token = parameters[ParamType.TokenName.ToString()];
            var attack = sourceCharacter.GetAttack();
            var hp = DuelCalculator.MultiplyDecimal(sourceCharacter.GetHp(), new decimal(0.5));
            Action<TargetInfo> recruitAction = (target) =>
            {
                //召喚のexecutionを積む
                var parameter = new Dictionary<string, string>();
                parameter.Add(ParamType.TokenName.ToString(), token);
                //keyにトークン名
                var recruitTargets = new List<TargetInfo>();
                recruitTargets.Add(target);
                PlayerNo targetPlayerNo = target.PlayerNo;
                // The target must belong to a player (not Neutral). Otherwise this target recruits
                // nothing but still takes the HP loss below.
                if (targetPlayerNo.IsPlayer() == false)
                {
                    UnityEngine.Debug.LogError("TriggerAction RecruitToken Failed");
                    return;
                }
                // TokenRecruit gets a new dictionary holding only TokenName, so this trigger's
                // other parameters do not reach it.
                var recruitExecutions = TokenRecruit(simulated, sourceId, parameter, recruitTargets, targetPlayerNo);
                foreach (var execution in recruitExecutions)
                {
                    execution.Execute(simulated);
                }
                executions.AddRange(recruitExecutions);
            };
            foreach (var target in targets)
            {
                recruitAction(target);
                //分割後のキャラクターのHPを使ってダメージを求める
                var damageValue = sourceCharacter.GetHp() - hp;
                executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(simulated, sourceId, -damageValue, false));
                executions.Add(new EnhanceAttackAndHpExecution(sourceId, 0, -damageValue));
            }
            return executions;
        }
        /// <summary>
        /// Merges a split character back into its split source when the two stand in neighboring
        /// slots. The candidates are replaced with the source's slot, the split character is
        /// removed, and its current HP is added to the source. Otherwise the list is empty and
        /// candidates stay as given.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> CombineCharacter(Duel duel, int sourceId, ref List<TargetInfo> candidates)
        {
            List<IExecution> executions = new List<IExecution>();
            Slot currentSlot = duel.Battlefield.FindSlot(sourceId);

            if (currentSlot == null)
                return executions;
            Character ch = currentSlot.GetCharacter();
            // Only a character carrying a SplitCondition can combine; that condition's
            // SourceCardId names the character it was split from.
            SplitCondition splitCondition = ch.GetCondition<SplitCondition>();
            if (splitCondition != null)
            {
                Slot sourceSlot = duel.Battlefield.FindSlot(splitCondition.SourceCardId);
                Character sourceChara = sourceSlot == null ? null : sourceSlot.GetCharacter();

                if (sourceChara != null)
                {
                    //Split後の人の位置が感がでターゲットすべき座標は一意ではないのでSplit元の座標を与える
                    if (currentSlot.IsNeighborSlot(sourceSlot))
                    {
                        // candidates is passed by ref and cleared in place, so the caller's list
                        // then holds only the source slot.
                        candidates.Clear();
                        candidates.Add(new TargetInfo(sourceChara.Controller, sourceSlot.SlotEnum, sourceChara.CardId, sourceChara.Name));
                        var currentHp = ch.GetHp();
                        executions.AddRange(DuelCalculator.CreateRemoveCharacterExecutions(duel, ch, null, AttackedType.None));
                        executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, sourceChara.CardId, currentHp, true));
                    }
                }

            }
            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> NovaAction(Duel duel, int sourceId, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            Slot sourceSlot = duel.Battlefield.FindSlot(sourceId);
            
            if (sourceSlot == null)  return executions;

            foreach (var target in targets)
            {
                Slot targetSlot = duel.Battlefield.GetSlot((SlotEnum) target.SlotEnum );

                executions.Add(new SetSlotFlag(targetSlot.SlotEnum, SlotFlag.Recruited, false));
                executions.Add(new SwapCharacter(sourceId, (int)target.CharacterId, sourceSlot.SlotEnum, targetSlot.SlotEnum));
            }
            return executions;
        }

        /// <summary>
        /// Moves the most recently used event card onto the source character when the slot the card
        /// was aimed at lies on the source's side. It returns nothing if no event card was used, if
        /// any character already holds an ActionCardTauntCondition for that card, or if the source
        /// is not on the battlefield.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> ActionCardTauntAction(Duel duel, int sourceId, ref List<TargetInfo> targets)
        {
            List<IExecution> executions = new List<IExecution>();
            if ( duel.UsedEventCardInfos.Count <= 0)
                return executions;
            
            // Peek reads without removing; the queue entry is replaced only by the Dequeue and
            // Enqueue executions added below.
            UsedEventCardInfo useEventCardInfo = duel.UsedEventCardInfos.Peek();
            int usedCardId = useEventCardInfo.cardId;
            List<Slot> activeCharacters = duel.Battlefield.GetCharacterSlots();

            foreach (var slot in activeCharacters)
            {
                var chara = slot.GetCharacter();
                ActionCardTauntCondition taunt = chara.GetCondition<ActionCardTauntCondition>();
                if (taunt != null && taunt.TauntAtionCardId == usedCardId)
                {
                    return executions;
                }
            }
            
            //使用済みイベントカードがTOで特定キャラ指定＆使用キャラ以外ならパターンがあてはまるのでとる
            Slot soureceSlot = duel.Battlefield.FindSlot(sourceId);
            if (soureceSlot == null)
                return executions;

            //イベントカードの実行内容を取りにいく
            string usedCardName = duel.FindCardDesc(usedCardId).Name;
            var triggerDatas = duel.TriggerTable.GetTriggerDatas(usedCardName, false);
            if (triggerDatas == null)
                return executions;

            // Only the first EventCard trigger is examined, because the break at the end of the
            // loop body skips later triggers whether or not this one matched.
            foreach (var triggerData in triggerDatas)
            {
                if (triggerData.Trigger != TriggerType.EventCard)
                    continue;

                //特定キャラじゃないといけない
                if( triggerData.TargettingData.TargettingInfos[0].TargettingBase == TargettingBase.SelectedSlot)
                {
                    //targettingを取る
                    targets = Targetting.GetActionCardTargets(duel, usedCardId, useEventCardInfo.playerNo, triggerData, useEventCardInfo);
                    Slot targetSlot = duel.Battlefield.GetSlot((SlotEnum)useEventCardInfo.slotEnum);
                    var targetChara = targetSlot.GetCharacter();
                    //使用者が挑発持ちじゃないときだけ実行する 
                    if (targetChara != null && targetChara.CardId != sourceId)
                    {
                        TargettingInfo targetingInfo = triggerData.TargettingData.TargettingInfos[0];
                        bool isPartySlot = targetingInfo.Filters.Contains(TargettingFilter.SelectedSlot);
                        // The card must filter on SelectedSlot and on Enemy or Character for the
                        // redirect to happen; targets pointing at the source itself are left
                        // alone.
                        bool isEnemy = targetingInfo.Filters.Contains(TargettingFilter.Enemy) || targetingInfo.Filters.Contains(TargettingFilter.Character);

                        if (targetSlot.PlayerNo == soureceSlot.PlayerNo )
                        {
                            if (isPartySlot)
                            {
                                if (isEnemy)
                                {
                                    // The queued entry is swapped for one whose slot is the
                                    // source's slot, keeping the original player and card id. The
                                    // taunt execution records which card the source has drawn onto
                                    // itself.
                                    executions.Add(new DequeueUsedEventCardInfo(usedCardName));
                                    useEventCardInfo = new UsedEventCardInfo(useEventCardInfo.playerNo, soureceSlot.SlotEnum, useEventCardInfo.cardId);
                                    executions.Add(new EnqueueUseEventCardInfo(useEventCardInfo));
                                    executions.Add(new ActionCardTauntExecution(soureceSlot.GetCharacter().CardId, usedCardId));
                                }
                            }
                        }
                    }
                }
                break;
            }
            return executions;

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> NotChargedAfterBattleLineAttack(Duel duel, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            foreach (var target in targets)
            {
                executions.Add(new SetCharacterFlag((int)target.CharacterId, CharacterFlag.ChargeAfterBattleLineAttack, false));
                executions.Add(new SetCharacterFlag((int)target.CharacterId, CharacterFlag.BattleLineAttack, false));
            }
            return executions;

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> AbominationAttackEnhance(Duel duel, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();
            var chara = duel.Battlefield.FindCharacter(sourceId);
            var enhance = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            foreach (var target in targets)
            {
                executions.AddRange(TriggerHelper.ProcessEnhanceAttackAndHp(duel, target, enhance, 0));
            }
            //条件表示
            var newAttack = chara.GetAttack() + int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            var requestedAttackValue = int.Parse(parameters[ParamType.HigherThanTargetAttack.ToString()]);
            if (newAttack < requestedAttackValue)
            {
                executions.Add( new ShowTriggerBattleLogByIndex(chara.Name, 0));
            }
            else
            {
                executions.Add(new ShowTriggerBattleLogByIndex(chara.Name, 1));
            }
            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> AbominationAction(Duel duel, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();
            var chara = duel.Battlefield.FindCharacter(sourceId);
            //移動直後のAttackの値と効果指定値の比較は行わず、強化数値込で値を比較する
            var newAttack = chara.GetAttack() + int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            var requestedAttackValue = int.Parse(parameters[ParamType.HigherThanTargetAttack.ToString()]);
            if (newAttack >= requestedAttackValue)
            {
                executions.AddRange(TriggerHelper.ProcessDamage(duel, sourceId, targets, newAttack));
                executions.AddRange(DuelCalculator.CreateExhaustCondition(duel, sourceId));
            }
            return executions;
        }
    }
}
