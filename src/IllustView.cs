/*
 * Builds a layered card illustration from child Image layers: one background, one character and as
 * many effect layers as the view data asks for. Set first calls SetupLayers so every layer exists,
 * then picks a sprite folder from the card data. It loads "folder/bg" and "folder/character",
 * falls back to the Dummy folder when a sprite is still null, and applies each effect's path,
 * offset, scale and blend mode. Layers are created lazily and reused across calls, and spare
 * effect layers are kept with SetActive(false) rather than destroyed.
 */
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class IllustView : UIBehaviour
{
    private Image backgroundImage;
    private Image characterImage;
    private List<Image> fxImages = null;
    private List<UIEffect> fxEffects;

    public void Set(CardData data, CardViewData viewData)
    {
        SetupLayers(viewData.FxCount);

        // Setup background...
        if (data.tempImage.IsNullOrEmpty() == false)
        {
            // The temp image folder is used only while progress is not Completed; a completed card
            // that still has a temp image logs an error and loads from its own name instead.
            if (data.progress == Progress.Completed)
            {
                Debug.LogError($"Using TempImage as Completed State");
                SetImage(backgroundImage, $"{data.name}/bg", viewData.BackgroundOffset, viewData.BackgroundScale);
                SetImage(characterImage, $"{data.name}/character", viewData.CharacterOffset, viewData.CharacterScale);
            }
            else
            {
                SetImage(backgroundImage, $"{data.tempImage}/bg", viewData.BackgroundOffset, viewData.BackgroundScale);
                SetImage(characterImage, $"{data.tempImage}/character", viewData.CharacterOffset, viewData.CharacterScale);
            }
        }
        else
        {
            SetImage(backgroundImage, $"{data.name}/bg", viewData.BackgroundOffset, viewData.BackgroundScale);
            SetImage(characterImage, $"{data.name}/character", viewData.CharacterOffset, viewData.CharacterScale);
        }

        // This runs after both loads, so a layer whose load left the sprite null is filled from
        // the Dummy folder.
        if (backgroundImage.sprite == null)
            SetImage(backgroundImage, "Dummy/bg", viewData.BackgroundOffset, viewData.BackgroundScale);
        if (characterImage.sprite == null)
            SetImage(characterImage, "Dummy/character", viewData.BackgroundOffset, viewData.BackgroundScale);

        for (int i = 0; i < viewData.FxCount; ++i)
        {
            CardViewFxData fxData = viewData.Fx[i];
            SetImage(fxImages[i], fxData.Path, fxData.Offset, fxData.Scale);
            fxEffects[i].BlendMode = fxData.BlendMode;
        }
    }

    public void Set(Card card)
    {
        Set(card.CardData, card.CardIllustViewData);
    }

    private void SetupLayers(int fxCount)
    {
        // Unity's object test is also false for a destroyed layer, so a missing or destroyed
        // background or character is rebuilt.
        if (!backgroundImage)
            backgroundImage = AddLayer("Background");
        if (!characterImage)
            characterImage = AddLayer("Character");
        if (fxImages == null)
        {
            if (fxCount == 0)
                return;
            fxImages = new List<Image>();
            fxEffects = new List<UIEffect>();
        }

        // Covers both old and requested layers. With 3 existing and fxCount 1, layers 1 and 2 get
        // SetActive(false); with 1 existing and fxCount 3, Fx_1 and Fx_2 are created.
        int maxCount = Mathf.Max(fxImages.Count, fxCount);
        for (int i = 0; i < maxCount; ++i)
        {
            if (fxImages.Count < (i + 1))
            {
                Image image = AddLayer("Fx_" + i);
                fxImages.Add(image);
                fxEffects.Add(image.GetOrAddComponent<UIEffect>());
            }
            else if (!fxImages[i])
            {
                // Rebuilding in the same slot keeps fxImages and fxEffects index-aligned, which
                // Set relies on.
                fxImages[i] = AddLayer("Fx_" + i);
                fxEffects[i] = fxImages[i].GetOrAddComponent<UIEffect>();
            }
            fxImages[i].SetActive(i < fxCount);
        }
    }

    private Image AddLayer(string layerName)
    {
        GameObject go = new GameObject(layerName, typeof(Image));
        go.transform.SetParent(transform, false);
        // HideAndDontSave keeps the layer out of the hierarchy view and out of saved scenes.
        go.hideFlags = HideFlags.HideAndDontSave;
        return go.GetComponent<Image>();
    }

    private void SetImage(Image image, string spritePath, PointF position, PointF scale)
    {
        // Only the first two pieces are used, as bundle and asset arguments to LoadCardAsset;
        // "Dummy/bg" gives "Dummy" and "bg".
        string[] vs = spritePath.Split(Separator.DIRECTORY_SEPARATORS);
        image.sprite = AssetBundleManager.LoadCardAsset<Sprite>(vs[0], vs[1]);
        image.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);

        image.raycastTarget = false;
        image.transform.localPosition = position.ToVector2();
        image.transform.localScale = scale.ToVector2();
    }
}
