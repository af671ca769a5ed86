/*
 * Switches a UI element between configured visual states. Each Status first applies its immediate
 * property settings: active flag, color and interactable. It then builds its tweens, chaining
 * finite ones into one DOTween sequence and starting infinite-loop ones on their own. The hash
 * code of every started tween is registered with ActiveTweenPool and returned. The selector keeps
 * those codes so that each SetStatus call kills the previous status's tweens before applying the
 * next one. Awake applies the default index, and SetStatusByPreset looks a status up by a name
 * built from a preset.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    public partial class StatusSelector_old : UIBehaviour
    {
        /// <summary>
        /// Index into statusList that Awake applies; the inspector shows it read-only on the
        /// Default row.
        /// </summary>
        [SerializeField]
        [LabelText("Default")]
        [HorizontalGroup("Default", 0f, 0, 0, 0)]
        [DisplayAsString]
        [LabelWidth(0.1f)]
        private int defaultIndex;

        /// <summary>
        /// Shown as read-only text on its own Preview row in the inspector.
        /// </summary>
        [SerializeField]
        [LabelText("Preview")]
        [HorizontalGroup("Preview", 0f, 0, 0, 0)]
        [DisplayAsString]
        [LabelWidth(0.1f)]
        private int previewIndex;

        /// <summary>
        /// Shares the Default horizontal group with defaultIndex, so both values appear on one
        /// inspector row.
        /// </summary>
        [SerializeField]
        [HorizontalGroup("Default", 0f, 0, 0, 0)]
        [DisplayAsString]
        [LabelText("Default")]
        private string defaultName = "--";

        public string DefaultName => defaultName;
        public int DefaultIndex => defaultIndex;

        [Title("Status")]
        [SerializeField]
        [ListDrawerSettings(DraggableItems = false)]
        public List<Status> statusList;

        /// <summary>
        /// Codes returned by the last Status.Apply, used as keys into ActiveTweenPool so KillTween
        /// can stop those tweens; null until a status with tweeners has been applied.
        /// </summary>
        private List<int> prevHashCodeList;

        [Serializable]
        public class Status
        {
            [HorizontalGroup(0f, 0, 0, 0)]
            public string Name;

            [Indent(1)]
            [SerializeField]
            [LabelText("Property")]
            [ListDrawerSettings(HideAddButton = true, DraggableItems = false)]
            public List<Property> propertyList;

            [Indent(1)]
            [SerializeField]
            [LabelText("Tweener")]
            [ListDrawerSettings(HideAddButton = true, DraggableItems = true)]
            public List<TweenerProperty> tweenerList;

            /// <summary>
            /// Returns the pool keys of the tweens it started, or null when tweenerList is empty;
            /// KillTween treats null as nothing to kill.
            /// </summary>
            [HorizontalGroup(50F, 0, 0, 0)]
            [Button]
            public List<int> Apply()
            {
                foreach (var property in propertyList)
                {
                    property.Apply();
                }

                if (tweenerList.Count > 0)
                {
                    List<int> result = new List<int>();
                    var seq = DOTween.Sequence();

                    // List order matters: Append starts a tween after everything already in the
                    // sequence, while Join starts it with the previous appended tween. For A
                    // (append), B (join), C (append), A and B start together and C waits for the
                    // longer of the two.
                    foreach (var tweener in tweenerList)
                    {
                        var tw = tweener.Apply();

                        // An infinite-loop tween is kept out of the sequence, so it runs
                        // independently and is tracked under its own code.
                        if (tweener.IsInfiniteLoops())
                        {
                            tw.Play();
                            result.Add(tw.GetHashCode());
                            ActiveTweenPool.Instance.Add(tw.GetHashCode(), tw);
                        }
                        else if (tweener.Join)
                        {
                            seq.Join(tw);
                        }
                        else
                        {
                            seq.Append(tw);
                        }
                    }

                    // The sequence is started and registered even when every tweener looped
                    // infinitely, so the result always ends with one code for it.
                    seq.Play();
                    result.Add(seq.GetHashCode());
                    ActiveTweenPool.Instance.Add(seq.GetHashCode(), seq);
                    return result;
                }

                return null;
            }
        }

        [Serializable]
        public partial class Property
        {
            [SerializeField] private GameObject target;
            /// <summary>
            /// Used only when the target has a Graphic component.
            /// </summary>
            public Color Color = Color.white;
            [SerializeField]
            [HideLabel]
            [HorizontalGroup(20f, 5, 0, 0)]
            public bool use;

            [SerializeField]
            [LabelText("A")]
            [HorizontalGroup(30f, 0, 0, 0)]
            [EnableIf("use")]
            [LabelWidth(10f)]
            public bool active;

            /// <summary>
            /// Shown only when the target has a Selectable, because Apply writes it only in that
            /// case.
            /// </summary>
            [SerializeField]
            [LabelText("I")]
            [HorizontalGroup(30f, 0, 0, 0)]
            [EnableIf("use")]
            [ShowIf("UseInteractable", true)]
            [LabelWidth(10f)]
            public bool interactable;

            /// <summary>
            /// The active flag is always written; color and interactable are written only when the
            /// matching component exists on the target.
            /// </summary>
            public void Apply()
            {
                if (!use)
                    return;

                target.SetActive(active);

                if (UseColor())
                    target.GetComponent<Graphic>().color = Color;

                if (UseInteractable())
                    target.GetComponent<Selectable>().interactable = interactable;
            }

            public bool IsEqualTarget(GameObject target) => this.target == target;

            /// <summary>
            /// Also drives which fields Apply writes, not only inspector visibility.
            /// </summary>
            public bool UseColor() => target.GetComponent<Graphic>() != null;

            public bool UseInteractable() => target.GetComponent<Selectable>() != null;
        }

        [Serializable]
        public partial class TweenerProperty
        {
            [SerializeField] private GameObject target;
            /// <summary>
            /// Read only by the Color tween type.
            /// </summary>
            [SerializeField] private Color valueColor;
            [EnableIf("IsEnable")]
            [Indent(1)]
            [SerializeField]
            public bool Join;

            [EnableIf("IsEnable")]
            [Indent(1)]
            [SerializeField]
            public float duration;

            [EnableIf("IsEnable")]
            [Indent(1)]
            [SerializeField]
            public float delay;

            /// <summary>
            /// Values above 1 repeat that many times and negative values loop forever; 0 and 1 both
            /// play once, since IsLoops leaves the loop setting untouched.
            /// </summary>
            [SerializeField]
            [Indent(1)]
            [EnableIf("IsEnable")]
            public int loops;

            [SerializeField]
            [Indent(2)]
            [ShowIf("IsLoops")]
            public LoopType loopType;

            [SerializeField]
            [Indent(1)]
            [EnableIf("IsEnable")]
            public Ease ease;

            [SerializeField]
            [Indent(1)]
            [EnableIf("IsEnable")]
            public TweenType tweenType;

            /// <summary>
            /// Target value for Scale (uniform) and Alpha.
            /// </summary>
            [SerializeField]
            [EnableIf("IsEnable")]
            [Indent(1)]
            [ShowIf("IsFloat")]
            [LabelText("value")]
            public float valueFloat;

            /// <summary>
            /// Target for ScaleXYZ, Rotation (local Euler angles) and Move (local position).
            /// </summary>
            [SerializeField]
            [Indent(1)]
            [EnableIf("IsEnable")]
            [ShowIf("IsVector3")]
            [LabelText("value")]
            public Vector3 valueVector3;

            public enum TweenType
            {
                Alpha,
                Color,
                Rotation,
                Scale,
                ScaleXYZ,
                Move
            }

            /// <summary>
            /// Builds fresh parameters on every call so that ease, loops and delay from an earlier
            /// call do not carry over. Returns null when no target is set.
            /// </summary>
            public Tweener Apply()
            {
                var myTweenParam = new TweenParams(); //reset tweenparam

                if (!IsEnable())
                    return null;

                myTweenParam.SetEase(ease);

                // For example, loops = 3 sets three loops of loopType, while loops = 1 leaves the
                // default single play.
                if (IsLoops())
                {
                    myTweenParam.SetLoops(loops, loopType);
                }

                myTweenParam.SetDelay(delay);

                switch (tweenType)
                {
                    case TweenType.Scale:
                        return target.transform.DOScale(valueFloat, duration).SetAs(myTweenParam);
                    case TweenType.ScaleXYZ:
                        return target.transform.DOScale(valueVector3, duration).SetAs(myTweenParam);
                    case TweenType.Color:
                        return target.GetComponent<Graphic>().DOColor(valueColor, duration).SetAs(myTweenParam);
                    // Fades the target's Graphic if it has one, otherwise its CanvasGroup.
                    case TweenType.Alpha:
                        if (target.GetComponent<Graphic>())
                            return target.GetComponent<Graphic>().DOFade(valueFloat, duration)
                                .SetAs(myTweenParam);
                        return target.GetComponent<CanvasGroup>().DOFade(valueFloat, duration)
                            .SetAs(myTweenParam);
                    case TweenType.Rotation:
                        return target.transform.DOLocalRotate(valueVector3, duration).SetAs(myTweenParam);
                    case TweenType.Move:
                        return target.transform.DOLocalMove(valueVector3, duration, false).SetAs(myTweenParam);
                    default:
                        return null;
                }
            }

            private bool IsEnable() => this.target != null;

            /// <summary>
            /// IsFloat and IsVector3 decide which value field the inspector shows for the chosen
            /// tween type.
            /// </summary>
            private bool IsFloat() => tweenType == TweenType.Scale || tweenType == TweenType.Alpha;

            private bool IsVector3() =>
                tweenType == TweenType.ScaleXYZ || tweenType == TweenType.Rotation || tweenType == TweenType.Move;

            private bool IsColor() => tweenType == TweenType.Color;

            private bool IsLoops() => loops > 1 || loops < 0;

            public bool IsInfiniteLoops() => loops < 0;
        }

        /// <summary>
        /// Kills every tween recorded by the last SetStatus. The list itself is left as is and is
        /// replaced when the next status is applied.
        /// </summary>
        private void KillTween()
        {
            if (prevHashCodeList == null)
                return;

            foreach (var code in prevHashCodeList)
            {
                ActiveTweenPool.Instance.Kill(code);
            }
        }

        protected override void Awake()
        {
            SetStatus(defaultIndex);
        }

        /// <summary>
        /// Uses the first status whose Name matches. With no match, the old tweens are still killed
        /// but nothing new is applied.
        /// </summary>
        public void SetStatus(string name)
        {
            KillTween();
            var status = statusList.Find(x => x.Name == name);
            if (status != null)
                prevHashCodeList = status.Apply();
        }

        public void SetStatus(int index)
        {
            KillTween();

            if (statusList == null)
                return;

            // An empty list applies nothing, although the old tweens have already been killed.
            if (statusList.Count > 0)
                prevHashCodeList = statusList[index].Apply();
        }

        public void SetStatusByPreset(StatusPreset preset) => SetStatus($"@{preset}");

        public enum StatusPreset
        {
            Normal,
            Highlighted,
            Pressed,
            Disabled
        }
        
        
    }
}
