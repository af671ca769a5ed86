/*
 * Builds execution lists for trigger effects: token recruitment with stat matching, release of
 * stored damage, copying or removing used cards, fixed stat setting, chained and cross-shaped
 * lightning damage, resource gain and destruction, and slot locking. Each method reads the passed
 * Duel and returns executions without applying them to it. Where a later step must see an earlier
 * one's result, as in UltronAction and GetResource, the method executes each step on a clone.
 * Several methods reuse others in this class: StormAndEradicate calls DestroyResource and
 * LockSlots, and both chain-lightning entry points pass a candidate-slot filter to the shared
 * ChainLightning. Random picks use the class-level RANDOM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    public static partial class TriggerAction
    {
        /// <summary>
        /// Acts only when the source character was attacked by a unit controlled by another player
        /// and still has positive HP. For each target slot it recruits a token at the source's
        /// level into a clone, then adds attack and HP enhancements equal to the gap, so the token
        /// ends with the source's current stats. Example: a 5/4 source and a 2/2 token give diffAtk
        /// 3 and diffHp 2. A token stronger than the source gets negative differences.
        /// </summary>
        public static List<IExecution> UltronAction(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters, int sourceId, PlayerNo pno)
        {
            var executions = new List<IExecution>();

            var sourceCharacter = duel.Battlefield.FindCharacter(sourceId);
            // No recorded attacker means nothing to react to.
            if (sourceCharacter.AttackedResult.AttackerId == null)
            {
                return executions;
            }

            // This is the attacker's controller, not the source's; an attack from the source's own
            // side ends the effect below.
            var attackedPlayer = duel.GetController(sourceCharacter.AttackedResult.AttackerId.Value);
            if (attackedPlayer == sourceCharacter.Controller)
            {
                return executions;
            }

            var tokenName = parameters[ParamType.TokenName.ToString()];
            var sourceAtk = sourceCharacter.GetAttack();
            var sourceHp = sourceCharacter.GetHp();

            // 通常の出撃処理
            if (sourceHp <= 0)
            {
                return executions;
            }

            // Work on a clone so the recruited token can be read back without changing the real
            // duel.
            var duelClone = duel.Clone() as Duel;

            foreach (var target in targets)
            {
                var recruitExecutions = TriggerHelper.RecruitTokenCharacters(duelClone, pno, target, tokenName, null, null, sourceCharacter.Level);
                foreach (var e in recruitExecutions)
                {
                    // Running the recruit steps on the clone is what places the token in the slot
                    // read on the next lines; without it GetSlot would not return the token.
                    e.Execute(duelClone);
                }
                executions.AddRange(recruitExecutions);

                var tokenCharacter = duelClone.Battlefield.GetSlot(target.SlotEnum.Value).GetCharacter();
                var diffAtk = sourceAtk - tokenCharacter.GetAttack();
                var diffHp = sourceHp - tokenCharacter.GetHp();
                executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duelClone, tokenCharacter.CardId, diffAtk));
                executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duelClone, tokenCharacter.CardId, diffHp));
                // Records both differences in one execution, next to the separate attack and HP
                // enhancement steps built above.
                executions.Add(new EnhanceAttackAndHpExecution(tokenCharacter.CardId, diffAtk, diffHp));
            }

            return executions;
        }

        /// <summary>
        /// Only when the engaged character belongs to the other side does this store that
        /// character's current attack as the stack value of the source's DamageSaveCondition.
        /// Example: engaged with an enemy at 6 attack gives a stack value of 6. Engaging a friendly
        /// character returns an empty list. MordoAction later spends this stored value.
        /// </summary>
        public static List<IExecution> MordoDamageSaveAction(Duel duel, int sourceId)
        {
            var executions = new List<IExecution>();
            var sourceCharacter = duel.Battlefield.FindCharacter(sourceId);
            var engageCharacter = duel.Battlefield.FindCharacter(sourceCharacter.EngageResult.CardID);
            var engageAtk = engageCharacter.GetAttack();
            if (engageCharacter.Controller != sourceCharacter.Controller)
            {
                // エンゲージ相手が敵キャラ
                var conditon = sourceCharacter.GetCondition<DamageSaveCondition>();
                executions.Add(new SetStackConditionValue(sourceId, conditon.ConditionId, engageAtk));
            }
            return executions;
        }

        /// <summary>
        /// Spends the value stored by MordoDamageSaveAction. If the source has not moved and the
        /// stack is positive, it deals that much damage to the targets and then sets the stack to
        /// 0, so the stored damage is used once. A moved source keeps its stack untouched.
        /// </summary>
        public static List<IExecution> MordoAction(Duel duel, List<TargetInfo> targets, int sourceId)
        {
            var executions = new List<IExecution>();
            var sourceCharacter = duel.Battlefield.FindCharacter(sourceId);
            if (sourceCharacter.HasFlag(CharacterFlag.Moved))
            {
                // 移動済みの場合はダメ保存を発動しない
                return executions;
            }

            var condition = sourceCharacter.GetCondition<DamageSaveCondition>();
            var stackCount = condition.StackCount;
            if (stackCount > 0)
            {
                executions.AddRange(TriggerHelper.ProcessDamage(duel, sourceId, targets, stackCount));
                executions.Add(new SetStackConditionValue(sourceId, condition.ConditionId, 0));
            }

            return executions;
        }

        /// <summary>
        /// For each target, picks one random action-card ID from that target player's use records
        /// and adds a token copy of it to the library of usePlayerNo. Picks are independent, so two
        /// targets can copy the same card.
        /// </summary>
        public static List<IExecution> CopyUsedOpponentActionCard(Duel duel, PlayerNo usePlayerNo, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();

            var duelClone = duel.Clone() as Duel;

            foreach (var target in targets)
            {
                var recordPlayerNo = target.PlayerNo;

                // アクションカードが使われていない場合は終了
                var player = duel.GetPlayer(recordPlayerNo);
                // Only records in the action-card category count; other used card kinds are
                // ignored.
                var cardIds = player.UseCardRecords.GetList(new List<string>
                {
                    UseCardEnum.ActionCard.ToString(),
                });
                if (cardIds.Count <= 0)
                {
                    // This is break, not continue: the first target with no used action cards also
                    // stops every later target.
                    break;
                }

                // ランダムで出して対象を追加
                var usedCardId = cardIds[RANDOM.Next(0, cardIds.Count)];
                
                // 参照したアクションカード分をコピーする
                var tokenExecutions = TriggerHelper.AddTokenCardToLibrary(duelClone, usePlayerNo, usedCardId);
                executions.AddRange(tokenExecutions);
            }
            return executions;
        }
        
        /// <summary>
        /// For each target player, gathers library cards with RecruitCount above 0 and moves up to
        /// Count of them, chosen at random, from the library to the used zone, keeping each card's
        /// token flag. Example: Count 3 with only 2 eligible cards moves 2. Players with no
        /// eligible cards are skipped before Count is parsed.
        /// </summary>
        public static List<IExecution> ExcludeUsedCharacterCard(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            foreach (var target in targets)
            {
                var player = duel.GetPlayer(target.PlayerNo);
                var library = player.GetLibrary();
                var targetCards = library.GetCardList();
                var records = new List<CardDesc>();
                foreach (var cardDesc in targetCards)
                {
                    if (cardDesc.RecruitCount > 0)
                    {
                        records.Add(cardDesc);
                    }
                }
                if (records.Count == 0)
                {
                    continue;
                }
                var count = int.Parse(parameters[ParamType.Count.ToString()]);
                // The loop ends when Count picks are done or the eligible cards run out, whichever
                // comes first.
                for (var idx = 0; records.Count > 0 && count > idx; idx++)
                {
                    var recordIdx = RANDOM.Next(0, records.Count);
                    var record = records[recordIdx];
                    executions.Add(new RemoveLibraryCard(target.PlayerNo, record.CardId, true));
                    executions.Add(new AddCardToUsedZone(target.PlayerNo, record.CardId, record.IsToken));
                    // Removing the picked card keeps it from being chosen twice in this loop.
                    records.RemoveAt(recordIdx);
                }
            }

            return executions;
        }
        
        /// <summary>
        /// Sets each target's attack to the fixed Attack value and raises HP by HpEnhance. The
        /// attack change is carried as a difference from the current attack. Example: Attack 4 on a
        /// character with 7 attack gives diff -3.
        /// </summary>
        public static List<IExecution> AsgardianHerbalMedicine(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int id)
        {
            var executions = new List<IExecution>();
            var atk = int.Parse(parameters[ParamType.Attack.ToString()]);
            var hpEnhance = int.Parse(parameters[ParamType.HpEnhance.ToString()]);
            foreach (var target in targets)
            {
                var character = duel.Battlefield.FindCharacter(target.CharacterId.Value);
                var diff = atk - character.GetAttack();
                executions.Add(new SetCharacterAtk(target.CharacterId.Value, atk));
                executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, target.CharacterId.Value, hpEnhance));
                executions.Add(new EnhanceAttackAndHpExecution(target.CharacterId.Value, diff, hpEnhance));
            }
            return executions;
        }
        
         /// <summary>
         /// targets[0] is a resource slot and the remaining targets take damage. Damage is the
         /// Damage parameter times that slot's resource. Example: Damage 2 and resource 3 deal 6 to
         /// each remaining target. The slot's resource is then destroyed and the slot locked, but
         /// only if it holds no character and is not already locked. An empty target list returns
         /// no steps.
         /// </summary>
         public static List<IExecution> StormAndEradicate(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int id)
        {
            var executions = new List<IExecution>();
            if(targets.Count>0)
            {
                var slot = duel.Battlefield.GetSlot(targets[0].SlotEnum.Value);
                var resource = slot.GetResource();

                // With a single target this range is empty, so only the destroy and lock steps are
                // built.
                var chargeTargets = targets.GetRange(1, targets.Count-1);
                var damage = int.Parse(parameters[ParamType.Damage.ToString()]);
                damage *= resource;

                executions.AddRange(DestroyResource(duel, new List<TargetInfo>(){targets[0]}));
                executions.AddRange(LockSlots(duel, id, new List<TargetInfo>() { targets[0] }));
                executions.AddRange(TriggerHelper.ProcessDamage(duel, id, chargeTargets, damage));
            }
            return executions;
        }

        
        /// <summary>
        /// The chain may jump only to opposing character slots that are not flagged IceWall.
        /// </summary>
        public static List<IExecution> ChainLightningEnemyTarget(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int id, PlayerNo pno)
        {
            var targetPlayerNo = pno.GetOppositePlayerNo();
            Func<Duel, List<Slot>> getCandidateSlots = (x) => x.Battlefield.GetCharacterSlots(targetPlayerNo).Where(slot => !slot.HasFlag(SlotFlag.IceWall)).ToList();

            return ChainLightning(duel, parameters, targets, id, getCandidateSlots);
        }

        /// <summary>
        /// The chain may jump to any character slot on either side whose character has HP above 0
        /// in the passed duel. Damage built earlier in the chain is not applied there, so it does
        /// not change this check.
        /// </summary>
        public static List<IExecution> ChainLightningAllTarget(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int id)
        {
            Func<Duel, List<Slot>> getCandidateSlots = (x) => x.Battlefield.GetCharacterSlots().Where(slot => slot.GetCharacter().GetHp() > 0).ToList();

            return ChainLightning(duel, parameters, targets, id, getCandidateSlots);
        }

        /// <summary>
        /// Runs only when exactly one target is given. Damage is drawn from RandomMinDamage to
        /// RandomMaxDamage inclusive and falls by the Damage parameter after each hit. From the
        /// last hit slot, the chain jumps to the nearest unhit candidate. It stops when damage
        /// reaches 0, when no candidate is left, or when the nearest candidate is 2 or more away.
        /// Example: damage 4 and decrement 1 give hits of 4, 3, 2, 1. Each hit after the first is
        /// appended to the caller's targets list.
        /// </summary>
        static List<IExecution> ChainLightning(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int id, Func<Duel, List<Slot>> candidateFunc)
        {
            var executions = new List<IExecution>();
            var rndMin = int.Parse(parameters[ParamType.RandomMinDamage.ToString()]);
            var rndMax = int.Parse(parameters[ParamType.RandomMaxDamage.ToString()]);
            // Random.Next excludes its upper bound, hence the +1 to include RandomMaxDamage.
            var damage = RANDOM.Next(rndMin, rndMax + 1);
            var decrement = int.Parse(parameters[ParamType.Damage.ToString()]);
            
            if (targets.Count == 1)
            {
                var target = targets[0];
                var slot = duel.Battlefield.GetSlot(target.SlotEnum.Value);

                var targetList = new List<Slot>()
                {
                    slot
                };

                executions.AddRange(TriggerHelper.ProcessDamage(duel, id, new List<TargetInfo>() { target }, damage));

                damage -= decrement;
                while (damage > 0)
                {
                    var candaidate = candidateFunc(duel);
                    candaidate.Remove(slot);
                    // Removes every slot already hit, so the chain never returns to a slot.
                    foreach (var alreadyHitSlot in targetList)
                    {
                        candaidate.Remove(alreadyHitSlot);
                    }

                    if (candaidate.Count == 0)
                    {
                        break;
                    }

                    var nearestSlot = Targetting.GetNearestTarget(duel, slot, candaidate, Targetting.RANDOM, 1);

                    var distance = DuelCalculator.GetSlotDistance(slot.SlotEnum, nearestSlot[0].SlotEnum);
                    // Distance is measured from the latest hit slot, so the chain hops from unit
                    // to unit instead of spreading around the first target.
                    if (distance >= 2f)
                    {
                        break;
                    }

                    slot = nearestSlot[0];
                    targetList.Add(slot);
                    

                    var ch = slot.GetCharacter();
                    var newTarget = new TargetInfo(slot.PlayerNo, slot.SlotEnum, ch.CardId, targetName: ch.Name);
                    targets.Add(newTarget);

                    executions.AddRange(TriggerHelper.ProcessDamage(duel, id, new List<TargetInfo>() { newTarget }, damage));
                    damage -= decrement;
                }
            }
            return executions;
        }

        /// <summary>
        /// Hits the character in targets[0]'s slot, then travels in straight lines from it: up the
        /// line index, down the line index, up the lane index and down the lane index. Each
        /// direction stops at the first position with no slot or no character. Damage is drawn from
        /// the random range and falls by the Damage parameter after every hit, shared across
        /// directions in that order. Example: damage 5 and decrement 1, with two units in the first
        /// direction and one in the second, give 5, 4, 3 and then 2.
        /// </summary>
        public static List<IExecution> CrossChainLightning(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int id)
        {
            var executions = new List<IExecution>();
            var rndMin = int.Parse(parameters[ParamType.RandomMinDamage.ToString()]);
            var rndMax = int.Parse(parameters[ParamType.RandomMaxDamage.ToString()]);
            var damage = RANDOM.Next(rndMin, rndMax + 1);
            var decrement = int.Parse(parameters[ParamType.Damage.ToString()]);
            var lane = duel.Battlefield.GetSlot(targets[0].SlotEnum.Value).GetLane();
            var line = duel.Battlefield.GetSlot(targets[0].SlotEnum.Value).GetLine();

            // Every new TargetInfo below is tagged with the source card's controller, whichever
            // side the hit slot belongs to.
            var sourcePlayer = duel.FindCardDesc(id).Controller;
            
            // まずは真ん中を打つ
            executions.AddRange(TriggerHelper.ProcessDamage(duel, id, new List<TargetInfo>() { targets[0] }, damage));

            // damageAt damages the unit at a given line and lane of the board and lowers
            // damage for the next hit; an empty list means no slot or no unit there, which ends
            // that direction.
            Func<int, int, List<IExecution>> damageAt = (targetLine, targetLane) =>
            {
                var tmpExecutions = new List<IExecution>();
                // そのスロットが無ければ次へ
                var duelSlot = duel.Battlefield.GetSlots().Values.FirstOrDefault(ds => ds.GetLane() == targetLane && ds.GetLine() == targetLine);
                if (duelSlot == null)
                {
                    return tmpExecutions;
                }

                // そのスロットにキャラが居なければ次へ
                var character = duelSlot.GetCharacter();
                if (character == null)
                {
                    return tmpExecutions;
                }

                var newTarget = new TargetInfo(sourcePlayer, duelSlot.SlotEnum, character.CardId, targetName: character.Name);
                tmpExecutions = TriggerHelper.ProcessDamage(duel, id, new List<TargetInfo>() { newTarget }, damage);
                // This changes the captured outer damage, so later directions receive less.
                damage -= decrement;

                return tmpExecutions;
            };

            // 右
            for (var i = line+1; i <= Battlefield.FourthLine; i++)
            {
                var result = damageAt(i, lane);
                if (result.Count <= 0)
                {
                    break;
                }
                executions.AddRange(result);
            }

            // 左
            for (var i = line-1; i >= Battlefield.FirstLine; i--)
            {
                var result = damageAt(i, lane);
                if (result.Count <= 0)
                {
                    break;
                }
                executions.AddRange(result);
            }

            // 上
            for (var i = lane+1; i <= Battlefield.RightLane; i++)
            {
                var result = damageAt(line, i);
                if (result.Count <= 0)
                {
                    break;
                }
                executions.AddRange(result);
            }

            // 下
            for (var i = lane-1; i >= Battlefield.LeftLane; i--)
            {
                var result = damageAt(line, i);
                if (result.Count <= 0)
                {
                    break;
                }
                executions.AddRange(result);
            }

            return executions;
        }

        /// <summary>
        /// Replaces the contents of the caller's targets list with the characters that
        /// FindSurroundCharacter returns around targets[0]'s character, then deals the fixed Damage
        /// parameter to all of them.
        /// </summary>
        public static List<IExecution> KineticEnergy(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int id)
        {
            var executions = new List<IExecution>();
            var targetSlots = duel.Battlefield.FindSurroundCharacter(targets[0].CharacterId.Value);
            // targets[0] has already been read, so clearing the list here is safe; the caller sees
            // the new targets afterwards.
            targets.Clear();
            foreach (var slot in targetSlots)
            {
                var character = slot.GetCharacter();
                var duelTarget = new TargetInfo(character.Controller, slot.SlotEnum, character.CardId, targetName: character.Name);
                targets.Add(duelTarget);
            }

            var damage = int.Parse(parameters[ParamType.Damage.ToString()]);
            executions.AddRange(TriggerHelper.ProcessDamage(duel, id, targets, damage));
            return executions;
        }
        
        // 合撃
        public static List<IExecution> CombinedWillpower(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            var fixedHp = int.Parse(parameters[ParamType.HpValue.ToString()]);
            foreach (var target in targets)
            {
                var targetCharacter = duel.Battlefield.FindCharacter(target.CharacterId.Value);
                var diff = targetCharacter.GetHp() - fixedHp;
                var divDiff = DuelCalculator.MultiplyDecimal(diff, 0.5m);
                if (divDiff < 0)
                {
                    continue;
                }
                executions.AddRange(TriggerHelper.ProcessEnhanceAttackAndHp(duel, target, divDiff, -diff));
            }
            return executions;
        }

        /// <summary>
        /// Builds resource-gain steps per target slot and executes them on a clone right away, so
        /// each later slot is computed against a state that already includes the earlier gains. The
        /// real duel changes only when the returned list is applied.
        /// </summary>
        public static List<IExecution> GetResource(Duel duel, PlayerNo playerNo, List<TargetInfo> targets)
        {
            var allExecutions = new List<IExecution>();
            var duelClone = duel.Clone() as Duel;
            foreach (var target in targets)
            {
                var executions = new List<IExecution>();
                executions.AddRange(TriggerHelper.ProcessGetSlotResource(duelClone, playerNo, target.SlotEnum.Value));
                
                foreach (var e in executions)
                {
                    e.Execute(duelClone);
                }
                allExecutions.AddRange(executions);
            }
            
            return allExecutions;
        }

        /// <summary>
        /// targets[0] is the slot whose resource the player gains. Every further target gets a new
        /// HpEnhanceCondition from the source with HpEnhance. Each condition ID is taken from the
        /// duel and registered with its own execution before the condition-setting steps.
        /// Characters that can no longer be found are skipped.
        /// </summary>
        public static List<IExecution> TacticalRetrieval(Duel duel, int sourceId, PlayerNo playerNo, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();
            var targetSlot = targets[0].SlotEnum.Value;
            executions.AddRange(TriggerHelper.ProcessGetSlotResource(duel, playerNo, targetSlot));
            var hpEnhance = int.Parse(parameters[ParamType.HpEnhance.ToString()]);
            var targetCharacter = targets.GetRange(1, targets.Count - 1);
            foreach (var target in targetCharacter)
            {
                var character = duel.Battlefield.FindCharacter(target.CharacterId.Value);
                if (character == null)
                {
                    continue;
                }
                var cardId = character.CardId;
                var conditionId = duel.GetNextConditionId();
                executions.Add(new RegisterConditionId(conditionId));
                var condition = new HpEnhanceCondition(sourceId, conditionId, hpEnhance);
                executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, cardId, condition));
            }
            return executions;
        }
        /// <summary>
        /// Builds resource-destruction steps for each target slot in list order; StormAndEradicate
        /// also uses it.
        /// </summary>
        public static List<IExecution> DestroyResource(Duel duel, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            foreach (var target in targets)
            {
                executions.AddRange(TriggerHelper.ProcessDestroySlotResource(duel, target.SlotEnum.Value));
            }
            return executions;
        }
        
        /// <summary>
        /// For each occupied target slot, knocks the character out as an event-card attack and,
        /// unless the slot is already locked, sets the ReserveLockSlot flag. While these steps are
        /// built the character is still in the slot, and LockSlots skips occupied slots, so the
        /// slot is flagged instead. Empty target slots are ignored.
        /// </summary>
        public static List<IExecution> KnockOutAndLockSlot(Duel duel, int id, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            foreach (var target in targets)
            {
                var slot = duel.Battlefield.GetSlot(target.SlotEnum.Value);
                var character = slot.GetCharacter();
                if (character != null)
                {
                    executions.AddRange(KnockOut(duel, new List<TargetInfo> {target}, id, AttackedType.EventCard));
                    
                    if (!slot.IsLocked())
                    {
                        executions.Add(new SetSlotFlag(target.SlotEnum.Value, SlotFlag.ReserveLockSlot, true));
                    }
                }
            }

            return executions;
            
        }
        
        /// <summary>
        /// Locks each target slot through the calculator, recording id as the locking source. The
        /// slot must be both empty and unlocked; other slots are skipped without any step.
        /// </summary>
        public static List<IExecution> LockSlots(Duel duel, int id, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            foreach (var target in targets)
            {
                var slot = duel.Battlefield.GetSlot(target.SlotEnum.Value);
                
                if (slot.GetCharacter() == null && slot.IsLocked()==false )
                {
                    executions.AddRange(DuelCalculator.CreateLockSlotExecution(duel, id, target.SlotEnum.Value));
                }
            }
            return executions;
        }

        /// <summary>
        /// For each locked target slot, builds one unlock step for every LockSlotCondition on it,
        /// using that condition's own source ID, so a slot locked by several sources gets one
        /// unlock per lock. Other slot conditions and unlocked slots are ignored.
        /// </summary>
        public static List<IExecution> UnLockSlots(Duel duel, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();

            foreach (var target in targets)
            {
                var targetSlot = duel.Battlefield.GetSlot(target.SlotEnum.Value);

                if (targetSlot.IsLocked())
                {

                    targetSlot.ForeachSlotCondition((condition) =>
                    {
                        if (condition is LockSlotCondition)
                        {
                            var slotLockCondition = condition as LockSlotCondition;
                            executions.AddRange(DuelCalculator.CreateUnLockSlotExecution(duel, slotLockCondition.SourceId, target.SlotEnum.Value));
                        }
                    });

                }

            }

            return executions;
        }

    }
}
