/*
 * Leader-size card view that binds its character, background and effect root, and hides the
 * background once data is set. A serialized flag switches effect spawning on or off; when it is
 * off, AddFx adds nothing and returns -1.
 */
using EvtaRel.Data;
using ZenviRen.Data;
using UnityEngine.UI;

using UnityEngine;
public class CardViewLeaderLayout : CardViewLayout
{
    [UnityEngine.SerializeField] private bool useFX;

    public override CardViewType ViewType => CardViewType.Leader;
    public bool UseFX
    {
        get
        {
            return useFX;
        }

        set
        {
            useFX = value;
        }
    }

    protected override void OnInitialize()
    {

        this.SceneObject("Character", out CharacterImage);
        this.SceneObject("Character", out CharacterResize);
        this.SceneObject("Background", out BackgroundImage);
        this.SceneObject("Background", out BackgroundResize);
        this.SceneObject("FxRoot", out FxRoot);
        this.Asset("Prefabs/UI/Card/CARD_Leader_FX", ref FxPrefab);
        // Crop-edge remapping is turned on for the character image at setup, so every later Set
        // uses it.
        CharacterImage.GetComponent<RemapImage>().
                       UseCropEdge = true;
    }

    public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
    {
        base.Set(data, level, aIPenaltyAddStatRatioAIPenalty);
        // This runs after base.Set, so this layout's background ends hidden whatever the base fill
        // did to it.
        BackgroundImage.gameObject.SetActive(false);
    }

    public override int AddFx(string path,
                              BlendMode blendMode,
                              Vector2 offset,
                              Vector2 scale,
                              float displacement,
                              bool isAttached)
    {
        return (useFX == true) ? 
            base.AddFx(path, blendMode, offset, scale, displacement, isAttached) : -1;
    }
}
