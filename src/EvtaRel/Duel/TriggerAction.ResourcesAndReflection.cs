/*
 * Trigger action functions that turn a card effect into a list of IExecution steps for the caller
 * to run, rather than changing the duel directly. Numeric settings come from a string dictionary
 * keyed by ParamType names and are read with Int32.Parse, so a missing key or a non-numeric value
 * throws. Random choices use the class's shared RANDOM field, and probability rolls go through
 * DuelCalculator. MoveToRandomSlot, RhinoAction and ShuffleResourceSlots work on a clone of the
 * duel and execute each step on it as they go, so later targets see where earlier steps left
 * characters and resources while the real duel stays unchanged.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Melvezo;
using System;
using System.Linq;

namespace EvtaRel.Duel
{
    public static partial class TriggerAction
    {
        /// <summary>
        /// The first target is handled as a slot to unlock and every later target as a character to
        /// heal by the HpEnhance amount. For example, targets [slot, c1, c2] give one unlock
        /// followed by HP enhance executions for c1 and c2. An empty target list returns an empty
        /// list without reading any parameter.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> UnlockSlotAndHeal(Duel duel, int id, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();
            if (targets.Count > 0)
            {
                executions.AddRange(UnLockSlots(duel, new List<TargetInfo>() { targets[0] }));
                // With a single target, GetRange(1, 0) returns an empty list, so only the unlock
                // is produced, but HpEnhance is still parsed on the next line and must exist.
                var restTargets = targets.GetRange(1, targets.Count - 1);
                var hpEnhance = Int32.Parse(parameters[ParamType.HpEnhance.ToString()]);
                foreach (var targetInfo in restTargets)
                {
                    // Every target after the first must carry a CharacterId, because Value is read
                    // without a check.
                    var character = duel.Battlefield.FindCharacter(targetInfo.CharacterId.Value);
                    // Targets no longer on the field, or with no HP left, are skipped.
                    if (character != null && character.GetHp() > 0)
                    {
                        var targetId = character.CardId;
                        executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, targetId, hpEnhance, true));
                    }
                }
            }

            return executions;
        }

        /// <summary>
        /// For each target character, this picks a random unlocked slot other than its own and
        /// moves it there, or swaps when that slot is occupied. Every step runs on the cloned duel
        /// before the next target is handled, so a later target's origin slot and the occupancy it
        /// sees already reflect earlier moves. Only the returned list, not the clone, reaches the
        /// caller.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> MoveToRandomSlot(Duel duel, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            var mockDuel = duel.Clone() as Duel;

            foreach (var targetInfo in targets)
            {
                var processExecutions = new List<IExecution>();
                int targetId = targetInfo.CharacterId.Value;
                var originSlot = mockDuel.Battlefield.FindSlot(targetId);
                // A target that is no longer on the clone's battlefield is skipped.
                if (originSlot == null)
                    continue;
                List<SlotEnum> randomSlots = Battlefield.GetSlotEnumList().ToList();
                // The origin slot is dropped from the candidates so a character never moves onto
                // its own slot.
                randomSlots.Remove(originSlot.SlotEnum);
                var slot = randomSlots[RANDOM.Next(0, randomSlots.Count)];
                Slot randomSlot = mockDuel.Battlefield.GetSlot(slot);
                // Locked picks are removed and a new slot is drawn until an unlocked one is found.
                // If every candidate is locked, the loop stops with randomSlot still pointing at a
                // locked slot, and the check below then skips this target.
                while (randomSlot.IsLocked())
                {
                    randomSlots.Remove(slot);
                    if (randomSlots.Count == 0)
                        break;
                    slot = randomSlots[RANDOM.Next(0, randomSlots.Count)];
                    randomSlot = mockDuel.Battlefield.GetSlot(slot);
                }
                if (randomSlot.IsLocked())
                    continue;

                // An empty slot takes a plain MoveCharacter. An occupied slot goes through
                // DuelCalculator's swap executions, built against the clone's current state.
                if(randomSlot.GetCharacter() == null)
                    processExecutions.Add(new MoveCharacter(targetId, originSlot.SlotEnum, slot));
                else
                {
                    processExecutions.AddRange(DuelCalculator.CreateSwapExecutions(mockDuel, originSlot.SlotEnum, slot));
                }

                foreach (var processExecution in processExecutions)
                {
                    // Applying the steps to the clone before the next iteration keeps the
                    // positions used for the remaining targets in step with the list being
                    // returned.
                    processExecution.Execute(mockDuel);
                }
                executions.AddRange(processExecutions);
            }

            return executions;
        }

        /// <summary>
        /// Each target rolls separately, so with two targets either, both or neither may gain
        /// resources. A successful roll delegates to AddPlayerResource with that single target, so
        /// the amount is the Count parameter.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> AddPlayerResourceUsingProbability(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters, int id)
        {
            var executions = new List<IExecution>();
            foreach (var target in targets)
            {
                var probability = Int32.Parse(parameters[ParamType.TargetProbability.ToString()]);
                var isActiveProbability = DuelCalculator.CalculateRandomByProbability(probability);
                if (isActiveProbability)
                {
                    executions.AddRange(AddPlayerResource(duel, new List<TargetInfo>() { target }, parameters, id));
                }
            }

            return executions;
        }

        /// <summary>
        /// For each target that passes its roll, resources move from the target's player to the
        /// opposing player. The amount is capped at what the target player holds. For example,
        /// Count 3 against a player holding 2 takes 2 and gives 2. A player with no resources is
        /// skipped even when the roll succeeds.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> StealPlayerResourceUsingProbability(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters, int id)
        {
            var executions = new List<IExecution>();
            foreach (var target in targets)
            {
                var probability = Int32.Parse(parameters[ParamType.TargetProbability.ToString()]);
                var isActiveProbability = DuelCalculator.CalculateRandomByProbability(probability);
                if (isActiveProbability)
                {
                    var player = duel.GetPlayer(target.PlayerNo);
                    if (player.ResourceCount >= 1)
                    {
                        var count = Int32.Parse(parameters[ParamType.Count.ToString()]);
                        count = Math.Min(count, player.ResourceCount);
                        var otherPlayerNo = target.PlayerNo.GetOppositePlayerNo();
                        // Both transfers are built against the same unmodified duel: the loss
                        // first with a negated count, then the matching gain for the opponent.
                        executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, target.PlayerNo, -count, id));
                        executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, otherPlayerNo, count, id));
                    }
                }
            }

            return executions;
        }

        /// <summary>
        /// When DuelCalculator reports that the battle line attack includes the trigger character,
        /// and the opponent does not carry CanNotDefeat, this marks the acting player with
        /// BattleLineWin. It also records the trigger character's name through
        /// SetMustLastBattleLineAttackCharacter. In every other case the list stays empty.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> BattleLineAttackWinInBattleLine(Duel duel, PlayerNo pno, int id)
        {
            List<IExecution> executions = new List<IExecution>();
            bool reactTriggered = DuelCalculator.IsBattleLineAttackContainsTargetCharacter(duel, pno, id, true, true, true);
            if (reactTriggered)
            {
                var otherPNo = pno.GetOppositePlayerNo();
                var player = duel.GetPlayer(otherPNo);
                //상대의 캐릭터가 격파할수없는상태가 아니라면 
                if (!player.HasFlag(PlayerFlag.CanNotDefeat))
                {
                    executions.Add(new SetPlayerFlag(pno, PlayerFlag.BattleLineWin, -1));
                    // The trigger character is looked up by id and its Name is read directly, so
                    // it must still be on the battlefield at this point.
                    Character triggerCharacter = duel.Battlefield.FindCharacter(id);
                    executions.Add(new SetMustLastBattleLineAttackCharacter(triggerCharacter.Name));
                }
            }

            return executions;
        }

        /// <summary>
        /// Count is parsed once and the same amount goes to the player of every target, so two
        /// targets on one player's side credit that player twice. The helper also takes negative
        /// amounts, as StealPlayerResourceUsingProbability shows.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> AddPlayerResource(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters, int id)
        {
            List<IExecution> executions = new List<IExecution>();
            int count = Int32.Parse(parameters[ParamType.Count.ToString()]);
            foreach (var target in targets)
            {
                executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, target.PlayerNo, count, id));

            }

            return executions;
        }

        /// <summary>
        /// The targets are knocked out only when the trigger character's last engagement recorded
        /// nonzero damage. The character must be on the field and have an EngageResult, because
        /// both are read without a check.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> Poison(Duel duel, int id, List<TargetInfo> targets)
        {
            List<IExecution> executions = new List<IExecution>();
            var character = duel.Battlefield.FindCharacter(id);
            var engageResult = character.EngageResult;

            if (engageResult.Damage != 0)
            {
                executions.AddRange(KnockOut(duel, targets, id));
            }

            return executions;
        }

        [TriggerActionFunc]
        public static List<IExecution> AddPlayerResourceRandomCount(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters, int id)
        {
            List<IExecution> executions = new List<IExecution>();
            int maxCount = Int32.Parse(parameters[ParamType.MaxCount.ToString()]);
            int minCount = Int32.Parse(parameters[ParamType.MinCount.ToString()]);

            // RANDOM.Next excludes its upper bound, so the +1 makes MaxCount reachable. For
            // example, MinCount 1 and MaxCount 3 give 1, 2 or 3. One value is drawn and shared by
            // all targets.
            int count = RANDOM.Next(minCount, maxCount + 1);
            foreach (var target in targets)
            {
                executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, target.PlayerNo, count, id));

            }

            return executions;
        }

        /// <summary>
        /// Collects slot resources along a run of slots. With the AfterIndex flag, the run goes
        /// from the first target's slot to the character's own slot, and every slot in it except
        /// the character's own also gets a lock execution. Without the flag but with an
        /// EngageResult, the run goes from the character's slot to the engaged slot, which is
        /// skipped. With neither, nothing happens.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> RhinoAction(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters, PlayerNo pno, int id)
        {
            List<IExecution> executions = new List<IExecution>();
            var mockDuel = duel.Clone() as Duel;

            var rhino = mockDuel.Battlefield.FindCharacter(id);
            if (rhino.GetFlags().ContainsKey(CharacterFlag.AfterIndex))
            {
                // This branch requires at least one target, and that target must have a SlotEnum.
                SlotEnum targetSlotEnum = targets[0].SlotEnum.Value;
                SlotEnum rhinoSlotEnum = mockDuel.Battlefield.FindSlot(id).SlotEnum;
                var slotEnums = SlotEnumHelper.GetSlotEnumsStartToEnd(targetSlotEnum, rhinoSlotEnum);
                foreach (var slotEnum in slotEnums)
                {
                    var processExecutions = new List<IExecution>();
                    // Resource pickups run on the clone right away, so each later slot is
                    // evaluated after the earlier pickups. The lock executions are only collected
                    // and are not applied to the clone.
                    processExecutions.AddRange(TriggerHelper.ProcessGetSlotResource(mockDuel, pno, slotEnum));
                    foreach (var execution in processExecutions)
                    {
                        execution.Execute(mockDuel);
                    }

                    executions.AddRange(processExecutions);
                    if(slotEnum != rhinoSlotEnum)
                        executions.AddRange(DuelCalculator.CreateLockSlotExecution(mockDuel, id, slotEnum));
                }
            }
            else if (rhino.EngageResult != null)
            {
                Slot rhinoSlot = mockDuel.Battlefield.FindSlot(id);
                SlotEnum rhinoTargetSlotEnum = rhino.EngageResult.SlotEnum;
                var slotEnums = SlotEnumHelper.GetSlotEnumsStartToEnd(rhinoSlot.SlotEnum, rhinoTargetSlotEnum);
                foreach (var slotEnum in slotEnums)
                {
                    // The engaged slot itself is left out of the pickup walk.
                    if(slotEnum == rhinoTargetSlotEnum)
                        continue;
                    var processExecutions = new List<IExecution>();
                    processExecutions.AddRange(TriggerHelper.ProcessGetSlotResource(mockDuel, pno, slotEnum));

                    foreach (var execution in processExecutions)
                    {
                        execution.Execute(mockDuel);
                    }
                    executions.AddRange(processExecutions);
                }
            }

            return executions;
        }

        /// <summary>
        /// The targets, parameters and id are ignored, and the result is always one NoFunction
        /// execution.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> VisionMove(Duel duel, List<TargetInfo> targets, Dictionary<string,string> parameters, int id)
        {
            var executions = new List<IExecution>();

            executions.Add(new NoFunction());
            return executions;
        }

        /// <summary>
        /// For each target whose current HP is above this character's MaxHP, this character gets an
        /// HpEnhanceCondition for the difference. For example, MaxHP 5 against a target at HP 8
        /// gives an enhance of 3. Targets at or below MaxHP add nothing.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> AbsorbingManAction(Duel duel, int id, List<TargetInfo> targets)
        {
            List<IExecution> executions = new List<IExecution>();

            var character = duel.Battlefield.FindCharacter(id);
            foreach (var targetInfo in targets)
            {
                var targetCharacter = duel.Battlefield.FindCharacter(targetInfo.CharacterId.Value);
                if (targetCharacter.GetHp() > character.MaxHP)
                {
                    int conditionId = duel.GetNextConditionId();
                    // A condition id is fetched, and its registration is listed before the
                    // condition that uses it, so the id is registered before the condition is set.
                    executions.Add(new RegisterConditionId(conditionId));
                    var condition = new HpEnhanceCondition(id, conditionId, targetCharacter.GetHp() - character.MaxHP);
                    executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, id, condition));
                }
            }

            return executions;
        }

        /// <summary>
        /// Each target is enhanced once for every other character on the field. For example,
        /// HpEnhance 2, AttackEnhance 1 and four occupied character slots give a count of 3, so HP
        /// +6 and attack +3. The count is read from the unmodified duel, so every target gets the
        /// same amount.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> EnhanceHpAndAttackByCharacterCountAction(Duel duel, int id, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            int hpValue = Int32.Parse(parameters[ParamType.HpEnhance.ToString()]);
            int attackValue = Int32.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            foreach (var targetInfo in targets)
            {
                int targetId = targetInfo.CharacterId.Value;
                int characterCount = duel.Battlefield.GetCharacterSlots().Count - 1;
                // If the only occupied slot is the target's own, the count is zero and the target
                // is skipped.
                if (characterCount > 0)
                {
                    int hpEnhance = hpValue * characterCount;
                    int attackEnhance = attackValue * characterCount;
                    executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, targetId, hpEnhance, false));
                    executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, targetId, attackEnhance, false));
                    // Besides the separate HP and attack executions, one combined
                    // EnhanceAttackAndHpExecution is listed with both amounts.
                    executions.Add(new EnhanceAttackAndHpExecution(targetId, attackEnhance, hpEnhance));
                }
            }

            return executions;
        }

        /// <summary>
        /// Pays Count resources from the controller of the card with this id, then applies an
        /// effect to each target that depends on actionType. If the controller cannot pay, nothing
        /// happens. Any actionType other than the two shown still pays the cost and then does
        /// nothing for the targets.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> UseResourceAndAction(Duel duel, ActionType actionType, int id, PlayerNo pno, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int count = Int32.Parse(parameters[ParamType.Count.ToString()]);
            CardDesc cardDesc = duel.FindCardDesc(id);
            var player = duel.GetPlayer(cardDesc.Controller);
            if (player.ResourceCount >= count)
            {
                // The cost is listed once, before the per-target effects, and does not depend on
                // how many targets there are.
                executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, cardDesc.Controller, -count, id));
                foreach (var targetInfo in targets)
                {
                    if (actionType == ActionType.DestroyerAction)
                    {
                        executions.AddRange(KnockOut(duel, new List<TargetInfo>() { targetInfo }, id));
                    }
                    else if (actionType == ActionType.BruceBanerAction)
                    {
                        string targetName = parameters[ParamType.TransformTargetName.ToString()];
                        // The transform uses the pno argument, while the cost above goes to the
                        // card's controller.
                        executions.AddRange(TriggerHelper.ProcessTransformCharacter(duel, pno, id, targetInfo.CharacterId.Value, targetName));
                    }
                }
            }

            return executions;
        }

        /// <summary>
        /// Each target names a slot holding a cosmic cube resource. That resource is moved to a
        /// random unlocked, empty slot, or swapped when the chosen slot already has a resource. The
        /// resource's condition id is read from the real duel and then looked up on the clone, so a
        /// cube moved by an earlier target is found where it now sits.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> ShuffleResourceSlots(Duel duel, int id, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            var mockDuel = duel.Clone() as Duel;
            foreach (var targetInfo in targets)
            {
                var processExecutions = new List<IExecution>();
                SlotEnum sourceSlotEnum = targetInfo.SlotEnum.Value;
                Slot sourceSlot = duel.Battlefield.GetSlot(sourceSlotEnum);
                // The source slot must hold a resource, because its ConditionId is read without a
                // null check.
                CosmicCubeCondition cosmicCubeCondition = sourceSlot.GetResourceCondition();
                int cosmicCubeConditionId = cosmicCubeCondition.ConditionId;

                // Slot1 stays the start if no slot on the clone holds a resource with this
                // condition id.
                var startSlotEnum = SlotEnum.Slot1;
                //현재 시리폰사인 슬롯부터 확인하여 코스믹 큐브 리소스를 찾는다.
                mockDuel.Battlefield.ForEachSlot((slot) =>
                {
                    if (slot.HasResource())
                    {
                        var resourceCondition = slot.GetResourceCondition();
                        if (resourceCondition.ConditionId == cosmicCubeConditionId)
                        {
                            startSlotEnum = slot.SlotEnum;
                        }
                    }
                });
                List<SlotEnum> moveableSlotEnums = Battlefield.GetSlotEnumList().ToList();
                moveableSlotEnums.Remove(startSlotEnum);
                //방해요소 필터 포함
                for (var i = moveableSlotEnums.Count - 1; i >= 0; i--)
                {
                    var slotEnum = moveableSlotEnums[i];
                    var slot = mockDuel.Battlefield.GetSlot(slotEnum);
                    if (slot.IsLocked() || slot.GetCharacter() != null)
                    {
                        moveableSlotEnums.RemoveAt(i);
                    }
                }

                // With no free destination, this target is skipped and the clone is left as it is.
                if (moveableSlotEnums.Count == 0)
                    continue;
                SlotEnum randomSlotEnum = moveableSlotEnums[RANDOM.Next(0, moveableSlotEnums.Count)];
                Slot randomSlot = mockDuel.Battlefield.GetSlot(randomSlotEnum);
                if (randomSlot.HasResource())
                {
                    processExecutions.AddRange(DuelCalculator.CreateSwapResourceExecutions(mockDuel, startSlotEnum, randomSlotEnum));
                }
                else
                {
                    processExecutions.AddRange(DuelCalculator.CreateMoveResourceExecutions(mockDuel, startSlotEnum, randomSlotEnum));
                }
                // The steps are added to the result and then applied to the clone, so the next
                // target's search and filtering see this move.
                executions.AddRange(processExecutions);
                foreach (var processExecution in processExecutions)
                {
                    processExecution.Execute(mockDuel);
                }
            }

            return executions;
        }

        /// <summary>
        /// Changes a slot resource's shard count by Count, which may be negative, for each target
        /// slot that holds a resource. Empty slots are ignored. A new count of zero or less
        /// destroys the resource instead of setting a count. isPresentation is passed through to
        /// SetCosmicCubeConditionCount.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> ChangeSlotResourceCount(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters, bool isPresentation = true)
        {
            List<IExecution> executions = new List<IExecution>();
            int increaseValue = Int32.Parse(parameters[ParamType.Count.ToString()]);

            foreach (var targetInfo in targets)
            {
                var slot = duel.Battlefield.GetSlot(targetInfo.SlotEnum.Value);
                if (slot.HasResource())
                {
                    var resourceCondition = slot.GetResourceCondition() as CosmicCubeCondition;
                    //최대치 넘어가면 연출 허가하지 않고 pass
                    int shardCount = resourceCondition.ShardCount + increaseValue;
                    if (shardCount > DuelConstant.MaximumDropResourceCount)
                        continue;

                    //개수가 초과되는 상태면 최대값으로 강제 조정
                    shardCount = Math.Min(shardCount, DuelConstant.MaximumDropResourceCount);
                    //0이하면 강제 조정
                    shardCount = Math.Max(shardCount, 0);

                    // Example: 2 shards with Count -3 give -1, which is raised to 0 and leads to
                    // DestroyResource. 2 shards with Count 1 give 3, which is set if it does not
                    // exceed MaximumDropResourceCount.
                    if (shardCount == 0)
                    {
                        executions.AddRange(DestroyResource(duel, new List<TargetInfo>() { targetInfo }));
                    }
                    else
                    {
                        var slotEnum = slot.SlotEnum;
                        executions.Add(new SetCosmicCubeConditionCount(slotEnum, resourceCondition.ConditionId, shardCount, isPresentation));
                    }
                }
            }

            return executions;
        }

        /// <summary>
        /// Sets each target's HP to the fixed HpValue. Delta is the new value minus the current
        /// one, for example HP 3 set to 7 gives +4, and lowering HP gives a negative delta.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> SetCharacterHpAction(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int hpValue = Int32.Parse(parameters[ParamType.HpValue.ToString()]);

            foreach (var targetInfo in targets)
            {
                int targetId = targetInfo.CharacterId.Value;
                var container = duel.Battlefield.FindCharacter(targetId);
                int delta = hpValue - container.GetHp();
                // When HpValue is above MaxHP, the max is raised first so the HP set that follows
                // fits within it. A value at or below MaxHP leaves the max unchanged.
                if (hpValue > container.MaxHP)
                {
                    executions.Add(new SetCharacterMaxHp(targetId, hpValue, false));
                }
                
                executions.Add(new SetCharacterHp(targetId, hpValue, delta));
            }

            return executions;
        }

        /// <summary>
        /// targets is passed by ref and cleared first, so afterwards the caller sees only the
        /// targets this call added. For each ReflectionCondition with saved damage, the condition's
        /// value is reset through SetReflectionConditionValue, its reflect targets are resolved
        /// from the recorded attacker, and the reflected damage is dealt to them.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> Reflection(Duel duel, ref List<TargetInfo> targets, Dictionary<string, string> parameters, int id)
        {
            List<IExecution> executions = new List<IExecution>();
            targets.Clear();
            var character = duel.Battlefield.FindCharacter(id);
            var conditions = character.GetConditionList();
            // Targets are added to this one list and never cleared between conditions. Each
            // reflection condition damages only the targets it added itself.
            foreach (var condition in conditions)
            {
                if(!(condition is ReflectionCondition))
                    continue;

                var reflectionCondition = condition as ReflectionCondition;
                if(reflectionCondition.SavedDamage == 0)
                    continue;

                // The condition is reset even when it has no recorded attacker and the loop skips
                // the damage below.
                executions.Add(new SetReflectionConditionValue(id, reflectionCondition.ConditionId));
                if(reflectionCondition.AttackerId == null)
                    continue;

                string reflectTargetType = reflectionCondition.ReflectTargetType;
                int attackerId = reflectionCondition.AttackerId.Value;
                TargetInfo targetInfo = null;
                // This index marks where the current condition's targets start, so the damage
                // range below covers only them.
                int firstTarget = targets.Count;
                // Any reflect type other than these two cases adds no target, so the damage below
                // hits no one.
                switch (reflectTargetType)
                {
                    case "Attacker":
                    {
                        // A character attacker is targeted in its current slot. Any other attacker
                        // that is a known card, or a leader id, turns into a target on its
                        // controller's leader with no slot or character id.
                        if (DuelCalculator.IsCharacterCard(duel, attackerId))
                        {
                            Slot slot = duel.Battlefield.FindSlot(attackerId);
                            if (slot != null)
                            {
                                var attacker = slot.GetCharacter();
                                targetInfo = new TargetInfo(attacker.Controller, slot.SlotEnum, attacker.CardId, attacker.Name);
                            }
                        }
                        else
                        {
                            CardDesc other = duel.FindCardDesc(attackerId);
                            if(other != null || Duel.IsLeaderId(attackerId))
                            {
                                var playerNo = duel.GetController(attackerId);
                                targetInfo = new TargetInfo(playerNo, null, null, "Leader");
                            }
                        }

                        // With no resolvable target, continue moves on to the next condition, so
                        // no damage is dealt for this one.
                        if (targetInfo == null)
                            continue;
                        targets.Add(targetInfo);
                        break;
                    }
                    case "AttackerAndNeighbor":
                    {
                        var attackerSlot = duel.Battlefield.FindSlot(attackerId);
                        if (attackerSlot != null)
                        {
                            var attacker = attackerSlot.GetCharacter();
                            targetInfo = new TargetInfo(attacker.Controller, attackerSlot.SlotEnum, attacker.CardId, attacker.Name);
                            targets.Add(targetInfo);
                            // Allies around the attacker are added after the attacker itself. If
                            // the attacker is not on the field, nothing is added.
                            var sameLineCharacters = duel.Battlefield.FindSurroundAllyCharacter(attackerId);
                            foreach (var sameLineSlot in sameLineCharacters)
                            {
                                var neighbor = sameLineSlot.GetCharacter();
                                targetInfo = new TargetInfo(neighbor.Controller, sameLineSlot.SlotEnum, neighbor.CardId, neighbor.Name);
                                targets.Add(targetInfo);
                            }
                        }
                        break;
                    }
                }

                // ReflectDamage is called even when this condition added no targets. In that case
                // an empty range is passed.
                int damage = reflectionCondition.ReflectDamage();
                executions.AddRange(TriggerHelper.ProcessDamage(duel, id, targets.GetRange(firstTarget, targets.Count - firstTarget), damage));
            }
            return executions;
        }

        /// <summary>
        /// When the recorded attack on this character has the configured AttackedType and came from
        /// a card whose controller differs from this character's controller, the first target is
        /// removed and the remaining targets take the Damage parameter. Because targets is passed
        /// by ref, the caller sees that removal. An attack with no recorded attacker returns an
        /// empty list.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> ReflectToOthers(Duel duel, ref List<TargetInfo> targets, Dictionary<string, string> parameters, int id)
        {
            List<IExecution> executions = new List<IExecution>();
            var character = duel.Battlefield.FindCharacter(id);
            var attackerId = character.AttackedResult.AttackerId;
            if(attackerId == null)
                return executions;
            var attackerPNo = duel.GetController(attackerId.Value);
            var attackedType = character.AttackedResult.Type;
            var configuredType = EnumEx.Parse<AttackedType>(parameters[ParamType.AttackedType.ToString()], false);
            if (attackedType == configuredType && character.Controller != attackerPNo)
            {
                // This needs at least one target in the list.
                targets.RemoveAt(0);
                int damage = Int32.Parse(parameters[ParamType.Damage.ToString()]);
                executions.AddRange(TriggerHelper.ProcessDamage(duel, id, targets, damage));
            }

            return executions;
        }

        /// <summary>
        /// For each target still on the field, both the source character and that target are
        /// removed with AttackedType.Trigger. The source is removed with no owner argument, while
        /// the target is credited to the source card's controller. Both are looked up in the
        /// unmodified duel on every pass.
        /// </summary>
        [TriggerActionFunc]
        public static List<IExecution> GoneTogether(Duel duel, int sourceId, List<TargetInfo> targets)
        {
            List<IExecution> executions = new List<IExecution>();

            var sourceCardDesc = duel.FindCardDesc(sourceId);
            foreach (var targetInfo in targets)
            {
                int targetId = targetInfo.CharacterId.Value;
                var targetCharacter = duel.Battlefield.FindCharacter(targetId);
                var character = duel.Battlefield.FindCharacter(sourceId);
                // If either the source or the target is no longer on the battlefield, that target
                // produces no executions.
                if (targetCharacter != null && character != null)
                {
                    executions.AddRange(DuelCalculator.CreateRemoveCharacterExecutions(duel, character, null,
                        AttackedType.Trigger));
                    executions.AddRange(DuelCalculator.CreateRemoveCharacterExecutions(duel, targetCharacter, sourceCardDesc.Controller,
                        AttackedType.Trigger));
                }
            }

            return executions;
        }
    }
}
