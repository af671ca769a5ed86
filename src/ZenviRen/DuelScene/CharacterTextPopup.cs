/*
 * Shows floating numbers and messages by cloning the hidden floatingText template under
 * uiTransform, animating each clone with a DOTween sequence and destroying it when the sequence
 * completes. Initialize must run first: it hides the template and measures one line height.
 * PopupText uses that height to keep a new message from overlapping the previous one. Each
 * sequence is passed to Holder once built.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
	internal partial class CharacterTextPopup: MonoBehaviour
	{
		[SerializeField] Text floatingText;
		[SerializeField] Transform uiTransform;
		[SerializeField] Transform powerBonusTransform;
		[SerializeField] Transform lifeBonusTransform;
		/// <summary>
		/// Most recent PopupText clone; after it is destroyed, Unity's null comparison treats it as
		/// null, so no overlap shift is applied.
		/// </summary>
		Text lastFloatingText;
		float floatingTextHeight;

		#region sensitive logics
		[UnityHandler]
		private void Awake ()
		{
			GameSystem.RegisterObject (this);
		}

		[UnityHandler]
		private void OnDestroy ()
		{
			GameSystem.UnregisterObject (this);
		}
		#endregion

		public void Initialize ()
		{
			this.floatingText.gameObject.SetActive (false);

			// TexAssets 빌드되기 전까지는 floatingText의 Font 프리팹 Reference가 끊어져있기 때문에 에러를 방지하고자 lines 프로퍼티를 
			// 호출하기 전에 Populate로 lines 내부 값을 채운 후 접근해야 한다.
			var temp_text_generator = new TextGenerator ();
			temp_text_generator.Populate (" \n ", this.floatingText.GetGenerationSettings (Vector2.zero));

			// Populating " \n " yields two lines, so lines[0] exists. Its height plus leading is
			// one line step, scaled by 0.01 before PopupText compares it with local y positions:
			// 40 + 4 gives 0.44.
			floatingTextHeight = temp_text_generator.lines[0].height + temp_text_generator.lines[0].leading;
			floatingTextHeight *= 0.01f;
		}

		public void ShowSynergyBonus (int powerBonus, int lifeBonus)
		{
			var showDuration = PresentationDataRepository.Data.Character.CharacterSetHPDuration;
			Text power = null;
			// A zero bonus creates no clone. The "+" is added only for positive values because a
			// negative int already prints its minus sign, so 3 shows "+3" and -2 shows "-2".
			if (powerBonus != 0)
			{
				power = Instantiate (floatingText, uiTransform.transform);
				// NOTE: 위치 설정 후 스케일 설정
				var powerPosition = powerBonusTransform.localPosition;
				power.transform.localPosition = powerPosition;
				// Scale starts at zero so the first tween pops the text up to 0.01.
				power.transform.localScale = new Vector3 (0f, 0f);
				power.CheckDefaultFont ().text = (powerBonus > 0 ? "+" : string.Empty) + powerBonus;
				power.color = new Color (1f, 0.76f, 0.11f);
				power.gameObject.SetActive (true);
			}

			Text life = null;
			if (lifeBonus != 0)
			{
				life = Instantiate (floatingText, uiTransform.transform);

				// NOTE: 위치 설정 후 스케일 설정
				var lifePosition = lifeBonusTransform.localPosition;
				life.transform.localPosition = lifePosition;
				life.transform.localScale = new Vector3 (0f, 0f);
				life.CheckDefaultFont ().text = (lifeBonus > 0 ? "+" : string.Empty) + lifeBonus;
				life.color = new Color (0.93f, 0.21f, 0f);
				life.gameObject.SetActive (true);
			}

			var sequence = DOTween.Sequence ();

			if (power != null)
			{
				// Tweens joined here run together from the start. With showDuration 1, both texts
				// grow over 0.3 and rise 0.14 over 1.0, and power starts its rise 0.1 later.
				sequence.Join (
					power.transform.DOScale (new Vector3 (0.01f, 0.01f), showDuration * 0.3f)
					.SetEase (Ease.OutBack)
				);

				sequence.Join (
					power.transform.DOLocalMove (new Vector3 (0, 0.14f), showDuration)
					.SetEase (Ease.OutCubic)
					.SetRelative ()
					.SetDelay (showDuration * 0.1f)
				);
			}

			if (life != null)
			{
				sequence.Join (
					life.transform.DOScale (new Vector3 (0.01f, 0.01f), showDuration * 0.3f)
					.SetEase (Ease.OutBack)
				);

				sequence.Join (
					life.transform.DOLocalMove (new Vector3 (0, 0.14f), showDuration)
					.SetEase (Ease.OutCubic)
					.SetRelative ()
				);
			}

			sequence.AppendIntervalFix (showDuration * 0.3f);

			if (power != null)
			{
				// These are joined after the interval call, so their timing follows that call.
				// Power's fade waits 0.13, until its shrink ends, while life's fade starts at
				// once.
				sequence.Join (
					power.transform.DOScale (Vector3.zero, showDuration * 0.13f)
					.SetEase (Ease.InExpo)
				);

				sequence.Join (
					power.DOFade (0, showDuration * 0.1f)
					.SetDelay (showDuration * 0.13f)
				);
			}

			if (life != null)
			{
				sequence.Join (
					life.transform.DOScale (Vector3.zero, showDuration * 0.13f)
					.SetEase (Ease.InExpo)
				);

				sequence.Join (
					life.DOFade (0, showDuration * 0.1f)
				);
			}

			// If both bonuses are zero, the sequence holds only the interval and this callback
			// destroys nothing.
			sequence.OnComplete (() =>
			{
				if (power != null)
					Destroy (power.gameObject);

				if (life != null)
					Destroy (life.gameObject);
			});

			Holder.Add (sequence);
		}

		public void PopupText (string text, Color? color = null)
		{
			color ??= floatingText.color;

			var textInstance = Instantiate (floatingText, uiTransform.transform);
			var time = PresentationDataRepository.Data.Character.CharacterSetHPDuration;

			var localPosition = floatingText.transform.localPosition;
			if (lastFloatingText != null)
			{
				var lastHeightPosition = localPosition.y + floatingTextHeight;
				// Overlap is how far the template line's top reaches above the last clone's
				// current y. For example, template y 0, height 0.44 and a last clone risen to 0.2
				// give 0.24, so the new text starts at -0.24, one line below it.
				var overlapPosition = lastHeightPosition - lastFloatingText.rectTransform.localPosition.y;
				if (overlapPosition > 0f)
				{
					localPosition.y -= overlapPosition;
				}
			}
			
			textInstance.transform.localPosition = localPosition;
			textInstance.CheckDefaultFont ().text = text;
			textInstance.color = color.Value;
			textInstance.gameObject.SetActive (true);
			lastFloatingText = textInstance;

			var sequence = DOTween.Sequence ();
			sequence.Join (textInstance.transform
				.DOLocalMove (new Vector3 (0, 0.5f), time)
				.SetRelative ());
			sequence.AppendIntervalFix (time * 0.2f);
			sequence.Join (textInstance.DOFade (0, time)
				.SetEase (Ease.InExpo));
			sequence.OnComplete (() => Destroy (textInstance.gameObject));

			Holder.Add (sequence);
		}
	}
}
