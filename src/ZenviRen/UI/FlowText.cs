/*
 * Scrolls one line of text across a viewport as a looping marquee. Init stores the text in a
 * hidden sample and clears old copies, Play starts a coroutine chore, and Stop cancels it and
 * returns every copy to a reuse queue. The coroutine lines up enough sample copies to cover the
 * viewport. It then repeatedly tweens that strip along X by one copy stride per cycle, so the row
 * appears to flow without end.
 */
namespace ZenviRen.UI
{
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.UI;

	using DG.Tweening;

	using IxmeZa;

	using Melvezo;
	using ZenviRen.Localization;

	public class FlowText : MVUIPartBehaviour
	{
		public enum Direction
		{
			RightToLeft,
			LeftToRight
		}

		[SerializeField]
		RectTransform viewport;
		[SerializeField]
		Transform poolRoot;
		[SerializeField]
		RectTransform sample;
		[SerializeField]
		Direction direction;
		[SerializeField]
		float speed;

		/// <summary>
		/// Inactive copies kept under poolRoot; Spawn takes from here before it instantiates a new
		/// copy of the sample.
		/// </summary>
		Queue<RectTransform> textPool = new Queue<RectTransform>();

		Chore flowChore;

		string textValue;
		/// <summary>
		/// Head copy of the flowing strip, with the other copies as its children; null means the
		/// next coroutine pass lays the strip out again.
		/// </summary>
		RectTransform text;

		int space = 0;

		protected override void Awake()
		{
			base.Awake();
			FontManager.CheckDefaultFont(sample.GetComponent<Text>()).text = string.Empty;

			// 피벗 정리
			Vector2 viewportPivot = viewport.pivot;

			// A centred viewport pivot puts local X = 0 at the middle, so the flow positions below
			// measure from the centre (half-width = edge).
			viewportPivot.Set(0.5f, 0.5f);
			viewport.pivot = viewportPivot;

			flowChore = Chore.Create(IFlowText);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Stop();
		}

		public void Init(string text)
		{
			// Sample rect 내에 텍스트 내용 대입
			textValue = text;
			FontManager.CheckDefaultFont(sample.GetComponent<Text>()).text = text;

			// 텍스트 뷰 안에 있는 텍스트 오브젝트들을 다 제거
			var textList = viewport.GetComponentsInChildren<Text>();

			for (int i = 0; i < textList.Length; i++)
			{
				var temp = textList[i];

				if (temp != null && temp.gameObject != null)
					temp.gameObject.DestroySelf();
			}

			// 풀에 남아 있는 텍스트 뷰 제거
			while (textPool.Count > 0)
			{
				RectTransform tmp = textPool.Dequeue();

				if (tmp != null && tmp.gameObject != null)
					tmp.gameObject.DestroySelf();
			}

			// 방향에 따라 Sample rect 피벗 변경
			switch (direction)
			{
				case Direction.RightToLeft:
					Vector2 pivot = sample.pivot;
					pivot.Set(0f, 0.5f);
					sample.pivot = pivot;

					break;
				case Direction.LeftToRight:
					Vector2 pivot2 = sample.pivot;
					pivot2.Set(1f, 0.5f);
					sample.pivot = pivot2;

					break;
			}
		}

		public void Play()
		{
			// 텍스트가 비어 있다면 끝내기
			if (textValue.IsNullOrEmpty()) return;

			// Stopping first returns any strip still running, so a repeated Play starts a fresh
			// layout instead of stacking a second strip.
			Stop();
			flowChore.Execute();
		}

		public void Stop()
		{
			flowChore.Cancel();

			var textList = viewport.GetComponentsInChildren<Text>();
			for (int i = 0; i < textList.Length; i++)
			{
				var target = textList[i];
				// Tweens are keyed by the hash of the moved RectTransform, so the head's key
				// matches the one added in the coroutine.
				ActiveTweenPool.Instance.Kill(target.rectTransform.GetHashCode());
				Despawn(target.rectTransform);
			}

			text = null;
		}

		private IEnumerator IFlowText()
		{
			while (true)
			{
				bool isFirstFlow = text == null;

				float textHeight = sample.GetComponent<Text>().preferredWidth;

				float viewportWidth = viewport.rect.width;
				// Copies needed to cover the viewport plus one spare: for a 400 wide viewport and
				// a 150 wide text, ceil(2.67)+1 = 4 children besides the head.
				float flowValue = Mathf.Ceil(viewportWidth / textHeight) + 1f;

				// First flow: spawn the text and the texts that follow it
				if (isFirstFlow)
				{
					text = Spawn();

					for (int i = 0; i < flowValue; i++)
					{
						RectTransform tmp = Spawn();
						tmp.SetParent(text);
						// Children sit one stride (text width + space) apart to the right of the
						// head's origin.
						tmp.localPosition = tmp.localPosition.OverrideX((i + 1) * (textHeight + space));
					}
				}

				// Flow data calculate
				int dir = direction == Direction.LeftToRight ? 1 : -1;
				float initPos = 0f, endPos = 0f;

				if (isFirstFlow)
				{
					// First pass starts at a viewport edge; with width 400, width 150, space 0 and
					// left-to-right, it runs from -200 to 200-400+150*5 = 550.
					initPos = viewport.rect.width * -0.5f * dir;
					endPos = (viewport.rect.width * 0.5f - viewportWidth + (textHeight * (flowValue + 1)) + space * (flowValue + 1)) * dir;
				}
				else
				{
					// Later passes cover exactly one stride: with the same numbers, 250 to 400, so
					// the row shifts by the children's spacing each cycle.
					initPos = (viewport.rect.width * 0.5f - viewportWidth + (textHeight * (flowValue - 1)) + space * (flowValue - 1)) * dir;
					endPos = (viewport.rect.width * 0.5f - viewportWidth + (textHeight * flowValue) + space * flowValue) * dir;
				}

				// Duration grows with distance: 150 units at speed 1 takes 1.5 seconds.
				float useTime = Mathf.Abs(initPos - endPos) * 0.01f / speed;

				// Reposition
				text.localPosition = new Vector3(initPos, 0f, 0f);

				// Run Flow
				ActiveTweenPool.Instance.Kill(text.GetHashCode());
				ActiveTweenPool.Instance.Add(text.GetHashCode(), text.DOLocalMoveX(endPos, useTime).SetEase(Ease.Linear).Play());
				// Waiting the tween's own duration makes the next pass reposition the strip only
				// once this move has ended.
				yield return WaitFor.Seconds(useTime);
			}
		}

		private RectTransform Spawn()
		{
			RectTransform result = null;

			// Unity's null check also skips queued copies that have since been destroyed.
			while (result == null && textPool.Count > 0)
				result = textPool.Dequeue();

			if (result == null)
				result = Instantiate(sample, viewport);

			result.SetParent(viewport);
			result.gameObject.SetActive(true);

			return result;
		}

		private void Despawn(RectTransform text)
		{
			textPool.Enqueue(text);

			text.SetParent(poolRoot);

			text.gameObject.SetActive(false);
		}
	}
}
