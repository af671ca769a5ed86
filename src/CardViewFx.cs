/*
 * Draws one card effect sprite on a UI image, with an optional additive mask. Path holds a
 * "bundle/asset" pair: setting it loads the sprite and its resolution, then the mask. Registration
 * with the dispatcher and GameSystem happens once, on whichever comes first of Awake, OnEnable or
 * the first Path set, and is undone in OnDestroy. Set applies the data with Path first, because
 * Scale depends on the resolution that loading the sprite records.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Melvezo;
using IxmeZa;
using ZenviRen.AssetBundle;
using ZenviRen;
using EvtaRel.Data;

[ExecuteInEditMode]
public class CardViewFx : UIBehaviour, IDispatcherHolder
{
	private CardDataImageResolution	imageResolution;
	private bool useExtended;

	public Dispatcher Dispatcher = new Dispatcher();	
	[SceneObject("./")] private Image fxImage;
	[SceneObject("./")] private ResizableImage fxResize;
	[SceneObject("./")] private UIEffect effect;

	[NonSerialized] private bool isInitialized;
	
	private string path;
	public string Path
	{
		get { return path; }
		set { path = value; UpdateSprites(); }
	}
	public BlendMode BlendMode
	{
		get { return effect.BlendMode; }
		set { effect.BlendMode = value; }
	}
	public Vector2 Offset
	{
		get { return fxResize.Offset; }
		set { fxResize.Offset = value; }
	}
    public Vector2 Scale
    {
        // The stored scale is divided by the loaded image's resolution scale. For example, with a
        // resolution scale of 2, setting 1 stores 0.5, and reading it back returns 1.
        get { return fxResize.Scale * imageResolution.ResolutionScale(); }
        set { fxResize.Scale = value / imageResolution.ResolutionScale(); }
    }
	private float displacement;
	public float Displacement
	{
        // Attached effects report zero displacement, while the stored value is kept for when they
        // are detached.
        get { return IsAttached ? 0f : displacement; }
        set { displacement = value; }
	}
    private bool isAttached;
    public bool IsAttached
    {
        get { return isAttached; }
        set { isAttached = value; }
    }
    public bool UseExtended
    {
        get { return useExtended; }
        set
        {
            // The mask is reloaded only on an actual change. Path must already hold at least two
            // segments, or the split indexing throws.
            if (useExtended != value)
            {
                useExtended = value;
                var split = path.Split(Separator.DIRECTORY_SEPARATORS);
                UpdateMask(split[0], split[1]);
            }
        }
    }

    protected override void Awake()
	{
		Initialize();
	}

	protected override void OnEnable()
	{
		Initialize();
	}

	protected override void OnDestroy()
	{
		// Unregisters only if this object registered itself and GameSystem is still running.
		if (GameSystem.IsInitialized && isInitialized)
			GameSystem.UnregisterObject(this);

		Dispatcher.Cleanup();
	}

	public void Set(CardViewFxData fxData)
	{
		Path		= fxData.Path;
		BlendMode	= fxData.BlendMode;
		Offset		= fxData.Offset;

		Scale		= fxData.Scale;
		Displacement = fxData.Displacement;
        IsAttached = fxData.IsAttached;
    }

	Dispatcher IDispatcherHolder.Dispatcher { get { return Dispatcher; } }

	protected void Initialize()
	{
		// This guard makes the method idempotent across Awake, OnEnable and UpdateSprites.
		if (isInitialized)
			return ;

		Dispatcher.RegisterMethods(this);
		GameSystem.RegisterObject(this);
		isInitialized = true;

		OnInitialize();
	}

	protected virtual void OnInitialize()
	{

	}
        
    private void UpdateSprites()
    {
        // Ensures registration even when Path is set before Awake or OnEnable has run.
        Initialize();
        string[] split = path.Split(Separator.DIRECTORY_SEPARATORS);
        fxImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(split[0], split[1], out imageResolution);
        UpdateMask(split[0], split[1]);
    }
       
    private void UpdateMask(string bundleName, string assetName)
    {
        // A mask applies only when the resize component is a MaskedImage. It is looked up as asset
        // + "_mask" in the same bundle, with a fallback load only when UseExtended is set. A null
        // result clears any previous mask.
        var maskedImage = fxResize as MaskedImage;
        if (maskedImage != null)
        {
            var mask = AssetBundleManager.LoadCardAsset<Texture2D>(bundleName, assetName + "_mask");
            if (mask == null && UseExtended)
                mask = BundleResources.Load<Texture2D>(string.Format("Images/Card/{0}_mask", assetName));
            maskedImage.AdditiveMaskTexture = mask;
        }
    }
}
