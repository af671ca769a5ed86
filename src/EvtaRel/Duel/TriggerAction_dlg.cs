/*
 * Helpers for TriggerAction that turn a TargetInfo into IExecution steps and append them to a
 * caller-supplied list. TargetSlots resolves the target to at most one battlefield slot, and each
 * helper works over that slot. Most helpers only queue steps. ProcessGenerateToken also runs its
 * steps on the simulated duel at once. Recruit draws random character cards from a library and
 * places them into the target slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel {
    public static partial class TriggerAction {
        // The slot a target stands on (none for a leader target).
        private static List<Slot> TargetSlots(Duel duel, TargetInfo targetInfo) => targetInfo.SlotEnum.HasValue ? new List<Slot> { duel.Battlefield.GetSlot(targetInfo.SlotEnum.Value) } : new List<Slot>();

        private static void ProcessRemoveSlotCondition(Duel duel, TargetInfo targetInfo, List<IExecution> executions, int conditionId) {
            // The ToList call iterates a separate list, so the slot's own condition collection is
            // not walked while removal steps are built; removal itself only happens when the
            // queued executions run.
            TargetSlots(duel, targetInfo).ForEach(targetSlot => {
                targetSlot.SlotConditions.ToList()
                    .ForEach(slotCondition => {
                        // Only lock conditions are removed; every other kind of slot condition on
                        // the slot is left in place.
                        if (slotCondition is LockSlotCondition) {
                            List<IExecution> removeEffectExecutions = SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, targetSlot.SlotEnum, slotCondition.ConditionId);
                            executions.AddRange(removeEffectExecutions);
                        }
                    });
            });
        }

        private static void ProcessRemoveConditionParent(Duel duel, TargetInfo targetInfo, List<IExecution> executions, int conditionId) {
            SlotEnum? startSlotEnum = null;
            TargetSlots(duel, targetInfo).ForEach(slot => {
                // A slot matches only if it holds a resource whose condition id equals
                // conditionId; the return leaves just the lambda for that slot.
                if (slot.HasResource()) {
                    CosmicCubeCondition resourceCondition = slot.GetResourceCondition();
                    if (resourceCondition.ConditionId == conditionId) {
                        startSlotEnum = slot.SlotEnum;
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Picks a random character card from targetPlayerNo's library in the simulated duel and a
        /// random target slot, recruiting one card per slot until cards or slots run out.
        /// </summary>
        private static void Recruit(Duel duel, Duel simulated, PlayerNo playerNo, TargetInfo targetInfo, List<IExecution> executions, PlayerNo targetPlayerNo) {
            System.Action<SlotEnum, int> recruitAction = (slotEnum, cardId) => {
                executions.Add(new RecruitCharacterScript(slotEnum, cardId, false, WaveOrder.None));
                // Used-action and action-log entries are queued only when the acting player holds
                // the turn in the simulated duel.
                if (playerNo == simulated.TurnSide) {
                    LastUsedAction lastAction = new LastUsedAction(LastUsedActionType.Recruit, cardId);
                    executions.Add(new AddUsedAction(playerNo, lastAction));

                    RecruitActionLog actionLog = new RecruitActionLog(duel.Turn, cardId, slotEnum);
                    executions.Add(new AddActionLog(playerNo, actionLog));
                }
                // These three flags are cleared for every recruited card, whichever side holds the
                // turn.
                executions.Add(new UnsetCharacterFlag(cardId, CharacterFlag.JustEntered));
                executions.Add(new UnsetCharacterFlag(cardId, CharacterFlag.ProcessMyLeaderAbility));
                executions.Add(new UnsetCharacterFlag(cardId, CharacterFlag.ProcessOpponentLeaderAbility));
            };

            // Card types are looked up through the simulated duel's CardFactory; non-character
            // cards in the library are skipped.
            Func<PlayerNo, List<int>> getCharacterCardIdList = libraryOwnerNo => {
                List<int> idList = new List<int>();
                Player player = simulated.GetPlayer(libraryOwnerNo);
                Library library = player.GetLibrary();
                var cardList = library.GetCardList();
                foreach (var cardDesc in cardList) {
                    CardData cardData = simulated.CardFactory.GetCardData(cardDesc);
                    if (cardData.cardType.IsCharacterCard()) {
                        idList.Add(cardDesc.CardId);
                    }

                }
                return idList;
            };

            // Removing the chosen slot and card means neither can be picked twice; the count rises
            // only when a recruit actually happened.
            Func<List<int>, List<Slot>, int, int> recruitRandomCharacter = (idList, slotList, remainCount) => {
                if (idList.Count > 0 && slotList.Count > 0) {
                    int randomIndex = RANDOM.Next(0, idList.Count);
                    int cardId = idList[randomIndex];
                    randomIndex = RANDOM.Next(0, slotList.Count);
                    var slot = slotList[randomIndex];
                    slotList.Remove(slot);
                    idList.Remove(cardId);

                    recruitAction(slot.SlotEnum, cardId);
                    remainCount++;
                }
                return remainCount;
            };

            List<int> characterIdList = getCharacterCardIdList(targetPlayerNo);
            List<Slot> targetSlotList = TargetSlots(duel, targetInfo);
            int recruitedCount = 0;
            // The bound calls TargetSlots again, so it does not shrink as targetSlotList does.
            // With one target slot and three library characters, one random character is
            // recruited. A leader target gives zero iterations.
            for (int i = 0; i < TargetSlots(duel, targetInfo).Count; i++) {
                recruitedCount = recruitRandomCharacter(characterIdList, targetSlotList, recruitedCount);
            }
        }

        private static void ProcessRemoveTrigger(Duel duel, TargetInfo targetInfo, List<IExecution> executions, int targetId) {
            // Every Condition on the target slot reacts to targetId, while area conditions below
            // react only if their source card is targetId.
            foreach (var targetSlot in TargetSlots(duel, targetInfo)) {
                targetSlot.SlotConditions.OfType<Condition>().ToList().ForEach(condition => {
                    executions.AddRange(condition.ProcessRemoveTriggerCondition(duel, targetId));
                });
            }
            duel.Battlefield.AreaConditions.ForEach(areaCondition => {
                if (areaCondition.SourceCardId == targetId) {
                    executions.AddRange(areaCondition.ProcessRemoveTriggerCondition(duel));
                }
            });
        }

        private static void ProcessGenerateToken(Duel duel, Duel simulated, TargetInfo targetInfo, List<IExecution> executions, string tokenCardName, int attack, int hp, int sourceId) {
            // The token's controller and level are taken from the source character found on the
            // battlefield.
            var sourceCharacter = duel.Battlefield.FindCharacter(sourceId);
            List<IExecution> generateExecutions = TriggerHelper.RecruitTokenCharacters(simulated, sourceCharacter.Controller, targetInfo, tokenCardName, attack, hp, sourceCharacter.Level, true);
            // Running the steps on the simulated duel right away lets later trigger processing see
            // the tokens; the same steps are still appended for the caller.
            foreach (var execution in generateExecutions) {
                execution.Execute(simulated);
            }
            executions.AddRange(generateExecutions);
        }

        private static void ProcessSplit(Duel simulated, TargetInfo targetInfo, List<IExecution> executions, int sourceId) {
            // Empty slots are skipped. Each character gets a fresh condition id, registered before
            // the split condition that carries it.
            TargetSlots(simulated, targetInfo).Where(slot => slot.GetCharacter() != null).Select(slot => slot.GetCharacter()).ToList().ForEach(targetCharacter => {
                int nextConditionId = simulated.GetNextConditionId();
                executions.Add(new RegisterConditionId(nextConditionId));
                SplitCondition splitCondition = new SplitCondition(sourceId, nextConditionId);
                executions.AddRange(ConditionFactory.CreateSetConditionExecution(simulated, targetCharacter.CardId, splitCondition));
            });
        }
    }
}
