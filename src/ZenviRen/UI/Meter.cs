/*
 * Abstract base for a meter component that keeps a value inside a min–max range and hands a
 * display value to subclasses through OnApply and ApplyValue. Every setter funnels into Apply,
 * which either shows the value at once or runs an eased coroutine chore from the previous target
 * to the new one. Only one chore runs at a time: each DoApply cancels the running one before
 * deciding what to do. Because the class runs in edit mode, easing outside play mode always uses
 * the DateTime clock.
 */
using Melvezo;
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public abstract class Meter : MeterBase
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
        private bool useValueStep;
        [SerializeField]
        [HideInInspector]
        private float valueStep;

        [SerializeField]
        [HideInInspector]
        private bool useEasing;
        [SerializeField]
        [HideInInspector]
        private Easing.Equation easingType;
        [SerializeField]
        [HideInInspector]
        private ClockType easingClockType;
        [SerializeField]
        [HideInInspector]
        private float easingDelay;
        [SerializeField]
        [HideInInspector]
        private float easingInterval;

        /// <summary>
        /// Handle to the running easing coroutine; null when nothing is animating, and cleared on
        /// disable, on every DoApply and when easing is turned off mid-run.
        /// </summary>
        private Chore animChore;
        /// <summary>
        /// Last target handed to DoApply, used as the start point of the next eased change.
        /// </summary>
        private float prevValue;
        /// <summary>
        /// Value most recently passed to CallOnApply, read by subclasses through ApplyValue; during
        /// easing it holds intermediate values.
        /// </summary>
        private float applyValue;

        protected abstract void OnApply();

        #region Inspector
        [ShowInInspector]
        [TitleAttribute("Value Options")]
        [CustomValueDrawer("ValueSlider")]
        public override float Value
        {
            get { return value; }
            set
            {
                // Only assignments through this setter are clamped, e.g. with range 0–100, setting
                // 150 stores 100.
                this.value = Mathf.Clamp(value, valueMin, valueMax);

                Apply();
            }
        }
        [ShowInInspector]
        public override float ValueMin
        {
            get { return valueMin; }
            set
            {
                // Only the bound changes here; the stored value is not re-clamped, and
                // OnRangeChanged then reapplies it.
                valueMin = value;

                OnRangeChanged();
            }
        }
        [ShowInInspector]
        public override float ValueMax
        {
            get { return valueMax; }
            set
            {
                valueMax = value;

                OnRangeChanged();
            }
        }
        [ShowInInspector]
        [EnableIf("useValueStep")]
        public override float ValueStep
        {
            get { return valueStep; }
            set
            {
                // Negative steps become 0, which ApplyValue treats as no stepping.
                valueStep = Mathf.Max(value, 0f);

                Apply();
            }
        }
        [ShowInInspector]
        public bool UseValueStep
        {
            get { return useValueStep; }
            set
            {
                useValueStep = value;

                Apply();
            }
        }

        [ShowInInspector]
        [TitleAttribute("Easing")]
        public bool UseEasing
        {
            get { return useEasing; }
            set
            {
                useEasing = value;

                OnUseEasingChanged();
            }
        }
        [ShowInInspector]
        [EnableIf("useEasing")]
        public Easing.Equation EasingType
        {
            get { return easingType; }
            set { easingType = value; }
        }
        [ShowInInspector]
        [EnableIf("useEasing")]
        public ClockType EasingClockType
        {
            get { return easingClockType; }
            set { easingClockType = value; }
        }
        [ShowInInspector]
        [EnableIf("useEasing")]
        public float EasingDelay
        {
            get { return easingDelay; }
            set { easingDelay = value; }
        }
        [ShowInInspector]
        [EnableIf("useEasing")]
        public float EasingInterval
        {
            get { return easingInterval; }
            set { easingInterval = value; }
        }

        public float ApplyValue
        {
            get
            {
                // Floors to a multiple of the step, including eased intermediate values: 7.4 with
                // step 2 gives floor(3.7)*2 = 6, and -1 gives floor(-0.5)*2 = -2.
                if (useValueStep && !Mathf.Approximately(valueStep, 0f))
                    return Mathf.Floor(applyValue / valueStep) * valueStep;
                return applyValue;
            }
        }
        #endregion

        #region Unity
        protected override void OnEnable()
        {
            base.OnEnable();

            // Re-shows the current value without easing, so enabling never starts an animation.
            DoApply(false);
        }

        protected override void OnDisable()
        {
            Smart.Cleanup(ref animChore);

            base.OnDisable();
        }
        #endregion

        /// <summary>
        /// Writes the fields directly, skipping setter clamping, so the whole change leads to a
        /// single Apply through OnRangeChanged.
        /// </summary>
        public override void SetValueAndRange(float value_, float valueMin_, float valueMax_)
        {
            valueMin = valueMin_;
            valueMax = valueMax_;
            value = value_;

            OnRangeChanged();
        }

        protected void Apply()
        {
            DoApply(useEasing);
        }

        protected void DoApply(bool withAnim)
        {
            // While inactive nothing is shown and prevValue stays as it was, so the next eased
            // change starts from the older target.
            if (!IsActive()) return;

            Smart.Cleanup(ref animChore);

            if (withAnim)
                animChore = Chore.Execute(AnimChore());
            else
                CallOnApply(value);

            prevValue = value;
        }

        protected virtual void OnRangeChanged()
        {
            Apply();
        }

        protected virtual void OnUseEasingChanged()
        {
            // Only acts while an animation is running: stops it and snaps to the target. Turning
            // easing on leaves the display unchanged until the next value change.
            if (animChore != null)
            {
                Smart.Cleanup(ref animChore);

                DoApply(false);
            }
        }

        private IEnumerator AnimChore()
        {
            // From and to are captured when the chore starts, so this run keeps its endpoints even
            // if the fields change later.
            float fromValue = prevValue;
            float toValue = value;
            var ease = Easing.Select(easingType);
            var clockType = Application.isPlaying ? easingClockType : ClockType.DateTime;

            var tt = TimeTracker.Create(easingDelay, clockType);
            // Delay phase: nothing is applied; the display keeps its last value until the delay
            // ends.
            while (!tt.IsIntervalOver)
                yield return WaitFor.Update();

            tt = TimeTracker.Create(easingInterval, clockType);
            while (!tt.IsIntervalOver)
            {
                // Mathf.Lerp clamps t to 0–1, so easing curves that overshoot stop at the
                // endpoints. With from 0, to 100 and a linear ease at rate 0.5, the meter shows
                // 50.
                float t = ease(tt.IntervalRate01);
                float applyValue = Mathf.Lerp(fromValue, toValue, t);

                CallOnApply(applyValue);

                yield return WaitFor.Update();
            }

            // The loop can end before the rate reaches 1, so the exact target is applied once more
            // here.
            CallOnApply(toValue);
        }

        private void CallOnApply(float value_)
        {
            // Stored before OnApply so the subclass reads this value through ApplyValue.
            applyValue = value_;

            OnApply();
        }
    }
}
