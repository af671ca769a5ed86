/*
 * Turns a card trigger's parsed parameters and resolved targets into a list of IExecution steps
 * for a Duel. Numeric settings are read from the parameters dictionary by ParamType name and
 * passed to TriggerHelper, DuelCalculator or the condition factories, which build the actual
 * steps. Condition actions first reserve an id with GetNextConditionId and emit
 * RegisterConditionId before the set step, so the returned list must be run in order. Where a
 * later step depends on an earlier one, as in the discard-and-draw and swap-with-damage actions,
 * the method clones the duel and executes each step on the clone while it builds the list. Random
 * choices all come from RANDOM.Next.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvtaRel.Data;
using EvtaRel.Duel.Execution;

using UnityEngine;

namespace EvtaRel.Duel
{
    public static partial class TriggerAction
    {
        /// <summary>
        /// NoInlining asks the runtime to keep each action as a separately called method rather
        /// than folding it into its caller; every action below carries the same attribute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> Damage(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int attackerId)
        {
            var executions = new List<IExecution>();

            // Damage must be present and hold an integer string: a missing key throws
            // KeyNotFoundException and a non-number throws FormatException, so no step is emitted
            // on bad data.
            int damage = int.Parse(parameters[ParamType.Damage.ToString()]);
            // The whole target list goes to ProcessDamage in one call, with attackerId as the
            // damage source.
            executions.AddRange(TriggerHelper.ProcessDamage(duel, attackerId, targets, damage));

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> HelaAction(Duel duel, PlayerNo pno, Dictionary<string, string> parameters, List<TargetInfo> targets, int attackerId)
        {
            var executions = new List<IExecution>();
            int damage = int.Parse(parameters[ParamType.Damage.ToString()]);
            int opponentDamage = int.Parse(parameters[ParamType.OpponentDamage.ToString()]);
            // Each target is handled alone in a one-element list. Targets on pno's side lose
            // Damage through ProcessDecreaseHp, and every other target takes OpponentDamage
            // through ProcessDamage credited to attackerId. For example, Damage 1 and
            // OpponentDamage 3 with one own and two enemy targets give one HP decrease of 1 and
            // two damage calls of 3, in target order.
            foreach (var target in targets) {
                if (target.PlayerNo == pno) {
                    executions.AddRange( TriggerHelper.ProcessDecreaseHp(duel, new List<TargetInfo>{target}, damage) );
                } else {
                    executions.AddRange( TriggerHelper.ProcessDamage(duel, attackerId, new List<TargetInfo>{target}, opponentDamage) );
                }
            
            }
            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> Condition(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();

            foreach (TargetInfo target in targets)
            {
                // Targets without a CharacterId are skipped before an id is reserved, so they
                // consume no condition id.
                if (target.CharacterId == null) { continue; }

                // The id is reserved and registered even when the factory then returns null, so a
                // rejected condition still uses up one id and leaves a RegisterConditionId in the
                // list.
                int conditionId = duel.GetNextConditionId();

                executions.Add(new RegisterConditionId(conditionId));

                Condition condition = ConditionFactory.Create(duel, sourceId, conditionId, target, parameters);
                if (condition == null) { continue; }

                executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, target.CharacterId.Value, condition));
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> EveryTurnStartCondition(Duel duel, List<TargetInfo> targets, int sourceId)
        {
            var executions = new List<IExecution>();

            foreach (TargetInfo target in targets)
            {
                if (target.CharacterId == null) { continue; }

                int conditionId = duel.GetNextConditionId();

                executions.Add(new RegisterConditionId(conditionId));

                int turn = duel.Turn;
                // The stored turn is shifted to the target controller's point of view: when it is
                // not that controller's turn, one is subtracted. For example, on Turn 6 with
                // TurnSide set to the other player the condition records 5, and on the
                // controller's own turn it records 6. FindCardDesc must find the character, since
                // its Controller is read directly.
                if (duel.TurnSide != duel.FindCardDesc(target.CharacterId.Value).Controller)
                {
                    turn--;
                }

                ProcessTurnCondition condition = new ProcessTurnCondition(sourceId, conditionId, turn);

                executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, target.CharacterId.Value, condition));
            }

            return executions;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> AfterRecruitCondition(Duel duel, List<TargetInfo> targets, int sourceId)
        {
            var executions = new List<IExecution>();

            foreach (TargetInfo target in targets)
            {
                if (target.CharacterId == null) { continue; }

                int conditionId = duel.GetNextConditionId();

                executions.Add(new RegisterConditionId(conditionId));

                // The condition is built directly with false as its third argument rather than
                // through a factory, so it is never null and every character target gets one.
                ProcessAfterRecruitCondition condition = new ProcessAfterRecruitCondition(sourceId, conditionId, false);

                executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, target.CharacterId.Value, condition));
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> AreaCondition(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();

            foreach (TargetInfo target in targets)
            {
                // Unlike Condition, no CharacterId check is made, so every target reserves an id.
                // The area condition is set on the duel rather than on a character.
                int conditionId = duel.GetNextConditionId();

                executions.Add(new RegisterConditionId(conditionId));

                AreaCondition condition = AreaConditionFactory.Create(duel, sourceId, conditionId, target, parameters);
                if (condition == null) { continue; }

                executions.AddRange(AreaConditionFactory.CreateSetConditionExecution(duel, condition));
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> SlotCondition(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();

            foreach (var target in targets)
            {
                // Only targets that name a slot are used. The factory is given no target, so every
                // slot gets a condition built from the same parameters, each with its own id.
                if (target.SlotEnum == null) { continue; }

                int conditionId = duel.GetNextConditionId();

                executions.Add(new RegisterConditionId(conditionId));

                SlotCondition condition = SlotConditionFactory.Create(duel, sourceId, conditionId, parameters);
                if (condition == null) { continue; }

                executions.AddRange(SlotConditionFactory.CreateSetSlotConditionExecution(duel, target.SlotEnum.Value, condition));
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> TokenRecruit(Duel duel, int sourceId, Dictionary<string, string> parameters, List<TargetInfo> targets, PlayerNo pno)
        {
            var executions = new List<IExecution>();

            // 必ずTokenListがparametersに含まれていることを前提とする
            List<string> varTokenList = parameters[ParamType.TokenName.ToString()].Split('/').ToList();
            // TokenName holds one or more names separated by '/', and one is chosen uniformly
            // because Next's upper bound is exclusive. For "A/B/C" the index is 0, 1 or 2, and a
            // value without '/' gives a single name. The same chosen name is used for every
            // target.
            int randIndex = RANDOM.Next(0, varTokenList.Count);
            var tokenName = varTokenList[randIndex];
            // BaseAttack and BaseHp are optional; when absent they stay null and are passed on as
            // null.
            int? baseAtkValue = null;
            int? baseHpValue = null;
            if (parameters.ContainsKey(ParamType.BaseAttack.ToString()))
            {
                baseAtkValue = int.Parse(parameters[ParamType.BaseAttack.ToString()]);
            }
            if (parameters.ContainsKey(ParamType.BaseHp.ToString()))
            {
                baseHpValue = int.Parse(parameters[ParamType.BaseHp.ToString()]);
            }
            var card = duel.FindCardDesc(sourceId);
            // The source card's Level is passed to every recruit, falling back to 1 when the
            // source card is not found.
            var value = card == null ? 1 : card.Level;
            foreach (var target in targets)
            {
                executions.AddRange(TriggerHelper.RecruitTokenCharacters(duel, pno, target, tokenName, baseAtkValue, baseHpValue, value, false));
            }
            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> GetRandomCardFromUsedPile(Duel duel, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();
            var count = 1;

            foreach (var target in targets) {
                // max restarts at 0 for each target, and count is 1, so each target's player moves
                // at most one random used-zone card to hand. A player with an empty used zone gets
                // nothing.
                var max = 0;
                var player = duel.GetPlayer(target.PlayerNo);
                var useds = player.GetUsedZone().Clone(player.GetDeck(), player.GetTokenCardList());
                while (useds.Count > 0 && count > max) {
                    var index = RANDOM.Next(useds.Count);
                    var cardId = useds[index];

                    // Each picked card yields a remove-from-used-zone step followed by an
                    // add-to-hand step for the same player.
                    executions.Add(new RemoveUsedZoneCard(target.PlayerNo, cardId));
                    executions.Add(new AddHandCard(target.PlayerNo, cardId));

                    max += 1;
                    // The pick is removed from useds so a later pass of the loop cannot choose it
                    // again.
                    useds.RemoveAt(index);
                }
            }
            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> PlayerCondition(Duel duel, List<TargetInfo> targets, string name, int id, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();

            foreach (TargetInfo target in targets)
            {
                int conditionId = duel.GetNextConditionId();

                executions.Add(new RegisterConditionId(conditionId));

                // id serves as the condition's source. Each target reserves an id even when the
                // factory returns null.
                PlayerCondition condition = PlayerConditionFactory.Create(duel, id, conditionId, target, parameters);
                if (condition == null) { continue; }

                executions.AddRange(PlayerConditionFactory.CreateSetConditionExecution(duel, target.PlayerNo, condition));
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> RemoveHandCard(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();

            foreach (TargetInfo target in targets)
            {
                var pno = target.PlayerNo;
                // Count is parsed once per target but has the same value each time; each target
                // player loses cnt hand cards through TriggerHelper.
                var cnt = int.Parse(parameters[ParamType.Count.ToString()]);

                executions.AddRange(TriggerHelper.RemoveHandCard(duel, pno, cnt));
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> RemoveHandActionCardsAndDraw(Duel duel, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();

            // Each discard and draw is executed on the clone as the list is built, so a later
            // target's hand and deck reflect the earlier targets' steps. The duel passed in is not
            // the one these steps run on.
            var clonedDuel = duel.Clone() as Duel;

            foreach (TargetInfo target in targets)
            {
                var pno = target.PlayerNo;
                var player = clonedDuel.GetPlayer(pno);
                var hand = player.GetHand();
                var cards = hand.CardIdList;
                var removeTargets = new List<int>();

                foreach (var cardId in cards)
                {
                    var card = hand.FindCardById(cardId);
                    var cardData = clonedDuel.CardFactory.GetCardData(card);

                    // Only cards whose data has CardType.EventCard are collected; other hand cards
                    // stay.
                    if (cardData.cardType == EvtaRel.Data.CardType.EventCard)
                    {
                        removeTargets.Add(cardId);
                    }
                }

                // A player holding no such card neither discards nor draws.
                if (removeTargets.Count == 0) { continue; }

                var discardExecution = new DiscardCard(pno, removeTargets, true);
                executions.Add(discardExecution);
                discardExecution.Execute(clonedDuel);

                // The player draws exactly as many cards as were discarded, computed after the
                // discard has run on the clone. For example, two event cards discarded means two
                // draws.
                var drawExecutions = DuelCalculator.CreateDrawCardExecutions(clonedDuel, pno, removeTargets.Count, false);

                foreach (var ex in drawExecutions)
                {
                    ex.Execute(clonedDuel);
                }

                executions.AddRange(drawExecutions);
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> SplashDamage(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int attackerId)
        {
            var executions = new List<IExecution>();

            int damage = int.Parse(parameters[ParamType.Damage.ToString()]);
            // Damage and SplashDamage are both required integers, and the target list goes to
            // ProcessSplashDamage in one call.
            int splashDamage = int.Parse(parameters[ParamType.SplashDamage.ToString()]);

            executions.AddRange(TriggerHelper.ProcessSplashDamage(duel, attackerId, targets, damage, splashDamage));

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> SplashRandomDamageEach(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int id)
        {
            var executions = new List<IExecution>();

            // All four bounds are required integers; the targets go to TriggerHelper in one call
            // with id as the source.
            int minDamage = int.Parse(parameters[ParamType.RandomMinDamage.ToString()]);
            int maxDamage = int.Parse(parameters[ParamType.RandomMaxDamage.ToString()]);
            int splashMinDamage = int.Parse(parameters[ParamType.SplashRandomMinDamage.ToString()]);
            int splashMaxDamage = int.Parse(parameters[ParamType.SplashRandomMaxDamage.ToString()]);
            executions.AddRange(TriggerHelper.ProcessRandomSplashDamage(duel, id, targets, minDamage, maxDamage, splashMinDamage, splashMaxDamage));

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> RandomDamageEach(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int id)
        {
            var executions = new List<IExecution>();

            // Both bounds are required. SwapSlotEachotherAndRandomDamageEach also calls this
            // method, passing its cloned duel.
            int minDamage = int.Parse(parameters[ParamType.RandomMinDamage.ToString()]);
            int maxDamage = int.Parse(parameters[ParamType.RandomMaxDamage.ToString()]);

            executions.AddRange(TriggerHelper.ProcessRandomDamage(duel, id, targets, minDamage, maxDamage));

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> RemoveAllAttackEnhance(Duel duel, List<TargetInfo> targets, int id)
        {
            var executions = new List<IExecution>();

            foreach( var target in targets )
            {
                // Each target must carry a CharacterId; characters no longer on the battlefield
                // are skipped.
                var character = duel.Battlefield.FindCharacter(target.CharacterId.Value);
                if (character == null) { continue; }

                // Attack is reset to BaseAttack, dropping whatever had changed it.
                executions.Add(new SetCharacterAtk(character.CardId, character.BaseAttack, null));
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> SwapSlot(Duel duel, List<TargetInfo> targets, int id)
        {
            var executions = new List<IExecution>();

            // id is looked up as a battlefield slot, and if it is not found no swap happens. Each
            // target slot is swapped with the source slot, all built from the same unchanged duel.
            var source = duel.Battlefield.FindSlot(id);
            if (source != null)
            {
                foreach (TargetInfo t in targets)
                {
                    executions.AddRange(DuelCalculator.CreateSwapExecutions(duel, source.SlotEnum, t.SlotEnum.Value));
                }
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> SwapTwoSlot(Duel duel, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();

            // Any count other than exactly two yields an empty list.
            if (targets.Count == 2)
            {
                executions.AddRange(DuelCalculator.CreateSwapExecutions(duel, targets[0].SlotEnum.Value, targets[1].SlotEnum.Value));
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> SwapSlotEachother(Duel duel, List<TargetInfo> targets)
        {
            var executions = new List<IExecution>();

            // Trace with contents a, b and c in target slots 0, 1 and 2 and randId 0. Slots 0 and
            // 1 swap, leaving b, a, c. The list entries then swap, so index 0 names slot 1, where
            // a now sits. Slots 1 and 2 swap next, ending with b, c, a: the chosen content ends in
            // the last slot and the others shift down one.
            var randId = RANDOM.Next(0, targets.Count);
            for (int i = 0; i < targets.Count; i++)
            {
                if (randId == i) { continue; }

                executions.AddRange(DuelCalculator.CreateSwapExecutions(duel, targets[randId].SlotEnum.Value, targets[i].SlotEnum.Value));

                // Swapping the list entries keeps targets[randId] pointing at the slot that now
                // holds the first-chosen content. The caller's list is reordered in place.
                var buff = targets[i];
                targets[i] = targets[randId];
                targets[randId] = buff;
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> SwapSlotEachotherAndRandomDamageEach(Duel duel, int sourceId, ref List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            var executions = new List<IExecution>();

            var clonedDuel = duel.Clone() as Duel;

            // Damage is built against the clone with targets still in their original order, before
            // any swap.
            executions.AddRange(RandomDamageEach(clonedDuel, parameters, targets, sourceId));

            var randId = RANDOM.Next(0, targets.Count);
            for (int i = 0; i < targets.Count; i++)
            {
                if (randId == i) { continue; }

                // Each swap is executed on the clone right away, so the next CreateSwapExecutions
                // call sees the moved characters. Because targets is passed by ref, the caller
                // sees it reordered as in SwapSlotEachother.
                var exes = DuelCalculator.CreateSwapExecutions(clonedDuel, targets[randId].SlotEnum.Value, targets[i].SlotEnum.Value);
                executions.AddRange(exes);
                foreach (var ex in exes)
                {
                    ex.Execute(clonedDuel);
                }

                var buff = targets[i];
                targets[i] = targets[randId];
                targets[randId] = buff;
            }

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> DamageNoKnockOut(Duel duel, Dictionary<string, string> parameters, List<TargetInfo> targets, int id)
        {
            var executions = new List<IExecution>();
            var damage = int.Parse(parameters[ParamType.Damage.ToString()]);
            // ProcessDecreaseHp is the helper HelaAction applies to pno's own targets, rather than
            // ProcessDamage; no attacker id is passed.
            executions.AddRange(TriggerHelper.ProcessDecreaseHp(duel, targets, damage));
            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<IExecution> MoveTowardSelectedSlot(Duel duel, List<TargetInfo> targets, TriggerData trigger)
        {
            var executions = new List<IExecution>();

            // Only the first target matters. An empty list, or a first target without a slot,
            // returns no steps.
            if (targets.Count == 0) { return executions; }

            var selectedTarget = targets[0];
            if (selectedTarget.SlotEnum == null) { return new List<IExecution>(); }

            var selected = duel.Battlefield.GetSlot(selectedTarget.SlotEnum.Value);
            var slots = DuelCalculator.GetSlotDistancePairs(duel, selected);
            
            // 移動可能フラグが立っているスロットのみに移動制限
            var pairs = slots.Where(v => v.Slot.Flags.Contains(SlotFlag.CanMoveHere)).ToList();
            // pairs holds every CanMoveHere slot with its distance from the selected slot; when
            // none qualify, nothing moves. Shuffling among equal distances randomly decides which
            // of two equally distant slots is handled first and so gets a contested cell.
            if (pairs.Count > 0)
            {
                TriggerHelper.RandomShuffleSameDistance(pairs);

                // 一気に移動するため、pairsの中を順次書き換えていく。書き換えたpairによって配置が変わるので注意
                var selectedLane = selected.GetLane();
                var selectedLine = selected.GetLine();
                for (int i = 0; i < pairs.Count; i++)
                {
                    var pair = pairs[i];
                    // Slots flagged DisableMoveFrom stay in pairs, so they still count in the
                    // CanMoveTo checks, but they never move.
                    if (pair.Slot.Flags.Contains(SlotFlag.DisableMoveFrom)) { continue; }
                    var lane = pair.Slot.GetLane();
                    var line = pair.Slot.GetLine();

                    var aroundTargets = new List<Slot>();

                    if (lane != selectedLane)
                    {
                        // This steps one lane toward the selected slot. With selectedLane 1 and
                        // lane 3, 1 - 3 <= 0 gives lane 2; with selectedLane 4 and lane 2 it gives
                        // 3. Equal lanes never reach this line.
                        var verticalLane = selectedLane - lane <= 0 ? lane - 1 : lane + 1;          // ターゲット側に方向修正
                        var verticalSlotEnum = Slot.GetSlotEnum(line, verticalLane);
                        var verticalSlot = duel.Battlefield.GetSlot(verticalSlotEnum);
                        if (TriggerHelper.CanMoveTo(pairs, verticalSlot))
                        {
                            aroundTargets.Add(verticalSlot);
                        }
                    }

                    if (line != selectedLine)
                    {
                        // The same one-step rule is applied on the line axis, keeping the current
                        // lane.
                        var horizonLine = selectedLine - line <= 0 ? line - 1 : line + 1;
                        var horizonSlotEnum = Slot.GetSlotEnum(horizonLine, lane);
                        var horizonSlot = duel.Battlefield.GetSlot(horizonSlotEnum);
                        if (TriggerHelper.CanMoveTo(pairs, horizonSlot))
                        {
                            aroundTargets.Add(horizonSlot);
                        }
                    }

                    // 書き換えを行う場合
                    if (aroundTargets.Count > 0)
                    {
                        // When both a lane step and a line step are allowed, one is picked at
                        // random. Every move is built against the unchanged duel.
                        var rand = RANDOM.Next(0, aroundTargets.Count);
                        executions.AddRange(DuelCalculator.CreateMoveExecutions(duel, pair.Slot.SlotEnum, aroundTargets[rand].SlotEnum, false));
                        var buff = new SlotDistancePair(selected, aroundTargets[rand]);
                        pairs[i] = buff; // 書き換え
                    }
                }
            }
            return executions;
        }
    }
}
