/*
 * Animates a displayed integer counting up from Begin to End like a rolling odometer, with one
 * column per decimal digit. OnAnimationStart calls Reset, which records each digit's start and
 * target value least significant first and builds a masked area beside the Text. It then calls
 * SetArea, which clones the Text into a Previous/Next pair for each digit. Each pair is tweened up
 * one slot at a time; after every step UpdateUI advances the digit and OnSingleRunComplete decides
 * whether to repeat, carry into the next digit or stop. When every digit is complete, the real
 * Text shows End and a fading enlarged copy plays over it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using ZenviRen.Localization;
using Sirenix.OdinInspector;
using Melvezo;


namespace ZenviRen.UI
{
    /// <summary>
    /// Uses the Text on the same object, which is hidden while the clones roll and shown again with
    /// End when the roll finishes.
    /// </summary>
    [RequireComponent(typeof(Text))]
	public class VerticalTextAnimation : MonoBehaviour
	{
        /// <summary>
        /// Per-digit state. Entries in animData are ordered least significant first, so index 0 is
        /// the ones digit.
        /// </summary>
        private class AnimData
        {
            // 이 애니메이션은 
            // From - current - target 순서대로 진행

            public int? From;
            /// <summary>
            /// The digit shown in Previous. Null means the column had no digit in Begin, so it
            /// shows a blank until its first step.
            /// </summary>
            public int? Current;
            /// <summary>
            /// The digit of End at this position.
            /// </summary>
            public int Target;

            /// <summary>
            /// Passed to DOAnchorPosY as the duration of one step; it is copied from ChangeSpeed.
            /// </summary>
            public float SpeedRatio;

            /// <summary>
            /// Only a stopable digit ends when Current equals Target; other digits keep wrapping
            /// through 0 to 9.
            /// </summary>
            public bool Stopable;

            /// <summary>
            /// RunAnimationUp ignores digits with this set, and OnTextIncreaseComplete waits until
            /// every entry has it.
            /// </summary>
            public bool IsComplete;

            public Tween Tween;

            // 이전 UI, 다음 UI
            // Next 1 => Previous 0, Next 2 => Previous 1
            public RectTransform Pair;
            /// <summary>
            /// A clone of this Text showing Current. Next shows the following digit and sits below
            /// it in the Pair's vertical layout.
            /// </summary>
            public Text Previous;
            public Text Next;
        }

        /// <summary>
        /// Reset reads these values, so they must be set before Reset runs; OnAnimationStart sets
        /// them first.
        /// </summary>
        public int Begin;
        public int End;

        /// <summary>
        /// Duration of each single-digit step. spacing is the gap between Previous and Next in each
        /// column.
        /// </summary>
        public float ChangeSpeed;
        public float spacing;

        /// <summary>
        /// Derived by Reset: movingDigits is the highest digit index whose start and target differ,
        /// and stoppedDigit is one above it.
        /// </summary>
        public int stoppedDigit;
        public int movingDigits;

        private List<AnimData> animData;
        private Text original;

        /// <summary>
        /// panel holds all digit columns inside maskRoot, whose RectMask2D clips each column to the
        /// visible row.
        /// </summary>
        private RectTransform panel;
        private GameObject maskRoot;

        /// <summary>
        /// Rebuilds the state for begin to end and starts the tweens. Digits above movingDigits are
        /// already final and are marked complete. movingDigits itself is the only stopable digit,
        /// and it starts later through a carry. For example, begin 95 and end 103 give movingDigits
        /// 2, so the ones and tens columns start together while the hundreds column waits.
        /// </summary>
        public void OnAnimationStart(int begin, int end)
        {
            Begin = begin;
            this.End = end;

            Reset();

            SetArea();       // mask 재설정 == 애니메이션 영역 설정

            // Hidden so that only the masked column clones are visible during the roll.
            original.enabled = false;

            if (movingDigits >= 2)
            {
                animData[movingDigits].Stopable = true;
                for (int i = movingDigits + 1; i < animData.Count; i++)
                    animData[i].IsComplete = true;

                for (int i = 0; i < movingDigits; i++)
                    RunAnimationUp(animData[i]);
            }

            else
            {
                // Only the tens digit changes above the ones, so the ones digit alone is started
                // and carries into the tens by itself.
                if (movingDigits == 1)
                {
                    // In this branch, every digit above index 1 is marked complete and index 1
                    // gets the stop target.
                    for (int i = 2; i < animData.Count; i++)
                        animData[i].IsComplete = true;
                    animData[1].Stopable = true;

                    RunAnimationUp(animData[0]);
                }

                else
                {
                    // 자릿수 변환 없음
                    for (int i = 1; i < animData.Count; i++)
                        animData[i].IsComplete = true;
                    
                    // No digit above the ones changes, so the ones digit stops directly at its
                    // target.
                    animData[0].Stopable = true;

                    RunAnimationUp(animData[0]);
                }
            }
        }

        // 컴포넌트 초기화
        // 데이터, 마스크
        void Reset()
        {
			// Shows Begin on the original Text and destroys any mask area left from an earlier run
			// before rebuilding it.
			original = GetComponent<Text>();

            FontManager.CheckDefaultFont(original).text = Begin.ToString();
            animData = new List<AnimData>();

			// mask 영역 생성
			if (maskRoot != null) 
				Destroy (maskRoot.gameObject);

			// The mask is a sibling of this object with the same anchors and position and a
			// top-left pivot. It is 200 units wide and two units taller than the text.
			maskRoot = new GameObject ("MaskRoot");
			maskRoot.transform.SetParent (transform.parent);

			var maskRect = maskRoot.AddComponent<RectTransform> ();
			maskRect.pivot = new Vector2 (0, 1);
			maskRect.anchorMin = original.rectTransform.anchorMin;

			maskRect.anchorMax = original.rectTransform.anchorMax;

			maskRect.sizeDelta = new Vector2 (200, original.rectTransform.rect.height + 2);
			maskRect.anchoredPosition3D = new Vector2(original.rectTransform.anchoredPosition.x, original.rectTransform.anchoredPosition.y);
			maskRect.localScale = new Vector3(1, 1, 1);
			maskRoot.AddComponent<RectMask2D> ().enabled = true;

            // Splits both numbers into digits, ones first. The loop length follows End, so if
            // Begin has fewer digits, the extra positions get a null From. For Begin 95 and End
            // 103 the entries are (5,3), (9,0) and (null,1).
            int calc = Begin;
            int target = this.End;

            while (target != 0)
			{
				var data = new AnimData();

				if (calc == 0)
					data.From = null;
				else
					data.From = calc % 10;

				data.Current = data.From;
				data.Target = target % 10;
                
				data.Stopable = false;
				data.IsComplete = false;

				data.SpeedRatio = ChangeSpeed;

				animData.Add(data);
			
				calc /= 10;
				target /= 10;
			}

            // A null From never equals an int Target, so a new leading digit always counts as
            // moving, and the last differing index wins. In the example above, movingDigits
            // becomes 2 and stoppedDigit becomes 3.
            movingDigits = 0;
            foreach(var data in animData)
            {
                if (data.From != data.Target)
                    movingDigits = animData.FindIndex(data);
            }

            stoppedDigit = movingDigits + 1;
        }

        void SetArea() 
        {
            // Builds one column per digit under a panel that copies the mask's pivot and anchors.
            RectTransform maskRect;

            panel = new GameObject().AddComponent<RectTransform>();

            panel.SetParent (maskRoot.transform);
            panel.transform.name = "AnimationPanel";

            maskRect = maskRoot.GetComponent<RectTransform> ();
   
            panel.pivot = maskRect.pivot;

            panel.anchorMin = maskRect.anchorMin;
            panel.anchorMax = maskRect.anchorMax;

            panel.anchoredPosition3D = Vector3.zero;   // 피벗이 좌측 상단이기 때문에 왼쪽 모서리가 position 0,0과 일치
			panel.localScale = Vector3.one;

            panel.sizeDelta = original.rectTransform.sizeDelta;

            foreach (var current in animData)
            {
                // Each Pair stacks Previous above Next with a VerticalLayoutGroup that leaves the
                // child sizes alone.
                current.Pair = new GameObject().AddComponent<RectTransform>();

                var layoutGroup = current.Pair.GetOrAddComponent<VerticalLayoutGroup>();
                
                layoutGroup.childAlignment = TextAnchor.UpperLeft;

                layoutGroup.spacing = spacing;
                layoutGroup.childControlHeight = false;
                layoutGroup.childControlWidth = false;	

                current.Pair.SetParent (panel);
                current.Pair.SetAsFirstSibling ();
                
				current.Pair.anchorMin = Vector2.zero;
				current.Pair.anchorMax = Vector2.zero;
				current.Pair.pivot = Vector2.zero;
				
				current.Pair.localScale = Vector3.one;

				// Cloning this GameObject also copies this component and its children, so the
				// copies lose the animation component and their first child. This requires a first
				// child and a ContentSizeAdjuster on this object.
				current.Previous = Instantiate (base.gameObject).GetComponent<Text> ();
				current.Next = Instantiate (base.gameObject).GetComponent<Text> ();
				Destroy (current.Previous.GetComponent<VerticalTextAnimation>());
				Destroy (current.Next.GetComponent<VerticalTextAnimation>());
				Destroy (current.Previous.transform.GetChild(0).gameObject);
				Destroy (current.Next.transform.GetChild(0).gameObject);

                current.Previous.resizeTextForBestFit = false;
                current.Next.resizeTextForBestFit = false;

                current.Previous.GetComponent<ContentSizeAdjuster>().MinSize = new Vector2(29, 0);
                current.Next.GetComponent<ContentSizeAdjuster>().MinSize = new Vector2(29, 0);

                // The clones copy the original's enabled and active state, so both are switched on
                // here.
                current.Previous.enabled = true;
                current.Next.enabled = true;

                current.Previous.gameObject.SetActive(true);
                current.Next.gameObject.SetActive(true);
		
                (current.Previous.rectTransform).SetParent(current.Pair);
                (current.Next.rectTransform).SetParent(current.Pair);

                current.Previous.transform.localScale = Vector3.one;
                current.Next.transform.localScale = Vector3.one;

                // Next 1 => Previous 0, Next 2 => Previous 1
				// Next 9 => Previous 8, Next 0 => Previous 9
                FontManager.CheckDefaultFont(current.Previous).text = current.Current == null ? " " : current.Current.ToString ();
                FontManager.CheckDefaultFont(current.Next).text = ((current.Current + 1) % 10).ToString ();

                var pivotX = Mathf.Max (current.Previous.rectTransform.rect.width, current.Next.rectTransform.rect.width);
                
                current.Pair.sizeDelta = new Vector2 (pivotX, current.Previous.rectTransform.rect.height + current.Next.rectTransform.rect.height + spacing);
			}

            float accumulatedX = 0;

            // Lays the columns out left to right, starting from the most significant digit. Each
            // Pair's x is the summed width of the columns to its left, its height is twice
            // Previous's height, and its y is minus half that height.
            for(int i = animData.Count - 1; i >= 0; i --)
            {
				var Flow = animData [i];

                Flow.Pair.sizeDelta = new Vector2(Flow.Previous.rectTransform.rect.width, Flow.Previous.rectTransform.rect.height * 2);

                // accumulatedX는 누적된 변수행렬의 Width
                Flow.Pair.anchoredPosition3D = new Vector3(accumulatedX, -Flow.Pair.rect.height / 2, 0);
				accumulatedX += Flow.Pair.rect.width;
            }     
		}

        void RunAnimationUp(AnimData data)
		{
            // Moves the column up by one Next row plus spacing, relative to its current position,
            // so Next slides into Previous's place; the completion callback then advances the
            // digit.
            if (data.IsComplete) return;

			data.Tween = data.Pair.DOAnchorPosY(data.Next.rectTransform.rect.height + spacing, data.SpeedRatio, false).SetRelative(true).OnComplete(() => OnSingleRunComplete(data));		
        }

        void OnSingleRunComplete(AnimData data)
        {
			// Runs after every one-step tween. UpdateUI advances Current first, so the checks
			// below see the new digit.
			UpdateUI (data);

            int seq = animData.FindIndex(data);

            // 1의 자리
            if(seq == 0)
            {
                // 최종 숫자까지 도달한 경우 종료
                if (data.Stopable && data.Current == data.Target)
                { 
					data.IsComplete = true;
					OnTextIncreaseComplete ();
                    return;
				}

				// The ones digit keeps rolling. It carries into the tens itself only when the tens
				// is the top moving digit, because with more moving digits the tens column is
				// already rolling.
				RunAnimationUp (data);

                // 끝자리가 9가 되면 다음 자리
                if (data.Current == 9 && animData[1].IsComplete == false && movingDigits == 1)
                    RunAnimationUp(animData[1]);
            }

            // 10의 자리 이상
            else
            {
				// When a higher digit lands on its target, the digit below becomes stopable, so
				// stopping cascades from the top moving digit down to the ones.
				if (data.Stopable && data.Current == data.Target) {			// 한 칸 올라간 숫자가 최종 숫자에 도달한 경우
					data.IsComplete = true;

                    // 아랫자리 숫자가 멈추도록 함
                    animData[seq - 1].Stopable = true;
					OnTextIncreaseComplete ();
                    return;
				}

				// The top moving digit advances only one step per carry and then waits.
				if (seq == movingDigits) return;

				// After this digit shows 9, its next roll wraps to 0, so the digit above is
				// started at the same time. Only the digit just below movingDigits (stoppedDigit -
				// 2) carries. With 95 to 103, the tens reaching 9 starts the hundreds, which lands
				// on 1 and makes the tens stopable; the tens then stops at 0 and the ones at 3.
				RunAnimationUp (data);

				// 다음 단위 숫자 변경
				if (data.Current == 9 && animData[seq+1].IsComplete == false && seq == stoppedDigit - 2)
					RunAnimationUp (animData[seq +1]);	
            }
        }

        // 눈에 보이는 변화는 모두 여기서 일어남, 그 이상의 알고리즘은 OnSingleRunComplete에서 진행
        void UpdateUI(AnimData data)
        {
            // Null plus one stays null, so a blank column steps to 1; otherwise the digit wraps,
            // with 9 becoming 0.
            data.Current = ((data.Current + 1) ?? 1) % 10;

			// 애니메이션 숫자 계열 설정
			FontManager.CheckDefaultFont(data.Previous).text = data.Current.ToString();             // origin current
			FontManager.CheckDefaultFont(data.Next).text = (((data.Current + 1) ?? 1) % 10).ToString();      // next current

			// 너비 정의 (가장 큰 너비를 기준으로 설정)
			var pivotX = Mathf.Max(data.Previous.rectTransform.rect.width, data.Next.rectTransform.rect.width);
			
			// 높이 정의
			data.Pair.sizeDelta = new Vector2 (pivotX, data.Previous.rectTransform.rect.height + data.Next.rectTransform.rect.height + spacing);
		
			// Recomputes x from the widths of the more significant columns, since the new text can
			// change widths. y is reset to minus one Next row and spacing, so each relative tween
			// starts from the same height.
			int seq = animData.FindIndex(data);

			float anchoredX = 0;

			for (int i = animData.Count - 1; i > seq; i--)
				anchoredX += animData [i].Pair.rect.width;

			// 애니메이션 행렬의 앵커값 설정
			data.Pair.anchoredPosition = new Vector2 (anchoredX, -(data.Next.rectTransform.rect.height + spacing));
		}

        void OnTextIncreaseComplete()
        {
            // True only when every entry is complete; with an empty list it is true at once.
            bool isComplete = true;

            foreach(var data in animData)
                isComplete &= data.IsComplete;

            // 마무리 애니메이션 실행
            if (isComplete)
            {	
                // Hides the column clones before the real Text is shown again.
                panel.SetActive (false); // remove flicker
                EnlargeText ();
            }
        }

        void EnlargeText()
        {
            // 글자 초기화
            GetComponent<Text> ().enabled = true;
            // Restores the original Text with End and turns off clipping.
            FontManager.CheckDefaultFont(this.GetComponent<Text>()).text = this.End.ToString ();
            maskRoot.GetComponent<RectMask2D> ().enabled = false;

            // 마지막에 이펙트 생성
            var enlarge = Instantiate (gameObject, transform);

            {	
                // The copy is a child of this object, centred on it, and stripped of this
                // component and its first child like the column clones. It grows to 1.4 times its
                // size and fades to 0.1 alpha over half a second, then is destroyed.
                enlarge.transform.name = "EnlargeEffect";
                Destroy (enlarge.GetComponent<VerticalTextAnimation>());
                Destroy (enlarge.transform.GetChild(0).gameObject);

                var enlargePivot = enlarge.GetComponent<RectTransform> ();
                enlargePivot.pivot = new Vector2 (0.5f, 0.5f);

                enlargePivot.anchorMin = new Vector2 (0.5f, 0.5f);
                enlargePivot.anchorMax = new Vector2 (0.5f, 0.5f);
                enlargePivot.anchoredPosition = Vector2.zero;

                enlarge.transform.DOScale (new Vector3 (1.4f, 1.4f, 1f), 0.5f);
                enlarge.GetComponent<Text> ().DOFade (0.1f, 0.5f).OnComplete(() => Destroy (enlarge));
            }
        }
        /// <summary>
        /// A play-mode inspector button that builds the columns for the current Begin and End
        /// without starting them.
        /// </summary>
        [Sirenix.OdinInspector.Button(ButtonSizes.Large), Sirenix.OdinInspector.DisableInEditorMode]
        void StartDebug()
        {
            Reset();
            SetArea();

            GetComponent<Text>().enabled = false;
        }
        /// <summary>
        /// Starts the tweens prepared by StartDebug using the same branches as OnAnimationStart.
        /// The exception is the case with no change above the ones digit, where it marks entries 1
        /// and 2 complete directly, which needs at least three entries.
        /// </summary>
        [Sirenix.OdinInspector.Button(ButtonSizes.Large), Sirenix.OdinInspector.DisableInEditorMode]
        void RunDebug()
        {
            if(movingDigits >= 2)
            {
                animData[movingDigits].Stopable = true;
                for (int i = movingDigits + 1; i < animData.Count; i++)
                    animData[i].IsComplete = true;

                for (int i = 0; i < movingDigits; i++)
                    RunAnimationUp(animData[i]);
            }
            
            else
            {
                if(movingDigits == 1)
                {
                    for (int i = 2; i < animData.Count; i++)
                        animData[i].IsComplete = true;
                    animData[1].Stopable = true;

                    RunAnimationUp(animData[0]);
                }

                else
                {
                    animData[2].IsComplete = true;
                    animData[1].IsComplete = true;

                    animData[0].Stopable = true;
                    RunAnimationUp(animData[0]);
                }
            }
        }

        /// <summary>
        /// Kills every running tween and marks every digit complete, which jumps straight to the
        /// closing effect.
        /// </summary>
        [Sirenix.OdinInspector.Button(ButtonSizes.Large), Sirenix.OdinInspector.DisableInEditorMode]
        void Skip()
        {
            foreach (var data in animData)
            {
                if (data.Tween != null)
                    data.Tween.Kill ();

                data.IsComplete = true;
            }

            // 마무리 애니메이션 실행
            OnTextIncreaseComplete ();
        }

        /// <summary>
        /// Toggles each existing tween between paused and playing.
        /// </summary>
        [Sirenix.OdinInspector.Button(ButtonSizes.Large), Sirenix.OdinInspector.DisableInEditorMode]
        void Pause()
        {
            foreach (var data in animData)
            {
                if (data.Tween != null)
                {
                    if (data.Tween.IsPlaying ())
                        data.Tween.Pause ();

                    else
                        data.Tween.Play ();
                }
            }
        }
    }
}
