/*
 * Shows a popup with an enlarged card and use, move and discard buttons, and records which button
 * dismissed it as a mode that callers read through IsUseMode, IsMoveMode and IsDiscardMode. Open
 * activates the popup, pushes it onto the modal stack, spawns a detail card view from the pool,
 * picks which buttons appear and starts the open tween. Close dispatches hide messages and starts
 * the close tween, whose completion despawns the card, deactivates the object, pops the modal and
 * replies to any pending close request. Both tweens are stored under this object's hash code, so
 * starting one kills the other.
 */
using System.Collections;
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using ZenviRen.UI.Modal;
using EvtaRel;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using static MVUIInputModule;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Cutscene;
using ZenviRen.Sound;

#pragma warning disable 649
namespace ZenviRen.UI
{
    public partial class DetailCardModule : Module, IPopup
    {
        private GameObject cardSprite;
        private GameObject cardSpritePosition;
        /// <summary>
        /// Its activeSelf is the open or closed state checked by Open, Close, IsOpen and the close
        /// request handler.
        /// </summary>
        [SerializeField] private GameObject gameObject;
        [Melvezo.SceneObject("Front UI Layer/BattlefieldDetailCardPopup")]
        private Transform transform;
        [Melvezo.SceneObject("Front UI Layer/BattlefieldDetailCardPopup/FlowText")]
        private FlowText flowText;
        [Melvezo.SceneObject("Front UI Layer/BattlefieldDetailCardPopup")]
        private DetailCardUIAnimation cardUIAnimation;
        [Melvezo.SceneObject("Front UI Layer/BattlefieldDetailCardPopup")]
        private ButtonGroupUIAnimation buttonUIAnimation;
        [Melvezo.SceneObject("Front UI Layer/BattlefieldDetailCardPopup/ContentsGroup")]
        private LayoutGroup layoutGroup;
        /// <summary>
        /// Held from an accepted close request until the close tween completes, so the reply is
        /// sent only once the popup is hidden; while non-null, further requests are answered at
        /// once.
        /// </summary>
        private ClosePopupRequest closePopupRequest;
        private Button useButton;
        private Button moveButton;
        private Button markDiscardButton;
        private CardDesc currentCard;
        /// <summary>
        /// Set when CloseAnimation starts and cleared when its tween completes or when
        /// OpenAnimation starts; while set, every button handler and close request is ignored.
        /// </summary>
        private bool isInputBlock = false;
        private StoryDuelModule storyDuelModule;
        /// <summary>
        /// Set by a button handler just before Close and reset to None by Open, so after the popup
        /// hides it tells callers which action dismissed it; the close button leaves it None.
        /// </summary>
        private Mode mode;
        public bool IsMyPlayerMyMainTurn { get; set; }
        public bool MyPlayerNo { get; private set; } = false;

        public GameObject GameObject => gameObject;

        public bool IsSytemPopup { get; set; } = false;

        public bool UseBackButton => true;

        private StoryDuelModule StoryDuelModule
        {
            get
            {
                // The lookup is cached once it finds the module; while it finds nothing, each
                // access searches again.
                if(storyDuelModule == null)
                    storyDuelModule = GameSystem.FindModule<StoryDuelModule>();
                return storyDuelModule;
            }
        }

        #region Events
        [Handler("DetailCard/CloseButton")]
        void OnCloseBtnClicked(MVUIClick msg)
        {
            if (!isInputBlock)
            {
                SoundModule.PlayUISound(UISound.Cancel);
                Close();
            }
        }

        [Handler("DetailCard/Button1")]
        void OnUseButtonClicked(MVUIClick msg)
        {
            if (!isInputBlock)
            {
                SoundModule.PlayUISound(UISound.Click);

                // The mode is set before Close so code reacting to the close already sees Use.
                mode = Mode.Use;
                Close();
            }
        }

        [Handler("DetailCard/Button2")]
        void OnMoveButtonClicked(MVUIClick msg)
        {
            if (!isInputBlock)
            {
                SoundModule.PlayUISound(UISound.Click);
                mode = Mode.Move;
                // Dispatched before Close while currentCard is still set, so GetCardId returns the
                // shown card's id rather than -1.
                var recommendation = new DuelSceneMainModule.UpdateMoveRecommendationMessage();
                recommendation.CardId = GetCardId();
                recommendation.Dispatch();

                Close();
            }
        }

        [Handler("DetailCard/Button3")]
        void OnDiscardButtonClicked(MVUIClick msg)
        {
            if (!isInputBlock)
            {
                SoundModule.PlayUISound(UISound.Click);

                mode = Mode.Discard;
                Close();
            }
        }

