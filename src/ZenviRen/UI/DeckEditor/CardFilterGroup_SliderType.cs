using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;
using UnityEngine.Events;

namespace ZenviRen.UI.DeckEditor
{
    /// <summary>
    /// Toggles are driven by a two-handle slider: a toggle is on when its value is inside
    /// [LeftValue, RightValue), the right end excluded.
    /// </summary>
    public class CardFilterGroup_SliderType : CardFilterGroup
    {
        /// <summary>
        /// 숫자를 보여줄 헤더부분
        /// </summary>
        [SceneObject("./DoubleSlider")]
        DoubleSlider doubleSlider;

        Text sliderLeftValueText;
        Text sliderRightValueText;

        public FilterType filterType;

        /// <summary>
        /// 인덱스 -> 숫자
        /// </summary>
        public delegate int IndexToValue(int index);
        /// <summary>
        /// When unset, toggle index i maps to minValue + i.
        /// </summary>
        public IndexToValue OnIndexToValue;

        public override FilterType FilterType => filterType;

        protected override void Awake()
        {
            base.Awake();

            InitSlider();
        }

        /// <summary>
        /// 시작 시 슬라이더 핸들의 숫자 텍스트를 갱신한다.
        /// </summary>
        protected override void Start()
        {
            // Runs after Awake, so the text references from InitSlider are already set.
            UpdateLeftHandleNumberText((int)doubleSlider.LeftValue);
            UpdateRightHandleNumberText((int)doubleSlider.RightValue);
        }

        /// <summary>
        /// 초기화된 패널을 다시 열 때 처음 세팅 상황으로 되돌린다.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // 슬라이더도 초기화 해준다.
            doubleSlider.LeftValue = doubleSlider.minValue;
            doubleSlider.RightValue = doubleSlider.maxValue;
            // Handle values are reset before calling doubleSlider.Initialize.
            doubleSlider.Initialize(-1f, -1f);
        }

        public override int GetFilter()
        {
            int mask = 0;

            // 슬라이더 커버 범위를 비트 마스크로 변환
            for (int i = (int)doubleSlider.LeftValue; i < (int)doubleSlider.RightValue; i++)
            {
                // Bits are slider values, not toggle indices. Example: LeftValue 2 and RightValue
                // 5 give bits 2, 3 and 4, which is 28. Equal handles give 0.
                mask |= (1 << i);
            }

            return mask;
        }

        /// <summary>
        /// 비트 마스크에 맞게 슬라이더 범위를 설정한다.
        /// </summary>
        public override void SetFilter(int filter)
        {

            // Zero leaves the slider as it is, matching the base class.
            if (filter == 0)
                return;

            // Starting from the full range, a mask whose set bits run to maxValue keeps RightValue
            // at maxValue.
            doubleSlider.LeftValue = doubleSlider.minValue;
            doubleSlider.RightValue = doubleSlider.maxValue;

            // filter가 무슨 값이냐에 따라 좌우 핸들의 값을 맞춰준다.
            // 아직 왼쪽 핸들 값을 찾지 못했는지 여부
            bool isBefore = true;
            // Only the first run of set bits counts. Example: 28 gives LeftValue 2 and RightValue
            // 5, and a later run such as in 0b1011100 is dropped.
            for (int i = (int)doubleSlider.minValue; i <= (int)doubleSlider.maxValue; i++)
            {
                if (isBefore)
                {
                    // 처음 켜진 비트가 왼쪽 핸들 값
                    if ((filter & (1 << i)) > 0)
                    {
                        isBefore = false;
                        doubleSlider.LeftValue = i;
                    }
                }
                else
                {
                    // 그 다음 꺼진 비트가 오른쪽 핸들 값
                    if ((filter & (1 << i)) == 0)
                    {
                        doubleSlider.RightValue = i;
                        break;
                    }
                }
            }
        }

        private void InitSlider()
        {
            // 숫자 Text 컴포넌트 가져오기
            sliderLeftValueText = doubleSlider.leftSlider.GetComponentInChildren<Text>();
            sliderRightValueText = doubleSlider.rightSlider.GetComponentInChildren<Text>();

            // DoubleSlider의 delegate 리스닝
            // 슬라이더 값 변경 시 토글 갱신
            doubleSlider.leftSlider.onValueChanged.AddListener(UpdateToggle);
            // Both handles rebuild the toggles, so toggle isOn always follows the slider range.
            doubleSlider.rightSlider.onValueChanged.AddListener(UpdateToggle);

            // LeftSlider에 의한 delegate
            doubleSlider.leftSlider.onValueChanged.AddListener((value) =>
            {
                UpdateLeftHandleNumberText((int)value);
            });

            doubleSlider.rightSlider.onValueChanged.AddListener((value) =>
            {
                UpdateRightHandleNumberText((int)value);
            });


            // 사운드 제어를 위해 변경되는 값이 있을 때 drag로 사운드 출력
            // left slider
            doubleSlider.leftSlider.onValueChanged.AddListener((value) =>
            {
                if (MuteSound == false)
                    SoundModule.PlayUISound(UISound.Drag, doubleSlider.leftSlider.gameObject);
            });

            // right slider
            doubleSlider.rightSlider.onValueChanged.AddListener((value) =>
            {
                if (MuteSound == false)
                    SoundModule.PlayUISound(UISound.Drag, doubleSlider.leftSlider.gameObject);
            });

            // 토글 사운드는 자동으로 되지 않도록 설정
            foreach (var toggle in toggleList)
            {
                // Runs after base.Awake added the listener, so the slider's drag sound is heard
                // instead of a toggle sound for each toggle it flips.
                toggle.onValueChanged.RemoveListener(PlaySingleToggleSound);
            }
        }

        private void UpdateToggle(float value_)
        {
            // 모든 토글을 off 시킨다
            toggleList.ForEach(toggle =>
            {
                // Clearing every toggle first means one outside the new range never stays on.
                toggle.isOn = false;
            });

            // 왼쪽 오른쪽 핸들 범위에 포함되는 토글만 on 시킨다
            for (int i = 0; i < toggleList.Count; i++)
            {
                int value = ToggleIndexToValue(i);

                // Same half-open range as GetFilter, so the toggles and the mask agree when toggle
                // values match slider values.
                if (doubleSlider.LeftValue <= value && value < doubleSlider.RightValue)
                {
                    toggleList[i].isOn = true;
                }
            }
        }

        private void UpdateLeftHandleNumberText(int value)
        {
            if (sliderLeftValueText == null)
                return;

            // The null checks let a handle with no Text child still move.
            sliderLeftValueText.CheckDefaultFont().text = value.ToString();
        }

        private void UpdateRightHandleNumberText(int value)
        {
            if (sliderRightValueText == null)
                return;

            sliderRightValueText.CheckDefaultFont().text = value.ToString();
        }

        /// <summary>
        /// 인덱스가 직접적으로 숫자가 되지 못할 경우 오프셋을 더할 수 있다.
        /// </summary>
        private int ToggleIndexToValue(int index)
        {
            // delegate가 존재한다면
            if (OnIndexToValue != null)
            {
                return OnIndexToValue(index);
            }

            return index + (int)doubleSlider.minValue;
        }
    }
}
