/*
 * Maps the Meter's applied value onto a filled Image's fillAmount, scaled into a configurable
 * sub-range, and also runs in edit mode.
 */
namespace ZenviRen.UI
{
	using Melvezo;
	using Sirenix.OdinInspector;
	using UnityEngine;
	using UnityEngine.UI;

	[ExecuteInEditMode]
	[RequireComponent(typeof(Image))]
	public class FillMeter : Meter
	{
		[SerializeField]
		private Image image;
		[SerializeField]
		[MinMaxSlider(0, 1, true)]
		private Vector2 fillAmountRange = new Vector2(0, 1);

		protected override void OnEnable()
		{
			InitImage();
			base.OnEnable();
		}

		protected override void OnApply()
		{
			// For range 0–100, value 25 and fill range (0.2, 1): lerpValue 0.25 gives fillAmount
			// 0.4; InverseLerp clamps, so out-of-range values pin to the ends.
			var lerpValue = Mathf.InverseLerp(this.ValueMin, this.ValueMax, this.ApplyValue);
			this.image.fillAmount = Mathf.Lerp(this.fillAmountRange.x, this.fillAmountRange.y, lerpValue);
		}

		private void InitImage()
		{
			// The Image is fetched again when unset or when it belongs to another object.
			if (this.image == null || this.image.transform != this.transform)
			{
				this.image = this.GetOrAddComponent<Image>();
			}

			this.image.type = Image.Type.Filled;
		}
	}
}
