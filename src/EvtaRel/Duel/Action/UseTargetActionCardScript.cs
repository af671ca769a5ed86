// 行動カード使用（対象選択）

using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace EvtaRel.Duel.Action
{
    public class UseTargetActionCardScript : DuelActionBase
    {
        [JsonProperty] private readonly string cardName;
        [JsonProperty] private readonly int level;
        /// <summary>
        /// StringEnumConverter makes both filters serialize and deserialize as their enum names
        /// rather than numbers.
        /// </summary>
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] private readonly PlayerFilter targetPlayer;
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] private readonly TargetFilter targetFilter;
        public UseTargetActionCardScript(PlayerNo playerNo, string cardName, int level, PlayerFilter targetPlayer, TargetFilter targetFilter) : base(playerNo) { this.cardName = cardName; this.level = level; this.targetPlayer = targetPlayer; this.targetFilter = targetFilter; }

        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
                return false; // VSモードでは使用不可

            var cardData = duel.CardFactory.GetCardData(cardName);
            if (cardData.cardType != CardType.EventCard)
                return false;

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            List<IExecution> executions = new List<IExecution>();

            CardDesc card = null;

            //デッキにこの行動カードがあるか調べる
            Player player = duel.GetPlayer(playerNo);
            Library library = player.GetLibrary();
            // Lookup order is library, then hand, then a newly queued token; whichever source is
            // found, the use is queued as UseActionCard or decided by ChooseBestSlot, never as
            // UseActionCardFromLibrary.
            card = library.FindCardByName(cardName);

            //デッキにない場合
            if (card == null)
            {
                //手札にこの行動カードがあるか調べる
                Hand hand = player.GetHand();
                card = hand.FindCardByName(cardName);
            }

            //デッキにも手札にもない場合
            if (card == null)
            {
                //無かったのでトークンカードで追加する
                int tokenCardId = duel.GetNextTokenId(playerNo);
                CardData cardData = duel.CardFactory.GetCardData(cardName);
                var newCard = new CardDesc(cardName, tokenCardId, level, playerNo, cardData.cost, true, false, false);

                executions.Add(new RegisterTokenCard(playerNo, newCard));
                executions.Add(new AddHandCard(playerNo, tokenCardId));
                card = newCard;
            }

            //対象となるスロットを絞る
            List<Slot> targetSlots = new List<Slot>();
            // All takes every character slot, Ally the acting player's slots and Overlord the
            // opponent's; any other PlayerFilter value leaves the list empty.
            switch (targetPlayer)
            {
                case PlayerFilter.All:
                    targetSlots = duel.Battlefield.GetCharacterSlots();
                    break;
                case PlayerFilter.Ally:
                    targetSlots = duel.Battlefield.GetCharacterSlots(playerNo);
                    break;
                case PlayerFilter.Overlord:
                    targetSlots = duel.Battlefield.GetCharacterSlots(playerNo.GetOppositePlayerNo());
                    break;
            }

            //存在しないスロットへの実行だった場合何もしない
            if (targetSlots.Count == 0)
                return executions;

            //最も効果の出やすい場所を探して実行
            if (targetFilter == TargetFilter.Best)
            {
                var bestExecutions = ChooseBestSlot(duel, targetSlots, card);
                executions.AddRange(bestExecutions);
            }
            //フィルタ検索して実行
            else
            {
                //スロットの絞込み
                List<SlotEnum> slots = Targetting.ConvertSlotListToSlotEnumList(targetSlots);
                // Each filter narrows the candidates with Targetting.RANDOM passed to its helper,
                // and Random keeps a single slot; a filter value with no case leaves every slot,
                // so the first one is used.
                switch (targetFilter)
                {
                    case TargetFilter.HighestAttack:
                        slots = Targetting.GetMaximumAttackTarget(duel, slots, Targetting.RANDOM);
                        break;
                    case TargetFilter.LowestAttack:
                        slots = Targetting.GetMinimumAttackTarget(duel, slots, Targetting.RANDOM);
                        break;
                    case TargetFilter.HighestHp:
                        slots = Targetting.GetMaximumHpTarget(duel, slots, Targetting.RANDOM);
                        break;
                    case TargetFilter.LowestHp:
                        slots = Targetting.GetMinimumHpTarget(duel, slots, Targetting.RANDOM);
                        break;
                    case TargetFilter.Random:
                        slots = Targetting.GetRandomTargets(slots, Targetting.RANDOM, 1);
                        break;
                }

                //検索で絞られたものを取得
                targetSlots = Targetting.ConvertSlotEnumListToSlotList(duel, slots);

                //実行
                bool reuse = DuelCalculator.IsActionCardReusable(duel, card.CardId);
                // Only the first remaining slot is targeted, and the center display flag is always
                // true on this path.
                executions.Add(new UseActionCard(playerNo, targetSlots[0].SlotEnum, card.CardId, reuse, true));
            }

            //行動ログを貯める
            List<string> cardSource = new List<string>
                                      {
                                          "ActionCard",
                                          cardName,
                                      };
            // These records are queued whenever a target slot existed, whether Best or a filter
            // picked it.
            executions.Add(new ActionRecord(playerNo, cardSource, 1));

            executions.Add(new UseCardRecord(playerNo, UseCardEnum.ActionCard.ToString(), cardName));
            executions.Add(new ShowedCardRecord(playerNo, cardName, level));

            return executions;
        }

        /// <summary>
        /// Scores each valid slot by simulating the card's use there and comparing the result with
        /// the current duel using the AI player's score settings, then returns the chosen action's
        /// executions as processed against the real duel.
        /// </summary>
        public List<IExecution> ChooseBestSlot(Duel duel, List<Slot> slots, CardDesc card)
        {
            //スロットに置いた場合にも重複はあり得る
            List<IDuelAction> candidateActions = new List<IDuelAction>();
            var actionScorePairs = new List<AIActionScorePair>();

            var aiPlayer = duel.GetAIPlayer(playerNo);
            foreach (var slot in slots)
            {
                var script = new DuelActionUseActionCard(playerNo, card.CardId, slot.SlotEnum);
                // A slot becomes a candidate only if DuelActionUseActionCard validates for it on
                // the current duel.
                if (script.Validate(duel))
                    candidateActions.Add(script);
            }

            foreach (var action in candidateActions)
            {
                // Each candidate is scored by comparing the input duel with its simulated result,
                // from the acting player's side with aiPlayer.AIScore.
                var simulatedDuel = AICalculator.SimulateActionForAI(duel, action);
                var score = AICalculator.CalculateDuelScore(duel, simulatedDuel, playerNo, aiPlayer.AIScore);

                actionScorePairs.Add(new AIActionScorePair(action, score));
            }

            var selectedAction = AICalculator.SelectBestAction(actionScorePairs);
            // Only the chosen action's Process output is returned; nothing from the simulations is
            // queued.
            return selectedAction.Process(duel);
        }
    }
}
