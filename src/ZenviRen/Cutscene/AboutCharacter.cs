/*
 * Builds a full-screen character profile popup for one card: the card's illustration sized to
 * cover the canvas, localized info text, a relations list, and an image tab that can share or save
 * a capture. Initialize prepares everything and then opens the popup. GetOpenSequence may first
 * fly a copy of the matching cutscene portrait into place before fading in and showing a speech
 * bubble. Three toggles switch tabs by animating group heights, using heights measured after setup
 * and a scroll height computed on each switch. Messages from the asset bundle module and clicks on
 * the speech bubble reach the handler methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.AssetBundle;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using MVTCG.Network;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZenviRen.Protocol;
using CardData = EvtaRel.Data.CardData;
using Newtonsoft.Json;

using ZenviRen;

namespace ZenviRen.Cutscene
{
    using static ZenviRen.Data.DB;
    public partial class AboutCharacter : BasePopup
    {
        /// <summary>
        /// Local offset of the speech bubble. Its x part is mirrored by the sign of the face
        /// position, so a face left of centre puts the bubble on the left. With the default x of 0,
        /// only the y offset of 325 applies.
        /// </summary>
        [SerializeField]
        private Vector2 speechBubbleLocalPosition = Vector2.up * 325f;
        /// <summary>
        /// Time the copied cutscene portrait takes to move, scale and rotate into place. The open
        /// sequence waits this long before fading in when the copy is shown.
        /// </summary>
        [SerializeField]
        private float popupDuration = 0.8f;
        [SerializeField]
        private Ease popupEase = Ease.InOutSine;
        [SerializeField]
        private float appearDuration = 0.4f;
        [SerializeField]
        private float disappearDuration = 0.4f;
        /// <summary>
        /// Factor applied to the character's current local scale on close. With 0.95, a scale of 1
        /// shrinks to 0.95 over disappearDuration.
        /// </summary>
        [SerializeField]
        private float disappearScaleTweenValue = 0.95f;
        /// <summary>
        /// Shared base for the portrait fades in Popup. With 0.4, the cutscene figure starts fading
        /// out at 0.1 s and is gone at 0.3 s, while the copy fades in over the full 0.4 s.
        /// </summary>
        [SerializeField]
        private float fadeDuration = 0.4f;

        [SceneObject("./")]
        private CanvasGroup canvasGroup;
        [SceneObject("./CharacterInfoList/AliasText")]
        private Text aliasNameText;
        [SceneObject("./CharacterInfoList/RealNameGroup/TitleBg/RealNameText")]
        private Text realNameText;
        [SceneObject("./CharacterInfoList/BriefIntroductionText")]
        private Text summaryText;
        [SceneObject("./CharacterInfoList//BaseOfOperationGroup/BaseOfOperationText")]
        private Text siteText;
        [SceneObject("./CharacterInfoList/PowersGroup/PowersText")]
        private Text powersText;
        [SceneObject("./TouchToClose")]
        private Button closeArea;
        [SceneObject("./")]
        private UI.StateSelector.StateSelector_V3 stateSelector;
        [SceneObject("./Button_DownloadHQ")]
        private Button downloadHqButton;
        [SceneObject("./Text_ArtBy")]
        private Text artByText;
        [Injection]
        private AssetBundleModule assetBundleModule;

        private CardView cardViewPrefab;
        private CardView cardView;
        private Transform characterTransform;
        private bool hideSpeechBubble;
        /// <summary>
        /// Factor by which the card view was enlarged to cover the canvas. It is reused to convert
        /// illustration offsets into popup space when placing the speech bubble.
        /// </summary>
        private float scale;
        private CardData cardData;

        [SceneObject("./TabUIGroup/TabUI/TabMenu_Skyblue40_#0")]
        private Toggle characterTabButton0;
        [SceneObject("./TabUIGroup/TabUI/TabMenu_Skyblue40_#1")]
        private Toggle characterTabButton1;
        [SceneObject("./TabUIGroup/TabUI/TabMenu_Skyblue40_#2")]
        private Toggle viewImageTabButton2;
        [SceneObject("./RelativeCardsScrollRect")]
        private ScrollRect relativeScrollRect;
        [SceneObject("./RelationGroupSample")]
        private RelativeGroupSample relativeGroupSample;
        [SceneObject("./Button_Share")]
        private Button shareButton;
        [SceneObject("./Button_Download")]
        private Button downloadButton;
        [SceneObject("./CaptureGroup/Text_Alias")]
        private Text captureAliasText;
        [SceneObject("./CaptureGroup/Text_ArtBy")]
        private Text captureArtByText;
        /// <summary>
        /// Height the relations scroll view expands to on tab 1, recomputed by CalcScrollHeight on
        /// every tab switch.
        /// </summary>
        private float relativeScrollHeight;
        /// <summary>
        /// Natural heights of the base-of-operation and powers groups, captured by CalcInfoHeight
        /// so that tab 0 can restore them after tab 1 collapsed them to zero.
        /// </summary>
        private float baseOfOperationGroupHeight;
        private float powersGroupHeight;
        /// <summary>
        /// Currently selected tab: 0 is character info, 1 is relations, 2 is the image view. It
        /// starts at 0, and each handler compares against it to ignore reselecting the same tab.
        /// </summary>
        private int tabIndex;

        /// <summary>
        /// Sets up the popup for the named card and opens it. The close action runs whenever the
        /// popup's OnClose event fires. The info tab is assumed to be the starting tab, and tab 1
        /// only becomes visible when a relations list is built. Pass isRelativeCardPopup as true to
        /// skip building relations entirely.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string cardName, bool hideSpeechBubble, bool isRelativeCardPopup, UnityAction onCloseAction_ = null)
        {
            

            OnClose += () =>
            {
                onCloseAction_?.Invoke();
            };
            this.hideSpeechBubble = hideSpeechBubble;

            // Collects every Graphic under the speech bubble, including the bubble's own, so that
            // none of them catches raycasts meant for the popup behind it.
            var images = speechBubble.GetComponentsInChildren<Graphic>();

            // Set all raycast off
            for (var i = 0; i < images.Length; i++)
            {
                var image = images[i];
                image.raycastTarget = false;
            }

            // Removes any card view left from an earlier setup. Unity defers Destroy to the end of
            // the frame, so childCount stays stable while this loop runs.
            var characterGroup = transform.FindChildByName("CharacterGroup");
            for (var i = 0; i < characterGroup.childCount; i++)
            {
                Destroy(characterGroup.GetChild(i).gameObject);
            }

            var canvas = base.gameObject.GetComponentInParent<Canvas>();
            var size = canvas.GetSize();
            cardData = CardDataRepository.GetCardData(cardName);
            cardViewPrefab = BundleResources.Load<CardView>("Prefabs/UI/Card/CARD_Illust");
            cardView = Instantiate(cardViewPrefab, characterGroup);
            cardView.Set(cardData);
            characterTransform = cardView.transform.Find("Character");
            var rt = cardView.GetComponent<RectTransform>();
            // Picks the larger of the two axis ratios so the card covers the canvas. For example,
            // a 1080x1920 canvas and a 600x1000 card give 1.92 and 1.8, so 1.92 is used and the
            // card becomes 1152x1920.
            scale = size.y / rt.sizeDelta.y;
            var _scale = size.x / rt.sizeDelta.x;
            scale = _scale > scale ? _scale : scale;
            rt.sizeDelta *= scale;
            // The steps below read cardData and the injected assetBundleModule, so cardData must
            // be loaded before them.
            InitializeTab();
            SetArtistInfo();
            SetCharacterInfoList();
            SetIllustInfo();
            // 초기화 작동이 무조건 캐릭터 정보 Tab이라 1번 Tab은 끄고 시작
            characterTabButton1.SetActive(false);
            // A popup opened from a relations entry skips the relations list, so tab 1 stays
            // hidden there.
            if (isRelativeCardPopup == false)
            {
                SetRelativeCharacter();
            }
            // The group heights are read in a coroutine after a fixed-update yield rather than
            // here, after the info list has been filled in.
            Chore.Create(CalcInfoHeight).Execute();
            Open();
        }

        /// <summary>
        /// Registers the three tab toggles. Each ignores being switched off and ignores reselecting
        /// the current tab. The two info tabs animate heights through a sequence stored in
        /// ActiveTweenPool under the scroll rect's hash, and the previous one is killed first so
        /// overlapping switches don't fight over the same sizeDelta.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeTab()
        {
            characterTabButton0.onValueChanged.AddListener(value =>
            {
                if (value == false)
                {
                    return;
                }
                if (tabIndex == 0)
                {
                    return;
                }
                stateSelector.Set("AboutCharacterMode");
                CalcScrollHeight();

                ActiveTweenPool.Instance.Kill(relativeScrollRect.GetHashCode(), false);
                viewIllustButtonGruop.SetActive(false);
                bubbleGroup.SetActive(true);
                downloadHqButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
                // Leaving the image tab snaps the heights almost instantly (0.001 s), because the
                // layout there is different. Switching between tabs 0 and 1 animates over 0.2 s.
                var duration = tabIndex == 2 ? 0.001f : 0.2f;
                var sequence = DOTween.Sequence();
                sequence.Join(GetHeightTween(baseOfOperationGroup, baseOfOperationGroupHeight, duration, Ease.InQuad, true));
                sequence.Join(GetHeightTween(powersGroup, powersGroupHeight, duration, Ease.InQuad, true));
                // A target of 0 means GetHeightTween deactivates the scroll view when the tween
                // completes, while the two info groups are activated as soon as their tween
                // starts.
                sequence.Join(GetHeightTween(relativeScrollRect.gameObject, 0, duration, Ease.InQuad, true));
                sequence.Play();
                ActiveTweenPool.Instance.Add(relativeScrollRect.GetHashCode(), sequence);
                tabIndex = 0;
            });
            characterTabButton1.onValueChanged.AddListener(value =>
            {
                if (value == false)
                {
                    return;
                }
                if (tabIndex == 1)
                {
                    return;
                }
                stateSelector.Set("AboutCharacterMode");
                CalcScrollHeight();

                ActiveTweenPool.Instance.Kill(relativeScrollRect.GetHashCode(), false);
                viewIllustButtonGruop.SetActive(false);
                bubbleGroup.SetActive(false);
                downloadHqButton.SetActive(false);
                var duration = tabIndex == 2 ? 0.001f : 0.2f;
                var sequence = DOTween.Sequence();
                // Collapsing the info groups to 0 deactivates them at the end, and the scroll view
                // is activated at the start and grows to the height computed just above.
                sequence.Join(GetHeightTween(baseOfOperationGroup, 0, duration, Ease.OutQuad, true));
                sequence.Join(GetHeightTween(powersGroup, 0, duration, Ease.OutQuad, true));
                sequence.Join(GetHeightTween(relativeScrollRect.gameObject, relativeScrollHeight, duration, Ease.OutQuad, true));
                sequence.Play();
                ActiveTweenPool.Instance.Add(relativeScrollRect.GetHashCode(), sequence);
                tabIndex = 1;
            });
            // The image tab changes only the state selector and the buttons. It does not touch the
            // heights, so leaving it resizes groups from whatever they were.
            viewImageTabButton2.onValueChanged.AddListener(value =>
            {
                if (value == false)
                {
                    return;
                }
                if (tabIndex == 2)
                {
                    return;
                }
                stateSelector.Set("CopyrightMode");
                downloadHqButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
                viewIllustButtonGruop.SetActive(true);
                // The credit line is empty when the card has no artist, and it is written to both
                // the visible text and the capture text so the saved image carries it too.
                if (cardData.artist.IsNullOrEmpty())
                {
                    artByText.text = string.Empty;
                    captureArtByText.text = string.Empty;
                }
                else
                {
                    artByText.text = $"Art by {cardData.artist}";
                    captureArtByText.text = $"Art by {cardData.artist}";
                }
                tabIndex = 2;
            });
        }

        /// <summary>
        /// Shows the HQ download button only when the module reports extra data is needed. While a
        /// download runs, the button is non-interactable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetArtistInfo()
        {
            downloadHqButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
            downloadHqButton.onClick.AddListener(() =>
            {
                downloadHqButton.interactable = false;
                // The first callback hides the button. The second checks Unity's destroyed-object
                // null first, since the popup may be gone by then, and then restores visibility
                // and interactivity from the module's current state.
                Chore.Execute(assetBundleModule.DownloadAdditional(() => { downloadHqButton.SetActive(false); }, () =>
                {
                    if (downloadHqButton == null)
                    {
                        return;
                    }

                    downloadHqButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
                    downloadHqButton.interactable = true;
                }));
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCharacterInfoList()
        {
            // Fills the info list from localization keys. Each optional group is shown only when
            // its key exists in the localization data, so a card missing, say, a powers key gets
            // no empty powers section.
            string name = cardData.name;

            Font font = FontManager.FindFont(LocalizationDataRepository.TargetLanguage, FontPurpose.Comics);
            // Korean keeps whatever fonts the text components already have. Every other language
            // gets the comics font for the target language.
            if (LocalizationDataRepository.TargetLanguage != Language.Korean)
            {
                aliasNameText.font = font;
                realNameText.font = font;
                summaryText.font = font;
                siteText.font = font;
                powersText.font = font;
            }

            aliasNameText.SetActive(true);
            aliasNameText.SetTextTranslator(cardData.currentAliasKey);
            // The capture text uses the card's original alias directly instead of the translated
            // key.
            captureAliasText.text = cardData.originalAlias;
            // For the player's own character, the alias is overwritten with the server user name
            // when one is set. Otherwise the translated alias set above stays.
            if (LeaderDataRepository.IsPlayerCharacterName(name))
            {
                var serverDataModule = GameSystem.FindModule<ServerDataModule>();
                if (!serverDataModule.UserName.IsNullOrEmpty())
                {
                    FontManager.CheckDefaultFont(aliasNameText).text = serverDataModule.UserName;
                }
            }
            if (LocalizationDataRepository.Contains(cardData.realNameKey))
            {
                realNameGroup.SetActive(true);
                realNameText.SetTextTranslator(cardData.realNameKey);
            }
            else
            {
                realNameGroup.SetActive(false);
            }
            if (LocalizationDataRepository.Contains(cardData.summaryKey))
            {
                summaryText.SetActive(true);
                summaryText.SetTextTranslator(cardData.summaryKey);
            }
            else
            {
                summaryText.SetActive(false);
            }

            if (LocalizationDataRepository.Contains(cardData.siteKey))
            {
                baseOfOperationGroup.SetActive(true);
                siteText.SetTextTranslator(cardData.siteKey);
            }
            else
            {
                baseOfOperationGroup.SetActive(false);
            }
            // Powers toggles both the group and the text itself, unlike the other groups, which
            // toggle only the container.
            if (LocalizationDataRepository.Contains(cardData.powersKey))
            {
                powersGroup.SetActive(true);
                powersText.SetActive(true);
                powersText.SetTextTranslator(cardData.powersKey);
            }
            else
            {
                powersGroup.SetActive(false);
                powersText.SetActive(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnDownloadHqComplete(AssetBundleModule.DownloadAdditionalComplete msg)
        {
            SetIllustInfo();
        }

        /// <summary>
        /// Shows share and save only once HQ assets are ready, and wires both to a capture that
        /// hides the three turnOff objects and all three buttons and shows turnOnObj1 while
        /// capturing. GetOrAddComponent reuses an existing helper, so calling this again only
        /// replaces its delegates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetIllustInfo()
        {
            downloadHqButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
            shareButton.SetActive(assetBundleModule.IsHQReady);
            var shareButtonHelper = shareButton.GetOrAddComponent<ShareButtonHelper>();
            shareButtonHelper.ImageFileForSharing = onComplete =>
            {
                shareButtonHelper.CaptureFileForSharing(
                    new[] { turnOffObj1, turnOffObj2, turnOffObj3, downloadHqButton.gameObject, shareButton.gameObject, downloadButton.gameObject },
                    new[] { turnOnObj1 },
                    onComplete
                );
            };
            downloadButton.SetActive(assetBundleModule.IsHQReady);
            var saveImageButtonHelper = downloadButton.GetOrAddComponent<SaveImageButtonHelper>();
            // The saved file is named after the alias translated at the moment of saving, plus a
            // .jpg extension.
            saveImageButtonHelper.GetFilenameForSaving = () => $"{LocalizationDataRepository.TranslateText(cardData.currentAliasKey)}.jpg";
            saveImageButtonHelper.ImageFileForSaving = onComplete =>
            {
                saveImageButtonHelper.CaptureFileForSaving(
                    new[] { turnOffObj1, turnOffObj2, turnOffObj3, downloadHqButton.gameObject, shareButton.gameObject, downloadButton.gameObject },
                    new[] { turnOnObj1 },
                    onComplete
                );
            };
        }

        /// <summary>
        /// Builds the relations list from the card's relation data. It skips everything when the
        /// server module has no user. Up to four groups are added in a fixed order (allies, foes,
        /// actions, characters), and empty categories are left out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRelativeCharacter()
        {
            var serverDataModule = GameSystem.FindModule<ServerDataModule>();
            if (serverDataModule.User == null)
            {
                return;
            }

            var relationData = CardDataRepository.GetRelationData(cardData.name);
            var relativeCardScrollDataList = new List<CollectionsScrollData>();
            var cardModule = GameSystem.FindModule<CardModule>();
            // Names of every card the player has seen, as a set, so each relation entry can be
            // checked quickly. HaveCardNameList separately keeps the names for which CardModule
            // returns an owned card.
            var findedCardSet = cardModule.GetAllSeenCards().Select(x => x.cardName.RawValue).ToHashSet();
            if (relationData.Allies.Any())
            {
                var allies = relationData.Allies;
                var collectionsScrollData = new CollectionsScrollData
                {
                    DisplayNameKey = "Text/AboutCharacter/RelationAllies",
                    CardDataList = allies.Select(x => CardDataRepository.GetCardData(x)).ToList(),
                    FindCardNameList = allies.FindAll(x => findedCardSet.Contains(x)),
                    HaveCardNameList = allies.FindAll(x => cardModule.GetCard(x) != null),
                };
                relativeCardScrollDataList.Add(collectionsScrollData);
            }
            if (relationData.Foes.Any())
            {
                var foes = relationData.Foes;
                var collectionsScrollData = new CollectionsScrollData
                {
                    DisplayNameKey = "Text/AboutCharacter/RelationFoes",
                    CardDataList = foes.Select(x => CardDataRepository.GetCardData(x)).ToList(),
                    FindCardNameList = foes.FindAll(x => findedCardSet.Contains(x)),
                    HaveCardNameList = foes.FindAll(x => cardModule.GetCard(x) != null),
                };
                relativeCardScrollDataList.Add(collectionsScrollData);
            }
            if (relationData.Actions.Any())
            {
                var actions = relationData.Actions;
                var collectionsScrollData = new CollectionsScrollData
                {
                    DisplayNameKey = "Text/AboutCharacter/RelationActions",
                    CardDataList = actions.Select(x => CardDataRepository.GetCardData(x)).ToList(),
                    FindCardNameList = actions.FindAll(x => findedCardSet.Contains(x)),
                    HaveCardNameList = actions.FindAll(x => cardModule.GetCard(x) != null),
                };
                relativeCardScrollDataList.Add(collectionsScrollData);
            }
            if (relationData.Characters.Any())
            {
                var characters = relationData.Characters;
                var collectionsScrollData = new CollectionsScrollData
                {
                    DisplayNameKey = "Text/AboutCharacter/RelationCharacters",
                    CardDataList = characters.Select(x => CardDataRepository.GetCardData(x)).ToList(),
                    FindCardNameList = characters.FindAll(x => findedCardSet.Contains(x)),
                    HaveCardNameList = characters.FindAll(x => cardModule.GetCard(x) != null),
                };
                relativeCardScrollDataList.Add(collectionsScrollData);
            }
            // Tab 1 is re-enabled only when at least one group was built, undoing the hide done in
            // Initialize.
            if (relativeCardScrollDataList.Any())
            {
                SetRelativeCharacter(relativeCardScrollDataList);
                // 이미지 사라지는 현상 방지 위해 아래에서 끔
                characterTabButton1.SetActive(true);
            }
        }

        /// <summary>
        /// Looks for a cutscene CharacterBox whose Name equals the card name under "Cutscene
        /// Layer/Dialogue". It returns false when there is none, so the open sequence does not
        /// wait. When one is found, it clones the card's character image, places the clone exactly
        /// over the cutscene figure, and animates it onto the card.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Popup(string cardName)
        {
            ZenviRen.Cutscene.CharacterBox charBox = null;
            var charBoxField = GameObjectEx.Find("Cutscene Layer/Dialogue");
            if (charBoxField != null)
            {
                var charBoxComponents = charBoxField.GetComponentsInChildren<ZenviRen.Cutscene.CharacterBox>();
                foreach (var candidateBox in charBoxComponents)
                {
                    if (candidateBox.Name != cardName)
                    {
                        continue;
                    }

                    charBox = candidateBox;
                    break;
                }
            }

            if (charBox == null)
            {
                return false;
            }

            // Set image
            var charBoxTm = charBox.FigureTransform;
            var charBoxFigure = charBoxTm.GetComponent<Image>();
            // The cutscene figure fades out while the clone fades in in its place. DOTogglePause
            // pauses the figure transform's tweens here and resumes them in CompleteCharBoxTween,
            // so the two calls must stay paired.
            charBoxFigure.DOFade(0f, fadeDuration / 2f).SetEase(Ease.InOutBack).SetDelay(fadeDuration / 4f);
            charBoxTm.DOTogglePause();

            var tweenObj = UnityEngine.Object.Instantiate(characterTransform.gameObject);
            var twImg = tweenObj.GetOrAddComponent<Image>();
            RemapImage remap = tweenObj.GetComponent<RemapImage>();
            // The remap scale is corrected by the ratio of the card view's image resolution to the
            // cutscene box's, so the same sprite maps the same way at either resolution. Card
            // views that aren't layouts count as Low.
            CardDataImageResolution resolution = cardView is CardViewLayout layout ? layout.CharacterImageResolution : CardDataImageResolution.Low;
            remap.Scale = remap.Scale * resolution.ResolutionScale() / charBox.CharacterImageResolution.ResolutionScale();
            twImg.raycastTarget = false;
            twImg.sprite = charBoxFigure.sprite;
            twImg.material = charBoxFigure.material;

            tweenObj.transform.SetParent(characterTransform.parent, true);
            // Copies the character's transform and rect values so the clone starts with the same
            // anchoring and size as the card art.
            twImg.transform.GetCopyOf(characterTransform.GetComponent<Transform>());
            twImg.rectTransform.GetCopyOf(characterTransform.GetComponent<RectTransform>());
            // Scale that makes the clone match the figure on screen. It combines both world scales
            // with the canvas pixels-per-unit, and the smaller axis is used so the clone never
            // outgrows the figure in either direction.
            float WidthScale = charBoxFigure.transform.lossyScale.x * characterTransform.lossyScale.x * twImg.canvas.referencePixelsPerUnit;
            float HeightScale = charBoxFigure.transform.lossyScale.y * characterTransform.lossyScale.y * twImg.canvas.referencePixelsPerUnit;
            twImg.transform.localScale = Vector3.one * Mathf.Min(WidthScale, HeightScale);

            // The clone is moved under the root canvas with world position kept, and then snapped
            // to the cutscene figure's position and rotation.
            twImg.transform.SetParent(twImg.canvas.transform, true);
            twImg.transform.position = charBoxFigure.transform.position;
            twImg.transform.rotation = charBoxFigure.transform.rotation;
            var offset = remap.Offset;
            // The remap offset is a screen-space shift. The position goes to screen space, the
            // offset is subtracted, and it is converted back to world space through the canvas
            // camera.
            var tweenObjScreenPos = twImg.canvas.worldCamera.WorldToScreenPoint(twImg.transform.position);
            twImg.transform.position = twImg.canvas.worldCamera.ScreenToWorldPoint(tweenObjScreenPos - (Vector3)offset);
            twImg.color = new Color(twImg.color.r, twImg.color.g, twImg.color.b, 0.0f);
            twImg.DOFade(1f, fadeDuration).SetEase(Ease.InOutBack);

            // Set end transform and animate
            tweenObj.transform.DOMove(characterTransform.position, popupDuration).SetEase(popupEase);
            tweenObj.transform.DOScale(Vector3.one, popupDuration).SetEase(popupEase);
            tweenObj.transform.DORotateQuaternion(characterTransform.rotation, popupDuration).SetEase(popupEase);
            void CompleteCharBoxTween()
            {
                twImg.DOFade(0f, appearDuration).SetDelay(fadeDuration / 2f).SetEase(Ease.Linear).OnComplete(() => tweenObj.DestroySelf());
                charBoxFigure.DOFade(1f, appearDuration + fadeDuration);
                charBoxTm.DOTogglePause();
            }
            // After popupDuration, the clone fades out after half a fade and destroys itself. The
            // cutscene figure fades back in over appearDuration plus fadeDuration; with the
            // defaults, the clone is gone at 0.6 s and the figure is back at 0.8 s.
            DOVirtualEx.DelayedCallFix(popupDuration, CompleteCharBoxTween, false);

            return true;
        }

        /// <summary>
        /// Hides the popup, runs the portrait fly-in when a matching cutscene box exists and holds
        /// for popupDuration if so, then fades the canvas group to 1 over appearDuration. The close
        /// area is wired only after the fade finishes, so the popup cannot be closed mid-opening.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Tween GetOpenSequence()
        {
            var sequence = DOTween.Sequence();
            canvasGroup.alpha = 0f;
            if (Popup(cardData.name) == true)
            {
                sequence.AppendIntervalFix(popupDuration);
            }
            sequence.Append(DOTween.To(() => canvasGroup.alpha, a => canvasGroup.alpha = a, 1f, appearDuration));
            sequence.OnComplete(() =>
            {
                closeArea.onClick.AddListener(() =>
                {
                    Close();
                });
                // The speech bubble is skipped when the caller asked to hide it or when the card
                // has no closing-line key.
                if (hideSpeechBubble == true || cardData.finishWordKey.IsNullOrEmpty() == true)
                {
                    return;
                }
                var characterOffset = CardDataRepository.FindCardIllustViewData(cardData.name).CharacterOffset;
                var characterOffsetVector2 = characterOffset.ToVector2();
                var faceCenterOffset = CardDataRepository.FindCardViewFaceData(cardData.name).FacePosition;
                var faceCenterOffsetVector2 = faceCenterOffset.ToVector2();
                // The bubble target is the face position inside the illustration, converted to
                // popup space with the same scale the card view was enlarged by. For example, a
                // character offset of (-20,0) plus a face position of (10,300) at scale 2 gives
                // (-20,600).
                var endPosition = (characterOffsetVector2 + faceCenterOffsetVector2) * scale;
                var bubblePosition = transform.TransformPoint(endPosition);
                var transcript = LocalizationDataRepository.TranslateText(cardData.finishWordKey);
                Melvezo.ComponentExtMethod.SetActive(speechBubble, true);
                speechBubble.transform.localPosition = new Vector3(Mathf.Sign(endPosition.x) * speechBubbleLocalPosition.x, speechBubbleLocalPosition.y);
                speechBubble.Initialize(SpeechBubbleType.Auto, cardData.name, transcript, bubblePosition, 0.02f);
                speechBubble.TextRaycastTarget = true;
                var uiClickObserver = speechBubble.GetOrAddComponent<UGUIAssistant>();
                // Clicks on the bubble are raised as the "SpeechBubbleClicked" event that OnHandle
                // listens for.
                uiClickObserver.SetEventName("SpeechBubbleClicked");
                speechBubble.PlayAppearanceWithOutCutsceneCount(true);
            });

            return sequence;
        }

        /// <summary>
        /// Plays the cancel sound, unwires the close area, and builds a sequence that shrinks the
        /// character while fading the canvas group out. If the speech bubble is still showing and
        /// clickable, the sequence is paused and the bubble's disappearance tween is returned
        /// instead, with the fade-out played once the bubble is gone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Tween GetCloseSequence()
        {
            if (this.gameObject == null)
            {
                return null;
            }

            SoundModule.PlayUISound(UISound.Cancel, gameObject);

            closeArea.onClick.RemoveAllListeners();
            var characterScale = characterTransform.localScale * disappearScaleTweenValue;
            var sequence = DOTween.Sequence();
            sequence.Join(
                characterTransform.DOScale(characterScale, disappearDuration).SetEase(Ease.OutBack)
            );
            sequence.Join(canvasGroup.DOFade(0, disappearDuration));
            if (speechBubble.gameObject.activeInHierarchy == true && speechBubble.TextRaycastTarget == true)
            {
                sequence.Pause();
                speechBubble.TextRaycastTarget = false;
                speechBubble.SkipTextAnimation();
                return speechBubble.PlayDisappearance(false, () =>
                {
                    sequence.Play();
                }
                );
            }

            return sequence;
        }

        /// <summary>
        /// Dismisses the speech bubble on its first click. Both this method and GetCloseSequence
        /// switch TextRaycastTarget off, so later clicks, or a click during closing, do not restart
        /// the disappearance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler("SpeechBubbleClicked")]
        private void OnHandle(MVUIInputModule.MVUIClick msg)
        {
            if (speechBubble.TextRaycastTarget == false)
            {
                return;
            }

            if (speechBubble.gameObject.activeInHierarchy == true)
            {
                speechBubble.TextRaycastTarget = false;
                speechBubble.SkipTextAnimation();
                speechBubble.PlayDisappearance(false, () => { speechBubble.SetActive(false); });
            }
        }

        /// <summary>
        /// Creates one relation row per data entry from the hidden sample, under the scroll
        /// content, in list order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRelativeCharacter(List<CollectionsScrollData> dataList)
        {
            var index = 0;
            var count = dataList.Count;
            dataList.ForEach(x =>
            {
                var obj = Instantiate(relativeGroupSample, relativeScrollRect.content);
                obj.SetActive(true);
                obj.SetData(x, index != count ? true : false);

                index++;
            });
        }

        /// <summary>
        /// Tweens only the height of the target's sizeDelta and keeps its width. With
        /// auto-activation, a positive target activates the object when the tween starts, and a
        /// zero or negative target deactivates it when the tween completes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Tween GetHeightTween(GameObject target, float value, float duration, Ease ease, bool useAutoActivate = false)
        {
            var rectTransform = target.GetComponent<RectTransform>();
            var tween = DOTween.To(() => rectTransform.sizeDelta.y, t => rectTransform.sizeDelta = rectTransform.sizeDelta.OverrideY(t), value, duration);
            tween.SetEase(ease);
            if (useAutoActivate == true)
            {
                if (value > 0)
                {
                    tween.OnStart(() => { target.SetActive(true); });
                }
                else
                {
                    tween.OnComplete(() => { target.SetActive(false); });
                }
            }
            return tween;
        }

        /// <summary>
        /// Yields once on WaitFor.FixedUpdate before reading the two group heights that tab 0 later
        /// restores. Reading them earlier would store sizes from before the info list was filled
        /// in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator CalcInfoHeight()
        {
            yield return WaitFor.FixedUpdate();
            baseOfOperationGroupHeight = baseOfOperationGroup.GetComponent<RectTransform>().sizeDelta.y;
            powersGroupHeight = powersGroup.GetComponent<RectTransform>().sizeDelta.y;
        }

        /// <summary>
        /// The relations view may fill the canvas height minus the summary and a fixed padding, but
        /// never exceeds its content. For example, a 1920 canvas, a 300 summary and 180 padding
        /// allow 1440, so content of 2000 is capped at 1440, while content of 900 stays at 900.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalcScrollHeight()
        {
            var parentHeight = transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect.height;
            var contentHeight = relativeScrollRect.content.GetComponent<RectTransform>().rect.height;
            var summaryHeight = summaryText.GetComponent<RectTransform>().rect.height;
            var padding = 180f; // 스크롤 최대 높이 구하는 값
            relativeScrollHeight = Mathf.Min(parentHeight - summaryHeight - padding, contentHeight);
        }
    }
}
