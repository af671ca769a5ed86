/*
 * Gives a comic panel a black overlay child, sized to the panel on Awake, whose alpha FadeOut
 * tweens to 0.8 and FadeIn back to 0 over 0.3 seconds; Awake must run before either fade is
 * called.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.Cutscene {
    public partial class ComicsCut : MonoBehaviour {
        public float Width { get { return rectTransform.rect.width; } }
        public float Height { get { return rectTransform.rect.height; } }
        public Vector3 Position { get { return rectTransform.position; } }

        public void Awake() {
            rectTransform = GetComponent<RectTransform>();
            image = gameObject.AddChild("Fade").AddComponent<Image>();
            // Starts fully transparent, so the panel shows unshaded until FadeOut is called.
            image.color = Color.black.OverrideAlpha(0.0f);
            image.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Width);
            image.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Height);
        }

        public void FadeIn() {
            image.DOFade(0.0f, 0.3f);
        }

        public void FadeOut() {
            image.DOFade(0.8f, 0.3f);
        }
    }
}
