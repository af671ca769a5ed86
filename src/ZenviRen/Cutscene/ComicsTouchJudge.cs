using DG.Tweening;
using Melvezo;
using UnityEngine;
using IxmeZa;
using ZenviRen.Data;
using static ZenviRen.Presentation.Transition;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// 일부 컷신 구성 요소가 자신의 반응 정도를 판단할때 사용하는 기준을 활성화시킬 펜딩 여부
    /// 정확히 말해 사용자가 핸드폰 화면 위를 손가락으로 누른 영역을 끌면서 판정이 있고
    /// 그 판정 결과의 정도와 일치하는 기준을 적용합니다.
    /// </summary>
    class ComicsTouchJudge
    {
        /// <summary>
        /// 펜드래그 판정 시간을 측정에 사용하는 시간 추적자
        /// </summary>
        TimeTracker touchTimeTracker;

        /// <summary>
        /// 터치 중인지 여부
        /// </summary>
        bool isTouched;

        /// <summary>
        /// 마지막 터치의 유지 시간
        /// 터치를 해제할 때 마다 갱신됩니다
        /// </summary>
        float touchDuration;

        /// <summary>
        /// 터치의 유지 시간이 이 값보다 길지 않으면 터치가 짧은거로 간주합니다
        /// </summary>
        float judgeAsSlightTouchDuration;

        /// <summary>
        /// 펜 터치 시작시 적용
        /// </summary>
        public void RecordTouch(Vector2 touchPosition)
        {
            // The clock restarts on every press, so a release measures only the time since the
            // latest press.
            ResetTimeTracker();

            isTouched = true;
        }

        /// <summary>
        /// 펜 드래그시 적용
        /// </summary>
        public void RecordTouchTracking(Vector2 touchPosition)
        {
        }

        /// <summary>
        /// 펜 터치 해제시 적용
        /// </summary>
        public void RecordTouchRelease(Vector2 touchPosition)
        {
            // Only a release that follows a recorded press updates the duration; a stray release
            // leaves the previous value in place.
            if (isTouched)
            {
                touchDuration = touchTimeTracker.ElapsedTime;
                ResetTimeTracker();
            }

            isTouched = false;
        }

        void ResetTimeTracker() => touchTimeTracker.Reset();

        /// <summary>
        /// Strict comparison: a touch lasting exactly the threshold counts as not slight. Before
        /// any release the duration is zero, so this is true whenever the threshold is positive.
        /// </summary>
        public bool IsTouchedSlightly() => touchDuration < judgeAsSlightTouchDuration;

    }
}
