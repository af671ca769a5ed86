/*
 * Replaces the mesh of an Image or RawImage with a rounded rectangle whose outer band fades to
 * transparent. ModifyMesh computes an inner rectangle inset by the corner size. It then emits four
 * corner pieces, four side strips and a center quad. Each vertex's UV is derived from its position
 * within the rect bounds and the graphic's UV bounds. InitCorner precomputes the corner arcs once
 * in cornerOutside and cornerInside, and every rounded corner reuses them, scaled and rotated.
 * Setters that change the arc shape rebuild the arcs before marking vertices dirty.
 */
using System.Collections.Generic;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;
using Sirenix.OdinInspector;

[ExecuteInEditMode]
public class RoundImage : BaseMeshEffect
{
    /// <summary>
    /// Corner radius in texture pixels, or in rect units when basedOnRectTransform is set.
    /// ModifyMesh scales it per axis by rect size over that source size.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private float roundSize   = 20;
    
    /// <summary>
    /// Width of the band along the outer edge in which alpha falls from the graphic's color to
    /// zero, in the same units as roundSize.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private float fadeDistance = 10;
    
    /// <summary>
    /// Number of intermediate arc points per corner; InitCorner clamps it to zero or more, giving
    /// cornerDensity + 2 points per arc.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private int   cornerDensity = 5;
    
    /// <summary>
    /// When set, sizes are measured against the rect itself, so sizeScale is (1,1); otherwise they
    /// are measured against the main texture's pixel size.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private bool basedOnRectTransform;
    
    /// <summary>
    /// Per-corner switches; a corner left false gets a square corner with the same fade band
    /// instead of an arc.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private bool roundLT = true;
    
    [HideInInspector]
    [SerializeField]
    private bool roundRT = true;
    
    [HideInInspector]
    [SerializeField]
    private bool roundLB = true;
    
    [SerializeField]
    [HideInInspector]
    private bool roundRB = true;

    private MaskableGraphic image;
    private RectTransform   rectTransform;
    /// <summary>
    /// Arc points for the top-left quadrant, relative to the corner center and unscaled: outside at
    /// radius roundSize, inside pulled in by fadeDistance.
    /// </summary>
    private List<Vector3>   cornerOutside = new List<Vector3>();
    private List<Vector3>   cornerInside  = new List<Vector3>();

    /// <summary>
    /// Changing the radius, fade or density alters the arc lists, so these setters call InitCorner
    /// before requesting a mesh rebuild; the corner switches and BasedOnRectTransform only request
    /// the rebuild.
    /// </summary>
    [ShowInInspector]
    public float RoundSize
    {
        get => roundSize;
        set
        {
            roundSize = value;
            InitCorner();
            SetVerticesDirty();
        }
    }

    [ShowInInspector]
    public float FadeDistance
    {
        get => fadeDistance;
        set
        {
            fadeDistance = value;
            InitCorner();
            SetVerticesDirty();
        }
    }

    [ShowInInspector]
    public int CornerDensity
    {
        get => cornerDensity;
        set
        {
            cornerDensity = value;
            InitCorner();
            SetVerticesDirty();
        }
    }

    [ShowInInspector]
    public bool BasedOnRectTransform
    {
        get => basedOnRectTransform;
        set
        {
            basedOnRectTransform = value;
            SetVerticesDirty();
        }
    }

    [ShowInInspector]
    public bool RoundLT
    {
        get => roundLT;
        set
        {
            roundLT = value;
            SetVerticesDirty();
        }
    }

    [ShowInInspector]
    public bool RoundRT
    {
        get => roundRT;
        set
        {
            roundRT = value;
            SetVerticesDirty();
        }
    }

    [ShowInInspector]
    public bool RoundLB
    {
        get => roundLB;
        set
        {
            roundLB = value;
            SetVerticesDirty();
        }
    }

    [ShowInInspector]
    public bool RoundRB
    {
        get => roundRB;
        set
        {
            roundRB = value;
            SetVerticesDirty();
        }
    }

