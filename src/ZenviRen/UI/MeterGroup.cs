/*
 * Meter that forwards value, range and step changes to a list of child meters, keeping its own
 * copies only for reading back. Each child applies the forwarded value with its own clamping,
 * stepping and easing, so children can end up showing different results.
 */
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public class MeterGroup : MeterBase
    {
        [SerializeField]
        [HideInInspector]
        private float value;
        [SerializeField]
        [HideInInspector]
        private float valueMin;
        [SerializeField]
        [HideInInspector]
        private float valueMax;
        [SerializeField]
        [HideInInspector]
        private float valueStep;
        /// <summary>
        /// Entries may be null or destroyed; Unity's Object bool check skips them in every loop
        /// below.
        /// </summary>
        [SerializeField]
        private Meter[] meters = new Meter[0];
        

        #region Inspector
        [ShowInInspector]
        [TitleAttribute("Value Options")]
        [CustomValueDrawer("ValueSlider")]
        public override float Value
        {
            get { return value; }
            set
            {
                // Stored unclamped here; each child clamps the value to its own range.
                this.value = value;

                // Like SetValueAndRange, this skips a null array and destroyed entries.
                if (meters == null) return;
                foreach (var meter in meters)
                    if (meter)
                        meter.Value = value;
            }
        }
        [ShowInInspector]
        public override float ValueMin
        {
            get { return valueMin; }
            set
            {
                valueMin = value;

                if (meters == null) return;
                foreach (var meter in meters)
                    if (meter)
                        meter.ValueMin = value;
            }
        }
        [ShowInInspector]
        public override float ValueMax
        {
            get { return valueMax; }
            set
            {
                valueMax = value;

                if (meters == null) return;
                foreach (var meter in meters)
                    if (meter)
                        meter.ValueMax = value;
            }
        }
        [ShowInInspector]
        public override float ValueStep
        {
            get { return valueStep; }
            set
            {
                // Stored as given, while each child raises a negative step to 0; the step only
                // takes effect on children whose UseValueStep is on.
                valueStep = value;

                if (meters == null) return;
                foreach (var meter in meters)
                    if (meter)
                        meter.ValueStep = value;
            }
        }
        #endregion

        public override void SetValueAndRange(float value_, float valueMin_, float valueMax_)
        {
            // Only forwards to the children; this group's own value and range fields keep their
            // previous values.
            if (meters == null) return;

            foreach (var meter in meters)
            {
                if (meter)
                    meter.SetValueAndRange(value_, valueMin_, valueMax_);
            }
        }
    }
}
