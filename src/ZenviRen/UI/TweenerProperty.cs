/*
 * Describes one DOTween animation configured in the inspector and builds it when asked. Apply
 * turns the stored ease, delay, loop count and loop type into TweenParams, picks the kind of tween
 * from tweenType, and reads whichever value field that kind uses: valueFloat, valueVector3 or
 * valueColor. With no target set it builds nothing and returns null.
 */
using System.Runtime.CompilerServices;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	[System.Serializable]
	internal partial class TweenerProperty
	{
		[SerializeField] private GameObject target;
		/// <summary>
		/// Used only by the Color tween.
		/// </summary>
		[SerializeField] private Color valueColor;
		private enum TweenType
		{
			Alpha = 0,
			Color = 1,
			Move = 2,
			Rotation = 3,
			Scale = 4,
			ScaleXYZ = 5,
			ShakeScale = 6,
			ShakePosition = 7,
			MoveX = 8,
			MoveY = 9
		}

		[EnableIf("IsEnable")]
		[Indent(1)]
		[SerializeField]
		public bool Join;

		[EnableIf("IsEnable")]
		[Indent(1)]
		[SerializeField]
		private float duration;

		[Indent(1)]
		[SerializeField]
		[EnableIf("IsEnable")]
		private float delay;

		[EnableIf("IsEnable")]
		[SerializeField]
		[Indent(1)]
		private int loops;

		[ShowIf("IsLoops", true)]
		[SerializeField]
		[Indent(2)]
		private LoopType loopType;

		[EnableIf("IsEnable")]
		[Indent(1)]
		[SerializeField]
		private Ease ease;

		[SerializeField]
		[Indent(1)]
		[EnableIf("IsEnable")]
		private TweenType tweenType;

		[EnableIf("IsEnable")]
		[Indent(1)]
		[LabelText("value")]
		[ShowIf("IsFloat", true)]
		[SerializeField]
		private float valueFloat;

		[Indent(1)]
		[SerializeField]
		[EnableIf("IsEnable")]
		[LabelText("value")]
		[ShowIf("IsVector3", true)]
		private Vector3 valueVector3;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Tweener Apply()
		{
			// A missing target means the property is switched off; the inspector fields are
			// disabled through the same check.
			if (!IsEnable())
			{
				return null;
			}
			// The same ease, delay and loops are copied onto every tween kind through SetAs.
			TweenParams tweenParams = new TweenParams();
			tweenParams.SetEase(ease);
			tweenParams.SetDelay(delay);
			tweenParams.SetLoops(loops, loopType);
			switch (tweenType)
			{
			case TweenType.Alpha:
				// Fades the target's Graphic when it has one, otherwise its CanvasGroup.
				if ((bool)target.GetComponent<Graphic>())
				{
					return target.GetComponent<Graphic>().DOFade(valueFloat, duration).SetAs(tweenParams);
				}
				return target.GetComponent<CanvasGroup>().DOFade(valueFloat, duration).SetAs(tweenParams);
			case TweenType.Scale:
				return target.transform.DOScale(valueFloat, duration).SetAs(tweenParams);
			case TweenType.ScaleXYZ:
				return target.transform.DOScale(valueVector3, duration).SetAs(tweenParams);
			case TweenType.Color:
				return target.GetComponent<Graphic>().DOColor(valueColor, duration).SetAs(tweenParams);
			case TweenType.Rotation:
				// Rotation and movement act in local space, relative to the target's parent.
				return target.transform.DOLocalRotate(valueVector3, duration).SetAs(tweenParams);
			case TweenType.Move:
				return target.transform.DOLocalMove(valueVector3, duration).SetAs(tweenParams);
			case TweenType.MoveX:
				return target.transform.DOLocalMoveX(valueFloat, duration).SetAs(tweenParams);
			case TweenType.MoveY:
				return target.transform.DOLocalMoveY(valueFloat, duration).SetAs(tweenParams);
			case TweenType.ShakePosition:
				// A duration of zero or less becomes 0.01 seconds, so duration 0 still gives a
				// brief shake; 10 is the vibrato, 90 the randomness in degrees, no snapping, and
				// the shake fades out.
				return target.transform.DOShakePosition((!(duration > 0f)) ? 0.01f : duration, valueVector3, 10, 90f, false, true).SetAs(tweenParams);
			case TweenType.ShakeScale:
				return target.transform.DOShakeScale((!(duration > 0f)) ? 0.01f : duration, valueVector3).SetAs(tweenParams);
			default:
				// An unrecognized tweenType builds no tween.
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsInfiniteLoops()
		{
			return loops < 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsEnable()
		{
			return target != null;
		}
	}
}