        [RequestHandler]
        void IPopup.OnHandler(ClosePopupRequest msg)
        {
            // Only a request for this popup, while it is visible, not closing and with no earlier
            // request pending, is taken; any other request is replied to immediately so the sender
            // is not left waiting.
            if (!isInputBlock &&
                msg.Popup == this &&
                closePopupRequest == null &&
                gameObject.activeSelf)
            {
                SoundModule.PlayUISound(UISound.Cancel);
                closePopupRequest = msg;
                Close();
            }
            else
            {
                msg.Reply();
            }
        }
        #endregion

        public override void OnRegistered()
        {
            // These children must exist under the popup transform, because Open,
            // HideButtonsExceptClose and GetDiscardButtonPosition use the button fields without
            // null checks.
            useButton = transform.FindChildByName("Button1").GetComponent<Button>();
            moveButton = transform.FindChildByName("Button2").GetComponent<Button>();
            markDiscardButton = transform.FindChildByName("Button3").GetComponent<Button>();
            cardSpritePosition = transform.FindChildByName("CardGroup").gameObject;
            useButton.GetComponentInChildren<Text>().SetTextTranslator("Text/DuelScene/DetailCardModule/UseCard");
            moveButton.GetComponentInChildren<Text>().SetTextTranslator("Text/DuelScene/DetailCardModule/MoveCard");
            markDiscardButton.GetComponentInChildren<Text>().SetTextTranslator("Text/DuelScene/DetailCardModule/SwitchCard");
        }

        IEnumerator ChangeMode(Mode mode)
        {
            // Waits one frame before setting the mode and closing.
            yield return null;
            this.mode = mode;
            Close();
        }

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        public void Open(CardDesc cardDesc, bool useBtn, bool moveBtn, bool isFromMyHand, bool discardBtn, Vector3 startPosition = default(Vector3))
        {
            // Calling Open while the popup is visible does nothing: the shown card is not replaced
            // and no second PushPopup is sent.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);

                var pushPopup = new ModalModule.PushPopup();
                pushPopup.Popup = this;
                pushPopup.Dispatch();

                ResetMode();

                currentCard = cardDesc;

                if (StoryDuelModule != null)
                {
                    // The story duel gets the detail card before ProcessScenario runs so the
                    // scenario can react to it.
                    StoryDuelModule.Duel.currentDetailCard = cardDesc;
                    StoryDuelModule.ProcessScenario();
                }

                cardSprite = EffectPrefabPool.Spawn("Prefabs/UI/Card/CARD_Detail", cardSpritePosition.transform);
                cardSprite.transform.localPosition = Vector3.zero;
                var cardView = cardSprite.GetComponent<CardView>();

                CardData cardData = CardDataRepository.GetCardData(cardDesc);

                cardView.Set(cardData, cardDesc.Level);
                // Use and move need both their flag and the main-turn flag; discard is shown by
                // turn and hand origin, while discardBtn only sets clickability, e.g. my turn,
                // from hand, discardBtn false gives a visible but disabled button.
                useButton.SetActive(useBtn && IsMyPlayerMyMainTurn);
                moveButton.SetActive(moveBtn && IsMyPlayerMyMainTurn);
                markDiscardButton.SetActive(IsMyPlayerMyMainTurn && isFromMyHand);
                markDiscardButton.interactable = discardBtn;

                cardUIAnimation.SetCard(cardView.transform);

                Chore.Execute(OpenAnimation(startPosition));

                new GyroscopeDetailCard.Open(cardSprite).Dispatch();

                // The previous summary is stopped first; event cards show the use guide instead of
                // a scrolling summary, other cards play their translated summary and hide the
                // guide.
                flowText.Stop();
                if (cardData.cardType == CardType.EventCard)
                {
                    var useShowMessage = new UseGuideModule.Show();
                    useShowMessage.CardDesc = cardDesc;
                    useShowMessage.Dispatch();
                }
                else
                {
                    flowText.Init(LocalizationDataRepository.TranslateText(cardData.summaryKey));
                    flowText.Play();

                    new UseGuideModule.Hide().Dispatch();
                }

                // Resumes a cutscene that is waiting on a UI yield once the popup is set up.
                GameSystem.FindModule<CutsceneController>().Continue(YieldType.UI);

                SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver");
            }
            else
            {
                return;
            }
        }

        public void SetParameters(int? hp, int? attack)
        {
            // cardSprite is set only between Open and the end of the close tween, so this must be
            // called in that window.
            CardViewDetailLayout layoutView = cardSprite.GetComponent<CardViewDetailLayout>();
            if (layoutView != null)
            {
                layoutView.ChangeParameters(hp, attack);
            }
        }

