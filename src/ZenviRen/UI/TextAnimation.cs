/*
 * Reveals a Text component's string left to right with a linear DOTween driving a 0-to-1 progress
 * value. Characters not yet reached are wrapped in a fully transparent colour tag, so they keep
 * their layout space while hidden. The total duration comes from SetDurationPerCharacter times the
 * text length. Skip and Complete end the tween early, and OnDestroy calls Skip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;
using System.Runtime.CompilerServices;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(Text))]
    public partial class TextAnimation : MonoBehaviour
    {
        private float durationPerCharacter;
        private string originalText;
        private Tween tween;
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDestroy()
        {
            Skip();
        }

        [ButtonAttribute()]
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void Play(Action onComplete = null)
        {
            // The previous tween finishes and restores its plain text first, so originalText never
            // captures colour-tagged text from an earlier run.
            Skip();

            Text textComponent = gameObject.GetComponent<Text>();

            var textColorHex = ColorUtility.ToHtmlStringRGB(textComponent.color);

            originalText = textComponent.text;
            float t = 0;

            tween = DOTween.To(() => t, _t =>
            {
                t = _t;

                // The progress is scaled to a character index. For example, a 10-character string
                // at progress 0.35 gives index 3, so three characters show.
                var _index = (int)(_t * originalText.Length);

                string left = originalText.Substring(0, _index);

                // ToHtmlStringRGB gives six hex digits, and the appended "00" makes the alpha
                // zero, so the rest of the string is invisible in the text's own colour.
                string right = string.Format("<color=#{0}00>{1}</color>", textColorHex, originalText.Substring(_index));

                FontManager.CheckDefaultFont(textComponent).text = left + right;
            }, 1f, durationPerCharacter * originalText.Length);
            tween.OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }

                // Reassigning the untouched string removes the colour tag left by the last update.
                textComponent.text = originalText;
            });
            tween.SetEase(Ease.Linear);
            Presentation.Holder.Add(tween);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void Skip()
        {
            if (tween != null)
            {
                if (tween.IsActive())
                {
                    // Killing with completion runs OnComplete, so the callback fires and the full
                    // text is restored even when skipped.
                    tween.Kill(true);
                }
            }
            tween = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void Complete()
        {
            if (tween != null)
            {
                if (tween.IsActive())
                {
                    tween.Complete();
                }
            }

            Skip();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDurationPerCharacter(float duration)
        {
            durationPerCharacter = duration;
        }
    }
}
