/*
 * Resizes its own RectTransform to the layout preferred size on each axis, clamped to optional
 * minimum and maximum limits where zero means no limit. The resize runs directly from SetDirty,
 * not from the ILayoutSelfController methods, which do nothing. SetDirty is triggered on enable,
 * when the sibling Graphic's vertices go dirty, when the rect's dimensions change, and when either
 * limit is set.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
[AddComponentMenu("Layout/Content Size Adjuster", 140)]
public class ContentSizeAdjuster :
    UIBehaviour, ILayoutSelfController
{
    [FormerlySerializedAs("MinSize"), SerializeField] private Vector2 minSize = new Vector2(0, 0);
    [FormerlySerializedAs("MaxSize"), SerializeField] private Vector2 maxSize = new Vector2(0, 0);

    private RectTransform rectTransformCache;
    private RectTransform rectTransform
    {
        get
        {
            // RequireComponent guarantees a RectTransform, so the cast holds on first use; the
            // result is cached after that.
            if (!rectTransformCache)
                rectTransformCache = (RectTransform)this.transform;
            return rectTransformCache;
        }
    }
    private Graphic graphic;

    public Vector2 MinSize
    {
        get { return minSize; }
        set
        {
            minSize = value;
            SetDirty();
        }
    }
    public Vector2 MaxSize
    {
        get { return maxSize; }
        set
        {
            maxSize = value;
            SetDirty();
        }
    }

    protected ContentSizeAdjuster() { }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.graphic = this.GetComponent<Graphic>();
        if (this.graphic)
        {
            this.graphic.RegisterDirtyVerticesCallback(new
                UnityAction(this.SetDirty));
        }
        this.SetDirty();
    }
    protected override void OnDisable()
    {
        if ((bool)this.graphic)
        {
            // A fresh delegate still matches the registered one, because it wraps the same method
            // on the same object.
            this.graphic.UnregisterDirtyVerticesCallback(new
                UnityAction(this.SetDirty));
        }
        this.graphic = (Graphic)null;
        base.OnDisable();
    }

    protected override void OnRectTransformDimensionsChange()
    {
        SetDirty();
    }

    public virtual void SetLayoutHorizontal() { }
    public virtual void SetLayoutVertical() { }

    protected void SetDirty()
    {
        // Work is skipped while the component is disabled or inactive, including calls from the
        // limit setters.
        if (!IsActive())
            return;

        AdjustSize();
    }

    private void AdjustSize()
    {
        Vector2 newSize = new Vector2(
            GetAdjustedSize(0, minSize.x, maxSize.x),
            GetAdjustedSize(1, minSize.y, maxSize.y));
        // Resizing fires OnRectTransformDimensionsChange, which calls SetDirty again; this check
        // stops that second pass once the size already matches.
        if (Vector2ExtMethod.Approximately(rectTransform.rect.size, newSize))
            return;

        rectTransform.SetSizeWithCurrentAnchors(newSize);
    }

    private float GetAdjustedSize(int axis, float min, float max)
    {
        // Negative limits count as zero, and a non-zero max is raised to at least min. Example: min 50, max
        // 30 gives max 50, so the size is fixed at 50.
        min = Mathf.Max(0, min);
        max = Mathf.Approximately(Mathf.Max(0, max), 0) ? 0 : Mathf.Max(min, max);

        float ret = LayoutUtility.GetPreferredSize(rectTransform, axis);
        // Example: preferred 120, min 50 and max 100 gives 100; preferred 20 gives 50; with max 0
        // the preferred 120 is kept.
        if (!Mathf.Approximately(min, 0))
        {
            ret = Mathf.Max(ret, min);
        }
        if (!Mathf.Approximately(max, 0))
        {
            ret = Mathf.Min(ret, max);
        }

        return ret;
    }
}
