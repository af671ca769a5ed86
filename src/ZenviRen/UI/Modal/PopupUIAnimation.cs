/*
 * Animates a set of RectTransforms so they scale in and scale out one after another. Show takes
 * the targets that are active on its first call, caches them, and joins one delayed scale tween
 * per target into a single Sequence. Hide reuses that cached list to scale each target to
 * hideScaleTo and then deactivate it. Both methods first kill the sequence registered in
 * ActiveTweenPool under this component's hash code and then register their own, so only one of
 * Show or Hide runs at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using Sirenix.OdinInspector;
using Melvezo;
using ZenviRen.Localization;
using ZenviRen.UI.Modal;

namespace ZenviRen.UI.Modal
{
	public class PopupUIAnimation : UIBehaviour
	{
		[DisplayAsString]
		[BoxGroup("Show")]
		private readonly float showDuration;
		[DisplayAsString]
		[BoxGroup("Show")]
		private readonly float showIntervalDelay;
		[DisplayAsString]
		[BoxGroup("Show")]
		private readonly Vector3 showScaleFrom;
		[DisplayAsString]
		[BoxGroup("Show")]
		private readonly Ease showEase;
		[DisplayAsString]
		[BoxGroup("Hide")]
		private readonly float hideDuration;
		[DisplayAsString]
		[BoxGroup("Hide")]
		private readonly float hideIntervalDelay;
		[DisplayAsString]
		[BoxGroup("Hide")]
		private readonly Vector3 hideScaleTo;
		[DisplayAsString]
		[BoxGroup("Hide")]
		private readonly Ease hideEase;
		[ListDrawerSettings(HideAddButton = true)]
		[SerializeField]
		private List<RectTransform> targetList;
		private List<RectTransform> showList;
		private Dictionary<RectTransform, Vector3> defaultPositionByTarget = new Dictionary<RectTransform, Vector3>();
		protected override void Awake()
		{
			base.Awake();
			// Dictionary.Add throws if the same RectTransform appears twice in targetList.
			targetList.ForEach(x => defaultPositionByTarget.Add(x, x.localPosition));
		}

		[Button(ButtonSizes.Large)]
		[DisableInEditorMode]
		[ButtonGroup("button")]
		public Tween Show()
		{
			ActiveTweenPool.Instance.Kill(GetHashCode(), false);

			// The list is built only once, so targets that are activated or deactivated after the
			// first Show are not picked up later.
			if (showList == null)
			{
				showList = new List<RectTransform>();
				foreach (RectTransform target in targetList)
				{
					if (!target.GetActiveSelf())
					{
						continue;
					}
					showList.Add(target);
				}
			}

			if (showList.Count <= 0)
			{
				return null;
			}

			Sequence sequence = DOTween.Sequence();
			for (int i = 0; i < showList.Count; i++)
			{
				var target = showList[i];
				target.localScale = showScaleFrom;
				target.SetActive(false);
				var scaleTween = target.DOScale(Vector3.one, showDuration)
									   .SetEase(showEase)
									   .SetDelay(i * showIntervalDelay);
				// The target stays inactive at its start scale until its delay has elapsed.
				scaleTween.OnStart(() => target.SetActive(true));
				sequence.Join(scaleTween);
			}
			sequence.Play();
			ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
			return sequence;
		}

		[Button(ButtonSizes.Large)]
		[DisableInEditorMode]
		[ButtonGroup("button")]
		public Tween Hide()
		{
			ActiveTweenPool.Instance.Kill(GetHashCode(), false);

			// Null is returned when Show never built a list or found no active targets.
			if (showList == null || showList.Count <= 0)
			{
				return null;
			}

			Sequence sequence = DOTween.Sequence();
			for (int i = showList.Count - 1; i >= 0; i--)
			{
				var target = showList[i];
				var scaleTween = target.DOScale(hideScaleTo, hideDuration)
									   .SetEase(hideEase)
									   .SetDelay(i * hideIntervalDelay);
				// The target is deactivated only after its shrink finishes, so it stays visible
				// while it scales down.
				scaleTween.OnComplete(() => target.SetActive(false));
				sequence.Join(scaleTween);
			}
			sequence.Play();
			ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
			return sequence;
		}
	}
}
