/*
 * Builds and plays a reward screen: mail reward entries are merged into per-currency totals plus
 * per-card and per-leader rewards, and a hidden RewardSlotButton is instantiated under the product
 * container for each. Initialize must run before PlayPresentation, because it fills the slot lists
 * that the presentation walks. PlayPresentation slides the user profile into place and reveals
 * each currency slot on a DOTween sequence, with profile updates in between. When that sequence
 * completes, a coroutine dispatches a get-scene for each new card and each leader, then dispatches
 * ExitPlayReward. Card level-up messages refresh matching card slots while the screen is up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using static ZenviRen.UI.Modal.ModalModule;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using static UnityEngine.Object;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    using CardData = EvtaRel.Data.CardData;
    /// <summary>
    /// Holds the parsed totals and the created slots between Initialize and the presentation, so
    /// the two calls share all of the private state below.
    /// </summary>
    public class PlayRewardModule : Module
    {
        /// <summary>
        /// Separator instantiated between the currency slots and the card or leader slots, only
        /// when both groups are present.
        /// </summary>
        [SerializeField] private GameObject plusSlotPrefab;
        /// <summary>
        /// Parent of every slot; CleanUpReward wipes its children, and each new slot is moved to
        /// last sibling, so creation order is display order.
        /// </summary>
        [SerializeField] private GameObject product;
        /// <summary>
        /// Resolved by scene path; the presentation moves this profile and asks it to count up
        /// gold, exp and gem.
        /// </summary>
        [SceneObject("MainUILayoutCanvas/UserProfile")]
        private UserProfile userProfile;

        /// <summary>
        /// Full-screen overlay flashed white before each get-scene and flashed black when that
        /// scene reports completion.
        /// </summary>
        [SceneObject("OverlayCanvas/Transition")]
        private Image overlayImage;

        /// <summary>
        /// Pause appended after every revealed currency slot; the two Profile delays surround the
        /// profile update that gold, exp and gem slots trigger.
        /// </summary>
        public float TweenInterval;
        public float ProfilebeforeDelay;
        public float ProfileAfterDelay;

        #region PrivateVariable
        /// <summary>
        /// Running totals summed across all reward entries by ParseRewards and reset by
        /// CleanUpReward.
        /// </summary>
        private int rewardGold       = 0;
        private int rewardExp        = 0;
        private int rewardGem        = 0;
        private int rewardTicket     = 0;
        private int rewardPoint      = 0;
        /// <summary>
        /// Label for the catch-all point reward; each unmatched entry overwrites it, so with mixed
        /// unmatched types the summed count carries the last entry's name.
        /// </summary>
        private string rewardPointName      = null;
        /// <summary>
        /// Card name to total count, for all cards; SetRewardCardList later removes the new ones,
        /// so afterwards it holds only cards that were not new.
        /// </summary>
        private Dictionary<string, int> rewardCards    = new Dictionary<string, int>();
        /// <summary>
        /// Card name to total count for cards the CardModule reported as new; these become
        /// clickable slots with their own get-scene.
        /// </summary>
        private Dictionary<string, int> newRewardCards = new Dictionary<string, int>();
        /// <summary>
        /// One entry per leader reward entry, duplicates kept, so a repeated leader gets a slot for
        /// each entry.
        /// </summary>
        private List<string> leaderList = new List<string>();

        /// <summary>
        /// Slots per reward kind, in the order the presentation reveals them; currency lists hold
        /// at most one slot per Initialize.
        /// </summary>
        private List<RewardSlotButton> goldSlots   = new List<RewardSlotButton>();
        private List<RewardSlotButton> expSlots    = new List<RewardSlotButton>();
        private List<RewardSlotButton> gemSlots    = new List<RewardSlotButton>();
        private List<RewardSlotButton> pointSlots  = new List<RewardSlotButton>();
        private List<RewardSlotButton> ticketSlots = new List<RewardSlotButton>();
        private List<RewardSlotButton> cardSlots   = new List<RewardSlotButton>();
        private List<RewardSlotButton> newCardSlots = new List<RewardSlotButton>();
        private List<RewardSlotButton> leaderSlots = new List<RewardSlotButton>();
        #endregion

        /// <summary>
        /// Dispatched once the coroutine has run through every new card and leader.
        /// </summary>
        public class ExitPlayReward : MessageBase
        {
        }

        #region Public Methods
        /// <summary>
        /// Resets, parses and builds every slot in this order: currencies, optional plus separator,
        /// leaders, then cards. Example: 100 gold, 5 gems, two distinct cards and one leader give a
        /// count of 5, so the prefab size is left alone; 5 - 1 - 2 = 2 currency kinds with cards
        /// present, so a plus slot follows the gold and gem slots.
        /// </summary>
        public void Initialize(List<IEnumerable<MailRewardData>> rewards)
        {
            CleanUpReward();
            ParseRewards(rewards);

            // Counts each currency kind with a positive total once, each distinct card name once,
            // and each leader entry once.
            var rewardKindCounter = 0;

            if (rewardGold > 0)
            {
                rewardKindCounter++;
            }

            if (rewardExp > 0)
            {
                rewardKindCounter++;
            }

            if (rewardGem > 0)
            {
                rewardKindCounter++;
            }
            
            if (rewardPoint > 0)
            {
                rewardKindCounter++;
            }

            if(rewardTicket > 0)
            {
                rewardKindCounter++;
            }

            rewardKindCounter += rewardCards.Count;
            rewardKindCounter += leaderList.Count;

            // With four or fewer kinds, the plus prefab's sizeDelta is rewritten through
            // OverrideX(100) before any copy is instantiated, so the copy made below uses that
            // size.
            if (rewardKindCounter <= 4)
            {
                var tf = plusSlotPrefab.transform as RectTransform;
                tf.sizeDelta = tf.sizeDelta.OverrideX(100);
            }
            
            // Each setter also skips totals below 1, so this guard only avoids the calls when
            // there is nothing at all.
            if(rewardKindCounter > 0)
            {
                SetGoldText(rewardGold);
                SetExpText(rewardExp);
                SetGemText(rewardGem);
                SetPointText(rewardPoint, rewardPointName);
                SetTicketText(rewardTicket);
            }

            // The difference is the number of currency kinds; the separator needs both a currency
            // slot before it and a card or leader slot after it.
            if(rewardKindCounter - leaderList.Count - rewardCards.Count > 0)
            {
                if(leaderList.Count > 0 || rewardCards.Count > 0)
                {
                    var plusSlot = Instantiate(plusSlotPrefab, product.transform);
                    plusSlot.transform.SetAsLastSibling();
                }
            }

            // Leaders are created before cards, so they appear first after the separator.
            SetLeaderRewardList(leaderList);
            SetRewardCardList(rewardCards);
        }

        /// <summary>
        /// Flattens every owner's entries into the fields; counts of matching entries add up, and
        /// nothing is reset here, so CleanUpReward must run first.
        /// </summary>
        void ParseRewards(List<IEnumerable<MailRewardData>> rewards)
        {
            foreach(var rewardOwner in rewards)
            {
                foreach(var rewardClip in rewardOwner)
                {
                    // Product types are matched as exact strings; any type not listed falls to the
                    // point reward.
                    switch(rewardClip.ProductType)
                    {
                        case "Gold" :
                            rewardGold += rewardClip.Count;
                            break;

                        case "Exp" :
                            rewardExp += rewardClip.Count;
                            break;

                        case "Gem" :
                            rewardGem += rewardClip.Count;
                            break;

                        case "Leader" :
                            leaderList.Add(rewardClip.ProductName);
                            break;

                        // A card entry is added to rewardCards and, if new, also to
                        // newRewardCards, so a new card is counted in both until SetRewardCardList
                        // removes it from the first.
                        case "Card" :
                            if(rewardCards.ContainsKey(rewardClip.ProductName))
                            {
                                rewardCards[rewardClip.ProductName] += rewardClip.Count;
                            }
                            else
                            {
                                rewardCards.Add(rewardClip.ProductName, rewardClip.Count);                        
                            }

                            // The new-card check runs per entry, so several entries for one new
                            // card all add to the same newRewardCards total.
                            var cardModule = GameSystem.FindModule<CardModule>();

                            if (cardModule.IsNewCard(rewardClip.ProductName))
                            {
                                if (newRewardCards.ContainsKey(rewardClip.ProductName))
                                {
                                    newRewardCards[rewardClip.ProductName] += rewardClip.Count;
                                }
                                else
                                {
                                    newRewardCards.Add(rewardClip.ProductName, rewardClip.Count);
                                }
                            }
                            break;


                        case "InstantCompleteTicket" :
                            rewardTicket += rewardClip.Count;
                            break;

                        // Catch-all: the product name becomes the displayed money type and the
                        // count joins rewardPoint.
                        default :
                            rewardPointName = rewardClip.ProductName;
                            rewardPoint += rewardClip.Count;
                            break;                                                                                                                

                    }
                }
            }
        }

        /// <summary>
        /// Only exp, gold and gem reach the profile; points, tickets, cards and leaders are shown
        /// by slots alone.
        /// </summary>
        public void PlayPresentation()
        {
            PlayRewardProduction(rewardExp, rewardGold, rewardGem);
        }

        /// <summary>
        /// Receives the rewardCards field from Initialize and removes keys from it, which the
        /// level-up handler relies on for its lookups.
        /// </summary>
        public void SetRewardCardList(Dictionary<string, int> rewardCards)
        {
            if(rewardCards.Count == 0)
            {
                return;
            }

            
            // Removing new cards first keeps each card in exactly one slot list: plain slots for
            // old cards, clickable slots for new ones.
            foreach(var newCardItem in newRewardCards)
            {
                rewardCards.Remove(newCardItem.Key);
            }

            // Old cards are created before new ones, so new cards sit at the end of the container.
            foreach(var rewardCardPair in rewardCards)
            {
                cardSlots.Add(SetRewardCard(rewardCardPair.Key, rewardCardPair.Value, false));
            }

            // New card slots are created clickable, so they get the loop effect and the open
            // callback.
            foreach(var newCardPair in newRewardCards)
            {
                var newSlot = SetRewardCard(newCardPair.Key, newCardPair.Value, true);
                newCardSlots.Add(newSlot);
            }
        }

        /// <summary>
        /// Destroys the previous slots and zeroes every list and total, so Initialize can be called
        /// again for a new reward set.
        /// </summary>
        public void CleanUpReward()
        {
            product.transform.ClearChildren();
            goldSlots.Clear();
            expSlots.Clear();
            gemSlots.Clear();
            pointSlots.Clear();
            ticketSlots.Clear();
            cardSlots.Clear();
            newCardSlots.Clear();
            leaderSlots.Clear();
            leaderList.Clear();
            rewardCards.Clear();
            newRewardCards.Clear();
            rewardGold = 0;
            rewardExp = 0;
            rewardGem = 0;
            rewardPoint = 0;
            rewardTicket = 0;
        }

        /// <summary>
        /// Creates at most one slot per call, and only for a value of 1 or more; the exp, gem,
        /// point and ticket setters below follow the same rule.
        /// </summary>
        public void SetGoldText(int gold)
        {
            RewardSlotButton tempSlot;

            if (gold >= 1)
            {
                tempSlot = CreateCommonRewardCard(gold, "Gold");
                goldSlots.Add(tempSlot);
            }
        }

        public void SetExpText(int exp)
        {
            RewardSlotButton tempSlot;

            if (exp >= 1)
            {
                tempSlot = CreateCommonRewardCard(exp, "Exp");
                expSlots.Add(tempSlot);
            }
        }

        public void SetGemText(int gem)
        {
            RewardSlotButton tempSlot;

            if (gem >= 1)
            {
                tempSlot = CreateCommonRewardCard(gem, "Gem");
                gemSlots.Add(tempSlot);
            }
        }

        /// <summary>
        /// Uses the caller's name as the money type instead of a fixed one, since the point reward
        /// takes its name from the parsed entry.
        /// </summary>
        public void SetPointText(int point, string moneyType)
        {
            RewardSlotButton tempSlot;

            if (point >= 1)
            {
                tempSlot = CreateCommonRewardCard(point, moneyType);
                pointSlots.Add(tempSlot);
            }
        }

        public void SetTicketText(int ticket)
        {
            RewardSlotButton tempSlot;

            if (ticket >= 1)
            {
                tempSlot = CreateCommonRewardCard(ticket, "InstantCompleteTicket");
                ticketSlots.Add(tempSlot);
            }
        }

        /// <summary>
        /// The same flag marks the slot as new and makes it clickable; the open callback only acts
        /// when it is set.
        /// </summary>
        public RewardSlotButton SetRewardCard(string cardName, int count, bool clickable)
        {
            var cardData = CardDataRepository.GetCardData(cardName);
            GameObject tempObj;
            RewardSlotButton tempSlot;

            // Runs when a new slot is opened: a one-shot lens flare plays at the slot, a
            // CardClicked message is dispatched and the slot's idle tween is destroyed.
            tempSlot = CreateRewardCard(cardData, count, clickable, (obj) =>
            {
                if (clickable)
                {
                    var flareObj = EffectTool.PlayOnce("Prefabs/FX/Fx_UIRewards_Open_Lensflare", obj.transform, true);
                    flareObj.transform.localScale = Vector3.one;
                    // The flare is detached after spawning, so it keeps its world placement but is
                    // no longer parented to the slot.
                    flareObj.transform.SetParent(null);

                    new CardClicked().Dispatch();

                    obj.GetComponent<RewardSlotButton>().DestroyIdleTween();
                }
            });

            // Pooled loop effect marking an unopened new card; the name LoopEffect is what
            // PlayNewReward searches for when it despawns it.
            if (clickable)
            {
                tempObj = EffectPrefabPool.Spawn("Prefabs/FX/Fx_UIRewards_Open_Loop", tempSlot.transform);
                tempObj.transform.localScale = Vector3.one;
                tempObj.transform.SetParent(tempSlot.transform);
                tempObj.name = "LoopEffect";
            }

            return tempSlot;
        }

        /// <summary>
        /// Every card slot is created hidden, and clicking its compact card view opens the detail
        /// popup with upgrade setup for that card's current level.
        /// </summary>
        public RewardSlotButton CreateRewardCard(CardData cardData, int count, bool isNewCard, Action<GameObject> onOpenCard = null)
        {
            var card = UnityEngine.Object.Instantiate(BundleResources.Load<RewardSlotButton>(UIPrefabPath.RewardSlotButton), product.transform);
            card.transform.SetAsLastSibling();

            var cardComponent = card.transform.FindChildByName<ShowDetailCardPointerHandler>("CARD_Compact_RT");
            // Reads name and level from the clicked view at click time rather than from cardData,
            // so a level changed since creation is shown.
            cardComponent.OnClick = (cardView) =>
            {
                var cardInfo = cardView.GetCardInfo();

                var popup = new OpenDetailCardPopup();
                popup.CardData = CardDataRepository.GetCardData(cardInfo.CardName);
                popup.Level = cardInfo.Level;
                popup.SetupUpgrade = true;
                popup.Dispatch();
            };

            // Slot kind Card with the card's data name; the level-up handler matches slots by this
            // name.
            card.SetData("Card", cardData.name, count);

            if(isNewCard)
            {
                card.SetNewCard(onOpenCard);
            }


            // Slots stay hidden until something calls Show; the presentation sequence does so for
            // currency slots.
            card.Hide();

            return card;
        }

        /// <summary>
        /// Same as CreateRewardCard, with the Leader slot kind and no detail popup on click.
        /// </summary>
        public RewardSlotButton CreateRewardLeader(CardData cardData, int count, bool isNewCard, Action<GameObject> onOpenCard = null)
        {
            var card = UnityEngine.Object.Instantiate(BundleResources.Load<RewardSlotButton>(UIPrefabPath.RewardSlotButton), product.transform);
            card.transform.SetAsLastSibling();
            card.SetData("Leader", cardData.name, count);

            if(isNewCard)
            {
                card.SetNewCard(onOpenCard);
            }
            
            card.Hide();

            return card;
        }

        /// <summary>
        /// Currency slot of kind Money; moneyType is Gold, Exp, Gem, InstantCompleteTicket or the
        /// parsed point name.
        /// </summary>
        public RewardSlotButton CreateCommonRewardCard(int count, string moneyType)
        {
            var card = UnityEngine.Object.Instantiate(BundleResources.Load<RewardSlotButton>(UIPrefabPath.RewardSlotButton), product.transform);
            card.transform.SetAsLastSibling();
            card.SetData("Money", moneyType, count);
            card.Hide();

            return card;
        }

        /// <summary>
        /// Every leader gets count 1 and is treated as new, so all leader slots are clickable and
        /// carry the loop effect.
        /// </summary>
        public void SetLeaderRewardList(List<string> leaderList)
        {
            if(leaderList.Count == 0)
            {
                return;
            }

            foreach (var leader in leaderList)
            {
                var leaderSlot = SetLeaderReward(leader, 1, true);
                leaderSlots.Add(leaderSlot);
            }
        }

        /// <summary>
        /// Same flow as SetRewardCard, except the open callback always runs its flare and dispatch,
        /// with no check on the flag.
        /// </summary>
        public RewardSlotButton SetLeaderReward(string cardName, int count, bool isNewCard)
        {
            var cardData = CardDataRepository.GetCardData(cardName);
            RewardSlotButton tempSlot;

            tempSlot = CreateRewardLeader(cardData, count, isNewCard, (obj) =>
            {
                var tempObj = EffectTool.PlayOnce("Prefabs/FX/Fx_UIRewards_Open_Lensflare", obj.transform, true);
                tempObj.transform.localScale = Vector3.one;
                tempObj.transform.SetParent(null);

                new CardClicked().Dispatch();

                obj.GetComponent<RewardSlotButton>().DestroyIdleTween();
            });

            if(isNewCard)
            {
                var tempObj = EffectPrefabPool.Spawn("Prefabs/FX/Fx_UIRewards_Open_Loop", tempSlot.transform);
                tempObj.transform.localScale = Vector3.one;
                tempObj.transform.SetParent(tempSlot.transform);
                tempObj.name = "LoopEffect";
            }

            return tempSlot;
        }
        #endregion

        #region Privates

        #region EventRegion
        /// <summary>
        /// Dispatched when a new card or leader slot is opened.
        /// </summary>
        private class CardClicked : MessageBase
        {
        }
        #endregion

        #region Handler
        /// <summary>
        /// Refreshes each slot showing the levelled card by re-applying its data with the stored
        /// count.
        /// </summary>
        [Handler]
        void Handler(CardLevelUpModule.UpdateCardLevel msg)
        {
            foreach(var slot in cardSlots)
            {
                if(slot.CardName == msg.CardName)
                {
                    // Safe lookup: cardSlots hold only names still in rewardCards after
                    // SetRewardCardList removed the new ones.
                    slot.SetData("Card", msg.CardName, rewardCards[msg.CardName]);
                }
            }

            foreach(var slot in newCardSlots)
            {
                if(slot.CardName == msg.CardName)
                {
                    // New card slots were built from newRewardCards, so their names are keys
                    // there.
                    slot.SetData("Card", msg.CardName, newRewardCards[msg.CardName]);
                }
            }
        }
        #endregion

        #region PlayProduction
        /// <summary>
        /// Parameters arrive as exp, gold, gem, the order PlayPresentation passes them.
        /// </summary>
        void PlayRewardProduction(int addedExp, int addedGold, int addedGem)
        {
            userProfile.InitProductReward(addedExp, addedGold, addedGem);

            var rectTf = userProfile.transform as RectTransform;
            var prevPos = rectTf.localPosition;

            // Subtracting up times -80 adds 80 units along up, so the profile starts 80 units
            // above its position and the tween below returns it there over 0.3 s.
            rectTf.localPosition = rectTf.localPosition - Vector3.up * -80; 

            userProfile.SkipProduct();

            var seq = DOTween.Sequence()
            .Append(DOTween.To(
                () => rectTf.localPosition,
                v => rectTf.localPosition = v,
                prevPos,
                0.3f
            )
            .SetEase(Ease.Linear));
            seq.Play();

            // Tells the profile to show while the slide-in runs.
            var windowReady = new UserProfile.Show();

            windowReady.IsShow = true;
            windowReady.Dispatch();

            // Second sequence, separate from the slide, that reveals slots one after another in
            // list order: gold, exp, gem, points, tickets.
            seq = DOTween.Sequence();

            // Each gold step: show the slot, wait ProfilebeforeDelay, update the profile's gold,
            // then wait ProfileAfterDelay plus TweenInterval.
            foreach (var slot in goldSlots)
            {
                seq.AppendCallbackFix(() => slot.Show());
                seq.AppendIntervalFix(ProfilebeforeDelay);
                seq.AppendCallbackFix(() => userProfile.UpdateGold());
                seq.AppendIntervalFix(ProfileAfterDelay);
                seq.AppendIntervalFix(TweenInterval);
            }

            foreach (var slot in expSlots)
            {
                seq.AppendCallbackFix(() => slot.Show());
                seq.AppendIntervalFix(ProfilebeforeDelay);
                seq.AppendCallbackFix(() => userProfile.UpdateExp());
                seq.AppendIntervalFix(ProfileAfterDelay);
                seq.AppendIntervalFix(TweenInterval);
            }

            foreach (var slot in gemSlots)
            {
                seq.AppendCallbackFix(() => slot.Show());
                seq.AppendIntervalFix(ProfilebeforeDelay);
                seq.AppendCallbackFix(() => userProfile.UpdateGem());
                seq.AppendIntervalFix(ProfileAfterDelay);
                seq.AppendIntervalFix(TweenInterval);
            }

            // Points and tickets have no profile counter, so their steps are only a reveal
            // followed by TweenInterval.
            foreach (var slot in pointSlots)
            {
                seq.AppendCallbackFix(() => slot.Show());
                seq.AppendIntervalFix(TweenInterval);
            }

            foreach (var slot in ticketSlots)
            {
                seq.AppendCallbackFix(() => slot.Show());
                seq.AppendIntervalFix(TweenInterval);
            }

            // New card and leader scenes start only after every currency slot has been revealed.
            seq.OnComplete(() => Chore.Execute(PlayNewReward));
        }

        /// <summary>
        /// Coroutine that dispatches one get-scene per new card, then one per leader, and finally
        /// ExitPlayReward.
        /// </summary>
        IEnumerator PlayNewReward()
        {
            var cardGetData = PresentationDataRepository.Data.CardGetData;

            // Only newCardSlots are iterated, which after SetRewardCardList hold the cards that
            // are new; cardSlots get no scene here.
            foreach (var slot in newCardSlots)
            {
                var currentSlot = slot;

                // Yields a single frame per slot; nothing here waits for a scene's OnComplete
                // before moving on.
                yield return null;
                overlayImage.SetActive(true);
                overlayImage.color = new Color(1, 1, 1, 1);
                // White flash: the overlay starts opaque white and fades to clear over the
                // configured duration, then is deactivated.
                overlayImage.DOFade(0, cardGetData.StartWhiteFadeInDuration).OnComplete(() => overlayImage.SetActive(false));

                // Given to the get-scene to run when it finishes: a black overlay that fades out
                // over 0.5 s and then deactivates.
                Action onComplete = () =>
                {
                    overlayImage.SetActive(true);
                    overlayImage.color = new Color(0, 0, 0, 1);
                    overlayImage.DOFade(0f, 0.5f).OnComplete(() => overlayImage.SetActive(false));
                };

                var showCardGet = new ShowCardGet();
                showCardGet.CardName   = currentSlot.CardName;
                showCardGet.OnComplete = onComplete;
                
                showCardGet.Dispatch();

                // The loop effect is returned to the pool once its card's scene has been
                // dispatched.
                var loopEffect = currentSlot.transform.FindChildByName("LoopEffect");

                if(loopEffect != null)
                {
                    EffectPrefabPool.Despawn(loopEffect);
                }

                
            }
            
            // Leader scenes reuse the card timing data and follow the same flash, dispatch and
            // despawn steps.
            foreach (var slot in leaderSlots)
            {
                var currentSlot = slot;

                yield return null;
                overlayImage.SetActive(true);
                overlayImage.color = new Color(1, 1, 1, 1);
                overlayImage.DOFade(0, cardGetData.StartWhiteFadeInDuration).OnComplete(() => overlayImage.SetActive(false));

                Action onComplete = () =>
                {
                    overlayImage.SetActive(true);
                    overlayImage.color = new Color(0, 0, 0, 1);
                    overlayImage.DOFade(0f, 0.5f).OnComplete(() => overlayImage.SetActive(false));
                };

                var showLeaderGet = new ShowLeaderGet();
                showLeaderGet.LeaderName   = currentSlot.CardName;
                showLeaderGet.OnComplete = onComplete;
                
                showLeaderGet.Dispatch();

                var loopEffect = currentSlot.transform.FindChildByName("LoopEffect");

                if(loopEffect != null)
                {
                    EffectPrefabPool.Despawn(loopEffect);
                }

                
            }

            // Leaves the overlay inactive even if a flash tween is still pending.
            overlayImage.SetActive(false);
            new ExitPlayReward().Dispatch(); // the end of the presentation, which the result screens and AlertGoalModule wait for
        }

        /// <summary>
        /// Runs one card get-scene for a slot with the same steps as the coroutine loop, but passes
        /// true when despawning the loop effect.
        /// </summary>
        void PlayCardGetScene(RewardSlotButton currentSlot)
        {           
            var cardGetData = PresentationDataRepository.Data.CardGetData;
            
            overlayImage.SetActive(true);
            overlayImage.color = new Color(1, 1, 1, 1);
            overlayImage.DOFade(0, cardGetData.StartWhiteFadeInDuration).OnComplete(() => overlayImage.SetActive(false));

            Action onComplete = () =>
            {
                overlayImage.SetActive(true);
                overlayImage.color = new Color(0, 0, 0, 1);
                overlayImage.DOFade(0f, 0.5f).OnComplete(() => overlayImage.SetActive(false));
            };

            var showCardGet = new ShowCardGet();
            showCardGet.CardName   = currentSlot.CardName;
            showCardGet.OnComplete = onComplete;
            
            showCardGet.Dispatch();

            var loopEffect = currentSlot.transform.FindChildByName("LoopEffect");

            if(loopEffect != null)
            {
                EffectPrefabPool.Despawn(loopEffect, true);
            }
        }

        /// <summary>
        /// Leader counterpart of PlayCardGetScene, dispatching ShowLeaderGet with the slot's name.
        /// </summary>
        void PlayLeaderGetScene(RewardSlotButton currentSlot)
        {
            var cardGetData = PresentationDataRepository.Data.CardGetData;
            
            overlayImage.SetActive(true);
            overlayImage.color = new Color(1, 1, 1, 1);
            overlayImage.DOFade(0, cardGetData.StartWhiteFadeInDuration).OnComplete(() => overlayImage.SetActive(false));

            Action onComplete = () =>
            {
                overlayImage.SetActive(true);
                overlayImage.color = new Color(0, 0, 0, 1);
                overlayImage.DOFade(0f, 0.5f).OnComplete(() => overlayImage.SetActive(false));
            };

            var showLeaderGet = new ShowLeaderGet();
            showLeaderGet.LeaderName   = currentSlot.CardName;
            showLeaderGet.OnComplete = onComplete;
            
            showLeaderGet.Dispatch();

            var loopEffect = currentSlot.transform.FindChildByName("LoopEffect");

            if(loopEffect != null)
            {
                EffectPrefabPool.Despawn(loopEffect, true);
            }
        }
        #endregion


        #endregion
    }
}
