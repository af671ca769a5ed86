using System.Collections.Generic;
using DG.Tweening;
using Manager;
using UnityEngine;
using ZenviRen.UI.Shop;

public partial class RandomBoxIntroPresentation
{
    // Look of the opening, set in the prefab.
    [SerializeField] private Vector2 randomBoxImageSize = new Vector2(512f, 512f);
    [SerializeField] private string screenDimGameObjectName = "RandomBoxScreenDim";
    [SerializeField] private int openingPresentationSortingOrder = 5000;
    [SerializeField] private Vector2 screenResolution = new Vector2(720f, 1280f);
    [SerializeField] private Color dimColor = new Color(0f, 0f, 0f, 0.7f);
    [SerializeField] private float shakeMagnitude = 10f;
    [SerializeField] private float shakeDuration = 0.9f;
    [SerializeField] private string glowEffectPrefabPath;
    [SerializeField] private string openBackEffectPrefabPath;
    [SerializeField] private string openStartEffectPrefabPath;
    [SerializeField] private string auraEffectPrefabPath;
    [SerializeField] private string frontCurtainEffectPrefabPath;

    /// <summary>
    /// Set by Setup and cleared once StartPresentation runs.
    /// </summary>
    private bool isSetup;
    private List<string> cardNames;
    private RandomBoxCardPackData randomBoxCardPackData;
    private Camera gameCamera;
    private RandomBoxCardPackImage cardPackImage;
    private ScreenDimImage screenDimImage;
    /// <summary>
    /// Every delayed call of the timeline, so an interruption can kill the ones still running.
    /// </summary>
    private List<Tween> tweenKeeper = new List<Tween>();
}
