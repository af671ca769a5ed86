/*
 * Compact card layout that fills the name, power, life, cost, level and rarity widgets from card
 * data. Each frame it switches to the back side when the camera sees the card from behind. Awake
 * caches the rect and the parent canvas camera, and OnInitialize wires the inherited image and FX
 * fields from child objects.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using DG.Tweening;
using EvtaRel.Data;
using MV = EvtaRel.Data;
using ZenviRen;
using ZenviRen.UI;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using Sirenix.OdinInspector;

public class CardViewCompactLayout : CardViewLayout
{
    [SceneObject("./NameText")]
    Text characterNameText;

    [SceneObject("./PowerText")]
    Text powerText;

    [SceneObject("./LifeText")]
    Text lifeText;

    [SceneObject("./CostText")]
    Text costText;

    [SceneObject("./LevelText")]
    Text levelText;
    
    [SceneObject("./CostInfo")]
    Transform costGroup;

    [SceneObject("./InfoGroup")]
    StatusSelector selector;

    [SceneObject("./Groups")]
    Transform groups;

    /// <summary>
    /// This resolves the same child as groups, read as a StatusSelector for the rarity states.
    /// </summary>
    [SceneObject("./Groups")]
    StatusSelector raritySelector;

    /// <summary>
    /// A reused buffer that GetWorldCorners fills each frame.
    /// </summary>
    Vector3[] corners = new Vector3[4];
    Camera worldCamera;
    RectTransform rectTransform;

    Tweener glowTween;

    public override EvtaRel.Data.CardViewType ViewType { get { return EvtaRel.Data.CardViewType.Compact; } }

    public override bool IsBackSide
    {
        get
        {
            return base.IsBackSide;
        }

        set
        {
            base.IsBackSide = value;
            groups.SetActive(!value);
        }
    }

    protected override void OnInitialize()
    {
        this.SceneObject<Transform>("FxRoot", out FxRoot);
        this.SceneObject<Transform>("BackSide", out BackSide);
        this.SceneObject<Image>("Shadow", out ShadowImage);
        this.SceneObject<Image>("Glow", out GlowImage);
        this.Asset("Prefabs/UI/Card/CARD_Compact_FX", ref FxPrefab);
        this.SceneObject<Image>("Character", out CharacterImage);
        this.SceneObject<ResizableImage>("Character", out CharacterResize);
        this.SceneObject<Image>("BG", out BackgroundImage);
        this.SceneObject<ResizableImage>("BG", out BackgroundResize);
    }

    protected override void Awake()
    {
        base.Awake();

        rectTransform = (RectTransform)transform;

        var canvas = GetComponentInParent<Canvas>();
        // With no parent canvas, worldCamera stays null and Update skips flip detection.
        if (!canvas)
            return;
        
        worldCamera = canvas.worldCamera;
    }

    [UnityHandler]
    void Update()
    {
        if (!worldCamera)
            return;

        rectTransform.GetWorldCorners(corners);
        // Corners run clockwise from bottom-left, so this is the left edge and the next line is
        // the diagonal. Their cross product is the face normal. An unrotated card gets (0,0,-1),
        // so a camera looking along +Z yields a negative dot and the front shows. A 180° turn
        // about Y makes the dot positive.
        var dirX = corners[1] - corners[0];
        var dirY = corners[2] - corners[0];
        Vector3 normal = Vector3.Cross(dirX, dirY);

        if (Vector3.Dot(worldCamera.transform.forward, normal) > 0)
        {
            // The property is written only on change, so the setter does not re-toggle groups
            // every frame.
            if (this.IsBackSide == true)
                return;

            this.IsBackSide = true;
        }
        else
        {
            if (this.IsBackSide == false)
                return;

            this.IsBackSide = false;
        }
    }

    public override void Set(MV.CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
    {
        base.Set(data, level);
        this.SetTranslate(characterNameText, data.currentAliasKey);

        // Power and life appear only for character cards. Both are scaled by level, rarity and
        // penalty ratio through the enhance table.
        var enableCharacter = data.cardType.IsCharacterCard();
        powerText.SetActive(enableCharacter);
        powerText.CheckDefaultFont().text = enableCharacter ? EvtaRel.Duel.DuelCalculator.GetCharacterAttackByLevel(data.atk, CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity, aIPenaltyAddStatRatioAIPenalty).ToString() : string.Empty;

        lifeText.SetActive(enableCharacter);
        lifeText.CheckDefaultFont().text = enableCharacter ? EvtaRel.Duel.DuelCalculator.GetCharacterHpByLevel(data.hp, CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity, aIPenaltyAddStatRatioAIPenalty).ToString() : string.Empty;
        
        // The group is hidden at zero or negative cost, but the text is still filled.
        costGroup.SetActive(data.cost > 0);
        costText.CheckDefaultFont().text = data.cost.ToString();

        levelText.CheckDefaultFont().text = level.ToString();

        // The state name comes from the numeric rarity, so rarity value 3 selects "Rarity3".
        raritySelector.Set("Rarity" + (int)data.rarity);
        selector.Set(data.cardType != MV.CardType.EventCard ? "CharacterCard" : "ActionCard");
        this.groups.SetActive(true);
        this.IsBackSide = false;
    }

    public override void SetFade(float glowDuration, Ease glowEase, float syncTime = 0)
    {
        if (glowTween == null)
        {
            // The tween is built once: it fades the glow alpha to 0 and yoyos endlessly.
            glowTween = GlowImage.DOFade(0, glowDuration).SetEase(glowEase).SetLoops(-1, LoopType.Yoyo);
        }

        // Views given the same syncTime pulse in step.
        glowTween.Goto(syncTime, true);
    }
}
