using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZenviRen.Cutscene;

namespace ZenviRen
{
    internal partial class TutorialBehaviour
    {
        // Scene parts of the tutorial canvas, set in the prefab.
        [SerializeField] private GameObject spotlightObj;
        [SerializeField] private Spotlight spotlight;
        [SerializeField] private GameObject containerObj;
        /// <summary>
        /// Holds the highlighted objects while they are moved out of their layout.
        /// </summary>
        [SerializeField] private Transform containerRoot;
        [SerializeField] private GameObject messageBackgroundObj;
        [SerializeField] private GameObject guideMessageObj;
        [SerializeField] private RectTransform guideMessageRoot;
        [SerializeField] private Text guideMessage;
        [SerializeField] private GameObject messageSkipObj;
        [SerializeField] private Button messageSkip;
        [SerializeField] private GameObject inputBlockObj;
        [SerializeField] private Button inputBlock;
        [SerializeField] private GameObject upperInputBlockObj;
        [SerializeField] private Button upperInputBlock;
        [SerializeField] private Button debugButton;

        private Canvas uiTutorialCanvas;
        private Tween messageTween;
        private UnityAction waitClick;
        private UnityAction skipMessage;
        private System.Action updatePosition;

        // The highlighted object (moved under containerRoot) and the clone left in its place.
        private string targetObject;
        private GameObject originalObject;
        private GameObject copiedObject;
        private string additionalTargetObject;
        private GameObject additionalOriginalObject;
        private GameObject additionalCopiedObject;
        /// <summary>
        /// The highlighted object's own Canvas.overrideSorting, restored by ResetObjects; null when
        /// it has no Canvas.
        /// </summary>
        private bool? originalOverrideSorting;
        private Dictionary<RaycastTarget, bool> raycastTargetOriginalStatus;

        // Wait conditions checked every frame by Update.
        private GameObject waitActive;
        private GameObject waitInactive;
        private GameObject waitForDelete;
        private bool isWaitForDelete;
    }
}
