/*
 * Describes UI animation states as lists of per-object tween settings and plays them with DOTween.
 * Each TweenProperty turns its settings into one tweener for a chosen property: alpha, color,
 * position, rotation, scale or a shake. Outside play mode it instead writes the end value directly
 * and, except for shakes, returns null. TweenState.Apply chains the properties into one Sequence
 * by append or join and runs infinitely looping ones separately. It returns every tween it
 * creates, so callers can hold them.
 */
using Melvezo;
using DG.Tweening;
using IxmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.StateSelector
{
    [Serializable]
    partial class TweenProperty
    {
        /// <summary>
        /// Target object; GetTweener reads the CanvasGroup, Graphic or transform from it on every
        /// call.
        /// </summary>
        public GameObject GameObject;
        public Color ValueColor;
        public SeqType SeqType;
        public TweenType TweenType;

        public float Duration;
        public Ease Ease;
        public float Delay;
        /// <summary>
        /// A negative value makes TweenState.Apply keep this property's tween out of the sequence.
        /// </summary>
        public int Loops;
        public LoopType LoopType;

        public float ValueFloat;
        public Vector3 ValueVector3;

        public Tweener GetTweener()
        {
            float duration;

            // A zero or negative Duration becomes 0.001 s, so Duration 0 gives a tween that
            // completes after about one millisecond.
            if (Duration <= 0f)
            {
                duration = 0.001f;
            }
            else
            {
                duration = Duration;
            }

            // Ease, delay and loops are gathered in one TweenParams and copied with SetAs onto
            // whichever tweener the switch creates.
            var param = new TweenParams();
            param.SetEase(Ease);
            param.SetDelay(Delay);
            param.SetLoops(Loops, LoopType);
            
            switch (TweenType)
            {
                case TweenType.Alpha:
                // A CanvasGroup is preferred over a Graphic; if the object has neither, nothing
                // happens and null is returned.
                if (GameObject.GetComponent<CanvasGroup>())
                {
                    // In play mode the tween is returned; in edit mode the end value is written at
                    // once and the case falls through to return null.
                    if (Application.isPlaying)
                    {
                        return GameObject.GetComponent<CanvasGroup>().DOFade(ValueFloat, duration).SetAs(param);
                    }
                    else
                    {
                        GameObject.GetComponent<CanvasGroup>().alpha = ValueFloat;
                    }
                }
                else if(GameObject.GetComponent<Graphic>())
                {
                    if (Application.isPlaying)
                    {
                        return GameObject.GetComponent<Graphic>().DOFade(ValueFloat, duration).SetAs(param);
                    }
                    else
                    {
                        // Only alpha is replaced; the RGB of the current color is kept.
                        GameObject.GetComponent<Graphic>().color = GameObject.GetComponent<Graphic>().color.OverrideAlpha(ValueFloat);
                    }
                }
                break;
                
                case TweenType.Color:

                if (Application.isPlaying)
                {
                    return GameObject.GetComponent<Graphic>().DOColor(ValueColor, duration).SetAs(param);
                }
                else
                {
                    GameObject.GetComponent<Graphic>().color = ValueColor;
                }
                break;

                case TweenType.Move:
                if (Application.isPlaying)
                {
                    return GameObject.transform.DOLocalMove(ValueVector3, duration).SetAs(param);
                }
                else
                {
                    GameObject.transform.localPosition = ValueVector3;
                }
                break;

                case TweenType.Rotation:

                if (Application.isPlaying)
                {
                    return GameObject.transform.DOLocalRotate(ValueVector3, duration).SetAs(param);
                }
                else
                {
                    // Edit mode builds the rotation from Euler angles, the same form DOLocalRotate
                    // takes.
                    GameObject.transform.localRotation = Quaternion.Euler(ValueVector3);
                }
                break;

                case TweenType.Scale:

                if (Application.isPlaying)
                {
                    return GameObject.transform.DOScale(ValueVector3, duration).SetAs(param);
                }
                else
                {
                    GameObject.transform.localScale = ValueVector3;
                }
                break;

                case TweenType.ScaleX:

                if (Application.isPlaying)
                {
                    return GameObject.transform.DOScaleX(ValueFloat, duration).SetAs(param);
                }
                else
                {
                    var scale = GameObject.transform.localScale;
                    scale.x = ValueFloat;
                    GameObject.transform.localScale = scale;
                }
                break;

                case TweenType.ScaleY:

                if (Application.isPlaying)
                {
                    return GameObject.transform.DOScaleY(ValueFloat, duration).SetAs(param);
                }
                else
                {
                    GameObject.transform.SetLocalScaleY(ValueFloat);
                }
                break;

                case TweenType.MoveX:
                if (Application.isPlaying)
                {
                    return GameObject.transform.DOLocalMoveX(ValueFloat, duration).SetAs(param);
                }
                else
                {
                    GameObject.transform.SetLocalPositionX(ValueFloat);
                }
                break;

                case TweenType.MoveY:
                if (Application.isPlaying)
                {
                    return GameObject.transform.DOLocalMoveY(ValueFloat, duration).SetAs(param);
                }
                else
                {
                    GameObject.transform.SetLocalPositionY(ValueFloat);
                }
                break;

                case TweenType.ShakePosition:
                // Shake types ignore play mode and always build a tweener. ValueVector3 is the
                // shake strength, with vibrato 10, randomness 90, snapping off and fade-out on.
                return GameObject.transform.DOShakePosition(duration, ValueVector3, 10, 90f, false, true).SetAs(param);

                case TweenType.ShakeScale:
                return GameObject.transform.DOShakeScale(duration, ValueVector3, 10, 90f).SetAs(param);
            }

            // Reached by edit-mode writes, by Alpha without a CanvasGroup or Graphic, and by any
            // TweenType not listed above.
            return null;
        }

        public TweenProperty Clone()
        {
            // Shallow copy: the clone shares the same GameObject reference, while the value-type
            // settings are copied.
            return (TweenProperty)MemberwiseClone();
        }
    }

    /// <summary>
    /// This class fully represents the animation state of the button.
    /// </summary>
    [Serializable]
    class TweenState
    {
        public string Name;
        public List<TweenProperty> TweenPropertyList = new List<TweenProperty>();

        public List<Tween> Apply()
        {
            var list = new List<Tween>();
            // The sequence is always the first item of the returned list, followed by any looping
            // tweens.
            var seq = DOTween.Sequence();
            list.Add(seq);

            TweenPropertyList.ForEach(x =>
            {
                if (x.GameObject == null)
                {
                    return;
                }

                // A negative loop count means infinite looping in DOTween, which tweens nested in
                // a Sequence can't use. So this tweener is created paused, kept outside the
                // sequence and started by a callback placed at the sequence's current end.
                if (x.Loops < 0)
                {
                    var tw = x.GetTweener();
                    tw.Pause();
                    list.Add(tw);
                    seq.AppendCallbackFix(() => { tw.Play(); });
                    return;
                }

                // Append starts the tween after everything before it, and Join runs it alongside
                // the last appended one. For example, A Append, B Join, C Append plays A and B
                // together, then C.
                switch (x.SeqType)
                {
                    case SeqType.Append:
                    seq.Append(x.GetTweener());
                    break;

                    case SeqType.Join:
                    seq.Join(x.GetTweener());
                    break;

                    default:
                    // Any SeqType other than Append or Join aborts Apply with an exception.
                    throw new ArgumentOutOfRangeException();
                }
            });

            // Entries whose target is missing or destroyed are removed from the serialized list
            // itself, so the pruning lasts beyond this call.
            TweenPropertyList.RemoveAll(x => x.GameObject == null);

            seq.Play();
            return list;
        }
    }
}
