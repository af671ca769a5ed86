/*
 * Places the face marker of an illustrated card by mapping between a face position stored per card
 * name and the pivot's anchored position, using CharacterScale and CharacterOffset. Set loads the
 * stored position for the card, and GetFaceData turns the current pivot back into storable data.
 */
using UnityEngine;
using UnityEngine.UI;

using ZenviRen;
using ZenviRen.Data;
using EvtaRel.Data;
using Melvezo;

[ExecuteInEditMode]
public class CardViewIllustFaceLayout : CardViewLayout
{
    protected RectTransform FacePivot;
    protected Vector2 originalFacePosition;

    public override CardViewType ViewType => CardViewType.Illust;

    
    public Vector2 FacePosition
    {
        get
        {
            var fP = FacePivot.anchoredPosition;
            // Inverse of the setter: scale (2,2), offset (10,0) and anchored (20,10) give (5,5).
            return new Vector2((fP.x - CharacterOffset.x) / CharacterScale.x, (FacePivot.anchoredPosition.y - CharacterOffset.y) / CharacterScale.y);
        }
        set
        {
            // Scale then offset: value (5,5) with scale (2,2) and offset (10,0) lands at (20,10).
            FacePivot.anchoredPosition = new Vector2(CharacterScale.x * value.x + CharacterOffset.x, CharacterScale.y * value.y + CharacterOffset.y);
        }
    }

    protected override void OnInitialize()
    {
        SceneObject("Character", out CharacterImage);
        SceneObject("Character", out CharacterResize);
        SceneObject("Background", out BackgroundImage);
        SceneObject("Background", out BackgroundResize);

        SceneObject("FxRoot", out FxRoot);
        SceneObject("FacePivot", out FacePivot);

        Asset("Prefabs/UI/Card/CARD_Illust_FX", ref FxPrefab);
    }

    public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
    {
        base.Set(data, level);
        SetFaceData(data);
    }

    public void SetFaceData(CardData data)
    {
        // Keeps the loaded position so UpdateFaceData can reapply it after scale or offset change.
        originalFacePosition = DB.CardDataRepository.FindCardViewFaceData(data.name).FacePosition.ToVector2();
        FacePosition = originalFacePosition;
    }
    public void UpdateFaceData()
    {
        // Repositions the pivot from the stored position under the current scale and offset, then
        // reads it back through the getter.
        FacePivot.anchoredPosition = new Vector2(originalFacePosition.x * CharacterScale.x + CharacterOffset.x, originalFacePosition.y * CharacterScale.y + CharacterOffset.y);
        originalFacePosition = FacePosition;
    }

    public CardViewFaceData GetFaceData()
    {
        // Reports the position in stored space, not raw pivot coordinates.
        return new CardViewFaceData(Data.name, FacePosition);
    }
}
