/*
 * Renders a card in the hand view. OnInitialize binds the shared layout parts and the hand effect
 * prefab. Set fills the name, description, stats, cost, level and rarity from CardData. Each
 * frame, Update compares the card's world-space face normal with the camera direction to flip
 * between front and back. Assigning IsBackSide also toggles the Groups object, so front-face
 * details hide whenever the back shows. SetFade builds one looping glow tween and reuses it across
 * calls.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using ZenviRen.Data;
using ZenviRen.Localization;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;

public class CardViewHandLayout : CardViewLayout
{
    [SceneObject("./NameText")]
    private Text characterNameText;

    [SceneObject("./DescriptionText")]
    private Text descriptionText;

    [SceneObject("./PowerText")]
    private Text powerText;

    [SceneObject("./LifeText")]
    private Text lifeText;

    [SceneObject("./LevelText")]
    private Text levelText;

    [SceneObject("./CostText")]
    private Text costText;

    [SceneObject("./CostInfo")]
    private Transform costGroup;

    [SceneObject("./InfoGroup")]
    private ZenviRen.UI.StatusSelector selector;

    [SceneObject("./Groups")]
    private Transform groups;

    [SceneObject("./Groups")]
    private ZenviRen.UI.StatusSelector raritySelector;

    /// <summary>
    /// Taken from the parent Canvas in Awake; when no canvas or camera is found, Update never flips
    /// the card.
    /// </summary>
    Camera worldCamera;
    RectTransform rectTransform;
    /// <summary>
    /// Reused buffer for GetWorldCorners so Update allocates no array per frame.
    /// </summary>
    Vector3[] corners = new Vector3[4];

    Tweener glowTween;

    public override CardViewType ViewType => CardViewType.Hand;

    public override bool IsBackSide
    {
        get => base.IsBackSide;
        // Base handles the back face itself; here the front-only Groups object is hidden while the
        // back shows.
        set
        {
            base.IsBackSide = value;
            groups.SetActive(!value);
        }
    }

    protected override void OnInitialize()
    {
        SceneObject("FxRoot", out FxRoot);

        SceneObject("BackSide", out BackSide);
        SceneObject("Shadow", out ShadowImage);
        
        SceneObject("Character", out CharacterImage);
        SceneObject("Character", out CharacterResize);
        SceneObject("BG", out BackgroundImage);
        SceneObject("BG", out BackgroundResize);
        
        SceneObject("Glow", out GlowImage);
        
        Asset("Prefabs/UI/Card/CARD_Hand_FX", ref FxPrefab);
    }

    protected override void Awake()
    {
        base.Awake();

        rectTransform = transform as RectTransform;

        Canvas canvas = transform.GetComponentInParent<Canvas>();

        if (canvas)
        {
            worldCamera = canvas.worldCamera;
        }
    }

    [UnityHandler]
    void Update()
    {
        if(worldCamera)
        {
            // Corners come back as bottom-left, top-left, top-right, bottom-right, so side1 runs
            // up the left edge and side2 along the diagonal; their cross product is the face
            // normal. A positive dot with camera forward means the face points away, e.g. after
            // the card turns 180 degrees about Y.
            rectTransform.GetWorldCorners(corners);
            Vector3 side1 = corners[1] - corners[0];
            Vector3 side2 = corners[2] - corners[0];
            Vector3 cross = Vector3.Cross(side1, side2);
            if (Vector3.Dot(worldCamera.transform.forward, cross) > 0f)
            {
                // Early returns keep the setter, and its SetActive call, from running every frame
                // when nothing changed.
                if (IsBackSide) return;

                IsBackSide = true;
            }
            else
            {
                if (!IsBackSide) return;

                IsBackSide = false;
            }
        }
    }

    public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatio = 0)
    {
        base.Set(data, level);

        SetTranslate(characterNameText, data.currentAliasKey);

        // The text stays hidden while its content and font are rewritten, then is shown again
        // below.
        descriptionText.enabled = false;
        if (DB.LocalizationDataRepository.Contains(data.textKey))
        {
            var triggerValueByLevel = TriggerDataRepository.GetTriggerValueByLevel(Data, level);
            SetTranslate(descriptionText, data.textKey, triggerValueByLevel.ToArray());

            // Appends a marker suffix to the translated text when the trigger for this card name
            // is reported as not implemented.
            if (!DB.TriggerDataRepository.IsImplemented(data.name))
                descriptionText.text += " (미구현)";

            selector.Set("On");
        }
        else
        {
            descriptionText.CheckDefaultFont().text = string.Empty;
            SetTranslate(descriptionText, string.Empty, null);
            selector.Set("Off");
        }
        descriptionText.enabled = true;

        bool isCharacterCard = Data.cardType.IsCharacterCard();

        powerText.SetActive(isCharacterCard);
        // Power and life are filled only for character cards, scaled from base atk and hp by
        // level, rarity and the penalty ratio; other card types get empty text.
        powerText.CheckDefaultFont().text = isCharacterCard ? DuelCalculator.GetCharacterAttackByLevel(data.atk, DB.CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity, aIPenaltyAddStatRatio).ToString() : string.Empty;
        lifeText.SetActive(isCharacterCard);
        lifeText.CheckDefaultFont().text = isCharacterCard ? DuelCalculator.GetCharacterHpByLevel(data.hp, DB.CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity, aIPenaltyAddStatRatio).ToString() : string.Empty;
        // The cost text below is still written when the group is hidden for zero or negative cost.
        costGroup.SetActive(data.cost > 0);
        costText.CheckDefaultFont().text = data.cost.ToString();
        levelText.CheckDefaultFont().text = level.ToString();

        // The state name is built from the enum's number, e.g. rarity value 3 selects "Rarity3".
        raritySelector.Set("Rarity" + (int)data.rarity);

        selector.Set(data.cardType == CardType.EventCard ? "ActionCard" : "CharacterCard");

        groups.SetActive(true);
        // Resets to the front face; Update may flip it again next frame if the card faces away.
        IsBackSide = false;
    }

    public override void SetFade(float glowDuration, Ease glowEase, float syncTime = 0f)
    {
        // Built once and looped forever with Yoyo, fading alpha to 0 and back; later calls keep
        // the first duration and ease.
        if (glowTween == null)
        {
            glowTween = GlowImage.DOFade(0f, glowDuration).SetEase(glowEase).SetLoops(-1, LoopType.Yoyo);
        }

        // Seeking to syncTime and keeping the tween playing lets several cards pulse in step.
        glowTween.Goto(syncTime, true);
    }
}
