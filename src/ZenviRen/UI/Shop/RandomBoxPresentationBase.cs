/*
 * Drives a card-pack opening presentation that derived classes build on. Each card name is turned
 * into a pooled card-back item under Root.Contents, and opening a card starts that item's
 * timeline, whose named action tracks are bound here to effects, a character cut-in, a camera
 * shake and the upgrade panel. Every tween started here goes into TweenKeeper so PreClear can kill
 * it, and PostClear then destroys the spawned items. A counted input lock disables the screen and
 * buttons while animations or requests run. The upgrade panel reads an UpgradeStatus snapshot, and
 * its button sends a level-up request whose success or failure releases the lock and rebuilds the
 * panel.
 */
using System;
using System.Collections.Generic;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.Timeline;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using MVTCG.Network;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ZenviRen.UI.Shop
{
    using static ZenviRen.Data.DB;
    public abstract partial class RandomBoxPresentationBase
    {
        /// <summary>
        /// Scene references the methods reach through: canvases, camera, buttons, the upgrade panel
        /// and the Contents parent that spawned items live under.
        /// </summary>
        public RandomBoxComponent Root { get; private set; }
        /// <summary>
        /// Tuning values such as the card move radius and the camera shake parameters; it is also a
        /// component, so the main presentation is looked up on its object.
        /// </summary>
        public RandomBoxPresentationData Data { get; private set; }
        /// <summary>
        /// GetComponent returns null if the component is absent; UpgradeStatus accepts null and
        /// then leaves no copies out of the owned count.
        /// </summary>
        protected RandomBoxMainPresentation MainPresentation;
        /// <summary>
        /// Found or created on the first PlayCardTopAnimation call and reused after that.
        /// </summary>
        private UpgradeDifferenceIndicator upgradeTopIndicator;

        protected RandomBoxPresentationBase(RandomBoxComponent root, RandomBoxPresentationData data)
        {
            Root = root;
            Data = data;
            // The tuning data sits on the object of the main presentation (RandomBoxMainPresentation reads it there).
            MainPresentation = data.GetComponent<RandomBoxMainPresentation>();
        }

        /// <summary>The card item now in front, the one the upgrade indicators and bindings refer to.</summary>
        public abstract RandomBoxItemController GetCurrentItem();

        /// <summary>
        /// Completion callback supplied by the owner; this base class only stores it.
        /// </summary>
        public Action OnComplete { get; set; }

        // Input lock 값이 1 이상이면 Input이 중단된다.
        protected int InputLockCount = 0;

        /// <summary>
        /// Tweens collected here are killed by PreClear, so none of them keeps running against
        /// items that PostClear destroys.
        /// </summary>
        protected List<Tween> TweenKeeper = new List<Tween>();
        /// <summary>
        /// Set by OnDragStart and reset to zero by InitializeMousePosition; derived classes use
        /// them to measure drags.
        /// </summary>
        protected Vector2 StartPosition     = Vector2.zero;
        protected Vector2 EndPosition       = Vector2.zero;
        protected float MoveXDistance       = 0f;
        protected float MoveYDistance       = 0f;

        /// <summary>
        /// Snapshot rebuilt by UpdateMoneyProfile. SetupUpgradeIndicators refreshes it before
        /// reading it, and it is null until the first refresh.
        /// </summary>
        protected UpgradeStatus CurrentCardUpgradeStatus;

        /// <summary>
        /// Played by PlayBackgroundEffect and returned to the pool in PostClear.
        /// </summary>
        private ParticleSystem backgroundEffect;
        /// <summary>
        /// Per rarity, the shard shape suffixes still left to hand out in the current round; see
        /// GetRandomShardShapeType.
        /// </summary>
        private Dictionary<CardRarity, List<string>> typeDictionary = new Dictionary<CardRarity, List<string>>();

        /// <summary>
        /// 강화 가능 상태
        /// </summary>
        public partial class UpgradeStatus
        {
            public readonly int RequiredGold;
            public readonly int CurrentGold;

            /// <summary>
            /// A RequiredCardCount of zero marks the card as max level (see IsMaxLevel).
            /// </summary>
            public readonly int RequiredCardCount;
            public readonly int CurrentCardCount;

            /// <summary>
            /// These three stay zero or null when the rarity has no entry in
            /// CardRarityDataRepository, so IsParticleEnough is then true (0 &gt;= 0).
            /// </summary>
            public readonly int RequiredParticleCount;
            public readonly string RequiredParticleName;
            public readonly int CurrentParticleCount;

            /// <summary>
            /// The upgrade state of a card as the pack reveals it: the copies of this pack not yet shown
            /// (mainPresentation.CardCounts) are left out of the owned count, so the count grows card by card.
            /// Particles are needed for the cards still missing, at the rarity's particle ratio.
            /// </summary>
            public UpgradeStatus(CardData cardData, RandomBoxMainPresentation mainPresentation)
            {
                // A missing module or a card the user doesn't own gives null, which is treated as
                // level 1 with no copies.
                var card = GameSystem.FindModule<CardModule>()?.GetCard(cardData.name);
                int level = card == null ? 1 : card.level;
                RequiredCardCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, level);
                RequiredGold = CardLevelUpRepository.GetRequiredGold(cardData.rarity, level);

                // TryGetValue sets notShown to 0 when the name is absent. Example: 5 extra copies
                // owned, 2 of them still hidden in this pack, gives CurrentCardCount 3; the Max
                // keeps the result at 0 or more.
                int notShown = 0;
                if (mainPresentation != null && mainPresentation.CardCounts != null)
                    mainPresentation.CardCounts.TryGetValue(cardData.name, out notShown);
                CurrentCardCount = Math.Max(0, (card == null ? 0 : card.extra) - notShown);

                var goldQuery = new MoneyModule.GetMoneyQuery(EvtaRel.MoneyType.Gold.RawValue);
                // A failed money query counts as zero gold.
                CurrentGold = goldQuery.Query() ? goldQuery.Money : 0;

                if (CardRarityDataRepository.Data.TryGetValue(cardData.rarity, out var rarityData))
                {
                    RequiredParticleName = rarityData.ParticleName;
                    // Particles cover only the shortfall. Example: 10 required, 4 owned, ratio 5
                    // gives (10 - 4) * 5 = 30; with enough cards it is 0.
                    RequiredParticleCount = Math.Max(0, RequiredCardCount - CurrentCardCount) * rarityData.RatioOfExtraToParticle;
                    var particleQuery = new MoneyModule.GetMoneyQuery(rarityData.ParticleName);
                    CurrentParticleCount = particleQuery.Query() ? particleQuery.Money : 0;
                }
            }

            /// <summary>
            /// 강화 최대 레벨 여부
            /// </summary>
            public bool IsMaxLevel()
            {
                // Less than one required card means no further level step exists for this rarity
                // and level.
                return this.RequiredCardCount < 1;
            }

            /// <summary>
            /// Upgradeable means not max level, enough cards or enough particles to cover the
            /// shortfall, and always enough gold. Example: 3 of 5 cards and too few particles gives
            /// false even with ample gold.
            /// </summary>
            public bool IsUpgradeable()
            {
                if (this.IsMaxLevel())
                {
                    return false;
                }
                else if (!this.IsCardEnough() && !this.IsParticleEnough())
                {
                    return false;
                }
                else
                {
                    return this.IsGoldEnough();
                }
            }

            public bool IsGoldEnough()
            {
                return this.CurrentGold >= this.RequiredGold;
            }

            public bool IsCardEnough()
            {
                return this.CurrentCardCount >= this.RequiredCardCount;
            }

            public bool IsParticleEnough()
            {
                return this.CurrentParticleCount >= this.RequiredParticleCount;
            }
        }

        /// <summary>
        /// Hooks each derived presentation implements for its own layout: setup from the pack's
        /// card names, input handling, the appear animation, skipping and teardown.
        /// </summary>
        public abstract void Initialize(List<string> cardList);
        public abstract void OnClickScreen();
        public abstract bool IsClickable();
        public abstract void OnDown();
        public abstract void OnDrag(Vector2 origin, Vector2 delta);
        public abstract void OnDragRelease();
        public abstract void PlayAppear();
        public abstract void OnSkip();
        public abstract void Clear();

        public void InitializeMousePosition()
        {
            this.StartPosition = Vector2.zero;
            this.EndPosition = Vector2.zero;
        }

        /// <summary>
        /// Virtual so derived classes can record more at drag start; overrides should still store
        /// the origin.
        /// </summary>
        public virtual void OnDragStart(Vector2 origin)
        {
            this.StartPosition = origin;
        }

        #region  InputLock

        /// <summary>
        /// Covers the screen raycast target and the open-all and exit buttons; the upgrade button
        /// is handled separately in SetInputLock because it also depends on the card's state.
        /// </summary>
        void SetUIActive(bool active)
        {
            Root.ScreenButtonRaycastTarget.SetActive(active);

            Root.OpenAllButton.interactable = active;
            Root.ExitButton.interactable    = active;
        }

        /// <summary>
        /// ScreenButton 을 비활성화하여 랜덤 뽑기 카드 이동을 비활성화
        /// </summary>
        public void SetInputLock(bool isLock)
        {
            // Example: two locks then one unlock leaves the count at 1 and the UI stays disabled;
            // the second unlock drops it to 0 and enables it again.
            if (isLock)
            {
                ++this.InputLockCount;
            }
            else
            {
                --this.InputLockCount;
            }
            if (this.InputLockCount >= 1)
            {
                this.SetUIActive(false);
                this.Root.UpgradeButton.interactable = false;
            }
            else
            {
                this.SetUIActive(true);
                // On unlock the upgrade button is judged from a fresh UpgradeStatus of the card in
                // front. It is enabled only if that card is already open and upgradeable, and
                // disabled when no card is in front.
                var current = this.GetCurrentItem();
                if (current != null)
                {
                    var upgradeStatus = new UpgradeStatus(current.CardData, MainPresentation);
                    this.Root.UpgradeButton.interactable = current.IsOpen && upgradeStatus.IsUpgradeable();
                }
                else
                {
                    this.Root.UpgradeButton.interactable = false;
                }
                // An unlock with no lock held would leave -1; resetting to zero makes the next
                // single lock take effect again.
                this.InputLockCount = 0;
            }
        }

        #endregion
        #region  ShareButton

        /// <summary>
        /// Shown by the UpgradeIndicatorActive timeline track once a card has opened.
        /// </summary>
        protected void SetShareButtonActive(bool active)
        {
            if (active)
            {
                Root.ShareButton.gameObject.SetActive(true);
            }
            else
            {
                Root.ShareButton.gameObject.SetActive(false);
            }
        }

        #endregion
        #region  Clear

        /// <summary>
        /// Kill stops each tween without running its OnComplete callback, so this must run before
        /// PostClear destroys what those callbacks touch.
        /// </summary>
        protected void PreClear()
        {
            // tween clear
            foreach (var tween in this.TweenKeeper)
            {
                tween.Kill();
            }
            this.TweenKeeper.Clear();
        }

        protected void PostClear()
        {
            // 초기화
            var list = new List<GameObject>();
            GameObject lastItem;

            // Children are gathered first and then destroyed from last to first. Destroy takes
            // effect at the end of the frame, so the items stay in the hierarchy until then.
            if (Root.Contents.childCount > 0)
            {
                for (int i = 0; i < Root.Contents.childCount; i++)
                {
                    list.Add(Root.Contents.GetChild(i).gameObject);
                }
            }

            while (list.Count > 0)
            {
                lastItem = list.RemoveLast();
                GameObject.Destroy(lastItem);
            }

            // The background effect goes back to the pool rather than being destroyed with the
            // Contents children.
            EffectPrefabPool.Despawn(this.backgroundEffect, true);
        }

        /// <summary>
        /// Empties the caller's list in place, clearing items from last to first.
        /// </summary>
        protected void ClearCardAnchors(List<RandomBoxItemController> anchorList)
        {
            while (anchorList.Count > 0)
            {
                var anchor = anchorList.RemoveLast();
                this.ClearCardAnchor(anchor);
            }
        }

        /// <summary>
        /// Accepts null entries. Tweens are killed before Clear and the despawn so no animation
        /// keeps driving a pooled object.
        /// </summary>
        protected void ClearCardAnchor(RandomBoxItemController anchor)
        {
            if (anchor == null)
            {
                return;
            }
            anchor.KillTweens();
            anchor.Clear();
            EffectPrefabPool.Despawn(anchor, true);
        }

        #endregion
        #region  마구잡이 도구

        /// <summary>
        /// Keeps the input order, one CardData per name, duplicates included.
        /// </summary>
        protected List<CardData> GetCardDatas(List<string> cardList)
        {
            var cardDataList = new List<CardData>();
            foreach (var cardName in cardList)
            {
                cardDataList.Add(this.GetCardData(cardName));
            }
            return cardDataList;
        }

        protected CardData GetCardData(string cardName)
        {
            return CardDataRepository.GetCardData(cardName);
        }

        /// <summary>
        /// Higher rarities come first, following the CardRarity enum order. List.Sort is not
        /// stable, so cards of equal rarity may change places.
        /// </summary>
        protected void SortCardRarityOrderDesc(List<CardData> cardDataList)
        {
            cardDataList.Sort(delegate (CardData a, CardData b)
            {
                if (a.rarity < b.rarity) return 1;
                if (a.rarity > b.rarity) return -1;
                if (a.rarity == b.rarity) return 0;
                return -1;
            });
        }

        /// <summary>
        /// Lowest rarity first; as with the descending sort, the order among equal rarities is not
        /// kept.
        /// </summary>
        protected void SortCardRarityOrderAsce(List<CardData> cardDataList)
        {
            cardDataList.Sort(delegate (CardData a, CardData b)
            {
                if (a.rarity < b.rarity) return -1;
                if (a.rarity > b.rarity) return 1;
                if (a.rarity == b.rarity) return 0;
                return -1;
            });
        }

        /// <summary>
        /// CardDataList를 이용해서 카드뒷면 오브젝트를 생성합니다.
        /// </summary>
        protected List<RandomBoxItemController> CreateItems(List<CardData> cardDataList)
        {
            // Items come back in the same order as the data, one per entry.
            var itemList = new List<RandomBoxItemController>();

            foreach (var cardData in cardDataList)
            {
                itemList.Add(this.CreateItem(cardData));
            }
            return itemList;
        }

        /// <summary>
        /// carddata를 이용해서 카드뒷면 오브젝트를 생성합니다.
        /// </summary>
        protected RandomBoxItemController CreateItem(CardData cardData)
        {
            string itemPath;
            GameObject itemGameObject;

            // 카드 등급에 따라 파편 프리팹 다르게 생성
            switch(cardData.rarity)
            {
                // Only Epic cards get the purple shard prefab; every other rarity uses the default
                // one.
                case CardRarity.Epic:
                    itemPath = "Prefabs/Cutscene/RandomBox/ItemPrefab_Purple";
                    break;
                default:
                    itemPath = "Prefabs/Cutscene/RandomBox/ItemPrefab";
                    break;
            }

            // Spawned under Root.Contents, which is what PostClear destroys.
            itemGameObject = EffectPrefabPool.Spawn(itemPath, Root.Contents.transform);
            itemGameObject.SetActive(true);
            var item = itemGameObject.GetComponent<RandomBoxItemController>();
            // The shard shape suffix is drawn without repeats within the rarity; see
            // GetRandomShardShapeType.
            item.Initialize(cardData, Data, this.GetRandomShardShapeType(cardData.rarity), MainPresentation);

            // Only z changes, to 3000; x and y keep the spawned position.
            item.transform.localPosition = itemGameObject.transform.localPosition.OverrideZ(3000f);

            // The card face stays hidden until PlayCardOpen shows it.
            item.SetCardVisible(false);
            return item;
        }

        /// <summary>
        /// Works like a shuffle bag per rarity. The first three items of one rarity get _A, _B and
        /// _C in random order with no repeats, and the fourth draw refills the list and starts a
        /// new round.
        /// </summary>
        private string GetRandomShardShapeType(CardRarity rarity)
        {
            if(!typeDictionary.ContainsKey(rarity) || typeDictionary[rarity].Count == 0)
            {
                typeDictionary[rarity] = new List<string>
                {
                    "_A", "_B", "_C",
                };
            }

            List<string> types = typeDictionary[rarity];

            // The int overload of Random.Range excludes the upper bound, so every remaining entry
            // can be picked.
            string type = types[UnityEngine.Random.Range(0, types.Count)];
            types.Remove(type);

            return type;
        }

        /// <summary>
        /// The main canvas switches to WorldSpace while the camera shakes and returns to
        /// ScreenSpaceCamera when the shake completes, before the optional callback runs.
        /// </summary>
        protected void ShakeCamera(float duration, float strength, int vibrator, Action onCompleteShake = null)
        {
            var tween = Root.MainCamera.transform.DOShakePosition(duration, strength, vibrator);
            tween.OnComplete(() =>
            {
                Root.MainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                if(onCompleteShake != null)
                {
                    onCompleteShake.Invoke();
                }
            });
            this.TweenKeeper.Add(tween);

            Root.MainCanvas.renderMode = RenderMode.WorldSpace;
        }

        /// <summary>
        /// The cut-in pauses the card's timeline, shows the card's background and character art,
        /// and registers a PlaySpeechBubble action on the cut-in. That action later resumes the
        /// card and removes the cut-in.
        /// </summary>
        protected void PlayCharacterCutIn(RandomBoxItemController cardAnchor)
        {
            var helper = cardAnchor.Helper;
            // The helper stays paused until the delayed call inside PlaySpeechBubble calls Play.
            helper.Pause();

            string cardName = cardAnchor.CardData.name;
            CardData cardData = cardAnchor.CardData;
            // The setup callback fills the spawned cut-in with the card's background sprite and
            // gives every image under Character the same character sprite.
            var cutIn = DirectorTool.PlayOnce("Prefabs/Cutscene/RandomBox/Fx_RandomBox_CutIn2", Root.UiCanvas.transform, (GameObject obj) =>
            {
                Image backImage = obj.FindChildByName<Image>("BackImage");

                backImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "bg");

                GameObject characterHolder = obj.FindChildByName("Character");
                var illust = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character");
                Image[] characters = characterHolder.GetComponentsInChildren<Image>();

                foreach (Image character in characters)
                {
                    character.sprite = illust;
                    character.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
                }
            });

            // speechbubble
            var speechBubbleLocalPosition = new UnityEngine.Vector2(-170f, 60f);
            // The bubble sits on the side opposite the face. Mathf.Sign returns -1 or 1, so
            // result.x = -50 gives x = 170, and a positive or zero x gives -170; y is always 60.
            cutIn.ActionPool["PlaySpeechBubble"] = (float duration) =>
            {
                CardViewData cardIllustData = CardDataRepository.FindCardIllustViewData(cardName);
                Vector2 characterPosition = cardIllustData.CharacterOffset.ToVector2();

                CardViewFaceData cardFaceData = CardDataRepository.FindCardViewFaceData(cardName);
                Vector2 facePosition = cardFaceData.FacePosition.ToVector2();

                // The face position is taken relative to the character offset. Their sum is turned
                // into a world point through the card's helper transform and passed to the bubble
                // as its anchor.
                Vector2 result = characterPosition + facePosition;

                Vector3 anchor = helper.transform.TransformPoint(result);

                string speechText = LocalizationDataRepository.TranslateText(cardData.finishWordKey);

                SpeechBubble speechBubble = EffectPrefabPool.Spawn("Prefabs/Cutscene/SpeechBubble", Root.SpeechBubbleHolder.transform).GetComponent<SpeechBubble>();
                // The bubble is spawned hidden and shown only when the finish word has a
                // translation.
                speechBubble.SetActive(false);

                if (!speechText.IsNullOrEmpty())
                {
                    speechBubble.SetActive(true);
                    speechBubble.transform.localPosition = new Vector3(Mathf.Sign(result.x) * speechBubbleLocalPosition.x, speechBubbleLocalPosition.y);
                    speechBubble.Initialize(SpeechBubbleType.Auto, cardData.name, speechText, anchor, 0.0001f);
                    speechBubble.TextRaycastTarget = true;
                    speechBubble.PlayAppearance(true);
                }

                // Images under Character6 scale with the canvas height against a 1480 reference. A
                // 1480-high canvas gives height 720, and a 2960-high canvas gives 1440.
                UnityEngine.Transform character = cutIn.transform.FindChildByName("Character6");
                foreach(Image img in character.GetComponentsInChildren<Image>())
                {
                    var canvasSize = Root.UiCanvas.GetSize();
                    float scale = canvasSize.y / 1480 /* reference resoution y */;
                    img.ResizeImageWithHeight(scale * 720 /* img reference resolution */);
                }

                // DOKill(complete: true) first finishes any earlier scale tween. The zoom to 1.4
                // lasts 2.3 seconds and then snaps back to the scale it started from.
                var zoomDelay = 1.8f;
                {
                    character.DOKill(complete: true);
                    var initScale = character.localScale;
                    character.DOScale(Vector3.one * 1.4f, zoomDelay + 0.5f).OnComplete(() =>
                    {
                        character.localScale = initScale;
                    })
                        .SetEase(Ease.Linear);
                }

                var characterLayer = cutIn.transform.FindChildByName("Character");

                var shake = characterLayer.DOShakePosition(0.3f, 30f, 60);
                shake.SetDelay(0.1f); // 스피치 버블 이미지 버벅임 방지용 딜레이 처리.

                // After 1.8 seconds the bubble fades out before the card resumes and the cut-in is
                // destroyed. Without text, the hidden bubble is despawned right away.
                var delayedTween = DOVirtualEx.DelayedCallFix(zoomDelay, () =>
                {
                    if (!string.IsNullOrEmpty(speechText))
                    {
                        speechBubble.PlayDisappearance(true, () =>
                        {
                            helper.Play();
                            DirectorTool.Destroy(cutIn.gameObject);
                        });
                    }
                    else
                    {
                        EffectPrefabPool.Despawn(speechBubble, true);

                        helper.Play();
                        DirectorTool.Destroy(cutIn.gameObject);
                    }
                });

                TweenKeeper.Add(delayedTween);
            };
        }

        /// <summary>
        /// Maps a horizontal distance in pixels to a rotation angle in radians, linear in distance.
        /// Half the screen width maps to asin(halfWidth / CardMoveRadius). Example: width 1080 and
        /// radius 1080 gives asin(0.5) ≈ 0.524 for a 540-pixel drag. If half the width exceeds the
        /// radius, Asin yields NaN.
        /// </summary>
        protected float DistanceToAngle(float distance)
        {
            float width = Screen.width / 2f;
            float Angle = Mathf.Asin(width / Data.CardMoveRadius);
            return (Angle / width) * distance;
        }

        protected int GetRotationIndex(int current, int move, int length)
        {
            // C# % keeps the dividend's sign, so the second step wraps negatives. Example: current
            // 0, move -1, length 5 gives -1, then (-1 + 5) % 5 = 4. A length of 0 throws.
            int index = (current + move) % length;
            index = (index + length) % length; // modular operation error correction
            return index;
        }

        #endregion

        #region Card Open
        /// <summary>
        /// 카드를 넘겼을때 열리는 애니메이션
        /// </summary>
        protected PlayableDirectorHelper PlayCardOpen(RandomBoxItemController current)
        {
            // The action tracks are registered before the open sequence starts, so the handlers
            // already exist when the timeline reaches them.
            current.SetCardVisible(true);

            this.SetTimelineActionTracks(current);
            current.PlayOpenSequence(); //cardFrame 이펙트 이후 카드가 열리는 연출 in prefab.

            return current.Helper;
        }

        /// <summary>
        /// Binds the card timeline's named tracks to handlers for this item. Each call overwrites
        /// the same keys in the helper's ActionPool, so the handlers always refer to the latest
        /// item passed in.
        /// </summary>
        void SetTimelineActionTracks(RandomBoxItemController current)
        {
            var helper = current.Helper;
            string currentRarity = current.CardData.rarity.ToString();

            helper.ActionPool["PlayFrontSpark"] = (float duration) => // front
            {
                var frontEffect = helper.transform.FindChildByName("Card");

                // The looping spark is added to the item's despawn list so it goes away with the
                // item; its colour follows the rarity name.
                GameObject effect = EffectTool.PlayLoop("Prefabs/Cutscene/RandomBox/Fx_RandomBox_FrontSpark", frontEffect.transform, null);
                effect.transform.SetAsLastSibling();

                ColorSelector.Set(effect, currentRarity);

                current.AddDespawnList(effect);
            };
            helper.ActionPool["ShardWhite"] = (float duration) =>
            {
                current.SetMeshEmission(0, 1f, duration);
            };
            helper.ActionPool["PlayFrontGlow"] = (float duration) =>
            {
                current.PlayAura();

                var shard = current.transform.FindChildByName("Card");

                var effect = EffectTool.PlayOnce("Prefabs/Cutscene/RandomBox/Fx_RandomBox_FrontGlow", shard.transform, true);
                ColorSelector.Set(effect, currentRarity);

                current.AddDespawnList(effect);
            };
            // The cut-in plays only for Rare and higher, by enum order.
            helper.ActionPool["PlayCharacterCutIn"] = (float duration) => //cutin
            {
                if(current.CardData.rarity >= CardRarity.Rare)
                {
                    this.PlayCharacterCutIn(current);
                }
            };
            helper.ActionPool["ShakeCamera"] = (float duration) =>
            {
                this.ShakeCamera(this.Data.ShakeDuration, this.Data.ShakeStrength, this.Data.ShakeVibrator);
            };
            // The upgrade panel appears with the gauge animation and initialises the exp bar
            // because isCardEnter is true.
            helper.ActionPool["UpgradeIndicatorActive"] = (float duration) =>
            {
                this.SetupUpgradeIndicators(current.CardData, current, showGaugeAnimation: true, isCardEnter: true);
                this.SetShareButtonActive(true);
            };
        }

        /// <summary>
        /// Common and Uncommon share one sound group, and rarities not listed play no sound. Only
        /// Epic uses the purple curtain.
        /// </summary>
        protected UnityEngine.GameObject PlayCardOpenEffect(CardRarity rarity)
        {
            switch (rarity)
            {
                case CardRarity.Common:
                    SoundModule.PlaySoundGroup("BGM_RandomBox_Common");
                    break;
                case CardRarity.Uncommon:
                    SoundModule.PlaySoundGroup("BGM_RandomBox_Common");
                    break;
                case CardRarity.Rare:
                    SoundModule.PlaySoundGroup("BGM_RandomBox_Rare");
                    break;
                case CardRarity.Epic:
                    SoundModule.PlaySoundGroup("BGM_RandomBox_Epic");
                    break;
            }

            var path = rarity != CardRarity.Epic ? "Prefabs/Cutscene/RandomBox/Fx_RandomBox_FrontCurtain" : "Prefabs/Cutscene/RandomBox/Fx_RandomBox_FrontCurtain_Purple";

            var particle = EffectTool.PlayOnce(path, this.Root.Contents.transform, true);
            var particleSystem = particle.GetComponent<ParticleSystem>();
            // Simulate(0) resets the particle system to its start before the z offset and Play.
            particleSystem.Simulate(0);

            particle.transform.localPosition = particle.transform.localPosition.OverrideZ(-200);
            particleSystem.Play();

            return particle;
        }

        /// <summary>
        /// object들의 animation time을 random으로 변경합니다.
        /// </summary>
        protected void ShuffleAnimationsElaspedTime(List<RandomBoxItemController> list)
        {
            // Each item's animators start at a random point so the items don't animate in step.
            foreach (var cardAnchor in list)
            {
                this.ShuffleAnimationElaspedTime(cardAnchor);
            }
        }

        /// <summary>
        /// The jump time falls anywhere in [0, Duration] of each animator under the item's shard.
        /// </summary>
        protected void ShuffleAnimationElaspedTime(RandomBoxItemController cardAnchor)
        {
            var holders = cardAnchor.Shard.transform.GetComponentsInChildren<HolderableAnimator>();
            foreach (var holder in holders)
            {
                holder.JumpTime(Random.Range(0f, holder.Duration));
            }
        }

        #endregion

        /// <summary>
        /// A non-negative move keeps the effect at 0 degrees, and a negative move turns it 180
        /// degrees around y to mirror its direction.
        /// </summary>
        protected void PlayBackgroundEffect(int move)
        {
            this.backgroundEffect.Play();
            this.backgroundEffect.transform.localEulerAngles = new Vector3(0f, move >= 0 ? 0f : 180f, 0f);
        }

        #region  카드 업그레이드 재화 관련 UI

        /// <summary>
        /// Hides the upgrade controls, prices, money group and exp bar.
        /// </summary>
        protected void HideUpgradeIndicators()
        {
            Root.UpgradeButton.gameObject.SetActive(false);
            Root.GoldPriceText.gameObject.SetActive(false);
            Root.UpgradeStatus.gameObject.SetActive(false);
            Root.ParticlePriceText.gameObject.SetActive(false);
            Root.ParticlePriceIconSelector.gameObject.SetActive(false);

            Root.MoneyProfileGroup.   SetActive(false);
            Root.ExpIndicator.        SetActive(false);
        }

        /// <summary>
        /// Builds the upgrade panel for one card and rebinds the upgrade button. It returns early,
        /// showing nothing, when the user doesn't own the card.
        /// </summary>
        protected void SetupUpgradeIndicators(CardData cardData, RandomBoxItemController controller, bool showGaugeAnimation = false, bool isCardEnter = false)
        {
            var cardModule = GameSystem.FindModule<CardModule>();
            var cardInfo = cardModule.GetCard(cardData.name);
            if (cardInfo == null)
            {
                return;
            }

            this.Root.MoneyProfileGroup.SetActive(true);
            // This also rebuilds CurrentCardUpgradeStatus, which the rest of the method reads.
            this.UpdateMoneyProfile(cardData);

            var serverDataModule = GameSystem.FindModule<ServerDataModule>();
            string userName = serverDataModule.UserName;
            var userDataModule = GameSystem.FindModule<UserLevelDataModule>();
            int userLevel = userDataModule.Level;
            var levelTable = LevelTableData.GetLevelTableData();

            int maxExp = 0;
            int exp = 0;
            // At the top user level, exp is the ExtraExp progress (0 if the row is missing)
            // against the ExtraExp constant. Below it, exp is the user's exp against the required
            // exp in the row for the current level.
            if (userLevel == levelTable.MaxUserLevel)
            {
                var extraExpRow = serverDataModule.User.ProgressRewardRow.ReadByKey("ExtraExp");
                exp = extraExpRow != null ? extraExpRow.progress : 0;
                maxExp = CommonConstants["ExtraExp"];
            }
            else
            {
                exp = userDataModule.Exp;
                maxExp = levelTable.levelTable[userLevel].requiredExp;
            }

            // The exp bar is set up only when a card enters; refreshes after an upgrade leave it
            // to its own increase animation.
            if (isCardEnter)
            {
                this.Root.ExpIndicator.SetActive(true);
                this.Root.ExpIndicator.Initialize(userName, userLevel, exp, maxExp, levelTable.MaxUserLevel);
            }

            // At max level the gauge is full, the text shows the spare copies as "+N", the button
            // is disabled and no prices are shown.
            if (CurrentCardUpgradeStatus.IsMaxLevel())
            {
                this.Root.UpgradeGauge.SetActive(true);
                this.Root.UpgradeButton.SetActive(true);
                this.Root.UpgradeButton.interactable = false;
                this.Root.UpgradeButton.GetComponent<StatusSelector>().Set("Disabled");

                this.Root.UpgradeStatus.Set("UnUpgradeable");

                this.Root.UpgradeGaugeText.CheckDefaultFont().text = "+" + this.CurrentCardUpgradeStatus.CurrentCardCount;
                this.Root.UpgradeGauge.Value = 1f;
                this.Root.ParticlePriceText.SetActive(false);
                this.Root.ParticlePriceIconSelector.SetActive(false);
                this.Root.GoldPriceText.SetActive(false);
            }
            else
            {
                this.Root.UpgradeButton.SetActive(true);
                this.Root.UpgradeGauge.SetActive(true);
                this.Root.GoldPriceText.SetActive(true);

                if (showGaugeAnimation)
                {
                    // Animates from one copy fewer up to the current count, showing the card just
                    // revealed being added. Example: 3 of 5 moves the gauge from 0.4 to 0.6. The
                    // tween is filed in ActiveTweenPool under the gauge's hash so a later refresh
                    // can find and stop it.
                    var tween = this.PlayIncreaseAnimations(CurrentCardUpgradeStatus.CurrentCardCount - 1, CurrentCardUpgradeStatus.CurrentCardCount, CurrentCardUpgradeStatus.RequiredCardCount, null);
                    if (tween != null)
                    {
                        ActiveTweenPool.Instance.Add(this.Root.UpgradeGauge.GetHashCode(), tween);
                        this.TweenKeeper.Add(tween);
                    }
                    this.Root.UpgradeButton.interactable = this.CurrentCardUpgradeStatus.IsUpgradeable();
                    if (!this.CurrentCardUpgradeStatus.IsUpgradeable())
                    {
                        this.Root.UpgradeButton.GetComponent<StatusSelector>().Set("Disabled");
                    }
                }
                else
                {
                    // A refresh stops a running gauge tween so it cannot overwrite the values set
                    // below.
                    var tween = ActiveTweenPool.Instance.FindTween(this.Root.UpgradeGauge.GetHashCode());
                    if (tween != null && tween.IsPlaying())
                    {
                        tween.Kill();
                    }

                    // 업그레이드 상태에 따른 UI 조정.
                    // UpgradeGauge는 레벨업 시 필요한 모든 카드수를 표현함. UpgradeGauge와 별도로 UpgradeStatus UI가 존재하여, 레벨 상황을 보조함.
                    this.Root.UpgradeStatus.Set(this.CurrentCardUpgradeStatus.IsCardEnough() ? "Upgradeable" : "UnUpgradeable");
                    this.Root.UpgradeGaugeText.CheckDefaultFont().text = $"{this.CurrentCardUpgradeStatus.CurrentCardCount}/{this.CurrentCardUpgradeStatus.RequiredCardCount}";
                    // The float casts avoid integer division, so 3 of 5 gives 0.6.
                    // RequiredCardCount is at least 1 here because the max-level case took the
                    // other branch.
                    this.Root.UpgradeGauge.Value = (float)this.CurrentCardUpgradeStatus.CurrentCardCount / (float)this.CurrentCardUpgradeStatus.RequiredCardCount;

                    // upgrade 버튼 활성화 결정
                    if(this.InputLockCount < 1)
                    {
                        this.Root.UpgradeButton.interactable = this.CurrentCardUpgradeStatus.IsUpgradeable();
                    }
                }

                // 골드 UI 색조절
                this.Root.GoldPriceText.color = this.CurrentCardUpgradeStatus.IsGoldEnough() ? Color.white : Color.red;
                this.Root.GoldPriceText.CheckDefaultFont().text = "" + this.CurrentCardUpgradeStatus.RequiredGold;

                // The particle price is shown only when copies alone fall short of the
                // requirement.
                if (!this.CurrentCardUpgradeStatus.IsCardEnough())
                {
                    this.Root.ParticlePriceText.SetActive(true);
                    this.Root.ParticlePriceIconSelector.SetActive(true);
                    this.Root.ParticlePriceText.CheckDefaultFont().text = "" + this.CurrentCardUpgradeStatus.RequiredParticleCount;
                    this.Root.ParticlePriceText.color = this.CurrentCardUpgradeStatus.IsParticleEnough() ? Color.white : Color.red;
                    this.Root.ParticlePriceIconSelector.Set(this.CurrentCardUpgradeStatus.RequiredParticleName);
                }
                else
                {
                    this.Root.ParticlePriceText.SetActive(false);
                    this.Root.ParticlePriceIconSelector.SetActive(false);
                }
            }

            // Clearing the listeners first leaves exactly one handler, which captures this call's
            // card, controller and level.
            this.Root.UpgradeButton.onClick.RemoveAllListeners();
            this.Root.UpgradeButton.onClick.AddListener(() =>
            {
                // The lock is held for the whole request; changeCard on success and the failure
                // handler both release it.
                this.SetInputLock(true);

                var request = new CardLevelUpModule.RequestCustomCardLevelUp();
                request.CardName = cardData.name;
                request.Level = cardInfo.level;
                request.OnSuccess = (int rewardExp) =>
                {
                    // The first GeneratedAnimationTrack output is bound to the card in front so
                    // the upgrade effect animates that item.
                    var upgradeEffect = DirectorTool.PlayOnce("Prefabs/FX/Fx_CardUpGrade", this.Root.Contents, null, null, true);
                    var director = upgradeEffect.GetComponent<PlayableDirector>();
                    foreach (var binding in director.playableAsset.outputs)
                    {
                        if (binding.sourceObject is GeneratedAnimationTrack)
                        {
                            director.SetGenericBinding(binding.sourceObject, this.GetCurrentItem().gameObject);
                            break;
                        }
                    }

                    // Read after success, so this is the new level used as endLevel for the stat
                    // differences.
                    int cardLevel = cardModule.GetCard(cardData.name).level;
                    int nextLevel = userDataModule.Level;
                    int nextValue = 0;
                    int nextMaxValue = 0;
                    // Same exp split as in the setup above, now with the values after the upgrade.
                    if (nextLevel == levelTable.MaxUserLevel)
                    {
                        var progressRow = serverDataModule.User.ProgressRewardRow.ReadByKey("ExtraExp");
                        nextValue = progressRow != null ? progressRow.progress : 0;
                        nextMaxValue = CommonConstants["ExtraExp"];
                    }
                    else
                    {
                        nextValue = userDataModule.Exp;
                        nextMaxValue = levelTable.levelTable[nextLevel].requiredExp;
                    }

                    this.PlayCardTopAnimation(cardData.name, cardLevel, rewardExp, () =>
                    {
                        this.Root.ExpIndicator.PlayIncreaseAnimation(nextLevel, nextValue, nextMaxValue);
                    });

                    // The ChangeCard timeline action and the 0.5-second delayed call both call
                    // changeCard. The isComplete flag lets only the first one run, so the lock is
                    // released and the popup shown once.
                    bool isComplete = false;
                    Action changeCard = () =>
                    {
                        if (isComplete)
                        {
                            return;
                        }
                        isComplete = true;

                        var card = cardModule.GetCard(cardData.name);
                        controller.ChangeCard(cardData, card.level);
                        this.SetInputLock(false);
                        // Rebuilding without animation also rebinds the button for the new level.
                        this.SetupUpgradeIndicators(cardData, controller, false, false);

                        var popup = new LevelUpPopupMessage();
                        popup.UseTopmostLayer = true;
                        popup.Dispatch(null);
                    };
                    upgradeEffect.ActionPool["ChangeCard"] = (float f) => changeCard();
                    DOVirtualEx.DelayedCallFix(0.5f, () => changeCard());
                };
                request.OnFailure = () =>
                {
                    // On failure the lock is released and the panel rebuilt from current holdings.
                    this.SetInputLock(false);
                    this.SetupUpgradeIndicators(cardData, controller, false, false);
                };
                request.Dispatch(null);
            });
        }

        /// <summary>
        /// Update All money profile
        /// </summary>
        protected void UpdateMoneyProfile(CardData cardData)
        {
            // Every call takes a new snapshot of gold, particles and copies for this card.
            this.CurrentCardUpgradeStatus = new UpgradeStatus(cardData, MainPresentation);

            this.Root.GoldCountText.CheckDefaultFont().text = ValueTextUpdater.GetLocaleValue(this.CurrentCardUpgradeStatus.CurrentGold);
            this.Root.ParticleCountText.CheckDefaultFont().text = ValueTextUpdater.GetLocaleValue(this.CurrentCardUpgradeStatus.CurrentParticleCount);
            this.Root.ParticleIconSelector.Set(this.CurrentCardUpgradeStatus.RequiredParticleName);
        }

        /// <summary>
        /// Shows the floating stat gains for one level-up, then a trail from the exp text to the
        /// exp bar that calls onComplete at its end.
        /// </summary>
        protected void PlayCardTopAnimation(string cardName, int endLevel, int rewardExp, Action onComplete = null)
        {
            CardData cardData = CardDataRepository.GetCardData(cardName);

            // The first call looks for an existing UpgradeTop under NonCaptureGroup or creates one
            // from the prefab, centred and raised by 462. Later calls reuse it.
            if (this.upgradeTopIndicator == null)
            {
                this.upgradeTopIndicator = Root.NonCaptureGroup.FindChildByName(typeof(UpgradeDifferenceIndicator), "UpgradeTop") as UpgradeDifferenceIndicator;
                if (this.upgradeTopIndicator == null)
                {
                    var original = BundleResources.Load<GameObject>("Prefabs/UI/UpgradeTop");
                    this.upgradeTopIndicator = GameObject.Instantiate(original, Root.NonCaptureGroup.transform)
                        .GetComponent<UpgradeDifferenceIndicator>();

                    this.upgradeTopIndicator.name = "UpgradeTop";
                    var rt = this.upgradeTopIndicator.transform.GetComponent<RectTransform>();
                    rt.anchorMax = new Vector2(0.5f, 0.5f);
                    rt.anchorMin = new Vector2(0.5f, 0.5f);
                    rt.pivot     = new Vector2(0.5f, 0.5f);
                    rt.anchoredPosition = new Vector2(0, 462);
                    this.upgradeTopIndicator.EnlargedDuration = 0.3f;
                    this.upgradeTopIndicator.IdleDuration = 0.5f;
                    this.upgradeTopIndicator.MainFadeDuration = 0.3f;
                }
            }

            this.upgradeTopIndicator.gameObject.SetActive(true);
            this.upgradeTopIndicator.ControlSingleTextGroup("LeftText", true);
            this.upgradeTopIndicator.ControlSingleTextGroup("CenterText", true);
            this.upgradeTopIndicator.ControlSingleTextGroup("RightText", true);
            this.upgradeTopIndicator.ResetCanvasGroupAlpha();

            // if event card > no show atk, hp upgrade
            if (cardData.cardType == CardType.EventCard)
            {
                this.upgradeTopIndicator.ControlSingleTextGroup("LeftText", false);

                upgradeTopIndicator.PlaySingleTextGroupAppear("CenterText", rewardExp, "exp", Color.white, true);
                this.upgradeTopIndicator.ControlSingleTextGroup("RightText", false);

                var gameObject = this.upgradeTopIndicator.GetChild("CenterText");
                this.upgradeTopIndicator.PlayTrailEffect(Root.MainCanvas.transform, gameObject.transform.position, Root.ExpIndicator.TrailEndPivot.transform.position, onComplete);
            }
            else
            {
                Color color;
                ColorUtility.TryParseHtmlString("#FFCC00FF", out color);

                Color reverseColor;
                ColorUtility.TryParseHtmlString("#F63410FF", out reverseColor);

                // Each gain is the stat at endLevel minus the stat at the level before. For
                // example, attack 120 before and 132 after shows 12.
                int beforeAtk = DuelCalculator.GetCharacterAttackByLevel(cardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, endLevel - 1, cardData.rarity, 0);
                int afterAtk  = DuelCalculator.GetCharacterAttackByLevel(cardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, endLevel, cardData.rarity, 0);
                int beforeHp  = DuelCalculator.GetCharacterHpByLevel    (cardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, endLevel - 1, cardData.rarity, 0);
                int afterHp   = DuelCalculator.GetCharacterHpByLevel    (cardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, endLevel,     cardData.rarity, 0);

                upgradeTopIndicator.PlaySingleTextGroupAppear("LeftText", afterAtk - beforeAtk, "atk", color, false);

                upgradeTopIndicator.PlaySingleTextGroupAppear("CenterText", afterHp - beforeHp, "hp", reverseColor, false);

                upgradeTopIndicator.PlaySingleTextGroupAppear("RightText", rewardExp, "exp", Color.white, true);

                var gameObject = this.upgradeTopIndicator.GetChild("RightText");
                this.upgradeTopIndicator.PlayTrailEffect(Root.MainCanvas.transform, gameObject.transform.position, Root.ExpIndicator.TrailEndPivot.transform.position, onComplete);
            }
        }

        /// <summary>
        /// Sets the gauge and status from beforeCount first. If that already meets needCount, it
        /// snaps the text to afterCount, calls onComplete and returns null. Otherwise it tweens for
        /// 0.8 seconds to afterCount / needCount and updates the text and status when done.
        /// </summary>
        protected Tween PlayIncreaseAnimations(int beforeCount, int afterCount, int needCount, Action onComplete)
        {
            Action LocalUpdate = () =>
            {
                this.Root.UpgradeStatus.Set(beforeCount < needCount ? "UnUpgradeable" : "Upgradeable");

                var maxValue = (float)needCount;
                this.Root.UpgradeGauge.Value = (float)beforeCount / maxValue;
            };

            LocalUpdate();

            if (beforeCount >= needCount)
            {
                this.Root.UpgradeGaugeText.CheckDefaultFont().text = string.Format("{0}/{1}", afterCount, needCount);

                if (onComplete != null)
                {
                    onComplete();
                }
                return null;
            }

            this.Root.UpgradeGaugeText.CheckDefaultFont().text = string.Format("{0}/{1}", beforeCount, needCount);

            var maxValueF = (float)needCount;
            var tween = IxmeZa.DOTweenEx.ToFloat((float)beforeCount / maxValueF, (float)afterCount / maxValueF, 0.8f, (float f) =>
                {
                    // The clamp keeps a count above the requirement, such as 6 of 5, showing as a
                    // full gauge.
                    this.Root.UpgradeGauge.Value = Mathf.Min(1f, f);
                });
            tween.OnComplete(() =>
            {
                this.Root.UpgradeGaugeText.CheckDefaultFont().text = string.Format("{0}/{1}", afterCount, needCount);
                // Example: before 4, after 5, need 5 reads UnUpgradeable while the gauge fills
                // from 0.8 and becomes Upgradeable when it reaches 1.
                this.Root.UpgradeStatus.Set(afterCount < needCount ? "UnUpgradeable" : "Upgradeable");

                if (onComplete != null)
                {
                    onComplete();
                }
            });
            return tween;
        }
        #endregion
    }
}