        public void HideButtonsExceptClose()
        {
            useButton.SetActive(false);
            moveButton.SetActive(false);
            markDiscardButton.SetActive(false);
        }

        public void Close()
        {
            if (gameObject == null)
            {
                return;
            }

            if (!gameObject.activeSelf)
            {
                return;
            }

            new GyroscopeDetailCard.Close().Dispatch();

            new UseGuideModule.Hide().Dispatch();

            // Sends SetNeutral only when a card has been opened.
            if (currentCard != null)
            {
                new SetNeutral()
                {
                    CardId = currentCard.CardId,
                }.Dispatch();
            }

            // The card stays visible while the hide tween plays, but the story duel's detail card
            // is cleared right away below.
            Chore.Execute(CloseAnimation);

            if(StoryDuelModule?.Duel != null)
            {
                StoryDuelModule.Duel.currentDetailCard = null;
            }
        }

        public void QuickClose()
        {
            Close();
        }

        public bool IsOpen()
        {
            if (gameObject == null)
            {
                return false;
            }
            return gameObject.activeSelf;
        }

        public int GetCardId()
        {
            // Returns -1 only before the first Open; Close does not clear currentCard, so
            // afterwards this still gives the last card's id.
            if (currentCard == null)
            {
                return -1;
            }
            return currentCard.CardId;
        }

        public string GetCardName()
        {
            return currentCard.Name;
        }

        public CardType GetCardType()
        {
            var cardData = CardDataRepository.GetCardData(currentCard);
            return cardData.cardType;
        }

        public bool IsUseMode()
        {
            return mode == Mode.Use;
        }

        public bool IsMoveMode()
        {
            return mode == Mode.Move;
        }

        public bool IsDiscardMode()
        {
            return mode == Mode.Discard;
        }

        public void ResetMode()
        {
            mode = Mode.None;
        }

        public Vector3 GetDiscardButtonPosition()
        {
            return markDiscardButton.transform.position;
        }

        IEnumerator OpenAnimation(Vector3 startPosition)
        {
            // Stops any open or close sequence still stored under this object's key, and
            // re-enables input so an open that interrupts a close stays clickable.
            ActiveTweenPool.Instance.Kill(GetHashCode(), false);
            isInputBlock = false;

            layoutGroup.enabled = true;
            // The layout group is enabled and moved 2000 units aside for one displaying wait so it
            // arranges its children; it is then disabled and returned to zero so the tweens alone
            // drive positions.
            layoutGroup.transform.localPosition = new Vector3(2000, 0, 0); //force update
            yield return WaitFor.OnDisplaying();

            layoutGroup.enabled = false;
            layoutGroup.transform.localPosition = Vector3.zero;

            // Default positions are captured after layout and before the Show tweens, so those
            // tweens end at the laid-out spots.
            cardUIAnimation.UpdateDefaultPosition();
            buttonUIAnimation.UpdateDefaultPosition();

            // Append plays the card's show first and the buttons' show after it; the sequence is
            // stored so a later close can kill it.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(cardUIAnimation.Show(startPosition));
            sequence.Append(buttonUIAnimation.Show());
            sequence.Play();

            ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
        }

        IEnumerator CloseAnimation()
        {
            ActiveTweenPool.Instance.Kill(GetHashCode(), false);
            isInputBlock = true;
            yield return WaitFor.OnDisplaying();

            Sequence sequence = DOTween.Sequence();
            // Join runs the card and button hide tweens at the same time.
            sequence.Join(cardUIAnimation.Hide());
            sequence.Join(buttonUIAnimation.Hide());
            sequence.OnComplete(() =>
            {
                // All teardown waits for the tween to complete, so the card view, active state and
                // modal stack stay as they are while the popup animates out.
                EffectPrefabPool.Despawn(cardSprite, true);
                cardSprite = null;

                if(gameObject != null) gameObject.SetActive(false);
                isInputBlock = false;
                var popPopup               = new ModalModule.PopPopup();
                popPopup.Popup             = this;
                popPopup.Dispatch();

                // The pending request is replied to only after PopPopup, so its sender sees the
                // modal stack already updated.
                if (closePopupRequest != null)
                {
                    closePopupRequest.Reply();
                    closePopupRequest = null;
                }
            });
            sequence.Play();

            ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
        }
    
        /// <summary>
        /// None means no action button has dismissed the popup since the last Open.
        /// </summary>
        private enum Mode
        {
            None,
            Use,
            Move,
            Discard
        }
    }
}
