/*
 * Chooses the targets of triggers and action cards on a duel's battlefield. Each entry of a
 * TargettingData is walked in order: it either adds a leader target directly or fixes a source,
 * then filters every slot not yet chosen and narrows the survivors with its target orders,
 * appending them to a running list that later entries build on. The order helpers sort slots by
 * attack, HP or distance and break ties at random, using either the shared generator or one seeded
 * from the parameters. Overlapping triggers repeat single picks against a cloned duel, running the
 * action after each pick so later picks see its effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace EvtaRel.Duel
{    
    public static class Targetting
    {
        /// <summary>
        /// Shared generator used by GetOrderSlot whenever the parameters carry no RandomSeed, so
        /// those picks are not reproducible between runs.
        /// </summary>
        public static Random RANDOM = new Random();
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<TargetInfo> GetTriggerTargets(Duel duel, int sourceId, PlayerNo attackPlayerNo, 
            Character attacker , TriggerData trigger)
        {
            CardDesc sourceCard = duel.FindCardDesc(sourceId);
            // Parameters are keyed by the source card's level; this level's dictionary drives the
            // Overlap check and every later parameter lookup.
            Dictionary<string, string> paramDictionary = trigger.Parameters[sourceCard.Level];
            // With an Overlap key, TargetCount means "pick one, apply it, repeat" rather than
            // "pick that many at once"; only the key's presence is tested, its value is never
            // read.
            if (paramDictionary.ContainsKey("Overlap"))
            {
                List<TargetInfo> totalTargetInfos = new List<TargetInfo>();
                // All trial picks and their executions below run against tempDuel; duel itself is
                // not passed to ProcessTriggerAction or Execute in this branch.
                Duel tempDuel = duel.Clone() as Duel;
                // Example: TargetCount "3" gives at most three rounds, fewer if a round finds
                // nothing.
                int overlapCount = int.Parse(paramDictionary["TargetCount"]);
                for (int i = 0; i < overlapCount; i++)
                {
                    Dictionary<int,Dictionary<string,string>> tempDictionary = new Dictionary<int, Dictionary<string, string>>();
                    // The level's parameters go through CopyCollection.Clone into a fresh
                    // dictionary, so the "1" written below lands in that result and not in
                    // paramDictionary taken from trigger.
                    tempDictionary.Add(sourceCard.Level, CopyCollection.Clone(paramDictionary));
                    TriggerData fakeTriggerData = new TriggerData(trigger.Name, trigger.Trigger, trigger.TargettingData,
                        trigger.Action, tempDictionary);
                    
                    // Forces a single target per round; with TargetCount 3 and three equally weak
                    // enemies, each round picks one, the action runs, and the next round chooses
                    // again from the changed state.
                    fakeTriggerData.Parameters[sourceCard.Level]["TargetCount"] = "1";
                    
                    List<TargetInfo> targets = GetTargets(tempDuel, attackPlayerNo, attacker, fakeTriggerData.TargettingData,
                        fakeTriggerData.Parameters[sourceCard.Level]);

                    // An empty round ends the loop early; targets found in earlier rounds are
                    // still returned.
                    if (targets == null || targets.Count == 0)
                        break;
                    // The action's source card comes from the clone's last used event card info,
                    // not from sourceId.
                    var actionInfo = tempDuel.LastUsedEventCardInfo;
                    var actionSourceCard = tempDuel.FindCardDesc(actionInfo.cardId);
                    List<IExecution> executions = TriggerProcessor.ProcessTriggerAction(tempDuel, 
                        fakeTriggerData, targets, attackPlayerNo, actionSourceCard.Name, actionSourceCard.CardId);

                    foreach (var execution in executions)
                    {
                        // Executing now, before the next round, is what lets a later pick see
                        // damage or knockouts caused by this one.
                        execution.Execute(tempDuel);
                    }
                    
                    // Each round is a fresh GetTargets call, so the same target can appear in more
                    // than one round if it stays eligible; results are concatenated in round
                    // order.
                    totalTargetInfos.AddRange(targets);

                }

                return totalTargetInfos;
                

            }
            else
            {
                // Without Overlap the real duel is used and TargetCount is applied as given in a
                // single call.
                return GetTargets(duel, attackPlayerNo, attacker, trigger.TargettingData, paramDictionary);    
            }
            
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<TargetInfo> GetActionCardTargets(Duel duel, int sourceId, PlayerNo usedPlayerNo, TriggerData trigger,
            UsedEventCardInfo info)
        {
            CardDesc sourceCard = duel.FindCardDesc(sourceId);
            // The player comes from info rather than usedPlayerNo, no source character is passed,
            // and info is forwarded so SelectedSlot and NeedPrevTarget can read it.
            return GetTargets(duel, info.playerNo, null, info ,trigger.TargettingData,trigger.Parameters[sourceCard.Level]);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<TargetInfo> GetTargets(Duel duel, PlayerNo usePlayerNo, Character source,
            TargettingData targettingData, Dictionary<string, string> parameters)
        {
            // Entry point without event-card info, so a SelectedSlot entry gets no source and
            // stops the walk.
            return GetTargets(duel, usePlayerNo, source, null, targettingData, parameters);
        }
        
        
        /// <summary>
        /// Walks the targetting entries in order. Leader entries add TargetInfos directly; other
        /// entries need a SourceInfo, and the first entry that cannot get one stops the walk. The
        /// result lists leader targets first, then slot targets in the order they were chosen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<TargetInfo> GetTargets(Duel duel, PlayerNo usePlayerNo, Character source,
            UsedEventCardInfo info, TargettingData targettingData, Dictionary<string, string> parameters)
        {
            List<TargetInfo> targetInfos = new List<TargetInfo>();
            
            // Slots chosen by all earlier entries, in order; later entries exclude them and
            // NeedPrevTarget reads the last one.
            List<SlotEnum> finalCandidates = new List<SlotEnum>();
            
            foreach (var targettingInfo in targettingData.TargettingInfos)
            {
                SourceInfo sourceInfo = null;
                // NeedPrevTarget is handled in the else branch because its source depends on slots
                // chosen by earlier entries rather than on fixed duel state.
                if (targettingInfo.TargettingBase != TargettingBase.NeedPrevTarget)
                {
                    switch (targettingInfo.TargettingBase)
                    {
                        case TargettingBase.MyLeader:
                        case TargettingBase.OpponentLeader:
                            bool isMyLeader = targettingInfo.TargettingBase == TargettingBase.MyLeader;
                            PlayerNo targetPlayerNo = (isMyLeader) ? usePlayerNo : usePlayerNo.GetOppositePlayerNo();
                            // The opponent's leader is labelled "EnemyLeader" rather than with its
                            // enum name.
                            string targetName = (isMyLeader) ? nameof(TargettingBase.MyLeader) : "EnemyLeader";
                            
                            // Starts true, so a leader entry with no leader-type filters always
                            // yields the leader.
                            bool isAvailableLeaderTarget = true;  

                            
                            foreach (var filter in targettingInfo.Filters)
                            {
                                // Only leader filters are evaluated here; slot filters on the same
                                // entry have no effect because this branch never reaches the slot
                                // filtering below.
                                if (!filter.IsLeaderFilterType())
                                    continue;
                                
                                switch (filter)
                                {
                                    case TargettingFilter.HasRecruitCharacterInLibrary:
                                        Player player = duel.GetPlayer(targetPlayerNo);
                                        Library library = player.GetLibrary();
                                        List<CardDesc> cardDescs = library.GetCardList();
                                        List<CardDesc> recruitCharacterCards = new List<CardDesc>();
                                        foreach (var cardDesc in cardDescs)
                                        {
                                            // Requires at least one library card with RecruitCount
                                            // above zero; an empty library disables the leader
                                            // target.
                                            if (cardDesc.RecruitCount > 0)
                                            {
                                                recruitCharacterCards.Add(cardDesc);
                                            }
                                        }
                                        
                                        if (recruitCharacterCards.Count == 0)
                                            isAvailableLeaderTarget = false;
                                        break;
                                    case TargettingFilter.OutsidetheBoxFilter:
                                        Player outsidePlayer = duel.GetPlayer(targetPlayerNo);
                                        Hand hand = outsidePlayer.GetHand();
                                        // ToList gives a separate list, so the removals below do
                                        // not touch the hand's own ids.
                                        List<int> cardIds = hand.CardIdList.ToList();

                                        // The LowerThanTargetHP parameter must be present and
                                        // numeric here, since it is read with the indexer and
                                        // int.Parse.
                                        int maxHp = int.Parse(parameters[ParamType.LowerThanTargetHP.ToString()]);
                                        
                                        // Walking backwards keeps RemoveAt from shifting ids that
                                        // have not been visited yet.
                                        for (int iIndex = cardIds.Count - 1; iIndex >= 0; iIndex--)
                                        {
                                            int cardId = cardIds[iIndex];
                                            CardDesc cardFromId = duel.FindCardDesc(cardId);
                                            if(!cardFromId.IsCardAvailable)
                                            {
                                                cardIds.RemoveAt(iIndex);

                                                continue;
                                            }
                                            
                                            CardData data = duel.CardFactory.GetCardData(cardFromId);
                                            if (!data.cardType.IsCharacterCard())
                                            {
                                                cardIds.RemoveAt(iIndex);

                                                continue;
                                            }

                                            // Base HP comes from the card and the enhance table,
                                            // not current HP. Example: with maxHp 300, hand
                                            // characters of base HP 250 and 400 leave one id, so
                                            // the leader stays a target; a hand holding only
                                            // unavailable or non-character cards empties the list
                                            // and disables it.
                                            int defaultHp = Character.CalculateBaseHp(cardFromId, data, duel.CardEnhanceTable.EnhanceTable);
                                            if (defaultHp > maxHp)
                                            {
                                                cardIds.RemoveAt(iIndex); 
                                            }
                                        }

                                        if (cardIds.Count <= 0)
                                            isAvailableLeaderTarget = false;
                                        
                                        break;
                                }
                            }

                            if (isAvailableLeaderTarget)
                                targetInfos.Add(new TargetInfo(targetPlayerNo, null, null, targetName));
                            // continue skips source resolution and slot filtering, so leader
                            // entries add nothing to finalCandidates and never stop the walk.
                            continue;
                        case TargettingBase.SelectedSlot:
                            // Without event-card info, or when the chosen slot carries
                            // DisableActionCard, no source is set and the walk stops at this
                            // entry.
                            if (info != null)
                            {
                                Slot selectedSlot = duel.Battlefield.GetSlot(info.slotEnum.Value);
                                if (!selectedSlot.Flags.Contains(SlotFlag.DisableActionCard))
                                    sourceInfo = new SourceInfo(usePlayerNo, selectedSlot, selectedSlot.GetCharacter());    
                            }
                                
                            break;
                        case TargettingBase.SourceSlot:
                            // source must be non-null here; if its character is off the
                            // battlefield or its slot is flagged DisableActionCard, the walk
                            // stops.
                            Slot triggerSlot = duel.Battlefield.FindSlot(source.CardId);
                            if(triggerSlot != null && !triggerSlot.Flags.Contains(SlotFlag.DisableActionCard))
                                sourceInfo = new SourceInfo(triggerSlot.PlayerNo, triggerSlot, triggerSlot.GetCharacter());
                            break;
                        case TargettingBase.NonTarget:
                            // NonTarget supplies a player but no slot or character, so filters
                            // relying on a source slot get none.
                            sourceInfo = new SourceInfo(usePlayerNo, null, null);
                            break;

                    }
                }
                else
                {
                    // If no earlier entry chose a slot, sourceInfo stays null and the walk stops.
                    if (finalCandidates.Count > 0)
                    {
                        // The list keeps insertion order, so the slot added last is at the end.
                        SlotEnum latestSlotEnum = finalCandidates.ToList()[finalCandidates.Count - 1];
                        Character character = duel.Battlefield.GetSlot(latestSlotEnum).GetCharacter();
                        // Event-card info fixes the player; otherwise the owner of the previous
                        // target's slot is used.
                        PlayerNo pno = (info != null) ? info.playerNo : duel.Battlefield.GetSlot(latestSlotEnum).PlayerNo;
                        sourceInfo = new SourceInfo(pno, duel.Battlefield.GetSlot(latestSlotEnum), character);
                        
                    }
                }

                // break rather than continue: one unresolved entry ends the walk, though targets
                // already gathered are still returned.
                if (sourceInfo == null)
                    break;

                // Every battlefield slot minus those already chosen, so later entries pick from
                // slots not yet taken.
                List<SlotEnum> candidates = Battlefield.GetSlotEnumList().ToList();
                foreach (var slot in finalCandidates)
                {
                    candidates.Remove(slot);
                }

                foreach (var filter in targettingInfo.Filters)
                {
                    // Filters apply in listed order, each narrowing the previous result, and each
                    // is built with this entry's source and the shared parameters.
                    Func<Slot, bool> filterFunc = FilterFactory.CreateFilterFunc(filter, duel, sourceInfo, parameters);
                    candidates = candidates.Where(candidate => filterFunc.Invoke(duel.Battlefield.GetSlot(candidate))).ToList();
                }
                
                // Orders chain too: each receives the previous order's output, and TargetCount
                // applies at every step. Example: MinimumHp then Random with TargetCount 2 first
                // keeps the two lowest-HP slots, then returns both in random order.
                foreach (var targetChoiceType in targettingInfo.TargetOrders)
                {
                    candidates = GetOrderSlot(candidates, targetChoiceType, duel, source, parameters);
                }
                
                finalCandidates.AddRange(candidates);

            }
            
            // Chosen slot enums are resolved against duel's battlefield, keeping their chosen
            // order.
            List<Slot> responsedSlots = ConvertSlotEnumListToSlotList(duel, finalCandidates.ToList());
            targetInfos.AddRange(ConvertSlotToTargetInfo(responsedSlots));

            return targetInfos;
        }

        /// <summary>
        /// Applies one TargetOrder with TargetCount, default 1. With RandomSeed, the seed is the
        /// parameter plus the source card's CardId, RecruitCount and KnockoutCount; seed 10, CardId
        /// 5, RecruitCount 1 and KnockoutCount 0 give 16, so the same card in the same state
        /// repeats its picks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<SlotEnum> GetOrderSlot(List<SlotEnum> candidates, TargetOrder targetOrder, Duel duel, Character source, Dictionary<string, string> parameters)
        {
            var random = RANDOM;
            if (parameters.ContainsKey(ParamType.RandomSeed.ToString()))
            {
                int seed = int.Parse(parameters[ParamType.RandomSeed.ToString()]);
                if (source != null)
                {
                    var card = duel.FindCardDesc(source.CardId);
                    seed += card.CardId + card.RecruitCount + card.KnockoutCount;
                }

                random = new Random(seed);    
            }
            int targetCount = 1;
            if (parameters.ContainsKey(ParamType.TargetCount.ToString()))
            {
                targetCount = int.Parse(parameters[ParamType.TargetCount.ToString()]);
            }
            switch (targetOrder)
            {
                case TargetOrder.Random:
                    return GetRandomTargets(candidates, random, targetCount);
                case TargetOrder.RandomAllowOverlap:
                    return GetRandomTargetsAllowOverlap(candidates, random, targetCount);
                case TargetOrder.MinimumAttack:
                    return GetMinimumAttackTarget(duel, candidates, random, targetCount);
                case TargetOrder.MaximumAttack:
                    return GetMaximumAttackTarget(duel, candidates, random, targetCount);
                case TargetOrder.MinimumHp:
                    return GetMinimumHpTarget(duel, candidates, random, targetCount);
                case TargetOrder.MaximumHp:
                    return GetMaximumHpTarget(duel, candidates, random, targetCount);
                // Nearest, NearFirst and FarFirst measure from the source's slot, so they need a
                // non-null source on the battlefield.
                case TargetOrder.Nearest:
                    Slot slot = duel.Battlefield.FindSlot(source.CardId);
                    return GetNearestTarget(duel, slot, candidates, random, targetCount);

                // NearFirst and FarFirst return every candidate sorted, ignoring TargetCount.
                case TargetOrder.NearFirst:
                    Slot nearFirstTargetSlot = duel.Battlefield.FindSlot(source.CardId);
                    return SortSlotNearFirst(duel, nearFirstTargetSlot, candidates,  random);

                case TargetOrder.FarFirst:
                    Slot farFirstTargetSlot = duel.Battlefield.FindSlot(source.CardId);
                    return SortSlotFarFirst(duel, farFirstTargetSlot, candidates,  random);
                
                // All and any unlisted order return candidates unchanged.
                case TargetOrder.All:
                default:
                    return candidates;

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<TargetInfo> ConvertSlotToTargetInfo(IEnumerable<Slot> slots)
        {
            List<TargetInfo> targetInfos = new List<TargetInfo>();

            foreach (Slot slot in slots)
            {
                targetInfos.Add(TargetInfo.ConvertSlotToTargetInfo(slot));
            }

            return targetInfos;
        }

        /// <summary>
        /// Picks without repeats by removing each chosen entry from the list passed in. Returns
        /// fewer than targetCount when candidates run out; two candidates and a count of 3 give
        /// two.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SlotEnum> GetRandomTargets(List<SlotEnum> candidates, Random random, int targetCount)
        {
            List<SlotEnum> targets = new List<SlotEnum>();
            while (candidates.Count > 0 && targetCount > 0)
            {
                var randomIndex = random.Next(candidates.Count);

                targets.Add(candidates[randomIndex]);
                candidates.RemoveAt(randomIndex);
                targetCount--;
            }

            return targets;
        }
        
        /// <summary>
        /// Same draw but nothing is removed, so a slot can repeat; one candidate and a count of 3
        /// return that slot three times, and empty candidates give an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<SlotEnum> GetRandomTargetsAllowOverlap(List<SlotEnum> candidates, Random random, int targetCount)
        {
            List<SlotEnum> targets = new List<SlotEnum>();
            while (candidates.Count > 0 && targetCount > 0)
            {
                var randomIndex = random.Next(candidates.Count);

                targets.Add(candidates[randomIndex]);
                targetCount--;

            }

            return targets;
        }
        
        /// <summary>
        /// compareFunc is true when a later value is strictly worse than the group's first, which
        /// tells GetTargetByOption where the tie group ends.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SlotEnum> GetMinimumAttackTarget(Duel duel, List<SlotEnum> candidates, Random random, int targetCount = 1)
        {
            return GetTargetByAttack(duel, candidates, true, (attack, minAttack) => attack > minAttack, random, targetCount);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SlotEnum> GetMaximumAttackTarget(Duel duel, List<SlotEnum> candidates, Random random, int targetCount = 1)
        {
            return GetTargetByAttack(duel, candidates, false, (attack, maxAttack) => attack < maxAttack, random, targetCount);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<SlotEnum> GetTargetByAttack(Duel duel, List<SlotEnum> candidates, bool isAscending, Func<int,int, bool> compareFunc, Random random,
            int targetCount)
        {
            // Attack is read from each slot's character, so every candidate must hold one.
            Func<Slot, int> func = (slot) => slot.GetCharacter().GetAttack();
            return GetTargetByOption(duel, candidates, func, isAscending,func, compareFunc, random, targetCount);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SlotEnum> GetMinimumHpTarget(Duel duel, List<SlotEnum> candidates, Random random, int targetCount = 1)
        {
            return GetTargetByHp(duel, candidates, true, (hp, minHp) => hp > minHp, random, targetCount);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SlotEnum> GetMaximumHpTarget(Duel duel, List<SlotEnum> candidates, Random random, int targetCount = 1)
        {
            return GetTargetByHp(duel, candidates, false, (hp, maxHp) => hp < maxHp, random, targetCount);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<SlotEnum> GetTargetByHp(Duel duel, List<SlotEnum> candidates, bool isAscending,
            Func<int,int, bool> compareFunc, Random random, int targetCount)
        {
            // HP is read from each slot's character, so every candidate must hold one.
            Func<Slot, int> func = (slot) => slot.GetCharacter().GetHp();
            return GetTargetByOption(duel, candidates, func, isAscending,func, compareFunc, random, targetCount);
        }

        /// <summary>
        /// Distance from targetSlot via DuelCalculator.GetSlotDistance; nearest first, with equally
        /// near slots chosen at random.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SlotEnum> GetNearestTarget(Duel duel, Slot targetSlot, List<SlotEnum> candidates,
            Random random, int targetCount = 1)
        {
            Func<Slot, float> func = (slot) => DuelCalculator.GetSlotDistance(slot.SlotEnum, targetSlot.SlotEnum);
            Func<float, float, bool> compareFunc = (distance, nearestDistance) => distance > nearestDistance;
            return GetTargetByOption(duel, candidates, func, true, func, compareFunc, random, targetCount);
        }

        /// <summary>
        /// Slot-list overload: converts to enums, reuses the enum version, and resolves the result
        /// back against duel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Slot> GetNearestTarget(Duel duel, Slot targetSlot, List<Slot> candidates,
            Random random, int targetCount = 1)
        {
            List<SlotEnum> slotEnums = ConvertSlotListToSlotEnumList(candidates);
            List<SlotEnum> sortedSlotEnums = GetNearestTarget(duel, targetSlot, slotEnums, random, targetCount);
            return ConvertSlotEnumListToSlotList(duel, sortedSlotEnums);
        }
        
        /// <summary>
        /// Mirror of GetNearestTarget: sorts descending and groups candidates sharing the greatest
        /// distance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<SlotEnum> GetFarthestTarget(Duel duel, Slot targetSlot,  List<SlotEnum> candidates,
            Random random, int targetCount = 1)
        {
            Func<Slot, float> func = (slot) => DuelCalculator.GetSlotDistance(slot.SlotEnum, targetSlot.SlotEnum);
            Func<float, float, bool> compareFunc = (distance, farthestDistance) => distance < farthestDistance;
            return GetTargetByOption(duel, candidates, func, false, func, compareFunc, random, targetCount);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<SlotEnum> SortSlotNearFirst(Duel duel, Slot targetSlot, List<SlotEnum> candidates, Random random)
        {
            return SortSlotByDistance(duel, targetSlot, candidates, random, true);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<SlotEnum> SortSlotFarFirst(Duel duel, Slot targetSlot, List<SlotEnum> candidates, Random random)
        {
            return SortSlotByDistance(duel, targetSlot, candidates, random, false);
        }

        /// <summary>
        /// Unlike GetTargetByOption this returns every candidate, equal distances keep whatever
        /// order GetSortedList yields, and random is not consulted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<SlotEnum> SortSlotByDistance(Duel duel, Slot targetSlot, List<SlotEnum> candidates,
            Random random, bool isAscending)
        {
            Func<Slot, float> func = (slot) => DuelCalculator.GetSlotDistance(slot.SlotEnum, targetSlot.SlotEnum);
            List<Slot> slotList = ConvertSlotEnumListToSlotList(duel, candidates);
            var sortedSlotList = DuelCalculator.GetSortedList(slotList, func, isAscending);

            return ConvertSlotListToSlotEnumList(sortedSlotList);

        }
        
        
        /// <summary>
        /// Repeatedly takes the head of the sorted list plus every following entry tied with it and
        /// picks one of that group at random. Example: ascending HP [3,3,7] with targetCount 2:
        /// round one finds overlapCount 1 and picks index 0 or 1; round two sees [3,7],
        /// overlapCount 0, and takes the other 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<SlotEnum> GetTargetByOption<T>(Duel duel, List<SlotEnum> candidates, Func<Slot, T> sortFunc, bool isAscending,
            Func<Slot, T> compareValue, Func<T,T, bool> compareFunc, Random random, int targetCount) where T : IComparable<T>
        {
            List<Slot> slots = ConvertSlotEnumListToSlotList(duel, candidates);
            List<Slot> targets = new List<Slot>();
            
            var sortedList = DuelCalculator.GetSortedList(slots, sortFunc, isAscending);
            while (sortedList.Count > 0 && targetCount > 0)
            {

                int overlapCount = 0;
                // Every caller in this file passes the same function as sortFunc and compareValue.
                T tmpValue = compareValue.Invoke(sortedList[0]);
                int index;
                // Stops at the first entry compareFunc calls strictly worse; because the list is
                // sorted, the tie group runs contiguously from index 0.
                for (index = 1; index < sortedList.Count; index++)
                {
                    if (compareFunc.Invoke(compareValue.Invoke(sortedList[index]), tmpValue))
                    {
                        break;
                    }
                    else
                    {
                        overlapCount++;
                    }
                }

                // Next's upper bound is exclusive, so indexes 0 through overlapCount cover exactly
                // the tie group.
                var randomIndex = random.Next(0, overlapCount + 1);
                targets.Add(sortedList[randomIndex]);
                targetCount--;
                // Removing one entry keeps the rest sorted, so the next round needs no re-sort.
                sortedList.RemoveAt(randomIndex);
            }

            return ConvertSlotListToSlotEnumList(targets);
        }
        
        /// <summary>
        /// One enum per slot, in the list's order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SlotEnum> ConvertSlotListToSlotEnumList(List<Slot> slotList)
        {
            List<SlotEnum> slotEnumList = new List<SlotEnum>();
            foreach (var slot in slotList)
            {
                slotEnumList.Add(slot.SlotEnum);
            }

            return slotEnumList;
        }

        /// <summary>
        /// Each enum is looked up on duel's battlefield, keeping the input order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Slot> ConvertSlotEnumListToSlotList(Duel duel, List<SlotEnum> slotEnumList)
        {
            List<Slot> slotList = new List<Slot>();
            foreach (SlotEnum slotEnum in slotEnumList)
            {
                slotList.Add(duel.Battlefield.GetSlot(slotEnum));
            }

            return slotList;
        }
        
    }
    
}
