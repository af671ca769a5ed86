using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Action;
using UnityEngine;
using EngineAI = EvtaRel.Duel.AI.AICalculator;

namespace ZenviRen.DuelScene
{
    public partial class AIBrain
    {
        private readonly EvtaRel.Duel.Duel duel;
        private readonly PlayerNo playerNo;
        private readonly AIPlayer aiPlayer;
        private List<IDuelAction> availableActions;
        private List<AIActionScorePair> actionScorePairs;

        public IDuelAction SelectedAction { get; private set; }

        /// <summary>
        /// The constructor that AIModule calls. availableActions are the seat's actions in this
        /// engine (each hand card on each slot, an event card also without a target, each move, the all-out attack);
        /// ChooseBestAction keeps those that validate.
        /// </summary>
        public AIBrain(EvtaRel.Duel.Duel duel, PlayerNo playerNo, AIPlayer aiPlayer)
        {
            this.duel = duel;
            this.playerNo = playerNo;
            this.aiPlayer = aiPlayer;
            availableActions = new List<IDuelAction> { new AllOutAttackAction(playerNo) };
            actionScorePairs = new List<AIActionScorePair>();
            foreach (var card in duel.GetPlayer(playerNo).GetHand().GetCardList())
            {
                var eventCard = duel.CardFactory.GetCardData(card).cardType == CardType.EventCard;
                foreach (var slotEnum in EvtaRel.Duel.Battlefield.GetSlotEnumList())
                    availableActions.Add(eventCard ? new DuelActionUseActionCard(playerNo, card.CardId, slotEnum) : new DuelActionRecruitCharacter(playerNo, card.CardId, slotEnum));
                if (eventCard) availableActions.Add(new DuelActionUseActionCard(playerNo, card.CardId, null));
            }
            foreach (var slot in duel.Battlefield.GetCharacterSlots(playerNo))
                foreach (var slotEnum in EvtaRel.Duel.Battlefield.GetSlotEnumList())
                    availableActions.Add(new DuelActionMoveCharacter(playerNo, slot.SlotEnum, slotEnum));
        }

#if AIBRAIN_OTHER_MODEL // Left out: scores recruits into the player's own Hand.B slots (duel.player[..].slot, slot.hand/card, uniqueCode), DuelActionCounterBoneDragon, CharacterType, CardType.TacticCard, recruit prices and AI mode commands: another duel model that this engine does not hold.
        /// <summary>
        /// Scores recruiting each hand card into each Hand.B slot. It clears earlier scores first
        /// and yields after each scored candidate so the work spreads over frames.
        /// </summary>
        IEnumerator BuildCardActionList()
        {

            actionScorePairs.Clear();
            var actionPool = availableActions.FindAll(a => a.playerNo == playerNo);

            var slotNoticeCards = new List<Slot>();

            foreach(var slot in duel.player[playerNo].slot.Values)
            {
                if (slot.hand == Hand.B)
                    slotNoticeCards.Add(slot);
            }

            foreach (var cardDesc in aiPlayer.HandCards)
            {
                var cardData = DB.CardRepository.cardTable[cardDesc.cardId];

                var cardType = cardData.cardType;

                // This card only adds counter actions that are already offered and pass
                // ConditionCheck, each at a fixed score of 100. It still goes through the per-slot
                // recruit loop below.
                if (cardData.uniqueCode == 620001)    // 본 드래곤 카운터 check
                {
                    for (int i = 0; i < actionPool.Count; i++)
                    {
                        if (actionPool[i] as DuelActionCounterBoneDragon == null)
                        {
                            continue;
                        }

                        var dabcbd = actionPool[i] as DuelActionCounterBoneDragon;
                        if (dabcbd.ConditionCheck(duel, playerNo).enabled == false) continue;

                        actionScorePairs.Add(new AIActionScorePair
                        {
                            action = actionPool[i],
                            score = 100,
                        });

                    }
                }

                foreach (var slot in slotNoticeCards)
                {
                    var cardIndex = aiPlayer.player.card.IndexOf(cardDesc);
                    var atk = cardData.atk;
                    var def = cardData.def;
                    var eva = cardData.eva;

                    var attribute = cardData.attribute;
                    var cardSubType = EvtaRel.Data.CardSubType.None;

                    // For this card an unused Hand.R resource switches the scored attribute to
                    // UJeong. One such slot is enough, and later slots cannot switch it back.
                    if (cardData.uniqueCode == 610001)
                    {
                        attribute = ((Character)cardData).attribute;
                        foreach (var data in duel.player[playerNo].slot.Values)
                        {
                            //사용하지 않은 자원이 있는지 체크 있다면 우정도 뽑음
                            if (data.hand == Hand.R && data.usedResource == false)
                            {
                                attribute = EvtaRel.Data.Attribute.UJeong;
                            }
                        }
                    }

                    if (slot.card != null)
                    {
                        atk = slot.card.ATK;
                        def = slot.card.DEF;
                        eva = slot.card.EVA;

                        // The occupant's stats and attribute replace the card's own, so the score
                        // reflects the card already in the slot. A null attribute on the occupant
                        // keeps the card's attribute.
                        attribute = slot.card.attribute == null ? attribute : slot.card.attribute.Value;
                    }

                    switch (cardData.GetCardType())
                    {
                        case CardType.Character:
                            var card = (Card)cardData;

                            switch (card.characterType)
                            {
                                case CharacterType.Resource:
                                    cardType = EvtaRel.Data.CardType.Resource;
                                    break;
                                case CharacterType.Normal:
                                    cardType = EvtaRel.Data.CardType.Character;
                                    break;
                                case CharacterType.Mine:
                                    cardType = EvtaRel.Data.CardType.Mine;
                                    break;                                   
                            }
                            break;
                        case CardType.TacticCard:
                            cardType = cardData.cardType;
                            cardSubType = ((TacticCard)cardData).cardSubType;
                            break;
                    }

                    var usePriceCode = cardData.GetUsePriceCode();

                    // An empty slot yields one candidate. An occupied slot yields one candidate
                    // per matching use price on its occupant, and none if nothing matches.
                    var slotCount = slot.card == null ? 1 : 0;
                    for (int i = 0; slot.card != null && i < slot.card.UsePrices.Count; i++)
                    {
                        if(slot.card.UsePrices[i] == usePriceCode)
                        {
                            slotCount++;
                        }
                    }

                    for (int slotIndex = 0; slotIndex < slotCount; slotIndex++)
                    {
                        var recruitOption = new RecruitOption();
                        recruitOption.priceRestrictionEnable = false;
                        // The price ceiling is 100% on an empty slot. On an occupied slot it comes
                        // from the play-style command for this card type.
                        recruitOption.priceMaxPercent = slot.card == null?
                            100
                            :
                            aiPlayer.GetAIModeCommandForCardType(cardType, cardSubType).MaxPriceRate;

                        if (cardData.GetCardType() == CardType.Character && ((Character)cardData).race == Race.Fairy)
                        {
                            recruitOption.supporters = new int[] { Common.Const.CardID.JnMk_Fairy };
                            // The fairy supporter is offered only while JnMk_Fairy is on this
                            // player's board. Otherwise supporters is reset to null.
                            if (!duel.player[playerNo].FindCardPosition(Common.Const.CardID.JnMk_Fairy, out var slotEnum1))
                            {
                                recruitOption.supporters = null;
                            }
                        }

                        var use = aiPlayer.GetUseCardCondition(cardDesc.cardId);
                        if (use == UseCardCondition.Disable)
                        {
                            continue;
                        }

                        if (cardType != EvtaRel.Data.CardType.Mine)
                        {
                            var attributeBonus = aiPlayer
                                                    .GetAIModeCommandForCardType(cardType, cardSubType)
                                                    .GetAttributeBonus(attribute);

                            var price = duel.CalculateRecruitPrice(playerNo, cardData, recruitOption);
                            if (price.enabled == false)
                            {
                                continue;
                            }

                            var score = 0;
                            if (cardType == EvtaRel.Data.CardType.Character)
                            {
                                // Example: atk 20, def 10, eva 5 gives 200 + 120 + 65 = 385 before
                                // the attribute bonus and price.
                                score = atk * 10 + def * 12 + eva * 13;
                            }
                            else if (cardData.GetCardType() == CardType.TacticCard)
                            {
                                // A Must tactic card gets 1250 against 250 for others, so it
                                // outranks most character recruits.
                                score = 250 + ((use == UseCardCondition.Must) ? 1000 : 0);
                            }
                            else
                            {
                                score = 500;
                            }

                            if (attributeBonus != null)
                            {
                                // The attribute bonus is a percentage applied with integer
                                // division. Example: 385 at 120 gives 462.
                                score = score * attributeBonus.Value / 100;
                            }

                            // Each price point costs 8. Example: 462 at price 10 becomes 382, and
                            // the 0.8 factor below then brings it to 306.
                            score -= price.price * 8;
                            if (score > 0)
                            {
                                // The 0.8 penalty applies only to positive scores, so a zero or
                                // negative score is never raised by ceiling rounding.
                                if (cardData.uniqueCode != 650008 && cardData.uniqueCode != 650017) //650008 = 사냥개, 650017 = 직업전사
                                {
                                    //특별 예외를 제외한 모든 필드에 거두는 건 패널티를 준다.
                                    score = Mathf.CeilToInt(score * 0.8f);
                                }                                
                            }

                            actionScorePairs.Add(new AIActionScorePair
                            {
                                action = new DuelActionRecruitCharacter(playerNo, slot.slotEnum, cardIndex, recruitOption),
                                score = score,
                            });
                            yield return null;
                        }
                        else if (aiPlayer.GetAIModeCommandForCardType(cardType, cardSubType).IsExcuteEnable())
                        {
                            int score = 500;

                            var price = duel.CalculateRecruitPrice(playerNo, cardData, recruitOption);
                            if (price.price > 0)
                                score -= price.price * 8;

                            actionScorePairs.Add(new AIActionScorePair
                            {
                                action = new DuelActionRecruitCharacter(playerNo, slot.slotEnum, cardIndex, recruitOption),
                                score = score,
                            });
                            yield return null;
                        }
                    }

                }

            }
        }
#endif

#if AIBRAIN_OTHER_MODEL // Left out: moves toward the player's resource cards (GetPlayer().resource/character, Status, usePrices, characterBuffs, CharacterType), GetCharacterValueInitialIndex (defined nowhere), a 4-argument DuelActionMoveCharacter and a settable pair score: another duel model.
        /// <summary>
        /// Zeroes any move scores already present, then adds one scored move per free slot toward a
        /// resource chosen by cycling through the non-destroyed, non-field, non-merged resources.
        /// </summary>
        IEnumerator BuildMoveMoveActionList()
        {
            for (int i = 0; i < actionScorePairs.Count; i++)
            {
                if (actionScorePairs[i].action as DuelActionMoveCharacter != null)
                {
                    // Moves already at 0 are skipped. Either way the entry stays in the list at 0
                    // and is later dropped by CalculateActionScore.
                    if (actionScorePairs[i].score == 0) continue;
                    actionScorePairs[i].score = 0;
                }
                yield return null;
            }

            var playerSlotList = new List<Slot>();
            var playerSlotEnumList = new List<SlotEnum>();

            foreach (var slot in duel.player[playerNo].slot.Values)
            {
                playerSlotList.Add(slot);
                playerSlotEnumList.Add(slot.slotEnum);
            }

            // Only resources that are not Destroyed, Field or Merged can be move targets.
            var arithmeticMainPoints = duel.GetPlayer(playerNo).resource.FindAll(resource => resource.status != Status.Destroyed && resource.status != Status.Field && resource.status != Status.Merged);
            if (arithmeticMainPoints.Count == 0) yield break;

            foreach (var character in duel.GetPlayer(playerNo).character)
            {
                var character_local = character;
                if (character_local.status == Status.Field) continue;
                var exceptMoveCommands = aiPlayer.GetAIModeCommandForCardType(character_local.cardType, character_local.cardSubType).exceptMoveCommands;

                if (exceptMoveCommands != null &&
                    exceptMoveCommands.Contains(character.cardId))
                {
                    continue;
                }

                if (aiPlayer.GetAIModeCommandForCardType(character.cardType, character_local.cardSubType).IsMinimumInputEnable())
                {
                    continue;
                }

                var moveTargetIndex = GetCharacterValueInitialIndex(aiPlayer.HandCards, arithmeticMainPoints.ToArray());
                var targetValue = 0;
                for (int i = 0; i < aiPlayer.HandCards.Count; i++)
                {
                    var tempCharacterData = DB.CardRepository.cardTable[aiPlayer.HandCards[i].cardId];
                    if (tempCharacterData.GetCardType() != CardType.Character) continue;

                    var tempCharacter = tempCharacterData as Character;
                    if (tempCharacter.characterType != CharacterType.Normal) continue;

                    for (int handCardsCount = aiPlayer.HandCards.Count; handCardsCount > i; handCardsCount--)
                    {
                        if (DB.CardRepository.cardTable[aiPlayer.HandCards[i].cardId].GetCardType() == CardType.Character)
                        {
                            var characterBuffs1 = character.characterBuffs;
                            {
                                for (int characterBuffsCount = characterBuffs1.Count; characterBuffsCount > 0; characterBuffsCount--)
                                {
                                    // A StopBuilduperBrain buff ends the whole coroutine, not just
                                    // this character, so no moves are scored for any later
                                    // characters.
                                    if (characterBuffs1[characterBuffsCount - 1].buffType == EvtaRel.Data.BuildupType.StopBuilduperBrain) yield break;
                                }
                            }

                            var characterBuffs = character.characterBuffs;
                            {
                                for (int characterBufferCount = characterBuffs.Count; characterBufferCount > 0; characterBufferCount--)
                                {
                                    if (characterBuffs[characterBufferCount - 1].buffType == EvtaRel.Data.BuildupType.InCounter)
                                    {
                                        moveTargetIndex = moveTargetIndex + 1;
                                    }
                                }
                            }


                            // The modulo wraps the target index around the eligible resources.
                            // Count is never 0 here, since the method ends early without eligible resources.
                            moveTargetIndex = (moveTargetIndex + 1) % arithmeticMainPoints.Count;
                        }
                    }
                }

                for (int playerSlotCountAminus1 = playerSlotList.Count - 1; playerSlotCountAminus1 >= 0; playerSlotCountAminus1--)
                {
                    if (playerSlotList[playerSlotCountAminus1].usedFirst == false && playerSlotList[playerSlotCountAminus1].used == false)
                    {
                        var characterPoints = arithmeticMainPoints[moveTargetIndex].usePrices;

                        for (int usePricesCount = characterPoints.Count; usePricesCount > 0; usePricesCount--)
                        {
                            if (Common.UsePrice.Get(characterPoints[usePricesCount - 1]) == Common.UsePriceEnum.Waner)
                            {
                                // targetValue is never reset per slot or per character, so it
                                // builds up across every move added in this call.
                                targetValue = targetValue + 10;
                            }
                            else if (Common.UsePrice.Get(characterPoints[usePricesCount - 1]) == Common.UsePriceEnum.Eureka)
                            {
                                targetValue = targetValue + 35;
                            }
                            else if (arithmeticMainPoints[moveTargetIndex].usePrices.Count <= 1)
                            {
                                targetValue = targetValue + 35;
                            }
                        }
                        actionScorePairs.Add(new AIActionScorePair
                        {
                            action = new DuelActionMoveCharacter(playerNo, playerSlotList[playerSlotCountAminus1].slotEnum, playerSlotEnumList, arithmeticMainPoints[moveTargetIndex].slotEnum),
                            score = aiPlayer.GetAIModeCommandForCardType(character_local.cardType, character_local.cardSubType)
                                .movePriorityHand + (character_local.ATK + character_local.DEF + character_local.EVA) + targetValue,
                        });
                    }
                }

            }
        }
#endif

#if AIBRAIN_OTHER_MODEL // Left out: DuelActionBattleLineAttack, duel.playerTurn/actionList and per-player slots with battle/_used flags in zones SlotEnum.제1존..제6존: another duel model.
        /// <summary>
        /// Splits this player's line-attack options by whether their attacker slot already attacked
        /// since this turn's first action. The index lists stay local and are not stored.
        /// </summary>
        IEnumerator PrepareBattleLineAttack()
        {
            var unusedBattleSlotList = new List<List<Slot>>();
            var usedBattleSlotList = new List<List<Slot>>();

            var firstAction = new List<int>();
            var restAction = new List<int>();

            var slots = new HashSet<SlotEnum>();

            // Actions from playerTurn.actionCount onward belong to the current turn. Their
            // attacker slots mark slots that have already attacked.
            for (int i = duel.playerTurn.actionCount; i < duel.actionList.Count; i++)
            {
                if (duel.actionList[i] as DuelActionBattleLineAttack == null)
                {
                    continue;
                }
                var dabbla = duel.actionList[i] as DuelActionBattleLineAttack;
                slots.Add(dabbla.attackerSlotEnum);
            }

            var actionList = availableActions.FindAll(action => action.playerNo == playerNo &&
                                                                action as DuelActionCounterBoneDragon == null &&
                                                                action is DuelActionBattleLineAttack);

            foreach (var action in actionList)
            {
                var dabbla = action as DuelActionBattleLineAttack;

                if (slots.Contains(dabbla.attackerSlotEnum))
                {
                    firstAction.Add(actionList.IndexOf(action));
                }
                else
                {
                    restAction.Add(actionList.IndexOf(action));
                }
                yield return null;
            }

            unusedBattleSlotList.Add(new List<Slot>());
            usedBattleSlotList.Add(new List<Slot>());

            // One list per slot entry, indexed by (int)slotEnum. This assumes the slot enum values
            // run from 0 to Count-1.
            for (int i = 1; i < duel.player[playerNo].slot.Count; i++)
            {
                unusedBattleSlotList.Add(new List<Slot>());
                usedBattleSlotList.Add(new List<Slot>());
            }

            foreach (var slot_local in duel.player[playerNo].slot.Values)
            {
                if (slot_local.battle)
                {
                    continue;
                }

                if (slot_local._used == false)
                {
                    unusedBattleSlotList[(int)slot_local.slotEnum].Add(slot_local);
                }
                else
                {
                    usedBattleSlotList[(int)slot_local.slotEnum].Add(slot_local);
                }

            }
            for (int i = (int)SlotEnum.제1존; i < (int)SlotEnum.제6존 + 1 && i < actionList.Count; i++)
            {
                for (int unusedBattleSlotCount = unusedBattleSlotList[i].Count; unusedBattleSlotCount > 0; unusedBattleSlotCount--)
                {
                    if (slots.Contains(unusedBattleSlotList[i][unusedBattleSlotCount - 1].slotEnum))
                    {
                        // actionList is indexed by zone number here, so the loop stops at its
                        // last entry.
                        firstAction.Add(actionList.IndexOf(actionList[i]));
                        break;
                    }

                    restAction.Add(actionList.IndexOf(actionList[i]));
                }
            }
        }
#endif

#if AIBRAIN_OTHER_MODEL // Left out: DuelActionBattleLineAttack of one attacker slot on one defender slot, duel.CalculateBattleATK/DEF, GodCardID and SlotEnum.본체: another duel model.
        /// <summary>
        /// Adds every line attack whose attack meets or beats the defence at 120. God cards
        /// attacking the 본체 slot get MAX_AI_SCORE instead.
        /// </summary>
        IEnumerator FindLethalAction()
        {
            var fieldActionList = availableActions.FindAll(action => action.playerNo == playerNo &&
                                                 action as DuelActionBattleLineAttack != null);

            foreach (var action in fieldActionList)
            {
                var attackerPlayerNo = playerNo;
                var defenserPlayerNo = duel.GetOpponentPlayerNo(attackerPlayerNo);

                DuelActionBattleLineAttack dabbla = action as DuelActionBattleLineAttack;

                if (dabbla != null)
                {

                    (var enabled, var atk, var message, var failReason) = duel.CalculateBattleATK(attackerPlayerNo, dabbla.attackerSlotEnum);
                    (var enabled1, var def) = duel.CalculateBattleDEF(defenserPlayerNo, dabbla.defenserSlotEnum);

                    int value = 120;

                    Slot atkSlot = null;
                    if (duel.player[attackerPlayerNo].slot.TryGetValue(dabbla.attackerSlotEnum, out atkSlot) == true)
                    {
                        //신, 본체공격
                        if (System.Enum.IsDefined(typeof(GodCardID), atkSlot.card.cardId) && dabbla.defenserSlotEnum == SlotEnum.본체)
                        {
                            value = EvtaRel.Const.MAX_AI_SCORE;
                        }
                    }

                    // A tie still counts, since atk equal to def passes.
                    if (enabled == true && atk >= def)
                    {
                        actionScorePairs.Add(new AIActionScorePair
                        {
                            action = action,
                            score = value,
                        });
                    }
                }
                yield return null;
            }
        }
#endif

#if AIBRAIN_OTHER_MODEL // Left out: per-player slots facing each other (battle, slotCode, isProtector, Hand.F), CalculateBattleATK/DEF, fsmBattle/fsmStrategy, a 5-argument DuelActionUseActionCard, block commands and their actions: another duel model.
        /// <summary>
        /// For each battling slot of ours facing an opponent card, decides whether to answer. When
        /// lethalOnly is set, only attacks judged lethal by isLethalCharacter are answered.
        /// </summary>
        IEnumerator DefendDanger(bool lethalOnly)
        {
            // Under the Ghost flag, stat checks are skipped and only protector slots are defended.
            bool isEcho = duel.HasFlag(DuelFlag.Ghost);
            (_, var opponentPlayerNo) = DB.DeckRepository.GetPlayerNo(playerNo, duel.type);

            foreach (var slot in duel.GetPlayer(playerNo).slot.Values)
            {
                if (slot.card == null)
                {
                    continue;
                }

                if (slot.battle == false)
                {
                    continue;
                }
                var enabled = duel.GetPlayer(opponentPlayerNo).slot.TryGetValue(slot.slotEnum, out var counterSlot);
                if (enabled == false)
                {
                    continue;
                }

                if (isEcho == false)
                {
                    if (counterSlot.card == null)
                    {
                        continue;
                    }
                    (var success, var atk, _, _) = duel.CalculateBattleATK(opponentPlayerNo, counterSlot.slotEnum);
                    if (success == false)
                    {
                        continue;
                    }
                    (var defSuccess, var def) = duel.CalculateBattleDEF(playerNo, slot.slotEnum);
                    Debug.Assert(defSuccess);

                    if (atk >= def && 
                        (counterSlot.card.cardId == slot.card.cardId || (slot.slotCode != null && slot.slotCode.Contains((CardID)counterSlot.card.cardId))) && 
                        (!lethalOnly || (lethalOnly && isLethalCharacter(counterSlot, slot))))
                    {
                        var attackerPlayerNo = opponentPlayerNo;
                        var defenserPlayerNo = playerNo;

                        var hasTarget = duel.GetPlayer(playerNo).slot.TryGetValue(counterSlot.slotEnum, out var attackTarget);
                        Debug.Assert(hasTarget);

                        if (attackTarget != null && attackTarget.card != null)
                        {
                            (var enabled1, var bonus, _, _) = duel.CalculateBattleATK(attackerPlayerNo, counterSlot.slotEnum);
                            Debug.Assert(enabled1);

                            // Skips when the opponent's computed battle attack exceeds its printed
                            // ATK. In that case no counter or block actions are scored for this
                            // slot.
                            if (bonus > counterSlot.card.ATK)
                            {
                                continue;
                            }
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    if (slot.isProtector == false)
                    {
                        continue;
                    }
                }

                var part = duel.fsmBattle.GetCoroutine(duel.fsmBattle.state);

                // Counters are added only for field-hand opposing slots outside the Prepare and
                // hand-counter parts of the battle.
                if (counterSlot.hand == Hand.F &&
                    part != BattlePart.Prepare &&
                    part != BattlePart.HandCardPossibleCounther)
                {
                    var effects = duel.GetActionCard(opponentPlayerNo);
                    foreach (var effect in effects)
                    {
                        var card = effect as ActionCard;

                        if (card == null)
                            continue;

                        if (duel.fsmStrategy.state ==  StrategyPart.BATTLE &&
                            card.cardSubType != EvtaRel.Data.CardSubType.Counter &&
                            card.cardSubType != EvtaRel.Data.CardSubType.BattleFieldActionCard &&
                            card.cardSubType != EvtaRel.Data.CardSubType.BattleAndMainActionCard)
                        {
                            actionScorePairs.Add(new AIActionScorePair
                            {
                                action = new DuelActionUseActionCard(playerNo, card.GetCardSourceType(), counterSlot.slotEnum, card.cardId, null),
                                score = (EvtaRel.Const.MAX_AI_SCORE / 10) * 10,
                            });
                        }
                    }
                }

                var basicCount = DB.CardRepository.GetBasicCount(playerNo);
                var aiMode = duel.GetPlayer(playerNo).aiPlayer.AIMode;
                var commandList = ZenviRen.Data.DB.AIDataRepository.GetAICommands(aiMode);

                for (int i = 0; i < commandList.Count; i++)
                {
                    if (commandList[i].type != CommandType.BlockCalled)
                    {
                        continue;
                    }

                    var condition = commandList[i].blockCondition;
                    // A block command applies only while basicCount lies within [basicCountMin,
                    // basicCountMax], inclusive at both ends.
                    if (condition.basicCountMax < basicCount || basicCount < condition.basicCountMin)
                    {
                        continue;
                    }

                    Debug.Assert(condition.action != null);

                    for (int j = 0; j < availableActions.Count; j++)
                    {
                        var action = availableActions[j];

                        if (condition.action.enable == true && action as DuelActionEnableUsePersonNoBattleActionCard == null)
                        {
                            continue;
                        }

                        if (condition.action.enable == false && action as DuelActionDisableUsePersonNoBattleActionCard == null)
                        {
                            continue;
                        }


                        actionScorePairs.Add(new AIActionScorePair
                        {
                            action = action,
                            score = (EvtaRel.Const.MAX_AI_SCORE / 10) * 9,
                        });

                    }

                    // A give-up action is added for each matching block command, even when no
                    // enable or disable action matched.
                    actionScorePairs.Add(new AIActionScorePair
                    {
                        action = new DuelActionBeginGaveUp(duel.GetOpponentPlayerNo(playerNo)),
                        score = (EvtaRel.Const.MAX_AI_SCORE / 10) * 9,
                    });
                }
                yield return null;
            }
        }
#endif

#if AIBRAIN_OTHER_MODEL // Left out: actions with duplicateCount/deprionSlotEnum, AIActionScorePair.SortPriority, CalaculateDuplicateAction (defined nowhere), DuelActionEndPhase, EvtaRel.RandProvider/Const and SlotEnum.제6존: another duel model.
        /// <summary>
        /// Sorts candidates by score, highest first. It then drops duplicates and non-positive
        /// scores, and picks one from the top band using a single random draw per call.
        /// </summary>
        IEnumerator CalculateActionScore()
        {
            // The sort is ascending and is then reversed, so index 0 holds the highest score.
            // Equal scores keep no guaranteed order, because List.Sort is not stable.
            actionScorePairs.Sort((a, b) => a.score.CompareTo(b.score));
            actionScorePairs.Reverse();

            // If nothing was scored and ending the phase is the only legal action, that action is
            // kept with score 0. The filter below keeps it despite the zero score.
            if (actionScorePairs.Count == 0 && availableActions.Count == 1 && availableActions[0] as DuelActionEndPhase != null)
            {
                actionScorePairs.Add(new AIActionScorePair
                {
                    action = availableActions[0],
                    score = 0,
                });
            }

            var actionListBefore = new List<AIActionScorePair>(actionScorePairs);
            // The list is rebuilt rather than filtered in place. This lets
            // CalaculateDuplicateAction read the full pre-filter list for every entry.
            actionScorePairs = new List<AIActionScorePair>();
            int duplicate = 0;
            for (int i = 0; i < actionListBefore.Count; i++)
            {
                var action = actionListBefore[i];

                //account Duplicated from case 기본콤보 
                duplicate = CalaculateDuplicateAction(actionListBefore[i], actionListBefore);

                // An entry survives only when it has no duplicate and its score is strictly
                // positive, or it is the lone end-phase fallback. Zeroed moves (see BuildMoveMoveActionList) and penalised recruits that
                // went to 0 or below are removed here.
                if (duplicate == 0 && (action.score > 0 || (availableActions.Count == 1 && action.action == availableActions[0] && action.action as DuelActionEndPhase != null)))
                {
                    actionScorePairs.Add(action);
                }
              

                yield return null;
            }

            // randomValue lies in [0, 1). Next's upper bound is exclusive, so the value reaches at
            // most (N-1)/N of the normalisation constant.
            float randomValue = (float)EvtaRel.RandProvider.Get().Next(0, (int)(EvtaRel.Const.RANDOM_NORMALIZATION_VALUE));
            randomValue /= (float)EvtaRel.Const.RANDOM_NORMALIZATION_VALUE; 

            var _temp = new AIActionScorePair[actionScorePairs.Count];
            actionScorePairs.CopyTo(_temp);


            //최대값 90%이상이면 90%초과 최소 90%이하까지동일로 처리한다
            if(_temp.Length > 1 && _temp[0].score != 0 && _temp[1].score >= (int)(_temp[0].score * 0.9f))
            {
                // amount starts at 2 because the guard already proved that _temp[1] is in the
                // band. The loop then extends the band to the last consecutive index that meets
                // the cut.
                var amount = 2;
                for (int i = 1; i < _temp.Length; i++)
                {
                    if (_temp[i].score < (int)(_temp[0].score * 0.9f))
                    {
                        break;
                    }
                    amount = i + 1;
                }

                // Within the band the key is score times duplicateCount plus
                // deprionSlotEnum.value, with 10000 added when the score exceeds
                // MAX_AI_BLOCK_SCORE. This makes block-level scores outrank the rest of the band.
                Array.Sort(_temp, 0, amount, Comparer<AIActionScorePair>.Create((a, b) => (((a.score > EvtaRel.Const.MAX_AI_BLOCK_SCORE) ? 10000 : 0) + ((a.score * a.action.duplicateCount) + a.action.deprionSlotEnum.value)).CompareTo(((b.score > EvtaRel.Const.MAX_AI_BLOCK_SCORE) ? 10000 : 0) + ((b.score * b.action.duplicateCount) + b.action.deprionSlotEnum.value))));
                // The last band position is overwritten with a random entry from the post-filter
                // list, taken from index 0 to amount-2. That index comes from actionScorePairs,
                // which was not re-sorted, not from _temp.
                _temp[amount - 1] = actionScorePairs[(int)((amount - 1) * randomValue)];

                actionScorePairs = new List<AIActionScorePair>(_temp);
            }
            else
            {
                // Each pass over i removes every entry whose slot index differs from i. After the
                // first pass only slot 0 entries remain, and later passes remove those too once i
                // moves past 0.
                for (int i = 0; i < (int)SlotEnum.제6존 + 1; i++)
                {
                    for (int j = actionScorePairs.Count - 1; j >= 0; j--)
                    {
                        if (i != actionScorePairs[j].action.deprionSlotEnum.GetIndex())
                        {
                            actionScorePairs.RemoveAt(j);
                        }
                    }
                }

                // If the slot filter emptied the list, the copy taken before filtering is
                // restored, so the result is never emptied by this step alone.
                if (actionScorePairs.Count == 0)
                {
                    actionScorePairs = new List<AIActionScorePair>(_temp);
                }
                else if (actionScorePairs.Count == 1)
                {

                    var aiActionScorePair = actionScorePairs[actionScorePairs.Count - 1];
                    // With a single survivor nothing is reordered. Only its SortPriority is set,
                    // using the same key as the comparer minus the block bonus.
                    aiActionScorePair.SortPriority = (int)(aiActionScorePair.score * aiActionScorePair.action.duplicateCount) + 
                                                          aiActionScorePair.action.deprionSlotEnum.value;
                }
                else
                {
                    // The sort length is clamped to _temp.Length. The survivors are a subset of
                    // _temp, so the count cannot exceed it, and the clamp only guards the bound.
                    Array.Sort(_temp, 0, actionScorePairs.Count > _temp.Length ? _temp.Length : actionScorePairs.Count, Comparer<AIActionScorePair>.Create((a, b) => (((a.score > EvtaRel.Const.MAX_AI_BLOCK_SCORE) ? 10000 : 0) + ((a.score * a.action.duplicateCount) + a.action.deprionSlotEnum.value)).CompareTo(((b.score > EvtaRel.Const.MAX_AI_BLOCK_SCORE) ? 10000 : 0) + ((b.score * b.action.duplicateCount) + b.action.deprionSlotEnum.value))));

                    var numRandom = (int)(actionScorePairs.Count * randomValue);
                    // numRandom - 1 is clamped to [0, Count-1]. With randomValue below 1/Count,
                    // numRandom is 0 and the index would be -1, which the clamp raises to 0.
                    _temp[actionScorePairs.Count - 1] = actionScorePairs[Mathf.Clamp(numRandom - 1, 0, actionScorePairs.Count -1)];

                    actionScorePairs = new List<AIActionScorePair>(_temp);
                }
            }
        }
#endif

#if AIBRAIN_OTHER_MODEL // Left out: DuelActionCounterBoneDragon and per-player slots with battle/_used flags in zones up to SlotEnum.제6존: another duel model.
        IEnumerator BattleLineAttack()
        {
            var unusedBattleSlotList = new List<List<Slot>>();
            var usedBattleSlotList = new List<List<Slot>>();

            var calculatedActions = new List<int>();

            var actionList = availableActions.FindAll(action => action.playerNo == playerNo && action as DuelActionCounterBoneDragon == null);

            for (int i = 0; i < (int)SlotEnum.제6존 + 1; i++)
            {
                unusedBattleSlotList.Add(new List<Slot>());
                usedBattleSlotList.Add(new List<Slot>());
            }

            foreach (var slot_local in duel.player[playerNo].slot.Values)
            {
                if (slot_local.battle)
                {
                    continue;
                }

                if (slot_local._used == false)
                {
                    unusedBattleSlotList[(int)slot_local.slotEnum].Add(slot_local);
                }
                else
                {
                    usedBattleSlotList[(int)slot_local.slotEnum].Add(slot_local);
                }
            }

            for (int i = 0; i < (int)SlotEnum.제6존 + 1 && i < actionList.Count; i++)
            {
                for (int unusedBattleSlotCount = unusedBattleSlotList[i].Count; unusedBattleSlotCount > 0; unusedBattleSlotCount--)
                {
                    calculatedActions.Add(actionList.IndexOf(actionList[i]));
                    break;
                }
                yield return null;
            }
        }
#endif

#if AIBRAIN_OTHER_MODEL // Left out: DuelActionBanishResourceScript(ValueCheck), the player's resource cards with usePrices, Common.UsePrice and AIActionScorePair.SortPriority: another duel model.
        /// <summary>
        /// Adds resource candidates with score 0 and a SortPriority based on play style and on
        /// Legend or Pretender prices. Banish scripts take precedence over value-check scripts, and
        /// recruits are always added.
        /// </summary>
        IEnumerator TakeResource()
        {
            // All three lists are snapshots taken before anything is appended, so the entries
            // added below are not scanned again.
            var typeA = actionScorePairs.FindAll(action => action.action as DuelActionBanishResourceScript != null);
            var typeB = actionScorePairs.FindAll(action => action.action as DuelActionBanishResourceScriptValueCheck != null);
            var typeC = actionScorePairs.FindAll(actionSource => actionSource.action as DuelActionRecruitCharacter != null);

            if (typeA.Count != 0)
            {
                var taBefore = typeA;
                for (int taterCount = taBefore.Count; taterCount > 0; taterCount--)
                {
                    var duelAction = taBefore[taterCount - 1].action as DuelActionBanishResourceScript;

                    if (duelAction != null)
                    {
                        // resource is dereferenced without a null check. The action's slot must
                        // match a resource of this player.
                        var resource = duel.player[playerNo].resource.Find(r => r.slotEnum == duelAction.slotEnum);

                        var sortPriority = 0;
                        switch(aiPlayer.AIMode)
                        {
                            case AIMode.Normal: sortPriority = 0; break;
                            case AIMode.Merge: sortPriority = 500; break;
                            default:
                                sortPriority = 300;
                                break;
                        }

                        for (int resourceUsePricesCount = resource.usePrices.Count; resourceUsePricesCount > 0; resourceUsePricesCount--)
                        {
                            if (Common.UsePrice.GetMask(Common.UsePriceEnum.Legend).Contains(resource.usePrices[resourceUsePricesCount - 1]))
                            {
                                // Each Legend price adds 2000 and each Pretender price adds 1000.
                                // Example: Merge mode with one Legend price gives 500 + 2000 =
                                // 2500.
                                sortPriority += 2000;
                            }
                            else if (Common.UsePrice.GetMask(Common.UsePriceEnum.Pretender).Contains(resource.usePrices[resourceUsePricesCount - 1]))
                            {
                                sortPriority += 1000;
                            }

                        }

                        actionScorePairs.Add(new AIActionScorePair
                        {
                            action = duelAction,
                            score = 0,
                            SortPriority = sortPriority,

                        });
                    }
                }
            }
            else if (typeB.Count != 0)
            {
                var tbBefore = typeB;
                for (int taterCount = tbBefore.Count; taterCount > 0; taterCount--)
                {
                    var duelAction = tbBefore[taterCount - 1].action as DuelActionBanishResourceScriptValueCheck;

                    if (duelAction != null)
                    {
                        var resource = duel.player[playerNo].resource.Find(r => r.slotEnum == duelAction.slotEnum);

                        var sortPriority = 0;
                        switch (aiPlayer.AIMode)
                        {
                            case AIMode.Normal: sortPriority = 0; break;
                            case AIMode.Merge: sortPriority = 500; break;
                            default:
                                sortPriority = 300;
                                break;
                        }

                        for (int resourceUsePricesCount = resource.usePrices.Count; resourceUsePricesCount > 0; resourceUsePricesCount--)
                        {
                            if (Common.UsePrice.GetMask(Common.UsePriceEnum.Legend).Contains(resource.usePrices[resourceUsePricesCount - 1]))
                            {
                                sortPriority += 2000;
                            }
                            else if (Common.UsePrice.GetMask(Common.UsePriceEnum.Pretender).Contains(resource.usePrices[resourceUsePricesCount - 1]))
                            {
                                sortPriority += 1000;
                            }

                        }

                        actionScorePairs.Add(new AIActionScorePair
                        {
                            action = duelAction,
                            score = 0,
                            SortPriority = sortPriority,

                        });
                    }
                }
            }

            if (typeC.Count != 0)
            {
                var tcBefore = typeC;

                for (int i = 0; i < tcBefore.Count; i++)
                {
                    var duelAction = tcBefore[i].action as DuelActionRecruitCharacter;
                    var resource = duel.player[playerNo].resource.Find(r => r.slotEnum == duelAction.slotEnum);

                    var sortPriority = 0;
                    switch (aiPlayer.AIMode)
                    {
                        case AIMode.Normal: sortPriority = 0; break;
                        case AIMode.Merge: sortPriority = 500; break;
                        default:
                            sortPriority = 300; break;
                    }

                    for (int resourceUsePricesCount = resource.usePrices.Count; resourceUsePricesCount > 0; resourceUsePricesCount--)
                    {
                        if (Common.UsePrice.GetMask(Common.UsePriceEnum.Legend).Contains(resource.usePrices[resourceUsePricesCount - 1]))
                        {
                            sortPriority += 2000;
                        }
                        else if (Common.UsePrice.GetMask(Common.UsePriceEnum.Pretender).Contains(resource.usePrices[resourceUsePricesCount - 1]))
                        {
                            sortPriority += 1000;
                        }

                    }

                    actionScorePairs.Add(new AIActionScorePair
                    {
                        action = duelAction,
                        score = 0,
                        SortPriority = sortPriority,

                    });
                }
            }

            yield return null;
        }
#endif

#if AIBRAIN_OTHER_MODEL // Left out: calls TakeResource, which is left out above (another duel model's resource cards).
        IEnumerator TakeResourceIfNotFull()
        {
            var player = duel.GetPlayer(playerNo);
            // Six or more resources count as full, so nothing is taken.
            if (player.ResourceCount >= 6)
            {
                yield break;
            }

            yield return TakeResource();
        }
#endif

#if AIBRAIN_OTHER_MODEL // Left out: calls TakeResource, which is left out above (another duel model's resource cards).
        IEnumerator TakeResourceIfUnder3()
        {
            var player = duel.GetPlayer(playerNo);
            // Resources are taken only while fewer than three are held.
            if (player.ResourceCount >= 3)
            {
                yield break;
            }

            yield return TakeResource();
        }
#endif

#if AIBRAIN_OTHER_MODEL // Left out: Hand.B slots, CardType.TacticCard, slot.card.EffectGroup_ActionCard, ActionCard.GetInfoList and a 5-argument DuelActionUseActionCard: another duel model.
        /// <summary>
        /// Offers each tactic card in hand that a non-B slot's card lists among its action cards,
        /// at a fixed score of 500.
        /// </summary>
        IEnumerator BuildCardActionListForSpeciallMission()
        {
            foreach (var slot in duel.player[playerNo].slot.Values)
            {
                if (slot.hand == Hand.B || slot.card == null) continue;            

                foreach (var card in aiPlayer.HandCards)
                {
                    var cardData = DB.CardRepository.cardTable[card.cardId];                  

                    switch (cardData.GetCardType())
                    {
                        case CardType.TacticCard:
                            var enabled = false;
                            // A slot with no card was skipped above, so slot.card is set here.
                            for (int i = 0; i < slot.card.EffectGroup_ActionCard.Count; i++)
                            {
                                if (slot.card.EffectGroup_ActionCard[i].ActionCards.Length > 0)
                                {
                                    for (int j = 0; j < slot.card.EffectGroup_ActionCard[i].ActionCards.Length; j++)
                                    {
                                        if (slot.card.EffectGroup_ActionCard[i].ActionCards[j].ActionCard.cardId == card.cardId)
                                        {
                                            enabled = true;
                                            break;
                                        }
                                    }
                                }

                                if (enabled)
                                {
                                    break;
                                }
                            }

                            if (enabled == false)
                            {
                                continue;
                            }

                            var cardIndex = aiPlayer.HandCards.IndexOf(card);

                            var actionCard_local = (ActionCard)cardData;

                            var isScene = false;
                            var infoList = actionCard_local.GetInfoList();

                            foreach(var info in infoList)
                            {
                                if (info.toScene != null)
                                {
                                    isScene = true;
                                    break;
                                }
                            }

                            var source = SourceType.Hand;

                            yield return null;

                            actionScorePairs.Add(new AIActionScorePair()
                            {
                                action = new DuelActionUseActionCard(playerNo,
                                                                     source,
                                                                     isScene ? (SlotEnum?)null : slot.slotEnum,
                                                                     cardIndex,
                                                                     isScene ? slot.slotEnum : (SlotEnum?)null),
                                score = 500,
                            });
                            break;
                        default:
                            break;
                    }
                }
            }
        }
#endif

        /// <summary>
        /// Runs the task list for this AI mode. Under the Heimdall campaign flag, a selected
        /// recruit is then wrapped as a notice-by-hand with value 3.
        /// </summary>
        public IEnumerator Think()
        {
            var processes = ZenviRen.Data.DB.AIDataRepository.GetAIBrainTasks(aiPlayer.AIMode);

            yield return ThinkDifferent(processes);

            if (duel.HasFlag(DuelFlag.CampaignOnlyUsedHeimdallsClairvoyance))
            {
                var action = SelectedAction as DuelActionRecruitCharacter;

                if (action != null)
                    SelectedAction = new RecruitNoticeByHandScript(action.playerNo, 
                                                                   action.slotEnum,
                                                                   action.cardId,
                                                                   3, null);
            }
        }

#if AIBRAIN_OTHER_MODEL // Left out: AITask is an enum here; task objects with flags, player types and DoProcess (and DB.CardRepository.GetPlayerType) are another model's. The dispatch below runs the enum list.
        public IEnumerator ThinkDifferent(List<AITask> processes)
        {
            foreach (var process in processes)
            {
                //1.브레인이 스스로 생각할 수 있는지 체크
                //전체 게임하에서의 봇 컨트롤이다.
                var available = true;
                // A task runs only if every one of its flags is set on the duel. A task with no
                // flags always passes this check.
                for (int i = 0; i < process.GetFlagCount(); i++)
                    available &= duel.HasFlag(process.GetFlag(i));

                if (available == false)
                {
                    continue;
                }

                var playerType = DB.CardRepository.GetPlayerType(playerNo);
                // The task's player-type mask must contain every bit of this player's type.
                if ((process.GetPlayerType() & playerType) != playerType)
                {
                    continue;
                }

                yield return process.DoProcess(this);
            }

        }
#endif

        /// <summary>
        /// The dispatch of the AITask list that Think runs, until a task has chosen. Tasks whose
        /// methods are left out above do nothing; the others use AICalculator. No choice ends the main phase.
        /// </summary>
        public IEnumerator ThinkDifferent(List<AITask> processes)
        {
            foreach (var process in processes)
            {
                if (SelectedAction != null)
                    break;

                switch (process)
                {
                    case AITask.ChangeUnusableCards:
                        var replace = AICalculator.CreateReplaceAction(duel, playerNo);
                        if (replace != null && replace.Validate(duel)) SelectedAction = replace;
                        break;
                    case AITask.FilterRecentAction:
                        availableActions = AICalculator.FilterRecentAction(availableActions, aiPlayer);
                        break;
                    case AITask.ChooseBestAction:
                        actionScorePairs.AddRange(availableActions.Where(action => action.Validate(duel)).Select(action => new AIActionScorePair(action, EngineAI.CalculateDuelScore(duel, EngineAI.SimulateActionForAI(duel, action), playerNo, aiPlayer.AIScore))));
                        SelectedAction = EngineAI.SelectBestAction(actionScorePairs);
                        break;
                    case AITask.TurnEnd:
                        SelectedAction = new DuelActionEndMainPhase(playerNo);
                        break;
                }
                yield return null;
            }

            if (SelectedAction == null)
                SelectedAction = new DuelActionEndMainPhase(playerNo);
        }
    }
}
