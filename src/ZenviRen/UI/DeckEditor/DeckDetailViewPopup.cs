/*
 * Displays a deck's leader and cards in a popup, with toggles to switch between decks and an
 * optional share button that saves the popup as a JPG. The deck editor's message handlers store a
 * deck index, a leader and a card list. A SetDeckList message then makes Initialize open the
 * popup, write the edited card list into the deck slot at that index, and select the matching
 * toggle. When the user turns a toggle on, SetDeckCardList refreshes the leader and plays the card
 * animation. While the animation runs, the toggles cannot be clicked.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.DeckEditor;
using static ZenviRen.DeckSelector;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using MVTCG.Network;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
    using static ZenviRen.Data.DB;
    using ScreenEx = IxmeZa.ScreenEx;
    public class DeckDetailViewPopup : BasePopup
    {
        /// <summary>
        /// Looked up by name in Initialize; MakeShareDeckImage turns it on only while the capture
        /// is rendered, and skips it when it is null.
        /// </summary>
        private GameObject captureGroup;
        /// <summary>
        /// Stays null when the popup has no child named Button_Share; the capture code checks for
        /// that.
        /// </summary>
        private ShareButtonHelper shareButtonHelper;
        [SceneObject("./Button_Back")]
        protected Button backButton;

        [SceneObject("./DeckToggleGroup")]
        Transform deckToggleRoot;

        [SceneObject("./DeckToggleGroup")]
        CanvasGroup deckToggleRootCanvasGroup;

        [SceneObject("./LeaderGroup")]
        LeaderCardSlot leaderSlot;

        [SceneObject("./LeaderTitleText")]
        Text leaderNameText;

        [SceneObject("./TitleText")]
        Transform titleText;

        [SceneObject("./DescriptionText")]
        Text descriptionText;

        [SceneObject("./DeckCardList")]
        Transform cardListRoot;

        /// <summary>
        /// Set by OnSelectLeader. If an editor card list is present, Initialize reads this field's
        /// name, so a leader must already have been selected at that point.
        /// </summary>
        CardData currentLeaderCardData = null;
        /// <summary>
        /// Null until a SetDeckCardList message arrives; while it is non-null, each Initialize call
        /// overwrites the deck at currentDeckIndex with it.
        /// </summary>
        List<CardElement> curruntDeckCardList = null;

        /// <summary>
        /// The toggle handler uses a toggle's sibling index and the interactable loop uses its list
        /// position, so both must match the deck index.
        /// </summary>
        List<Toggle> deckToggleList;
        List<CardViewImage> cardViewList;
        List<DeckData> deckDataList;

        /// <summary>
        /// -1 means no deck is chosen yet; Initialize keeps any other value and ignores its
        /// currentIndex argument.
        /// </summary>
        int currentDeckIndex = -1;
        /// <summary>
        /// Raised only while Initialize switches a toggle on from code, so that no checkbox sound
        /// plays.
        /// </summary>
        bool muteSound;

        protected override void Awake()
        {
            base.Awake();

            backButton.onClick.AddListener(Close);
            backButton.onClick.AddListener(() => { SoundModule.PlayUISound(UISound.Cancel, backButton.gameObject); });

            // Toggles are gathered once here, so toggles added later get no listener.
            deckToggleList = new List<Toggle>(deckToggleRoot.GetComponentsInChildren<Toggle>());
            foreach (var toggle in deckToggleList)
            {
                toggle.onValueChanged.AddListener(isOn =>
                {
                    int index = toggle.transform.GetSiblingIndex();

                    // Only the toggle that turns on does anything, and clicking the deck already
                    // shown does not reload it.
                    if (isOn && currentDeckIndex != index)
                    {
                        currentDeckIndex = index;
                        SetDeckCardList(index);
                    }

                    if (isOn && !muteSound)
                    {
                        SoundModule.PlayUISound(UISound.CheckboxUp, toggle.gameObject);
                    }
                });
            }

            // The slot order found here maps view i to CardDataList[i] and CardLevelList[i], so
            // each deck needs at least this many entries.
            cardViewList = new List<CardViewImage>(cardListRoot.GetComponentsInChildren<CardViewImage>());

            // The popup starts hidden; Initialize shows it with Open.
            gameObject.SetActive(false);
        }

        [Handler]
        void OnInitializeDeck(DeckEditorMessage.InitializeDeck msg)
        {
            currentDeckIndex = msg.Index;
        }

        [Handler]
        void OnSelectLeader(DeckEditorMessage.SelectLeader msg)
        {
            var charactor = CardDataRepository.GetCardData(msg.LeaderName);
            currentLeaderCardData = charactor;
        }

        [Handler]
        void OnSetDeckCardList(DeckEditorMessage.SetDeckCardList msg)
        {
            curruntDeckCardList = msg.CardElemList;
        }

        [Handler]
        void OnSetDeckList(SetDeckList msg)
        {
            // Passing -1 lets Initialize fall back to the editor's index or DeckModule's current
            // deck; the share button is shown.
            Initialize(msg.DeckDataList, -1, true);
        }

        protected void Initialize(List<DeckData> deckDataList, int currentIndex = -1, bool showShareButton = false)
        {
            Open();
            deckToggleRootCanvasGroup.blocksRaycasts = true;
            this.deckDataList = deckDataList;

            // Example: if no InitializeDeck message arrived and currentIndex is -1,
            // DeckModule.CurrentDeckIndex is used.
            if (currentDeckIndex == -1)
                currentDeckIndex =
                    currentIndex != -1 ? currentIndex : GameSystem.FindModule<DeckModule>().CurrentDeckIndex;

            // Null elements become a null card with level 0, so empty slots keep their positions
            // in both lists.
            if (curruntDeckCardList != null)
            {
                var cardDataList = new List<CardData>();
                var cardLevelList = new List<int>();

                foreach (var elem in curruntDeckCardList)
                {
                    if (elem != null)
                    {
                        cardDataList.Add(elem.CardData);

                        cardLevelList.Add(elem.Level);
                    }
                    else
                    {
                        cardDataList.Add(null);
                        cardLevelList.Add(0);
                    }
                }

                var deckData = new DeckData
                {
                    CardDataList = cardDataList,
                    CardLevelList = cardLevelList,
                    LeaderData = LeaderDataRepository.Find(currentLeaderCardData.name),
                    OffsetData = LeaderDataRepository.GetOffsetData(currentLeaderCardData.name,
                        LeaderDataResolutions.ScreenResolution.Res_Properly)
                };

                // Writes into the list passed in, so the caller's list also sees the edited deck.
                this.deckDataList[currentDeckIndex] = deckData;
            }

            for (var i = 0; i < deckToggleList.Count; i++)
            {
                // Example: with deck 0 shown and deck 2 empty, toggle 2 is disabled, but toggle 0
                // stays enabled even if deck 0 is empty.
                deckToggleList[i].interactable = currentDeckIndex == i || this.deckDataList[i].CardDataList.Count > 0;
            }

            // The init path sets the cards without the ordered animation.
            SetDeckCardList(currentDeckIndex, true);

            // currentDeckIndex already equals this toggle's index, so the listener does not
            // reload, and muteSound keeps it quiet.
            muteSound = true;
            deckToggleList[currentDeckIndex].isOn = true;
            muteSound = false;

            var shareButton = gameObject.FindChildByName<Button>("Button_Share");
            if (shareButton != null)
            {
                shareButtonHelper = shareButton.GetOrAddComponent<ShareButtonHelper>();
                if (shareButtonHelper != null)
                {
                    if (showShareButton)
                    {
                        // The helper calls MakeShareDeckImage when it needs the image file.
                        shareButtonHelper.ImageFileForSharing = MakeShareDeckImage;
                        shareButtonHelper.gameObject.SetActive(true);
                    }
                    else
                        shareButtonHelper.gameObject.SetActive(false);
                }
            }

            captureGroup = gameObject.FindChildByName("CaptureGroup");

            // Native Ad
            new ToyModule.CreateTapjoyPlacement()
            {
                placementID = "Deck_detail"
            }.Dispatch();
        }

        void SetDeckCardList(int index, bool init = false)
        {
            // The leader is set before the cards, each with the same init flag.
            SetLeader(index, init);

            SetDeck(index, init);
        }

        void SetLeader(int index, bool init)
        {
            var leaderData = deckDataList[index].LeaderData;

            // The leader card is looked up by the leader data's name, and its alias key is used as
            // the fallback label.
            var leaderCharacter = CardDataRepository.GetCardData(leaderData.Name);
            var leaderAlias = leaderCharacter.currentAliasKey;

            if (init)
                leaderSlot.InitLeader(leaderCharacter);
            else
                leaderSlot.SetLeader(leaderCharacter);

            // A player-character leader shows the server user name when one is set, otherwise the
            // translated alias.
            if (LeaderDataRepository.IsPlayerCharacterName(leaderData.Name))
            {
                var serverDataModule = GameSystem.FindModule<ServerDataModule>();

                if (serverDataModule.UserName.IsNullOrEmpty())
                    TextTranslatorEx.SetTextTranslator(leaderNameText, leaderAlias);
                else
                    FontManager.CheckDefaultFont(leaderNameText).text = serverDataModule.UserName;
            }
            else
                TextTranslatorEx.SetTextTranslator(leaderNameText, leaderAlias);

            // Trigger values are passed as format arguments to the description's translation key.
            var triggerList = LeaderDataRepository.GetLeaderTriggerValue(leaderData.Name);
            var descArgs = triggerList.ToArray();
            TextTranslatorEx.SetTextTranslator(descriptionText, leaderData.DescKey, descArgs);
        }

        void SetDeck(int index, bool init)
        {
            if (!init)
            {
                DeckData deckData = deckDataList[index];

                var cardViewDataList = new List<CardAnimationEx.CardViewData>();
                // Builds one entry per card view, so the deck lists must be at least as long as
                // cardViewList.
                for (var i = 0; i < cardViewList.Count; i++)
                {
                    cardViewDataList.Add(new CardAnimationEx.CardViewData()
                    {
                        CardView = cardViewList[i],
                        CardData = deckData.CardDataList[i],
                        Level = deckData.CardLevelList[i],
                    });
                }

                // Stops any sequence still running for this popup, so that quick toggle switches
                // do not overlap animations.
                ActiveTweenPool.Instance.Kill(transform.GetHashCode());

                var seq = DOTween.Sequence()
                    .OnStart(() =>
                    {
                        // Toggles cannot receive clicks while the cards animate; OnComplete lets
                        // them receive clicks again.
                        deckToggleRootCanvasGroup.blocksRaycasts = false;
                    })
                    .Append(CardAnimationEx.GetOrderedSequence(cardViewDataList))
                    .OnComplete(() =>
                    {
                        deckToggleRootCanvasGroup.blocksRaycasts = true;
                    })
                    .Play();
                ActiveTweenPool.Instance.Add(transform.GetHashCode(), seq);
            }
            else
            {
                // Filled slots are set at once, and empty slots play the flip-to-empty sequence.
                DeckData deckData = deckDataList[index];

                for (var i = 0; i < cardViewList.Count; ++i)
                {
                    if (deckData.CardDataList[i] != null)
                    {
                        cardViewList[i].Set(deckData.CardDataList[i], deckData.CardLevelList[i]);
                    }
                    else
                    {
                        CardAnimationEx.GetCardAnimation(cardViewList[i]).GetFlipEmptySequence().Play();
                    }
                }
            }
        }

        /// <summary>
        /// Hides the title, back button, toggles and share button and shows the capture group. It
        /// then renders the popup into a temporary render texture, restores every visibility, crops
        /// the centre to the default screen size and writes a JPG.
        /// </summary>
        void MakeShareDeckImage(Action<string> onComplete)
        {
            var rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null)
                return;

            // 배경 포함해서 그려야됨.
            var width = (int)rectTransform.rect.width;
            var height = (int)rectTransform.rect.height;

            // Visibility is saved first so that each object returns to its earlier state after
            // rendering.
            var isActiveTitle = titleText.gameObject.activeSelf;
            var isActiveBack = backButton.gameObject.activeSelf;
            var isActiveToggle = deckToggleRoot.gameObject.activeSelf;
            var isActiveShare = shareButtonHelper != null && shareButtonHelper.gameObject.activeSelf;
            var isActiveCapture = captureGroup != null && captureGroup.activeSelf;

            titleText.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);
            deckToggleRoot.gameObject.SetActive(false);
            if (shareButtonHelper != null)
                shareButtonHelper.gameObject.SetActive(false);
            if (captureGroup != null)
            {
                captureGroup.SetActive(true);
                // Runs the fitter's Update at once, so the capture group has its layout before
                // rendering in the same frame.
                captureGroup.GetComponent<AspectRatioFitter>().BroadcastMessage("Update");
            }

            var renderTexture = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);
            GraphicRenderTextureHelper.RenderGraphicNow(renderTexture, rectTransform);

            titleText.gameObject.SetActive(isActiveTitle);
            deckToggleRoot.gameObject.SetActive(isActiveToggle);
            backButton.gameObject.SetActive(isActiveBack);
            if (shareButtonHelper != null)
                shareButtonHelper.gameObject.SetActive(isActiveShare);
            if (captureGroup != null)
                captureGroup.SetActive(isActiveCapture);

            // Example: with a 1334x750 rect and a 1280x720 default size, the crop starts at 27,
            // 15. A rect smaller than the default gives a negative start.
            var shareImageWidth = (int)ScreenEx.DEFAULT_SCREEN_SIZE.x;
            var shareImageHeight = (int)ScreenEx.DEFAULT_SCREEN_SIZE.y;

            var texture = new Texture2D(shareImageWidth, shareImageHeight, TextureFormat.RGB24, false, false)
            {
                hideFlags = HideFlags.HideAndDontSave,
            };

            // ReadPixels reads from the active render texture, so it is set here and cleared again
            // before the texture is released.
            RenderTexture.active = renderTexture;
            var startX = (width - shareImageWidth) / 2f;
            var startY = (height - shareImageHeight) / 2f;

            var rect = new Rect(startX, startY, shareImageWidth, shareImageHeight);
            texture.ReadPixels(rect, 0, 0, false);
            texture.Apply(false, false);
            RenderTexture.active = null;

            RenderTexture.ReleaseTemporary(renderTexture);
            var imageBytes = texture.EncodeToJPG();

            // The file path is fixed, so each share replaces the previous image.
            var filePath = Application.temporaryCachePath + "/Share/share_deck.jpg";
            filePath.AssurePath();

            if (System.IO.File.Exists(filePath))
                System.IO.File.Delete(filePath);
            System.IO.File.WriteAllBytes(filePath, imageBytes);

            texture.DestroySelf();

            // The callback receives the path of the saved JPG.
            onComplete?.Invoke(filePath);
        }
    }
}
