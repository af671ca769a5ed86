using UnityEngine;

namespace ZenviRen.Cutscene
{
    public partial class ArrowUI
    {
        // 화살표를 그리는 캔버스
        private Canvas arrowCanvas;
        // 타격 화살표
        private RectTransform targetingArrow;
        // Shows minus hides; the arrow stays up while it is above zero.
        private int arrowCount;
    }
}
