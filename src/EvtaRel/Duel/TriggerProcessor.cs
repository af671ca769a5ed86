/*
 * Builds the next batch of IExecution objects that follow from the current duel state, for the
 * caller to run. ProcessTrigger first checks for a finished duel. It then tries a fixed chain of
 * stages and returns the first non-empty batch, so the chain order is the priority order. Most
 * stages walk characters or leaders through helpers that stop at the first actor with work, look
 * up its TriggerData by name, get targets from Targetting and turn each trigger into handler
 * executions through ProcessTriggerAction. Each stage queues flag or stack changes beside its
 * triggers, so once those run the same work is not found again.
 */
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Melvezo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Holds no state of its own; every stage takes the Duel and returns a new list, and the
    /// private helpers are shared by all stages.
    /// </summary>
    public static class TriggerProcessor
    {
        /// <summary>
        /// Calls func for each occupied slot and returns the first non-empty list, so at most one
        /// character's batch comes back per call. A stage whose callback does not clear its own
        /// marker would yield the same batch again for unchanged state. An empty battlefield, or no
        /// character with work, gives an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ForEachCharacter(Duel duel, System.Func<Duel, PlayerNo, SlotEnum, Character, List<IExecution>> func)
        {
            // Walk order depends on the turn side. On Player1's turn the Battlefield slot list is
            // used as given; for any other turn side the reversed list is used. Which character
            // wins the first-non-empty race can therefore change with whose turn it is.
            List<SlotEnum> slots = ((duel.TurnSide == PlayerNo.Player1) ? Battlefield.GetSlotEnumList() : SlotEnumExtMethod.GetReverseSlotEnums());
            foreach (SlotEnum current in slots)
            {
                Slot slot = duel.Battlefield.GetSlot(current);
                // Empty slots are skipped, so func only ever receives a non-null Character. The
                // player passed on is the slot's PlayerNo, not the character's Controller.
                if (slot.GetCharacter() == null)
                {
                    continue;
                }
                Character character = slot.GetCharacter();
                List<IExecution> triggerExecutions = func(duel, slot.PlayerNo, current, character);
                // Stop at the first character that has work; later characters are left for a later
                // call.
                if (triggerExecutions.Count > 0)
                {
                    return triggerExecutions;
                }
            }
            return (new List<IExecution>());
        }

        /// <summary>
        /// Same first-non-empty rule as ForEachCharacter, but all of the turn side's character
        /// slots are tried before any of the opponent's. Here pno is the side being walked rather
        /// than a slot property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ForEachCharacterSideFirst(Duel duel, System.Func<Duel, PlayerNo, SlotEnum, Character, List<IExecution>> func)
        {
            // Two entries in this order: the turn side, then its opposite.
            List<PlayerNo> playerList = new List<PlayerNo>
            {
                duel.TurnSide,
                duel.TurnSide.GetOppositePlayerNo()
            };
            foreach (PlayerNo player in playerList)
            {
                List<Slot> slots = duel.Battlefield.GetCharacterSlots(player);
                foreach (Slot slot in slots)
                {
                    Character character = slot.GetCharacter();
                    // Any slot in the list that has no character is passed over.
                    if (character == null)
                    {
                        continue;
                    }
                    List<IExecution> triggerExecutions = func(duel, player, slot.SlotEnum, character);
                    if (triggerExecutions.Count > 0)
                    {
                        return triggerExecutions;
                    }
                }
            }
            return (new List<IExecution>());
        }

        /// <summary>
        /// Runs func once per player, turn side first, and returns the first non-empty list. It
        /// never looks at the battlefield, so the callback must decide from player flags whether
        /// there is leader work.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ForEachLeader(Duel duel, System.Func<Duel, PlayerNo, List<IExecution>> func)
        {
            List<PlayerNo> playerList = new List<PlayerNo>
            {
                duel.TurnSide,
                duel.TurnSide.GetOppositePlayerNo()
            };
            foreach (PlayerNo player in playerList)
            {
                List<IExecution> triggerExecutions = func(duel, player);
                if (triggerExecutions.Count > 0)
                {
                    return triggerExecutions;
                }
            }
            return (new List<IExecution>());
        }

        /// <summary>
        /// Snapshots where every character stands, keyed by CardId, at the moment a
        /// TriggerExecution is built; the map is stored inside that TriggerExecution.
        /// Dictionary.Add throws if two characters share a CardId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<int, SlotEnum> GatherSlotInfo(Duel duel)
        {
            Dictionary<int, SlotEnum> info = new Dictionary<int, SlotEnum>();
            duel.Battlefield.ForEachCharacter(delegate (Slot slot, Character character)
            {
                info.Add(character.CardId, slot.SlotEnum);
            });
            return info;
        }

        /// <summary>
        /// Appends to the caller's list one character's trigger executions for one TriggerType.
        /// Each matching trigger must pass isTriggerUsable, then gets targets and handler
        /// executions, and only triggers that yield something are wrapped. If any are, a
        /// PresentationTriggerExecution is inserted at index 0, ahead of whatever the caller
        /// already put in the list, and the wrapped triggers go at the end. Example: ProcessEtb's
        /// list [UnsetJustEntered, area reactions] becomes [Presentation, UnsetJustEntered, area
        /// reactions, Trigger1, Trigger2].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CreateTriggerExecutions(ref List<IExecution> executions, TriggerType targetTriggerType, Duel duel, Character character, PlayerNo pno, System.Func<TriggerData, bool> isTriggerUsable)
        {
            string characterName = character.Name;
            // Triggers are keyed by the character's Name, not its CardId, so characters with the
            // same name share one list. A null list means the name has no triggers.
            List<TriggerData> triggers = duel.TriggerTable.GetTriggerDatas(characterName);
            // Both the table entry and the character's own IsTriggerUsable must hold. Every caller
            // in this class has already checked DuelCalculator.IsTriggerUsable for the controller.
            if (triggers != null && character.IsTriggerUsable())
            {
                List<IExecution> localExecutions = new List<IExecution>();
                foreach (TriggerData trigger in triggers)
                {
                    if (trigger.Trigger == targetTriggerType)
                    {
                        // The predicate runs only for triggers of the wanted type, and before any
                        // targeting. Callers use it both as a filter and to queue side effects,
                        // such as stack updates, into the same list.
                        if (isTriggerUsable(trigger) == false)
                        {
                            continue;
                        }
                        // Targets are computed against the live duel with this character as
                        // source. An empty target list makes ProcessTriggerAction return nothing,
                        // so the trigger is dropped.
                        List<TargetInfo> targets = Targetting.GetTriggerTargets(duel, character.CardId, pno, character, trigger);
                        List<IExecution> triggerExecutions = ProcessTriggerAction(duel, trigger, targets, pno, characterName, character.CardId);
                        if (triggerExecutions.Count > 0)
                        {
                            // The slot snapshot and the battle-log setting are gathered only for
                            // triggers that produced executions.
                            Dictionary<int, SlotEnum> info = GatherSlotInfo(duel);
                            bool hasBattleLog = true;
                            // Parameters are indexed by the character's Level. HasBattleLog
                            // defaults to true and is overridden only when the key is present;
                            // bool.Parse accepts true or false in any letter case and throws on
                            // any other text.
                            Dictionary<string, string> param = trigger.Parameters[character.Level];
                            if (param.ContainsKey(ParamType.HasBattleLog.ToString()))
                            {
                                hasBattleLog = bool.Parse(param[ParamType.HasBattleLog.ToString()]);
                            }
                            TriggerExecution triggerExecution = new TriggerExecution(character.CardId, character.Name, trigger.Trigger, trigger.Action, targets, info, triggerExecutions, pno, hasBattleLog);
                            localExecutions.Add(triggerExecution);
                        }
                    }
                }
                // The presentation header is added once per character per call, not once per
                // trigger.
                if (!localExecutions.IsEmpty())
                {
                    executions.Insert(0, new PresentationTriggerExecution(characterName, targetTriggerType));
                    executions.AddRange(localExecutions);
                }
            }
        }

        /// <summary>
        /// Dispatches one trigger to its TriggerAction handler and returns the handler's executions
        /// plus any follow-ups that the level's parameters ask for. The id is the source card, and
        /// its CardDesc level picks the parameter set. Callers pass either the live duel or a
        /// clone, and the handler receives whichever duel is given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessTriggerAction(Duel duel, TriggerData trigger, List<TargetInfo> targets, PlayerNo pno, string name, int id)
        {
            List<IExecution> executions = new List<IExecution>();
            // No targets means no effect at all: the card is not looked up, and the Disposable,
            // DisposableAtThisSummon and TurnEndAfterProcess follow-ups are skipped too.
            if (targets.Count == 0)
            {
                return executions;
            }
            CardDesc card = duel.FindCardDesc(id);
            // The parameter set is chosen by the source card's current Level from FindCardDesc.
            // For trigger event cards the id passed in is the original card's, so the original
            // card's level is used.
            Dictionary<string, string> parameters = trigger.Parameters[card.Level];
            // Each case forwards only the arguments its handler takes. An ActionType without a
            // case leaves the list empty, which also stops the Disposable and
            // DisposableAtThisSummon follow-ups below.
            switch (trigger.Action)
            {
                case ActionType.Damage:
                    executions.AddRange(TriggerAction.Damage(duel, parameters, targets, id));
                    break;

                case ActionType.Condition:
                    executions.AddRange(TriggerAction.Condition(duel, targets, id, parameters));
                    break;

                case ActionType.AreaCondition:
                    executions.AddRange(TriggerAction.AreaCondition(duel, targets, id, parameters));
                    break;

                case ActionType.SlotCondition:
                    executions.AddRange(TriggerAction.SlotCondition(duel, targets, id, parameters));
                    break;

                case ActionType.PlayerCondition:
                    executions.AddRange(TriggerAction.PlayerCondition(duel, targets, name, id, parameters));
                    break;

                case ActionType.GetRandomCardFromUsedPile:
                    executions.AddRange(TriggerAction.GetRandomCardFromUsedPile(duel, targets));
                    break;

                case ActionType.TokenRecruit:
                    executions.AddRange(TriggerAction.TokenRecruit(duel, id, parameters, targets, pno));
                    break;

                case ActionType.RemoveHandCard:
                    executions.AddRange(TriggerAction.RemoveHandCard(duel, parameters, targets));
                    break;

                case ActionType.RemoveHandActionCardsAndDraw:
                    executions.AddRange(TriggerAction.RemoveHandActionCardsAndDraw(duel, targets));
                    break;

                case ActionType.SplashDamage:
                    executions.AddRange(TriggerAction.SplashDamage(duel, parameters, targets, id));
                    break;

                case ActionType.RandomDamageEach:
                    executions.AddRange(TriggerAction.RandomDamageEach(duel, parameters, targets, id));
                    break;

                case ActionType.SplashRandomDamageEach:
                    executions.AddRange(TriggerAction.SplashRandomDamageEach(duel, parameters, targets, id));
                    break;

                case ActionType.RemoveAllAttackEnhance:
                    executions.AddRange(TriggerAction.RemoveAllAttackEnhance(duel, targets, id));
                    break;

                case ActionType.SwapSlot:
                    executions.AddRange(TriggerAction.SwapSlot(duel, targets, id));
                    break;

                case ActionType.SwapSlotEachother:
                    executions.AddRange(TriggerAction.SwapSlotEachother(duel, targets));
                    break;

                case ActionType.SwapSlotEachotherAndRandomDamageEach:
                    // Handlers given ref targets may reassign the list. That only changes this
                    // method's parameter; the caller keeps the list it passed in.
                    executions.AddRange(TriggerAction.SwapSlotEachotherAndRandomDamageEach(duel, id, ref targets, parameters));
                    break;

                case ActionType.AbsorbRandomHp:
                    executions.AddRange(TriggerAction.AbsorbRandomHpAndTranslate(duel, targets, id, trigger, parameters));
                    break;

                case ActionType.SwapController:
                    executions.AddRange(TriggerAction.SwapController(duel, targets, id, parameters));
                    break;

                case ActionType.MoveToSelectedSlot:
                    executions.AddRange(TriggerAction.MoveTowardSelectedSlot(duel, targets, trigger));
                    break;

                case ActionType.SetCharacterHpByRatio:
                    executions.AddRange(TriggerAction.SetCharacterHpByRatio(duel, targets, parameters));
                    break;

                case ActionType.DamageRandomHpByRatio:
                    executions.AddRange(TriggerAction.DamageRandomHpByRatio(duel, id, targets, parameters));
                    break;

                case ActionType.MirrorImageAndEnhanceStatus:
                    executions.AddRange(TriggerAction.MirrorImageAndEnhanceStatus(duel, targets, id, parameters));
                    break;

                case ActionType.PunisherAction:
                    executions.AddRange(TriggerAction.PunisherAction(duel, targets, id, parameters));
                    break;

                case ActionType.GwenPoolAction:
                    executions.AddRange(TriggerAction.GwenPoolAction(duel, targets, id, parameters, pno));
                    break;

                case ActionType.ReduceAttack:
                    executions.AddRange(TriggerAction.ReduceAttack(duel, targets, id, parameters));
                    break;

                case ActionType.RandomReduceAttackEach:
                    executions.AddRange(TriggerAction.RandomReduceAttackEach(duel, targets, id, parameters));
                    break;

                case ActionType.EnhanceHp:
                    executions.AddRange(TriggerAction.EnhanceHp(duel, targets, id, parameters));
                    break;

                case ActionType.EnhanceAttack:
                    executions.AddRange(TriggerAction.EnhanceAttack(duel, targets, id, parameters));
                    break;

                case ActionType.MistyKnightAction:
                    executions.AddRange(TriggerAction.MistyKnightAction(duel, targets, id, parameters, pno));
                    break;

                case ActionType.OccupyResourceByRatio:
                    executions.AddRange(TriggerAction.OccupyResourceByRatio(duel, targets, id, parameters, pno));
                    break;

                case ActionType.DamageNoKnockOut:
                    executions.AddRange(TriggerAction.DamageNoKnockOut(duel, parameters, targets, id));
                    break;

                case ActionType.BladeAction:
                    // BladeAction and VenomAction share one handler, which receives the trigger
                    // itself and with it the action.
                    executions.AddRange(TriggerAction.AbsorbHpAndTranslate(duel, trigger, parameters, targets, id));
                    break;

                case ActionType.VenomAction:
                    executions.AddRange(TriggerAction.AbsorbHpAndTranslate(duel, trigger, parameters, targets, id));
                    break;

                case ActionType.ForcePincerAttack:
                    executions.AddRange(TriggerAction.ForcePincerAttack(duel, targets));
                    break;

                case ActionType.MoveToRandomEmptySlot:
                    executions.AddRange(TriggerAction.MoveToRandomEmptySlot(duel, targets));
                    break;

                case ActionType.KnockOut:
                    executions.AddRange(TriggerAction.KnockOut(duel, targets, id, AttackedType.Trigger));
                    break;

                case ActionType.RecruitOpponentLastUseCharacter:
                    executions.AddRange(TriggerAction.RecruitOpponentLastUseCharacter(duel, pno, targets));
                    break;

                case ActionType.CopyUsedOpponentActionCard:
                    executions.AddRange(TriggerAction.CopyUsedOpponentActionCard(duel, pno, targets));
                    break;

                case ActionType.AsgardianHerbalMedicine:
                    executions.AddRange(TriggerAction.AsgardianHerbalMedicine(duel, parameters, targets, id));
                    break;

                case ActionType.StormAndEradicate:
                    executions.AddRange(TriggerAction.StormAndEradicate(duel, parameters, targets, id));
                    break;

                case ActionType.ChainLightning:
                    executions.AddRange(TriggerAction.ChainLightningAllTarget(duel, parameters, targets, id));
                    break;

                case ActionType.ChainLightningEnemyTarget:
                    executions.AddRange(TriggerAction.ChainLightningEnemyTarget(duel, parameters, targets, id, pno));
                    break;

                case ActionType.CrossChainLightning:
                    executions.AddRange(TriggerAction.CrossChainLightning(duel, parameters, targets, id));
                    break;

                case ActionType.KineticEnergy:
                    executions.AddRange(TriggerAction.KineticEnergy(duel, parameters, targets, id));
                    break;

                case ActionType.CombinedWillpower:
                    executions.AddRange(TriggerAction.CombinedWillpower(duel, parameters, targets));
                    break;

                case ActionType.SwapTwoSlot:
                    executions.AddRange(TriggerAction.SwapTwoSlot(duel, targets));
                    break;

                case ActionType.GetResource:
                    executions.AddRange(TriggerAction.GetResource(duel, pno, targets));
                    break;

                case ActionType.LockSlot:
                    executions.AddRange(TriggerAction.LockSlots(duel, id, targets));
                    break;

                case ActionType.KnockOutAndLockSlot:
                    executions.AddRange(TriggerAction.KnockOutAndLockSlot(duel, id, targets));
                    break;

                case ActionType.UnlockSlot:
                    executions.AddRange(TriggerAction.UnLockSlots(duel, targets));
                    break;

                case ActionType.UnlockSlotAndHeal:
                    executions.AddRange(TriggerAction.UnlockSlotAndHeal(duel, id, targets, parameters));
                    break;

                case ActionType.MoveToRandomSlot:
                    executions.AddRange(TriggerAction.MoveToRandomSlot(duel, targets));
                    break;

                case ActionType.DestroyResource:
                    executions.AddRange(TriggerAction.DestroyResource(duel, targets));
                    break;

                case ActionType.AddPlayerResourceUsingProbability:
                    executions.AddRange(TriggerAction.AddPlayerResourceUsingProbability(duel, targets, parameters, id));
                    break;

                case ActionType.AddPlayerResource:
                    executions.AddRange(TriggerAction.AddPlayerResource(duel, targets, parameters, id));
                    break;

                case ActionType.AddPlayerResourceRandomCount:
                    executions.AddRange(TriggerAction.AddPlayerResourceRandomCount(duel, targets, parameters, id));
                    break;

                case ActionType.StealPlayerResourceUsingProbability:
                    executions.AddRange(TriggerAction.StealPlayerResourceUsingProbability(duel, targets, parameters, id));
                    break;

                case ActionType.AbsorbingManAction:
                    executions.AddRange(TriggerAction.AbsorbingManAction(duel, id, targets));
                    break;

                case ActionType.EveryTurnStartCondition:
                    executions.AddRange(TriggerAction.EveryTurnStartCondition(duel, targets, id));
                    break;

                case ActionType.AfterRecruitCondition:
                    executions.AddRange(TriggerAction.AfterRecruitCondition(duel, targets, id));
                    break;

                case ActionType.EnhaceHpAndAttackByCharacterCount:
                    executions.AddRange(TriggerAction.EnhanceHpAndAttackByCharacterCountAction(duel, id, targets, parameters));
                    break;

                case ActionType.ShuffleResourceSlot:
                    executions.AddRange(TriggerAction.ShuffleResourceSlots(duel, id, targets));
                    break;

                case ActionType.ChangeSlotResourceCount:
                    executions.AddRange(TriggerAction.ChangeSlotResourceCount(duel, targets, parameters, true));
                    break;

                case ActionType.SetCharacterHpAction:
                    executions.AddRange(TriggerAction.SetCharacterHpAction(duel, targets, parameters));
                    break;

                case ActionType.TacticalRetrieval:
                    executions.AddRange(TriggerAction.TacticalRetrieval(duel, id, pno, targets, parameters));
                    break;

                // Two actions share UseResourceAndAction, and trigger.Action is passed along so
                // the handler knows which one it is serving.
                case ActionType.DestroyerAction:
                case ActionType.BruceBanerAction:
                    executions.AddRange(TriggerAction.UseResourceAndAction(duel, trigger.Action, id, pno, targets, parameters));
                    break;

                case ActionType.GoneTogether:
                    executions.AddRange(TriggerAction.GoneTogether(duel, id, targets));
                    break;

                case ActionType.HelaAction:
                    executions.AddRange(TriggerAction.HelaAction(duel, pno, parameters, targets, id));
                    break;

                case ActionType.CalamitousPortal:
                    executions.AddRange(TriggerAction.CalamitousPortalAction(duel, pno, id, targets, parameters));
                    break;

                // Both absorb actions go to one handler, with trigger.Action passed along.
                case ActionType.AbsorbResourceAndEnhance:
                case ActionType.AbsorbResourceAndTransform:
                    executions.AddRange(TriggerAction.AbsorbResourceTranslate(duel, pno, trigger.Action, id, targets, parameters));
                    break;

                case ActionType.DropCosmicCube:
                    executions.AddRange(TriggerAction.DropCosmicCubeAction(duel, targets, id, parameters));
                    break;

                case ActionType.BattleLineAttackWinInBattleLine:
                    executions.AddRange(TriggerAction.BattleLineAttackWinInBattleLine(duel, pno, id));
                    break;

                case ActionType.RhinoAction:
                    executions.AddRange(TriggerAction.RhinoAction(duel, targets, parameters, pno, id));
                    break;

                case ActionType.Reflection:
                    executions.AddRange(TriggerAction.Reflection(duel, ref targets, parameters, id));
                    break;

                case ActionType.ReflectToOthers:
                    executions.AddRange(TriggerAction.ReflectToOthers(duel, ref targets, parameters, id));
                    break;

                case ActionType.VisionMove:
                    executions.AddRange(TriggerAction.VisionMove(duel, targets, parameters, id));
                    break;

                case ActionType.UltronAction:
                    executions.AddRange(TriggerAction.UltronAction(duel, targets, parameters, id, pno));
                    break;

                case ActionType.MordoDamageSaveAction:
                    executions.AddRange(TriggerAction.MordoDamageSaveAction(duel, id));
                    break;

                case ActionType.MordoAction:
                    executions.AddRange(TriggerAction.MordoAction(duel, targets, id));
                    break;

                case ActionType.RandomDamageEachAndReduceAttack:
                    executions.AddRange(TriggerAction.RandomDamageEachAndReduceAttack(duel, id, targets, parameters));
                    break;

                case ActionType.DisapearCharacter:
                    executions.AddRange(TriggerAction.DisappearCharacter(duel, id, targets));
                    break;

                case ActionType.DivideDamage:
                    executions.AddRange(TriggerAction.DivideDamage(duel, id, targets, parameters));
                    break;

                case ActionType.ExcludeUsedCharacterCard:
                    executions.AddRange(TriggerAction.ExcludeUsedCharacterCard(duel, parameters, targets));
                    break;

                case ActionType.RemoveCharacterTrigger:
                    executions.AddRange(TriggerAction.RemoveCharacterTrigger(duel, id, targets));
                    break;

                case ActionType.RemoveCharacterTriggerAndDamage:
                    executions.AddRange(TriggerAction.RemoveCharacterTriggerAndDamage(duel, id, targets, parameters));
                    break;

                case ActionType.ChangeHandCardCost:
                    executions.AddRange(TriggerAction.ChangeHandCardCost(duel, id, targets, parameters));
                    break;

                case ActionType.SplitCharacter:
                    executions.AddRange(TriggerAction.SplitCharacter(duel, id, targets, parameters));
                    break;

                case ActionType.CombineCharacter:
                    executions.AddRange(TriggerAction.CombineCharacter(duel, id, ref targets));
                    break;

                case ActionType.RecruiteTokenInEmptyBattlefield:
                    executions.AddRange(TriggerAction.RecruitTokenInEmptyBattlefield(duel, id, targets, parameters, pno));
                    break;

                case ActionType.NovaAction:
                    executions.AddRange(TriggerAction.NovaAction(duel, id, targets));
                    break;

                case ActionType.BattleLineTwice:
                    executions.AddRange(TriggerAction.BattleLineTwice(duel, id, targets, parameters, pno));
                    break;

                case ActionType.ActionCardTaunt:
                    executions.AddRange(TriggerAction.ActionCardTauntAction(duel, id, ref targets));
                    break;

                case ActionType.NotChargedAfterBattleLineAttack:
                    executions.AddRange(TriggerAction.NotChargedAfterBattleLineAttack(duel, targets));
                    break;

                case ActionType.StormSummoning:
                    executions.AddRange(TriggerAction.StormSummoning(duel, id, ref targets, parameters));
                    break;

                case ActionType.Poison:
                    executions.AddRange(TriggerAction.Poison(duel, id, targets));
                    break;

                case ActionType.CreateTriggerEventCard:
                    executions.AddRange(TriggerAction.CreateTriggerEventCard(duel, pno, id, targets, parameters));
                    break;

                case ActionType.IncreasePlayerMaxResource:
                    executions.AddRange(TriggerAction.IncreasePlayerMaxResourceCount(duel, targets, parameters));
                    break;

                case ActionType.BattleLineTaunt:
                    executions.AddRange(TriggerAction.SetBattleLineAttackTaunt(duel, id, targets));
                    break;

                case ActionType.BattleLineAttackDamageToTauntCharacter:
                    executions.AddRange(TriggerAction.BattleLineAttackDamageToTauntCharacter(duel, id, pno, targets));
                    break;

                case ActionType.RecruitCharacterFromHandLowerThanTargetHp:
                    executions.AddRange(TriggerAction.RecruitCharacterFromHandLowerThanTargetHp(duel, pno, targets, parameters));
                    break;

                case ActionType.ChangeAttackAndHp:
                    executions.AddRange(TriggerAction.ChangeAttackAndHp(duel, targets, id, pno));
                    break;

                case ActionType.DisappearCharacterAndReturnResource:
                    executions.AddRange(TriggerAction.DisappearCharacterAndReturnResource(duel, targets, id));
                    break;

                case ActionType.DistributedDamage:
                    executions.AddRange(TriggerAction.DistributedDamage(duel, id, targets, parameters));
                    break;

                case ActionType.DropCosmicCubeAndNeighborAttackEnhance:
                    executions.AddRange(TriggerAction.DropCosmicCubeAndNeighborAttackEnhance(duel, id, targets, parameters));
                    break;

                case ActionType.DisappearCharacterAndRecruit:
                    executions.AddRange(TriggerAction.DisappearCharacterAndRecruit(duel, targets, id));
                    break;

                case ActionType.CallHulkbusterArmor:
                    executions.AddRange(TriggerAction.CallHulkbusterArmor(duel, targets, pno, id, parameters));
                    break;

                case ActionType.ChargeCharacter:
                    executions.AddRange(TriggerAction.ChargeCharacters(duel, targets));
                    break;

                case ActionType.JointAerialStrike:
                    executions.AddRange(TriggerAction.JointAerialStrike(duel, targets, pno, id, parameters));
                    break;

                case ActionType.AbominationAttackEnhance:
                    executions.AddRange(TriggerAction.AbominationAttackEnhance(duel, id, targets, parameters));
                    break;

                case ActionType.AbominationAction:
                    executions.AddRange(TriggerAction.AbominationAction(duel, id, targets, parameters));
                    break;

                case ActionType.DeathAction:
                    executions.AddRange(TriggerAction.DeathAction(duel, ref targets, id, parameters));
                    break;

                case ActionType.GrandMasterAction:
                    executions.AddRange(TriggerAction.GrandMasterAction(duel, id, targets, parameters));
                    break;

                case ActionType.MoongirlAction:
                    executions.AddRange(TriggerAction.MoongirlAction(duel, id, targets, parameters));
                    break;

                case ActionType.SendAreaToPresentation:
                    executions.AddRange(TriggerAction.SendAreaToPresentation());
                    break;

                case ActionType.GhostRiderAction:
                    executions.AddRange(TriggerAction.GhostRiderAction(duel, pno, id, targets, parameters));
                    break;

                case ActionType.SetCharacterAttackAndHpByRatio:
                    executions.AddRange(TriggerAction.SetCharacterAttackAndHpByRatio(duel, targets, parameters));
                    break;

                case ActionType.EnhanceAttackAndHp:
                    executions.AddRange(TriggerAction.EnhanceAttackAndHp(duel, id, targets, parameters));
                    break;

                case ActionType.ReduceAttackAndHp:
                    executions.AddRange(TriggerAction.ReduceAttackAndHp(duel, targets, parameters));
                    break;

                case ActionType.InfinityGauntletAction:
                    executions.AddRange(TriggerAction.InfinityGauntletAction(duel, targets, pno, id, parameters));
                    break;

                case ActionType.TheEternalFlame:
                    executions.AddRange(TriggerAction.TheEternalFlame(duel, pno));
                    break;

                case ActionType.OdinForce:
                    executions.AddRange(TriggerAction.OdinForce());
                    break;

                case ActionType.HeimdallsClairvoyance:
                    executions.AddRange(TriggerAction.HeimdallsClairvoyance());
                    break;

                case ActionType.FearOfDeath:
                    executions.AddRange(TriggerAction.FearOfDeath(duel, targets, id));
                    break;
            }
            // Disposable: once this trigger has produced anything, queue removal of the card's
            // trigger and the hand-card UI update. The same HandCardTriggerUIExecution object is
            // handed to RemoveCardTrigger and also appended on its own, after the removal in the
            // list.
            if (parameters.ContainsKey(ParamType.Disposable.ToString()))
            {
                // bool.Parse throws on any value other than true or false.
                bool disposable = bool.Parse((parameters[ParamType.Disposable.ToString()].ToLower()));
                if (disposable && executions.Count > 0)
                {
                    HandCardTriggerUIExecution ui_exe = new HandCardTriggerUIExecution(id, card.Name, id, HandCardTriggerModifyType.Disposable, true);
                    executions.Add(new RemoveCardTrigger(id, ui_exe));
                    executions.Add(ui_exe);
                }
            }

            // DisposableAtThisSummon flags the source card CanNotTrigger instead of removing its
            // trigger. The value is read with a literal key, which equals the enum name that
            // ContainsKey checked.
            if (parameters.ContainsKey(ParamType.DisposableAtThisSummon.ToString()))
            {
                var disposable = Boolean.Parse((parameters["DisposableAtThisSummon"].ToLower()));
                if (disposable && executions.Count > 0)
                {
                    executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotTrigger, true));
                }
            }

            // TurnEndAfterProcess does not require the handler to have produced anything, only
            // that there were targets. Unless DisableEndPhase is set, it queues the move to the
            // next phase for the turn side and resets that player's TurnTimeout flag.
            if (parameters.ContainsKey(ParamType.TurnEndAfterProcess.ToString()))
            {
                var forceTurnEnded = Boolean.Parse((parameters["TurnEndAfterProcess"].ToLower()));
                if (forceTurnEnded && !duel.HasFlag(DuelFlag.DisableEndPhase))
                {
                    executions.Add(new SetPhase(duel.TurnSide, duel.Phase.GetNextPhase()));
                    executions.Add(new ResetPlayerFlag(duel.TurnSide, PlayerFlag.TurnTimeout));
                }
            }

            return executions;
        }

        /// <summary>
        /// Leader counterpart of ProcessTriggerAction. It keeps the same empty-target rule but does
        /// no card lookup and has none of the Disposable or turn-end follow-ups.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessLeaderTriggerAction(Duel duel, TriggerData trigger, List<TargetInfo> targets, PlayerNo pno, string name)
        {
            List<IExecution> executions = new List<IExecution>();
            if (targets.Count == 0)
            {
                return executions;
            }
            Dictionary<string, string> parameters = trigger.Parameters[1];//레벨1 고정

            // The leader id comes from the static Duel.GetLeaderId for the player, not from this
            // duel instance.
            int leaderId = Duel.GetLeaderId(pno);
            // Most leader skills get the leader id. Two get the Leader object from this duel
            // instead, and two get neither. An unhandled ActionType returns an empty list.
            switch (trigger.Action)
            {
                case ActionType.BlackPantherLeaderSkill:
                    executions.AddRange(TriggerAction.BlackPantherLeaderSkill(duel, pno, leaderId, targets, parameters));
                    break;

                case ActionType.IronmanLeaderSkill:
                    executions.AddRange(TriggerAction.IronmanLeaderSkill(duel, pno, targets, parameters));
                    break;

                case ActionType.SpidermanLeaderSkill:
                    executions.AddRange(TriggerAction.SpidermanLeaderSkill(duel, pno, leaderId, targets, parameters));
                    break;

                case ActionType.BlackWidowLeaderSkill:
                    executions.AddRange(TriggerAction.BlackWidowLeaderSkill(duel, pno, leaderId, targets, parameters));
                    break;

                case ActionType.HelaLeaderSkill:
                    executions.AddRange(TriggerAction.HelaLeaderSkill(duel, pno, duel.GetLeader(pno), targets, parameters));
                    break;

                case ActionType.SurtLeaderSkill:
                    executions.AddRange(TriggerAction.SurtLeaderSkill(duel, pno, duel.GetLeader(pno), targets, parameters));
                    break;

                case ActionType.YmirLeaderSkill:
                    executions.AddRange(TriggerAction.YmirLeaderSkill(duel, pno, leaderId, targets, parameters));
                    break;

                case ActionType.CaptainGalleniaLeaderSkill:
                    executions.AddRange(TriggerAction.CaptainGalleniaLeaderSkill(duel, pno, leaderId, targets, parameters));
                    break;

                case ActionType.ThorOdinsonLeaderSkill:
                    executions.AddRange(TriggerAction.ThorOdinsonLeaderSkill(duel, pno, leaderId, targets, parameters));
                    break;

                case ActionType.VenomLeaderSkill:
                    executions.AddRange(TriggerAction.VenomLeaderSkill(duel, pno, leaderId, targets, parameters));
                    break;

                case ActionType.ThanosLeaderSkill:
                    executions.AddRange(TriggerAction.ThanosLeaderSkill(duel, pno, leaderId, targets, parameters));
                    break;

                case ActionType.StarLordLeaderSkill:
                    executions.AddRange(TriggerAction.StarLordLeaderSkill(duel, pno, leaderId, targets, parameters));
                    break;

                case ActionType.WaspLeaderSkill:
                    executions.AddRange(TriggerAction.WaspLeaderSkill(duel, pno, targets, parameters));
                    break;
            }

            return executions;
        }

        /// <summary>
        /// Fires CharacterAblity triggers once for a character flagged CharacterAbility. The flag is
        /// cleared even if triggers are blocked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessCharacterAbility(Duel duel_)
        {
            // Walks in ForEachCharacter order, so only the first flagged character is handled per
            // call.
            return ForEachCharacter(duel_,
            delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
            {
                List<IExecution> executions = new List<IExecution>();
                if (character.HasFlag(CharacterFlag.CharacterAbility))
                {
                    executions.Add(new UnsetCharacterFlag(character.CardId, CharacterFlag.CharacterAbility));
                    if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                    {
                        // The predicate accepts every trigger of this type; the flag, not a stack,
                        // is what limits firing.
                        CreateTriggerExecutions(ref executions, TriggerType.CharacterAblity, duel, character, pno, (trigger) => { return true; });
                    }
                }
                return executions;
            });
        }

        /// <summary>
        /// On first entry this clears JustEntered, lets every area condition react to the new
        /// character, and then fires its EnterTheBattlefield triggers. The area reactions are added even
        /// when triggers are blocked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessEtb(Duel duel_)
        {
            return ForEachCharacter(duel_,
            delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
            {
                List<IExecution> executions = new List<IExecution>();
                if (character.HasFlag(CharacterFlag.JustEntered))
                {
                    executions.Add(new UnsetCharacterFlag(character.CardId, CharacterFlag.JustEntered));
                    // Area conditions react on the live duel before the character's own triggers
                    // are built, so their executions sit right after the unset flag. The trigger
                    // presentation is later inserted ahead of both.
                    duel.Battlefield.ForeachAreaCondition((areaCondition) =>
                    {
                        executions.AddRange(areaCondition.ProcessCharacterEnter(duel, character.CardId));
                    });
                    if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                    {
                        CreateTriggerExecutions(ref executions, TriggerType.EnterTheBattlefield, duel, character, pno, (trigger) => { return true; });
                    }
                }
                return executions;
            });
        }

        /// <summary>
        /// Handles the first character with HP at or below zero. KnockOut triggers are resolved on
        /// a clone. Other knocked-out characters are removed from the clone first, and each
        /// trigger's execution is run on the clone so the next trigger sees its result. Removal
        /// executions are queued only if the clone still holds the character afterwards, and the
        /// controller gets the Knockouted flag either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessKnockout(Duel duel_)
        {
            return ForEachCharacter(duel_,
           delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character inputCharacter)
           {
               List<IExecution> executions = new List<IExecution>();
               if (inputCharacter.GetHp() <= 0)
               {
                   // The clone absorbs both the early removals and the executed triggers, so this
                   // stage's own work leaves the live duel's battlefield as it was.
                   Duel battlefieldClone = ((duel.Clone()) as Duel);
                   Character character = battlefieldClone.Battlefield.FindCharacter(inputCharacter.CardId);
                   // The usability check reads the live duel, while the character itself is the
                   // clone's copy, found by CardId.
                   if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                   {
                       string characterName = character.Name;
                       List<TriggerData> triggers = duel.TriggerTable.GetTriggerDatas(characterName);
                       if (triggers != null && character.IsTriggerUsable())
                       {
                           List<Slot> slots = battlefieldClone.Battlefield.GetCharacterSlots();
                           foreach (Slot slot in slots)
                           {
                               Character _character = slot.GetCharacter();
                               // Only other characters at HP zero or below are cleared from the
                               // clone. Targeting for this character's KnockOut triggers therefore
                               // cannot pick characters that are also being knocked out.
                               if (_character != null && _character.CardId != character.CardId && _character.GetHp() <= 0)
                               {
                                   slot.RemoveCharacter();
                               }
                           }
                           List<IExecution> copiedExecutions = new List<IExecution>();
                           foreach (TriggerData trigger in triggers)
                           {
                               if (trigger.Trigger == TriggerType.KnockOut)
                               {
                                   // Looked up again for each trigger, because the previous
                                   // trigger was executed on the clone and may have changed the
                                   // character.
                                   Character _character = battlefieldClone.Battlefield.FindCharacter(character.CardId);
                                   List<TargetInfo> targets = Targetting.GetTriggerTargets(battlefieldClone, _character.CardId, pno, _character, trigger);
                                   List<IExecution> triggerExecutions = TriggerProcessor.ProcessTriggerAction(battlefieldClone, trigger, targets, pno, characterName, character.CardId);
                                   if (triggerExecutions.Count > 0)
                                   {
                                       // The slot snapshot is taken from the live duel, not the
                                       // clone, and HasBattleLog is always true here.
                                       Dictionary<int, SlotEnum> info = GatherSlotInfo(duel);
                                       TriggerExecution triggerExecution = new TriggerExecution(character.CardId, character.Name, trigger.Trigger, trigger.Action, targets, info, triggerExecutions, pno, true);
                                       copiedExecutions.Add(triggerExecution);
                                       // Executing on the clone right away is what makes each
                                       // later trigger's targets, and the removal check below,
                                       // reflect earlier triggers.
                                       triggerExecution.Execute(battlefieldClone);
                                   }
                               }
                           }
                           if (!copiedExecutions.IsEmpty())
                           {
                               executions.Insert(0, new PresentationTriggerExecution(characterName, TriggerType.KnockOut));
                               executions.AddRange(copiedExecutions);
                           }

                       }
                   }
                   // If a KnockOut trigger already took the character off the clone's battlefield,
                   // no second removal is queued. The knockout player and the attack type come
                   // from the clone character's own fields.
                   if (battlefieldClone.Battlefield.FindSlot(character.CardId) != null)
                   {
                       executions.AddRange(DuelCalculator.CreateRemoveCharacterExecutions(battlefieldClone, character, character.KnockoutedPlayerNo, character.AttackedResult.Type));
                       // 아뿔싸!! KO처리로 인한 attack buff 원상복귀에 대한 기능 추가!
                       duel.Battlefield.ForeachAreaCondition((areaCondition) =>
                       {
                           executions.AddRange(areaCondition.ProcessCharacterLeave(duel, character.CardId));
                       });
                   }
                   // Queued even when the character was already gone from the clone.
                   // ProcessAfterKnockout and its mark condition count this flag.
                   executions.Add(new SetPlayerFlag(character.Controller, PlayerFlag.Knockouted));
               }
               return executions;
           });
        }

        /// <summary>
        /// Fires AfterKnockout triggers once per knockout counted on the chosen side. The
        /// KnockoutMarkCondiiton's Target picks whose Knockouted flag count to read, and its
        /// StackCount records how many knockouts have been answered. A trigger passes only while
        /// StackCount is below that count, and each pass queues StackCount + 1. Example: Target
        /// Both with 2 own and 1 opposing knockouts gives 3, so a StackCount of 1 fires and queues
        /// 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessAfterKnockout(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> copiedExecutions = new List<IExecution>();
                    if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                    {
                        CreateTriggerExecutions(ref copiedExecutions, TriggerType.AfterKnockout, duel, character, pno, (triggerData) =>
                        {
                            KnockoutMarkCondiiton knockoutCondition = default(KnockoutMarkCondiiton);
                            if ((knockoutCondition = character.GetCondition<KnockoutMarkCondiiton>()) != null)
                            {
                                string target = knockoutCondition.Target;
                                int target_count = 0;
                                // A null or unrecognised Target leaves the count at 0, so the
                                // trigger then passes only if StackCount is negative.
                                if (target != null)
                                {
                                    switch (target)
                                    {
                                        case "My":
                                            {
                                                Player my = duel.GetPlayer(character.Controller);
                                                target_count = my.GetFlagCount(PlayerFlag.Knockouted);
                                                break;
                                            }
                                        case "Opponent":
                                            {
                                                Player opponent = duel.GetPlayer(character.Controller.GetOppositePlayerNo());
                                                target_count = opponent.GetFlagCount(PlayerFlag.Knockouted);
                                                break;
                                        }
                                        case "Both":
                                            {
                                                Player my = duel.GetPlayer(character.Controller);
                                                Player opponent = duel.GetPlayer(character.Controller.GetOppositePlayerNo());
                                                target_count = my.GetFlagCount(PlayerFlag.Knockouted) + opponent.GetFlagCount(PlayerFlag.Knockouted);
                                                break;
                                            }
                                    }
                                }
                                if (knockoutCondition.StackCount >= target_count)
                                {
                                    return false;
                                }
                                // The stack update goes into the caller's list before
                                // CreateTriggerExecutions appends the trigger. It stays there even
                                // if the trigger then yields nothing, and that still makes this
                                // stage return work.
                                copiedExecutions.Add(new SetStackConditionValue(knockoutCondition.SourceCardId, knockoutCondition.ConditionId, knockoutCondition.StackCount + 1));
                                return true;
                            }
                            // Characters without the mark condition never fire AfterKnockout
                            // triggers.
                            return false;
                        });
                    }
                    return copiedExecutions;
                });
        }

        /// <summary>
        /// Lets characters whose UseEventCardCondition lists the turn side react to queued event
        /// cards before those cards resolve. Every queued card id not yet in ProcessedIdList is
        /// recorded through AddUseEventCardConditionValue, whether or not a BeforeEventCard trigger
        /// produces anything. Each recorded card builds the character's triggers against the same
        /// live duel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessBeforeUseEventCard(Duel duel_)
        {
            System.Func<Duel, PlayerNo, SlotEnum, Character, List<IExecution>> func =
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                    {
                        string name = character.Name;
                        List<TriggerData> triggers = duel.TriggerTable.GetTriggerDatas(name);
                        if (triggers != null && character.IsTriggerUsable())
                        {
                            UseEventCardCondition useEventCardCondition = character.GetCondition<UseEventCardCondition>();
                            if (useEventCardCondition != null && useEventCardCondition.PlayerList.Contains(duel.TurnSide))
                            {
                                // A copy of the queue is walked, so the queue itself is not
                                // touched while iterating.
                                List<UsedEventCardInfo> targetList = duel.UsedEventCardInfos.ToList();
                                foreach (UsedEventCardInfo info in targetList)
                                {
                                    int cardId = info.cardId;
                                    if (useEventCardCondition.ProcessedIdList.Contains(cardId) == true)
                                    {
                                        continue;
                                    }
                                    executions.Add(new AddUseEventCardConditionValue(useEventCardCondition.ConditionId, character.CardId, info.cardId));
                                    List<IExecution> copiedExecutions = new List<IExecution>();
                                    foreach (TriggerData trigger in triggers)
                                    {
                                        if (trigger.Trigger == TriggerType.BeforeEventCard)
                                        {
                                            List<TargetInfo> targets = Targetting.GetTriggerTargets(duel, character.CardId, pno, character, trigger);
                                            List<IExecution> triggerExecutions = TriggerProcessor.ProcessTriggerAction(duel, trigger, targets, pno, name, character.CardId);
                                            if (triggerExecutions.Count > 0)
                                            {
                                                Dictionary<int, SlotEnum> slotInfo = GatherSlotInfo(duel);
                                                TriggerExecution triggerExecution = new TriggerExecution(character.CardId, character.Name, trigger.Trigger, trigger.Action, targets, slotInfo, triggerExecutions, pno, true);
                                                copiedExecutions.Add(triggerExecution);
                                            }
                                        }
                                    }
                                    // Each card that yields triggers inserts its own header at
                                    // index 0. Example with cards A and B: [Presentation,
                                    // Presentation, AddA, TriggersA, AddB, TriggersB].
                                    if (!copiedExecutions.IsEmpty())
                                    {
                                        executions.Insert(0, new PresentationTriggerExecution(name, TriggerType.BeforeEventCard));
                                        executions.AddRange(copiedExecutions);
                                    }
                                }
                            }
                        }
                    }
                    return executions;
                };
            // With nothing queued, the character walk is skipped entirely.
            if (duel_.UsedEventCardInfos.Count > 0)
            {
                return ForEachCharacter(duel_, func);
            }
            return new List<IExecution>();
        }

        /// <summary>
        /// Resolves the event card at the front of UsedEventCardInfos. The card's EventCard
        /// triggers run in order against one clone, and each trigger is executed on the clone
        /// before the next picks its targets. Because the header is inserted at index 0, the
        /// finished list starts [Presentation, Dequeue, ...].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessUseEventCard(Duel duel_)
        {
            System.Func<Duel, PlayerNo, int, UsedEventCardInfo, List<IExecution>> processEventCard =
                delegate (Duel duel, PlayerNo pno, int cardId, UsedEventCardInfo info)
                {
                    List<IExecution> executions = new List<IExecution>();
                    CardDesc cardDesc = duel.FindCardDesc(cardId);
                    string cardName = cardDesc.Name;
                    // The dequeue is queued unconditionally. This stage therefore returns work
                    // whenever the queue is non-empty, and the card leaves the queue whether or
                    // not its triggers fire.
                    executions.Add(new DequeueUsedEventCardInfo(cardName));
                    List<TriggerData> triggers = duel.TriggerTable.GetTriggerDatas(cardName);
                    if (triggers != null)
                    {
                        List<IExecution> copiedExecutions = new List<IExecution>();
                        Duel duelClone = duel.Clone() as Duel;
                        foreach (TriggerData trigger in triggers)
                        {
                            List<IExecution> localExecutions = new List<IExecution>();
                            if (trigger.Trigger == TriggerType.EventCard)
                            {
                                List<TargetInfo> targets;
                                // If the first targeting entry is based on SelectedSlot, the
                                // player's choice recorded in the info decides the targets.
                                // Otherwise normal trigger targeting runs with no source
                                // character. TargettingInfos must hold at least one entry for this
                                // index.
                                if (trigger.TargettingData.TargettingInfos[0].TargettingBase == TargettingBase.SelectedSlot)
                                {
                                    targets = Targetting.GetActionCardTargets(duelClone, cardId, info.playerNo, trigger, info);
                                }
                                else
                                {
                                    targets = Targetting.GetTriggerTargets(duelClone, cardId, info.playerNo, null, trigger);
                                }
                                // The name passed to the handler is the card name with the CardId
                                // appended; for example, name X and id 12 give X12.
                                string triggerName = cardName + cardDesc.CardId;
                                // pno is the info's playerNo, passed in by the caller, so the card
                                // acts for the player who used it.
                                List<IExecution> triggerExecutions = ProcessTriggerAction(duelClone, trigger, targets, pno, triggerName, cardDesc.CardId);
                                if (triggerExecutions.Count > 0)
                                {
                                    Dictionary<int, SlotEnum> slotInfo = GatherSlotInfo(duelClone);
                                    bool hasBattleLog = true;
                                    Dictionary<string, string> param = trigger.Parameters[cardDesc.Level];
                                    if (param.ContainsKey(ParamType.HasBattleLog.ToString()))
                                    {
                                        hasBattleLog = bool.Parse(param[ParamType.HasBattleLog.ToString()]);
                                    }
                                    TriggerExecution triggerExecution = new TriggerExecution(cardDesc.CardId, cardDesc.Name, trigger.Trigger, trigger.Action, targets, slotInfo, triggerExecutions, pno, hasBattleLog);
                                    localExecutions.Add(triggerExecution);
                                }
                            }
                            // Each trigger's executions are run on the clone before the next
                            // trigger, so later targets see earlier effects while the live duel is
                            // not touched.
                            foreach (IExecution execution in localExecutions)
                            {
                                execution.Execute(duelClone);
                            }
                            copiedExecutions.AddRange(localExecutions);
                        }
                        if (!copiedExecutions.IsEmpty())
                        {
                            executions.Insert(0, new PresentationTriggerExecution(cardName, TriggerType.EventCard));
                            executions.AddRange(copiedExecutions);
                        }
                    }
                    return executions;
                };
            if (duel_.UsedEventCardInfos.Count > 0)
            {
                List<IExecution> executions = new List<IExecution>();
                // Peek leaves the entry in the queue; only the executed DequeueUsedEventCardInfo
                // removes it.
                UsedEventCardInfo usedInfo = duel_.UsedEventCardInfos.Peek();
                // Written straight onto the live duel, not through an execution, so it is set as
                // soon as this stage is evaluated.
                duel_.LastUsedEventCardInfo = usedInfo;
                executions.AddRange(processEventCard(duel_, usedInfo.playerNo, usedInfo.cardId, usedInfo));
                return executions;
            }
            return new List<IExecution>();
        }

        /// <summary>
        /// Resets the UseEventCardCondition of every character whose ProcessedIdList is non-empty,
        /// all in one batch rather than one character per call. ProcessUseEventCard returns work
        /// whenever the queue is non-empty and comes earlier in the chain, so this stage is reached
        /// only once the queue is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessAfterUseEventCard(Duel duel)
        {
            List<IExecution> executions = new List<IExecution>();
            duel.Battlefield.ForEachCharacter(
                delegate (Slot slot, Character character)
                {
                    UseEventCardCondition useEventCardCondition = character.GetCondition<UseEventCardCondition>();
                    if (useEventCardCondition != null && useEventCardCondition.ProcessedIdList.Count > 0)
                    {
                        executions.Add(new ResetEventCardConditionValue(useEventCardCondition.ConditionId, character.CardId));
                    }
                }
            );
            return executions;
        }

        /// <summary>
        /// Resolves the front entry of UsedTriggerEventCardInfos on a clone, much like
        /// ProcessUseEventCard, but on behalf of an original card. The handler gets originalCardId
        /// as its source, and each produced trigger ends with SendTriggerEventCardOriginalId. A
        /// trigger is skipped when the original is a character card that is no longer on the
        /// battlefield. LastUsedEventCardInfo is not set here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessUseTriggerEventCard(Duel duel_)
        {
            System.Func<Duel, PlayerNo, int, UsedTriggerEventCardInfo, List<IExecution>> processTriggerEventCard =
                delegate (Duel duel, PlayerNo pno, int cardId, UsedTriggerEventCardInfo info)
                {
                    List<IExecution> executions = new List<IExecution>();
                    CardDesc cardDesc = duel.FindCardDesc(cardId);
                    string cardName = cardDesc.Name;
                    // Queued first, so the entry leaves the queue even when no trigger fires.
                    executions.Add(new DequeueUsedTriggerEventCardInfo(cardName));
                    List<TriggerData> triggers = duel.TriggerTable.GetTriggerDatas(cardName);
                    if (triggers != null)
                    {
                        List<IExecution> copiedExecutions = new List<IExecution>();
                        Duel duelClone = duel.Clone() as Duel;
                        foreach (TriggerData trigger in triggers)
                        {
                            List<IExecution> localExecutions = new List<IExecution>();
                            if (trigger.Trigger == TriggerType.EventCard)
                            {
                                int originalCardId = info.OriginalCardId;
                                CardDesc originalCardDesc = duelClone.FindCardDesc(originalCardId);
                                CardData cardData = duelClone.CardFactory.GetCardData(originalCardDesc);
                                // Only character originals must still be present; an original of
                                // any other card type is not checked.
                                if (CardTypeExt.IsCharacterCard(cardData.cardType))
                                {
                                    Character originalCharacter = duelClone.Battlefield.FindCharacter(originalCardId);
                                    if (originalCharacter == null)
                                    {
                                        continue;
                                    }
                                }
                                List<TargetInfo> targets = new List<TargetInfo>();
                                TargettingData targettingData = trigger.TargettingData;
                                // With targeting data, the targets are recomputed. Without it, the
                                // stored targets are reused: a character target is kept only if
                                // that character is still on the clone's battlefield, a slot
                                // target is kept as it is, and any other target type is dropped.
                                if (targettingData.TargettingInfos.Count > 0)
                                {
                                    targets = Targetting.GetTriggerTargets(duelClone, cardId, info.PlayerNo, null, trigger);
                                }
                                else
                                {
                                    foreach (TargetInfo target in info.Targets)
                                    {
                                        if (target.TargetType == TargetInfo.Type.Character)
                                        {
                                            // CharacterId is read with .Value, so a character
                                            // target must carry an id.
                                            Character targetCharacter = duelClone.Battlefield.FindCharacter(target.CharacterId.Value);
                                            if (targetCharacter != null)
                                            {
                                                targets.Add(target);
                                            }
                                        }
                                        else if (target.TargetType == TargetInfo.Type.Slot)
                                        {
                                            targets.Add(target);
                                        }
                                    }
                                }
                                string triggerName = cardName + cardDesc.CardId;
                                // The source id is the original card's, so its level selects the
                                // parameters inside ProcessTriggerAction. HasBattleLog below reads
                                // the event card's own level instead.
                                List<IExecution> triggerExecutions = ProcessTriggerAction(duelClone, trigger, targets, pno, triggerName, originalCardId);
                                if (triggerExecutions.Count > 0)
                                {
                                    triggerExecutions.Add(new SendTriggerEventCardOriginalId(originalCardId));
                                    Dictionary<int, SlotEnum> slotInfo = GatherSlotInfo(duelClone);
                                    bool hasBattleLog = true;
                                    Dictionary<string, string> param = trigger.Parameters[cardDesc.Level];
                                    if (param.ContainsKey(ParamType.HasBattleLog.ToString()))
                                    {
                                        hasBattleLog = bool.Parse(param[ParamType.HasBattleLog.ToString()]);
                                    }
                                    TriggerExecution triggerExecution = new TriggerExecution(cardDesc.CardId, cardDesc.Name, trigger.Trigger, trigger.Action, targets, slotInfo, triggerExecutions, pno, hasBattleLog);
                                    localExecutions.Add(triggerExecution);
                                }
                            }
                            foreach (IExecution execution in localExecutions)
                            {
                                execution.Execute(duelClone);
                            }
                            copiedExecutions.AddRange(localExecutions);
                        }
                        // The header is inserted before DequeueUsedTriggerEventCardInfo, giving
                        // [Presentation, Dequeue, ...].
                        if (!copiedExecutions.IsEmpty())
                        {
                            executions.Insert(0, new PresentationTriggerExecution(cardName, TriggerType.EventCard));
                            executions.AddRange(copiedExecutions);
                        }
                    }
                    return executions;
                };
            if (duel_.UsedTriggerEventCardInfos.Count > 0)
            {
                UsedTriggerEventCardInfo triggerInfo = duel_.UsedTriggerEventCardInfos.Peek();
                return processTriggerEventCard(duel_, triggerInfo.PlayerNo, triggerInfo.CardId, triggerInfo);
            }
            return new List<IExecution>();
        }

        /// <summary>
        /// Handles characters flagged Combat, turn side first. An EndCombat trigger fires only if
        /// its EngageResult parameter is present. KnockOut needs EngageResult.Hp at or below 0,
        /// NotKnockOut needs it above 0, and any other value always fires. Example: an Hp of 0
        /// fires a KnockOut trigger and skips a NotKnockOut one. The Combat flag reset is queued
        /// even when triggers are blocked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessEndCombat(Duel duel_)
        {
            return ForEachCharacterSideFirst(duel_,
    delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
    {
        List<IExecution> executions = new List<IExecution>();
        if (character.HasFlag(CharacterFlag.Combat))
        {
            if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
            {
                CreateTriggerExecutions(ref executions, TriggerType.EndCombat, duel, character, pno, (triggerData) =>
                {
                    bool result = false;
                    // Without an EngageResult key the result stays false, so such EndCombat
                    // triggers never fire here.
                    if (triggerData.Parameters[duel.FindCardDesc(character.CardId).Level].TryGetValue(ParamType.EngageResult.ToString(), out var value))
                    {
                        CombatCharacterResult engageResult = character.EngageResult;
                        switch (value)
                        {
                            case "KnockOut":
                                {
                                    if (engageResult.Hp <= 0)
                                    {
                                        result = true;
                                    }
                                    break;
                                }
                            case "NotKnockOut":
                                if (engageResult.Hp > 0)
                                {
                                    result = true;
                                }
                                break;
                            default:
                                result = true;
                                break;
                        }
                    }
                    return result;
                });
            }
            executions.Add(new ResetCharacterFlag(character.CardId, CharacterFlag.Combat));
            // Cleared directly on the live character, not through an execution, as soon as this
            // stage is evaluated. The predicates above have already read it, because
            // CreateTriggerExecutions ran first.
            character.EngageResult = null;
        }
        return executions;
    });
        }

        /// <summary>
        /// Handles the first character with an unchecked AttackedResult. By default an Attacked
        /// trigger needs Damage above 0; a DamageStatus of AllowZeroDamage lowers this to 0 or
        /// more, and any other DamageStatus value keeps the default. Example: Damage 0 fires only
        /// AllowZeroDamage triggers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessAttacked(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (character.AttackedResult != null && !character.AttackedResult.IsChecked)
                    {
                        if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                        {
                            CreateTriggerExecutions(ref executions, TriggerType.Attacked, duel, character, pno, (triggerData) =>
                            {
                                bool result = character.AttackedResult.Damage > 0;
                                if (triggerData.Parameters[duel.FindCardDesc(character.CardId).Level].TryGetValue(ParamType.DamageStatus.ToString(), out var value))
                                {
                                    switch (value)
                                    {
                                        case "AllowZeroDamage":
                                            result = character.AttackedResult.Damage >= 0;
                                            break;
                                        default:
                                            result = character.AttackedResult.Damage > 0;
                                            break;
                                    }
                                }
                                return result;
                            });
                        }
                        // IsChecked is set directly on the live object, so the next call skips
                        // this character. The result is also queued through
                        // SetCharacterAttackedResult, together with the knockout player.
                        character.AttackedResult.IsChecked = true;
                        executions.Add(new SetCharacterAttackedResult(character.CardId, character.AttackedResult, character.KnockoutedPlayerNo));
                    }
                    return executions;
                }
            );
        }

        /// <summary>
        /// Walks every slot in the dictionary's order, and each of its SlotConditions, returning as
        /// soon as one condition yields work. Every condition gets the enter-slot check. In
        /// EveryTurnTriggerPhase it also gets the end-turn-begin-phase check, and both results go
        /// into one batch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessSlotCondition(Duel duel)
        {
            EnumDictionary<SlotEnum, Slot> slots = duel.Battlefield.GetSlots();
            foreach (Slot slot in slots.Values)
            {
                // The list belongs to one slot, but it is returned as soon as it is non-empty, so
                // a batch carries at most one condition's results.
                List<IExecution> executions = new List<IExecution>();
                List<SlotCondition> conditionList = slot.SlotConditions;
                foreach (SlotCondition condition in conditionList)
                {
                    executions.AddRange(condition.ProcessCharacterEnterSlot(duel, slot.SlotEnum));
                    if (duel.Phase == Phase.EveryTurnTriggerPhase)
                    {
                        executions.AddRange(condition.ProcessEndTurnBeginPhase(duel, slot.SlotEnum));
                    }
                    if (executions.Count > 0)
                    {
                        return executions;
                    }
                }
            }
            return new List<IExecution>();
        }

        /// <summary>
        /// Turns a pending Moved flag into the actual move. The destination comes from the
        /// AfterIndex flag value, converted to a SlotEnum. If that slot has DisableMoveTo, nothing
        /// is queued and Moved stays set, so the walk goes on to other characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessMoveCharacter(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (character.HasFlag(CharacterFlag.Moved))
                    {
                        var flags = character.GetFlags();
                        int afterIndex = flags[CharacterFlag.AfterIndex];
                        SlotEnum afterSlotEnum = SlotEnumExtMethod.ConvertIndexToSlotEnum(afterIndex);
                        Slot destSlot = duel.Battlefield.GetSlot(afterSlotEnum);
                        if (destSlot.HasFlag(SlotFlag.DisableMoveTo) == false)
                        {
                            // The last argument is true only while the duel has no CombatOccured
                            // flag.
                            List<IExecution> moveExecutions = DuelCalculator.CreateMoveExecutions(duel, slotEnum, afterSlotEnum, !duel.HasFlag(DuelFlag.CombatOccured));
                            executions.AddRange(moveExecutions);
                            // Only Moved is cleared here. ProcessAfterMoveCharacter later queues
                            // RemoveCharacterMoveIndexFlag for characters that still have
                            // AfterIndex.
                            executions.Add(new SetCharacterFlag(character.CardId, CharacterFlag.Moved, false));
                        }
                    }
                    return executions;
                });
        }


        /// <summary>
        /// After a move, MoveCharacter triggers run for any character that still has
        /// AfterIndex, and then its move index flag is removed. Every character that has a
        /// MoveMarkCondition also gains one stack for this move. ProcessAfterMoveCharacterAbility
        /// consumes those stacks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessAfterMoveCharacter(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (character.GetFlags().ContainsKey(CharacterFlag.AfterIndex))
                    {
                        // Re-read by CardId for the controller check, while the trigger itself is
                        // built from the character the walk supplied.
                        Character updatedCharacter = duel.Battlefield.FindCharacter(character.CardId);
                        if (DuelCalculator.IsTriggerUsable(duel, updatedCharacter.Controller))
                        {
                            CreateTriggerExecutions(ref executions, TriggerType.MoveCharacter, duel, character, pno, (triggerData) => { return true; });
                        }
                        executions.Add(new RemoveCharacterMoveIndexFlag(updatedCharacter.CardId));
                        // Every character on the field that has a MoveMarkCondition gets one
                        // stack, not only the mover, once per handled move.
                        List<Slot> slots = duel.Battlefield.GetCharacterSlots();
                        foreach (Slot slot in slots)
                        {
                            Character slotCharacter = slot.GetCharacter();
                            MoveMarkCondition movedCondition = slotCharacter.GetCondition<MoveMarkCondition>();
                            if (movedCondition == null)
                            {
                                continue;
                            }
                            executions.Add(new SetStackConditionValue(movedCondition.SourceCardId, movedCondition.ConditionId, movedCondition.StackCount + 1));
                        }
                    }
                    return executions;
                });

        }

        /// <summary>
        /// Spends the stacks that ProcessAfterMoveCharacter added. An OnCharacterMoved trigger
        /// passes only while the MoveMarkCondition stack is above 0, and each pass queues
        /// StackCount - 1. Example: 2 stacks fire and queue 1, and at 0 nothing fires. The
        /// decrement stays in the list even if the trigger then yields nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessAfterMoveCharacterAbility(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                    {
                        CreateTriggerExecutions(ref executions, TriggerType.OnCharacterMoved, duel, character, pno, (triggerData) =>
                        {
                            MoveMarkCondition moveMarkCondition = character.GetCondition<MoveMarkCondition>();
                            if (moveMarkCondition == null)
                            {
                                return false;
                            }
                            if (moveMarkCondition.StackCount <= 0)
                            {
                                return false;
                            }
                            executions.Add(new SetStackConditionValue(moveMarkCondition.SourceCardId, moveMarkCondition.ConditionId, moveMarkCondition.StackCount - 1));
                            return true;
                        });
                    }
                    return executions;
                });
        }

        /// <summary>
        /// Clears JustSlotEntered on the first flagged character. Every character in the slots
        /// matched from this one then runs ProcessMatched on each of its conditions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessCharacterJustSlotEntered(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (character.HasFlag(CharacterFlag.JustSlotEntered))
                    {
                        executions.Add(new UnsetCharacterFlag(character.CardId, CharacterFlag.JustSlotEntered));
                        HashSet<Slot> matchedSlots = DuelCalculator.GetMatchedSlotsWithEnum(duel, pno, slotEnum, true);
                        if (matchedSlots.Count > 0)
                        {
                            foreach (Slot matchedSlot in matchedSlots)
                            {
                                Character matchedCharacter = matchedSlot.GetCharacter();
                                List<Condition> conditionList = new List<Condition>();
                                conditionList = matchedCharacter.GetConditionList();
                                // Conditions are visited from last to first.
                                for (int i = conditionList.Count - 1; i >= 0; i -= 1)
                                {
                                    executions.AddRange(conditionList[i].ProcessMatched(duel, matchedCharacter.CardId));
                                }
                            }
                        }
                    }
                    return executions;
                });
        }

        /// <summary>
        /// When any slot reports a changed character, queues UnoccupiedMatch if the duel asks for
        /// it and refreshes every EnhanceBySourcePosition area condition. Other area condition
        /// types are left alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessAfterSlotChanged(Duel duel)
        {
            List<IExecution> executions = new List<IExecution>();
            bool needUpdate = false;
            duel.Battlefield.ForEachSlot((slot) =>
            {
                // Using |= inside the lambda asks every slot, not just the slots up to the first
                // change.
                needUpdate |= slot.IsCharacterChanged();
            });

            if (needUpdate)
            {
                if (duel.NeedUnoccupiedStateUpdate)
                {
                    executions.Add(new UnoccupiedMatch());
                }

                duel.Battlefield.ForeachAreaCondition((areaCondition) =>
                {
                    EnhanceBySourcePosition enhanceArea = (areaCondition as EnhanceBySourcePosition);
                    if (enhanceArea != null)
                    {
                        executions.AddRange(enhanceArea.UpdateAreaCondition(duel));
                    }
                });
            }
            return executions;
        }

        /// <summary>
        /// Recomputes which slots each player has matched, whenever the duel asks for it or a slot
        /// changed. Matched characters under Unoccupied control are handed to that player.
        /// Characters owned by Unoccupied in a slot that neither player matched go back to
        /// Unoccupied control. SlotMatch.Create, with both sets, always ends the batch, so the
        /// stage returns work whenever an update is needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessSlotMatch(Duel duel)
        {
            List<IExecution> executions = new List<IExecution>();
            bool needUpdate = duel.NeedMatchStateUpdate;
            duel.Battlefield.ForEachSlot((slot) =>
            {
                needUpdate |= slot.IsCharacterChanged();
            });

            if (needUpdate)
            {
                var p1Matched = new HashSet<SlotEnum>();

                var newlyMatchedSlotSet = DuelCalculator.GetMatchedSlots(duel, PlayerNo.Player1, true, true, true);
                foreach (Slot slot in newlyMatchedSlotSet)
                {
                    Character character = slot.GetCharacter();
                    // Characters in a line attack are left out of the set. If such a character is
                    // owned by Unoccupied, the pass below then queues it back to Unoccupied
                    // control.
                    if (character.HasFlag(CharacterFlag.BattleLineAttack))
                        continue;

                    if (character.Controller == PlayerNo.Unoccupied)
                    {
                        executions.Add(new SetCharacterController(character.CardId, PlayerNo.Player1, true));
                    }
                    p1Matched.Add(slot.SlotEnum);
                }

                var p2Matched = new HashSet<SlotEnum>();
                var p2MatchedSlotSet = DuelCalculator.GetMatchedSlots(duel, PlayerNo.Player2, true, true, true);
                foreach (Slot slot in p2MatchedSlotSet)
                {
                    Character character = slot.GetCharacter();
                    if (character.HasFlag(CharacterFlag.BattleLineAttack))
                        continue;

                    if (slot.GetCharacter().Controller == PlayerNo.Unoccupied)
                    {
                        executions.Add(new SetCharacterController(slot.GetCharacter().CardId, PlayerNo.Player2, true));
                    }
                    p2Matched.Add(slot.SlotEnum);
                }

                // Owner, not Controller, decides who reverts, so a character owned by a player
                // keeps whatever controller it has.
                duel.Battlefield.ForEachCharacter(delegate (Slot slot, Character character)
                {
                    if (character.Owner == PlayerNo.Unoccupied && p1Matched.Contains(slot.SlotEnum) == false && p2Matched.Contains(slot.SlotEnum) == false)
                    {
                        executions.Add(new SetCharacterController(character.CardId, PlayerNo.Unoccupied, true));
                    }
                });
                executions.Add(SlotMatch.Create(duel, p1Matched, p2Matched));
            }
            return executions;
        }

        /// <summary>
        /// Before a line attack, the turn side's characters fire OnBattleLine triggers. A
        /// character that has fired is flagged BattleLineAttack, so it is skipped on later passes
        /// and in slot matching. In a simulation the last action check is skipped and the walk
        /// always runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessBeforeBattleLineAttack(Duel duel_, bool isSimulation = false)
        {
            System.Func<Duel, PlayerNo, SlotEnum, Character, List<IExecution>> func =
      delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
      {
          if (pno != duel.TurnSide)
              return new List<IExecution>();

          // The trigger check comes before the BattleLineAttack flag check. A character that
          // produces no OnBattleLine triggers is not flagged, so it stays eligible on the next
          // pass.
          if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
          {
              if (character.HasFlag(CharacterFlag.BattleLineAttack))
                  return new List<IExecution>();

              List<IExecution> executions = new List<IExecution>();
              CreateTriggerExecutions(ref executions, TriggerType.OnBattleLine, duel, character, pno, (triggerData) => { return true; });
              if(executions.Count > 0)
                  executions.Add(new SetCharacterFlag(character.CardId, CharacterFlag.BattleLineAttack, true));

              return executions;
          }
          return new List<IExecution>();
      };
            // The simulation path runs the walk without checking the last action or whether the
            // attack is usable.
            if (isSimulation)
            {
                return ForEachCharacter(duel_, func);
            }
            PlayerNo turnSide = duel_.TurnSide;
            Player player = duel_.GetPlayer(turnSide);
            LastUsedAction lastUsedAction = player.LastUsedAction;
            // Only a Recruit, Move or TurnSkip last action can start a line attack, and only if
            // DuelCalculator allows it for the turn side. A null last action means no attack.
            if (lastUsedAction != null)
            {
                bool doBattleLineAttack = false;
                switch (lastUsedAction.ActionType)
                {
                    case LastUsedActionType.Recruit:
                    case LastUsedActionType.Move:
                    case LastUsedActionType.TurnSkip:
                        doBattleLineAttack = DuelCalculator.IsBattleLineAttackUsable(duel_, turnSide);
                        break;
                }
                if (doBattleLineAttack)
                {
                    return ForEachCharacter(duel_, func);
                }
            }
            return new List<IExecution>();
        }

        /// <summary>
        /// Gives the defending side's characters their BeforeBattleLineAttacked triggers under the same last
        /// action rule. This stage has no flag to stop a trigger firing again; it stops being
        /// reached once ProcessBattleLineAttack clears the last action.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessBeforeBattleLineAttacked(Duel duel_)
        {
            System.Func<Duel, PlayerNo, SlotEnum, Character, List<IExecution>> func =
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    if (duel.TurnSide == pno)
                        return new List<IExecution>();

                    if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                    {
                        List<IExecution> executions = new List<IExecution>();
                        CreateTriggerExecutions(ref executions, TriggerType.BeforeBattleLineAttacked, duel, character, pno, (triggerData) => { return true; });
                        return executions;
                    }
                    return new List<IExecution>();
                };
            PlayerNo turnSide = duel_.TurnSide;
            Player player = duel_.GetPlayer(turnSide);
            LastUsedAction lastUsedAction = player.LastUsedAction;
            if (lastUsedAction != null)
            {
                bool doBattleLineAttack = false;
                switch (lastUsedAction.ActionType)
                {
                    case LastUsedActionType.Recruit:
                    case LastUsedActionType.Move:
                    case LastUsedActionType.TurnSkip:
                        doBattleLineAttack = DuelCalculator.IsBattleLineAttackUsable(duel_, turnSide);
                        break;
                }
                if (doBattleLineAttack)
                {
                    return ForEachCharacter(duel_, func);
                }
            }
            return new List<IExecution>();
        }

        /// <summary>
        /// Consumes the turn player's last action. ClearLastUsedAction is queued whenever a last
        /// action exists, so this stage returns work even when no attack follows, and after it runs
        /// the before-attack stages find no last action. If the action allows an attack, the attack
        /// executions follow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessBattleLineAttack(Duel duel)
        {
            List<IExecution> executions = new List<IExecution>();
            PlayerNo turnSide = duel.TurnSide;
            Player player = duel.GetPlayer(turnSide);
            LastUsedAction lastUsedAction = player.LastUsedAction;

            if (lastUsedAction != null)
            {
                executions.Add(new ClearLastUsedAction(turnSide));
                bool doBattleLineAttack = false;
                switch (lastUsedAction.ActionType)
                {
                    case LastUsedActionType.Recruit:
                    case LastUsedActionType.Move:
                    case LastUsedActionType.TurnSkip:
                        doBattleLineAttack = DuelCalculator.IsBattleLineAttackUsable(duel, turnSide);
                        break;
                }

                if (doBattleLineAttack)
                {
                    // In a campaign stage a balance-life flag is also set, chosen by whether the
                    // turn side is this duel's own player.
                    if (duel.DuelType == DuelParameter.DuelType.CampaignStage)
                    {
                        executions.Add(new SetDuelFlag(duel.MyPlayerNo == turnSide ? DuelFlag.UsedBalanceLifeForStagePlayer : DuelFlag.UsedBalanceLifeForStageOpponent, true));
                    }
                    executions.AddRange(DuelCalculator.CreateBattleLineAttackExecutions(duel, turnSide));
                }
            }

            return executions;
        }

        /// <summary>
        /// After the attack, each attacking character that has not been handled gets
        /// ChargeAfterBattleLineAttack, and its AfterBattleLineAttack triggers run. The flag marks it as
        /// handled, so each character fires once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessAfterBattleLineAttack(Duel duel_)
        {
            // Only the turn side's characters pass the first check, so the side-first walk just
            // fixes the order of that side's slots.
            return ForEachCharacterSideFirst(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    if (duel.TurnSide != pno)
                        return new List<IExecution>();

                    List<IExecution> executions = new List<IExecution>();
                    if (character.HasFlag(CharacterFlag.BattleLineAttack) && !character.HasFlag(CharacterFlag.ChargeAfterBattleLineAttack))
                    {
                        // BattleLine공격이 끝난 캐릭터 중 chageAfterBagBang을 처리하지 않은 캐릭터에 대해 처리.
                        executions.Add(new SetCharacterFlag(character.CardId, (CharacterFlag.ChargeAfterBattleLineAttack), true));
                        if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                        {
                            CreateTriggerExecutions(ref executions, TriggerType.AfterBattleLineAttack, duel, character, pno, (triggerData) => { return true; });
                        }
                    }

                    return executions;
                });
        }

        /// <summary>
        /// AfterBattleLineAttacked triggers are given to the defending side. Nothing is flagged, so this
        /// depends on the exhaust stage that follows to move the flow on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessAfterBattleLineAttacked(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    if (duel.TurnSide == pno)
                        return new List<IExecution>();

                    if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                    {
                        List<IExecution> executions = new List<IExecution>();
                        CreateTriggerExecutions(ref executions, TriggerType.AfterBattleLineAttacked, duel, character, pno, (triggerData) => { return true; });
                        return executions;
                    }
                    return new List<IExecution>();
                });
        }

        /// <summary>
        /// Ends the line attack for the turn side. Every character flagged
        /// ChargeAfterBattleLineAttack loses that flag and BattleLineAttack, and is exhausted
        /// unless DisableBattleLineExhaust is set. Nothing is returned if no character carries the
        /// flag. Otherwise it then queues PostBattlelineAttack and sets the player flags that the
        /// two leader stages after it look for.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessExhaustAfterBattleLineAttack(Duel duel)
        {
            List<IExecution> executions = new List<IExecution>();

            // Ids are collected first, so every flagged character is handled in one batch rather
            // than one per call.
            List<Slot> slots = duel.Battlefield.GetCharacterSlots(duel.TurnSide);
            List<int> cardIds = new List<int>();
            foreach (Slot slot in slots)
            {
                Character character = slot.GetCharacter();
                if (character.HasFlag(CharacterFlag.ChargeAfterBattleLineAttack))
                {
                    cardIds.Add(character.CardId);
                }
            }
            if (cardIds.Count <= 0)
                return executions;

            foreach (int id in cardIds)
            {
                List<IExecution> localExecutions = new List<IExecution>();
                localExecutions.Add(new SetCharacterFlag(id, CharacterFlag.ChargeAfterBattleLineAttack, false));
                localExecutions.Add(new SetCharacterFlag(id, CharacterFlag.BattleLineAttack, false));

                if(!duel.HasFlag(DuelFlag.DisableBattleLineExhaust))
                    localExecutions.AddRange(DuelCalculator.CreateExhaustCondition(duel, id));

                executions.AddRange(localExecutions);
            }
            executions.Add(new PostBattlelineAttack(duel.TurnSide));
            PlayerNo turnSide = duel.TurnSide;
            // ProcessLeaderAfterBattleLineAttack checks the turn player's flag, and
            // ProcessLeaderAfterBattleLineAttacked checks the opponent's.
            executions.Add(new SetPlayerFlag(turnSide, PlayerFlag.ProcessLeaderAfterBattleLineAttack, -1));
            PlayerNo oppositePno = turnSide.GetOppositePlayerNo();
            executions.Add(new SetPlayerFlag(oppositePno, PlayerFlag.ProcessLeaderAfterBattleLineAttacked, -1));
            return executions;
        }

        /// <summary>
        /// For a player carrying the flag, fires the leader skill if the leader reports the named
        /// skill usable. The flag is cleared either way, so this runs once per attack.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessLeaderAfterBattleLineAttack(Duel duel_)
        {
            return ForEachLeader(duel_,
                delegate (Duel duel, PlayerNo pno)
                {
                    List<IExecution> executions = new List<IExecution>();
                    Player player = duel.GetPlayer(pno);
                    if (player.HasFlag(PlayerFlag.ProcessLeaderAfterBattleLineAttack))
                    {
                        Leader leader = duel.GetLeader(pno);
                        if (leader.CheckLeaderSkillUsable("CaptainGalleniaCarolDanvers"))
                        {
                            executions.AddRange(ProcessLeaderSkill(duel, pno, leader));
                        }
                        executions.Add(new UnsetPlayerFlag(pno, PlayerFlag.ProcessLeaderAfterBattleLineAttack));
                    }
                    return executions;
                });
        }


        /// <summary>
        /// Only clears the defending player's flag. No skill is fired here, but the stage still
        /// returns work once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessLeaderAfterBattleLineAttacked(Duel duel_)
        {
            return ForEachLeader(duel_,
                delegate (Duel duel, PlayerNo pno)
                {
                    List<IExecution> executions = new List<IExecution>();
                    Player player = duel.GetPlayer(pno);
                    if (player.HasFlag(PlayerFlag.ProcessLeaderAfterBattleLineAttacked))
                    {
                        executions.Add(new UnsetPlayerFlag(pno, PlayerFlag.ProcessLeaderAfterBattleLineAttacked));
                    }
                    return executions;
                });
        }

        /// <summary>
        /// Handles characters controlled by the turn side during EveryTurnTriggerPhase. The first
        /// ProcessTurnCondition on the character records the last turn it acted. If that is before
        /// the current turn, the record moves to this turn and the OnTurnStart triggers may fire.
        /// Example: ProcessTurn 3 on turn 4 fires and queues 4; on the next call 4 is not below 4,
        /// so nothing fires. A character without that condition never fires OnTurnStart triggers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessTurnStart(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    // Controller, not the slot side pno, decides whether it is this character's
                    // turn.
                    if (((duel.TurnSide == character.Controller) == true) && duel.Phase == Phase.EveryTurnTriggerPhase)
                    {
                        ProcessTurnCondition processTurnCondition = null;
                        List<Condition> conditions = character.GetConditionList();
                        foreach (Condition condition in conditions)
                        {
                            ProcessTurnCondition tempCondition = condition as ProcessTurnCondition;
                            if (tempCondition != null)
                            {
                                processTurnCondition = tempCondition;
                                break;
                            }
                        }
                        if (processTurnCondition != null && processTurnCondition.ProcessTurn < duel.Turn)
                        {
                            // The record update is queued before the predicate runs, but the
                            // predicate reads the unchanged live ProcessTurn, so both agree within
                            // one call.
                            executions.Add(new SetConditionProcessTurn(character.CardId, processTurnCondition.ConditionId, duel.Turn));
                        }
                        if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                        {
                            CreateTriggerExecutions(ref executions, TriggerType.OnTurnStart, duel, character, pno, (triggerData) =>
                            {
                                return processTurnCondition != null && processTurnCondition.ProcessTurn < duel.Turn;
                            });
                        }
                    }
                    return executions;
                });
        }

        /// <summary>
        /// Fires a leader's LeaderSkill triggers when IsLeaderSkillUsable holds, looking them up by
        /// GetLeaderNameForLeaderSkill. Each trigger that yields work adds its own presentation and
        /// TriggerExecution, so the batch alternates header and trigger, and -1 is passed where a
        /// card id goes. Callers may supply the targets; otherwise they are computed from the first
        /// LeaderSkill trigger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessLeaderSkill(Duel duel, PlayerNo playerNo, Leader leader, List<TargetInfo> targets = null)
        {
            List<IExecution> executions = new List<IExecution>();
            if (leader.IsLeaderSkillUsable)
            {
                string leaderName = leader.GetLeaderNameForLeaderSkill();
                List<TriggerData> triggerDatas = duel.TriggerTable.GetTriggerDatas(leaderName);
                if (triggerDatas != null)
                {
                    foreach (TriggerData triggerData in triggerDatas)
                    {
                        if (triggerData.Trigger == TriggerType.LeaderSkill)
                        {
                            Dictionary<string, string> param = triggerData.Parameters[1];
                            // Because targets is assigned here, a later LeaderSkill trigger of the
                            // same leader reuses the first trigger's targets instead of computing
                            // its own.
                            targets = targets ?? Targetting.GetTargets(duel, playerNo, null, triggerData.TargettingData, param);

                            List<IExecution> triggerExecutions = ProcessLeaderTriggerAction(duel, triggerData, targets, playerNo, leaderName);
                            if (triggerExecutions.Count > 0)
                            {
                                Dictionary<int, SlotEnum> info = GatherSlotInfo(duel);
                                executions.Add(new PresentationTriggerExecution(leader.Name, TriggerType.LeaderSkill));
                                executions.Add(new TriggerExecution(-1, leader.Name, triggerData.Trigger, triggerData.Action, targets, info, triggerExecutions, playerNo, true));
                            }
                        }
                    }
                }
            }
            return executions;
        }

        /// <summary>
        /// For the first character flagged ProcessMyLeaderAbility, clears the flag. Depending on
        /// which named leader skill is usable, it then fires the leader skill at that character's
        /// slot. With the first named skill this happens only for a zero-cost character; when that
        /// skill is usable but the cost is not zero, the second branch is not tried.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessMyLeaderAbility(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (character.HasFlag(CharacterFlag.ProcessMyLeaderAbility))
                    {
                        executions.Add(new UnsetCharacterFlag(character.CardId, CharacterFlag.ProcessMyLeaderAbility));
                        Leader leader = duel.GetLeader(pno);
                        if (leader.CheckLeaderSkillUsable("BlackWidowNatashaAlianovaRomanova"))
                        {
                            if (character.CardCost == 0)
                            {
                                Slot slot = duel.Battlefield.FindSlot(character.CardId);
                                List<TargetInfo> targetInfos = new List<TargetInfo>()
                                {
                                    TargetInfo.ConvertSlotToTargetInfo(slot)
                                };
                                // The leader skill is given this slot as its target, so it does
                                // not compute targets of its own.
                                executions.AddRange(ProcessLeaderSkill(duel, pno, leader, targetInfos));
                            }
                        }
                        else if (leader.CheckLeaderSkillUsable("VenomEdwardBrock"))
                        {
                            Slot slot = duel.Battlefield.FindSlot(character.CardId);
                            List<TargetInfo> targetInfos = new List<TargetInfo>()
                            {
                                TargetInfo.ConvertSlotToTargetInfo(slot)
                            };
                            executions.AddRange(ProcessLeaderSkill(duel, pno, leader, targetInfos));
                        }
                    }
                    return executions;
                });
        }

        /// <summary>
        /// Only clears the flag; no leader skill is fired for the opponent here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessOpponentLeaderAbility(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (character.HasFlag(CharacterFlag.ProcessOpponentLeaderAbility))
                    {
                        executions.Add(new UnsetCharacterFlag(character.CardId, CharacterFlag.ProcessOpponentLeaderAbility));
                    }
                    return executions;
                });
        }

        /// <summary>
        /// Fires AfterRecruit triggers once per character, using the first
        /// ProcessAfterRecruitCondition. When its AblityProcessed is false, it is marked true and
        /// the triggers are built. The mark is queued even if no trigger yields work. If the
        /// controller's triggers are blocked the condition is left unmarked, so the character is
        /// checked again on later calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessAfterRecruit(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                    {
                        ProcessAfterRecruitCondition processAfterRecruitCondition = null;
                        List<Condition> conditions = character.GetConditionList();
                        foreach (Condition condition in conditions)
                        {
                            // Each iteration overwrites the variable with the cast result and
                            // breaks on the first match, so after the loop it holds either that
                            // match or null.
                            processAfterRecruitCondition = (condition as ProcessAfterRecruitCondition);
                            if (processAfterRecruitCondition != null)
                            {
                                break;
                            }
                        }
                        if (processAfterRecruitCondition != null && processAfterRecruitCondition.AblityProcessed == false)
                        {
                            executions.Add(new SetAfterRecruitConditionValue(character.CardId, processAfterRecruitCondition.ConditionId, true));
                            CreateTriggerExecutions(ref executions, TriggerType.AfterRecruit, duel, character, pno, (triggerData) => { return true; });
                        }
                    }
                    return executions;
                });
        }

        /// <summary>
        /// Fires DiscardCard triggers once per discard counted on the chosen side. It counts the
        /// same way ProcessAfterKnockout does, but with the DiscardCard player flag and a
        /// DiscardMarkCondition. Example: Target My with 2 discards and a StackCount of 2 gives no
        /// trigger; a third discard lets one fire and queues 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessCharacterAbilityAfterDiscardCard(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> copiedExecutions = new List<IExecution>();
                    if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                    {
                        CreateTriggerExecutions(ref copiedExecutions, TriggerType.DiscardCard, duel, character, pno,
                            (triggerData) =>
                            {
                                DiscardMarkCondition discardCondition = null;
                                if ((discardCondition = character.GetCondition<DiscardMarkCondition>()) != null)
                                {
                                    string target = discardCondition.Target;
                                    int target_count = 0;
                                    if (target != null)
                                    {
                                        // A null or any other Target leaves the count at 0.
                                        if (target == "My")
                                        {
                                            var player = duel.GetPlayer(character.Controller);
                                            target_count = player.GetFlagCount(PlayerFlag.DiscardCard);
                                        }
                                        else if (target == "Opponent")
                                        {
                                            var player = duel.GetPlayer(character.Controller.GetOppositePlayerNo());
                                            target_count = player.GetFlagCount(PlayerFlag.DiscardCard);
                                        }
                                        else if (target == "Both")
                                        {
                                            var my = duel.GetPlayer(character.Controller);
                                            var opponent = duel.GetPlayer(character.Controller.GetOppositePlayerNo());
                                            target_count = my.GetFlagCount(PlayerFlag.DiscardCard) + opponent.GetFlagCount(PlayerFlag.DiscardCard);
                                        }
                                    }
                                    if (discardCondition.StackCount >= target_count)
                                    {
                                        return false;
                                    }
                                    copiedExecutions.Add(new SetStackConditionValue(discardCondition.SourceCardId, discardCondition.ConditionId, discardCondition.StackCount + 1));
                                    return true;
                                }
                                return false;
                            });
                    }
                    return copiedExecutions;
                });
        }

        /// <summary>
        /// For a player marked MarkAfterMovedLeaderSkill, fires the leader skill when the named one
        /// is usable, then resets the mark either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessLeaderSkillAfterCharacterMove(Duel duel_)
        {
            return ForEachLeader(duel_,
                delegate (Duel duel, PlayerNo pno)
                {
                    List<IExecution> executions = new List<IExecution>();
                    Player player = duel.GetPlayer(pno);
                    if (player.HasFlag(PlayerFlag.MarkAfterMovedLeaderSkill))
                    {
                        Leader leader = duel.GetLeader(pno);
                        if (leader.CheckLeaderSkillUsable("ThorThorOdinson"))
                        {
                            executions.AddRange(ProcessLeaderSkill(duel, pno, leader));
                        }
                        executions.Add(new ResetPlayerFlag(pno, PlayerFlag.MarkAfterMovedLeaderSkill));
                    }
                    return executions;
                });
        }


        /// <summary>
        /// Handles the first slot, in dictionary order, that carries ReserveLockSlot or Recruited.
        /// A reserved lock is cleared and turned into a real lock, with -1 passed as the source id;
        /// a Recruited flag is just cleared. On a slot carrying both, only the reservation is
        /// handled in this call, and its Recruited flag is cleared on a later call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessSlotFlag(Duel duel)
        {
            EnumDictionary<SlotEnum, Slot> slots = duel.Battlefield.GetSlots();
            foreach (Slot slot in slots.Values)
            {
                List<IExecution> executions = new List<IExecution>();
                if (slot.HasFlag(SlotFlag.ReserveLockSlot) == true)
                {
                    executions.Add(new SetSlotFlag(slot.SlotEnum, SlotFlag.ReserveLockSlot, false));
                    executions.AddRange(DuelCalculator.CreateLockSlotExecution(duel, -1, slot.SlotEnum));
                }
                else if (slot.HasFlag(SlotFlag.Recruited) == true)
                {
                    executions.Add(new SetSlotFlag(slot.SlotEnum, SlotFlag.Recruited, false));
                }

                if (executions.Count > 0)
                {
                    return executions;
                }
            }
            return new List<IExecution>();
        }

        /// <summary>
        /// For a player carrying RecentUsedCardCost, fires the leader skill when the named one is
        /// usable, and resets the flag either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessLeaderSkillAfterUseCard(Duel duel_)
        {
            return ForEachLeader(duel_,
                delegate (Duel duel, PlayerNo pno)
                {
                    List<IExecution> executions = new List<IExecution>();
                    Player player = duel.GetPlayer(pno);
                    if (player.HasFlag(PlayerFlag.RecentUsedCardCost))
                    {
                        Leader leader = duel.GetLeader(pno);
                        if (leader.CheckLeaderSkillUsable("StarLordPeterQuill"))
                        {
                            executions.AddRange(ProcessLeaderSkill(duel, pno, leader));
                        }
                        executions.Add(new ResetPlayerFlag(pno, PlayerFlag.RecentUsedCardCost));
                    }
                    return executions;
                });

        }


        /// <summary>
        /// Fires AfterEnhanced triggers for the first character whose EnhanceMarkAreaCondition,
        /// sourced by that character, holds targets. The condition supplies both the target list
        /// and setup executions of its own, and those are added even if the trigger then yields
        /// nothing. Unlike CreateTriggerExecutions, HasBattleLog is always true here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessAfterCharacterEnhance(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                    {
                        string name = character.Name;
                        List<TriggerData> triggers = duel.TriggerTable.GetTriggerDatas(name);
                        if (triggers != null && character.IsTriggerUsable())
                        {
                            List<IExecution> copiedExecutions = new List<IExecution>();
                            foreach (TriggerData trigger in triggers)
                            {
                                if (trigger.Trigger == TriggerType.AfterEnhanced)
                                {
                                    // Area conditions are looked up by source CardId, so these are
                                    // the conditions this character placed, wherever they act.
                                    List<AreaCondition> areaConditions = duel.Battlefield.FindAreaConditionsBySourceId(character.CardId);
                                    EnhanceMarkAreaCondition enhanceMarkAreaCondition = null;
                                    // The loop has no break, so with several matching area
                                    // conditions the last one found is used.
                                    foreach (AreaCondition condition in areaConditions)
                                    {
                                        EnhanceMarkAreaCondition tempCondition = condition as EnhanceMarkAreaCondition;
                                        if (tempCondition != null)
                                        {
                                            enhanceMarkAreaCondition = tempCondition;
                                        }
                                    }
                                    if (enhanceMarkAreaCondition == null)
                                    {
                                        continue;
                                    }
                                    else if (enhanceMarkAreaCondition.TargetIdList.Count <= 0)
                                    {
                                        continue;
                                    }
                                    List<TargetInfo> targets;
                                    // CreateTargetInfo's executions land in the batch before the
                                    // trigger executions, and the presentation header is inserted
                                    // ahead of them.
                                    executions.AddRange(enhanceMarkAreaCondition.CreateTargetInfo(duel, out targets));
                                    List<IExecution> triggerExecutions = TriggerProcessor.ProcessTriggerAction(duel, trigger, targets, pno, name, character.CardId);
                                    if (triggerExecutions.Count > 0)
                                    {
                                        Dictionary<int, SlotEnum> info = GatherSlotInfo(duel);
                                        copiedExecutions.Add(new TriggerExecution(character.CardId, character.Name, trigger.Trigger, trigger.Action, targets, info, triggerExecutions, pno, true));
                                    }
                                }
                            }
                            if (!copiedExecutions.IsEmpty())
                            {
                                executions.Insert(0, new PresentationTriggerExecution(name, TriggerType.AfterEnhanced));
                                executions.AddRange(copiedExecutions);
                            }
                        }
                    }
                    return executions;
                });
        }

        /// <summary>
        /// Fires ProcessTransform triggers once after a transform. The JustTransform flag is cleared
        /// even if triggers are blocked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IExecution> ProcessTransform(Duel duel_)
        {
            return ForEachCharacter(duel_,
                delegate (Duel duel, PlayerNo pno, SlotEnum slotEnum, Character character)
                {
                    List<IExecution> executions = new List<IExecution>();
                    if (character.HasFlag(CharacterFlag.JustTransform))
                    {
                        executions.Add(new UnsetCharacterFlag(character.CardId, CharacterFlag.JustTransform));
                        if (DuelCalculator.IsTriggerUsable(duel, character.Controller))
                        {
                            CreateTriggerExecutions(ref executions, TriggerType.ProcessTransform, duel, character, pno, (trigger) => { return true; });
                        }
                    }
                    return executions;
                });
        }

        /// <summary>
        /// Public entry point that returns the next batch of work, or an empty list when no stage
        /// has any. Stages are tried in this fixed order and the first non-empty result is
        /// returned. Combat results and knockouts are therefore settled before movement, event
        /// cards, recruits and the line attack.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> ProcessTrigger(Duel duel)
        {
            List<IExecution> executions = new List<IExecution>();
            // The end-of-duel check is skipped while DisableEndDuel or DisableLeaderKO is set.
            if (!duel.Flags.Contains(DuelFlag.DisableEndDuel) && !duel.Flags.Contains(DuelFlag.DisableLeaderKO))
            {
                Player turnPlayer = duel.GetPlayer(duel.TurnSide);
                Player opponentPlayer = duel.GetPlayer(duel.TurnSide.GetOppositePlayerNo());
                if (turnPlayer.HP <= 0 || opponentPlayer.HP <= 0)
                {
                    // The winner is the opponent if its HP is still above 0, otherwise the turn
                    // player. Example: turn player at 0 and opponent at 5 gives the opponent;
                    // opponent at 0 with the turn player at 3, or both at 0, gives the turn
                    // player.
                    PlayerNo winner = ((opponentPlayer.HP > 0) ? opponentPlayer.PlayerNo : turnPlayer.PlayerNo);
                    executions.Add(new FinalBlow(winner));
                    // The end time is taken from the system clock in UTC, and the two flags say
                    // the duel neither quits nor ends by timeout.
                    executions.Add(new EndDuel(winner, DateTime.UtcNow, hasToQuit: false, endByTimeout: false));
                    return executions;
                }
            }
            // Combat results come first, using the side-first walk; the rest of the chain runs
            // only when every earlier stage is empty.
            executions = ProcessEndCombat(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessAttacked(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessAfterSlotChanged(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            // Knockout removal waits until combat results, attacked triggers and slot-change
            // updates return nothing, so those stages read the character before it leaves.
            executions = ProcessKnockout(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessAfterKnockout(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessAfterCharacterEnhance(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessMoveCharacter(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessSlotMatch(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessSlotCondition(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessCharacterJustSlotEntered(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessLeaderSkillAfterCharacterMove(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessAfterMoveCharacter(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessAfterMoveCharacterAbility(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessLeaderSkillAfterUseCard(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            // The three event card stages run in order: reactions, then resolution, then condition
            // reset.
            executions = ProcessBeforeUseEventCard(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessUseEventCard(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessAfterUseEventCard(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessMyLeaderAbility(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessOpponentLeaderAbility(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessCharacterAbility(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessEtb(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessTransform(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessAfterRecruit(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessUseTriggerEventCard(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessCharacterAbilityAfterDiscardCard(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessSlotFlag(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessTurnStart(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            // The line-attack stages close the chain, in the order before, attack, after, exhaust,
            // then the leader follow-ups.
            executions = ProcessBeforeBattleLineAttack(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessBeforeBattleLineAttacked(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessBattleLineAttack(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessAfterBattleLineAttack(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessAfterBattleLineAttacked(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessExhaustAfterBattleLineAttack(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessLeaderAfterBattleLineAttack(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            executions = ProcessLeaderAfterBattleLineAttacked(duel);
            if (executions.Count > 0)
            {
                return executions;
            }
            // Every stage came back empty, and the last stage's empty list is returned.
            return executions;
        }
    }
}
