/*
 * Binds the compact leader card's character, background, effect root and back-side objects plus
 * its effect prefab. On Set it fills the shared card view, shows the translated alias name and
 * turns the card face up.
 */
using EvtaRel.Data;
using UnityEngine.UI;
using Melvezo;

public class CardViewLeaderCompactLayout : CardViewLayout
{
    [SceneObject("./NameText")] private Text characterNameText = null;

    public override CardViewType ViewType
    {
        get { return CardViewType.Compact; }
    }

    protected override void OnInitialize()
    {
        this.SceneObject("Character", out CharacterImage);
        this.SceneObject("Character", out CharacterResize);
        this.SceneObject("BG", out BackgroundImage);
        this.SceneObject("BG", out BackgroundResize);
        this.SceneObject("FxRoot", out FxRoot);
        this.SceneObject("BackSide", out BackSide);
        this.Asset("Prefabs/UI/Card/CARD_Compact_FX", 
            ref FxPrefab);
    }

    public override void Set(CardData data,
        int level = 1,
        int aIPenaltyAddStatRatioAIPenalty = 0)
    {
        base.Set(data, level);
        SetTranslate(characterNameText, data.currentAliasKey);
        // This is set after the base fill, so the card shows its front once data is applied.
        IsBackSide = false;
    }
}
