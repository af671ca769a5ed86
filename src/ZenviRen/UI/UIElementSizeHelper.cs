/*
 * Measures the 2D bounds of the mesh built for this graphic and drives a target RectTransform to
 * match them. ModifyMesh stores the bounds from the vertex positions. Update then resizes and
 * moves the target when its rect differs, and clears the stored bounds so each mesh rebuild is
 * applied once. While enabled, every property of the target is registered with a
 * DrivenRectTransformTracker, and that tracker is cleared around each write.
 */
using Melvezo;
using IxmeZa;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI {
public partial class UIElementSizeHelper : BaseMeshEffect {
    private Rect? bounds;
    [SerializeField] RectTransform targetRectTm;
    private DrivenRectTransformTracker tracker;

    private void Lock() {
        if (targetRectTm == null) return;
        // Starts from a fresh tracker and drives every property of the target.
        tracker = default;
        tracker.Add(this, targetRectTm, DrivenTransformProperties.All);
    }
    
    private void Unlock() {
        tracker.Clear();
    }

    private void ResetTargetState() {
        if (targetRectTm != null) {
            // Centers the pivot and stretches the anchors with zero offsets, so the target fills
            // its parent before any bounds are applied.
            targetRectTm.localPosition = Vector3.zero;
            targetRectTm.localRotation = Quaternion.identity;
            targetRectTm.localScale = Vector3.one;
            targetRectTm.anchorMin = Vector2.zero;
            targetRectTm.anchorMax = Vector2.one;
            targetRectTm.anchoredPosition3D = Vector2.zero;
            targetRectTm.sizeDelta = Vector2.zero;
            targetRectTm.pivot = Vector2.one * 0.5f;
        }
    }

    protected override void OnEnable() {
        ResetTargetState();
        Lock();
    }

    protected override void OnDisable() {
        this.Unlock();
    }

    public override void ModifyMesh(VertexHelper vh) {
        if (targetRectTm == null) return;
        // Uses the positions when they are available and otherwise copies the vertices into a
        // temporary Mesh. Both paths store the same kind of bounds.
        if (vh.GetPositions() is { } vertices) {
            if (vertices.Count == 0) return;
            // Bounds start as a zero-size rect at the first vertex and pass through ExpandTo for
            // each later vertex. An empty mesh leaves the previous bounds untouched.
            var b = new Rect(vertices[0], Vector2.zero);
            for (int i = 1; i < vertices.Count; i++) {
                b = b.ExpandTo(vertices[i]);
            }
            bounds = b;
            return;
        }
        var mesh = new Mesh();
        vh.FillMesh(mesh);
        if (mesh.vertices.Length == 0) return;
        var meshBounds = new Rect(mesh.vertices[0], Vector2.zero);
        for (int i = 1; i < mesh.vertices.Length; i++) {
            meshBounds = meshBounds.ExpandTo(mesh.vertices[i]);
        }
        this.bounds = meshBounds;
    }
    
    private void Update() {
        if (bounds == null) return;
        if (targetRectTm == null) return;
        // When the rect already matches approximately, bounds are kept and checked again on the
        // next frame.
        if (targetRectTm.rect.size.Approximately(bounds.Value.size) && targetRectTm.rect.center.Approximately(bounds.Value.center)) return;
        // The tracker is cleared while the size and position are written and added back
        // afterwards.
        Unlock();
        targetRectTm.SetSizeWithCurrentAnchors(bounds.Value.size);
        targetRectTm.localPosition = new Vector3(bounds.Value.center.x, bounds.Value.center.y, 0);
        Lock();
        // No further writes happen until ModifyMesh stores new bounds.
        bounds = null;
    }
}
}
