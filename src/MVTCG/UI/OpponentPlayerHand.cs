/*
 * Plain container of serialized layout, focus and ease settings for the opponent's hand, with no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace MVTCG.UI
{
    internal class OpponentPlayerHand : UIBehaviour
    {
        public float NoLibraryDuration;
        public Ease NoLibraryEase;

        public Vector3 CenterPosition;
        public float CardAngle;
        public float CardGap;
        public float CardScale;
        public float HandScale;

        public float DragLimit;

        public float FocusDuration;
        public float FocusRatio;
        public Ease FocusEase;

        public bool EditMode;
    }
}
