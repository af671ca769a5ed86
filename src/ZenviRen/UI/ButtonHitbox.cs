/*
 * Keeps this RectTransform laid over a target graphic, 10 units larger in width and height. It
 * copies the target's pivot and position so the extra area surrounds the target. The resize reruns
 * whenever the child text marks its layout dirty. It can also be run by hand from the inspector
 * button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using ZenviRen;
using ZenviRen.UI;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
    public class ButtonHitbox : UIBehaviour
    {
        private RectTransform rectTF { get { return this.transform as RectTransform; } }
        [SerializeField]
        private RectTransform target;
        [SerializeField]
        private Text text;

        protected override void Awake()
        {
            base.Awake();
            // GetComponentInChildren also searches this object itself, so an Image here is picked
            // before any child's.
            if (this.target == null)
                this.target = this.GetComponentInChildren<Image>().rectTransform;
            if (text == null)
                text = GetComponentInChildren<Text>();
            if (text != null)
                text.RegisterDirtyLayoutCallback(new UnityEngine.Events.UnityAction(UpdateHitbox));
            if (this.target == null || this.text == null)
                Debug.LogError("target or text is null");
        }

        [Button("Update")]
        void UpdateHitbox()
        {
            // The sizeDelta equals the size only when the anchors coincide. For example, a 100x40
            // target gives 110x50, which is 5 units per side with a centred pivot.
            rectTF.sizeDelta = target.rect.size + Vector2.one * 10.0f;
            rectTF.pivot = target.pivot;
            rectTF.position = target.position;
        }
    }
}
