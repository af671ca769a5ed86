/*
 * A slider that moves two child sliders as a range with a left and a right handle. On pointer down
 * the child closest to the pressed value becomes the target and jumps there. While it is held, the
 * main slider's value is forwarded to that child. Update keeps the left value below the right one.
 * Releasing the pointer or calling Initialize clears the target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    public class DoubleSlider : Slider
    {
        public Slider leftSlider;
        public Slider rightSlider;
        private Slider target;

        public float LeftValue
        {
            get { return leftSlider.value; }
            set
            {
                leftSlider.value = value;
            }
        }
        public float RightValue
        {
            get { return rightSlider.value; }
            set
            {
                rightSlider.value = value;
            }
        }

        /// <summary>
        /// Both children take the main slider's range and lose their own input, so they move only
        /// through this class or through code.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            leftSlider.interactable = false;
            leftSlider.minValue = minValue;
            leftSlider.maxValue = maxValue;

            rightSlider.interactable = false;
            rightSlider.minValue = minValue;
            rightSlider.maxValue = maxValue;

            onValueChanged.AddListener(OnChangeValue);
            leftSlider.onValueChanged.AddListener(OnChangedLeftValue);
            rightSlider.onValueChanged.AddListener(OnChangedRightValue);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            // Example: left 20, right 60, press at 50 gives distances 30 and 10, so the right
            // child is chosen and moves to 50.
            float left = Mathf.Abs(leftSlider.value - value);
            float right = Mathf.Abs(rightSlider.value - value);

            if (left < right)
            {
                // The target is set before the child's value changes, so OnChangedLeftValue sees a
                // target and leaves it unchanged.
                target = leftSlider;
                leftSlider.value = value;
            }
            else if (right < left)
            {
                target = rightSlider;
                rightSlider.value = value;
            }
            else
            {
                // A tie happens when both handles share a value or the press is exactly midway.
                // Example: left 20, right 60, press at 40 ties at 20 each, and since 40 is above
                // 20 the right child is picked.
                if (value <= leftSlider.value)
                {
                    target = leftSlider;
                    leftSlider.value = value;
                }
                else
                {
                    target = rightSlider;
                    rightSlider.value = value;
                }
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            // With no target, main slider changes are no longer forwarded and Update stops
            // enforcing order.
            target = null;
        }

        private void Update()
        {
            // Only the held child is pushed back. Example: right at 60 and left dragged to 60 sets
            // left to 59; right dragged down onto left sets right to left plus 1.
            if (target == leftSlider)
            {
                if (leftSlider.value >= rightSlider.value)
                    leftSlider.value = rightSlider.value - 1f;
            }
            else if (target == rightSlider)
            {
                if (leftSlider.value >= rightSlider.value)
                    rightSlider.value = leftSlider.value + 1f;
            }
        }

        /// <summary>
        /// A value of -1 means leave that side unchanged, so -1 itself cannot be set here. The
        /// target is cleared last because the value setters fire the child listeners, which would
        /// otherwise make that child the target.
        /// </summary>
        public void Initialize(float leftValue = -1, float rightValue = -1)
        {
            if(leftValue != -1)
                LeftValue = leftValue;

            if (rightValue != -1)
                RightValue = rightValue;

            target = null;
        }

        private void OnChangeValue(float value)
        {
            if (target == null)
                return;

            target.value = value;
        }

        /// <summary>
        /// A left change with no target, such as one set from code, makes the left child the target
        /// until pointer up or Initialize.
        /// </summary>
        private void OnChangedLeftValue(float value)
        {
            if (target != null)
                return;

            target = leftSlider;
        }

        private void OnChangedRightValue(float value)
        {
            if (target != null)
                return;

            target = rightSlider;
        }
    }
}