    /// <summary>
    /// Caches the RectTransform and graphic and builds the arcs before marking vertices dirty,
    /// since ModifyMesh reads all three; serialized values loaded without the setters get their
    /// arcs here.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        rectTransform = transform as RectTransform;
        InitImage();
        InitCorner();
        SetVerticesDirty();
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive()) return;
        // Only Image and RawImage are handled; for any other graphic this returns before vh.Clear,
        // leaving the mesh untouched.
        if (!(image is Image) && !(image is RawImage)) return;

        vh.Clear();

        Rect  imageRect   = rectTransform.rect;
        Vector2 imageSize   = imageRect.size;
        // Example: a 100x50 rect over a 200x100 texture gives sizeScale (0.5, 0.5), so roundSize
        // 20 becomes 10 units on each axis.
        var   textureSize = !BasedOnRectTransform ? new Vector2(image.mainTexture.width, image.mainTexture.height) : imageSize;
        // Offset of the rect's bottom-left corner from the pivot; adding it turns rect-relative
        // positions into local vertex positions.
        var pivot       = -Vector3.Scale(imageSize, rectTransform.pivot);

        var sizeScale = new Vector3(imageSize.x / textureSize.x, imageSize.y / textureSize.y, 1);
        // Inner rectangle as (minX, minY, maxX, maxY), inset by the scaled radius on each side;
        // corner pieces sit at its corners and the center quad fills it. Example: a 100x50 rect
        // with a centered pivot, scale 1 and radius 10 gives (-40, -15, 40, 15).
        var vertRange = new Vector4(roundSize * sizeScale.x + pivot.x, roundSize * sizeScale.y + pivot.y, (textureSize.x - roundSize) * sizeScale.x + pivot.x, (textureSize.y - roundSize) * sizeScale.y + pivot.y);
        // Full rect bounds in local space, the position range that is mapped onto fixedUV.
        var uvRange   = new Vector4(pivot.x, pivot.y, imageSize.x + pivot.x, imageSize.y + pivot.y);
        // UV bounds covering the whole texture, narrowed below to the RawImage uvRect or the
        // sprite's inner UV.
        var fixedUV = new Vector4(0, 0, 1, 1);

        if (image is RawImage rawImage)
        {
            fixedUV.x = rawImage.uvRect.x;
            fixedUV.y = rawImage.uvRect.y;
            fixedUV.z = rawImage.uvRect.xMax;
            fixedUV.w = rawImage.uvRect.yMax;
        }
        else if (image is Image imageTemp)
        {
            if (imageTemp.type == Image.Type.Simple)
            {
                if (imageTemp.sprite != null)
                    fixedUV = DataUtility.GetInnerUV(imageTemp.sprite);
            }
            else
            {
                // Sliced, tiled or filled images log this error but still get the rounded mesh
                // with UV 0 to 1.
                Debug.LogError($"{gameObject.GetHierarchyName(Application.isEditor)} has invalid image type of Image component. Use simple type or Replace to RawImage.");
            }
        }

        // Each corner uses the top-left arc rotated clockwise in 90 degree steps. For the 90 and
        // 270 degree turns the scale's x and y are swapped, because scaling happens before
        // rotation and the swapped axes end up horizontal and vertical.
        AddEdge(roundLT, vh, new Vector3(vertRange.x, vertRange.w), sizeScale, Quaternion.identity,                            uvRange, fixedUV);
        AddEdge(roundRT, vh, new Vector3(vertRange.z, vertRange.w), new Vector3(sizeScale.y, sizeScale.x, 1), Quaternion.Euler(0, 0, -90),  uvRange, fixedUV);
        AddEdge(roundRB, vh, new Vector3(vertRange.z, vertRange.y), sizeScale, Quaternion.Euler(0, 0, -180),                   uvRange, fixedUV);
        AddEdge(roundLB, vh, new Vector3(vertRange.x, vertRange.y), new Vector3(sizeScale.y, sizeScale.x, 1), Quaternion.Euler(0, 0, -270), uvRange, fixedUV);

        // Side strips span between the inner corners in the order top, right, bottom, left. Each
        // starts at the outer edge and reaches inward by the scaled radius, with the fade band
        // along that edge.
        AddSide(vh, new Vector3(vertRange.x, imageSize.y + pivot.y),        new Vector2(vertRange.z - vertRange.x, roundSize * sizeScale.y), FadeDistance * sizeScale.y, Quaternion.identity,        uvRange, fixedUV);
        AddSide(vh, new Vector3(imageSize.x + pivot.x, vertRange.w),        new Vector2(vertRange.w - vertRange.y, roundSize * sizeScale.x), FadeDistance * sizeScale.x, Quaternion.Euler(0, 0, -90),  uvRange, fixedUV);
        AddSide(vh, new Vector3(vertRange.z, pivot.y),                      new Vector2(vertRange.z - vertRange.x, roundSize * sizeScale.y), FadeDistance * sizeScale.y, Quaternion.Euler(0, 0, -180), uvRange, fixedUV);
        AddSide(vh, new Vector3(pivot.x, vertRange.y),                      new Vector2(vertRange.w - vertRange.y, roundSize * sizeScale.x), FadeDistance * sizeScale.x, Quaternion.Euler(0, 0, -270), uvRange, fixedUV);

        // Center quad over the inner rectangle at full color, closing the area left between the
        // corners and sides.
        var startIdx = vh.currentVertCount;
        AddVert(vh, new Vector3(vertRange.x, vertRange.y), image.color, uvRange, fixedUV);
        AddVert(vh, new Vector3(vertRange.x, vertRange.w), image.color, uvRange, fixedUV);
        AddVert(vh, new Vector3(vertRange.z, vertRange.w), image.color, uvRange, fixedUV);
        AddVert(vh, new Vector3(vertRange.z, vertRange.y), image.color, uvRange, fixedUV);
        vh.AddTriangle(startIdx, startIdx + 1, startIdx + 2);
        vh.AddTriangle(startIdx + 2, startIdx + 3, startIdx);
    }

    /// <summary>
    /// Fetches the graphic again through GetOrAddComponent when none is cached or the cached one
    /// sits on another transform.
    /// </summary>
    private void InitImage()
    {
        if (image == null || image.transform != transform)
            image = this.GetOrAddComponent<MaskableGraphic>();
    }

    /// <summary>
    /// Builds the top-left arcs, starting at the left point and rotating clockwise toward the top
    /// in equal steps of 90/(cornerDensity+1) degrees. Example: density 5 gives 15 degree steps and
    /// 7 points per list. The fade offset starts pointing inward and rotates along, so each inside
    /// point lies at radius roundSize - fadeDistance in the same direction.
    /// </summary>
    public void InitCorner()
    {
        cornerDensity = Mathf.Max(0, cornerDensity);

        cornerOutside.Clear();
        cornerInside.Clear();

        var tempVec = Vector3.left * roundSize;
        cornerOutside.Add(tempVec);
        var fadeOffset = Vector3.right * fadeDistance;
        cornerInside.Add(tempVec + fadeOffset);

        var rotOne = Quaternion.Euler(0, 0, -90f / (cornerDensity + 1));
        for (var i = 0; i < cornerDensity; i++)
        {
            tempVec  = rotOne * tempVec;
            fadeOffset = rotOne * fadeOffset;
            cornerOutside.Add(tempVec);
            cornerInside.Add(tempVec + fadeOffset);
        }

        // The top point is set directly rather than by one more rotation, so the arc ends exactly
        // on the axis.
        tempVec = Vector3.up * roundSize;
        cornerOutside.Add(tempVec);
        cornerInside.Add(tempVec + Vector3.down * fadeDistance);
    }

    /// <summary>
    /// The parameter named vertRange receives the local rect bounds and uvRange receives the UV
    /// bounds, matching AddVert.
    /// </summary>
    private void AddEdge(bool isRound, VertexHelper vh, Vector3 origin, Vector3 scale, Quaternion rotation, Vector4 vertRange, Vector4 uvRange)
    {
        if (isRound)
            AddRound(vh, origin, scale, rotation, vertRange, uvRange);
        else
            AddCorner(vh,
                      origin,
                      new Vector2(roundSize * scale.x, roundSize * scale.y),
                      new Vector2(fadeDistance * scale.x, fadeDistance * scale.y),
                      rotation,
                      vertRange,
                      uvRange);
    }

    /// <summary>
    /// Emits a center vertex, the inside arc at full color and the outside arc at zero alpha; each
    /// arc point is scaled per axis, rotated, then offset by origin.
    /// </summary>
    private void AddRound(VertexHelper vh, Vector3 origin, Vector3 scale, Quaternion rotation, Vector4 vertRange, Vector4 uvRange)
    {
        var startIdx = vh.currentVertCount;
        AddVert(vh, origin, image.color, vertRange, uvRange);

        Vector3 tempVec;
        for (var i = 0; i < cornerInside.Count; i++)
        {
            tempVec = origin + rotation * Vector3.Scale(cornerInside[i], scale);
            AddVert(vh, tempVec, image.color, vertRange, uvRange);
        }

        for (var i = 0; i < cornerOutside.Count; i++)
        {
            tempVec = origin + rotation * Vector3.Scale(cornerOutside[i], scale);
            AddVert(vh, tempVec, image.color.OverrideAlpha(0), vertRange, uvRange);
        }
        // For each arc segment, one fan triangle runs from the center to two inside points, and
        // two triangles join those to the matching outside points, which sit cornerInside.Count
        // indices later.
        for (var i = 0; i < cornerInside.Count - 1; i++)
        {
            vh.AddTriangle(startIdx,  startIdx + i + 1,                        startIdx + i + 2);
            vh.AddTriangle(startIdx + i + 1,                  startIdx + i + 1 + cornerInside.Count, startIdx + i + 2 + cornerInside.Count);
            vh.AddTriangle(startIdx + i + 2 + cornerInside.Count, startIdx + i + 2,                        startIdx + i + 1);
        }
    }

    /// <summary>
    /// Square corner: vertices 0, 1, 6 and 5 bound an opaque quad inside the fade band, while 2, 3
    /// and 4 are the transparent outer corner and edges.
    /// </summary>
    private void AddCorner(VertexHelper vh, Vector3 origin, Vector2 size, Vector2 fade, Quaternion rotation, Vector4 vertRange, Vector4 uvRange)
    {
        var startIdx = vh.currentVertCount;
        AddVert(vh, origin, image.color, vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(fade.x - size.x, 0), image.color,                             vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(-size.x, 0), image.color.OverrideAlpha(0), vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(-size.x,      size.y), image.color.OverrideAlpha(0), vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(0,            size.y), image.color.OverrideAlpha(0), vertRange, uvRange);

        AddVert(vh, origin + rotation * new Vector3(0, size.y - fade.y), image.color, vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(fade.x   - size.x, size.y - fade.y), image.color, vertRange, uvRange);
        AddTriangle(vh, startIdx, 0, 1, 6);
        AddTriangle(vh, startIdx, 6, 5, 0);

        // These four triangles form the L-shaped fade band from inner points 1, 6 and 5 out to
        // transparent points 2, 3 and 4.
        AddTriangle(vh, startIdx, 1, 2, 3);
        AddTriangle(vh, startIdx, 3, 6, 1);
        AddTriangle(vh, startIdx, 5, 6, 3);
        AddTriangle(vh, startIdx, 3, 4, 5);
    }

    /// <summary>
    /// Edge strip of length size.x along the rotated x axis. Vertices 0 and 5 lie at depth size.y,
    /// 1 and 4 at depth fade with full color, and 2 and 3 on the outer edge at zero alpha.
    /// </summary>
    private void AddSide(VertexHelper vh, Vector3 origin, Vector2 size, float fade, Quaternion rotation, Vector4 vertRange, Vector4 uvRange)
    {
        var startIdx = vh.currentVertCount;
        AddVert(vh, origin + rotation * new Vector3(0, -size.y), image.color, vertRange, uvRange);

        AddVert(vh, origin + rotation * new Vector3(0, -fade), image.color,              vertRange, uvRange);
        AddVert(vh, origin,                                    image.color.OverrideAlpha(0), vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(size.x, 0), image.color.OverrideAlpha(0), vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(size.x, -fade), image.color,                    vertRange, uvRange);

        AddVert(vh, origin + rotation * new Vector3(size.x, -size.y), image.color, vertRange, uvRange);
        // The first two triangles fill the opaque part and the last two fill the fade band.
        AddTriangle(vh, startIdx, 0, 1, 4);
        AddTriangle(vh, startIdx, 4, 5, 0);
        AddTriangle(vh, startIdx, 1, 2, 3);
        AddTriangle(vh, startIdx, 3, 4, 1);
    }

    /// <summary>
    /// The UV on each axis comes from Number.Proportion, given the vertex coordinate together with
    /// the local bounds and the UV bounds for that axis.
    /// </summary>
    private void AddVert(VertexHelper vh, Vector3 pos, Color color, Vector4 vertRange, Vector4 uvRange)
    {
        var uv = new Vector2(Number.Proportion(vertRange.x, pos.x, vertRange.z, uvRange.x, uvRange.z), Number.Proportion(vertRange.y, pos.y, vertRange.w, uvRange.y, uvRange.w));
        vh.AddVert(pos, color, uv);
    }

    /// <summary>
    /// Offsets the indices by start, the first vertex of the piece just emitted.
    /// </summary>
    private void AddTriangle(VertexHelper vh, int start, int idx0, int idx1, int idx2)
    {
        vh.AddTriangle(start + idx0, start + idx1, start + idx2);
    }

    /// <summary>
    /// Passes the graphic from BaseMeshEffect to GraphicEx.SetVerticesDirty; the setters and
    /// OnEnable call this to request a rebuild.
    /// </summary>
    private void SetVerticesDirty()
    {
        GraphicEx.SetVerticesDirty(graphic);
    }
}
