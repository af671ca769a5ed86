/*
 * Draws one reward entry: a state selector shows the kind, the card and leader views show cards,
 * and a label shows the amount. The full SetData records the type and name in public properties
 * and routes known types through its own lazily built table to six branches. Any other type falls
 * back to a selector state named after the type. The ProductData and ProductType overloads convert
 * to strings and call it, while the type-only form just switches the state. The full form writes
 * the count label at the end of every path.
 */
using static ZenviRen.CardModule;
using ZenviRen.Data;
using ZenviRen.UI.StateSelector;
using Melvezo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class RewardSlot_V2 : MVUIPartBehaviour
    {
        [SceneObject("./")]
        private StateSelector_V3 selector;

        [SceneObject("./CARD_Compact_RT")]
        private CardView cardView;

        [SceneObject("./CARD_Leader_Compact")]
        private CardView leaderCardView;

        [SceneObject("./CountText")]
        private Text countText;


        /// <summary>
        /// Kept from the last full SetData call so other code can read which product the slot
        /// shows; the type-only form leaves them unchanged.
        /// </summary>
        public string ProductType { get; private set; }
        public string ProductName { get; private set; }

        /// <summary>
        /// Separate from RewardIcon's table but holds the same entries. It is created on first use
        /// and shared by all slots, with RandomBox and CardPack both on branch 2.
        /// </summary>
        static Dictionary<string, int> dic = null;

        public void SetData(string type)
        {
            var set = false;

            set = this.selector.Set(type);

            if (set == false)
                Debug.LogWarning($"RewardIcon에 알맞는 상태선택기가 없습니다. Type: {type}");
        }

        public void SetData(ProductData data)
        {
            SetData(data.Type.ToString(), data.Name, data.Count, data.Image);
        }

        public void SetData(ProductType type, string name, int count, string image = null)
        {
            SetData(type.ToString(), name, count, image);
        }

        public void SetData(string type, string name, int count, string image = null)
        {
            this.ProductType = type;
            this.ProductName = name;

            // A null type skips the table, since Dictionary lookup rejects a null key, and goes
            // straight to the selector and its warning.
            if (type == null)
            {
                var set = selector.Set(type);
                if (set == false)
                {
                    Debug.LogWarning($"RewardIcon에 알맞는 상태선택기가 없습니다. ProductType:{type}");
                }
            }
            else
            {
                if (dic == null)
                {
                    dic = new Dictionary<string, int>(7);
                    dic.Add("Card", 0);
                    dic.Add("Leader", 1);
                    dic.Add("RandomBox", 2);
                    dic.Add("CardPack", 2);
                    dic.Add("Money", 3);
                    dic.Add("Exp", 4);
                    dic.Add("Cash", 5);
                }

                if (dic.TryGetValue(type, out int Type))
                {

                    switch (Type)
                    {
                        // For cards, the level comes from a GetCardLevel query on the card's name,
                        // while leaders are drawn at level 1.
                        case 0: //Card
                            this.selector.Set(type);
                            var card = CardDataRepository.GetCardData(name);
                            if (card != null)
                            {
                                var query = new GetCardLevel();
                                query.CardName = card.name;
                                query.Query();
                                this.cardView.Set(card, query.Level, 0);
                            }
                            else
                                Debug.LogWarning($"CardData가 없습니다. cardname: {name}");
                            break;
                        case 1: //Leader
                            this.selector.Set(type);
                            var cardData = CardDataRepository.GetCardData(name);
                            if (cardData != null)
                            {
                                this.leaderCardView.Set(cardData, 1, 0);
                            }
                            else
                            {
                                Debug.LogWarning($"CardData가 없습니다. cardname: {name}");
                            }
                            break;
                        // The state comes only from the name here. Tests run Common, Uncommon,
                        // Rare, Epic with case-sensitive matching, so 'UncommonCardPack' reaches
                        // the Uncommon branch. Names without 'Card' get RandomCard.
                        case 2: //RandomBox
                            if (name.Contains("Card"))
                            {
                                if (name.Contains("Common"))
                                {
                                    this.selector.Set("CommonRandomCard");
                                }
                                else if (name.Contains("Uncommon"))
                                {
                                    this.selector.Set("UncommonRandomCard");
                                }
                                else if (name.Contains("Rare"))
                                {
                                    this.selector.Set("RareRandomCard");
                                }
                                else if (name.Contains("Epic"))
                                {
                                    this.selector.Set("EpicRandomCard");
                                }
                                else
                                {
                                    this.selector.Set("RandomCard");
                                }
                            }
                            else
                            {
                                this.selector.Set("RandomCard");
                            }
                            break;
                        case 3: //Money
                            // Money uses the name as the state, Exp uses the type, and Cash uses
                            // the name with 'Cash' stripped.
                            selector.Set(name);
                            break;
                        case 4: //Exp
                            selector.Set(type);
                            break;
                        case 5: //Cash
                            selector.Set(name.Replace("Cash", string.Empty));
                            break;
                        // Unreachable with the table as built, since every value is 0–5.
                        default:
                            {
                                var set = selector.Set(type);
                                if (set == false)
                                {
                                    Debug.LogWarning($"RewardIcon에 알맞는 상태선택기가 없습니다. ProductType:{type}");
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Types not in the table are tried directly as state names.
                    var iconSet = selector.Set(type);

                    if (iconSet == false)
                    {
                        Debug.LogWarning($"RewardIcon에 알맞는 상태선택기가 없습니다. ProductType:{type}");
                    }
                }
            }

            // Written on every path, including unknown and null types, so a count of 3 shows '+3'.
            this.countText.text = $"+{count}";
        }
    }
}
