/*
 * Drives an animated health bar made of a front fill, a trailing back fill, a glow marker on the
 * front edge, a number label and floating change numbers. SetValue and SetMaxTween each stop the
 * previous animation, then build a DOTween sequence whose update step moves the marker to the
 * front fill level and rewrites the label. Awake finds the child parts and zeroes the fills, so
 * Init or SetMax must follow it. Change numbers are copies of DiffText handed out by the nested
 * Pool and returned when their float-and-fade sequence ends.
 */
using Melvezo;
using DG.Tweening;
using IxmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
	partial class BattlefieldLifeGauge : MonoBehaviour
	{
		private Image backBar;
		[SerializeField] private float backDelay;
		[SerializeField] private float backDuration;
		[SerializeField] private Ease backEase;
		/// <summary>
		/// Last value passed to SetValue, or the new max when SetMaxTween runs with isCurrentToMax;
		/// SetHideHp replays it.
		/// </summary>
		private int current;
		[SerializeField] private float diffAlphaDelay;
		[SerializeField] private float diffAlphaDuration;
		[SerializeField] private Ease diffAlphaEase;
		[SerializeField] private float diffMoveDuration;
		[SerializeField] private Ease diffMoveEase;
		private Text diffText;
		private float diffTextParentHeight;
		private Image foreBar;
		[SerializeField] private float foreDuration;
		[SerializeField] private Ease foreEase;
		private bool isHideHp;
		private bool isToggledLight;
		private Text lifeText;
		private Image lightEffect;
		private float lightEffectParentWidth;
		[SerializeField] private int max;
		/// <summary>
		/// Kept so the next SetValue or SetMaxTween can complete and kill it, leaving the bar at
		/// its end state before the new animation starts.
		/// </summary>
		private Sequence maxTweener;
		[SerializeField] private Pool pool;
		private void Awake()
		{
			lifeText = transform.FindChildByName<Text>("LifeText");
			diffText = transform.parent.FindChildByName<Text>("DiffText");

			foreBar = transform.FindChildByName<Image>("Fill");
			backBar = transform.FindChildByName<Image>("Damage");
			lightEffect = transform.FindChildByName<Image>("LifeLightEffect");

			// Both fills start empty so the first Init animates the bar up from zero.
			foreBar.fillAmount = 0;
			backBar.fillAmount = 0;

			lightEffect.color = new Color(1, 1, 1, 0);

			diffText.SetActive(false);

			pool.Original = diffText;

			// Widths are measured once here, so later layout changes are not picked up by the
			// marker position.
			lightEffectParentWidth = lightEffect.transform.parent.GetComponent<RectTransform>().rect.width;
			diffTextParentHeight = diffText.transform.parent.GetComponent<RectTransform>().rect.height;

			// Endless yoyo loop makes the marker pulse between full and the slightly smaller scale
			// every 0.06 seconds.
			lightEffect.transform.DOScale(new Vector3(0.87f, 0.93f, 1), 0.06f).SetLoops(-1, LoopType.Yoyo);
		}
		public void Init(int max)
		{
			this.max = max;
			SetValue(max);
		}
		public void SetValue(int value, int diff = 0)
		{
			if (maxTweener != null)
			{
				maxTweener.Pause();
				maxTweener.Kill(true);
			}
			// Uses the same key that the Add at the end of this method registers.
			ActiveTweenPool.Instance.Kill(this.GetHashCode());

			// Lifts the back bar to the front level so the trailing fill always starts at or above
			// the front one.
			if (backBar.fillAmount < foreBar.fillAmount)
			{
				backBar.fillAmount = foreBar.fillAmount;
			}
			// With max 200 and value 50, to is 0.25; a max of 0 gives an empty bar and avoids
			// dividing by zero.
			float to = max != 0 ? value / (float)max : 0;

			Sequence sq = DOTween.Sequence();

			sq.AppendCallbackFix(()=>
			{
				if(value > 0)
				{
					ToggleLightEffect(true);
				}
			});
			sq.Append(DOTween.To(() => foreBar.fillAmount, x => foreBar.fillAmount = x, to, foreDuration).SetEase(foreEase));
			sq.Join(DOTween.To(() => backBar.fillAmount, x => backBar.fillAmount = x, to, backDuration).SetEase(backEase).SetDelay(backDelay));
			sq.AppendCallbackFix(()=>
			{
				if(value < 1)
				{
					ToggleLightEffect(false);
				}
			});

			sq.OnUpdate(()=>
			{
				//set light position with percent
				Vector3 pos = lightEffect.transform.localPosition;
				// With a parent 300 wide and a fill of 0.25, the marker sits at x 75.
				pos.x = lightEffectParentWidth * foreBar.fillAmount;
				lightEffect.transform.localPosition = pos;
				
				if (isHideHp)
				{
					lifeText.CheckDefaultFont().text = "???";
				}
				else
				{
					// The label follows the animated fill, so with max 200 and a fill of 0.337 it
					// shows 67.
					lifeText.CheckDefaultFont().text = Mathf.Round(foreBar.fillAmount * max).ToString();
				}
			});
			sq.Play();

			ActiveTweenPool.Instance.Add(GetHashCode(), sq);
			if(diff != 0)
			{
				ShowDiff(diff);
			}
			current = value;
		}
		public void SetMax(int max)
		{
			this.max = max;
			SetValue(max);
		}

		public void SetMaxTween(int max, int diff = 0, bool isCurrentToMax = true)
		{
			if (maxTweener != null)
			{
				maxTweener.Pause();
				maxTweener.Kill(true);
			}
			ActiveTweenPool.Instance.Kill(this.GetHashCode());

			if (isCurrentToMax)
			{
				current = max;
			}
			int currentMax = this.max;
			// With current 80 and a new max of 160 the fill goes to 0.5; when isCurrentToMax is
			// true, current is already max and the fill goes to 1.
			float percent = max == 0 ? 0 : current / (float)max;
			maxTweener = DOTween.Sequence();
			maxTweener
				.Join(DOTween.To(() => currentMax, (x) => currentMax = x, max, foreDuration).SetEase(foreEase))
				.Join(DOTween.To(() => foreBar.fillAmount, x => foreBar.fillAmount = x, percent, foreDuration).SetEase(foreEase))
				.Join(DOTween.To(() => backBar.fillAmount, x => backBar.fillAmount = x, percent, foreDuration).SetEase(foreEase))
				.OnUpdate(() =>
				{
					Vector3 pos = lightEffect.transform.localPosition;
					pos.x = lightEffectParentWidth * foreBar.fillAmount;
					lightEffect.transform.localPosition = pos;
					if(isCurrentToMax)
					{
						// The label counts currentMax from the old max to the new one; when
						// isCurrentToMax is false the label is left unchanged.
						lifeText.CheckDefaultFont().text = Mathf.Round(currentMax).ToString();
					}
				}
				);
			maxTweener.Play();
			ActiveTweenPool.Instance.Add(maxTweener.GetHashCode(), maxTweener);

			if (diff != 0)
			{
				ShowDiff(diff);
			}
			// Stored last because currentMax above had to capture the old max as its start point.
			this.max = max;
		}

		public void SetHideHp(bool hidehp)
		{
			isHideHp = hidehp;
			if (hidehp)
			{
				lifeText.CheckDefaultFont().text = "???";
			}
			else
			{
				// Replays the stored value so the label shows a number again, which also restarts
				// the bar animation toward it.
				SetValue(current);
			}
		}

		private void ShowDiff(int diff)
		{
			Text text = pool.Spawn();
			if (text == null)
				return;
			
			text.transform.SetParent(pool.Original.transform.parent, false);

			text.CheckDefaultFont().text = diff.ToString();
			text.rectTransform.anchoredPosition = new Vector2(UnityEngine.Random.Range(20, -20) * 2, 0);
			text.SetActive(true);
			Sequence sq = DOTween.Sequence();
			sq.OnStart(() =>
			{
				// A reused text may still be at zero alpha from its last fade, so it is made
				// opaque before moving.
				text.color = text.color.OverrideAlpha(1);
			});
			sq.Append(text.transform.DOLocalMoveY(diffTextParentHeight, diffMoveDuration).SetEase(diffMoveEase));
			sq.Join(DOTween.ToAlpha(() => text.color, x => text.color = x, 0, diffAlphaDuration).SetEase(diffAlphaEase).SetDelay(diffAlphaDelay));
			sq.OnComplete(() =>
			{
				pool.Despawn(text);
			});
			sq.Play();
			ActiveTweenPool.Instance.Add(text.GetHashCode(), sq);
		}

		private void ToggleLightEffect(bool isToggled)
		{
			// Skipping an unchanged state keeps a running fade from being restarted.
			if (isToggled == isToggledLight)
				return;
			isToggledLight = isToggled;

			if (isToggledLight)
			{
				Tweener t = DOTween.ToAlpha(() => lightEffect.color, x => lightEffect.color = x, 1, 0.2f);
				ActiveTweenPool.Instance.Add(lightEffect.GetHashCode(), t);
			}
			else
			{
				Tweener t = DOTween.ToAlpha(() => lightEffect.color, x => lightEffect.color = x, 0, 0.1f);
				ActiveTweenPool.Instance.Add(lightEffect.GetHashCode(), t);
			}
		}

		partial class Pool
		{
			private List<Text> list;
			public Text Original;
			public Pool()
			{
				list = new List<Text>();
			}
			public Text Spawn()
			{
				Text instance;

				instance = null;
				// Pops from the end and discards null entries until one is usable or the list is
				// empty.
				while (instance == null && list.Count > 0)
				{
					instance = list.RemoveLast();
				}
				if (instance == null && Original != null)
				{
					instance = UnityEngine.Object.Instantiate(Original);
					instance.gameObject.hideFlags = HideFlags.DontSave;
				}
				return instance;
			}
			public void Despawn(Text instance)
			{
				if (instance == null)
					return;
				instance.SetActive(false);
				// The list keeps at most 11 spare texts; any text returned after that is
				// destroyed.
				if (list.Count > 10)
				{
					instance.transform.SetParent(null);
					instance.gameObject.DestroySelf();
					return;
				}
				list.Add(instance);
			}
		}
		/// <summary>
		/// #ffffff 문자열을 Color 으로 변환
		/// </summary>
		private static Color HexToColor(string hex)
		{
			byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
			return new Color32(r, g, b, 0xff);
		}
	}
}
