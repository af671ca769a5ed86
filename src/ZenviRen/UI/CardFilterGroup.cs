using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>
    /// 토글기반의 카드 필터 그룹
    /// 토글이 all On/off가 되었을 때
    /// </summary>
    public abstract class CardFilterGroup : MVUIPartBehaviour
    {
        /// <summary>
        /// Toggles are collected in child order, so list position i is bit i in GetFilter and
        /// SetFilter.
        /// </summary>
        protected List<Toggle> toggleList;
        [SerializeField]
        protected bool allOffToOn;
        [SerializeField]
        protected bool disallowAllOff;
        public bool MuteSound;
        public abstract FilterType FilterType { get; }

        /// <summary>
        /// 전부 다 켜져있는가?
        /// </summary>
        public virtual bool IsAllOn
        {
            get
            {
                // An empty list counts as all on.
                foreach (var toggle in toggleList)
                {
                    if (toggle.isOn == false)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// 토글 생성하고 리스트에 넣음
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            CreateToggles();

            // 생성된 모든 토글을 순회하여 리스너 delegate 등록
            toggleList = new List<Toggle>(GetComponentsInChildren<Toggle>(true));
            // Collected after CreateToggles so toggles built there get the same listeners;
            // inactive children are included.
            toggleList.ForEach(toggle =>
            {
                // 단일 토글 클릭 시 사운드
                toggle.onValueChanged.AddListener(PlaySingleToggleSound);
                // Read once here, so changing allOffToOn later never adds the listener, though the
                // early return in AllOffToOn still applies.
                if (allOffToOn)
                    toggle.onValueChanged.AddListener(AllOffToOn);

                // '모두 해제' 허용: default false, 한 개의 토글만 클릭 불가능
                toggle.onValueChanged.AddListener(DisallowAllOff);
            });
        }


        /// <summary>
        /// 토글 생성
        /// </summary>
        protected virtual void CreateToggles()
        {
            // No Implements
        }

        /// <summary>
        /// 필터 상세창을 클릭되었을 때 모두 눌린 상태로 초기화 한다.
        /// </summary>
        public virtual void Initialize()
        {
            toggleList.ForEach(toggle => { toggle.isOn = true; });
        }

        /// <summary>
        /// 필터 비트마스크를 리턴
        /// </summary>
        /// <returns></returns>
        public virtual int GetFilter()
        {
            // Example: three toggles with only the first and third on give 1 + 4 = 5. A
            // thirty-second toggle would land on the sign bit.
            int filter = 0;

            for (int i = 0; i < toggleList.Count; ++i)
            {
                if (toggleList[i].isOn)
                    filter |= 1 << i;
            }

            return filter;
        }

        public virtual void SetFilter(int filter)
        {
            // Zero means no change rather than all off, so every toggle keeps its current state.
            if (filter == 0)
                return;


            for (int i = 0; i < toggleList.Count; ++i)
            {
                // Bits past toggleList.Count are ignored.
                toggleList[i].isOn = (filter & (1 << i)) > 0;
            }
        }

        /// <summary>
        /// 열려있는 토글이 하나도 없을 경우 모두 다시 켜준다.
        /// </summary>
        private void AllOffToOn(bool isOn)
        {
            if (allOffToOn == false)
                return;

            int offCount = 0;
            toggleList.ForEach(toggle =>
            {
                if (toggle.isOn == false)
                    offCount++;
            });

            // 모든 토글이 OFF이면 전부 켜줌
            if (offCount == toggleList.Count)
                StartCoroutine(ToggleAllOn());
        }

        /// <summary>
        /// '모두 해제' 허용: default false, 한 개의 토글만 클릭 불가능
        /// </summary>
        private void DisallowAllOff(bool isOn)
        {
            if (!disallowAllOff)
                return;

            // ON 된 토글이 1개 -> 해당 토글을 interactable 제어
            int onCount = 0;
            // Every toggle is first made interactable again, so a toggle that was locked
            // earlier is freed once a second one turns on or it is turned off.
            Toggle onToggle = null;
            toggleList.ForEach(toggle =>
            {
                toggle.interactable = true;
                if (toggle.isOn)
                {
                    onCount++;
                    onToggle = toggle;
                }
            });

            // With one toggle left on it cannot be clicked off, and with none on nothing is
            // locked.
            if (onCount == 1)
            {
                onToggle.interactable = false;
            }
        }

        /// <summary>
        /// 한 프레임 뒤 토글 전부 켬
        /// </summary>
        /// <returns></returns>
        private IEnumerator ToggleAllOn()
        {
            yield return null;

            if (toggleList.Exists(toggle => toggle.isOn))
                yield break;

            // Muted while every toggle turns back on, so one toggle sound does not play per
            // toggle.
            MuteSound = true;
            toggleList.ForEach(toggle => toggle.isOn = true);
            MuteSound = false;
        }

        /// <summary>
        /// 단일 토글에 대한 사운드 출력
        /// </summary>
        protected void PlaySingleToggleSound(bool isOn)
        {
            if (MuteSound)
                return;

            Sound.SoundModule.PlayToggleSound(isOn);
        }
    }
}
