using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace EvtaRel.Duel
{
    /// <summary>
    /// The duel's rules as pure functions: each Create*Executions reads the duel and returns the executions that carry
    /// the rule out (nothing here changes the duel, except GetNextConditionId on the duel it is given).
    /// </summary>
    public static class DuelCalculator
    {
        #region Numbers

        /// <summary>
        /// Stat of a card at a level. The enhance table holds, per rarity, one percentage per level from level 1 on
        /// (100 = the card's own value); a level beyond the table uses its last entry. The AI penalty ratio adds that
        /// many percent on top.
        /// </summary>
        public static int GetCharacterAttackByLevel(int baseAttack, Dictionary<CardRarity, List<int>> enhanceTable, int level, CardRarity rarity, int penaltyRatio = 0)
        {
            return ApplyLevel(baseAttack, enhanceTable, level, rarity, penaltyRatio);
        }

        public static int GetCharacterHpByLevel(int baseHp, Dictionary<CardRarity, List<int>> enhanceTable, int level, CardRarity rarity, int penaltyRatio = 0)
        {
            return ApplyLevel(baseHp, enhanceTable, level, rarity, penaltyRatio);
        }

        private static int ApplyLevel(int value, Dictionary<CardRarity, List<int>> enhanceTable, int level, CardRarity rarity, int penaltyRatio)
        {
            decimal result = value;
            if (enhanceTable != null && enhanceTable.TryGetValue(rarity, out var ratios) && ratios != null && ratios.Count > 0 && level > 1)
                result = MultiplyDecimal(value, ratios[Math.Min(level - 1, ratios.Count - 1)] / 100m);
            if (penaltyRatio != 0)
                result = MultiplyDecimal((int)result, (100 + penaltyRatio) / 100m);
            return Math.Max(0, (int)result);
        }

        /// <summary>
        /// Rounds half away from zero: 5 x 0.5 gives 3, -5 x 0.5 gives -3.
        /// </summary>
        public static int MultiplyDecimal(int value, decimal ratio)
        {
            return (int)Math.Round(value * ratio, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// True with the given chance in percent (0 never, 100 always).
        /// </summary>
        public static bool CalculateRandomByProbability(int probability)
        {
            return RandomEx.Random.Next(0, 100) < probability;
        }

        #endregion

        #region Cards and triggers

        public static bool IsCharacterCard(Duel duel, int cardId)
        {
            var card = duel.FindCardDesc(cardId);
            return card != null && duel.CardFactory.GetCardData(card.Name).cardType.IsCharacterCard();
        }

        /// <summary>
        /// Leaders hurt by leader skill, event cards by event card, characters on the field by trigger.
        /// </summary>
        public static AttackedType FindAttackedType(Duel duel, int sourceId)
        {
            if (Duel.IsLeaderId(sourceId)) return AttackedType.LeaderSkill;
            var card = duel.FindCardDesc(sourceId);
            if (card != null && duel.Battlefield.FindCharacter(sourceId) == null && duel.CardFactory.GetCardData(card.Name).cardType == CardType.EventCard)
                return AttackedType.EventCard;
            return AttackedType.Trigger;
        }

        /// <summary>
        /// Card triggers run unless the battle config turns them off or a campaign script disables them.
        /// </summary>
        public static bool IsTriggerEnabled(Duel duel, PlayerNo playerNo)
        {
            return (duel.BattleConfig == null || duel.BattleConfig.EnableTrigger) && !duel.HasFlag(DuelFlag.CampaignDisableTrigger);
        }

        public static bool IsTriggerUsable(Duel duel, PlayerNo playerNo)
        {
            return playerNo.IsPlayer() && IsTriggerEnabled(duel, playerNo);
        }

        /// <summary>
        /// A used action card goes to the used zone; no rule of this engine returns it to the hand.
        /// </summary>
        public static bool IsActionCardReusable(Duel duel, int cardId)
        {
            return false;
        }

        /// <summary>
        /// An event card whose EventCard triggers need a target can only be used on a slot where each of them finds one.
        /// </summary>
        public static bool CheckEventCardUsable(Duel duel, PlayerNo playerNo, SlotEnum? targetSlotEnum, int cardId, List<TriggerData> triggerDatas)
        {
            foreach (var triggerData in triggerDatas)
            {
                var targetting = triggerData.TargettingData;
                if (triggerData.Trigger != TriggerType.EventCard || targetting == null || targetting.IsNontargetting)
                    continue;
                if (targetSlotEnum == null)
                    return false;
                var info = new UsedEventCardInfo(playerNo, targetSlotEnum, cardId);
                if (Targetting.GetActionCardTargets(duel, cardId, playerNo, triggerData, info).Count == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The recruit cost after a BeforeRecruit trigger of the card: a ChangeHandCardCost trigger sets ("Set") or adds
        /// ("Add") its Count at the card's level; other triggers leave the cost.
        /// </summary>
        public static int GetModifiedCardCost(Duel duel, CardDesc cardDesc, TriggerData triggerData, int cost)
        {
            if (triggerData.Action != ActionType.ChangeHandCardCost || triggerData.Parameters == null || !triggerData.Parameters.TryGetValue(cardDesc.Level, out var parameters))
                return cost;
            if (!parameters.TryGetValue(ParamType.Count.ToString(), out var countText) || !int.TryParse(countText, out var count))
                return cost;
            parameters.TryGetValue(ParamType.ModifyType.ToString(), out var modifyType);
            return Math.Max(0, modifyType == "Set" ? count : modifyType == "Add" ? cost + count : cost);
        }

        public static bool GetModifiedRecruitLockSlot(CardDesc cardDesc, TriggerData triggerData, bool hasLock)
        {
            return hasLock;
        }

        /// <summary>
        /// Slots an effect aimed at mainTarget reaches, for the target preview: the target slot itself.
        /// </summary>
        public static List<SlotEnum> GetTargetingFilterEffectRange(Duel duel, PlayerNo playerNo, SlotEnum mainTarget, int cardId, TriggerData triggerData)
        {
            return new List<SlotEnum> { mainTarget };
        }

        #endregion

        #region Stats, damage and removal

        public static List<IExecution> CreateAttackEnhanceExecutions(Duel duel, int cardId, int attack, bool isTrigger = false)
        {
            var executions = new List<IExecution>();
            var character = duel.Battlefield.FindCharacter(cardId);
            if (character == null || attack == 0) return executions;
            executions.Add(new SetCharacterAtk(cardId, Math.Max(0, character.GetAttack() + attack), attack));
            return executions;
        }

        /// <summary>
        /// Raising HP raises max HP and HP; lowering lowers both (max HP stays at least 1, so HP may reach 0 and knock out).
        /// </summary>
        public static List<IExecution> CreateHpEnhanceExecutions(Duel duel, int cardId, int hp, bool isTrigger = false)
        {
            var executions = new List<IExecution>();
            var character = duel.Battlefield.FindCharacter(cardId);
            if (character == null || hp == 0) return executions;
            var maxHp = Math.Max(1, character.MaxHP + hp);
            var newHp = Math.Min(maxHp, character.GetHp() + hp);
            executions.Add(new SetCharacterMaxHp(cardId, maxHp, false));
            executions.Add(new SetCharacterHp(cardId, newHp, hp, isTrigger));
            return executions;
        }

        /// <summary>
        /// Damage to a leader (leader id) or to a character. A character brought to 0 HP gets its attacked result, so the
        /// knockout step removes it; an Immortal character keeps 1 HP.
        /// </summary>
        public static List<IExecution> CreateDamageExecutions(Duel duel, int? sourceId, int cardId, int attackPoint, bool hasShot, AttackedType attackedType, bool hasFloatingMessage = true)
        {
            var executions = new List<IExecution>();
            var targetId = cardId;
            var damage = attackPoint;
            if (Duel.IsLeaderId(targetId))
            {
                var playerNo = targetId == DuelConstant.Player1LeaderId ? PlayerNo.Player1 : PlayerNo.Player2;
                var player = duel.GetPlayer(playerNo);
                if (player.IgnoreDamage) damage = 0;
                executions.Add(new SetLeaderHp(playerNo, player.HP - damage, damage, hasShot));
                return executions;
            }
            var character = duel.Battlefield.FindCharacter(targetId);
            if (character == null) return executions;
            var newHp = character.GetHp() - Math.Max(0, damage);
            if (newHp <= 0 && character.IsDisableKo()) newHp = 1;
            executions.Add(new SetCharacterHp(targetId, newHp, -damage, hasShot, hasFloatingMessage));
            if (newHp <= 0)
            {
                PlayerNo? knockouter = sourceId.HasValue && duel.FindCardDesc(sourceId.Value) != null ? duel.GetController(sourceId.Value) : (PlayerNo?)null;
                executions.Add(new SetCharacterAttackedResult(targetId, new CharacterAttackedResult(attackedType, sourceId, damage), knockouter));
            }
            return executions;
        }

        public static List<IExecution> CreateSlotDamageExecutions(Duel duel, int sourceId, SlotEnum slotEnum, int damage, bool hasShot, AttackedType attackedType)
        {
            var character = duel.Battlefield.GetSlot(slotEnum).GetCharacter();
            return character == null ? new List<IExecution>() : CreateDamageExecutions(duel, sourceId, character.CardId, damage, hasShot, attackedType, true);
        }

        /// <summary>
        /// Takes the character off the field and puts its card in its owner's used zone.
        /// </summary>
        public static List<IExecution> CreateRemoveCharacterExecutions(Duel duel, Character character, PlayerNo? knockoutedPlayerNo, AttackedType attackedType = AttackedType.None)
        {
            var executions = new List<IExecution>();
            var slot = duel.Battlefield.FindSlot(character.CardId);
            if (slot == null) return executions;
            executions.Add(new RemoveCharacter(character.CardId, slot.SlotEnum));
            executions.Add(new AddCardToUsedZone(character.Owner, character.CardId, character.IsToken));
            return executions;
        }

        public static List<IExecution> CreateExhaustCondition(Duel duel, int cardId)
        {
            var executions = new List<IExecution>();
            if (duel.Battlefield.FindCharacter(cardId) == null) return executions;
            var condition = new ExhaustCondition(cardId, duel.GetNextConditionId(), DuelConstant.ExhaustDuration);
            executions.Add(new RegisterConditionId(condition.ConditionId));
            executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, cardId, condition));
            return executions;
        }

        #endregion

        #region Combat

        /// <summary>
        /// A character moving onto an enemy deals its attack to the defender, who strikes back with counterRatio percent of
        /// its attack (if it can counter and survives or not: both blows land together).
        /// </summary>
        public static CombatPerSlotCharacterResult MoveCombatResult(Duel duel, int attackerId, int defenderId, int counterRatio)
        {
            var battlefield = duel.Battlefield;
            var attacker = battlefield.FindCharacter(attackerId);
            var defender = battlefield.FindCharacter(defenderId);
            var attackerSlot = battlefield.FindSlot(attackerId).SlotEnum;
            var defenderSlot = battlefield.FindSlot(defenderId).SlotEnum;
            var toDefender = attacker.CanAttack() ? attacker.GetAttack() : 0;
            var toAttacker = defender.CanCounterAttack() ? MultiplyDecimal(defender.GetAttack(), counterRatio / 100m) : 0;
            var slotExecutions = new List<IExecution>();
            slotExecutions.AddRange(CreateDamageExecutions(duel, attackerId, defenderId, toDefender, true, AttackedType.Battle, true));
            slotExecutions.AddRange(CreateDamageExecutions(duel, defenderId, attackerId, toAttacker, true, AttackedType.Battle, true));
            var attackerHp = attacker.GetHp() - toAttacker;
            var defenderHp = defender.GetHp() - toDefender;
            return new CombatPerSlotCharacterResult(slotExecutions, attacker.Controller, defender.Controller,
                new CombatCharacterResult(attackerId, attacker.Name, attackerSlot, toAttacker, attackerHp),
                new CombatCharacterResult(defenderId, defender.Name, defenderSlot, toDefender, defenderHp));
        }

        public static CombatSimulationInfo CombatSimulation(Duel duel, PlayerNo playerNo, SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            var attacker = duel.Battlefield.GetSlot(startSlotEnum).GetCharacter();
            var defender = duel.Battlefield.GetSlot(endSlotEnum).GetCharacter();
            if (attacker == null || defender == null) return new CombatSimulationInfo(0, false, 0, false);
            var result = MoveCombatResult(duel, attacker.CardId, defender.CardId, DuelConstant.DefenderCounterRatio);
            return new CombatSimulationInfo(result.Attacker.Damage, result.Attacker.Hp <= 0, result.Defender.Damage, result.Defender.Hp <= 0);
        }

        #endregion

        #region Battle lines

        /// <summary>
        /// Lines of the board (rows, lanes, diagonals, in GetAllLines order) whose every slot holds a character of the
        /// player that may match. Rows and diagonals need MinimumLineMatchCount slots, lanes MinimumLaneMatchCount.
        /// </summary>
        private static List<KeyValuePair<int, List<Slot>>> GetMatchedLines(Duel duel, PlayerNo playerNo, bool horizontal, bool vertical, bool diagonal)
        {
            var result = new List<KeyValuePair<int, List<Slot>>>();
            var lines = duel.Battlefield.GetAllLines();
            for (var i = 0; i < lines.Count; i++)
            {
                var kind = i < Battlefield.Row ? 0 : i < Battlefield.Row + Battlefield.Column ? 1 : 2;
                if ((kind == 0 && !horizontal) || (kind == 1 && !vertical) || (kind == 2 && !diagonal)) continue;
                if (IsMatchedLine(lines[i], playerNo, kind == 1 ? DuelConstant.MinimumLaneMatchCount : DuelConstant.MinimumLineMatchCount))
                    result.Add(new KeyValuePair<int, List<Slot>>(kind, lines[i]));
            }
            return result;
        }

        private static bool IsMatchedLine(List<Slot> line, PlayerNo playerNo, int minimumCount)
        {
            return line.Count >= minimumCount && line.All(slot =>
            {
                var character = slot.GetCharacter();
                return character != null && character.Controller == playerNo && character.IsAlloutAttackUsable();
            });
        }

        public static HashSet<Slot> GetMatchedSlots(Duel duel, PlayerNo playerNo, bool horizontal, bool vertical, bool diagonal)
        {
            return new HashSet<Slot>(GetMatchedLines(duel, playerNo, horizontal, vertical, diagonal).SelectMany(pair => pair.Value));
        }

        /// <summary>
        /// The player's slots on the lines through one slot that the player matches. With checkSelf false the slot itself
        /// counts as the player's whoever holds it (an unoccupied character there is claimed by a match around it), and
        /// is left out of the result.
        /// </summary>
        public static HashSet<Slot> GetMatchedSlotsWithEnum(Duel duel, PlayerNo playerNo, SlotEnum slotEnum, bool checkSelf)
        {
            var result = new HashSet<Slot>();
            foreach (var line in duel.Battlefield.GetAllLines(slotEnum))
            {
                var isLane = line.All(slot => slot.GetLane() == slotEnum.GetLane());
                var others = line.Where(slot => slot.SlotEnum != slotEnum).ToList();
                var minimum = isLane ? DuelConstant.MinimumLaneMatchCount : DuelConstant.MinimumLineMatchCount;
                if (line.Count >= minimum && IsMatchedLine(checkSelf ? line : others, playerNo, 0))
                    result.UnionWith(checkSelf ? line : others);
            }
            return result;
        }

        public static bool IsBattleLineAttackUsable(Duel duel, PlayerNo playerNo)
        {
            return GetMatchedSlots(duel, playerNo, true, true, true).Any(slot => slot.GetCharacter().CanAttack());
        }

        public static bool IsBattleLineAttackContainsTargetCharacter(Duel duel, PlayerNo playerNo, int cardId, bool horizontal, bool vertical, bool diagonal)
        {
            return GetMatchedSlots(duel, playerNo, horizontal, vertical, diagonal).Any(slot => slot.GetCharacter().CardId == cardId);
        }

        /// <summary>
        /// Every character on a matched line that can attack strikes the opposing leader once, in slot order.
        /// </summary>
        public static List<IExecution> CreateBattleLineAttackExecutions(Duel duel, PlayerNo playerNo)
        {
            var executions = new List<IExecution>();
            var lines = GetMatchedLines(duel, playerNo, true, true, true);
            var attackers = lines.SelectMany(pair => pair.Value).Distinct().Where(slot => slot.GetCharacter().CanAttack())
                .OrderBy(slot => slot.SlotEnum.GetIndex()).Select(slot => slot.GetCharacter()).ToList();
            if (attackers.Count == 0) return executions;
            var defenderNo = playerNo.GetOppositePlayerNo();
            var defender = duel.GetPlayer(defenderNo);
            var hp = defender.HP;
            var results = new List<CombatPerSlotLeaderResult>();
            foreach (var attacker in attackers)
            {
                var damage = defender.IgnoreDamage ? 0 : attacker.GetAttack();
                hp -= damage;
                var slotEnum = duel.Battlefield.FindSlot(attacker.CardId).SlotEnum;
                results.Add(new CombatPerSlotLeaderResult(playerNo, defenderNo, new CombatCharacterResult(attacker.CardId, attacker.Name, slotEnum, 0, attacker.GetHp()),
                    new CombatLeaderResult(damage, hp), new List<IExecution>()));
            }
            executions.Add(new AllOutAttack(playerNo, results, attackers.Select(attacker => attacker.Name).ToList(), hp <= 0, defender.HP >= defender.MaxHp, true,
                lines.Any(pair => pair.Key == 0), lines.Any(pair => pair.Key == 1), lines.Any(pair => pair.Key == 2)));
            executions.Add(new SetLeaderHp(defenderNo, hp, defender.HP - hp, true));
            return executions;
        }

        /// <summary>
        /// For each empty slot where the card could be recruited, how many battle lines it would complete.
        /// </summary>
        public static EnumDictionary<SlotEnum, int> GetRecommendRecruitMatchingSlots(Duel duel, PlayerNo playerNo, int cardId)
        {
            var result = new EnumDictionary<SlotEnum, int>();
            foreach (var slot in duel.Battlefield.GetSlots().Values)
            {
                if (slot.GetCharacter() != null || !slot.AbleToRecruit()) continue;
                var count = 0;
                foreach (var line in duel.Battlefield.GetAllLines(slot.SlotEnum))
                {
                    var isLane = line.All(s => s.GetLane() == slot.GetLane());
                    var minimum = isLane ? DuelConstant.MinimumLaneMatchCount : DuelConstant.MinimumLineMatchCount;
                    if (line.Count >= minimum && line.All(s => s == slot || (s.GetCharacter() != null && s.GetCharacter().Controller == playerNo)))
                        count++;
                }
                result[slot.SlotEnum] = count;
            }
            return result;
        }

        /// <summary>
        /// Whether the character, moved to the end slot (whose occupant is taken as beaten), would leave its player with a
        /// matched line; damage is what that battle-line attack would deal to the opposing leader.
        /// </summary>
        public static bool CanMakeBattleLineAfterMove(Duel duel, out int damage, SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            damage = 0;
            var character = duel.Battlefield.GetSlot(startSlotEnum).GetCharacter();
            if (character == null) return false;
            var simulated = duel.Clone() as Duel;
            var defender = simulated.Battlefield.GetSlot(endSlotEnum).GetCharacter();
            if (defender != null) simulated.Battlefield.RemoveCharacter(defender.CardId);
            simulated.Battlefield.MoveCharacter(character.CardId, endSlotEnum);
            var matched = GetMatchedSlots(simulated, character.Controller, true, true, true);
            damage = matched.Select(slot => slot.GetCharacter()).Where(attacker => attacker.CanAttack()).Sum(attacker => attacker.GetAttack());
            return matched.Count > 0;
        }

        #endregion

        #region Moves, swaps and resources

        /// <summary>
        /// Moves the character to a slot without a character; the slot conditions of the new slot (a cosmic cube) then act
        /// on the character that entered. isTrigger marks a move made by an effect (no move message).
        /// </summary>
        public static List<IExecution> CreateMoveExecutions(Duel duel, SlotEnum startSlotEnum, SlotEnum endSlotEnum, bool isTrigger)
        {
            var executions = new List<IExecution>();
            var character = duel.Battlefield.GetSlot(startSlotEnum).GetCharacter();
            if (character == null || duel.Battlefield.GetSlot(endSlotEnum).GetCharacter() != null) return executions;
            var endSlot = duel.Battlefield.GetSlot(endSlotEnum);
            var move = new MoveCharacter(character.CardId, startSlotEnum, endSlotEnum, !isTrigger, endSlot.GetResource());
            executions.Add(move);
            var simulated = duel.Clone() as Duel;
            move.Execute(simulated);
            simulated.Battlefield.GetSlot(endSlotEnum).ForeachSlotCondition(condition => executions.AddRange(condition.ProcessCharacterEnterSlot(simulated, endSlotEnum)));
            return executions;
        }

        public static List<IExecution> CreateSwapExecutions(Duel duel, SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            var start = duel.Battlefield.GetSlot(startSlotEnum).GetCharacter();
            var end = duel.Battlefield.GetSlot(endSlotEnum).GetCharacter();
            if (start != null && end != null)
                return new List<IExecution> { new SwapCharacter(start.CardId, end.CardId, startSlotEnum, endSlotEnum) };
            if (start != null) return CreateMoveExecutions(duel, startSlotEnum, endSlotEnum, true);
            if (end != null) return CreateMoveExecutions(duel, endSlotEnum, startSlotEnum, true);
            return new List<IExecution>();
        }

        /// <summary>
        /// Moves the cosmic cube of one slot to another slot that has none.
        /// </summary>
        public static List<IExecution> CreateMoveResourceExecutions(Duel duel, SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            var executions = new List<IExecution>();
            var cube = duel.Battlefield.GetSlot(startSlotEnum).GetResourceCondition();
            if (cube == null || duel.Battlefield.GetSlot(endSlotEnum).HasResource()) return executions;
            executions.Add(new RemoveSlotCondition(startSlotEnum, cube.ConditionId));
            executions.Add(new SetSlotCondition(endSlotEnum, (SlotCondition)cube.Clone()));
            executions.Add(new DropCosmicCube(endSlotEnum, cube.ShardCount, DropCosmicCube.CubeState.Moved));
            return executions;
        }

        public static List<IExecution> CreateSwapResourceExecutions(Duel duel, SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            var executions = new List<IExecution>();
            var startCube = duel.Battlefield.GetSlot(startSlotEnum).GetResourceCondition();
            var endCube = duel.Battlefield.GetSlot(endSlotEnum).GetResourceCondition();
            if (startCube != null) executions.Add(new RemoveSlotCondition(startSlotEnum, startCube.ConditionId));
            if (endCube != null) executions.Add(new RemoveSlotCondition(endSlotEnum, endCube.ConditionId));
            if (startCube != null) executions.Add(new SetSlotCondition(endSlotEnum, (SlotCondition)startCube.Clone()));
            if (endCube != null) executions.Add(new SetSlotCondition(startSlotEnum, (SlotCondition)endCube.Clone()));
            return executions;
        }

        /// <summary>
        /// Shards in a cube dropped at this turn: from the fragment table when the battle config uses it, else 1.
        /// </summary>
        public static int GetCurrentShardCount(Duel duel, PlayerNo playerNo, int turn)
        {
            if (duel.BattleConfig != null && duel.BattleConfig.EnableUseFragmentTable && duel.TurnByCosmicFragmentTable != null)
                return duel.TurnByCosmicFragmentTable.GetFragmentCountByTurn(turn);
            return 1;
        }

        /// <summary>
        /// Drops count cosmic cubes on random free slots (no character, no cube, not locked).
        /// </summary>
        public static List<IExecution> CreateDropCosmicCubeExecutions(Duel duel, PlayerNo playerNo, int count, bool createImmediately = false)
        {
            var executions = new List<IExecution>();
            if (duel.HasFlag(DuelFlag.DisableDropResource)) return executions;
            var free = duel.Battlefield.GetSlots().Values.Where(slot => slot.IsEmpty() && !slot.HasResource() && !slot.IsLocked()).ToList();
            for (var i = 0; i < count && free.Count > 0; i++)
            {
                var slot = free[RandomEx.Random.Next(free.Count)];
                free.Remove(slot);
                var shardCount = GetCurrentShardCount(duel, playerNo, duel.Turn);
                var condition = new CosmicCubeCondition(-1, duel.GetNextConditionId(), shardCount, createImmediately, DropCosmicCube.CubeState.Dropped);
                executions.AddRange(SlotConditionFactory.CreateSetSlotConditionExecution(duel, slot.SlotEnum, condition));
                executions.Add(new DropCosmicCube(slot.SlotEnum, shardCount, DropCosmicCube.CubeState.Dropped, createImmediately));
                executions.Add(new RegisterConditionId(condition.ConditionId));
            }
            return executions;
        }

        /// <summary>
        /// Locks a slot; a lock from a script (sourceId -1) lasts until unlocked, one from a card for a turn.
        /// </summary>
        public static List<IExecution> CreateLockSlotExecution(Duel duel, int sourceId, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            var slot = duel.Battlefield.GetSlot(slotEnum);
            if (slot.IsLocked()) return executions;
            var condition = new LockSlotCondition(sourceId, duel.GetNextConditionId(), sourceId == -1 ? int.MaxValue : 1);
            executions.AddRange(SlotConditionFactory.CreateSetSlotConditionExecution(duel, slotEnum, condition));
            executions.Add(new RegisterConditionId(condition.ConditionId));
            return executions;
        }

        public static List<IExecution> CreateUnLockSlotExecution(Duel duel, int sourceId, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            var slot = duel.Battlefield.GetSlot(slotEnum);
            var locks = new List<SlotCondition>();
            slot.ForeachSlotCondition(condition => { if (condition is LockSlotCondition && condition.SourceId == sourceId) locks.Add(condition); });
            foreach (var condition in locks)
                executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, slotEnum, condition.ConditionId));
            return executions;
        }

        #endregion

        #region Library and hand

        /// <summary>
        /// The same cards in a random order fixed by the seed (Fisher-Yates).
        /// </summary>
        public static List<CardDesc> InitialShuffleCardDesc(Duel duel, PlayerNo playerNo, List<CardDesc> cards, int seed)
        {
            var random = new Random(seed);
            var result = new List<CardDesc>(cards);
            for (var i = result.Count - 1; i > 0; i--)
            {
                var j = random.Next(i + 1);
                (result[i], result[j]) = (result[j], result[i]);
            }
            return result;
        }

        /// <summary>
        /// Draws up to count cards from the top of the library, skipping cards the duel forbids drawing.
        /// </summary>
        public static List<IExecution> CreateDrawCardExecutions(Duel duel, PlayerNo playerNo, int count, bool isReplaced)
        {
            var executions = new List<IExecution>();
            var library = duel.GetPlayer(playerNo).GetLibrary().GetCardList();
            var banned = duel.NotToDrawCardsList ?? new List<string>();
            var drawn = library.Where(card => !banned.Contains(card.Name)).Take(Math.Max(0, count)).Select(card => card.CardId).ToList();
            if (drawn.Count > 0)
                executions.Add(new DrawCard(playerNo, drawn, library.Count - drawn.Count, isReplaced));
            return executions;
        }

        /// <summary>
        /// Puts the chosen hand cards at the bottom of the library and draws as many, marked as replaced.
        /// </summary>
        public static List<IExecution> CreateReplaceCardExecutions(Duel duel, PlayerNo playerNo, int count, List<int> cardIdList, bool isReplaced)
        {
            var executions = new List<IExecution>();
            var simulated = duel.Clone() as Duel;
            var draws = CreateDrawCardExecutions(simulated, playerNo, count, isReplaced);
            executions.AddRange(draws);
            executions.Add(new RemoveHandCard(playerNo, new List<int>(cardIdList)));
            foreach (var cardId in cardIdList)
                executions.Add(new AddCardToLibrary(playerNo, cardId));
            return executions;
        }

        #endregion

        #region Geometry

        public static bool IsValidLineLane(int line, int lane)
        {
            return line >= 0 && line < Battlefield.Row && lane >= 0 && lane < Battlefield.Column;
        }

        public static float GetSlotDistance(SlotEnum a, SlotEnum b)
        {
            var line = a.GetLine() - b.GetLine();
            var lane = a.GetLane() - b.GetLane();
            return (float)Math.Sqrt(line * line + lane * lane);
        }

        /// <summary>
        /// Every other slot paired with its distance from the given one, nearest first.
        /// </summary>
        public static List<SlotDistancePair> GetSlotDistancePairs(Duel duel, Slot targetSlot)
        {
            return duel.Battlefield.GetSlots().Values.Where(slot => slot != targetSlot)
                .Select(slot => new SlotDistancePair(targetSlot, slot)).OrderBy(pair => pair.Distance).ToList();
        }

        public static List<Slot> GetSortedList<T>(List<Slot> slots, Func<Slot, T> keySelector, bool isAscending)
        {
            return isAscending ? slots.OrderBy(keySelector).ToList() : slots.OrderByDescending(keySelector).ToList();
        }

        #endregion

        public static void EndDuel(Duel duel, PlayerNo winner, DateTime duelEndTime, bool isForceLose)
        {
            duel.EndDuel(winner, duelEndTime, isForceLose);
        }
    }
}
