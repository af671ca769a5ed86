/*
 * Builds lists of pending IExecution steps for leader and item skills in a duel and returns each
 * list to the caller. Most public methods read their numbers or text from the string parameter
 * dictionary, keyed by ParamType names. They check duel, player or battlefield state and pass the
 * actual effect to TriggerHelper, ConditionFactory or sibling TriggerAction methods such as
 * KnockOut, Condition, RandomDamageEach and ChangeSlotResourceCount. Random rolls share one Random
 * field. Some skills reuse others: StarLordLeaderSkill runs BlackWidowLeaderSkill once its cost
 * check passes, and private helpers read player flags and locate battlefield slots.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Execute = System.Collections.Generic.List<EvtaRel.Duel.Execution.IExecution>;

namespace EvtaRel.Duel
{
    public static partial class TriggerAction
    {
        /// <summary>
        /// Shared by BlackWidowLeaderSkill and VenomLeaderSkill. Both add 1 to the configured
        /// maximum before calling Next, because Next excludes its upper bound, so the configured
        /// maximum itself can be rolled.
        /// </summary>
        private static readonly Random RANDOM = new Random();
        
        /// <summary>
        /// Negates both configured enhancement amounts so the enhance helper lowers the stats
        /// instead of raising them. For example, AttackEnhance "2" and HpEnhance "3" become -2 and
        /// -3 for every target. Both keys must be present and parse as integers, otherwise
        /// int.Parse or the dictionary lookup throws before any step is built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute ReduceAttackAndHp(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            var attack = int.Parse(parameters[ParamType.AttackEnhance.ToString()]) * -1; // 공격향상
            var hp = int.Parse(parameters[ParamType.HpEnhance.ToString()]) * -1; // 체력향상
            
            foreach (var targetInfo in targets)
            {
                executions.AddRange(TriggerHelper.ProcessEnhanceAttackAndHp(duel, targetInfo, attack, hp));
            }
            
            return executions;
        }
        
        /// <summary>
        /// [8,2,1] 인피니티 건틀릿 무한의 건틀릿 내(필드)에 있는 블랙 오더 로키를 무한의 로키 : 블랙 오더로 변신(본래의 강화값은 유지). HQ에 있던 블랙 오더 로키가 필드에 나오면 블랙 오더 로키를 무한의 로키 : 블랙 오더로 변신.
        /// [9,2,1] 인피니티 건틀릿 무한의 건틀릿 내(필드)에 있는 블랙 오더 로키를 무한의 로키 : 블랙 오더로 변신(본래의 강화값은 유지). HQ에 있던 블랙 오더 로키가 필드에 나오면 블랙 오더 로키를 무한의 로키 : 블랙 오더로 변신.
        ///
        /// ##이번패치
        /// ITEM_CARD_INFINITY_GAUNTLET(무한의 건틀릿) Skill/9/1 조건변경 "블랙 오더 로키" 변경 -> "현재호칭에 '블랙오더'가 있는 캐릭터"로 변경
        /// ITEM_CARD_INFINITY_GAUNTLET(무한의 건틀릿) Skill/8/1 조건변경 "블랙 오더 로키" 변경 -> "현재호칭에 '블랙오더'가 있는 캐릭터"로 변경
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute InfinityGauntletAction(Duel duel, List<TargetInfo> targets, PlayerNo pno, int sourceId, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            var targetCurrentAlias = parameters[ParamType.TargetCurrentAlias.ToString()]; // 대상의현재호칭
            foreach (var target in targets)
            {
                int id = target.CharacterId.Value;
                var character = duel.Battlefield.FindCharacter(id);
                // Substring test on the character's current alias chooses the branch. A match
                // transforms the character into the TransformTargetName card with sourceId as the
                // source. Any other target gets an attack boost and then damage instead. The
                // transform name and the number settings are read only inside the branch that
                // needs them.
                if (character.CardData.currentAlias.Contains(targetCurrentAlias))
                {
                    var transformName = parameters[ParamType.TransformTargetName.ToString()]; // 변신이름
                    executions.AddRange(TriggerHelper.ProcessTransformCharacter(duel, pno, sourceId, id, transformName));
                }
                else
                {
                    var attack = int.Parse(parameters[ParamType.AttackEnhance.ToString()]); // 공격향상
                    var damage = int.Parse(parameters[ParamType.Damage.ToString()]); // 데미지

                    // Queues the attack boost ahead of the damage, so the enhancement comes first
                    // in the returned list. HP enhancement is 0 here.
                    executions.AddRange(TriggerHelper.ProcessEnhanceAttackAndHp(duel, target, attack, 0));
                    executions.AddRange(TriggerHelper.ProcessDamage(duel, sourceId, new List<TargetInfo> { target }, damage));
                }
            }
            return executions;
        }
        
        /// <summary>
        /// Deals the leader's FlameDamage to each target slot that holds a character controlled by
        /// the other player. Empty slots and this player's own characters are skipped. Damage is
        /// credited to the leader id looked up from playerNo, not to any card.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute SurtLeaderSkill(Duel duel, PlayerNo playerNo, Leader leader, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            var flameDamage = (leader as SurturLeader).FlameDamage;
            var leaderId = Duel.GetLeaderId(playerNo);
            foreach (var target in targets)
            {
                var slot = duel.Battlefield.GetSlot(target.SlotEnum.Value);
                if (slot.GetCharacter() == null || slot.GetCharacter().Controller == playerNo)
                    continue;

                executions.AddRange(TriggerHelper.ProcessDamage(duel, leaderId, new List<TargetInfo> { target }, flameDamage));
            }

            // A NoFunction step is added when no damage was queued, for example when every target
            // slot is empty or friendly. The caller therefore always receives a list with at least
            // one step.
            if (executions.Count <= 0)
                executions.Add(new NoFunction());
            
            return executions;
        }
        
        /// <summary>
        /// Fires only when the owning player's HP is at or below LowerThanTargetHP. With a
        /// threshold of 10, HP 10 fires and HP 11 returns an empty list. On firing, all targets are
        /// damaged in one call with leaderId as the source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute BlackPantherLeaderSkill(Duel duel, PlayerNo playerNo, int leaderId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            var player = duel.GetPlayer(playerNo);
            var lowerThanTargetHpParam = int.Parse(parameters[ParamType.LowerThanTargetHP.ToString()]); // 대상의체력초과미만
            if (player.HP <= lowerThanTargetHpParam)
            {
                var damage = int.Parse(parameters[ParamType.Damage.ToString()]); // 데미지
                executions.AddRange(TriggerHelper.ProcessDamage(duel, leaderId, targets, damage));
            }
            
            return executions;
        }
        
        /// <summary>
        /// Gated on the player's resource count reaching MinCount. The same targets and parameter
        /// dictionary then go to ChangeSlotResourceCount, which reads its own keys from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute IronmanLeaderSkill(Duel duel, PlayerNo playerNo, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            var player = duel.GetPlayer(playerNo);
            var minCount = int.Parse(parameters[ParamType.MinCount.ToString()]);
            if (player.ResourceCount >= minCount)
            {
                executions.AddRange(ChangeSlotResourceCount(duel, targets, parameters));
            }
            
            return executions;
        }

        /// <summary>
        /// Needs at least MinCount targets. It then moves resources from the opponent to this
        /// player, and only when the opponent holds at least one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute SpidermanLeaderSkill(Duel duel, PlayerNo playerNo, int leaderId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            var minCount = int.Parse(parameters[ParamType.MinCount.ToString()]);
            if (targets.Count < minCount)
                return executions;

            var oppPlayerNo = playerNo.GetOppositePlayerNo();
            var oppPlayer = duel.GetPlayer(oppPlayerNo);
            if (oppPlayer.ResourceCount >= 1)
            {
                // INFO 리소스 뺏을 수 있는 개수는 제한
                var count = int.Parse(parameters[ParamType.Count.ToString()]);
                // With Count 3 and an opponent holding 2, only 2 move. The opponent's loss is
                // queued before the player's gain, and both use leaderId as the source.
                count = Math.Min(count, oppPlayer.ResourceCount);

                executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, oppPlayerNo, -count, leaderId));
                executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, playerNo, count, leaderId));
            }
            
            return executions;
        }

        /// <summary>
        /// Each target gets its own roll, inclusive of both bounds: min 1 and max 3 yields 1, 2 or
        /// 3. The roll becomes an HP enhancement condition owned by leaderId and set on the
        /// target's character.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute BlackWidowLeaderSkill(Duel duel, PlayerNo playerNo, int leaderId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            var randomMinHpEnhance = int.Parse(parameters[ParamType.RandomMinHpEnhance.ToString()]);
            var randomMaxHpEnhance = int.Parse(parameters[ParamType.RandomMaxHpEnhance.ToString()]);
            foreach (var target in targets)
            {
                var hp = RANDOM.Next(randomMinHpEnhance, randomMaxHpEnhance + 1);
                // Takes a fresh condition id per target and queues its RegisterConditionId step
                // before the steps that set the condition using that id.
                var conditionId = duel.GetNextConditionId();
                executions.Add(new RegisterConditionId(conditionId));

                var hpEnhanceCondition = new HpEnhanceCondition(leaderId, conditionId, hp, null);
                executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, target.CharacterId.Value, hpEnhanceCondition));
            }

            return executions;
        }

        /// <summary>
        /// Rolls TargetProbability separately for each target. Each success queues a UseActionCard
        /// step for that target's slot and character on behalf of playerNo, so any number of
        /// targets, from none to all, may be chosen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute WaspLeaderSkill(Duel duel, PlayerNo playerNo, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            var targetProbability = int.Parse(parameters[ParamType.TargetProbability.ToString()]);
            foreach (var target in targets)
            {
                if (DuelCalculator.CalculateRandomByProbability(targetProbability))
                {
                    executions.Add(new UseActionCard(playerNo, target.SlotEnum, target.CharacterId.Value, true, true));
                }
            }
            
            return executions;
        }
        
        /// <summary>
        /// Handles targets by type. Leader targets lose a random amount of HP within the inclusive
        /// range. Character targets gain AttackEnhance from leaderId. Other target types add
        /// nothing. Keys are read only inside the branch that uses them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute VenomLeaderSkill(Duel duel, PlayerNo playerNo, int leaderId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            foreach (var targetInfo in targets)
            {
                if (targetInfo.TargetType == TargetInfo.Type.Leader)
                {
                    var randomMinHpEnhance = int.Parse(parameters[ParamType.RandomMinHpEnhance.ToString()]);
                    var randomMaxHpEnhance = int.Parse(parameters[ParamType.RandomMaxHpEnhance.ToString()]);
                    var hp = RANDOM.Next(randomMinHpEnhance, randomMaxHpEnhance + 1);

                    executions.AddRange(TriggerHelper.ProcessDecreaseHp(duel, new List<TargetInfo> { targetInfo }, hp));
                }

                else if (targetInfo.TargetType == TargetInfo.Type.Character)
                {
                    var attack = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
                    executions.AddRange(TriggerHelper.ProcessEnhanceAttack(duel, targetInfo, leaderId, attack, null));
                }
            }
            
            return executions;
        }

        /// <summary>
        /// Needs at least one target and ResourceCount of at least TargetCount. It then pays
        /// TargetCount resources and knocks out every target as a leader skill attack. TargetCount
        /// 4 with 3 resources yields an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute ThanosLeaderSkill(Duel duel, PlayerNo playerNo, int leaderId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            if (targets.Count > 0)
            {
                var player = duel.GetPlayer(playerNo);
                var targetCount = int.Parse(parameters[ParamType.TargetCount.ToString()]);
                if (player.ResourceCount >= targetCount)
                {
                    executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, playerNo, -targetCount, leaderId));
                    executions.AddRange(KnockOut(duel, targets, leaderId, AttackedType.LeaderSkill));
                }
            }
            
            return executions;
        }

        /// <summary>
        /// Works like BlackWidowLeaderSkill but with a fixed AttackEnhance value. Each target gets
        /// a newly registered condition id and an attack enhancement condition owned by leaderId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute CaptainGalleniaLeaderSkill(Duel duel, PlayerNo playerNo, int leaderId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            var attack = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            foreach (var target in targets)
            {
                var conditionId = duel.GetNextConditionId();
                executions.Add(new RegisterConditionId(conditionId));

                var attackCondition = new AttackEnhanceCondition(leaderId, conditionId, null, attack, false);
                executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, target.CharacterId.Value, attackCondition));
            }
            
            return executions;
        }
        
        /// <summary>
        /// Passes the parameters and targets directly to RandomDamageEach with leaderId as the
        /// damage source. playerNo is not used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute ThorOdinsonLeaderSkill(Duel duel, PlayerNo playerNo, int leaderId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            executions.AddRange(RandomDamageEach(duel, parameters, targets, leaderId));
            return executions;
        }

        /// <summary>
        /// Compares the cost of the most recently used card with Count. A cost of 5 against Count 4
        /// passes and runs BlackWidowLeaderSkill with the same parameters, so RandomMinHpEnhance
        /// and RandomMaxHpEnhance must also be present. A null cost, meaning the flag is absent,
        /// yields an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute StarLordLeaderSkill(Duel duel, PlayerNo playerNo, int leaderId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new Execute();
            var player = duel.GetPlayer(playerNo);
            var recentCardCost = GetRecentUsedCardCost(player);
            var conditionCost = int.Parse(parameters[ParamType.Count.ToString()]);
            if (recentCardCost != null && conditionCost <= recentCardCost)
            {
                executions.AddRange(BlackWidowLeaderSkill(duel, playerNo, leaderId, targets, parameters));
            }
            
            return executions;
        }
        
        /// <summary>
        /// Returns null when the player lacks the RecentUsedCardCost flag. Otherwise it returns the
        /// value of the first matching entry in GetFlags. The break means the += adds exactly one
        /// value to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int? GetRecentUsedCardCost(Player player)
        {
            if (!player.HasFlag(PlayerFlag.RecentUsedCardCost))
            {
                return null;
            }

            int recentUsedCardCost = 0;
            var flags = player.GetFlags();
            foreach (var flagPair in flags)
            {
                if (flagPair.Key == PlayerFlag.RecentUsedCardCost)
                {
                    recentUsedCardCost += flagPair.Value;

                    break;
                }
            }

            return recentUsedCardCost;
        }
        
        /// <summary>
        /// Queues LivingFlameExecution first, then removal steps for every YmirLeaderSkillCondition
        /// on the characters in this player's character slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute TheEternalFlame(Duel duel, PlayerNo playerNo)
        {
            var executions = new Execute();

            executions.Add(new LivingFlameExecution());
            var characterSlotList = duel.Battlefield.GetCharacterSlots(playerNo);
            foreach (var slot in characterSlotList)
            {
                var chara = slot.GetCharacter();
                var conditionList = chara.GetConditionList();

                // Walks the condition list from the end. This keeps the indices still to be
                // visited valid if an entry is removed while the loop runs.
                for (int i = conditionList.Count - 1; i >= 0; i--)
                {
                    if (conditionList[i] is YmirLeaderSkillCondition ymirLeaderSkillCondition)
                    {
                        executions.AddRange(ymirLeaderSkillCondition.ProcessRemoveCondition(duel, chara.CardId));
                    }
                }
            }

            return executions;
        }
        
        /// <summary>
        /// Returns a single OdinForceExecution step. No duel state is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute OdinForce()
        {
            var executions = new Execute();
            executions.Add(new OdinForceExecution());
           
            return executions;
        }
        
        /// <summary>
        /// Returns a single HeimdallsClairvoyanceExecution step. No duel state is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute HeimdallsClairvoyance()
        {
            var executions = new Execute();
            executions.Add(new HeimdallsClairvoyanceExecution());
           
            return executions;
        }
        
        /// <summary>
        /// 아군 캐릭터 카드 전부 HP 0
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute FearOfDeath(Duel duel, List<TargetInfo> targets, int id)
        {
            var executions = new Execute();
            
            executions.Add(new FearOfDeathExecution());
            
            // The controller of id is passed with every attacked result below, alongside id itself
            // as the attacker.
            PlayerNo playerNo = duel.GetController(id);
            foreach (var target in targets)
            {
                // For each target, sets HP to 0 and then records a leader skill attacked result
                // from id. These steps follow the single FearOfDeathExecution queued above.
                executions.Add(new SetCharacterHp(target.CharacterId.Value, 0, -9999, true, true));
                executions.Add(new SetCharacterAttackedResult(target.CharacterId.Value,
                    new CharacterAttackedResult(AttackedType.LeaderSkill, id, int.MaxValue, false), playerNo));
            }

            return executions;
        }

        /// <summary>
        /// Heals each target player's leader by HealPoint, capped at the missing HP. With MaxHp 30,
        /// HP 25 and HealPoint 8, the heal is 5 and the new HP is 30. Players already at full HP
        /// get no step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute HelaLeaderSkill(Duel duel, PlayerNo playerNo, Leader leader, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            Execute executions = new Execute();
            foreach (TargetInfo targetInfo in targets)
            {
                Player player = duel.GetPlayer(targetInfo.PlayerNo);
                if (player.HP < player.MaxHp)
                {
                    int healPoint = (leader as HelaLeader).HealPoint;
                    healPoint = Math.Min(healPoint, player.MaxHp - player.HP);
                    int hp = player.HP + healPoint;

                    // The HP is read from targetInfo.PlayerNo, and the result is written to the
                    // leader of that same player.
                    executions.Add(new SetLeaderHp(targetInfo.PlayerNo, hp, healPoint, true));
                }
            }
            
            return executions;
        }
        
        /// <summary>
        /// Passes the targets and parameters directly to Condition with leaderId as the source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Execute YmirLeaderSkill(Duel duel, PlayerNo playerNo, int leaderId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            Execute executions = new Execute();
            executions.AddRange(Condition(duel, targets, leaderId, parameters));
           
            return executions;
        }
        
        /// <summary>
        /// True when the paired slot currently holds a character.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasCharacter(SlotDistancePair slotDistancePair)
        {
            return slotDistancePair.Slot.GetCharacter() != null;
        }
        
        /// <summary>
        /// Returns the battlefield's character slots, using the overload with no player argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Slot> GetAllCharacterSlots(Duel targetDuel)
        {
            return targetDuel.Battlefield.GetCharacterSlots();
        }

        /// <summary>
        /// Counts targets per line (row) and per lane (column). It returns the slot where a row
        /// holding at least two targets crosses a column holding at least two. For targets at
        /// (0,1), (0,2) and (1,1), row 0 reaches 2 on the second target and column 1 on the third,
        /// which gives slot (0,1). Every target needs a SlotEnum, and both indices must be found,
        /// because .Value is read on each.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SlotEnum FindDoubleHitSlotEnum(List<TargetInfo> targetList)
        {
            Dictionary<int, int> rowCountForTarget = new Dictionary<int, int>();
            int? doubleHitRowIdx = null;
            // Seeds a zero count for every row index, and below for every column index, so the
            // increments in the loop never meet a missing key.
            for (int rowIdx = 0; rowIdx < Battlefield.Row; rowIdx++)
            {
                rowCountForTarget.Add(rowIdx, 0);
            }

            Dictionary<int, int> colCountForTarget = new Dictionary<int, int>();
            int? doubleHitColIdx = null;
            for (int colIdx = 0; colIdx < Battlefield.Column; colIdx++)
            {
                colCountForTarget.Add(colIdx, 0);
            }
            
            foreach (var targetInfo in targetList)
            {
                var slotEnum = targetInfo.SlotEnum.Value;
                var rowIdx = slotEnum.GetLine();
                var colIdx = slotEnum.GetLane();
                
                rowCountForTarget[rowIdx]++;
                colCountForTarget[colIdx]++;

                // The last row or column to reach two before both are known wins, and the loop
                // stops as soon as both indices are set.
                if (rowCountForTarget[rowIdx] >= 2)
                {
                    doubleHitRowIdx = rowIdx;
                }

                if (colCountForTarget[colIdx] >= 2)
                {
                    doubleHitColIdx = colIdx;
                }

                if (doubleHitRowIdx != null && doubleHitColIdx != null)
                {
                    break;
                }
            }
            
            return Slot.GetSlotEnum(doubleHitRowIdx.Value, doubleHitColIdx.Value);
        }
    }
}
