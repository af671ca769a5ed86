/*
 * Shows a popup of the cards received from a deck purchase, then reveals them with flip
 * animations. Awake wires up closing and sounds and collects the card slots once, and Start hides
 * every slot and the popup itself. A BuyDeckItemCall message opens the popup, sets the title and
 * deck-count text, turns the pack's card keys into card data in order, hides the slots and starts
 * the SetDeck coroutine. SetDeck flips the slots onto their backs, fills them, then flips them
 * face up, holding back slots whose image is still loading until the load finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen;
using ZenviRen.UI;
using EvtaRel.Data;
using ZenviRen.Data;
using ZenviRen.Localization;
using IxmeZa;
using DG.Tweening;
using Melvezo;
using ZenviRen.Sound;

namespace ZenviRen.UI.Shop
{
    using static ZenviRen.Data.DB;
    public class DeckItemCardListPopup : BasePopup
    {
        [Injection] private DeckModule deckModule = null;
        [SceneObject("./Background")] private BackgroundTrigger bgTrigger = null;
        [SceneObject("./Root/ConfirmButton")] private Button confirmButton = null;
        [SceneObject("./DeckCardList")] private Transform cardListRoot = null;
        [SceneObject("./TitleText")] private Text titleText = null;
        [SceneObject("./SubText")] private Text subText = null;

        /// <summary>
        /// Length of one whole flip, split into two halves: 0.2 gives 0.1 s to squash and 0.1 s to
        /// grow back.
        /// </summary>
        private float duration = 0.2f;
        /// <summary>
        /// The first half scales to Vector3.up * yScale = (0, -1, 0), so the card collapses to zero
        /// width while turning over vertically, which hides the face change at the midpoint.
        /// </summary>
        private float yScale = -1.0f;
        private Ease openEase = Ease.InSine;
        private Ease reverseEase = Ease.OutSine;
        /// <summary>
        /// Pause after each card's flip starts, staggering the cards; with 10 slots the first pass
        /// takes about 0.5 s.
        /// </summary>
        private float interval = 0.05f;
        private float wait = 0.01f;
        /// <summary>
        /// Card slots in hierarchy order; slot i shows the pack's card i.
        /// </summary>
        private List<CardViewImage> deckCardList = null;

        protected override void Awake()
        {
            base.Awake();
            // Both the background and the confirm button close the popup, and each also gets its
            // own sound listener below.
            bgTrigger.AddListener(Close);
            confirmButton.onClick.AddListener(Close);

            bgTrigger.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger);
            });

            confirmButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, confirmButton);
            });

            // Collected once; GetComponentsInChildren without includeInactive skips inactive
            // objects, so only slots active at Awake are used.
            deckCardList = new List<CardViewImage>(cardListRoot.GetComponentsInChildren<CardViewImage>());
        }

        protected override void Start()
        {
            base.Start();

            foreach (CardViewImage cardView in deckCardList)
            {
                cardView.SetActive(false);
            }
            // Stays hidden until a purchase message calls Open.
            gameObject.SetActive(false);
        }

        [Handler]
        public void OnHandle(ShopMessage.BuyDeckItemCall msg)
        {
            Open();

            string titleTranslateKey;

            // Supply packs use their own title key; both keys take the display name as format
            // argument.
            if(msg.IsSupplyPack)
            {
                titleTranslateKey = "Text/DuelResultScene/DeckItemPopup/Title/IsSupplyPack";
            }
            else
            {
                titleTranslateKey = "Text/ShopScene/Root/PopupCanvas/DeckItemPopup/Root/TitleText/456F8780";
            }   

            titleText.SetTextTranslator(titleTranslateKey, msg.DisplayName);

            int deckCount = deckModule.GetDeckCount();

            // The deck-count line is shown only when the purchase adds a deck, but its text is
            // reformatted with the current count either way.
            subText.gameObject.SetActive(msg.IsAddDeck);
            subText.GetComponent<TextTranslator>().SetStringFormatArgs(deckCount);
            subText.GetComponent<TextTranslator>().ApplyTranslate(null);

            List<CardData> cardDataList = new List<CardData>();

            // Keeps the pack's order so card i lands in slot i; any null result stays in place and
            // later hides that slot.
            foreach (string cardKey in msg.CardPack)
            {
                cardDataList.Add(CardDataRepository.GetCardData(cardKey));
            }

            // Hides every slot first so cards from an earlier purchase are not shown before the
            // new flips start.
            foreach (CardViewImage cardView in deckCardList)
            {
                cardView.SetActive(false);
            }

            Chore.Execute(SetDeck(cardDataList));
        }

        /// <summary>
        /// cardDataList needs at least deckCardList.Count entries, because both lists are read at
        /// the same index.
        /// </summary>
        IEnumerator SetDeck(List<CardData> cardDataList)
        {
            for (int i = 0; i < deckCardList.Count; i++)
            {
                // Pass one: a null entry flips the slot away, any other flips it onto its back;
                // both helpers return true, so every slot waits one interval.
                bool played = cardDataList[i] == null ? PlayCardRemove(deckCardList[i]) : PlayCardReverse(deckCardList[i]);

                if (played)
                    yield return WaitFor.Seconds(interval);
            }

            yield return WaitFor.Seconds(wait);

            // Pass two fills each slot while its back is showing; setting a card can leave it
            // loading, which the next pass checks through IsLoading.
            for (int i = 0; i < deckCardList.Count; i++)
            {
                if (deckCardList[i] == null || cardDataList[i] == null)
                    continue;

                deckCardList[i].Set(cardDataList[i], 1, 0);
            }

            // Slots still loading are set aside so ready cards open without waiting on them.
            Queue<CardViewImage> imageWaitQueue = new Queue<CardViewImage>();

            for (int i = 0; i < deckCardList.Count; i++)
            {
                if (deckCardList[i] == null)
                    continue;

                if (deckCardList[i].IsLoading)
                {
                    imageWaitQueue.Enqueue(deckCardList[i]);
                    continue;
                }

                PlayCardOpen(deckCardList[i]);
                yield return WaitFor.Seconds(interval);
            }

            yield return WaitFor.Seconds(wait);

            // Pass four opens each held slot in queue order, polling once per frame until its
            // image has loaded.
            while (imageWaitQueue.Count > 0)
            {
                CardViewImage cardView = imageWaitQueue.Dequeue();

                if (cardView == null)
                    continue;

                while (cardView.IsLoading)
                {
                    yield return null;
                }

                PlayCardOpen(cardView);
                yield return WaitFor.Seconds(interval);
            }
        }

        bool PlayCardRemove(CardViewImage cardView)
        {
            // Stops any running flip on this view before starting a new one, so two sequences
            // never drive its scale at once; the pool is keyed by the view's hash.
            ActiveTweenPool.Instance.Kill(cardView.GetHashCode(), false);

            Sequence sequence = DOTween.Sequence();
            sequence.Append(cardView.transform.DOScale(Vector3.up * yScale, duration * 0.5f).SetEase(openEase));
            // Runs between the halves, while the card has zero width, so the slot disappears
            // mid-turn.
            sequence.AppendCallbackFix(() =>
            {
                cardView.SetActive(false);
            });
            sequence.Append(cardView.transform.DOScale(Vector3.one, duration * 0.5f).SetEase(reverseEase));
            sequence.Play();

            ActiveTweenPool.Instance.Add(cardView.GetHashCode(), sequence);

            return true;
        }

        bool PlayCardReverse(CardViewImage cardView)
        {
            ActiveTweenPool.Instance.Kill(cardView.GetHashCode(), false);

            Sequence sequence = DOTween.Sequence();
            sequence.Append(cardView.transform.DOScale(Vector3.up * yScale, duration * 0.5f).SetEase(openEase));
            sequence.AppendCallbackFix(() =>
            {
                cardView.SetActive(true);
                // Shows the back before SetDeck's second pass sets the card data.
                cardView.IsBackSide = true;
            });
            sequence.Append(cardView.transform.DOScale(Vector3.one, duration * 0.5f).SetEase(reverseEase));
            sequence.Play();

            ActiveTweenPool.Instance.Add(cardView.GetHashCode(), sequence);

            return true;
        }

        bool PlayCardOpen(CardViewImage cardView)
        {
            // A missing view is skipped and reported as not played.
            if (cardView == null)
                return false;

            ActiveTweenPool.Instance.Kill(cardView.GetHashCode(), false);

            Sequence sequence = DOTween.Sequence();
            sequence.Append(cardView.transform.DOScale(Vector3.up * yScale, duration * 0.5f).SetEase(openEase));
            sequence.AppendCallbackFix(() =>
            {
                // The face is swapped at zero width, the midpoint of the flip.
                cardView.IsBackSide = false;
            });
            sequence.Append(cardView.transform.DOScale(Vector3.one, duration * 0.5f).SetEase(reverseEase));
            sequence.Play();

            ActiveTweenPool.Instance.Add(cardView.GetHashCode(), sequence);

            return true;
        }
    }
}
