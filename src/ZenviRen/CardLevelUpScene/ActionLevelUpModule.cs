/*
 * Plays a card level-up presentation driven by a timeline. The timeline sends graph messages,
 * handled here by name, that swap the character art for a detail card, spin the stat numbers,
 * redraw the card at its new level and tween material floats. At the end it fades to black and
 * calls a completion callback. Initialize builds the detail card once when the module is
 * registered. Each run, started by StartLevelUpPresentation or a LevelUpCardGet message, resets
 * the visuals, computes stats for both levels in a coroutine, and stores the card and target level
 * for the handlers that run later. The from/to stat fields written by SetCardChore are read by
 * AnimateNumber and EnlargeTop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using EvtaRel.Duel;
using EvtaRel.Data;
using ZenviRen.Localization;
using static ZenviRen.Data.DB;
using ZenviRen.AssetBundle;
using ZenviRen.UI;
using ZenviRen.Presentation;

namespace ZenviRen.CardLevelUpScene
{
    public class ActionLevelUpModule : Module
    {
        /// <summary>
        /// True only for runs started by a LevelUpCardGet message; OnComplete then returns early,
        /// so the timeline keeps running and OnLevelUpComplete is never called.
        /// </summary>
        private bool isDebugging = false;

        #region SceneObject

        /// <summary>
        /// Each attribute path names the scene object under ActionLevelUpRoot that the field below
        /// refers to.
        /// </summary>
        [SceneObject("ActionLevelUpRoot/CardLevelUp")]
        private Canvas root = null;

        [SceneObject("ActionLevelUpRoot/Overlay/Overlay")]
        private Image overlayImage = null;

        [SceneObject("ActionLevelUpRoot/CardLevelUp/CharacterAnimRoot/CardCharacter")]
        private RectTransform characterRoot = null;
       
        [SceneObject("ActionLevelUpRoot/CardLevelUp/CharacterAnimRoot/CardCharacter/Character")]
        private Image characterSprite = null;
        [SceneObject("ActionLevelUpRoot/CardLevelUp/CharacterAnimRoot/CardCharacter/CardCharacter_Mask")]
        private Image characterMask = null;

        [SceneObject("ActionLevelUpRoot/Canvas")]
        private Canvas topCanvas = null;
       
        /// <summary>
        /// Snapshot of the card's BackGroup used as the background particle texture; SetCardChore
        /// releases the previous one before taking a new one, so the module holds at most one at a
        /// time.
        /// </summary>
        private RenderTexture backgroundRT = null;
        private Transform backgroundRoot = null;

        private Sequence characterSeq = null;

        [SceneObject("ActionLevelUpRoot/CardLevelUp/Background/UiParticles")]
        private GameObject background = null;
        [SceneObject("ActionLevelUpRoot/CardLevelUp")]
        private ZenviRen.Presentation.PlayableDirectorHelper mainTimeline = null;

        /// <summary>
        /// These four objects are created or looked up once in Initialize. The two text objects are
        /// the detail card's own stat labels, which show the from-level values and carry the number
        /// spin.
        /// </summary>
        private GameObject detailCard = null;
        private GameObject upgradeTop = null;
        private GameObject originalPowerText = null;
        private GameObject originalLifeText = null;
        #endregion


        #region Properties
        /// <summary>
        /// Message that starts a run without the fade-in and in debugging mode, taking its level
        /// range from FromLevel to ToLevel.
        /// </summary>
        public class LevelUpCardGet : MessageBase
        {
            public string CardName;
            public int FromLevel;
            public int ToLevel;
        }

        /// <summary>
        /// Called only after the closing fade to black, only in non-debug runs, and only when it is
        /// set.
        /// </summary>
        public Action OnLevelUpComplete;
        #endregion


        #region DecalredVariable
        /// <summary>
        /// Stat values for the old and new level, filled by SetCardChore from the card's base
        /// hp/atk, its rarity and the enhance table.
        /// </summary>
        private int fromHealth = 0;
        private int toHealth = 0;
        private int fromAttack = 0;
        private int toAttack = 0;

        private CardData currentCard = null;

        /// <summary>
        /// Target level that the SwitchCardLevel handler applies to the detail card.
        /// </summary>
        private int nextLevel;
        #endregion
        #region Unity LifeCycle

        /// <summary>
        /// Builds the detail card UI once, then pauses the timeline so nothing plays until a run
        /// starts.
        /// </summary>
        public override void OnRegistered()
        {
            Initialize();

            mainTimeline.Pause();
        }

        public void StartLevelUpPresentation(string name, int beforeLevel, int afterLevel)
        {
            isDebugging = false;
            // Activates the top-level object of the whole hierarchy, not just this canvas.
            root.transform.root.SetActive(true);

            ResetTimeline();
            SetCharacter(name, beforeLevel);
            // Card setup runs as a coroutine because it has to wait one update after laying out
            // the card before it overwrites texts and renders the snapshot.
            Chore.Execute(SetCardChore, name, beforeLevel, afterLevel);
            upgradeTop.SetActive(false);

            mainTimeline.Play();

            overlayImage.SetActive(true);
            // The overlay starts fully black and fades to transparent over 2 seconds, then is
            // hidden.
            overlayImage.color = new Color(0, 0, 0, 1);
            overlayImage.DOFade(0, 2).OnComplete(delegate { overlayImage.SetActive(false); });

            // currentCard and nextLevel are read by the later timeline handlers, so they must be
            // set before those messages arrive.
            currentCard = CardDataRepository.GetCardData(name);

            nextLevel = afterLevel;
        }
        #endregion


        #region Initialize

        /// <summary>
        /// CardDeatil을 ActionLevelUp Scene 의 상단 캔버스로 빼둔 후 Presentation 에서 CardDetail Prefab을 새로 로드한 후 OriginalCardDetail 대신에 그 카드를 쓰도록 한다.
        /// </summary>
        private void Initialize()
        {
            // The detail card goes under the top canvas at sibling index 1, centred and scaled
            // 1.47. UpgradeTop is placed as the card's last child, 200 units up, and the top
            // canvas stays hidden until the card coroutine or SwitchCards shows it.
            string path = "Prefabs/UI/UpgradeTop";

            detailCard = EffectPrefabPool.Spawn("Prefabs/UI/Card/CARD_Detail", topCanvas.transform);
            detailCard.transform.SetSiblingIndex(1);

            detailCard.transform.name = "CARD_Detail";
            detailCard.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

            detailCard.transform.localScale = new Vector3(1.47f, 1.47f, 1.0f);
            
            upgradeTop = EffectPrefabPool.Spawn(path, detailCard.transform);
            upgradeTop.transform.SetAsLastSibling();
            upgradeTop.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 200);

            originalPowerText = detailCard.FindChild<Transform>("Groups/InfoGroup/PowerText").gameObject;
            originalLifeText = detailCard.FindChild<Transform>("Groups/InfoGroup/LifeText").gameObject;

            topCanvas.SetActive(false);
        }

        #endregion


        #region Handler
        [Handler]
        private void OnCardLevelUpStart(LevelUpCardGet msg)
        {
            isDebugging = true;

            // Same sequence as StartLevelUpPresentation, except the overlay is hidden at once
            // rather than faded out.
            ResetTimeline();
            SetCharacter(msg.CardName, msg.FromLevel);
            Chore.Execute(SetCardChore, msg.CardName, msg.FromLevel, msg.ToLevel);
            upgradeTop.SetActive(false);
            overlayImage.SetActive(false);
            mainTimeline.Play();

            currentCard = CardDataRepository.GetCardData(msg.CardName);

            nextLevel = msg.ToLevel;
        }

        [Handler("PlayCharacterAnimation")]
        private void PlayCharacterAnimation(OnGraphStartMessage msg)
        {
        }

        /// <summary>
        /// Timeline step "ShowUpgradeCard" hands off from the character art to the detail card.
        /// </summary>
        [Handler("ShowUpgradeCard")]
        private void HaveToBind(OnGraphStartMessage msg)
        {
            SwitchCards();
        }

        [Handler("DoNumberSpinAnimation")]
        private void DoNumberSpinAnimation(OnGraphStartMessage msg)
        {
            // Event cards get no number spin. currentCard must already be set here, or the access
            // throws.
            if (currentCard.cardType == CardType.EventCard)
            {
                return;
            }

            AnimateNumber();
        }

        [Handler("DoEnlargeAnimation")]
        private void DoEnlargeAnimation(OnGraphStartMessage msg)
        {
        }

        [Handler("OnCardLevelUpComplete")]
        private void OnComplete(OnGraphStartMessage msg)
        {
            // Debug runs end here without pausing the timeline.
            if (isDebugging)
            {
                return;
            }

            mainTimeline.Pause();

            // With no callback set, the timeline is paused and the overlay stays as it was.
            if (OnLevelUpComplete != null)
            {
                // The overlay is set transparent and then faded to opaque over 0.5 s, so the
                // callback runs on a black screen.
                overlayImage.color = new Color(0, 0, 0, 0);
                overlayImage.SetActive(true);
                overlayImage.DOFade(1, 0.5f).OnComplete(() => { OnLevelUpComplete(); });
            }
        }

        [Handler("SwitchCardLevel")]
        private void SwithCardLevel(OnGraphStartMessage msg)
        {
            // Redraws the detail card at nextLevel using the card stored when the run started.
            CardViewLayout detailCardLayout = detailCard.GetComponent<CardViewLayout>();

            detailCardLayout.Set(currentCard, nextLevel);
        }

        private void SetCharacter(string name, int level)
        {
            // The image and its mask both use the same "character" asset of the named card.
            characterSprite.sprite = AssetBundleManager.LoadCardAsset<Sprite>(name, $"character");
            characterMask.sprite = AssetBundleManager.LoadCardAsset<Sprite>(name, $"character");
        }

        /// <summary>
        /// Order matters. The card is laid out at fromLevel on the shown top canvas, one update is
        /// awaited, and the stat labels are overwritten with the from values. BorderLight and
        /// BottomCover are then hidden while BackGroup is rendered into a 500x800 texture for the
        /// background particles, restored afterwards, and the top canvas is hidden again.
        /// </summary>
        IEnumerator SetCardChore (string name,  int fromLevel, int toLevel)
        {
            CardViewLayout detailCardLayout = detailCard.GetComponent<CardViewLayout>();

            CardData cardData = CardDataRepository.GetCardData(name);

            fromHealth = DuelCalculator.GetCharacterHpByLevel(cardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, fromLevel, cardData.rarity, 0);
            fromAttack = DuelCalculator.GetCharacterAttackByLevel(cardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, fromLevel, cardData.rarity, 0);

            toHealth = DuelCalculator.GetCharacterHpByLevel(cardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, toLevel, cardData.rarity, 0);
            toAttack = DuelCalculator.GetCharacterAttackByLevel(cardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, toLevel, cardData.rarity, 0);

            topCanvas.SetActive(true);

            detailCardLayout.Set(cardData, fromLevel);

            yield return WaitFor.Update();

            FontManager.CheckDefaultFont(originalLifeText.GetComponent<Text>()).text = fromHealth.ToString();
            FontManager.CheckDefaultFont(originalPowerText.GetComponent<Text>()).text = fromAttack.ToString();
            
            var borderLightGroup = detailCard.FindChildByName("BorderLight");
            var bottomCoverGroup = detailCard.FindChildByName("BottomCover");

            borderLightGroup.SetActive(false);
            bottomCoverGroup.SetActive(false);

            backgroundRoot = detailCard.FindChildByName<Transform>("BackGroup");
            
            // Releasing before acquiring keeps repeated runs from piling up temporary textures.
            if (backgroundRT != null)
            {
                RenderTexture.ReleaseTemporary(backgroundRT);
            }
            backgroundRT = RenderTexture.GetTemporary(500, 800);
            GraphicRenderTextureHelper.RenderGraphicNow(backgroundRT, (RectTransform)backgroundRoot);

            var backImage = background.GetComponent<UiParticles.UiParticles>();
            backImage.material.mainTexture = backgroundRT;

            borderLightGroup.SetActive(true);
            bottomCoverGroup.SetActive(true);
            topCanvas.SetActive(false);
        }

        /// <summary>
        /// Hides the character container and the background's parent, stops characterSeq if it is
        /// playing, and shows the detail card on the top canvas.
        /// </summary>
        private void SwitchCards()
        {
            characterSprite.transform.parent.gameObject.SetActive(false);
            background.transform.parent.SetActive(false);

            //필요없는 씬이므로 강제 OFF
            if (characterSeq != null && characterSeq.IsPlaying())
            {
                characterSeq.Kill();
            }

            topCanvas.SetActive(true);
        }

        private void ResetTimeline()
        {
            // Rewinds the timeline and restores the state that SwitchCards and EnlargeTop change:
            // character and background shown, character root re-centred, and UpgradeTop text alpha
            // back to 1.
            mainTimeline.Reset();

            characterSprite.transform.parent.gameObject.SetActive(true);
            background.transform.parent.SetActive(true);

            characterRoot.anchoredPosition3D = Vector3.zero;

            var attackGameObject = upgradeTop.FindChild("PowerText");
            var lifeGameObject = upgradeTop.FindChild("LifeText");

            var attackTexts = attackGameObject.GetComponentsInChildren<Text>();
            var lifeTexts = lifeGameObject.GetComponentsInChildren<Text>();

            // lifeTexts is indexed by the length of attackTexts, so PowerText and LifeText must
            // have the same number of Text children.
            for (int i = 0; i < attackTexts.Length; i++)
            {
                var attackColor = attackTexts[i].color;
                var lifeColor = lifeTexts[i].color;

                attackColor.a = 1;
                lifeColor.a = 1;

                attackTexts[i].color = attackColor;
                lifeTexts[i].color = lifeColor;
            }
        }

        private void AnimateNumber()
        {
            // Spin components are added on first use and reused on later runs; each spins from the
            // from value to the to value.
            var lifeAnim = originalLifeText.GetOrAddComponent<VerticalTextAnimation>();
            var attackAnim = originalPowerText.GetOrAddComponent<VerticalTextAnimation>();

            lifeAnim.OnAnimationStart(fromHealth, toHealth);
            attackAnim.OnAnimationStart(fromAttack, toAttack);
        }

        private void EnlargeTop()
        {
            upgradeTop.SetActive(true);
            var attackGameObject = upgradeTop.FindChild("PowerText");
            var lifeGameObject = upgradeTop.FindChild("LifeText");

            // The badges show the gain, for example toAttack 120 and fromAttack 100 give "+20".
            FontManager.CheckDefaultFont(attackGameObject.FindChild("Number").GetComponent<Text>()).text = "+" + (toAttack - fromAttack);
            FontManager.CheckDefaultFont(lifeGameObject.FindChild("Number").GetComponent<Text>()).text = "+" + (toHealth - fromHealth);

            // The clones are faded to 0.1 alpha and scaled to 1.4 over 0.5 s, then destroyed.
            // After 1 s more the original texts fade to 0.1 over 0.5 s, and 0.6 s later UpgradeTop
            // is hidden.
            GameObject enlargedPower = UnityEngine.Object.Instantiate(attackGameObject, upgradeTop.transform);
            GameObject enlargedLife = UnityEngine.Object.Instantiate(lifeGameObject, upgradeTop.transform);

            Text[] lifeTexts = enlargedLife.GetComponentsInChildren<Text>();
            Text[] attackTexts = enlargedPower.GetComponentsInChildren<Text>();

            // attackTexts is indexed by the length of lifeTexts, so both clones must hold the same
            // number of Text children.
            for (int i = 0; i < lifeTexts.Length; i++)
            {
                lifeTexts[i].DOFade(0.1f, 0.5f);
                attackTexts[i].DOFade(0.1f, 0.5f);
            }

            Text[] originalPowerTexts = attackGameObject.GetComponentsInChildren<Text>();
            Text[] originalLifeTexts = lifeGameObject.GetComponentsInChildren<Text>();

            enlargedLife.transform.DOScale(new Vector3(1.4f, 1.4f, 1), 0.5f);
            enlargedPower.transform.DOScale(new Vector3(1.4f, 1.4f, 1), 0.5f).OnComplete(() =>
            {
                UnityEngine.Object.Destroy(enlargedPower);
                UnityEngine.Object.Destroy(enlargedLife);

                var sequence = DOTween.Sequence();

                DOTweenEx.AppendIntervalFix(sequence, 1f);
                DOTweenEx.AppendCallbackFix(sequence, () =>
                {
                    for (int i = 0; i < originalPowerTexts.Length; i++)
                    {
                        originalPowerTexts[i].DOFade(0.1f, 0.5f);
                        originalLifeTexts[i].DOFade(0.1f, 0.5f);
                    }
                });

                DOTweenEx.AppendIntervalFix(sequence, 0.6f);
                DOTweenEx.AppendCallbackFix(sequence, () =>
                {
                    upgradeTop.SetActive(false);
                });

                sequence.Play();
            });
        }

        [Handler("ControlMaterial_Upgrade")]
        private void ControlMaterial(OnGraphStartMessage msg)
        {
            // The timeline message carries Property, Name, Start and End; its Duration sets the
            // tween length. A missing or empty Property logs an error and stops.
            var propertyName = msg.Dictionary["Property"];

            if (propertyName.IsNullOrEmpty())
            {
                Debug.LogError("Property값을 찾을 수 없습니다.");
                return;
            }

            ChangeMaterialValue(msg.Dictionary, msg.Duration, propertyName);
        }

        private void ChangeMaterialValue(SerializableDictionary dictionary, float duration, string propertyName)
        {
            var name = dictionary["Name"];
            var start = dictionary.Get<float>("Start");
            var end = dictionary.Get<float>("End");

            // Name is searched under the root canvas, and only a MaskableGraphic matches; if none
            // is found the call logs and stops.
            var obj = root.transform.FindChildByName<MaskableGraphic>(name);
            if (obj == null)
            {
                Debug.LogError(name + " 을 찾을 수 없습니다.");
                return;
            }

            var t = MakeToTween(start, end, duration, delegate (float value)
            {
                obj.material.SetFloat(propertyName, value);
            });

            // If the object is inactive when the tween ends, its materialForRendering gets the
            // start value.
            t.OnComplete(delegate
            {
                if (obj.IsActive() == false)
                {
                    obj.materialForRendering.SetFloat(propertyName, start);
                }
            });

            Holder.Add(t);
        }

        /// <summary>
        /// DOTween.To needs a getter and a setter, so a captured local serves as the tweened
        /// variable, and each step forwards the new value to action. For example, start 0, end 1
        /// and duration 0.5 pass values rising from 0 to 1 over half a second.
        /// </summary>
        private Tween MakeToTween(float start, float end, float duration, Action<float> action)
        {
            float value = start;
            return DOTween.To(() => value, (float t) =>
            {
                value = t;
                action(value);
            }, end, duration);
        }
        #endregion
    }
}
