/*
 * Lets outside code replace a UI graphic's mesh. When the vertices are rebuilt, ModifyMesh clears
 * the VertexHelper and hands it to ModifyMeshAction along with the RectTransform and the current
 * Progress. Setting Progress marks the vertices dirty so that this rebuild runs again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    [ExecuteInEditMode]
    public class SceneTransitionMesh : BaseMeshEffect
    {
        public Action<VertexHelper, RectTransform, float> ModifyMeshAction { get; set; }

        public float Progress
        {
            get { return progress; }

            set
            {
                progress = value;
                // Every assignment requests a rebuild, even when the value is unchanged, so
                // animating Progress each frame asks for a new mesh each frame.
                SetVerticesDirty();
            }
        }

        private float progress;
        private Image image;
        private RectTransform rectTransform;

        private void SetVerticesDirty()
        {
            if (graphic != null)
                graphic.SetVerticesDirty();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            image = gameObject.GetComponent<Image>();
            rectTransform = gameObject.GetComponent<RectTransform>();
            SetVerticesDirty();
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (IsActive() == false)
                return;

            // Sliced, tiled and filled images keep the mesh Unity built for them. Only Simple
            // images, or graphics with no Image, get the custom mesh.
            if (image != null && image.type != Image.Type.Simple)
                return;

            if (ModifyMeshAction != null) {
                vh.Clear();
                ModifyMeshAction(vh, this.rectTransform, this.progress);
            }
        }
    }
}
