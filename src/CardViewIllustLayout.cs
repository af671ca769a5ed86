/*
 * Binds the character and background parts, the effect root and the illustration effect prefab for
 * a plain illustrated card view without face data.
 */
using UnityEngine;
using UnityEngine.UI;

using EvtaRel.Data;
using Melvezo;

public class CardViewIllustLayout : CardViewLayout
{
    public override CardViewType ViewType => CardViewType.Illust;

    protected override void OnInitialize()
    {
        SceneObject("Character", out CharacterImage);
        SceneObject("Character", out CharacterResize);
        SceneObject("Background", out BackgroundImage);
        SceneObject("Background", out BackgroundResize);

        SceneObject("FxRoot", out FxRoot);

        Asset("Prefabs/UI/Card/CARD_Illust_FX", ref FxPrefab);
    }
}
