/*
 * Lazily builds a separate draw root for the hand, placed beside this component. On the first read
 * of HandDrawRoot it creates a RectTransform under this object's parent and copies this object's
 * local position, rotation and scale. It returns the same instance afterwards.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MVTCG.UI
{
    internal class MyPlayerHandInspector : UIBehaviour
    {
        private RectTransform handDrawRoot;

        public bool IsMyTurnAndPhase { get; set; }

        public RectTransform HandDrawRoot
        {
            get
            {
                // A Unity-destroyed root also compares equal to null, so a fresh one would be
                // built on the next read.
                if (handDrawRoot == null)
                {
                    var handDrawRootGameObject = new GameObject("HandDrawRoot", typeof(RectTransform));
                    var rectTransform = gameObject.GetComponent<RectTransform>();
                    handDrawRoot = handDrawRootGameObject.GetComponent<RectTransform>();

                    handDrawRoot.SetParent(rectTransform.parent);
                    // These run after SetParent, so the copied local values take effect under the
                    // shared parent, whatever world pose SetParent kept.
                    handDrawRoot.localPosition = rectTransform.localPosition;
                    handDrawRoot.localRotation = rectTransform.localRotation;
                    handDrawRoot.localScale = rectTransform.localScale;
                }

                return handDrawRoot;
            }
        }
    }
}
