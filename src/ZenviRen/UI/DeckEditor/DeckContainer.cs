/*
 * Drives the deck panel of the deck editor: the leader slot and name, the card slots, the validity
 * warning, the leader HP text and the tabs that switch between decks. It reacts to Melvezo handler
 * messages and sends its own messages (SaveDeck, InitializeDeck, RevertDeck, DeleteDeck,
 * AutoCompleteDeck and others) for other modules to act on. Init, run from the
 * InitializeDeckEditor handler, fills cardSlotList and wires every button and the tab listener, so
 * it must come before card list messages reach this panel. When a deck list arrives, a snapshot of
 * it is kept and isModified is worked out against that snapshot. The flag then enables or disables
 * the revert and auto-complete buttons, and it decides whether a tab switch saves first or asks
 * for confirmation.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZenviRen;
using ZenviRen.DeckEditor;
using static ZenviRen.DeckSelector;
using ZenviRen.UI.Modal;
using ZenviRen.UI.Tab;
using ZenviRen.Localization;
using ZenviRen.UI.DeckEditor;
using ZenviRen.Sound;
using static ZenviRen.ReddotMessage;
using ZenviRen.ReddotIndicator;
using static ZenviRen.DeckModule;
using EvtaRel.Data;
using IxmeZa;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;

namespace ZenviRen.UI.DeckEditor
{
    using static ZenviRen.Data.DB;
    public class DeckContainer : MVUIPartBehaviour
    {
        #region SceneObject
        [SceneObject("./Leader")]
        private LeaderCardSlot leaderSlot = null;

        [SceneObject("./Text_Leader")]
        private Text leaderName = null;

        [SceneObject("./LeaderSelectButton")]
        private Button leaderSelectButton = null;

        [SceneObject("./DeckCardList")]
        private Transform cardListRoot = null;

        [SceneObject("./WarningText")]
        private Text WarningText = null;

        [SceneObject("./RevertDeckButton")]
        private Button revertDeckButton = null;

        [SceneObject("./DeleteDeckButton")]
        private Button deleteDeckButton = null;

        [SceneObject("./DeckDetailViewButton")]
        private Button detailViewButton = null;

        [SceneObject("./AutoCompleteButton")]
        private Button autoCompleteButton = null;

        [SceneObject("./LeaderHp/LeaderHpText")]
        private Text leaderHpText = null;

        [SceneObject("./TabUI")]
        private TabUI tabUI = null;
        #endregion

        /// <summary>
        /// Set by each SetDeckCardList message; lets a tab switch away from an invalid deck skip
        /// the confirmation dialog when the deck is new and unchanged.
        /// </summary>
        private bool isNewDeck = false;
        /// <summary>
        /// Set by a leader change or by a card entry missing from the snapshot; cleared by a new
        /// deck load, a valid tab switch, a confirmed revert or a confirmed auto-complete.
        /// </summary>
        private bool isModified = false;
        /// <summary>
        /// Makes the first deck load fill the slots directly, with no flip animation.
        /// </summary>
        private bool isFirst = true;
        /// <summary>
        /// Tab index of the deck on screen; the cancel path of the tab-switch dialog uses it to
        /// reselect the previous tab.
        /// </summary>
        private int currentIndex = 0;

        private CardData leaderCardData = null;
        /// <summary>
        /// Null until Init runs; slot i shows entry i of currentDeckCardList.
        /// </summary>
        private List<DeckCardSlot> cardSlotList = null;
        private List<CardElement> currentDeckCardList = null;
        /// <summary>
        /// Shallow copy taken on load; UpdateDeckCard checks entries against it by reference, and
        /// revert sends it back out.
        /// </summary>
        private List<CardElement> originalDeckCardList = null;

        /// <summary>
        /// True while the flip animation sequence plays and false otherwise, so dragging can be
        /// ignored mid-animation.
        /// </summary>
        public bool LockDrag { get; private set; } = false;

        /// <summary>
        /// Last validity received; the tab listener lets a switch go through without a prompt only
        /// when this is Valid.
        /// </summary>
        private DeckValidType deckValidType = DeckValidType.Valid;

        public class InitToggles : MessageBase
        {
            public int DeckCount;
            public int Index;
        }

        #region Handler
        [Melvezo.Handler]
        private void Handler(InitToggles msg)
        {
            currentIndex = msg.Index;

            // Tabs up to and including DeckCount stay interactable: with DeckCount 2, tabs 0, 1
            // and 2 are enabled and any later ones are not.
            for (int t = 0; t < tabUI.Count; t++)
            {
                tabUI.SetInteractable(t, t <= msg.DeckCount);
            }

            tabUI.SetIndex(msg.Index, false);
        }

        [Melvezo.Handler]
        private void Handler(DeckEditorMessage.InitializeDeckEditor msg)
        {
            // Init runs first so the tab listener and slot list exist before the tab index is set.
            Init();
            tabUI.SetIndex(msg.Index, true);
        }

        [Melvezo.Handler]
        private void Handler(DeckEditorMessage.SelectLeader msg)
        {
            VoiceHelper.SelectedVoice voice = null;

            leaderCardData = CardDataRepository.GetCardData(msg.LeaderName);
            leaderSlot.SetLeader(leaderCardData);

            leaderName.SetTextTranslator(leaderCardData.currentAliasKey);

            // A voice plays only when the message asks for one, the tab's MuteCount is below 1 and
            // the pool returns a voice; the assignment inside the condition stores that voice.
            if (msg.PlayVoice && tabUI.MuteCount < 1
                && null != (voice = VoiceHelper.SelectFromVoicePool(msg.LeaderName)))
                VoiceHelper.PlayVoiceAnywhere(voice.LeaderName, voice.VoiceType, voice.VoiceIndex, 0);

            // Any leader selection marks the deck modified, with no comparison to the previous
            // leader.
            isModified = true;
            revertDeckButton.interactable = isModified;
        }

        [Melvezo.Handler]
        private void OnSetDeckCardList(DeckEditorMessage.SetDeckCardList msg)
        {
            // The message's list is kept by reference, so later writes from UpdateDeckCard land in
            // that same list object.
            this.currentDeckCardList = msg.CardElemList;

            originalDeckCardList = new List<CardElement>(currentDeckCardList);

            isNewDeck = msg.IsNewDeck;
            isModified = false;
            revertDeckButton.interactable = isModified;
            // Auto-complete starts disabled and is enabled only after a card update that counts as
            // a change.
            autoCompleteButton.interactable = isModified;
            // Delete and detail view are enabled when at least one entry is non-null.
            bool active = this.currentDeckCardList.FindIndex(card => card != null) != -1;
            deleteDeckButton.interactable = active;
            detailViewButton.interactable = active;

            // On low graphics quality or the first load, the cards are set at once and LockDrag is
            // not touched.
            if (GraphicsConfig.BelowNormalQuality || isFirst)
            {
                // Entries are read by slot index, so the deck list needs at least as many entries
                // as there are slots.
                for (int i = 0; i < cardSlotList.Count; i++)
                {
                    cardSlotList[i].SetCard(currentDeckCardList[i]);
                }

                isFirst = false;
                return;
            }

            // Kills any flip sequence still running from an earlier load, stored under this
            // object's hash, so two sequences never drive the same slots.
            ActiveTweenPool.Instance.Kill(this.GetHashCode());

            Sequence flipSequence = DOTween.Sequence();
            for (int i = 0; i < cardSlotList.Count; i++)
            {
                DeckCardSlot cardSlot = cardSlotList[i];
                var card = currentDeckCardList[i];
                // An empty entry flips to the empty face and a filled one to the card back.
                Sequence s = (null == card) ? cardSlot.GetFlipEmptySequence(false)
                                            : cardSlot.GetFlipBacksideSequence(false);

                // Staggers the slots: if Interval were 0.1, slot 3 would start at 0.3 seconds.
                flipSequence.Insert(i * CardAnimationEx.Interval, s);
            }

            Sequence frontSideFlip = DOTween.Sequence();
            // A do-nothing tween lasting Delay serves as a pause, then the callback swaps in the
            // real cards while the backs are showing.
            frontSideFlip.Append(DOTween.To(() => 0.0f, (v) => { }, 0.0f, CardAnimationEx.Delay));
            frontSideFlip.AppendCallbackFix(() =>
            {
                for (int i = 0; i < cardSlotList.Count; i++)
                {
                    cardSlotList[i].SetCard(currentDeckCardList[i]);
                }
            });

            Sequence frontSideSequence = DOTween.Sequence();
            // The page-turn sound depends only on whether the first entry is filled.
            if (currentDeckCardList[0] != null)
            {
                frontSideSequence.AppendCallbackFix(() => SoundModule.PlaySoundGroup("UI_Page_TurnOver", 1.0f, 0.95f, 0.2f));
            }
            // A near-zero tween gives the sequence content even when no entry is filled.
            frontSideSequence.Append(DOTween.To(() => 0f, (v) => { }, 0f, 0.00001f));

            for (int i = 0; i < cardSlotList.Count; i++)
            {
                // Only filled slots flip to their front side.
                if (currentDeckCardList[i] != null)
                    frontSideSequence.Insert(i * CardAnimationEx.Interval, cardSlotList[i].GetFlipFrontsideSequence(false));
            }

            // Runs the three phases in order and holds LockDrag true from start to completion.
            Sequence ignoreDragUntilFinish = DOTween.Sequence();
            ignoreDragUntilFinish.OnStart(() => LockDrag = true);
            ignoreDragUntilFinish.Append(flipSequence);
            ignoreDragUntilFinish.Append(frontSideFlip);
            ignoreDragUntilFinish.Append(frontSideSequence);
            ignoreDragUntilFinish.OnComplete(() => LockDrag = false);
            ignoreDragUntilFinish.Play();

            // Registered under the same hash that the Kill call above uses.
            ActiveTweenPool.Instance.Add(this.GetHashCode(), ignoreDragUntilFinish);
        }

        [Melvezo.Handler]
        private void Handler(DeckEditorMessage.UpdateDeckCard msg)
        {
            currentDeckCardList[msg.SlotIndex] = msg.CardElement;
            cardSlotList[msg.SlotIndex].SetCard(msg.CardElement);
            cardSlotList[msg.SlotIndex].PlayCardScaleDown();

            // A card swap counts as a change only if an entry is missing from the snapshot. A
            // reordered deck therefore stays unmodified. Find returns null both for a miss and for
            // a matched null, so any empty entry sets the flag.
            isModified = false;
            foreach (CardElement e in currentDeckCardList)
            {
                var compare = originalDeckCardList.Find(i => object.ReferenceEquals(i, e));
                if (compare == null)
                {
                    isModified = true;
                    break;
                }
            }

            revertDeckButton.interactable = isModified;
            autoCompleteButton.interactable = isModified;

            bool active = this.currentDeckCardList.FindIndex(card => card != null) != -1;
            deleteDeckButton.interactable = active;
            detailViewButton.interactable = active;
        }

        [Melvezo.Handler]
        private void Handler(DeckEditorMessage.DragBinderCard msg)
        {
            // Drag messages can arrive before Init has built the slot list.
            if (cardSlotList == null)
                return;
            
            foreach(DeckCardSlot slot in cardSlotList)
            {
                slot.ShowDragEffect(msg.IsDrag);
            }
        }

        [Melvezo.Handler]
        private void Handler(UpdateDeckValid msg)
        {
            this.deckValidType = msg.Type;

            switch(this.deckValidType)
            {
                case DeckValidType.Valid:
                    FontManager.CheckDefaultFont(WarningText).text = string.Empty;
                    break;

                // IsNotFull leaves whatever warning text is already shown.
                case DeckValidType.IsNotFull:
                    break;

                // CostOver : 현재 Cost 가 금액을 과도하게 초과
                case DeckValidType.CostOver:
                    // Shows the excess, so CurrentCount 32 against ValidCount 30 formats 2 into
                    // the message.
                    FontManager.CheckDefaultFont(WarningText).text = string.Format(LocalizationDataRepository.TranslateText("Text/DeckEditor/DeckValidType/Waring/CostOver"), msg.CurrentCount - msg.ValidCount);
                    break;

                // CharacterCardLack : 캐릭터 카드가 규정량 미달
                case DeckValidType.CharacterCardLack:
                    // Shows the shortfall, so ValidCount 10 against CurrentCount 7 formats 3 into
                    // the message.
                    FontManager.CheckDefaultFont(WarningText).text  = string.Format(LocalizationDataRepository.TranslateText("Text/DeckEditor/DeckValidType/Waring/CharacterCardLack"), msg.ValidCount - msg.CurrentCount);
                    break;

                default:
                    FontManager.CheckDefaultFont(WarningText).text = string.Empty;
                    break;
            }
        }

        [Melvezo.Handler]
        private bool Handler(DeckEditorMessage.GetDeckListCardSlot msg)
        {
            // Returns the first slot whose card name matches through msg.DeckCardSlot and returns
            // true; empty slots are skipped, and false means no match.
            foreach(DeckCardSlot slot in cardSlotList)
            {
                CardData cardData = slot.CardData;
                if (cardData == null)
                    continue;

                if(cardData.name == msg.CardName)
                {
                    msg.DeckCardSlot = slot;
                    return true;
                }
            }

            return false;
        }

        [Melvezo.Handler]
        private void Handler(UpdateLeaderHpMessage msg)
        {
            FontManager.CheckDefaultFont(leaderHpText).text = msg.LeaderHp.ToString();
        }
        #endregion

        #region PublicMethod
        /// <summary>
        /// 현재 덱의 카드 수
        /// </summary>
        public int GetDeckCardListCount()
        {
            // Counts only the filled entries, not the list length.
            return this.currentDeckCardList.FindAll(card => card != null).Count;
        }

        /// <summary>
        /// Sums the cost of the filled entries in a copy, so the caller's list keeps its nulls;
        /// entries of cost 2, null and 5 give 7.
        /// </summary>
        public int GetDeckCost(List<CardElement> deckList)
        {
            List<CardElement> tmp = new List<CardElement>(deckList);
            tmp.RemoveAll(card => card == null);
            return tmp.Select(card => card.CardData).Select(cardData => cardData.cost).Sum();
        }
        #endregion

        #region PrivateMethod
        private void Init()
        {
            // Slots come in hierarchy order, which sets the slot-to-entry index mapping.
            cardSlotList = new List<DeckCardSlot>(cardListRoot.GetComponentsInChildren<DeckCardSlot>());
            
            // A valid deck saves if modified and then loads the chosen tab. An invalid deck that
            // is new and unchanged loads directly. Any other case asks for confirmation first.
            tabUI.onValueChange.AddListener(index =>
            {
                if(this.deckValidType == DeckValidType.Valid)
                {
                    if(isModified)
                    {
                        DeckEditorMessage.SaveDeck saveDeck = new DeckEditorMessage.SaveDeck();
                        saveDeck.Dispatch();
                    }

                    // The flag is cleared right after SaveDeck is dispatched, without waiting for
                    // a result.
                    isModified = false;
                    revertDeckButton.interactable = isModified;

                    currentIndex = index;
                    DeckEditorMessage.InitializeDeck initializeDeck = new DeckEditorMessage.InitializeDeck()
                    {
                        Index = index,
                        PlayLeaderVoice = true
                    };
                    initializeDeck.Dispatch();
                    return;
                }

                if (isNewDeck && isModified == false)
                {
                    currentIndex = index;
                    DeckEditorMessage.InitializeDeck initializeDeck = new DeckEditorMessage.InitializeDeck()
                    {
                        Index = index,
                        PlayLeaderVoice = true,
                    };
                    initializeDeck.Dispatch();
                    return;
                }

                ModalModule.OpenDialogueMessage message = new ModalModule.OpenDialogueMessage()
                {
                    Description = LocalizationDataRepository.TranslateText("Text/DeckEditor/Root/DeckEditor Canvas/DeckEditorUI/DeckContainer/Text/6B4E1F09"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes"),
                    CancelText = LocalizationDataRepository.TranslateText("Text/Button/No"),
                    OnConfirmAction = () =>
                    {
                        currentIndex = index;
                        DeckEditorMessage.InitializeDeck initializeDeck = new DeckEditorMessage.InitializeDeck()
                        {
                            Index = index,
                            PlayLeaderVoice = true
                        };
                        initializeDeck.Dispatch();
                        isModified = false;
                        revertDeckButton.interactable = isModified;
                    },
                    OnCancelAction = () => { tabUI.SetIndex(currentIndex, false); }
                };
                message.Dispatch();
            });

            // 2018-10-29 : 기본적으로 버튼은 비활성이므로 무조건 비활성으로.
            isModified = false;

            // The revert button is hidden here and only its interactable state is changed later in
            // this class.
            revertDeckButton.SetActive(false);
            revertDeckButton.interactable = isModified;
            revertDeckButton.onClick.AddListener(() =>
            {
                ModalModule.OpenDialogueMessage modalMessage = new ModalModule.OpenDialogueMessage();
                modalMessage.Description = LocalizationDataRepository.TranslateText("Text/DeckEditor/Root/DeckEditor Canvas/DeckEditorUI/DeckContainer/Text/07D4B344");
                modalMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes");
                modalMessage.CancelText = LocalizationDataRepository.TranslateText("Text/Button/No");
                modalMessage.OnConfirmAction = () =>
                {
                    DeckEditorModule.RevertDeck revert = new DeckEditorModule.RevertDeck();
                    // Sends the load-time snapshot, so the revert restores the deck as it was when
                    // its list arrived.
                    revert.DeckCardList = this.originalDeckCardList;
                    revert.Dispatch();
                    isModified = false;
                    revertDeckButton.interactable = isModified;
                };
                modalMessage.OnCancelAction = () => { };
                modalMessage.Dispatch();
            });

            deleteDeckButton.onClick.AddListener(() =>
            {
                ModalModule.OpenDialogueMessage modalMessage = new ModalModule.OpenDialogueMessage();
                modalMessage.Description = LocalizationDataRepository.TranslateText("Text/MyCards/ClearDeck/Question");
                modalMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/MyCards/ClearDeck/Button");
                modalMessage.CancelText = LocalizationDataRepository.TranslateText("Text/MyCards/ClearDeck/Cancel");
                modalMessage.OnConfirmAction = () =>
                {
                    // Flags are not reset here; they are reset when a new SetDeckCardList message
                    // arrives.
                    new DeckEditorMessage.DeleteDeck().Dispatch();
                };
                modalMessage.Dispatch();
            });

            leaderReddot();

            leaderSelectButton.onClick.AddListener(() =>
            {
                DeckEditorMessage.ShowSelectLeaderPopup message = new DeckEditorMessage.ShowSelectLeaderPopup();
                message.Dispatch();
                // Clears the leader indicator data and then refreshes the marker from it.
                new ReddotMessage.RemoveLeaderIndicatorMessage().Dispatch();
                leaderReddot();
            });

            detailViewButton.onClick.AddListener(() =>
            {
                new Call_DeckList().Dispatch();
            });

            autoCompleteButton.onClick.AddListener(() =>
            {
                ModalModule.OpenDialogueMessage modalMessage = new ModalModule.OpenDialogueMessage();
                {
                    modalMessage.Description = LocalizationDataRepository.TranslateText("Text/AutoDeck/noticeMessage");
                    modalMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes");
                    modalMessage.CancelText = LocalizationDataRepository.TranslateText("Text/Button/No");
                    modalMessage.OnConfirmAction = () =>
                    {
                        // Auto-complete clears the modified flag and disables both the revert and
                        // auto-complete buttons.
                        new DeckEditorMessage.AutoCompleteDeck().Dispatch();
                        isModified = false;
                        revertDeckButton.interactable = isModified;
                        autoCompleteButton.interactable = isModified;
                    };
                    modalMessage.Dispatch();
                }
            });

            // Click sounds are extra listeners on three buttons; the revert and delete buttons get
            // none here.
            leaderSelectButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, leaderSelectButton.gameObject));
            detailViewButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, detailViewButton.gameObject));
            autoCompleteButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, autoCompleteButton.gameObject));

            LockDrag = false;
        }
        #endregion

        #region ButtonClickMethod
        /// <summary>
        /// Shows the new-mark state when the indicator module's LeaderStatus holds any entry, and
        /// hides it when that list is empty.
        /// </summary>
        private void leaderReddot()
        {
            bool active = Melvezo.GameSystem.FindModule<ReddotIndicatorModule>().IndicatorData.LeaderStatus.Count > 0;
            StatusSelector normal = leaderSelectButton.GetComponent<StatusSelector>();
            normal.Set(active ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }
        #endregion
    }
}
