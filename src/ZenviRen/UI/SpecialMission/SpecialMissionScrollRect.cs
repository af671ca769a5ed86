/*
 * Turns a Unity ScrollRect into a horizontal pager whose pages are children of content, each
 * scrollWidth wide. AddPage raises the page count, and MovePage clamps an index into 1..count,
 * tweens or snaps content to that page, stores the index in PlayerPrefs and raises onIndexChanged.
 * Drag callbacks kill any running tween and sample horizontal speed, which Update decays, and
 * OnEndDrag picks the next, previous or same page from drag distance and speed. Init sets the page
 * width and onIndexChanged needs a listener object before any page move.
 */
using ZenviRen.Sound;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
    class SpecialMissionScrollRect : ScrollRect
    {
        /// <summary>
        /// 페이지 변경 이벤트 (int는 현재 페이지 인덱스)
        /// </summary>
        public ScrollRectIntEvent onIndexChanged
        {
            get
            {
                return _onIndexChanged;
            }
            set
            {
                _onIndexChanged = value;
            }
        }

        private ScrollRectIntEvent _onIndexChanged;

        private int maxPageIndex;
        private int minPageIndex = 1;
        private Tweener scrollTween;
        private int curPageIndex;
        private float curPositionX;
        private float prevPositionX;
        private float velocityX;
        private float scrollWidth;

        /// <summary>
        /// 최대 페이지 인덱스
        /// </summary>
        public int MaxPageIndex
        {
            get { return maxPageIndex; }
        }

        /// <summary>
        /// 최소 페이지 인덱스
        /// </summary>
        public int MinPageIndex
        {
            get { return minPageIndex; }
        }

        /// <summary>
        /// Scroll 애니메이션 중복시 컨트롤 하기 위한 트윈
        /// </summary>
        public Tweener ScrollTween
        {
            get { return scrollTween; }
            set { scrollTween = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Inertia is off so the built-in scroll never coasts after release; OnEndDrag snaps to
            // a page instead.
            movementType = MovementType.Elastic;
            inertia = false;
        }

        public void Init(float scrollWidth = 720f)
        {
            this.scrollWidth = scrollWidth;
        }

        private void Update()
        {
            // Speeds at or below 20 units per second are zeroed; above that they shrink by
            // decelerationRate raised to the unscaled frame time, so time scale has no effect.
            if (Mathf.Abs(velocityX) > 20f)
            {
                float deltaTime = Time.unscaledDeltaTime;
                velocityX *= Mathf.Pow(decelerationRate, deltaTime);
            }
            else if (velocityX != 0f)
            {
                velocityX = 0f;
            }
        }

        public void AddPage(GameObject page)
        {
            page.transform.SetParent(content, false);
            maxPageIndex++;
            // Each added page sends the view back to the start of the content.
            horizontalNormalizedPosition = 0f;
        }

        public void MovePrev()
        {
            SoundModule.PlayUISound(UISound.Click);

            MovePage(curPageIndex - 1);
        }

        public void MoveNext()
        {
            SoundModule.PlayUISound(UISound.Click);

            MovePage(curPageIndex + 1);
        }

        public void MovePage(int index, float durationSec = 0.5f)
        {
            // The requested index is saved before clamping, so an out-of-range value is stored as
            // given.
            PlayerPrefs.SetInt("SpecialMission_PreviousPageIndex", index);

            // The upper bound grows by one per AddPage call; the lower bound is the first page, 1.
            curPageIndex = Mathf.Clamp(index, minPageIndex, MaxPageIndex);
            // Centre of the page, negated: with width 720, page 1 gives -360 and page 3 gives
            // -(2*720+360) = -1800.
            curPositionX = ((curPageIndex - 1) * scrollWidth + scrollWidth * 0.5f) * -1f;

            if (durationSec > 0f)
            {
                // The tween is kept so drags and StopMovement can kill it when they take over.
                ScrollTween = content.DOLocalMoveX(curPositionX, durationSec).SetEase(Ease.OutExpo);
            }
            else
            {
                var pos = content.localPosition;
                pos.x = curPositionX;
                content.localPosition = pos;
            }

            _onIndexChanged.Invoke(curPageIndex);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);

            StopTweener();
            // Speed is the change in anchored x since the previous drag frame divided by unscaled
            // frame time.
            velocityX = (content.anchoredPosition.x - prevPositionX) / Time.unscaledDeltaTime;

            prevPositionX = content.anchoredPosition.x;
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);

            StopTweener();
            velocityX = 0f;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);

            StopTweener();

            // Positive means content sits left of the current page: at -360 dragged to -500 the
            // offset is 140, over 100, so the next page opens.
            float screenOffset = curPositionX - content.localPosition.x;
            if (Mathf.Abs(screenOffset) > 100f)
            {
                if (screenOffset > 0f) MovePage(curPageIndex + 1);
                else MovePage(curPageIndex - 1);
            }
            else
            {
                // A short drag can still turn the page by a fast flick; moving right (positive
                // speed) goes back a page.
                if (Mathf.Abs(velocityX) > 200f)
                {
                    if (velocityX > 0f) MovePage(curPageIndex - 1);
                    else MovePage(curPageIndex + 1);
                }
                else
                {
                    // Too short and too slow, so content returns to the same page in a quicker 0.2
                    // second tween.
                    MovePage(curPageIndex, 0.2f);
                }
            }

            velocityX = 0f;
        }

        public override void StopMovement()
        {
            base.StopMovement();

            StopTweener();
            velocityX = 0f;
        }

        void StopTweener()
        {
            if (ScrollTween != null) ScrollTween.Kill();
        }

        #region 이벤트 클래스

        /// <summary>
        /// 페이지 변경 이벤트 (int는 현재 페이지 인덱스)
        /// </summary>
        [Serializable]
        public class ScrollRectIntEvent : UnityEvent<int>
        {

        }

        #endregion
    }
}
