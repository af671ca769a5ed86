// 行動カード使用

using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;


namespace EvtaRel.Duel.Action
{
    public class UseActionCardScript : DuelActionBase
    {
        [JsonProperty] private readonly string cardName;
        [JsonProperty] private readonly SlotEnum? slotEnum;
        /// <summary>
        /// level is used only for a newly created token and for the ShowedCardRecord; a card found
        /// in the library or hand keeps its own level.
        /// </summary>
        [JsonProperty] private readonly int level;
        [JsonProperty] public readonly bool IsShowCenter;

        [JsonConstructor]
        public UseActionCardScript(PlayerNo playerNo, SlotEnum? slotEnum, string cardName, int level = 1,
                                   bool isShowCenter = true) : base(playerNo)
        {
            this.slotEnum = slotEnum;
            this.cardName = cardName;
            this.level = level;
            IsShowCenter = isShowCenter;
        }

        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
                return false; // VSモードでは使用不可

            var cardData = duel.CardFactory.GetCardData(cardName);
            // Only EventCard data passes; the card need not be in the library or hand, because
            // Process creates a token in that case.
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
            // The library is searched before the hand, so a library copy is used through
            // UseActionCardFromLibrary even when the hand also holds one.
            card = library.FindCardByName(cardName);
            if (card != null)
            {
                //デッキから出す場合は AlwaysReuse をみる
                bool reuse = DuelCalculator.IsActionCardReusable(duel, card.CardId);
                executions.Add(new UseActionCardFromLibrary(playerNo, slotEnum, card.CardId, reuse, IsShowCenter));
            }
            else
            {
                //手札にこの行動カードがあるか調べる
                Hand hand = player.GetHand();
                card = hand.FindCardByName(cardName);
                if (card == null)
                {
                    //無かったのでトークン使用と想定して追加する
                    int tokenCardId = duel.GetNextTokenId(playerNo);
                    CardData cardData = duel.CardFactory.GetCardData(cardName);
                    var newCard = new CardDesc(cardName, tokenCardId, level, playerNo, cardData.cost, true,
                                               false, false);

                    executions.Add(new RegisterTokenCard(playerNo, newCard));
                    executions.Add(new AddHandCard(playerNo, tokenCardId));
                    card = newCard;
                }

                //手札から使っている場合は常に使う
                bool reuse = DuelCalculator.IsActionCardReusable(duel, card.CardId);
                executions.Add(new UseActionCard(playerNo, slotEnum, card.CardId, reuse, IsShowCenter));
            }

            //行動ログを貯める
            List<string> cardSource = new List<string>
                                      {
                                          "ActionCard",
                                          cardName,
                                      };
            // All three records are queued on every path, with one ActionRecord entry made from
            // the "ActionCard" tag and the card name.
            executions.Add(new ActionRecord(playerNo, cardSource, 1));

            executions.Add(new UseCardRecord(playerNo, UseCardEnum.ActionCard.ToString(), cardName));
            executions.Add(new ShowedCardRecord(playerNo, cardName, level));

            return executions;
        }
    }
}
