/*
 * Builds the lists of IExecution steps that card triggers produce on a duel, with one public
 * static method per effect. Each method reads its inputs from the duel state, the TargetInfo list
 * and string parameters keyed by ParamType names. Effects are returned as executions for the
 * caller to run rather than applied directly. Where a later step must see the result of an earlier
 * one, a method clones the duel and runs its own steps on the clone before building the rest.
 * Several effects are built from other methods of the class, such as DisappearCharacter,
 * EnhanceAttack and RandomDamageEach, or from TriggerHelper and DuelCalculator helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    public static partial class TriggerAction
    {
        #region StormSummoning
        /// <summary>
        /// Only the first target is tested. If its current HP is at or above the HigherThanTargetHP
        /// parameter, it is dropped from the list, and because targets is passed by ref the caller
        /// sees the shortened list. The remaining targets are then removed through
        /// DisappearCharacter. With a threshold of 5, a first target at HP 6 is dropped and spared,
        /// while one at HP 4 stays and disappears with the rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> StormSummoning(Duel duel, int sourceId, ref List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            TargetInfo targetInfo = targets[0];
            var character = duel.Battlefield.FindCharacter((int)targetInfo.CharacterId);
            int thresholdHp = int.Parse(parameters[ParamType.HigherThanTargetHP.ToString()]);
            if (character.GetHp() >= thresholdHp)
            {
                targets.RemoveAt(0);
            }

            // When no target is left, a NoFunction step is still added, so the returned list holds
            // at least that step.
            if (targets.Count == 0)
            {
                executions.Add(new NoFunction());
            }

            executions.AddRange(DisappearCharacter(duel, sourceId, targets));

            return executions;
        }
        #endregion StormSummoning

        #region CreateTriggerEventCard
        /// <summary>
        /// Registers a token event card named by the TriggerEventCardName parameter Count times,
        /// and each registration receives the whole target list. Nothing is produced when there are
        /// no targets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> CreateTriggerEventCard(Duel duel, PlayerNo pno, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            if (targets.Count > 0)
            {
                CardDesc sourceCard = duel.FindCardDesc(sourceId);
                int count;
                // The Count parameter is either the literal HandCardCount or an integer string.
                // HandCardCount means the number of cards in the pno player's hand when the steps
                // are built, so 3 cards in hand give three registrations. A count of zero or less
                // gives none.
                switch (parameters[ParamType.Count.ToString()])
                {
                    case "HandCardCount":
                        Player player = duel.GetPlayer(pno);
                        Hand hand = player.GetHand();
                        count = hand.Count;
                        break;
                    default:
                        count = int.Parse(parameters[ParamType.Count.ToString()]);
                        break;
                }
                string eventCardName = parameters[ParamType.TriggerEventCardName.ToString()];
                for (int i = 0; i < count; ++i)
                {
                    executions.AddRange(TriggerHelper.RegisterTokenEventCard(duel, pno, sourceCard, eventCardName, targets));
                }
            }

            return executions;
        }
        #endregion CreateTriggerEventCard

        #region PerRound
        /// <summary>
        /// Raises the maximum resource count of each target player by the Count parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> IncreasePlayerMaxResourceCount(Duel duel, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();
            int countUp = int.Parse(parameters[ParamType.Count.ToString()]);

            foreach (var target in targets)
            {
                Player player = duel.GetPlayer(target.PlayerNo);
                int totalCount = player.MaxResourceCount + countUp;
                // A raise that would go past ResourceCountMaxByTrigger is skipped entirely rather
                // than clamped. With the maximum at 9, Count 2 and a cap of 10, no step is added
                // for that player.
                if (totalCount <= DuelConstant.ResourceCountMaxByTrigger)
                {
                    executions.Add(new SetPlayerMaxResourceCount(target.PlayerNo, totalCount));
                }
            }

            return executions;
        }
        #endregion PerRound

        #region Wolverine
        /// <summary>
        /// Gives each target player the battle-line taunt flag tied to sourceId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> SetBattleLineAttackTaunt(Duel duel, int sourceId, List<TargetInfo> targets)
        {
            List<IExecution> executions = new List<IExecution>();

            foreach (var target in targets)
            {
                Player player = duel.GetPlayer(target.PlayerNo);
                Player enemy = duel.GetPlayer(target.PlayerNo.GetOppositePlayerNo());

                // A player is skipped when the opposing player already holds BattleLineWin or when
                // the player already has BattleLineTaunt, so the flag is not set twice.
                if (enemy.HasFlag(PlayerFlag.BattleLineWin))
                {
                    continue;
                }

                if (player.HasFlag(PlayerFlag.BattleLineTaunt))
                {
                    continue;
                }

                executions.Add(new SetPlayerBattleLineTauntFlag(target.PlayerNo, sourceId));
            }

            return executions;
        }

        /// <summary>
        /// Applies the damage stored on each target's BattleLineTauntCondition, then removes that
        /// condition and resets the controller's BattleLineTaunt flag. Targets without the
        /// condition, or with an empty damage list, produce nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> BattleLineAttackDamageToTauntCharacter(Duel duel, int sourceId, PlayerNo pno, List<TargetInfo> targets)
        {
            List<IExecution> executions = new List<IExecution>();

            // The work runs on a clone so each damage entry can be executed right away. The next
            // ProcessDamage call then sees HP already lowered by earlier entries, while the real
            // duel changes only when the returned steps run.
            Duel cloneDuel = duel.Clone() as Duel;

            foreach (var target in targets)
            {
                int characterId = (int)target.CharacterId;
                Character character = cloneDuel.Battlefield.FindCharacter(characterId);

                BattleLineTauntCondition btlAtkCondition = character.GetCondition<BattleLineTauntCondition>();
                if (btlAtkCondition != null && btlAtkCondition.DamageList.Count > 0)
                {
                    // Each entry maps an attacker id to the damage that attacker dealt, and each
                    // is processed as a separate hit from its attacker.
                    foreach (KeyValuePair<int, int> dmgInfo in btlAtkCondition.DamageList)
                    {
                        int attackerId = dmgInfo.Key;
                        int damage = dmgInfo.Value;
                        List<IExecution> dmgExecutions = TriggerHelper.ProcessDamage(cloneDuel, attackerId, new List<TargetInfo>{target}, damage);
                        foreach (IExecution execution in dmgExecutions)
                        {
                            execution.Execute(cloneDuel);
                        }
                        executions.AddRange(dmgExecutions);
                    }

                    // The condition removal and the flag reset come after all damage steps for
                    // that target. The flag reset uses the controller read from the clone's
                    // character.
                    executions.AddRange(ConditionFactory.CreateRemoveConditionExecution(cloneDuel, characterId, btlAtkCondition));

                    executions.Add(new ResetPlayerFlag(character.Controller, PlayerFlag.BattleLineTaunt));
                }
            }

            return executions;
        }
        #endregion Wolverine

        #region Odin
        /// <summary>
        /// Builds an exhaust condition for every target character through DuelCalculator.
        /// DeathAction reuses this to preview the same effect on a clone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ChargeCharacters(Duel duel, List<TargetInfo> targets)
        {
            List<IExecution> executions = new List<IExecution>();

            foreach (var target in targets)
            {
                executions.AddRange(DuelCalculator.CreateExhaustCondition(duel, (int)target.CharacterId));
            }

            return executions;
        }
        #endregion Odin

        #region Venom
        /// <summary>
        /// For each target, recruits a random character card from the player's hand whose base HP
        /// is at most the LowerThanTargetHP parameter. A card at exactly that HP qualifies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> RecruitCharacterFromHandLowerThanTargetHp(Duel duel, PlayerNo playerNo, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            List<int> baseCardIds = duel.GetPlayer(playerNo).GetHand().CardIdList.ToList();
            int maxHp = int.Parse(parameters[ParamType.LowerThanTargetHP.ToString()]);
            // Candidates are filtered from the end of a copied id list, so RemoveAt never shifts
            // an index still to be visited. A card is dropped if it is unavailable, is not a
            // character card, or is above the HP limit.
            for (int i = baseCardIds.Count - 1; i >= 0; i--)
            {
                int cardId = baseCardIds[i];
                CardDesc cardDesc = duel.FindCardDesc(cardId);
                if (!cardDesc.IsCardAvailable)
                {
                    baseCardIds.RemoveAt(i);
                    continue;
                }

                CardData cardData = duel.CardFactory.GetCardData(cardDesc);
                if (!cardData.cardType.IsCharacterCard())
                {
                    baseCardIds.RemoveAt(i);
                    continue;
                }

                // Base HP comes from the card description, its card data and the duel's enhance
                // table, not from any value the card has in play.
                int hp = Character.CalculateBaseHp(cardDesc, cardData, duel.CardEnhanceTable.EnhanceTable);
                if (hp > maxHp)
                {
                    baseCardIds.RemoveAt(i);
                    continue;
                }
            }

            if (baseCardIds.Count <= 0)
            {
                return executions;
            }

            // Picks are made without replacement: each chosen id is removed, and the loop stops
            // once the pool is empty. With two qualifying cards and three targets, only the first
            // two targets receive a recruit.
            foreach (var target in targets)
            {
                // Next(0, Count) yields an index from 0 to Count - 1, so every remaining candidate
                // can be picked.
                int index = RANDOM.Next(0, baseCardIds.Count);
                int baseCardId = baseCardIds[index];

                executions.AddRange(TriggerHelper.RecruitHandCard(duel, playerNo, target, baseCardId, false));

                baseCardIds.RemoveAt(index);

                if (baseCardIds.Count <= 0)
                {
                    break;
                }
            }

            return executions;
        }
        #endregion

        #region Nixon
        /// <summary>
        /// Swaps each target's attack and HP, so attack becomes the old HP and HP becomes the old
        /// attack. Max HP is raised first when the old attack exceeds it. Targets without a
        /// character id are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ChangeAttackAndHp(Duel duel, List<TargetInfo> targets, int sourceId, PlayerNo pno)
        {
            List<IExecution> executions = new List<IExecution>();

            AttackedType attackType = DuelCalculator.FindAttackedType(duel, sourceId);
            foreach (var target in targets)
            {
                if (target.CharacterId == null)
                {
                    continue;
                }

                int characterId = (int)target.CharacterId;
                var character = duel.Battlefield.FindCharacter(characterId);

                // Both differences are also passed to EnhanceAttackAndHpExecution. With attack 3
                // and HP 5, the new attack is 5 and the new HP is 3, and the execution receives 2
                // for attack and -2 for HP.
                int attack = character.GetAttack();
                int damageEnhanceToHp = attack - character.GetHp();
                int hp = character.GetHp();
                int receiveDamageEnhanceToAttack = hp - character.GetAttack();

                executions.Add(new SetCharacterAtk(characterId, hp));
                // Raising max HP before SetCharacterHp lets the new HP fit under it. With attack 7
                // and max HP 5, max HP becomes 7 and HP becomes 7.
                if (attack > character.MaxHP)
                {
                    executions.Add(new SetCharacterMaxHp(characterId, attack, false));
                }
                executions.Add(new SetCharacterHp(characterId, attack));
                executions.Add(new EnhanceAttackAndHpExecution(characterId, receiveDamageEnhanceToAttack, damageEnhanceToHp));

                // An old attack of zero or less means the new HP is zero or less. In that case an
                // attacked result is recorded against sourceId, using the attack type found for
                // the source.
                if (attack <= 0)
                {
                    executions.Add(new SetCharacterAttackedResult(characterId, new CharacterAttackedResult(attackType, sourceId, character.GetHp(), false), pno));
                }
            }

            return executions;
        }
        #endregion Nixon

        #region Spider-Man
        /// <summary>
        /// Makes each target disappear and refunds the total card cost of those targets to their
        /// owners.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> DisappearCharacterAndReturnResource(Duel duel, List<TargetInfo> targets, int sourceId)
        {
            List<IExecution> executions = new List<IExecution>();

            int player1Resource = 0;
            int player2Resource = 0;
            // Costs are summed per owner across all targets, so each player gets a single resource
            // addition after all the disappearances. Two Player1 cards costing 2 and 3 give
            // Player1 one gain of 5. Cards owned by neither player add nothing.
            foreach (var target in targets)
            {
                CardDesc cardDesc = duel.FindCardDesc((int)target.CharacterId);

                if (cardDesc.Owner == PlayerNo.Player1)
                {
                    player1Resource += cardDesc.CardCost;
                }
                else if (cardDesc.Owner == PlayerNo.Player2)
                {
                    player2Resource += cardDesc.CardCost;
                }

                executions.AddRange(TriggerHelper.ProcessCharacterDisappear(duel, sourceId, target));
            }

            if (player1Resource > 0)
            {
                executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, PlayerNo.Player1, player1Resource, sourceId));
            }

            if (player2Resource > 0)
            {
                executions.AddRange(TriggerHelper.ProcessAddPlayerResource(duel, PlayerNo.Player2, player2Resource, sourceId));
            }

            return executions;
        }
        #endregion Spider-Man

        #region Doctor Doom
        /// <summary>
        /// Drops a cosmic cube through ProcessDropCosmicCube onto each empty target slot. All slots
        /// share one rolled resource count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> DropCosmicCubeAction(Duel duel, List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            int minCount = int.Parse(parameters[ParamType.RandomMinCount.ToString()]);
            int maxCount = int.Parse(parameters[ParamType.RandomMaxCount.ToString()]);
            // The upper bound of Next is exclusive, so adding 1 makes maxCount reachable.
            // RandomMinCount 1 and RandomMaxCount 3 give 1, 2 or 3.
            int resourceCount = RANDOM.Next(minCount, maxCount + 1);
            // The roll is then clamped to the drop limits. Because Math.Max runs last,
            // MinimumDropResourceCount wins if the two limits ever cross.
            resourceCount = Math.Min(resourceCount, DuelConstant.MaximumDropResourceCount);
            resourceCount = Math.Max(resourceCount, DuelConstant.MinimumDropResourceCount);
            foreach (var target in targets)
            {
                Slot slot = duel.Battlefield.GetSlot((SlotEnum)target.SlotEnum);
                // Slots that are not empty get nothing.
                if (slot.IsEmpty())
                {
                    executions.AddRange(TriggerHelper.ProcessDropCosmicCube(duel, sourceId, slot.SlotEnum, resourceCount));
                }
            }

            return executions;
        }
        #endregion Doctor Doom

        #region Ghost Rider
        /// <summary>
        /// Applies RandomDamageEach only to target characters whose controller is not playerNo.
        /// Targets without a character id are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> GhostRiderAction(Duel duel, PlayerNo playerNo, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            List<TargetInfo> newTargets = new List<TargetInfo>();
            foreach (var target in targets)
            {
                if (target.CharacterId != null)
                {
                    Character character = duel.Battlefield.FindCharacter((int)target.CharacterId);
                    if (character.Controller != playerNo)
                    {
                        newTargets.Add(target);
                    }
                }
            }

            executions.AddRange(RandomDamageEach(duel, parameters, newTargets, sourceId));

            // If no damage step results, a NoFunction step is returned so the list is never empty.
            if (executions.Count <= 0)
            {
                executions.Add(new NoFunction());
            }

            return executions;
        }
        #endregion Ghost Rider

        #region Dead Pool 1
        /// <summary>
        /// Splits the targets by position. The first target gets the cosmic cube drop, and every
        /// later target gets EnhanceAttack, with both reading the same parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> DropCosmicCubeAndNeighborAttackEnhance(Duel duel, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            List<TargetInfo> firstTargetList = targets.GetRange(0, 1);
            executions.AddRange(DropCosmicCubeAction(duel, firstTargetList, sourceId, parameters));
            if (targets.Count > 1)
            {
                List<TargetInfo> secondTargetList = targets.GetRange(1, targets.Count - 1);
                executions.AddRange(EnhanceAttack(duel, secondTargetList, sourceId, parameters));
            }

            return executions;
        }
        #endregion Dead Pool 1

        #region Dead Pool 2
        /// <summary>
        /// Removes each target from the field and returns it to hand through
        /// RecruitCharacterScript. It then resets the card's base attack and HP and sets selected
        /// conditions on it again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> DisappearCharacterAndRecruit(Duel duel, List<TargetInfo> targets, int sourceId)
        {
            List<IExecution> executions = new List<IExecution>();

            // Removals that must take effect before the disappearance are executed on a clone, so
            // the disappearance helper sees the character without them.
            Duel cloneDuel = duel.Clone() as Duel;

            foreach (var target in targets)
            {
                int targetId = (int)target.CharacterId;
                Character character = cloneDuel.Battlefield.FindCharacter(targetId);

                // 유지 할 컨디션
                List<Condition> conditionList = new List<Condition>();

                List<Condition> originalConditions = character.GetConditionList();

                // The condition list is walked from its end. Transform conditions are removed on
                // the clone and kept for reapplying, while split conditions are kept without being
                // removed. All other conditions are not carried back onto the card.
                for (int i = originalConditions.Count - 1; i >= 0; --i)
                {
                    Condition condition = originalConditions[i];    // Ref
                    
                    // 서머너즈특성
                    {
                        TransformCondition transform = condition as TransformCondition;
                        if (transform != null)
                        {
                            RemoveCondition conditionRemove = new RemoveCondition(targetId, transform.ConditionId);
                            executions.Add(conditionRemove);
                            conditionRemove.Execute(cloneDuel);
                            
                            conditionList.Add(condition);
                        }
                    }

                    // 뮤턴트
                    {
                        SplitCondition split = condition as SplitCondition;
                        if (split != null)
                        {
                            conditionList.Add(condition);
                        }
                    }
                }

                // exec
                executions.AddRange(TriggerHelper.ProcessCharacterDisappear(cloneDuel, sourceId, target));

                // to hand
                executions.Add(new RecruitCharacterScript(target.SlotEnum.Value, targetId));

                // attack, hp reset
                int attack = character.BaseAttack;
                int hp = character.BaseHp;
                // The base attack and HP read from the clone's character are set on the recruited
                // card after the recruit step.
                executions.Add(new SetCharacterBaseAtk(targetId, attack));
                executions.Add(new SetCharacterBaseHp(targetId, hp));

                // Each kept condition is set on the card again, in the order it was collected.
                foreach (Condition condition in conditionList)
                {
                    executions.Add(new SetCondition(targetId, condition));
                }
            }

            return executions;
        }
        #endregion Dead Pool 2

        #region Captain Gallenia
        /// <summary>
        /// A target whose current alias contains the TargetCurrentAlias parameter is transformed
        /// into TransformTargetName. Any other target gets the AttackEnhance and HpEnhance boosts
        /// instead, and each parameter is parsed only in the branch that uses it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> CallHulkbusterArmor(Duel duel, List<TargetInfo> targets, PlayerNo pno, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            string exceptionAlias = parameters[ParamType.TargetCurrentAlias.ToString()];

            foreach (TargetInfo target in targets)
            {
                int targetId = (int)target.CharacterId;
                Character character = duel.Battlefield.FindCharacter(targetId);
                CardData cardData = character.CardData;
                if (cardData.currentAlias.Contains(exceptionAlias))
                {
                    string transformName = parameters[ParamType.TransformTargetName.ToString()];
                    executions.AddRange(TriggerHelper.ProcessTransformCharacter(duel, pno, sourceId, targetId, transformName));
                }
                else
                {
                    int attackEnhance = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
                    int hpEnhance = int.Parse(parameters[ParamType.HpEnhance.ToString()]);
                    executions.AddRange(TriggerHelper.ProcessEnhanceAttackAndHp(duel, target, attackEnhance, hpEnhance));
                }
            }

            return executions;
        }
        #endregion Captain Gallenia

        #region Falcon
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> JointAerialStrike(Duel duel, List<TargetInfo> targets, PlayerNo pno, int sourceId,
            Dictionary<string, string> parameters)
        {
            // The first target's slot is taken as the centre, so the target list must not be
            // empty.
            Func<List<TargetInfo>, SlotEnum> getSlot = (targetList) =>
            {
                TargetInfo targetInfo = targetList[0];
                return (SlotEnum)targetInfo.SlotEnum;
            };

            SlotEnum findSlot = getSlot(targets);
            int line = findSlot.GetLine();
            int lane = findSlot.GetLane();

            List<TargetInfo> horizontalTargets = new List<TargetInfo>();
            List<TargetInfo> verticalTargets = new List<TargetInfo>();

            // Targets on the centre's line go to the first-hit list, and targets in the centre's
            // lane go to the second-hit list. The first target matches both tests, so it lands in
            // both lists.
            foreach (TargetInfo targetInfo in targets)
            {
                SlotEnum slot = (SlotEnum)targetInfo.SlotEnum;
                if (slot.GetLine() == line)
                {
                    horizontalTargets.Add(targetInfo);
                }

                if (slot.GetLane() == lane)
                {
                    verticalTargets.Add(targetInfo);
                }
            }

            List<IExecution> executions = new List<IExecution>();

            CardDesc sourceCard = duel.FindCardDesc(sourceId);
            // Two token event cards are registered, each against its own list. They are named by
            // the TriggerEventCardName parameter with FirstHit and SecondHit appended.
            string firstHit = parameters[ParamType.TriggerEventCardName.ToString()] + "FirstHit";
            executions.AddRange(TriggerHelper.RegisterTokenEventCard(duel, pno, sourceCard, firstHit, horizontalTargets));

            string secondHit = parameters[ParamType.TriggerEventCardName.ToString()] + "SecondHit";
            executions.AddRange(TriggerHelper.RegisterTokenEventCard(duel, pno, sourceCard, secondHit, verticalTargets));

            return executions;
        }
        #endregion Falcon

        #region DeadPool_3
        /// <summary>
        /// Previews exhausting the targets, then makes disappear only those whose HP is at most
        /// LowerThanTargetHP after that.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> DeathAction(Duel duel, ref List<TargetInfo> targets, int sourceId, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            int thresholdHp = int.Parse(parameters[ParamType.LowerThanTargetHP.ToString()]);

            // The exhaust steps run only on the clone and are not added to the returned list. The
            // HP test therefore sees their effect, while the result holds only disappearance
            // steps.
            Duel cloneDuel = duel.Clone() as Duel;
            List<IExecution> preExecutions = new List<IExecution>();
            preExecutions.AddRange(ChargeCharacters(duel, targets));
            foreach (IExecution execution in preExecutions)
            {
                execution.Execute(cloneDuel);
            }

            List<TargetInfo> newTargets = new List<TargetInfo>();
            foreach (var target in targets)
            {
                var character = cloneDuel.Battlefield.FindCharacter((int)target.CharacterId);
                if (character.GetHp() <= thresholdHp)
                {
                    newTargets.Add(target);
                }
            }

            // Because targets is passed by ref, the caller's list is replaced with the selected
            // targets. With a threshold of 2 and HPs of 1, 2 and 5 after exhaustion, the first two
            // remain.
            targets.Clear();
            targets.AddRange(newTargets);

            if (newTargets.Count > 0)
            {
                // DisappearCharacter receives the clone, so it works from the exhausted state.
                executions.AddRange(DisappearCharacter(cloneDuel, sourceId, newTargets));
            }

            return executions;
        }
        #endregion DeadPool_3

        #region WintersolderAction
        /// <summary>
        /// Compares the resource counts of the source's controller and of the opposing player. Each
        /// target then gets one of three outcomes, along with a matching battle log index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> GrandMasterAction(Duel duel, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            PlayerNo playerNo = duel.GetController(sourceId);
            Player player = duel.GetPlayer(playerNo);
            Player enemy = duel.GetPlayer(playerNo.GetOppositePlayerNo());
            int attackEnhance = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            int hpEnhance = int.Parse(parameters[ParamType.HpEnhance.ToString()]);

            int damage = int.Parse(parameters[ParamType.Damage.ToString()]);

            foreach (var target in targets)
            {
                int characterId = (int)target.CharacterId;

                // If the opponent has more resources, the target gains AttackEnhance with log 0.
                // If the controller has more, it gains HpEnhance with log 1. On a tie, both attack
                // and HP drop by Damage with log 2. With the controller at 4 and the opponent at
                // 6, every target gains attack.
                if (enemy.ResourceCount > player.ResourceCount)
                {
                    executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, characterId, attackEnhance, true));
                    executions.Add(new ShowTriggerBattleLogByIndex(target.TargetName, 0));
                }
                else if (player.ResourceCount > enemy.ResourceCount)
                {
                    executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, characterId, hpEnhance, true));
                    executions.Add(new ShowTriggerBattleLogByIndex(target.TargetName, 1));
                }
                else
                {
                    executions.AddRange(TriggerHelper.ProcessEnhanceAttackAndHp(duel, target, -damage, -damage));
                    executions.Add(new ShowTriggerBattleLogByIndex(target.TargetName, 2));
                }
            }

            return executions;
        }
        #endregion WintersolderAction

        #region MoongirlTrigger
        /// <summary>
        /// Randomly raises the attack of the targets. When there are enough targets, it also puts
        /// an attack-and-HP condition on the source character.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> MoongirlAction(Duel duel, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            executions.AddRange(EnhanceRandomAttack(duel, targets, sourceId, parameters));

            int threshold = int.Parse(parameters[ParamType.Count.ToString()]);
            // The threshold is inclusive: with Count 3, three or more targets add the condition.
            if (targets.Count >= threshold)
            {
                var character = duel.Battlefield.FindCharacter(sourceId);
                // A fresh condition id is taken from the duel, and its RegisterConditionId step is
                // added before the condition that uses it.
                int conditionId = duel.GetNextConditionId();
                executions.Add(new RegisterConditionId(conditionId));
                // The condition takes the source's attack and HP as read from the passed duel,
                // before any returned step has run.
                var condition = new AddAttackAndHpCondition(sourceId, conditionId, character.GetAttack(), character.GetHp(), true);
                executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, sourceId, condition));
            }

            return executions;
        }
        #endregion MoongirlTrigger

        #region SendAreaToPresentation
        /// <summary>
        /// Produces a single NoFunction step and reads no duel state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> SendAreaToPresentation()
        {
            List<IExecution> executions = new List<IExecution>();

            executions.Add(new NoFunction());

            return executions;
        }
        #endregion SendAreaToPresentation

        #region Sharon_Carter
        /// <summary>
        /// Both parameters are parsed once and applied unchanged to every target through
        /// ProcessEnhanceAttackAndHp.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> EnhanceAttackAndHp(Duel duel, int sourceId, List<TargetInfo> targets, Dictionary<string, string> parameters)
        {
            List<IExecution> executions = new List<IExecution>();

            int attackEnhance = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
            int hpEnhance = int.Parse(parameters[ParamType.HpEnhance.ToString()]);

            foreach (var target in targets)
            {
                executions.AddRange(TriggerHelper.ProcessEnhanceAttackAndHp(duel, target, attackEnhance, hpEnhance));
            }

            return executions;
        }
        #endregion Sharon_Carter
    }
}
