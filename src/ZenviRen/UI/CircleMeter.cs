/*
 * Needle-style meter that turns its own transform around Z. It maps the value between ValueMin and
 * ValueMax linearly onto the angle between AngleMin and AngleMax, and while enabled it marks the
 * rotation as driven.
 */
using UnityEngine;
using EvtaRel.Data;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public class CircleMeter : Meter
    {
        [SerializeField] private float angleMin = 0f;
        [SerializeField] private float angleMax = 0f;

        private DrivenRectTransformTracker tracker = new DrivenRectTransformTracker();

        public float AngleMin
        {
            get { return angleMin; }
            set
            {
                angleMin = value;
                Apply();
            }
        }
        public float AngleMax
        {
            get { return angleMax; }
            set
            {
                angleMax = value;
                Apply();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            tracker.Add(this, (RectTransform)transform, DrivenTransformProperties.Rotation);
        }

        protected override void OnDisable()
        {
            tracker.Clear();
            base.OnDisable();
        }

        protected override void OnApply()
        {
            // InverseLerp clamps to 0..1, so values past the range stop at an end angle. Example:
            // range 0..100, value 25 and angles 0..-180 give 0.25, then -45 degrees.
            float acc = Mathf.InverseLerp(ValueMin, ValueMax, ApplyValue);
            float angle = Mathf.Lerp(angleMin, angleMax, acc);
            transform.localRotation = Quaternion.Euler(0, 0, angle);
        }
    }
}
