/*
 * Picks how a reward or product is drawn by switching a state selector and, for some kinds,
 * filling a card view or icon sprite. The string SetData maps the type through a shared lookup
 * table to one of six branches. The ProductData and ProductType overloads turn their type into a
 * string and pass it on. Null or unlisted types fall back to a selector state named after the
 * type, with a warning when no such state exists.
 */
using ZenviRen.Data;
using Melvezo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class RewardIcon : MVUIPartBehaviour
    {
        [SceneObject("./")]
        private UI.StateSelector.StateSelector_V3 selector;

        [SceneObject("./IconImage")]
        private Image iconImage;

        [SceneObject("./CARD_Compact_RT")]
        private CardView cardView;

        [SceneObject("./CARD_Leader_Compact")]
        private CardView leaderCardView;

        /// <summary>
        /// Built once on first use and shared by every RewardIcon. RandomBox and CardPack both map
        /// to branch 2.
        /// </summary>
        static Dictionary<string, int> dic = null;
        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Type-only form: sets the state directly without the lookup table and warns if no state
        /// matches.
        /// </summary>
        public void SetData(string type)
        {
            var set = false;

            set = this.selector.Set(type);

            if (set == false)
                Debug.LogWarning($"RewardIcon에 알맞는 상태선택기가 없습니다. RewardType:{type}");
        }

        public void SetData(ProductData data)
        {
            SetData(data.Type.ToString(), data.Name, data.Image);
        }

        public void SetData(ProductType type, string name, string image = null)
        {
            SetData(type.ToString(), name, image);
        }

        public void SetData(string type, string name, string image = null)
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

            // The null test comes first because Dictionary lookup rejects a null key.
            if (type == null || dic.TryGetValue(type, out int result) == false)
            {
                var iconSet = this.selector.Set(type);

                if (iconSet == false)
                {
                    Debug.LogWarning($"RewardIcon에 알맞는 상태선택기가 없습니다. ProductType:{type}");
                }
                return;
            }

            switch (result)
            {
                // Card and Leader use the type as the state name and draw the named card in the
                // matching view with the level argument fixed at 1. An unknown card name only logs
                // a warning.
                case 0: //Card
                    {
                        this.selector.Set(type);
                        var card = CardDataRepository.GetCardData(name);
                        if (card != null)
                        {
                            this.cardView.Set(card, 1, 0);
                        }
                        else
                            Debug.LogWarning($"CardData가 없습니다. cardname: {name}");
                    }
                    break;
                case 1: //Leader
                    {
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
                    }
                    break;
                case 2: //RandomBox
                    {
                        // The random box record's image takes precedence. The image argument is
                        // used only when no record exists for the name.
                        var data = RandomBoxDataRepository.GetRandomBoxData(name);

                        var imagePath = data == null ? image : data.Image;
                        // With no image, the state comes from substrings of the name, tested in
                        // the order Common, Uncommon, Rare, Epic. Matching is case-sensitive, so
                        // 'Uncommon' does not pass the 'Common' test. Names without 'Card', or
                        // without any of those words, get RandomCard; for example, 'RareCardBox'
                        // selects RareRandomCard.
                        if (imagePath.IsNullOrEmpty())
                        {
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
                        }
                        else
                        {
                            this.selector.Set("RandomBox");

                            // The sprite is loaded from the bundle by path and resized to its
                            // native size.
                            this.iconImage.sprite = IxmeZa.BundleResources.Load<Sprite>(imagePath);
                            this.iconImage.SetNativeSize();
                        }
                    }
                    break;
                case 3: //Money
                    // Money uses the product name as the state, Exp uses the type, and Cash uses
                    // the name with every 'Cash' removed, so 'CashLarge' selects 'Large'.
                    this.selector.Set(name);
                    break;
                case 4: //Exp
                    this.selector.Set(type);
                    break;
                case 5: //Cash
                    this.selector.Set(name.Replace("Cash", string.Empty));
                    break;
                // Reached only if the table gains a value outside 0–5.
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
    }
}
